/*
 * Describes and runs the operation that lists the messages in one mailbox, with optional paging,
 * Gmail-specific fields and message bodies or attachments. GetDescription returns the rsb schema.
 * Execute rejects GAE and stores the request. It then checks that startid is not combined with
 * uidmode. Finally it configures an ImapConnector for the Gmail IMAP host and port over SSL mode
 * 1, enables Gmail extensions and calls ListMessages. That startid check is the only input
 * validation done here before the server is contacted; every other input reaches the connector
 * only through the request.
 */
using System.Collections.Generic;

namespace GmailConnector
{
	/// <summary>
	/// <para>Use the MailListMessages function to list the messages in the specified mailbox.</para>
	/// </summary>
	internal class ListMessages: GmailSettings, IOperation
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
      sb.Append("Lists all messages in the specified mailbox.");
      sb.Append("'>");

      sb.Append(GmailSettings.GmailNamespace);
      sb.Append(GmailSettings.SslSchema);

      // Execute reads a uidmode input to decide whether startid may be used; the startid
      // description below states the same rule to callers.
      sb.Append(GmailSettings.UidModeSchema);

      // maxitems is marked required but carries a default of 40, so an omitted value falls back to
      // 40.
      sb.Append("<input name=maxitems             desc='The maximum number of messages to list. The default lists all messages in the mailbox.' required=true default=40 />");
      sb.Append("<input name=mailbox              desc='The mailbox where the message is located.' default='Inbox'/>");
      sb.Append("<input name=startid              desc='The message id number to start with. The default starts with the most recent message. Note that this is only valid if &apos;uidmode&apos; is FALSE.' />");
      // The show* flags ask for the Gmail-only labels, threadid and msgid outputs, and Execute
      // enables the connector's Gmail extensions for this operation.
      sb.Append("<input name=showlabels           desc='Whether to return the Gmail labels.' default='FALSE'/>");
      sb.Append("<input name=showthreadid         desc='Whether to return the Gmail thread ID.' default='FALSE'/>");
      sb.Append("<input name=showmsgid            desc='Whether to return the Gmail MSG ID.' default='FALSE'/>");
      // itemsperpage and startpageindex together select one page counted from zero, and the
      // nextpageindex output declared further down is the index to pass in for the following page.
      sb.Append("<input name=itemsperpage         desc='The maximum number of items to be returned per page.' />");
      sb.Append("<input name=startpageindex       desc='The page index to begin listing items at. (Zero-based index)' />");
      sb.Append("<input name=pagewisePush         desc='Determines what order to push items returned by the fetch.  This necessary so page orders arent flipped when the msgSet=4,3,2,1 and the fetch response msgset=1,2,3,4.  If false, we assume response msgset to be ascending, ignoring the msgSet order input.' default='FALSE' />");
      // These three inputs each add work per message. Setting attachmentfolder changes what
      // attachmentdata carries: it stays empty and the bytes are written to files instead.
      sb.Append("<input name=IncludeMessage       desc='Determines whether to include message body and message headers in the listing.  This will greatly decrease performance.' default='FALSE'/>");
      sb.Append("<input name=downloadattachments  desc='Whether to return attachment data in the mail msesage. This will be Base64 Encoded.' default='FALSE' />");
      sb.Append("<input name=attachmentfolder     desc='Folder to download attachments to.  If this is set, AttachmentData will not contain data, data will be written to files.' />");
      
      sb.Append("<output name=date                desc='The date the current message was sent.'/>");
      sb.Append("<output name=flags               desc='The flags set on the current message.'/>");
      sb.Append("<output name=fromname            desc='The sender name of the current message.' />");
      sb.Append("<output name=fromemail           desc='The sender email address of the current message.' />");
      sb.Append("<output name=id                  desc='The id of the current message.'/>");
      sb.Append("<output name=size                desc='The size, in bytes, of the current message.'/>");
      sb.Append("<output name=subject             desc='The subject of the current message.'/>");
      sb.Append("<output name=toname              desc='The To names of the message.'/>");
      sb.Append("<output name=toemail             desc='The To email addresses of the current message.'/>");
      sb.Append("<output name=ccname              desc='The CC names of the message.'/>");
      sb.Append("<output name=ccemail             desc='The CC email addresses of the message.'/>");
      sb.Append("<output name=from                desc='The name and email address of the sender.' />");
      sb.Append("<output name=to                  desc='The semicolon separated list of names and email addresses of the recipients.' />");
      sb.Append("<output name=cc                  desc='The semicolon separated list of names and email addresses of the CCed recipients.' />");
      sb.Append("<output name=bcc                 desc='The semicolon separated list of names and email addresses of the BCCed recipients.' />");
      sb.Append("<output name=attachments         desc='The attachment file names included in the message.'/>");
      sb.Append("<output name=attachmentdata      desc='The base64 encoded attachment data included with the message.' />");
      sb.Append("<output name=labels              desc='The labels of the message. They are separate by space. Gmail treats labels as mailboxs.'/>");
      sb.Append("<output name=threadid            desc='The thread id of the message. Gmail provides a thread ID to associate groups of messages in the same manner as in the Gmail web interface.'/>");
      sb.Append("<output name=msgid               desc='The msg id of the message. Gmail provides a globally unique msg id, separate from the IMAP ID/UID.'/>");
      // Names ending in # declare repeating outputs, one set of contenttype, filename, id and size
      // for each part of a message.
      sb.Append("<output name=part:contenttype#   desc='The content type of the message part.' />");
      sb.Append("<output name=part:filename#      desc='The filename of the message part.' />");
      sb.Append("<output name=part:id#            desc='The ID of the message part.' />");
      sb.Append("<output name=part:size#          desc='The size of the message part.' />");
      sb.Append("<output name=nextpageindex       desc='The next page index to be listed.' />");
      sb.Append("<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />");
      sb.Append("<output name=ssl:subject         desc='The subject of the SSL certificate.' />");

      sb.Append("</rsb:info>");

      return sb.ToString();
    }
		/// <summary>
		/// <para>List the messages in the specified mailbox.</para>
		/// </summary>
		/// <param name="request">The request context.</param>
		public void Execute(IRequestContext request)
		{
      // Rejecting GAE comes before the uidmode check, so on that platform the caller sees the
      // platform error even if the inputs are also invalid.
      if(OperationHelper.UsingGAE())
      {
        throw GmailErrorMessages.CreateException("MailListMessages", "This operation is not supported on the GAE platform.", new object[0]);
      }
			this.connection = request; // set the instance version of the state.

      // uidmode is parsed with IntParser.ToBoolean, and the startid rule is enforced only when it
      // is true. A blank or whitespace-only startid passes, because IsNullOrWhiteSpace treats it
      // as absent. Example: uidmode TRUE with startid 5 throws a MailListMessages error before any
      // connection is made.
      bool uidmode = IntParser.ToBoolean(request.GetRSBInput("uidmode"));
      if(uidmode)
      {
        if(!OperationHelper.IsNullOrWhiteSpace(request.GetRSBInput("startid")))
        {
          throw GmailErrorMessages.CreateException("MailListMessages", "'startid' is only valid when 'uidmode' is FALSE.", new object[0]);
        }
      }

			ImapConnector ic = new ImapConnector(request);
			ic.SetServer(GmailSettings.ImapHost);
			ic.SetPort(GmailSettings.ImapPort);
			ic.SetSslMode(1);
			// Among these operations, only listing and searching turn Gmail extensions on, and
			// they are the ones whose outputs include labels and thread IDs.
			ic.EnableGmailExtensions(true);
			ic.ListMessages();
		}
		#endregion
	}
}
