using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Sage.Messaging
{
    /// <summary>
    /// A message channel with the cache of the targets it routes to.
    /// </summary>
    public interface IMessageBoard : IMessageChannel
    {
        ITargetCache TargetCache { get; }
    }

    /// <summary>
    /// Makes the message board of a routing catalog folder.
    /// </summary>
    public static class MessageBoardFactory
    {
        /// <summary>
        /// The board of the root routing catalog folder.
        /// </summary>
        public static IMessageBoard Make()
        {
            return CreateMessageBoardFromCatalogFolder(MessagingConfigLocator.RoutingCatalogFoldersPath);
        }

        public static IMessageBoard CreateMessageBoardFromCatalogFolder(string folder)
        {
            return new MessageBoard(folder);
        }
    }

    /// <summary>
    /// Routes a message by the id of its descriptor to the first running target of that id, else to
    /// the target of its catalog's route, else to the first universal target.
    /// </summary>
    public class MessageBoard : IMessageBoard, ITargetCache
    {
        private readonly object _lock = new object();
        private readonly Dictionary<string, string> _routes;
        private readonly Dictionary<string, object> _catalogTargets = new Dictionary<string, object>();
        private readonly List<KeyValuePair<string, object>> _runningTargets = new List<KeyValuePair<string, object>>();
        private readonly List<object> _universalTargets = new List<object>();

        /// <summary>
        /// Reads the routes of Catalog.xml in the folder.
        /// </summary>
        public MessageBoard(string catalogFolder)
        {
            _routes = XDocument.Load(Path.Combine(catalogFolder, "Catalog.xml")).Root.Elements("Route")
                .ToDictionary(r => (string)r.Attribute("id"), r => (string)r.Attribute("type"));
        }

        public ITargetCache TargetCache
        {
            get { return this; }
        }

        public string SendMessage(string xmlMsgTypeDescriptor, object argument)
        {
            return FindTarget(xmlMsgTypeDescriptor).ReceiveMessage(xmlMsgTypeDescriptor, argument);
        }

        /// <summary>
        /// Finds the target at once, then calls it on a pool thread and hands its response to the sink.
        /// </summary>
        public void PostMessage(string xmlMsgTypeDescriptor, object argument, IPostMessageReturn msgResponseSink)
        {
            IMessageTargetWithReturn target = FindTarget(xmlMsgTypeDescriptor);
            Task.Run(() =>
            {
                string responseXml = target.ReceiveMessage(xmlMsgTypeDescriptor, argument);
                if (msgResponseSink != null)
                    msgResponseSink.ReceiveResponse(responseXml);
            });
        }

        public void AddRunningTarget(string msgId, object target)
        {
            lock (_lock) _runningTargets.Add(new KeyValuePair<string, object>(msgId, target));
        }

        public void RemoveRunningTarget(string msgId, object target)
        {
            lock (_lock) _runningTargets.RemoveAll(p => p.Key == msgId && p.Value.Equals(target));
        }

        public void RemoveRunningTargets(string msgId)
        {
            lock (_lock) _runningTargets.RemoveAll(p => p.Key == msgId);
        }

        public void AddUniversalTarget(object target)
        {
            lock (_lock) _universalTargets.Add(target);
        }

        public void RemoveUniversalTarget(object target)
        {
            lock (_lock) _universalTargets.Remove(target);
        }

        public void RemoveUniversalTargets()
        {
            lock (_lock) _universalTargets.Clear();
        }

        private IMessageTargetWithReturn FindTarget(string xmlMsgTypeDescriptor)
        {
            string msgId = (string)XElement.Parse(xmlMsgTypeDescriptor).Attribute("id");
            string typeName;
            lock (_lock)
            {
                object target = _runningTargets.FirstOrDefault(p => p.Key == msgId).Value;
                if (target == null && _routes.TryGetValue(msgId, out typeName) && !_catalogTargets.TryGetValue(msgId, out target))
                    _catalogTargets[msgId] = target = Activator.CreateInstance(Type.GetType(typeName, true));
                target = target ?? _universalTargets.FirstOrDefault();
                if (target == null)
                    throw new InvalidOperationException("No target for message id '" + msgId + "'.");
                return (IMessageTargetWithReturn)target;
            }
        }
    }
}
