/*
 * Checks the shared IMAP connection inputs, then uidmode, mailbox, id and flags for an add-flags
 * request. It then builds an ImapRequestHandler from the same context and calls its
 * ReportSslDetails.
 */
using System;

namespace QueryEngine
{
	internal class AddFlagsConnector : ImapConnectorBase, ICommand
	{
		public void Execute(RequestContext2 get)
		{
			ImapConnectorBase.ValidateParameters(get);

			// uidmode and flags are optional, but a value that is present must match one of the
			// listed values. mailbox and id must be non-empty, or a TimeParseException naming them
			// is thrown.
			if (StringUtil.IsNullOrEmpty(get.GetInput("uidmode")) == false && StringUtil.IsEqual(get.GetInput("uidmode"), "TRUE") == false && StringUtil.IsEqual(get.GetInput("uidmode"), "FALSE") == false)
			{
				throw new TimeParseException("UidMode should be set to one of these values: TRUE,FALSE");
			}

			if (StringUtil.IsNullOrEmpty(get.GetInput("mailbox")))
			{
				throw new TimeParseException("mailbox is required");
			}

			if (StringUtil.IsNullOrEmpty(get.GetInput("id")))
			{
				throw new TimeParseException("id is required");
			}
			
			if (StringUtil.IsNullOrEmpty(get.GetInput("flags")) == false && StringUtil.IsEqual(get.GetInput("flags"), "\\Seen") == false && StringUtil.IsEqual(get.GetInput("flags"), "\\Deleted") == false && StringUtil.IsEqual(get.GetInput("flags"), "\\Draft") == false)
			{
				throw new TimeParseException("flags should be set to one of these values: \\Seen, \\Deleted, \\Draft");
			}		

			ImapRequestHandler imapCore = new ImapRequestHandler(get);
			imapCore.ReportSslDetails();
		}

		public String GetStatusMessage()
		{
			String sPrototype = "";
			return sPrototype;
		}

		private static String s_Keyword = "addflags";
	}
}
