// Stand-in for Unity's UnityEngine.Sprite, written for this project: a placeholder with a name; nothing is
// drawn. The public constructor lets the host make placeholders.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Sprite() { }
    }
}
