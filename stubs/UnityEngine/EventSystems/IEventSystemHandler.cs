// Stand-in for Unity's UnityEngine.EventSystems.IEventSystemHandler, written for this project: the base of
// the event system's handler interfaces.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }
}
