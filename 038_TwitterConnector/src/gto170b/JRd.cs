/*
 * Lists favorites with a fixed page size of 200 and supports paging by ID. DoAction maps the
 * inputs to query parameters and passes the response to G together with this object. That object's
 * ll computes a "nextpage" value from each row's id. Errors are rethrown as vy, and the finally
 * block calls t() when i() is false.
 */
using System;


using SelneVio.Twitter;

namespace gto170b
{
	/// <summary>
	/// Summary description for GetFavoritesQP.
	/// </summary>
	class JRd : JRt, Ry, Rd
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

			string url = "https://api.twitter.com/1.1/favorites/list.json";
			
			JPR dictParams = new JPR();

			// The min_id input is sent under the API name since_id.
			if(vR.hT(a.AH("min_id")) == false)//this is a query parameter
				dictParams.y("since_id", a.AH("min_id"));

			// nextpagetoken takes priority over max_id. For example, if both are set, only
			// nextpagetoken is sent as max_id.
			if(vR.hT(a.AH("nextpagetoken")) == false) 
			{
				dictParams.y("max_id", a.AH("nextpagetoken"));
			} 
			else if(vR.hT(a.AH("max_id")) == false) 
			{
				dictParams.y("max_id", a.AH("max_id"));
			}

			if(vR.hT(a.AH("user_id")) == false)
				dictParams.y("user_id", a.AH("user_id"));

			if(vR.hT(a.AH("user_screen_name")) == false)
				dictParams.y("user_screen_name", a.AH("user_screen_name"));

			// include_entities is sent only when it is exactly "true", so "True" and "false" are
			// both left out.
			if(vR.hT(a.AH("include_entities")) == false && a.AH("include_entities").Equals("true"))
				dictParams.y("include_entities", a.AH("include_entities"));

			// count is always 200, whatever the inputs are.
			dictParams.y("count", "200");
				
			L(httpClient, "GET", url, dictParams);
			G(httpClient.r(), "/json", this);
		}

		#endregion //Private Methods

		#region Public Methods
		
		public string sc() {
			Jih b = new Jih();

			b.cq("<rsb:info desc='Retrieves the favorites for a given user or the authenticated user if none is specified.'>");
			b.cq(JRt.det);
			b.cq("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID.' />");
			b.cq("<input name='max_id' desc='Returns results with an ID less than (that is, older than) or equal to the specified ID.' />");
			b.cq("<input name='user_id' desc='The id of the user to return results for.' />");
			b.cq("<input name='screen_name' desc='The screen name of the user to return results for.' />");
			b.cq("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use max_id.' />");
			b.cq("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");
			b.cq(JRt.deu);
			b.cq( JRt.y( "" ) );
			b.cq(JRt.C(""));
			b.cq( JRt.f( "from_user_" ) );
			b.cq( JRt.M( "place_" ) );
			b.cq("</rsb:info>");
			
			return b.ToString();
		}

		public void ll(JJE res) 
		{
			// nextpage is the row's id minus one, so that the inclusive max_id does not repeat
			// that row. For example, id "1000" gives "999", and a missing or unparsable id reads
			// as 0 and gives "-1".
			res.IE().KZ("nextpage", "" + (vR.z(res.IE().IT("id"), 0L) - 1L) );
			res.Ig();
		}

		public void lv(bfb<Jtq> req) 
		{
		}

		#endregion
	}
}
