// Stand-in for UnityEngine.EventSystems' pointer data and handler interfaces; the host builds the events.
namespace UnityEngine.EventSystems {
	public class PointerEventData {
		/// <summary>
		/// Takes no EventSystem argument, unlike Unity's constructor, which requires one.
		/// </summary>
		public PointerEventData() {}

		public GameObject pointerEnter { get; set; }
		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public Camera pressEventCamera { get; set; }
	}

	public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IDragHandler { void OnDrag(PointerEventData eventData); }
}
