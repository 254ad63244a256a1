// Stand-in for Unity's UnityEngine.SkinnedMeshRenderer, written for this project; nothing is drawn.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
    }
}
