/*
 * Registers the IMAP subscribe operation. Cv hands the whole context to a new Wka and calls its
 * Mf. DF returns the descriptor markup, built from literal lines plus the shared WbD.E and
 * WDp.L("imap") fragments.
 */
using EvdeFen.Core.Internal.Utilities;
using EvdeFen.Core.Remoting;

namespace reo150R
{
	internal class WMI : WbD, se
	{
		private static string operationName = "subscribe";

		/// <summary>
		/// Declared with new, so it hides WbD's Cv; a call through a WbD-typed reference does not
		/// reach this method.
		/// </summary>
		public new void Cv(WYz context)
		{
			Wka handler = new Wka(context);
			handler.Mf();
		}

		public string DF()
		{
			WIt info = new WIt();
			info.MX("<rsb:info desc='Subscribe to the specified mailbox.'>");
			info.MX(WbD.E);
			info.MX(WDp.L("imap"));
			info.MX("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
			info.MX("<input name=mailbox             desc='The IMAP mailbox to subscribe to.' required=true />");
			info.MX("<output name=success            desc='Whether or not the subscription was successful.' />");
			info.MX("</rsb:info>");
			string result = info.ToString();
			return result;
		}
	}
}
