/*
 * Retrieves a single list, identified either by id or by slug plus owner. Ou stores the request,
 * runs DoAction, rethrows errors as vy, and calls t() in finally when i() is false. DoAction sends
 * whichever identifying inputs are set and passes the whole "/json" response to X.
 */
using System;


using SelneVio.Twitter;

namespace gto170b
{
	/// <summary>
	/// Summary description for GetListShowQP.
	/// </summary>
	class Jfb : JRt, Ry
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

			string url = "https://api.twitter.com/1.1/lists/show.json";

			JPR dictParams = new JPR();
			
			// The id input becomes list_id and owner_user_id becomes owner_id. Inputs are sent in
			// any combination, and the slug-needs-owner rule is stated only in sc.
			if(vR.hT(a.AH("id")) == false)
				dictParams.y("list_id", a.AH("id"));

			if(vR.hT(a.AH("slug")) == false)
				dictParams.y("slug", a.AH("slug"));

			if(vR.hT(a.AH("owner_user_id")) == false)
				dictParams.y("owner_id", a.AH("owner_user_id"));

			if(vR.hT(a.AH("owner_screen_name")) == false)
				dictParams.y("owner_screen_name", a.AH("owner_screen_name"));

			L(httpClient, "GET", url, dictParams);
			X(httpClient.r(), "/json");
		}
		#endregion

		#region Proper

		/// <summary>
		/// Describes the id, slug and owner inputs, none of them required, and appends the shared
		/// list and owner fragments from JRt.
		/// </summary>
		public string sc() 
		{
			Jih b = new Jih();
			
			b.cq("<rsb:info desc='Retrieves a list specified by the list id or slug/full_name.'>");
			b.cq(JRt.det);
			b.cq("<input name='id' desc='The ID of the list.' />");
			b.cq("<input name='slug' desc='An alternative to the id when specifying a list. If using the slug, either the owner_id or owner_screen_name must also be input.' />");
			b.cq("<input name='owner_user_id' desc='An alternative to the id when specifying a list. Must be used with a slug.' />");
			b.cq("<input name='owner_screen_name' desc='An alternative to the id when specifying a list. Must be used with a slug.' />");
			b.cq(JRt.deu);
			b.cq( JRt.Q( "" ) );
			b.cq( JRt.f( "owner_" ) );
			b.cq("</rsb:info>");
						
			return b.ToString();
		}

		#endregion 
	}
}
