// Stand-in for Unity's UnityEngine.Assertions namespace, written for this project: src only names the
// namespace in a using directive (FlashRenderer.cs), so it holds nothing callable.
namespace UnityEngine.Assertions
{
    internal static class AssertionsNamespace
    {
    }
}
