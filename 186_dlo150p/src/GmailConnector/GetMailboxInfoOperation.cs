/*
 * Reads summary information about one mailbox over IMAP. Execute throws when OperationHelper.S()
 * is true. Otherwise it stores the context in the inherited connection field and has an
 * ImapConnector set to ImapHost and ImapPort run GetMailboxInfo. GetDescription declares the
 * mailbox input, which defaults to Inbox, and the name, flags, total count and unread count
 * outputs.
 */
namespace GmailConnector
{
	using System.Runtime;
	using System.Security;
	using System.Resources;

	internal class GetMailboxInfoOperation : GmailSettings, IOperation
	{
		public void Execute(IRequestContext context)
		{
			if (OperationHelper.S())
			{
				throw GmailErrorMessages.CreateException("MailGetMailboxInfo", "This operation is not supported on the GAE platform.");
			}
			// This is needed before GetMailboxInfo because the inherited base-class helpers write
			// logs, SSL details and errors through this field.
			connection = context;
	
			ImapConnector imap = new ImapConnector(context);
			imap.SetServer(ImapHost);
			imap.SetPort(ImapPort);
			imap.SetSslMode(1);
			imap.GetMailboxInfo();
		}
		
		public string GetDescription()
		{
			DescriptionBuilder info = new DescriptionBuilder();
			info.Dt("<rsb:info desc='Retrieves information about a particular mailbox.'>");
			info.Dt(GmailNamespace);
			info.Dt(SslSchema);
			info.Dt("<input name=mailbox               desc='The mailbox to get information about.' default='Inbox' required=true/>");
			info.Dt("<output name=mailbox              desc='The name of the mailbox.'/>");
			info.Dt("<output name=mailboxflags         desc='The flags associated with the mailbox.'/>");
			info.Dt("<output name=messagecount         desc='Number of messages in the mailbox.'/>");
			info.Dt("<output name=unreadmessagecount   desc='Number of unread messages in the mailbox.'/>");
			info.Dt("<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />");
			info.Dt("<output name=ssl:subject         desc='The subject of the SSL certificate.' />");
			info.Dt("</rsb:info>");
			string result = info.ToString();
			return result;
		}
	}
}
