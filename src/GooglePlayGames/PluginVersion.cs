namespace GooglePlayGames
{
    using UnityEngine;

    /// <summary>
    /// Plugin version.
    /// </summary>
    public class PluginVersion
    {
        /// <summary>
        /// The version int.
        /// </summary>
        public const int VersionInt = 2306;

        /// <summary>
        /// The version string.
        /// </summary>
        public const string VersionString = "0.9.02";

        /// <summary>
        /// The minimum version of Google Play Services required to run.
        /// </summary>
        public const long MinGmsCoreVersionCode = 4452000;
    }
}
