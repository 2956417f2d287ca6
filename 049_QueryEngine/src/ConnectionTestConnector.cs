/*
 * Tests an IMAP connection: after the shared input checks, ImapRequestHandler.Report runs, and one
 * record with Status set is saved.
 */
using System;

namespace QueryEngine
{
	internal class ConnectionTestConnector : ImapConnectorBase, ICommand
	{
		public String GetStatusMessage()
		{
			String sPrototype = "";
			return sPrototype;
		}

		public void Execute(RequestContext2 get)
		{
			ImapConnectorBase.ValidateParameters(get);
			ImapRequestHandler imapCore = new ImapRequestHandler(get);
			imapCore.Report();
			
			get.SetResultAttribute("Status", "Successfully connected.");
			get.SaveAfterExecute();
		}
	}
}
