// Stand-in for the maker's Sage.Activation library, which can't be had. A pipe:// URL is reached through
// .NET's IPC channel, the framework's own named-pipe transport: pipe://machine/port/objectUri becomes
// ipc://port/objectUri, which serves this machine only.
using System;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Text.RegularExpressions;
using Sage.Configuration;

namespace Sage.Activation
{
    /// <summary>
    /// Names a type, the assembly file beside the running assembly that holds it, and the URL of its object.
    /// </summary>
    public class TypeReader
    {
        public TypeReader(string typeName, string assemblyFile, string unused, string url)
        {
            TypeName = typeName;
            AssemblyFile = assemblyFile;
            Url = url;
        }

        public string TypeName { get; }
        public string AssemblyFile { get; }
        public string Url { get; }
    }

    /// <summary>
    /// Makes the objects that a TypeReader names.
    /// </summary>
    public class TypeFactory
    {
        private readonly TypeReader _reader;

        public TypeFactory(TypeReader reader)
        {
            _reader = reader;
        }

        /// <summary>
        /// A proxy of the remote object; the first call registers an IPC channel with a unique port name,
        /// so that the server can call this process's targets and sinks back.
        /// </summary>
        public object GetRemoteObject()
        {
            Type type = Assembly.LoadFrom(Paths.AssemblyFullPath(_reader.AssemblyFile)).GetType(_reader.TypeName, true);
            if (ChannelServices.RegisteredChannels.Length == 0)
                ChannelServices.RegisterChannel(new IpcChannel(Guid.NewGuid().ToString("N")), false);
            return Activator.GetObject(type, Regex.Replace(_reader.Url, "^pipe://[^/]*/", "ipc://"));
        }
    }
}
