// Stand-in for Unity's UnityEngine.EventSystems.IPointerDownHandler, written for this project.
namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}
