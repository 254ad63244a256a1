// Stand-in for Unity's UnityEngine.Rect, written for this project.
namespace UnityEngine
{
    public struct Rect
    {
        public float width;

        public Rect(float width)
        {
            this.width = width;
        }
    }
}
