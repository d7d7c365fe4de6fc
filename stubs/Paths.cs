// Stand-in for the maker's Sage.Configuration library, which can't be had: only what this program calls.
using System.IO;
using System.Reflection;

namespace Sage.Configuration
{
    /// <summary>
    /// Paths of the installed program.
    /// </summary>
    public static class Paths
    {
        /// <summary>
        /// The full path of a file in the folder of the running assembly.
        /// </summary>
        public static string AssemblyFullPath(string fileName)
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), fileName);
        }
    }
}
