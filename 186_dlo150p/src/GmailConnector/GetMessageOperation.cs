/*
 * Fetches one message from Gmail over IMAP. Execute throws when OperationHelper.S() is true.
 * Otherwise it stores the context, points an ImapConnector at ImapHost and ImapPort, turns on
 * Gmail extensions and then calls GetMessage. GetDescription returns the largest metadata block of
 * these operations, covering headers, addresses, body, parts, labels and thread id.
 */
namespace GmailConnector
{
	using System.Runtime;
	using System.Security;
	using System.Resources;

	internal class GetMessageOperation : GmailSettings, IOperation
	{
		public void Execute(IRequestContext context)
		{
			if (OperationHelper.S())
			{
				throw GmailErrorMessages.CreateException("MailGet", "This operation is not supported on the GAE platform.");
			}
			// The inherited helpers write their outputs through this field, so it is set before
			// the connector runs.
			connection = context;
	
			ImapConnector imap = new ImapConnector(context);
			imap.SetServer(ImapHost);
			imap.SetPort(ImapPort);
			imap.SetSslMode(1);
			// Unlike the other operations, this one turns on Gmail extensions before fetching; the
			// labels and threadid outputs declared below are Gmail-specific values.
			imap.EnableGmailExtensions(true);
			imap.GetMessage();
		}
		
		public string GetDescription()
		{
			DescriptionBuilder info = new DescriptionBuilder();
			info.Dt("<rsb:info desc='Gets the specified message specified from the GMail server.'>");
			info.Dt(GmailNamespace);
			info.Dt(SslSchema);
			info.Dt(UidModeSchema);
			info.Dt(DescriptionText.g("part"));
			info.Dt("<input name=mailbox             desc='The mailbox where the message is located.' default='Inbox' required=true />");
			// The id is required and defaults to 1. With uidmode FALSE it is a temporary id; with
			// TRUE it is a permanent one.
			info.Dt("<input name=id                  desc='The ID of the message to retrieve.' required=true default='1'/>");
			info.Dt("<input name=showlabels          desc='Whether to return the Gmail labels.' default='FALSE' values='TRUE,FALSE'/>");
			info.Dt("<input name=showthreadid        desc='Whether to return the Gmail thread ID.' default='FALSE' values='TRUE,FALSE'/>");
			
			info.Dt("<output name=attachments        desc='The number of attachments present in the message.' />");
			info.Dt("<output name=body               desc='The body of the message.'/>");
			info.Dt("<output name=ccemail            desc='Who the message was ccd to.' />");
			info.Dt("<output name=ccname             desc='The names for who the message was ccd to.' />");
			info.Dt("<output name=date               desc='The date of the message.' />");
			info.Dt("<output name=flags              desc='The flags of the message.' />");
			info.Dt("<output name=fromemail          desc='The address the email was sent from.'/>");
			info.Dt("<output name=fromname           desc='The name or organization that sent the email.'/>");
			info.Dt("<output name=headers            desc='The headers of the message.'/>");
			// Names ending in # are repeated outputs, one per item, in the way AddErrors in the
			// base class writes error# once per collected message. Here there is one set per
			// message part.
			info.Dt("<output name=part:contenttype#  desc='The content type of the message part.' />");
			info.Dt("<output name=part:filename#     desc='The filename of the message part.' />");
			info.Dt("<output name=part:id#           desc='The ID of the message part.' />");
			info.Dt("<output name=part:size#         desc='The size of the message part.' />");
			info.Dt("<output name=size               desc='The size of the message.' />");
			info.Dt("<output name=subject            desc='The subject of the message.' />");	
			info.Dt("<output name=toemail            desc='Who the message was sent to.'/>");
			info.Dt("<output name=toname             desc='The names for who the message was sent to.'/>");
			
			// These combined outputs pair names with addresses, while the separate name and email
			// outputs above keep them apart. The to, cc and bcc outputs list entries separated by
			// semicolons.
			info.Dt("<output name=from               desc='The name and email address of the sender.' />");
			info.Dt("<output name=to                 desc='The semicolon separated list of names and email addresses of the recipients.' />");
			info.Dt("<output name=cc                 desc='The semicolon separated list of names and email addresses of the CCed recipients.' />");				
			info.Dt("<output name=bcc                desc='The semicolon separated list of names and email addresses of the BCCed recipients.' />");
			// Labels come back space-separated, the same format that the label add and delete
			// operations take as input.
			info.Dt("<output name=labels             desc='The labels of the message. They are separate by space. Gmail treats labels as mailboxs.'/>");
			
			info.Dt("<output name=threadid           desc='The thread id of the message. Gmail provides a thread ID to associate groups of messages in the same manner as in the Gmail web interface.'/>");
			info.Dt("<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />");
			info.Dt("<output name=ssl:subject         desc='The subject of the SSL certificate.' />");
			info.Dt("</rsb:info>");
			string result = info.ToString();
			return result;
		}
		
	}
}
