using System;
using System.Runtime.InteropServices;

namespace Sage.Messaging
{
    /// <summary>
    /// Remotable message channel and target cache that forwards calls to the local message board.
    /// </summary>
    [ComVisible(false)]
    public class RemoteMessageChannel : MarshalByRefObject, ITargetCache, IMessageChannel
    {
        /// <summary>
        /// Created lazily on first use and then kept for the life of this object; every channel and
        /// cache call goes through the same board.
        /// </summary>
        private IMessageBoard _mb;
        private readonly object _mbLock = new object();

        /// <summary>
        /// Constructor.
        /// </summary>
        public RemoteMessageChannel() { }

        /// <summary>
        /// Gives the object a lifetime that never expires. 
        /// <para>
        /// Part of .NET Remoting implementation.
        /// </para> 
        /// </summary>
        /// <returns></returns>
        public override object InitializeLifetimeService()
        {
            // A null lease means remoting never disconnects this object, so clients holding a
            // proxy keep working however long they stay idle.
            return null;
        }

        #region ITargetCache methods

        /// <summary>
        /// Each cache call goes to the target cache of the same message board that sends and posts,
        /// so targets registered here are the ones that board routes to.
        /// </summary>
        void ITargetCache.RemoveUniversalTargets()
        {
            LocalTargetCache.RemoveUniversalTargets();
        }

        void ITargetCache.AddRunningTarget(string msgId, object target)
        {
            LocalTargetCache.AddRunningTarget(msgId, target);
        }

        void ITargetCache.RemoveRunningTargets(string msgId)
        {
            LocalTargetCache.RemoveRunningTargets(msgId);
        }

        void ITargetCache.RemoveRunningTarget(string msgId, object target)
        {
            LocalTargetCache.RemoveRunningTarget(msgId, target);
        }

        void ITargetCache.AddUniversalTarget(object target)
        {
            LocalTargetCache.AddUniversalTarget(target);
        }

        void ITargetCache.RemoveUniversalTarget(object target)
        {
            LocalTargetCache.RemoveUniversalTarget(target);
        }

        #endregion

        #region IMessageChannel methods

        string IMessageChannel.SendMessage(string xmlMsgTypeDescriptor, object argument)
        {
            return LocalMessageBoard.SendMessage(xmlMsgTypeDescriptor, argument);
        }

        void IMessageChannel.PostMessage(string xmlMsgTypeDescriptor, object argument, IPostMessageReturn msgResponseSink)
        {
            LocalMessageBoard.PostMessage(xmlMsgTypeDescriptor, argument, msgResponseSink);
        }

        #endregion

        #region Support methods

        /// <summary>
        /// The check and assignment are locked, so first calls arriving together on different
        /// remoting threads share one board.
        /// </summary>
        protected IMessageBoard LocalMessageBoard
        {
            get
            {
                lock (_mbLock)
                {
                    if (_mb == null)
                        _mb = CreateCatalogFactoryMethod();
                    return _mb;
                }
            }
        }

        protected ITargetCache LocalTargetCache
        {
            // Reading the cache also creates the message board if it does not exist yet.
            get { return LocalMessageBoard.TargetCache; }
        }

        /// <summary>
        /// Virtual factory method. Override this method to grab message board from
        /// a different routing catalog.
        /// </summary>
        /// <returns></returns>
        protected virtual IMessageBoard CreateCatalogFactoryMethod()
        {
            // Subclasses replace this to load the board from a different routing catalog; it is
            // called at most once per instance.
            return MessageBoardFactory.Make();
        }

        #endregion Support methods
    }
}
