/*
 * Registers the IMAP setmailboxacl operation. Cv forwards the context to a new Wka and calls Mb.
 * DF returns descriptor markup that lists the mailbox, user and rights inputs and a success
 * output, after the shared WbD.E and WDp.L("imap") fragments.
 */
using EvdeFen.Core.Internal.Utilities;
using EvdeFen.Core.Remoting;

namespace reo150R
{
	internal class WMc : WbD, se
	{
		private static string operationName = "setmailboxacl";

		public new void Cv(WYz context)
		{
			Wka handler = new Wka(context);
			handler.Mb();
		}

		public string DF()
		{
			WIt info = new WIt();
			info.MX("<rsb:info desc='Sets mailbox access control rights for a specific user.'>");
			info.MX(WbD.E);
			info.MX(WDp.L("imap"));
			info.MX("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
			info.MX("<input name=mailbox         desc='The IMAP mailbox where the message is located.' default='Inbox' required=true />");
			info.MX("<input name=user            desc='The user whose permissions you would like to set.' default='' required=true/>");
			// The descriptor gives rights the default "lr"; user carries an empty default even
			// though it is marked required.
			info.MX("<input name=rights          desc='The permissions that you would like to grant to permitUser.' default='lr'/>");
			info.MX("<output name=success        desc='Boolean response indicating whether or not the operation was successful.'/>");
			info.MX("</rsb:info>");
			string result = info.ToString();
			return result;
		}
	}
}
