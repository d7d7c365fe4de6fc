// Stand-in for the maker's Sage.Remoting library, which can't be had: the local data store is DataStore.xml
// beside the assembly.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Sage.Configuration;

namespace Sage.Remoting
{
    /// <summary>
    /// Reads the URLs of remote objects from the local data store.
    /// </summary>
    public class DataStoreUrlReader
    {
        /// <summary>
        /// The URL that the local data store lists for an object URI.
        /// </summary>
        public string GetUrl(string objectUri)
        {
            return XDocument.Load(Paths.AssemblyFullPath("DataStore.xml")).Root.Elements("Object")
                .Where(o => (string)o.Attribute("uri") == objectUri).Select(o => (string)o.Attribute("url")).FirstOrDefault()
                ?? throw new KeyNotFoundException("The local data store lists no URL for " + objectUri);
        }
    }
}
