// Stand-in for Unity's UnityEngine.KeyCode, written for this project: the keys the code reads.
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27
    }
}
