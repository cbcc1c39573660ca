#if !UNITY_WP8 && !UNITY_WP_8_1 && !UNITY_METRO
namespace PlatformSupport.Collections.Specialized
{
    /// <summary>
    /// Delegate for notification that the contents of a collection has changed.
    /// </summary>
    public delegate void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e);
}
#endif
