// Stand-in for Unity's UnityEngine.MeshRenderer, written for this project; nothing is drawn.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
