/*
 * Describes and runs the operation that renames a mailbox. GetDescription returns the rsb schema
 * with two required inputs, mailbox and newname, and no uidmode fragment, since no message IDs are
 * involved. Execute rejects GAE and stores the request. It then configures an ImapConnector for
 * the Gmail IMAP host and port with SSL mode 1 and calls RenameMailbox, which is handed only the
 * request.
 */
using System;

namespace GmailConnector
{
	/// <summary>
	/// <para>Use the MailRenameMailbox function to rename the specified mailbox.</para>
	/// </summary>
	internal class RenameMailbox: GmailSettings, IOperation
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
      sb.Append("Rename a mailbox on the server.");
      sb.Append("'>");

      sb.Append(GmailSettings.GmailNamespace);
      sb.Append(GmailSettings.SslSchema);

      // Neither input has a default, so both names must come from the caller.
      sb.Append("<input name=mailbox         desc='The mailbox to be renamed.' required=true />");
      sb.Append("<input name=newname         desc='The new name for the mailbox.' required=true />");
      
      sb.Append("<output name=success        desc='Boolean response indicating whether or not the operation was successful.'/>");
      sb.Append("<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />");
      sb.Append("<output name=ssl:subject         desc='The subject of the SSL certificate.' />");

      sb.Append("</rsb:info>");

      return sb.ToString();
    }
		/// <summary>
		/// <para>Rename the specified mailbox.</para>
		/// </summary>
		/// <param name="request">The request context.</param>
		public void Execute(IRequestContext request)
		{
      // Rejecting GAE comes first, so on that platform the call fails with a MailRenameMailbox
      // error before any connection.
      if(OperationHelper.UsingGAE())
      {
        throw GmailErrorMessages.CreateException("MailRenameMailbox", "This operation is not supported on the GAE platform.", new object[0]);
      }
			this.connection = request; // set the instance version of the state.
			ImapConnector ic = new ImapConnector(request);
			ic.SetServer(GmailSettings.ImapHost);
			ic.SetPort(GmailSettings.ImapPort);
			// The connection settings must be complete before RenameMailbox, which is the call
			// that contacts the server.
			ic.SetSslMode(1);
			ic.RenameMailbox();
		}
		#endregion
	}
}
