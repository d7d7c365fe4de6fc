using System;
using Sage.Activation;
using Sage.Remoting;

namespace Sage.Messaging
{

    /// <summary>
    /// The RemoteTargetServiceClientProxy (RTSCP) shields client programs from the details of 
    /// of using the remoting layer and the remote target service. The client can get a reference
    /// to the local remote target service(RTS), via the RTSCP, or a reference to a remote RTS. 
    /// Unit tests and smaller client programs should also be considerred clients.
    /// </summary>
    public class RemoteTargetServiceClientProxy
    {

        /// <summary>
        /// Constructor for proxy.
        /// </summary>
        public RemoteTargetServiceClientProxy() : this(Environment.MachineName) { }

        /// <summary>
        /// Field initializers run before the constructor body, so the reader is ready when the
        /// local URL is read.
        /// </summary>
        Sage.Remoting.DataStoreUrlReader _reader = new DataStoreUrlReader();

        string _serverUrl;
        string _localUrl;
        IMessageChannel _rtsChannel;
        IMessageChannel _localChannel;
        ITargetCache _rtsCache;
        ITargetCache _localCache;

        /// <summary>
        /// This version is used for talking to different machines. The local channel
        /// URL is read from the local data store.
        /// </summary>
        /// <param name="machineName"></param>
        public RemoteTargetServiceClientProxy(String machineName)
        {
            // The local channel URL comes from the local data store, not from machineName, so it
            // points at this host even when a remote machine is given.
            _localUrl = _reader.GetUrl("LocalChannel.rem");
            _serverUrl = String.Format("pipe://{0}/RTS/RemoteTargetDispatcher.rem", machineName);
        }

        /// <summary>
        /// Message channel of the local host, created on first use.
        /// </summary>
        public IMessageChannel LocalHostMessageChannel
        {
            get
            {
                // The channel is created on first access and reused afterwards; the null check is
                // not locked.
                if (_localChannel == null)
                    _localChannel = CreateMessageChannel(_localUrl);
                return _localChannel;
            }
        }

        /// <summary>
        /// Message channel of the remote target service, created on first use.
        /// </summary>
        public IMessageChannel RemoteMessageChannel
        {
            get
            {
                if (_rtsChannel == null)
                    _rtsChannel = CreateMessageChannel(_serverUrl);
                return _rtsChannel;
            }
        }

        /// <summary>
        /// Target cache of the local host, created on first use.
        /// </summary>
        public ITargetCache LocalHostTargetCache
        {
            get
            {
                // The cache and the channel for the same URL are created as separate remote
                // objects, each requested through its own interface name.
                if (_localCache == null)
                    _localCache = CreateTargetCache(_localUrl);
                return _localCache;
            }
        }

        /// <summary>
        /// Target cache of the remote target service, created on first use.
        /// </summary>
        public ITargetCache RemoteTargetCache
        {
            get
            {
                if (_rtsCache == null)
                    _rtsCache = CreateTargetCache(_serverUrl);
                return _rtsCache;
            }
        }

        /// <summary>
        /// The remote object is requested by interface name from tsMessagingInterfaces.dll at the
        /// given URL.
        /// </summary>
        private IMessageChannel CreateMessageChannel(string url)
        {
            TypeReader reader = new TypeReader("Sage.Messaging.IMessageChannel", "tsMessagingInterfaces.dll", "", url);
            TypeFactory tf = new TypeFactory(reader);
            return (IMessageChannel)tf.GetRemoteObject();
        }

        private ITargetCache CreateTargetCache(string url)
        {

            TypeReader reader = new TypeReader("Sage.Messaging.ITargetCache", "tsMessagingInterfaces.dll", "", url);
            TypeFactory tf = new TypeFactory(reader);
            return (ITargetCache)tf.GetRemoteObject();
        }

    }

}
