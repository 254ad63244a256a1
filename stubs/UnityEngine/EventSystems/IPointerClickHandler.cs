// Stand-in for Unity's UnityEngine.EventSystems.IPointerClickHandler, written for this project.
namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
