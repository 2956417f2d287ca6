/*
 * Registers the IMAP unsubscribe operation in the same way as subscribe. Cv passes the context to
 * a new Wka and calls MU, and DF returns descriptor markup with a required mailbox input and a
 * success output.
 */
using EvdeFen.Core.Internal.Utilities;
using EvdeFen.Core.Remoting;

namespace reo150R
{
	internal class WMl : WbD, se
	{
		private static string operationName = "unsubscribe";

		public new void Cv(WYz context)
		{
			Wka handler = new Wka(context);
			handler.MU();
		}

		public string DF()
		{
			WIt info = new WIt();
			info.MX("<rsb:info desc='Unsubscribe from the specified mailbox.'>");
			info.MX(WbD.E);
			info.MX(WDp.L("imap"));
			info.MX("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
			info.MX("<input name=mailbox             desc='The IMAP mailbox to unsubscribe from.' required=true />");
			info.MX("<output name=success            desc='Whether or not the unsubscribe was successful.' />");
			info.MX("</rsb:info>");
			string result = info.ToString();
			return result;
		}
	}
}
