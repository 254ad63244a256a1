// Stand-in for Unity's UnityEngine.EventSystems.PointerEventData, written for this project: the data of a
// pointer event handed to the handler interfaces.
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public PointerEventData() { }
    }
}
