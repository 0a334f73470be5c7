// Stand-in for Unity's UnityEngine.EventSystems.BaseEventData and PointerEventData: what a pointer event carries.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
		public Vector2 delta;
		public GameObject pointerDrag;

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}
	}
}
