#if !UNITY_WP8 && !UNITY_WP_8_1 && !UNITY_METRO
namespace PlatformSupport.Collections.Specialized
{
    public enum NotifyCollectionChangedAction
    {
        Add,
        Remove,
        Replace,
        Move,
        Reset
    }
}
#endif
