/*
 * W builds a COu from the resource returned by the virtual S. It copies provider.ln and
 * provider.lO onto the COu unless OAuthGrantType is CLIENT, then sets O and a lower-cased prompt
 * that defaults to select_account. Finally it calls oauth.W.
 */
using System;

namespace cao220y
{
	internal class Cua : tGa
	{
		public void W(sns context, Cxs provider)
		{
			sQO request = provider.aj(context);
			tOu connection = (tOu)context.Us("connection");
			COu oauth = new COu(S(connection, provider), request);

			if (tEv.Un(connection.sn("OAuthGrantType")) ||
			    !tEv.Ay(connection.sn("OAuthGrantType"), "CLIENT"))
			{
				((COE)oauth).i = provider.ln();
				oauth.F = provider.lO();
			}
			oauth.O = tEv.Au(request.UK("iscdataapp"), tEv.Au(request.UK("UseEvdeFenCallback"), false));
			string prompt = request.UK("prompt");
			if (tEv.Un(prompt))
			{
				prompt = "select_account";
			}

			request.eG("param:prompt", prompt.ToLower());

			oauth.W(context, request);
		}
		
		public virtual string S(tOu connection, Cxs provider)
		{
			string resource = provider.C();
			return resource;
		}
		
		public virtual void bG(sns context) 
		{
			
		}
		public string bz()
		{
			string result = "";
			return result;
		}
	}
}
