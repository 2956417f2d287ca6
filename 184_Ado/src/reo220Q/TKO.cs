/*
 * Holds display text for the messages that TKO.T formats, keyed by the same format strings callers
 * such as TKK pass in; a few values are reworded. t swaps in the table text only for the language
 * AO.y. T builds each JT through AO.j with the shared instance L.
 */
using System;
using Microsoft.Win32;

namespace reo220Q
{
	internal class TKO : C
	{
		protected internal TKO()
		{
			this.messages = new NKP<string, string>();
			this.messages.w("Error while connecting to the POP server {0}", "Error while connecting to the POP server {0}");
			this.messages.w("Error while disconnecting from the POP server {0}", "Error while disconnecting from POP Server {0}");
			this.messages.w("Could not decode MimeMessage for index id: {0} {1}", "Could not decode MimeMessage for index id: {0} {1}");
			this.messages.w("Id must be specified.", "Id must be specified.");
			this.messages.w("PartId or PartFileName must be specified.", "PartId or PartFileName must be specified.");
			this.messages.w("The requested attachment part or file could not be found.", "The requested part of the attachment or attached file could not be found.");
			this.messages.w("Error deleting POP message. {0}", "Error deleting POP message. {0}");
			this.messages.w("POP does not support mailboxes. Only INBOX is available.", "POP does not support mailboxes, only INBOX is available.");
			this.messages.w("Action not supported. You must execute SELECT, INSERT, or DELETE.", "Action not supported. You must execute SELECT, INSERT, or DELETE.");
			this.messages.w("Attachments and AttachmentData must contain the same number of items when specifying attachment data.", "Attachments and AttachmentData must contain the same number of items when specifying attachment data.");
			this.messages.w("You must specify a MessageBody.", "You must specify a MessageBody.");
			this.messages.w("You must specify the Id of the mail item to delete.", "You must specify the Id of the mail item to delete.");
			this.messages.w("To send an email, you must specify the ToEmail and Subject.", "To send an email, you must specify the ToEmail and Subject.");
		}

		/// <summary>
		/// Returns the message unchanged unless language equals AO.y and gS.Wp does not hold for
		/// the text messages.T returns for it. A null language throws before any lookup.
		/// </summary>
		public string t(string language, string message)
		{
			string result = message;
			bool flag = language.Equals(AO.y);
			if (flag)
			{
				string text = this.messages.T(message);
				bool flag2 = !gS.Wp(text);
				if (flag2)
				{
					result = text;
				}
			}
			return result;
		}

		public static JT T(string source, string format, params object[] args)
		{
			JT result = AO.j(TKO.L, source, format, args);
			return result;
		}

		/// <summary>
		/// The null initializer runs before the constructor body, so the table filled in the
		/// constructor is the one t reads.
		/// </summary>
		private NKP<string, string> messages = null;

		/// <summary>
		/// Created once when the type initializes, and passed by T to AO.j for every message.
		/// </summary>
		public static TKO L = new TKO();
	}
}
