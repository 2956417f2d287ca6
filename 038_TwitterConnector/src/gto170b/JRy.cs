/*
 * Deletes one direct message by id with a POST and returns the API's reply. Ou binds the context,
 * runs DestroyMessage inside a try that throws a new vy built by vR.dL from any exception, and in
 * finally calls t on the RC unless its i returns true.
 */
using System;

namespace gto170b
{
	internal class JRy : JRt, Ry
	{
		public void Ou(JJE context)
		{
			this.a = context;
			RC request = new RC(this.a.Im());
			try
			{
				this.DestroyMessage(request);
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

		private void DestroyMessage(RC request)
		{
			this.P("id");
			this.o();
			// The id is trimmed before it passes through vR.hC into the id parameter.
			string id = vR.hC(this.a.AH("id").Trim());
			string url = "https://api.twitter.com/1.1/direct_messages/destroy.json";
			JPR parameters = new JPR();
			parameters.y("id", id);
			base.L(request, "POST", url, parameters);
			base.X(request.r(), "/json");
		}

		public string sc()
		{
			Jih info = new Jih();
			info.cq("<rsb:info desc='Destroys the direct message matching the specified id.'>");
			info.cq(JRt.det);
			info.cq("<input name='id' desc='The id of the direct message to destroy.' required='true' />");
			info.cq(JRt.deu);
			info.cq(JRt.V(""));
			info.cq("</rsb:info>");
			string result = info.ToString();
			return result;
		}
	}
}
