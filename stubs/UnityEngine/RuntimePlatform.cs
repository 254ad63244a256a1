// Stand-in for Unity's UnityEngine.RuntimePlatform, written for this project: the platforms the code tests
// for (Unity's values).
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11
    }
}
