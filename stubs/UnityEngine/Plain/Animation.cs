// Stand-in for the Unity engine: Animator and its state types (keeps parameters and the state that was set; no pose is animated, but a state's time runs on).
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public enum AvatarIKGoal
	{
		LeftFoot = 0,
		RightFoot = 1,
		LeftHand = 2,
		RightHand = 3
	}

	public enum AnimatorUpdateMode
	{
		Normal = 0,
		AnimatePhysics = 1,
		UnscaledTime = 2
	}

	/// <summary>An animator controller asset. The stand-in holds no clips; its states (name, tag,
	/// length) are declared by whoever builds the asset, with the stand-in's own AddState.</summary>
	public class RuntimeAnimatorController : Object
	{
		[NotCopied] internal readonly Dictionary<int, KeyValuePair<int, float>> states = new Dictionary<int, KeyValuePair<int, float>>();

		/// <summary>The stand-in's own: declares a state with its tag and its length in seconds.</summary>
		public void AddState(string name, string tag, float length)
		{
			states[Animator.StringToHash(name)] = new KeyValuePair<int, float>(string.IsNullOrEmpty(tag) ? 0 : Animator.StringToHash(tag), length);
		}
	}

	public class AnimatorOverrideController : RuntimeAnimatorController
	{
	}

	/// <summary>The state a layer was last put in by Animator.Play; triggers do not move it.</summary>
	public struct AnimatorStateInfo
	{
		private int m_Name;
		private int m_Tag;
		private float m_NormalizedTime;

		internal AnimatorStateInfo(int nameHash, int tagHash, float normalizedTime)
		{
			m_Name = nameHash;
			m_Tag = tagHash;
			m_NormalizedTime = normalizedTime;
		}

		public float normalizedTime { get { return m_NormalizedTime; } }

		internal int nameHash { get { return m_Name; } }

		public int tagHash { get { return m_Tag; } }

		public bool IsName(string name)
		{
			return m_Name != 0 && Animator.StringToHash(name) == m_Name;
		}

		public bool IsTag(string tag)
		{
			return m_Tag != 0 && Animator.StringToHash(tag) == m_Tag;
		}
	}

	public class Animator : Behaviour
	{
		[NotCopied] private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		[NotCopied] private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		[NotCopied] private readonly Dictionary<int, AnimatorStateInfo> states = new Dictionary<int, AnimatorStateInfo>();
		[NotCopied] private readonly Dictionary<int, float> lengths = new Dictionary<int, float>();
		[NotCopied] private readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
		[NotCopied] private readonly Dictionary<AvatarIKGoal, Vector3> ikPositions = new Dictionary<AvatarIKGoal, Vector3>();
		[NotCopied] private readonly Dictionary<AvatarIKGoal, Quaternion> ikRotations = new Dictionary<AvatarIKGoal, Quaternion>();
		[NotCopied] private readonly Dictionary<AvatarIKGoal, float> ikPositionWeights = new Dictionary<AvatarIKGoal, float>();
		[NotCopied] private readonly Dictionary<AvatarIKGoal, float> ikRotationWeights = new Dictionary<AvatarIKGoal, float>();

		private float m_Speed = 1f;

		public bool applyRootMotion { get; set; }

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public float speed { get { return m_Speed; } set { m_Speed = value; } }

		public AnimatorUpdateMode updateMode { get; set; }

		/// <summary>CRC-32 of the UTF-8 name, the hash Unity gives state and parameter names.</summary>
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? string.Empty))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1u) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
				}
			}
			return unchecked((int)(crc ^ 0xFFFFFFFFu));
		}

		public bool GetBool(string name)
		{
			bool value;
			return bools.TryGetValue(name, out value) && value;
		}

		public void SetBool(string name, bool value)
		{
			bools[name] = value;
		}

		public float GetFloat(string name)
		{
			float value;
			return floats.TryGetValue(name, out value) ? value : 0f;
		}

		public void SetFloat(string name, float value)
		{
			floats[name] = value;
		}

		/// <summary>A trigger is a bool parameter that stays set until ResetTrigger.</summary>
		public void SetTrigger(string name)
		{
			bools[name] = true;
		}

		public void ResetTrigger(string name)
		{
			bools[name] = false;
		}

		public void SetLayerWeight(int layerIndex, float weight)
		{
			layerWeights[layerIndex] = weight;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo info;
			return states.TryGetValue(layerIndex, out info) ? info : default(AnimatorStateInfo);
		}

		/// <summary>No transitions run, so there is never a next state.</summary>
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			return default(AnimatorStateInfo);
		}

		public bool IsInTransition(int layerIndex)
		{
			return false;
		}

		public void Play(string stateName)
		{
			Play(StringToHash(stateName), 0, 0f);
		}

		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			int key = layer < 0 ? 0 : layer;
			KeyValuePair<int, float> declared;
			if (runtimeAnimatorController == null || !runtimeAnimatorController.states.TryGetValue(stateNameHash, out declared))
			{
				declared = new KeyValuePair<int, float>(0, 0f);
			}
			lengths[key] = declared.Value;
			states[key] = new AnimatorStateInfo(stateNameHash, declared.Key, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
		}

		/// <summary>Steps the animator by hand: the time of each state with a declared length runs on. There are no clips, so no pose changes.</summary>
		public void Update(float deltaTime)
		{
			foreach (int layer in new List<int>(states.Keys))
			{
				float length;
				if (lengths.TryGetValue(layer, out length) && length > 0f)
				{
					AnimatorStateInfo info = states[layer];
					states[layer] = new AnimatorStateInfo(info.nameHash, info.tagHash, info.normalizedTime + deltaTime * m_Speed / length);
				}
			}
		}

		// The engine runs animators after Update, on scaled or unscaled time as updateMode says.
		private void LateUpdate()
		{
			Update(updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
		}

		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition)
		{
			ikPositions[goal] = goalPosition;
		}

		public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation)
		{
			ikRotations[goal] = goalRotation;
		}

		public void SetIKPositionWeight(AvatarIKGoal goal, float value)
		{
			ikPositionWeights[goal] = value;
		}

		public void SetIKRotationWeight(AvatarIKGoal goal, float value)
		{
			ikRotationWeights[goal] = value;
		}
	}
}
