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

        /// <summary>The rect in local space: sizeDelta in size, centred on the pivot.</summary>
        public Rect rect
        {
            get { return new Rect(-m_SizeDelta.x * 0.5f, -m_SizeDelta.y * 0.5f, m_SizeDelta.x, m_SizeDelta.y); }
        }

        /// <summary>Position of the pivot relative to the anchor point, taken as the parent's centre: the x
        /// and y of localPosition.</summary>
        public Vector2 anchoredPosition
        {
            get
            {
                Vector3 local = localPosition;
                return new Vector2(local.x, local.y);
            }
            set
            {
                Vector3 local = localPosition;
                localPosition = new Vector3(value.x, value.y, local.z);
            }
        }
    }
}
