/*
 * Calls the reverse-geocode endpoint with a latitude, a longitude and optional hints. Ou stores
 * the request, creates RC, and runs DoAction. Any exception is rethrown as vy, and the finally
 * block calls t() when i() is false. DoAction sends only the inputs that are set, then passes the
 * client's r() result to X with the path "/json/result/places".
 */
using System;


using SelneVio.Twitter;

namespace gto170b
{
	/// <summary>
	/// Summary description for GetGeoReverseGeocodeQP.
	/// </summary>
	class JRR : JRt, Ry
	{
		#region Constructor
		
		
		#endregion //Constructor

		#region Public Methods

		public void Ou(JJE req)
		{
			a = req;
			// This RC is built with no arguments, while the other operations here pass a.Im().
			RC httpClient = new RC();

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

			// P is called with the two inputs that sc marks as required, before any value is read.
			P("lat");
			P("long");

			string lat = a.AH("lat");
			string _long = a.AH("long");
			string granularity = a.AH("granularity");
			string accuracy = a.AH("accuracy");
			string maxResults = a.AH("max_results");
			string url = "https://api.twitter.com/1.1/geo/reverse_geocode.json";

			JPR dictParams = new JPR();
			
			// Only inputs that are set are sent. For example, lat "37.7", long "-122.4" and an
			// empty granularity send just lat and long.
			if(vR.hT(lat) == false)
				dictParams.y("lat", lat);
			
			if(vR.hT(_long) == false)
				dictParams.y("long", _long);

			if(vR.hT(granularity) == false)
				dictParams.y("granularity", granularity);

			if(vR.hT(accuracy) == false)
				dictParams.y("accuracy", accuracy);

			if(vR.hT(maxResults) == false)
				dictParams.y("max_results", maxResults);

			L(httpClient, "GET", url, dictParams);
			// Reads the result at "/json/result/places" rather than at the document root.
			X(httpClient.r(), "/json/result/places");
		}

		#endregion //Private Methods

		#region Proper

		/// <summary>
		/// Describes lat and long as required and granularity, accuracy and max_results as
		/// optional, matching the parameters DoAction sends.
		/// </summary>
		public string sc()
		{
			Jih b = new Jih();
			
			b.cq("<rsb:info desc='Given a latitude and a longitude, searches for up to 20 places that can be used as a place_id when updating a status.'>");
			b.cq(JRt.I);
			b.cq(JRt.det);
			b.cq("<input name='lat' desc='The latitude to search around. This parameter will be ignored unless it is inside the range -90.0 to +90.0 (North is positive) inclusive. It will also be ignored if there is not a corresponding long parameter.' required='true' />");
			b.cq("<input name='long' desc='The longitude to search around. The valid ranges for longitude are -180.0 to +180.0 (East is positive) inclusive. This parameter will be ignored if outside that range, if it is not a number, if geo_enabled is disabled, or if there not a corresponding lat parameter.' required='true' />");
			b.cq("<input name='granularity' desc='This is the minimal granularity of place types to return and must be one of: poi, neighborhood, city, admin or country. If no granularity is provided for the request, neighborhood is assumed.\nSetting this to city, for example, will find places which have a type of city, admin or country. ' />");
			b.cq("<input name='accuracy' desc='A hint on the \"region\" in which to search. If a number, then this is a radius in meters, but it can also take a string that is suffixed with ft to specify feet. If this is not passed in, then it is assumed to be 0m. ' />");
			b.cq("<input name='max_results' desc='A hint as to the number of results to return. This does not guarantee that the number of results returned will equal max_results, but instead informs how many \"nearby\" results to return.' />");
			b.cq(JRt.deu);
			b.cq( JRt.M( "" ) );
			b.cq("</rsb:info>");
						
			return b.ToString();
		}

		#endregion 
	}
}
