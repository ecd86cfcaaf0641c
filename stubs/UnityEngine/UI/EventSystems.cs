// Stand-in for the Unity engine: UnityEngine.EventSystems (EventTrigger with its entries, and event data).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public enum EventTriggerType
	{
		PointerEnter = 0,
		PointerExit = 1,
		PointerDown = 2,
		PointerUp = 3,
		PointerClick = 4
	}

	public abstract class AbstractEventData
	{
	}

	/// <summary>What an event passes to its listeners; the host or a test makes one when it sends a pointer event.</summary>
	public class BaseEventData : AbstractEventData
	{
	}

	public abstract class UIBehaviour : MonoBehaviour
	{
	}

	/// <summary>Holds the entries that map an event type to listeners. The host or a test fires them through each entry's callback.</summary>
	public class EventTrigger : MonoBehaviour
	{
		public class TriggerEvent : UnityEvent<BaseEventData>
		{
		}

		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;

			public TriggerEvent callback = new TriggerEvent();
		}

		private List<Entry> m_Delegates;

		/// <summary>The legacy name of the entry list.</summary>
		public List<Entry> delegates
		{
			get
			{
				if (m_Delegates == null)
				{
					m_Delegates = new List<Entry>();
				}
				return m_Delegates;
			}
			set { m_Delegates = value; }
		}
	}
}
