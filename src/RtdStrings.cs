using Sage.Configuration;

namespace Sage.Messaging
{
    /// <summary>
    /// Placeholder for class of constants defined for TSRemoteTargetDispatcher.
    /// </summary>
    internal sealed class RtdStrings
    {
        /// <summary>
        /// Resolved once, when the class is first used, from the path of the running assembly.
        /// </summary>
        internal static readonly string RTD_ACTIVATION_FILE = Paths.AssemblyFullPath("rtd.xml");
    }
}
