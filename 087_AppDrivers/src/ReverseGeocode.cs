/*
 * Turns a latitude and longitude into nearby places through GET geo/reverse_geocode.json. Geocode
 * authenticates and requires both coordinate inputs. It forwards granularity, accuracy and
 * max_results only when set, and reads the places from the reply. Execute wraps any failure in a
 * CommandException and calls W on the scope in its finally block when l() returns false.
 */
using System;


namespace App.Drivers 
{ 
	internal class ReverseGeocode: TwitterConnectorBase, IApiMethod
	{
		public void Execute(IRequestContext lp) 
		{
			Context = lp;
			RequestScope loutstream = new RequestScope();
						
			try 
			{
				this.Geocode(loutstream);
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
		
		private void Geocode(RequestScope b)
		{
			// get authentication pre-requisites
			// required by spec
			this.Authenticate();
			// Both required checks run after Authenticate here, so missing coordinates are
			// reported only once authentication has been attempted.
			this.RequireAttribute("lat");
			this.RequireAttribute("long");
			// All five inputs are read up front into locals, so each is fetched once and reused
			// for both the bK test and the parameter.
			string lat= Context.dH("lat");
			string lon = Context.dH("long");
			string granularity =  Context.dH("granularity");
			string accuracy = Context.dH("accuracy");
			string max_results = Context.dH("max_results");
			
			// twitter method uri
			string s2  = "https://api.twitter.com/1.1/geo/reverse_geocode.json";
			// Values are forwarded as strings with no range or format check. The ranges declared
			// for lat and long are not enforced in this method.
			QueryParameters prp = new QueryParameters();
			// These properties can be blank.
			if (!ApiHelpers.bK(lat))
				prp.V("lat", lat);
			
			if (!ApiHelpers.bK(lon))
				prp.V("long", lon);
			
			if (!ApiHelpers.bK(granularity))
				prp.V("granularity", granularity);
			
			if (!ApiHelpers.bK(accuracy))
				prp.V("accuracy", accuracy);
			
			if (!ApiHelpers.bK(max_results))
				prp.V("max_results", max_results);
			
			if (this.TrySend(b, "GET", s2, prp))
			{
				// The places sit under result/places in this endpoint's reply, hence the deeper
				// path given to FetchFirstPage.
				FetchFirstPage(b.Q(),  "/json/result/places");
			}
		}
		
		public	string	BuildDescription()
		{
			DescriptionBuilder sb = new DescriptionBuilder();
			sb.qd("<rsb:info desc='Given a latitude and a longitude, searches for up to 20 places that can be used as a place_id when updating a status.'>");
			
            // NamespaceDeclaration goes directly after the opening info element and before
            // AuthInputs. No other BuildDescription in these files passes it to qd.
            sb.qd(TwitterConnectorBase.NamespaceDeclaration);
            
 			sb.qd(TwitterConnectorBase.AuthInputs);
			sb.qd("<input name='lat' desc='The latitude to search around. This parameter will be ignored unless it is inside the range -90.0 to +90.0 (North is positive) inclusive. It will also be ignored if there is not a corresponding long parameter.' required='true' />");
			sb.qd("<input name='long' desc='The longitude to search around. The valid ranges for longitude are -180.0 to +180.0 (East is positive) inclusive. This parameter will be ignored if outside that range, if it is not a number, if geo_enabled is disabled, or if there not a corresponding lat parameter.' required='true' />");
			sb.qd("<input name='granularity' desc='This is the minimal granularity of place types to return and must be one of: poi, neighborhood, city, admin or country. If no granularity is provided for the request, neighborhood is assumed.\nSetting this to city, for example, will find places which have a type of city, admin or country. ' />");
			sb.qd("<input name='accuracy' desc='A hint on the \"region\" in which to search. If a number, then this is a radius in meters, but it can also take a string that is suffixed with ft to specify feet. If this is not passed in, then it is assumed to be 0m. ' />");
			sb.qd("<input name='max_results' desc='A hint as to the number of results to return. This does not guarantee that the number of results returned will equal max_results, but instead informs how many \"nearby\" results to return.' />");
			sb.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
			sb.qd(TwitterConnectorBase.BuildPlaceOutputs(""));
			sb.qd("</rsb:info>");
			
			string s = sb.ToString();
			return s;
		}
	}
}
