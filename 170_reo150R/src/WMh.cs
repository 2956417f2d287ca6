/*
 * Registers the setflags operation. Cv hands the context to a new Wka and calls f. DF builds the
 * descriptor with WbD.E, WbD.W and WDp.L("imap") placed before the literal mailbox, id and flags
 * inputs and the success output.
 */
using EvdeFen.Core.Internal.Utilities;
using EvdeFen.Core.Remoting;

namespace reo150R
{
	internal class WMh : WbD, se
	{
		private static string operationName = "setflags";

		public new void Cv(WYz context)
		{
			Wka handler = new Wka(context);
			handler.f();
		}

		public string DF()
		{
			WIt info = new WIt();
			info.MX("<rsb:info desc='Sets the specified flags to the messages specified by message set.'>");
			info.MX(WbD.E);
			info.MX(WbD.W);
			info.MX(WDp.L("imap"));
			info.MX("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
			info.MX("<input name=mailbox         desc='The IMAP mailbox where the message is located.' default='Inbox' required=true />");
			info.MX("<input name=id              desc='The message ID to operate on.' required=true />");
			// In this C# literal "\\Seen" is a single backslash, so the markup shows \Seen as the
			// flags default.
			info.MX("<input name=flags           desc='Sets the specified flags to the message specified by message set. (e.g., \\Seen, \\Deleted, \\Draft)' required=true default='\\Seen' />");
			info.MX("<output name=success        desc='Boolean response indicating whether or not the operation was successful.'/>");
			info.MX("</rsb:info>");
			string result = info.ToString();
			return result;
		}
	}
}
