// Stand-in for Unity's UnityEngine.RectTransform, written for this project: a Transform with a UI size.
// Anchors are taken as one point, so the rect is sizeDelta in size, centred on the pivot (0.5, 0.5).
// AddComponent<RectTransform>() puts it in place of the GameObject's Transform (engine core).
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);

        /// <summary>Size of the rect (default 100 x 100).</summary>
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

        /// <summary>The rect in local space: sizeDelta in size (its width is what the game reads).</summary>
        public Rect rect
        {
            get { return new Rect(m_SizeDelta.x); }
        }
    }
}
