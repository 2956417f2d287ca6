/*
 * Deletes a contact or contact group. All the work is delegated to the inherited w(output), which
 * reads the editlink and optional etag inputs that uQ advertises, and reports success.
 */
using System.Web;

namespace dlo150T
{
	/// <summary>
	/// Deletes a Google contact.
	/// </summary>
	internal class SZJ : SNC, yU
	{
		public void oC(SaO output)
		{
			if (SKh.m())
			{
				SKh.Fs(output, null);
			}

			w(output);
		}

		public string uQ()
		{


			SID infoBuilder = new SID();

			infoBuilder.Xp("<rsb:info desc='Deletes a Google contact.'>");

			infoBuilder.Xp(SNM.V);
			infoBuilder.Xp(SNM.m);
			infoBuilder.Xp(SNM.T);
			infoBuilder.Xp(SNM.csw);

			infoBuilder.Xp("<input  name=editlink              desc='The editlink of the contact/contact group.'   req='true'/>");
			infoBuilder.Xp("<input  name=etag                  desc='Before deleting the item checks if the item has been changed.' />");

			infoBuilder.Xp(SNM.cta);

			infoBuilder.Xp("<output name=success               desc='True if the contact is deleted.' />");

			infoBuilder.Xp("</rsb:info>");

			return infoBuilder.ToString();
		}


	}
}
