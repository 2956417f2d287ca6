/*
 * Fetches the lists a given user is a member of, using cursor paging. Ou stores the request, runs
 * DoAction, rethrows errors as vy, and calls t() in finally when i() is false. DoAction maps the
 * member inputs to user_id and screen_name, always sends a cursor, and passes the response to X at
 * "/json/lists".
 */
using System;


using SelneVio.Twitter;

namespace gto170b
{
	/// <summary>
	/// Summary description for GetListMembershipsQP.
	/// </summary>
	class JfN : JRt, Ry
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

			string url = "https://api.twitter.com/1.1/lists/memberships.json";

			JPR dictParams = new JPR();
			
			// member_id becomes user_id and member_screen_name becomes screen_name. Either one,
			// both or neither may be sent.
			if(vR.hT(a.AH("member_id")) == false)
				dictParams.y("user_id", a.AH("member_id"));

			if(vR.hT(a.AH("member_screen_name")) == false)
				dictParams.y("screen_name", a.AH("member_screen_name"));

			// A missing nextpagetoken starts at cursor "-1". A given token is passed through
			// unchanged as the cursor.
			if(vR.hT(a.AH("nextpagetoken")) == false)
				dictParams.y("cursor", a.AH("nextpagetoken"));
			else
				dictParams.y("cursor", "-1");

			// filter_to_owned_lists is forwarded as given, whenever it is set.
			if(vR.hT(a.AH("filter_to_owned_lists")) == false)
				dictParams.y("filter_to_owned_lists", a.AH("filter_to_owned_lists"));

			L(httpClient, "GET", url, dictParams);
			// Rows are read from "/json/lists".
			X(httpClient.r(), "/json/lists" );
		}

		#endregion //Private Methods

		#region Proper

		public string sc() 
		{
			Jih b = new Jih();
			
			b.cq("<rsb:info desc='Retrieves the lists a specified user is subscribed to in pages of 20 results per page.'>");
			b.cq(JRt.det);
			b.cq("<input name='member_id' desc='The ID of the user for whom to return results for.' />");
			b.cq("<input name='member_screen_name' desc='The screen name of the user for whom to return results for.' />");
			b.cq("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use cursor. This breaks the results into pages. A single page contains 20 lists. Provide a value of -1 to begin paging. Provide values as returned in the response body&apos;s next_cursor and previous_cursor attributes to page back and forth in the list.' />");
			b.cq("<input name='filter_to_owned_lists' desc='When set to true, t or 1, will return just lists the authenticating user owns, and the user represented by user_id or screen_name is a member of.' />");
			b.cq(JRt.deu);
			b.cq(JRt.Q(""));
			b.cq( JRt.f( "owner_" ) );
			b.cq("</rsb:info>");
						
			return b.ToString();
		}

		#endregion 
	}
}
