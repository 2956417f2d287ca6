/*
 * Describes and runs the operation that searches one mailbox with IMAP search keys and lists the
 * matching messages. Results can be paged and can carry Gmail labels, thread IDs and, optionally,
 * bodies or attachments. GetDescription returns the rsb schema. Execute rejects GAE and stores the
 * request. It then configures an ImapConnector for the Gmail IMAP host and port over SSL mode 1,
 * enables Gmail extensions and calls the connector's FindMailboxes. Unlike ListMessages, Execute
 * validates no input itself; the connector is given only the request.
 */
namespace GmailConnector
{
	/// <summary>
	/// <para>Use the MailSearch function to search the specified mailbox.</para>
	/// </summary>
	internal class SearchMessages: GmailSettings, IOperation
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
      sb.Append("Search the specified mailbox using searchcriteria.");
      sb.Append("'>");

      sb.Append(GmailSettings.GmailNamespace);
      sb.Append(GmailSettings.SslSchema);

      sb.Append(GmailSettings.UidModeSchema);

      sb.Append("<input name=mailbox             desc='The mailbox where the message is located.' default='Inbox' required=true />");
      // Unlike ListMessages, maxitems here is neither required nor defaulted, so leaving it out
      // puts no cap on the number of matches listed.
      sb.Append("<input name=maxitems            desc='The maximum number of messages to list. The default lists all messages matching the search.' />");
      // Several search keys separated by spaces must all hold for a message to match. For example,
      // 'UNSEEN FLAGGED' matches only messages that are both unread and flagged.
      sb.Append("<input name=searchcriteria      desc='The search criteria to use for the search operation (ie, SENTSINCE dd-MMM-yyyy). The exact format of the search criteria is specified by the IMAP RFCs. The string consists of one or more search keys and their corresponding values (if any) separated by spaces, for example: &apos;SINCE 1-Feb-1994 NOT FROM Smith&apos;.' def='ALL' required='true'/>");
      sb.Append("<input name=showlabels          desc='Whether to return the Gmail labels.' default='FALSE' />");
      sb.Append("<input name=showthreadid        desc='Whether to return the Gmail thread ID.' default='FALSE' />");
      // itemsperpage and startpageindex select one zero-based page of the matches. The
      // nextpageindex and messagestolist outputs are what a later call sends back to continue.
      sb.Append("<input name=itemsperpage        desc='The maximum number of items to be returned per page.' />");
      sb.Append("<input name=startpageindex      desc='The page index to begin listing items at. (Zero-based index)' />");
      // messagestolist is declared both as an input and as an output. The ID list returned by one
      // call can be handed to the next, so paging through results needs only one search sent to
      // the server.
      sb.Append("<input name=messagestolist      desc='A space separated list of messagesIds to be listed.  This is used when using paging so that only a single search needs to be sent to google.' />");
      sb.Append("<input name=pagewisePush        desc='Determines what order to push items returned by the fetch.  This necessary so page orders arent flipped when the msgSet=4,3,2,1 and the fetch response msgset=1,2,3,4.  If false, we assume response msgset to be ascending, ignoring the msgSet order input.' default='FALSE' />");
      // These three inputs each add work per message. Setting attachmentfolder means
      // attachmentdata stays empty and the bytes are written to files instead.
      sb.Append("<input name=IncludeMessage      desc='Determines whether to include message body and message headers in the listing.  This will greatly decrease performance.' default='FALSE'/>");
      sb.Append("<input name=downloadattachments desc='Whether to return attachment data in the mail msesage. This will be Base64 Encoded.' default='FALSE' />");
      sb.Append("<input name=attachmentfolder    desc='Folder to download attachments to.  If this is set, AttachmentData will not contain data, data will be written to files.' />");
            
      sb.Append("<output name=date               desc='The date of the current message that matches the search criteria.'/>");
      sb.Append("<output name=fromemail          desc='The from email of the current message that matches the search criteria.' />");
      sb.Append("<output name=fromname           desc='The from name of the current message that matches the search criteria.'/>");
      sb.Append("<output name=id                 desc='The id of the current message that matches the search criteria.'/>");
      // location is output only by search: each match reports the mailbox it was found in, which
      // ListMessages has no output for.
      sb.Append("<output name=location           desc='The mailbox where the message is located.'/>");
      sb.Append("<output name=size               desc='The size of the current message that matches the search criteria.'/>");
      sb.Append("<output name=subject            desc='The subject of the current message that matches the search criteria.'/>");
      sb.Append("<output name=toname             desc='The To names of the message.'/>");
      sb.Append("<output name=toemail            desc='The To email addresses of the current message.'/>");
      sb.Append("<output name=ccname             desc='The CC names of the message.'/>");
      sb.Append("<output name=ccemail            desc='The CC email addresses of the message.'/>");
      sb.Append("<output name=from               desc='The name and email address of the sender.' />");
      sb.Append("<output name=to                 desc='The semicolon separated list of names and email addresses of the recipients.' />");
      sb.Append("<output name=cc                 desc='The semicolon separated list of names and email addresses of the CCed recipients.' />");
      sb.Append("<output name=bcc                desc='The semicolon separated list of names and email addresses of the BCCed recipients.' />");
      sb.Append("<output name=attachments        desc='The attachment file names included in the message.'/>");
      sb.Append("<output name=attachmentdata     desc='The base64 encoded attachment data included with the message.' />");
      sb.Append("<output name=labels             desc='The labels of the message. They are separate by space. Gmail treats labels as mailboxs.'/>");
      sb.Append("<output name=threadid           desc='The thread id of the message. Gmail provides a thread ID to associate groups of messages in the same manner as in the Gmail web interface.'/>");
      // Names ending in # declare repeating outputs, one set of contenttype, filename, id and size
      // for each part of a matched message.
      sb.Append("<output name=part:contenttype#  desc='The content type of the message part.' />");
      sb.Append("<output name=part:filename#     desc='The filename of the message part.' />");
      sb.Append("<output name=part:id#           desc='The ID of the message part.' />");
      sb.Append("<output name=part:size#         desc='The size of the message part.' />");
      sb.Append("<output name=nextpageindex      desc='The next page index to be listed.' />");
      sb.Append("<output name=messagestolist     desc='A space separated list of messagesIds to be listed.  This is used when using paging so that only a single search needs to be sent to google.' />");
      sb.Append("<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />");
      sb.Append("<output name=ssl:subject         desc='The subject of the SSL certificate.' />");

      sb.Append("</rsb:info>");

      return sb.ToString();
    }

		/// <summary>
		/// <para>Search the specified mailbox using searchcriteria.</para>
		/// </summary>
		/// <param name="request">The request context.</param>
		public void Execute(IRequestContext request)
		{
      // Rejecting GAE comes first, so on that platform the call fails with a MailSearch error
      // before any connection.
      if(OperationHelper.UsingGAE())
      {
        throw GmailErrorMessages.CreateException("MailSearch", "This operation is not supported on the GAE platform.", new object[0]);
      }
			this.connection = request; // set the instance version of the state.
			ImapConnector ic = new ImapConnector(request);
			ic.SetServer(GmailSettings.ImapHost);
			ic.SetPort(GmailSettings.ImapPort);
			ic.SetSslMode(1);
			// As in ListMessages, Gmail extensions are enabled before the connector is asked to
			// act, and this operation declares the labels and threadid outputs.
			ic.EnableGmailExtensions(true);
			// The search is started by FindMailboxes. The connector has only the request to go on
			// for mailbox, criteria and paging.
			ic.FindMailboxes();
		}
		#endregion
	}
}
