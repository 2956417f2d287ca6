/*
 * Closes idle IMAP sessions and reports which ones were closed, using the same guard and
 * ImapConnector setup as the other operations.
 */
namespace GmailConnector
{
	using System;
	using System.Runtime;
	using System.Security;
	using System.Resources;

	internal class DisconnectOperation : GmailSettings, IOperation
	{
		public string GetDescription()
		{
			DescriptionBuilder info = new DescriptionBuilder();
			info.Dt("<rsb:info desc='Disconnects all idle connections.'>");
			info.Dt(GmailNamespace);
			info.Dt(SslSchema);
			info.Dt("<output name=status     desc='String list of each connection that was disconnected.'/>");
			info.Dt("</rsb:info>");
			string result = info.ToString();
			return result;
		}
		
		public void Execute(IRequestContext context)
		{
			if (OperationHelper.S())
			{
				throw GmailErrorMessages.CreateException("MailDisconnect", "This operation is not supported on the GAE platform.");
			}
			connection = context;
	
			ImapConnector imap = new ImapConnector(context);
			imap.SetServer(ImapHost);
			imap.SetPort(ImapPort);
			imap.SetSslMode(1);
			string status = imap.CloseIdleSessions();

			// This operation writes its result itself. The status string from CloseIdleSessions
			// becomes Status, then context.tf() is called directly, without the SSL info and
			// errors that the inherited Finish adds before its own tf() call.
			context.ps("Status", status);
			context.tf();
		}
	}
}
