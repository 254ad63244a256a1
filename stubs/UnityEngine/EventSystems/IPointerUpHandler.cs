// Stand-in for Unity's UnityEngine.EventSystems.IPointerUpHandler, written for this project.
namespace UnityEngine.EventSystems
{
    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
