#if !UNITY_WP8 && !UNITY_WP_8_1 && !UNITY_METRO

namespace PlatformSupport.Collections.Specialized
{
    public interface INotifyCollectionChanged
    {
        event NotifyCollectionChangedEventHandler CollectionChanged;
    }
}
#endif
