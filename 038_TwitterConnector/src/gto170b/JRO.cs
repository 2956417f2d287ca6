/*
 * Fetches a single direct message by its id and returns it as the result. Ou binds the context,
 * runs GetMessage inside a try that throws a new vy built by vR.dL from any exception, and in
 * finally calls t on the RC unless its i returns true.
 */
using System;

namespace gto170b
{
	internal class JRO : JRt, Ry
	{
		public void Ou(JJE context)
		{
			this.a = context;
			RC request = new RC(this.a.Im());
			try
			{
				this.GetMessage(request);
			}
			catch (Exception exception)
			{
				throw new vy(vR.dL(exception));
			}
			finally
			{
				if (!request.i())
				{
					request.t();
				}
			}
		}

		private void GetMessage(RC request)
		{
			this.P("id");
			this.o();
			// The id is trimmed before it goes through vR.hC into the id parameter.
			// include_entities is added only when that input is given.
			string id = vR.hC(this.a.AH("id").Trim());
			string url = "https://api.twitter.com/1.1/direct_messages/show.json";
			JPR parameters = new JPR();
			parameters.y("id", id);
			if (!vR.hT(this.a.AH("include_entities")))
			{
				parameters.y("include_entities", this.a.AH("include_entities"));
			}
			base.L(request, "GET", url, parameters);
			base.X(request.r(), "/json");
		}

		public string sc()
		{
			Jih info = new Jih();
			info.cq("<rsb:info desc='Retrieves direct messages that have been received by the authenticated author.'>");
			info.cq(JRt.det);
			info.cq("<input name='id' desc='The id of the direct message to get.' required='true' />");
			info.cq("<input name='include_entities' desc='Whether or not to include entries.' values='true,false'/>");
			info.cq(JRt.deu);
			info.cq(JRt.V(""));
			info.cq(JRt.y(""));
			info.cq(JRt.f("sender_"));
			info.cq(JRt.f("recipient_"));
			info.cq("</rsb:info>");
			string result = info.ToString();
			return result;
		}
	}
}
