/*
 * Deletes a mailbox on the Gmail IMAP server. Execute throws the not-supported error when
 * OperationHelper.S() is true. Otherwise it stores the context, points an ImapConnector at
 * ImapHost and ImapPort and calls DeleteMailbox. GetDescription declares the required mailbox
 * input and the success and certificate outputs, without uidmode since no message id is involved.
 */
namespace GmailConnector
{
	using System;
	using System.Runtime;
	using System.Security;
	using System.Resources;

	internal class DeleteMailboxOperation : GmailSettings, IOperation
	{
		public void Execute(IRequestContext context)
		{
			if (OperationHelper.S())
			{
				throw GmailErrorMessages.CreateException("MailDeleteMailbox", "This operation is not supported on the GAE platform.");
			}
			// This is assigned before the IMAP call so inherited helpers such as AddErrors have a
			// context to write into.
			connection = context;
	
			ImapConnector imap = new ImapConnector(context);
			imap.SetServer(ImapHost);
			imap.SetPort(ImapPort);
			imap.SetSslMode(1);
			imap.DeleteMailbox();
		}
		
		public string GetDescription()
		{
			DescriptionBuilder info = new DescriptionBuilder();
			info.Dt("<rsb:info desc='Delete a mailbox on the server.'>");
			info.Dt(GmailNamespace);
			info.Dt(SslSchema);
			info.Dt("<input name=mailbox     desc='The mailbox to be deleted.' required=true />");
			info.Dt("<output name=success    desc='Boolean response indicating whether or not the operation was successful.'/>");
			info.Dt("<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />");
			info.Dt("<output name=ssl:subject         desc='The subject of the SSL certificate.' />");
			info.Dt("</rsb:info>");
			string result = info.ToString();
			return result;
		}
	}
}
