// Part of the stand-in for the Unity engine: UnityEngine.EventSystems (event data, drag handler interfaces, EventTrigger).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }

	public interface IEventSystemHandler { }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	public class BaseEventData { }
	/// <summary>
	/// Unity builds this event data from an EventSystem argument. Here it has a parameterless
	/// constructor and only these three properties.
	/// </summary>
	public class PointerEventData : BaseEventData
	{
		public Vector2 position { get; set; }
		public Vector2 pressPosition { get; set; }
		public Vector2 delta { get; set; }
	}

	/// <summary>
	/// Only four of Unity's trigger types exist here, each with the same number it has in Unity.
	/// </summary>
	public enum EventTriggerType
	{
		PointerClick = 4, Drag = 5, BeginDrag = 13, EndDrag = 14
	}

	// Runs its entries for the drag events it receives (the Player/tests call OnBeginDrag/OnDrag/OnEndDrag).
	public class EventTrigger : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public class TriggerEvent : UnityEvent<BaseEventData> { }
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		List<Entry> m_Delegates;
		public List<Entry> delegates { get { return m_Delegates ?? (m_Delegates = new List<Entry>()); } set { m_Delegates = value; } }

		void Execute(EventTriggerType id, BaseEventData data)
		{
			foreach (Entry e in delegates.ToArray()) if (e.eventID == id && e.callback != null) e.callback.Invoke(data);
		}
		public virtual void OnBeginDrag(PointerEventData eventData) { Execute(EventTriggerType.BeginDrag, eventData); }
		public virtual void OnDrag(PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }
		public virtual void OnEndDrag(PointerEventData eventData) { Execute(EventTriggerType.EndDrag, eventData); }
	}
}
