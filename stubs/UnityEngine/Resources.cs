// Stand-in for Unity's UnityEngine.Resources, written for this project: there are no loaded assets to free.
namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>An operation that is already done.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation(true);
        }
    }
}
