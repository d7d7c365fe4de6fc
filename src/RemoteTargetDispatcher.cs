using System;
using System.Runtime.InteropServices;


namespace Sage.Messaging
{
    /// <summary>
    /// RemoteTargetDispatcher routes messages through the remote target service message board.
    /// </summary>
    [ComVisible(false)]
    public class RemoteTargetDispatcher : RemoteMessageChannel, IMessageTargetWithReturn
    {
        #region Support methods

        /// <summary>
        /// Virtual factory method. Override this method to grab message board from
        /// a different routing catalog.
        /// </summary>
        /// <returns></returns>
        protected override IMessageBoard CreateCatalogFactoryMethod()
        {
            // The board is loaded from the RemoteTargetService subfolder of the routing catalog
            // root, for example root + "\RemoteTargetService".
            String root = MessagingConfigLocator.RoutingCatalogFoldersPath;
            return MessageBoardFactory.CreateMessageBoardFromCatalogFolder(root + "\\RemoteTargetService");
        }

        #endregion Support methods
 
        #region IMessageTargetWithReturn methods

        string IMessageTargetWithReturn.ReceiveMessage(string xmlTypeDescriptor, object argument)
        {
            // Received messages are answered synchronously through SendMessage, so the caller gets
            // the board's response XML directly.
            return LocalMessageBoard.SendMessage(xmlTypeDescriptor, argument);
        }

        #endregion
    }
}
