namespace Game
{
    /// <summary>
    /// Names of loadable assets as the loaders key them.
    /// </summary>
    public static class AssetLoader
    {
        /// <summary>
        /// The bundle name for a resource path ("DlgInstall/DlgInstall_Script"): the path itself,
        /// or an empty string for null, so callers can compare the result without a null check.
        /// </summary>
        public static string SafeGetBundleName(string path)
        {
            if (path == null)
                return string.Empty;
            return path;
        }
    }
}
