using System.IO;

namespace Sage.Messaging
{
    /// <summary>
    /// Folders of the installed messaging version.
    /// </summary>
    public static class MessagingConfigLocator
    {
        /// <summary>
        /// The folder of the running assembly.
        /// </summary>
        public static string VersionFolderPath
        {
            get { return Path.GetDirectoryName(typeof(MessagingConfigLocator).Assembly.Location); }
        }

        /// <summary>
        /// The root folder of the routing catalogs.
        /// </summary>
        public static string RoutingCatalogFoldersPath
        {
            get { return Path.Combine(VersionFolderPath, "RoutingCatalogs"); }
        }
    }
}
