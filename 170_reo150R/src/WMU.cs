/*
 * Registers the Gmail setlabels operation. Cv passes the context to a new Wka and calls its U. DF
 * builds the descriptor, placing the shared WbD.E, WDp.L("imap") and WbD.W fragments before the
 * literal mailbox, id and labels inputs and the success output.
 */
using EvdeFen.Core.Internal.Utilities;
using EvdeFen.Core.Remoting;

namespace reo150R
{
	internal class WMU : WbD, se
	{
		private static string operationName = "setlabels";

		public new void Cv(WYz context)
		{
			Wka handler = new Wka(context);
			handler.U();
		}

		public string DF()
		{
			WIt info = new WIt();
			info.MX("<rsb:info desc='Set the specified labels to the specified messages.'>");
			info.MX(WbD.E);
			info.MX(WDp.L("imap"));
			info.MX("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");
			info.MX(WbD.W);
			info.MX("<input name=mailbox         desc='The Gmail mailbox where the message is located.' default='Inbox' required=true />");
			info.MX("<input name=id              desc='The message ID to operate on.' required=true />");
			// The descriptor states that labels are split on spaces, so "Travel Work" names two
			// labels. It also gives the input an empty default while marking it required.
			info.MX("<input name=labels          desc='Set the specified labels to the message specified by message set, removing existing labels. These separate are split by space (e.g. Travel Work)' required=true default='' />");
			info.MX("<output name=success        desc='Whether or not the operation was successful.' />");
			info.MX("</rsb:info>");
			string result = info.ToString();
			return result;
		}
	}
}
