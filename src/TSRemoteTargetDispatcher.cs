using System;
using System.Runtime.Remoting;

namespace Sage.Messaging
{
    /// <summary>
    /// Hosts the remote target service as configured in rtd.xml until Enter or the end of input.
    /// </summary>
    internal static class TSRemoteTargetDispatcher
    {
        static void Main()
        {
            RemotingConfiguration.Configure(RtdStrings.RTD_ACTIVATION_FILE, false);
            Console.WriteLine("Remote target service is serving; press Enter to stop.");
            Console.ReadLine();
        }
    }
}
