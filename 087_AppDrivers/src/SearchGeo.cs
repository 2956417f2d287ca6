/*
 * Searches, via GET geo/search.json, for places a status can be attached to, using coordinates, an
 * IP address, free text or a street address. SearchPlaces authenticates and reads every input
 * once. It rejects a call that carries none of the usable search keys, then forwards each input
 * for which bK returns false. The reply is read from the result/places path, as in the reverse
 * geocode operation.
 */
using System;


namespace App.Drivers 
{ 
	internal class SearchGeo: TwitterConnectorBase, IApiMethod
	{
		public void Execute(IRequestContext lp) 
		{
			Context = lp;
			RequestScope loutstream = new RequestScope(Context.dY());
			
			try 
			{
				//Now dispatch our procedure.
				this.SearchPlaces(loutstream);
				
			}
			catch (System.Exception e) 
			{
				throw new CommandException(ApiHelpers.rp(e));
			}
			finally 
			{
				if (!loutstream.l()) 
				{
					loutstream.W();
				}
			}			
		}
		
		private void SearchPlaces(RequestScope b)
		{
			this.Authenticate();
			
			// Coordinates count as a search key only as a pair. Either one alone does not satisfy
			// the check below, though it is still forwarded.
			string lat= Context.dH("lat");
			string lon = Context.dH("long");
			string query =  Context.dH("query");
			string ip =  Context.dH("ip");
			string granularity =  Context.dH("granularity");
			string accuracy = Context.dH("accuracy");
			string max_results = Context.dH("max_results");
			string contained =  Context.dH("contained_within");
			// attribute_street_address counts toward the guard and is forwarded to the
			// request.
			string attribute =  Context.dH("attribute_street_address");
			// At least one of the above properties must be specified to call this operation.
			if (ApiHelpers.bK(attribute)&&ApiHelpers.bK(ip)&&ApiHelpers.bK(query)&&(ApiHelpers.bK(lat)||ApiHelpers.bK(lon)))
				throw ErrorHelper.F("Geo Search", "You must provide valid coordinates, IP address, query, or attributes.");
			
			// Passing the check needs one of attribute, ip or query, or both lat and long. For
			// example, lat 40.7 and long -74.0 with nothing else pass, while lat 40.7 alone
			// throws.
			QueryParameters prp = new QueryParameters();
			// twitter method uri
			string s2  = "https://api.twitter.com/1.1/geo/search.json";

			// These properties can be blank.
			if (!ApiHelpers.bK(lat))
				prp.V("lat", lat);
			
			if (!ApiHelpers.bK(lon))
				prp.V("long", lon);
			
			// query is forwarded as given, with no encoding applied in this method.
			if (!ApiHelpers.bK(query))
				prp.V("query", query);
			
			if (!ApiHelpers.bK(ip))
				prp.V("ip", ip);
			
			// granularity, accuracy and max_results only refine a search and cannot by themselves
			// satisfy the search-key check.
			if (!ApiHelpers.bK(granularity))
				prp.V("granularity", granularity);
			
			if (!ApiHelpers.bK(accuracy))
				prp.V("accuracy", accuracy);
			
			if (!ApiHelpers.bK(max_results))
				prp.V("max_results", max_results);
			
			// contained_within narrows results to one place_id and is forwarded without counting
			// toward the search-key check.
			if (!ApiHelpers.bK(contained))
				prp.V("contained_within", contained);
			
			// The input uses an underscore, but geo/search takes the colon form
			// attribute:street_address, so the key is renamed here.
			if (!ApiHelpers.bK(attribute))
				prp.V("attribute:street_address", attribute);
			
			// FetchFirstPage is skipped when TrySend returns false, leaving the scope to the
			// finally block in Execute.
			if (this.TrySend(b, "GET", s2, prp))
			{
				FetchFirstPage(b.Q(),  "/json/result/places");
			}
			
		}
		
		public	string	BuildDescription()
		{
			DescriptionBuilder sb = new DescriptionBuilder();
			sb.qd("<rsb:info desc='Search for places that can be attached to a status/update. Given a latitude and a longitude pair, an IP address, or a name, this request will return a list of all the valid places that can be used as the place_id when updating a status.'>");
			
 			sb.qd(TwitterConnectorBase.AuthInputs);
			sb.qd("<input name='lat' desc='The latitude to search around. This parameter will be ignored unless it is inside the range -90.0 to +90.0 (North is positive) inclusive. It will also be ignored if there is not a corresponding long parameter.' />");
			sb.qd("<input name='long' desc='The longitude to search around. The valid ranges for longitude are -180.0 to +180.0 (East is positive) inclusive. This parameter will be ignored if outside that range, if it is not a number, if geo_enabled is disabled, or if there not a corresponding lat parameter. ' />");
			sb.qd("<input name='query' desc='Free-form text to match against while executing a geo-based query, best suited for finding nearby locations by name. Remember to URL encode the query.' />");
			sb.qd("<input name='ip' desc='An IP address. Used when attempting to fix geolocation based off of the user&apos;s IP address. ' />");
			sb.qd("<input name='granularity' desc='This is the minimal granularity of place types to return and must be one of: poi, neighborhood, city, admin or country. If no granularity is provided for the request neighborhood is assumed.\nSetting this to city, for example, will find places which have a type of city, admin or country. ' />");
			sb.qd("<input name='accuracy' desc='A hint on the \"region\" in which to search. If a number, then this is a radius in meters, but it can also take a string that is suffixed with ft to specify feet. If this is not passed in, then it is assumed to be 0m. ' />");
			sb.qd("<input name='max_results' desc='A hint as to the number of results to return. This does not guarantee that the number of results returned will equal max_results, but instead informs how many \"nearby\" results to return.' />");
			sb.qd("<input name='contained_within' desc='This is the place_id which you would like to restrict the search results to. Setting this value means only places within the given place_id will be found.' />");
			
			sb.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
			sb.qd(TwitterConnectorBase.BuildPlaceOutputs (""));
			
			sb.qd("</rsb:info>");
			
			string s = sb.ToString();
			return s;
		}
	}
}
