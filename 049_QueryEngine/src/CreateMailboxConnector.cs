/*
 * Creates an IMAP mailbox after checking the shared connection inputs and a non-empty mailbox, so
 * a missing value throws before ImapRequestHandler is constructed or CreateMailbox runs.
 */
using System;

namespace QueryEngine
{
	internal class CreateMailboxConnector : ImapConnectorBase, ICommand
	{
		public void Execute(RequestContext2 get)
		{
			ImapConnectorBase.ValidateParameters(get);

			if (StringUtil.IsNullOrEmpty(get.GetInput("mailbox")))
			{
				throw new TimeParseException("mailbox is required");
			}
			
			ImapRequestHandler imapCore = new ImapRequestHandler(get);
			imapCore.CreateMailbox();
		}

		public String GetStatusMessage()
		{
			String sPrototype = "";
			return sPrototype;
		}

		private static String s_Keyword = "createmailbox";
	}
}
