/*
 * Builds an Sde request for a handler: K takes parameters from the provider, gets the resource
 * from the overridable U, and hands both to the request's two-argument A method.
 */
namespace rxo220u
{
	internal class BravaNia : fV
	{
		public void K(cef context, SdX provider)
		{
			cOA parameters = provider.Jt(context);
			Xl connection = (Xl)context.kX("connection");
			string text = this.U(connection, provider);
			SdI request = new Sde(text, parameters);
			// M and F take the provider's cF and cc values unless OAuthGrantType passes the
			// "CLIENT" check. In that case they stay null.
			bool flag = !pO.YF(connection.DJ("OAuthGrantType")) && pO.QN(connection.DJ("OAuthGrantType"), "CLIENT");
			if (!flag)
			{
				request.M = provider.cF();
				request.F = provider.cc();
			}
			request.V = pO.QH(parameters.MH("iscdataapp"), pO.QH(parameters.MH("UseEvdeFenCallback"), false));
			string text2 = parameters.MH("prompt");
			flag = pO.YF(text2);
			if (flag)
			{
				text2 = "select_account";
			}
			parameters.NI("param:prompt", text2.ToLower());
			request.A(context, parameters);
		}
		public virtual string U(Xl connection, SdX provider)
		{
			string text = provider.cJ();
			return text;
		}
		public virtual void HQ(cef context)
		{
		}
		public string yg()
		{
			string text = "";
			return text;
		}
	}
}
