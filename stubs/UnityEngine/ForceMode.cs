// Stand-in for Unity's UnityEngine.ForceMode, written for this project.
namespace UnityEngine
{
    public enum ForceMode
    {
        Acceleration = 5,
    }
}
