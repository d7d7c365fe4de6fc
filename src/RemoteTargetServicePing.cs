/*
 * Answers every message with an XML success response carrying a fixed "ping" value of "alive" and
 * the configured version folder path.
 */
namespace Sage.Messaging
{
    /// <summary>
    /// A trivial Ping operation
    /// </summary>
    public class RemoteTargetServicePing : IMessageTargetWithReturn
    {
        /// <summary>
        /// Both parameters are ignored, so any message type and argument get the same reply.
        /// </summary>
        public string ReceiveMessage(string xmlTypeDescriptor, object argument)
        {
            var msg = new SuccessResponse();
            msg.ReturnParams.Add(new ReturnParam("ping", "alive", "xsd:string"));
            msg.ReturnParams.Add(new ReturnParam("VersionFolderPath", MessagingConfigLocator.VersionFolderPath, "xsd:string"));
            return msg.Xml;
        }
    }
}
