/*
 * Describes and runs the operation that lists the IMAP mailboxes matching a pattern.
 * GetDescription returns the rsb markup for the searchcriteria, subscribedonly and
 * outputMailboxOnly inputs and for the per-mailbox outputs. Execute rejects GAE and stores the
 * request. It then lets an ImapConnector, aimed at the Gmail IMAP host and port over SSL mode 1,
 * produce the listing from that request. Unlike the message operations, no UidModeSchema fragment
 * is appended, since no message IDs are involved.
 */
using System.Collections.Generic;

namespace GmailConnector
{
	/// <summary>
	/// <para>Use the MailListMailboxes function to list the available mailboxes.</para>
	/// </summary>
	internal class ListMailboxes: GmailSettings, IOperation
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
      sb.Append("Lists all mailboxes matching the search criteria.");
      sb.Append("'>");

      sb.Append(GmailSettings.GmailNamespace);
      sb.Append(GmailSettings.SslSchema);

      // The default pattern * matches every mailbox, while a prefix pattern such as Inbox.*
      // narrows the list to one branch of the hierarchy.
      sb.Append("<input name=searchcriteria      desc='The search criteria for the mailboxes to list (ex: *, Inbox.*, Inbox).' default='*' required=true />");
      sb.Append("<input name=subscribedonly      desc='Whether or not to only list subscribed mailboxes.' default='false' values='true,false'/>");
      // When outputMailboxOnly is true, the messages, recent and flags outputs declared below are
      // not filled, trading detail for speed.
      sb.Append("<input name=outputMailboxOnly   desc='Whether or not to only return the mailbox name, this will not return message count, recent message count, or flags. But is significantly faster.' default='false' values='true,false' />");

      sb.Append("<output name=flags              desc='The mailbox flags in the current listing that matches the search criteria.'/>");
      sb.Append("<output name=mailbox            desc='The mailbox name in the current listing that matches the search criteria.'/>");
      sb.Append("<output name=messages           desc='The number of messages in the mailbox.'/>");
      sb.Append("<output name=recent             desc='The number of recent messages in the mailbox.'/>");
      sb.Append("<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />");
      sb.Append("<output name=ssl:subject         desc='The subject of the SSL certificate.' />");

      sb.Append("</rsb:info>");

      return sb.ToString();
    }
		/// <summary>
		/// <para>List the Google mailboxes on the server.</para>
		/// </summary>
		/// <param name="request">The request context.</param>
		public void Execute(IRequestContext request)
		{
      // Rejecting GAE comes first, so on that platform the call fails with a MailListMailboxes
      // error before any connector is built.
      if(OperationHelper.UsingGAE())
      {
        throw GmailErrorMessages.CreateException("MailListMailboxes", "This operation is not supported on the GAE platform.", new object[0]);
      }
			this.connection = request; // set the instance version of the state.
			ImapConnector ic = new ImapConnector(request);
			ic.SetServer(GmailSettings.ImapHost);
			ic.SetPort(GmailSettings.ImapPort);
			// The connection settings must all be in place before ListMailboxes, which is the call
			// that talks to the server.
			ic.SetSslMode(1);
			ic.ListMailboxes();
		}
		#endregion
	}
}
