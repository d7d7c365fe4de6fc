namespace Sage.Messaging
{
    /// <summary>
    /// Sends and posts messages described by an XML type descriptor.
    /// </summary>
    public interface IMessageChannel
    {
        string SendMessage(string xmlMsgTypeDescriptor, object argument);
        void PostMessage(string xmlMsgTypeDescriptor, object argument, IPostMessageReturn msgResponseSink);
    }

    /// <summary>
    /// Targets that a message board routes to besides those of its catalog.
    /// </summary>
    public interface ITargetCache
    {
        void AddRunningTarget(string msgId, object target);
        void RemoveRunningTarget(string msgId, object target);
        void RemoveRunningTargets(string msgId);
        void AddUniversalTarget(object target);
        void RemoveUniversalTarget(object target);
        void RemoveUniversalTargets();
    }

    /// <summary>
    /// A message target that answers with response XML.
    /// </summary>
    public interface IMessageTargetWithReturn
    {
        string ReceiveMessage(string xmlTypeDescriptor, object argument);
    }

    /// <summary>
    /// Receives the response XML of a posted message.
    /// </summary>
    public interface IPostMessageReturn
    {
        void ReceiveResponse(string responseXml);
    }
}
