/*
 * Fetches the lists a user subscribes to. Ou stores the request, runs DoAction, rethrows errors as
 * vy, and calls t() in finally when i() is false. DoAction checks that a user is named when token
 * or secret_key is blank, maps the subscriber inputs to the API's names, and passes the "/json"
 * response to X.
 */
using System;
using System.Collections.Generic;


using SelneVio.Twitter;

namespace gto170b
{
	/// <summary>
	/// Summary description for GetListAllQP.
	/// </summary>
	class JRw : JRt, Ry
	{
		#region Constructor

		#endregion //Constructor

		#region Public Methods

		public void Ou(JJE req)
		{
			a = req;
			RC httpClient = new RC(a.Im());

			try
			{
				DoAction(httpClient);
			}
			catch(System.Exception ex)
			{
				throw new vy(vR.dL(ex));
			}
			finally
			{
				if(httpClient.i() == false)
					httpClient.t();
			}
		}

		#endregion

		#region Private Methods

		private void DoAction(RC httpClient) 
		{
			// Cleanup from previous execution.
			o();

			string url = "https://api.twitter.com/1.1/lists/list.json";

			// Throws when no subscriber is named and token or secret_key is blank. For example, a
			// blank secret_key with no subscriber throws, while a set token and secret_key pass
			// with no user parameters.
			if(vR.hT(a.AH("subscriber_screen_name")) == true && vR.hT(a.AH("subscriber_id")) == true && (vR.hT(a.AH("token")) == true || vR.hT(a.AH("secret_key")) == true))
			{
				throw Jfa.d("List All", "Either a screen name or user Id must be specified to call this operation with app-only authentication.");
			}

			JPR dictParams = new JPR();
			
			// subscriber_id becomes user_id and subscriber_screen_name becomes screen_name, and
			// both are sent if both are set.
			if(vR.hT(a.AH("subscriber_id")) == false)
				dictParams.y("user_id", a.AH("subscriber_id"));

			if(vR.hT(a.AH("subscriber_screen_name")) == false)
				dictParams.y("screen_name", a.AH("subscriber_screen_name"));

			L(httpClient, "GET", url, dictParams);
			X(httpClient.r(), "/json" );
		}
		#endregion

		#region Proper

		public string sc() 
		{
			Jih b = new Jih();
			
			b.cq("<rsb:info desc='Retrieves all the lists a user is subscribed to.'>");
			b.cq(JRt.det);
			b.cq("<input name='subscriber_id' desc='The ID of the user for whom to return results for.' />");
			b.cq("<input name='subscriber_screen_name' desc='The screen name of the user for whom to return results for.' />");
			b.cq(JRt.deu);
			b.cq(JRt.Q(""));
			b.cq( JRt.f( "user_" ) );
			b.cq("</rsb:info>");
						
			return b.ToString();
		}

		#endregion 
	}
}
