// Stand-in for the Unity engine: LayerMask, a 32-bit layer mask, and the project's table of layer names.
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		private static readonly string[] s_LayerNames = CreateBuiltinLayers();

		private int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask = new LayerMask();
			mask.m_Mask = intVal;
			return mask;
		}

		private static string[] CreateBuiltinLayers()
		{
			string[] names = new string[32];
			for (int i = 0; i < names.Length; i++) names[i] = "";
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			return names;
		}

		// The stand-in's own: names a user layer (8..31), as a project's tag manager would. The host sets these up.
		public static void SetLayerName(int layer, string layerName)
		{
			if (layer < 0 || layer >= s_LayerNames.Length) throw new ArgumentOutOfRangeException("layer");
			s_LayerNames[layer] = layerName ?? "";
		}

		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer >= s_LayerNames.Length) return "";
			return s_LayerNames[layer];
		}

		// -1 when no layer has that name.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			return Array.IndexOf(s_LayerNames, layerName);
		}

		public static int GetMask(params string[] layerNames)
		{
			if (layerNames == null) throw new ArgumentNullException("layerNames");
			int mask = 0;
			foreach (string layerName in layerNames)
			{
				int layer = NameToLayer(layerName);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
