/*
 * Fetches one contact by its self link. It sends a request built from the command inputs, and
 * rejects an empty reply with a ContactGetException. Otherwise it loads the reply into a yM
 * document and hands the result to the inherited U for output. uQ describes the accepted inputs.
 */
using System.Web;

namespace dlo150T
{
	/// <summary>
	/// Gets a Google contact.
	/// </summary>
	internal class SZI : SNC, yU
	{
		public void oC(SaO output)
		{
			if (SKh.m())
			{
				SKh.Fs(output, null);
			}

			string editLink;

			// C must be set before l and A run, because this object's inherited helpers work from
			// it.
			C = output;
			requestData = this.l(output, SNC.A);
			editLink = output.ph("selflink");
			responseData = A(SNM.k, null, requestData, editLink, "3.0");

			// An empty or missing reply throws before any output is written.
			if (SKh.KO(responseData))
			{
				throw GFM.e("ContactGetException", "No results were returned.");
			}

			ctf = new yM();
			ctf.P(true);
			ctf.m("CacheContent=true");
			ctf.PW(responseData);

			U(output, SNC.T, false);
		}

		public string uQ()
		{


			SID infoBuilder = new SID();

			infoBuilder.Xp("<rsb:info desc='Gets a Google contact.'>");

			infoBuilder.Xp(SNM.V);
			infoBuilder.Xp(SNM.m);
			infoBuilder.Xp(SNM.T);
			infoBuilder.Xp(SNM.csw);


			infoBuilder.Xp("<input name=selflink                     desc='The self link of the contact to get.'  req=true/>");
			infoBuilder.Xp("<input name=userdefinedfields            desc='Comma separated list of the user defined fields to return. Use &apos;ALL&apos; to fetch all user defined fields.'  def='ALL' />");
			infoBuilder.Xp("<input name=extendedproperties           desc='Comma separated list of the extended properties to return. Use &apos;ALL&apos; to fetch all extended properties.'  def='ALL' />");
			infoBuilder.Xp(SNM.cta);

			infoBuilder.Xp(SNC.u);

			infoBuilder.Xp("</rsb:info>");

			return infoBuilder.ToString();
		}

		private string requestData = "";
		private string responseData = "";


	}

}
