/*
 * Searches for places by coordinates, IP address, free-text query or street address. DoAction
 * first rejects a request that gives none of these usable criteria. It then sends each optional
 * input that is set and passes the response to X at "/json/result/places". Ou stores the request,
 * rethrows errors as vy, and calls t() in finally when i() is false.
 */
using System;


using SelneVio.Twitter;

namespace gto170b
{
	/// <summary>
	/// Summary description for GetGeoSearchQP.
	/// </summary>
	class JRf : JRt, Ry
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

			string lat = a.AH("lat");
			string _long = a.AH("long");
			string query = a.AH("query");
			string ip = a.AH("ip");
			string granularity = a.AH("granularity");
			string accuracy = a.AH("accuracy");
			string maxResults = a.AH("max_results");
			string containedWithin = a.AH("contained_within");
			string streetAddress = a.AH("attribute_street_address");

			// Throws only when street address, ip and query are all blank and at least one of lat
			// or long is blank. For example, lat "10" alone throws, lat plus long passes, and
			// query alone passes.
			if(vR.hT(streetAddress) && vR.hT(ip) && vR.hT(query) && (vR.hT(lat) || vR.hT(_long)))
			{
				throw Jfa.d("Geo Search", "You must provide valid coordinates, IP address, query, or attributes.");
			}

			JPR dictParams = new JPR();

			string url = "https://api.twitter.com/1.1/geo/search.json";
			
			// Each input that is set is sent under the same name, so unset inputs never appear as
			// empty parameters.
			if(vR.hT(lat) == false)
				dictParams.y("lat", lat);
			
			if(vR.hT(_long) == false)
				dictParams.y("long", _long);

			if(vR.hT(query) == false)
				dictParams.y("query", query);

			if(vR.hT(ip) == false)
				dictParams.y("ip", ip);

			if(vR.hT(granularity) == false)
				dictParams.y("granularity", granularity);

			if(vR.hT(accuracy) == false)
				dictParams.y("accuracy", accuracy);

			if(vR.hT(maxResults) == false)
				dictParams.y("max_results", maxResults);

			if(vR.hT(containedWithin) == false)
				dictParams.y("contained_within", containedWithin);

			L(httpClient, "GET", url, dictParams);
			// As in the reverse-geocode operation, only "/json/result/places" is read.
			X(httpClient.r(), "/json/result/places");	
		}
		
		#endregion //Private Methods

		#region Proper

		/// <summary>
		/// No input is marked required, because the one-of rule at the top of DoAction takes the
		/// place of per-input requirements.
		/// </summary>
		public string sc() 
		{
			Jih b = new Jih();
			
			b.cq("<rsb:info desc='Search for places that can be attached to a status/update. Given a latitude and a longitude pair, an IP address, or a name, this request will return a list of all the valid places that can be used as the place_id when updating a status.'>");
			b.cq(JRt.det);
			b.cq("<input name='lat' desc='The latitude to search around. This parameter will be ignored unless it is inside the range -90.0 to +90.0 (North is positive) inclusive. It will also be ignored if there is not a corresponding long parameter.' />");
			b.cq("<input name='long' desc='The longitude to search around. The valid ranges for longitude are -180.0 to +180.0 (East is positive) inclusive. This parameter will be ignored if outside that range, if it is not a number, if geo_enabled is disabled, or if there not a corresponding lat parameter. ' />");
			b.cq("<input name='query' desc='Free-form text to match against while executing a geo-based query, best suited for finding nearby locations by name. Remember to URL encode the query.' />");
			b.cq("<input name='ip' desc='An IP address. Used when attempting to fix geolocation based off of the user&apos;s IP address. ' />");
			b.cq("<input name='granularity' desc='This is the minimal granularity of place types to return and must be one of: poi, neighborhood, city, admin or country. If no granularity is provided for the request neighborhood is assumed.\nSetting this to city, for example, will find places which have a type of city, admin or country. ' />");
			b.cq("<input name='accuracy' desc='A hint on the \"region\" in which to search. If a number, then this is a radius in meters, but it can also take a string that is suffixed with ft to specify feet. If this is not passed in, then it is assumed to be 0m. ' />");
			b.cq("<input name='max_results' desc='A hint as to the number of results to return. This does not guarantee that the number of results returned will equal max_results, but instead informs how many \"nearby\" results to return.' />");
			b.cq("<input name='contained_within' desc='This is the place_id which you would like to restrict the search results to. Setting this value means only places within the given place_id will be found.' />");
			b.cq(JRt.deu);
			b.cq( JRt.M( "" ) );
			b.cq("</rsb:info>");
						
			return b.ToString();
		}

		#endregion
	}
}
