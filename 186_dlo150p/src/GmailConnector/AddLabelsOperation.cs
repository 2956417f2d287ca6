/*
 * Adds Gmail labels to messages through IMAP. Execute throws the not-supported error whenever
 * OperationHelper.S() is true. Otherwise it stores the request context in the inherited connection
 * field, points a new ImapConnector at ImapHost and ImapPort, and lets AddMessageLabels do the
 * work. GetDescription builds the metadata markup from the shared SslSchema and UidModeSchema
 * fragments plus the mailbox, id and labels inputs.
 */
namespace GmailConnector
{
	using System.Runtime;
	using System.Security;
	using System.Resources;

	internal class AddLabelsOperation : GmailSettings, IOperation
	{
		public void Execute(IRequestContext context)
		{
			if (OperationHelper.S())
			{
				throw GmailErrorMessages.CreateException("MailAddLabels", "This operation is not supported on the GAE platform.");
			}
			// This is set before the IMAP calls because the inherited helpers, such as AddLog and
			// AddErrors, write their outputs through this field.
			connection = context;
	
			ImapConnector imap = new ImapConnector(context);
			imap.SetServer(ImapHost);
			imap.SetPort(ImapPort);
			imap.SetSslMode(1);
			imap.AddMessageLabels();
		}
		
		public string GetDescription()
		{
			DescriptionBuilder info = new DescriptionBuilder();
			info.Dt("<rsb:info desc='Add the specified labels to the specified messages.'>");
			info.Dt(SslSchema);
			info.Dt(DescriptionText.g("imap"));
			info.Dt("<ns prefix='ssl' name='http://www.schemas.example/ns?ssl/' />");
			info.Dt(UidModeSchema);
			info.Dt("<input name=mailbox         desc='The Gmail mailbox where the message is located.' default='Inbox' required=true />");
			info.Dt("<input name=id              desc='The message ID to operate on.' required=true />");
			info.Dt("<input name=labels          desc='Add the specified labels to the message specified by message set. These separate are split by space (e.g. Travel Work)' required=true default='' />");
			info.Dt("<output name=success        desc='Whether or not the operation was successful.' />");
			info.Dt("</rsb:info>");
			string result = info.ToString();
			return result;
		}
		
		private static string OperationName = "addlabels";
	}
}
