/*
 * Sends a direct message with a POST and returns the API's reply. Ou binds the context, runs
 * SendMessage inside a try that throws a new vy built by vR.dL from any exception, and in finally
 * calls t on the RC unless its i returns true.
 */
using System;

namespace gto170b
{
	internal class JRS : JRt, Ry
	{
		public void Ou(JJE context)
		{
			this.a = context;
			RC request = new RC(this.a.Im());
			try
			{
				this.SendMessage(request);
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

		private void SendMessage(RC request)
		{
			this.P("text");
			this.o();
			string url = "https://api.twitter.com/1.1/direct_messages/new.json";
			JPR parameters = new JPR();
			// At least one recipient must be given, otherwise a Direct Message Send error is
			// thrown before the request. When both are given, both are sent: recipient_id as
			// user_id and recipient_screen_name as screen_name.
			if (vR.hT(this.a.AH("recipient_id")) && vR.hT(this.a.AH("recipient_screen_name")))
			{
				throw Jfa.d("Direct Message Send", "Either a recipient_id or recipient_screen_name must be specified when sending a direct message.", new object[0]);
			}
			if (!vR.hT(this.a.AH("recipient_id")))
			{
				parameters.y("user_id", this.a.AH("recipient_id"));
			}
			if (!vR.hT(this.a.AH("recipient_screen_name")))
			{
				parameters.y("screen_name", this.a.AH("recipient_screen_name"));
			}
			parameters.y("text", this.a.AH("text"));
			base.L(request, "POST", url, parameters);
			base.X(request.r(), "/json");
		}

		public string sc()
		{
			Jih info = new Jih();
			info.cq("<rsb:info desc='Sends a direct message from the authenticated user.'>");
			info.cq(JRt.det);
			info.cq("<input name='recipient_screen_name' desc='The Twitter screen name to send the message to.' />");
			info.cq("<input name='recipient_id' desc='The Twitter id to send the message to.' />");
			info.cq("<input name='text' required='true' desc='The text of the message to send.' />");
			info.cq(JRt.deu);
			info.cq(JRt.V(""));
			info.cq(JRt.f("sender_"));
			info.cq(JRt.f("recipient_"));
			info.cq(JRt.y(""));
			info.cq("</rsb:info>");
			string result = info.ToString();
			return result;
		}
	}
}
