/*
 * Describes and runs the operation that moves one message, picked by id, from mailbox to
 * destination over IMAP. GetDescription returns the rsb schema with the shared namespace, SSL and
 * uidmode fragments plus three required inputs. Execute rejects GAE and stores the request. It
 * then points an ImapConnector at the Gmail IMAP host and port with SSL mode 1 and calls
 * MoveMessages, which is handed only the request.
 */
using System;

namespace GmailConnector
{
	/// <summary>
	/// Use the MailMove function to move a specified mail message from one mailbox to another.
	/// </summary>
	internal class MoveMessage : GmailSettings, IOperation
	{
		#region Implementation of IOperation

    /// <summary>
    /// <para>Returns a string containing the entire description of this operation.</para>
    /// </summary>
    /// <returns> string</returns>
    public string GetDescription()
    {
      DescriptionBuilder sb = new DescriptionBuilder();

      sb.Append("<rsb:info desc='");
      sb.Append("Move the specified message from mailbox to destination.");
      sb.Append("'>");

      sb.Append(GmailSettings.GmailNamespace);
      sb.Append(GmailSettings.SslSchema);

      sb.Append(GmailSettings.UidModeSchema);

      sb.Append("<input name=mailbox         desc='The mailbox where the message is currently located.' default='Inbox' required=true />");
      sb.Append("<input name=id              desc='The message ID to be moved.' required=true default='1'/>");
      // mailbox and destination both default to Inbox, so a caller who supplies neither asks to
      // move a message into the mailbox it already sits in.
      sb.Append("<input name=destination     desc='The mailbox where the message will be moved.' default='Inbox' required=true />");

      sb.Append("<output name=success        desc='Boolean response indicating whether or not the operation was successful.'/>");
      sb.Append("<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />");
      sb.Append("<output name=ssl:subject         desc='The subject of the SSL certificate.' />");

      sb.Append("</rsb:info>");

      return sb.ToString();
    }
		/// <summary>
		/// <para>Move the message to the specified folder.</para>
		/// </summary>
		/// <param name="request">The request context.</param>
		public void Execute(IRequestContext request)
		{
      // Rejecting GAE comes first, so on that platform the call fails with a MailMove error before
      // any connector exists.
      if(OperationHelper.UsingGAE())
      {
        throw GmailErrorMessages.CreateException("MailMove", "This operation is not supported on the GAE platform.", new object[0]);
      }
			this.connection = request; // set the instance version of the state.
			ImapConnector ic = new ImapConnector(request);
			ic.SetServer(GmailSettings.ImapHost);
			ic.SetPort(GmailSettings.ImapPort);
			// SSL mode, server and port must be set before MoveMessages, the call that contacts
			// the server.
			ic.SetSslMode(1);
			ic.MoveMessages();
		}
		#endregion
	}
}
