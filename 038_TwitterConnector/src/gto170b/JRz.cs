/*
 * Fetches the members of a list one cursor page at a time. Ou stores the request, runs DoAction,
 * rethrows errors as vy, and calls t() in finally when i() is false. DoAction maps the inputs to
 * API names, always sends a cursor, and passes the response to X at "/json/users".
 */
using System;


using SelneVio.Twitter;

namespace gto170b
{
	/// <summary>
	/// Summary description for GetListSubscribersQP.
	/// </summary>
	class JRz : JRt, Ry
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

			string url = "https://api.twitter.com/1.1/lists/members.json";

			string id = a.AH("list_id");

			JPR dictParams = new JPR();
			
			// No combination of list_id, slug and owner is enforced here. Whatever is set is sent.
			if(vR.hT(id) == false)
				dictParams.y("list_id", id);

			if(vR.hT(a.AH("slug")) == false)
				dictParams.y("slug", a.AH("slug"));
			
			if(vR.hT(a.AH("owner_screen_name")) == false)
				dictParams.y("owner_screen_name", a.AH("owner_screen_name"));

			// The owner_user_id input is sent under the API name owner_id.
			if(vR.hT(a.AH("owner_user_id")) == false)
				dictParams.y("owner_id", a.AH("owner_user_id"));

			// Without a nextpagetoken the cursor is "-1", which asks for the first page. Otherwise
			// the token is passed through as the cursor.
			if(vR.hT(a.AH("nextpagetoken")) == false)
				dictParams.y("cursor", a.AH("nextpagetoken"));
			else
				dictParams.y("cursor", "-1");

			// include_entities is sent as given, unlike the favorites listing, which forwards only
			// "true".
			if(vR.hT(a.AH("include_entities")) == false)
				dictParams.y("include_entities", a.AH("include_entities"));

			if(vR.hT(a.AH("skip_status")) == false)
				dictParams.y("skip_status", a.AH("skip_status"));

			L(httpClient, "GET", url, dictParams);
			// Rows are read from "/json/users".
			X(httpClient.r(), "/json/users");
		}

		#endregion

		#region Proper

		public string sc() 
		{
			Jih b = new Jih();
			
			b.cq("<rsb:info desc='Retrieves all the subscribers for a specified list. Returns 20 results per page.'>");
			b.cq(JRt.det);
			b.cq("<input name='list_id' desc='The numerical id of the list. Either the list_id or slug/owner must be specified.' />");
			b.cq("<input name='slug' desc='You can identify a list by its slug instead of its numerical id. You must also specify the owner if specifying the slug.' />");
			b.cq("<input name='owner_screen_name' desc='The screen name of the user who owns the list being requested by a slug.' />");
			b.cq("<input name='owner_user_id' desc='The user ID of the user who owns the list being requested by a slug.' />");
			b.cq("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use cursor. This breaks the results into pages. A single page contains 20 members.' />");
			b.cq("<input name='include_entities' desc='When set to either true, t or 1, each tweet will include a node called entities.' />");
			b.cq("<input name='skip_status' desc='When set to either true, t or 1 statuses will not be included in the returned user objects.' default='true' />");
			b.cq(JRt.deu);
			b.cq( JRt.f( "" ) );
			b.cq("</rsb:info>");

			return b.ToString();
		}

		#endregion 
	}
}
