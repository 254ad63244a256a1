// Stand-in for Unity's UnityEngine.Canvas, written for this project: a Behaviour that can be enabled and
// disabled; nothing is drawn.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }
}
