/*
 * Deletes a message through IMAP; the description states that this means moving it to the Trash
 * folder. Execute throws when OperationHelper.S() is true. Otherwise it records the context for
 * the inherited helpers and calls DeleteMessage on an ImapConnector set to ImapHost and ImapPort.
 * GetDescription lists the mailbox and id inputs and includes UidModeSchema because id names a
 * single message.
 */
namespace GmailConnector
{
	using System.Runtime;
	using System.Security;
	using System.Resources;

	internal class DeleteMailOperation : GmailSettings, IOperation
	{
		public void Execute(IRequestContext context)
		{
			if (OperationHelper.S())
			{
				throw GmailErrorMessages.CreateException("MailDelete", "This operation is not supported on the GAE platform.");
			}
			connection = context;
			ImapConnector imap = new ImapConnector(context);
			imap.SetServer(ImapHost);
			imap.SetPort(ImapPort);
			imap.SetSslMode(1);
			imap.DeleteMessage();
		}
		
		public string GetDescription()
		{
			DescriptionBuilder info = new DescriptionBuilder();
			info.Dt("<rsb:info desc='Moves the specified message to the Trash folder.'>");
			info.Dt(GmailNamespace);
			info.Dt(SslSchema);
			// The uidmode input added here decides whether id is read as a permanent or a
			// temporary message id.
			info.Dt(UidModeSchema);
			info.Dt("<input name=mailbox             desc='The Gmail mailbox where the message is located.' default='Inbox' required=true />");
			info.Dt("<input name=id                  desc='The ID of the message to delete.' required=true />");
			info.Dt("<output name=success            desc='Whether or not the delete was successful.' />");
			info.Dt("<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />");
			info.Dt("<output name=ssl:subject         desc='The subject of the SSL certificate.' />");
			info.Dt("</rsb:info>");
			string result = info.ToString();
			return result;
		}
	}
}
