/*
 * Looks up Twitter places from coordinates, an IP address, a free-text query or a street address.
 * Run stores the context, creates the registry and wraps SearchGeo. SearchGeo sets up
 * authentication, rejects a request that has none of these search keys, copies each given input
 * into the request, sends a GET to geo/search and reads rows from /json/result/places. Errors are
 * rethrown as ProtocolVersionException, and Q is called on the registry when g returns false.
 */
using System;
using System.IO;
using System.Management;
using System.Windows.Forms;
using System.Data.Common;
using System.IO.Compression;

namespace TwitterConnector {
 internal class GeoSearchConnector : TwitterOperationBase, CommandBase  {
    public void Run(OperationContext ctx) {
      context = ctx;
      ConnectionRegistry r = new ConnectionRegistry(context.BP());

      try {
        // Every exception from SearchGeo, including the validation error below, reaches the caller
        // wrapped by the catch block.
        SearchGeo(r);
      }
      catch (Exception e) {
        throw new ProtocolVersionException(StringUtil.bS(e));
      }
      finally {
        if (!r.g()) {
          r.Q();
        }
      }
    }

    private void SearchGeo(ConnectionRegistry r) {
      InitializeAuthentication();

      //optional params
      String lat = context.Gr("lat");
      String lon = context.Gr("long");
      String query = context.Gr("query");
      String ip = context.Gr("ip");
      String gran = context.Gr("granularity");
      String acc = context.Gr("accuracy");
      String rest = context.Gr("max_results");
      String cWithin = context.Gr("contained_within");
      String attrStrAdd = context.Gr("attribute_street_address");

      // The search fails unless at least one of street address, ip or query passes the
      // StringUtil.Pl test, or both lat and long do. Example: lat alone with nothing else throws.
      // lat with long passes, and so does query alone.
      if (StringUtil.Pl(attrStrAdd) && StringUtil.Pl(ip) && StringUtil.Pl(query) && (StringUtil.Pl(lat) || StringUtil.Pl(lon))) {
        throw TwitterErrors.Create("Geo Search", "You must provide valid coordinates, IP address, query, or attributes.");
      }

      ConnectionPropertySet reqParams = new ConnectionPropertySet();

      string URL = "https://api.twitter.com/1.1/geo/search.json";

      // Each optional input is sent under its own name only when StringUtil.Pl returns false for
      // it. Inputs left out are simply absent from the request.
      if (!StringUtil.Pl(lat)) {
        reqParams.l("lat", lat);
      }

      if (!StringUtil.Pl(lon)) {
        reqParams.l("long", lon);
      }

      if (!StringUtil.Pl(query)) {
        reqParams.l("query", query);
      }

      if (!StringUtil.Pl(ip)) {
        reqParams.l("ip", ip);
      }

      if (!StringUtil.Pl(gran)) {
        reqParams.l("granularity", gran);
      }

      if (!StringUtil.Pl(acc)) {
        reqParams.l("accuracy", acc);
      }

      if (!StringUtil.Pl(rest)) {
        reqParams.l("max_results", rest);
      }

      if (!StringUtil.Pl(cWithin)) {
        reqParams.l("contained_within", cWithin);
      }

      // The street address input is sent under the key attribute:street_address, not under its
      // input name.
      if (!StringUtil.Pl(attrStrAdd)) {
        reqParams.l("attribute:street_address", attrStrAdd);
      }

      SendRequest(r, "GET", URL, reqParams);

      // Rows are read from the places array under result, not from the JSON root.
      ReadJsonResult(r.h(), "/json/result/places");
    }

    /// <summary>
    /// Every input listed here maps one to one to a request parameter in SearchGeo. The descriptor
    /// lists no input for attribute_street_address, even though SearchGeo reads it.
    /// </summary>
    public String GetDescriptor() {
      StringBuilderList sb = new StringBuilderList();

      sb.Cn("<rsb:info desc='Search for places that can be attached to a status/update. Given a latitude and a longitude pair, an IP address, or a name, this request will return a list of all the valid places that can be used as the place_id when updating a status.'>");
      sb.Cn(TwitterOperationBase.AuthInputSchema);

      sb.Cn("<input name='lat' desc='The latitude to search around. This parameter will be ignored unless it is inside the range -90.0 to +90.0 (North is positive) inclusive. It will also be ignored if there is not a corresponding long parameter.' />");
      sb.Cn("<input name='long' desc='The longitude to search around. The valid ranges for longitude are -180.0 to +180.0 (East is positive) inclusive. This parameter will be ignored if outside that range, if it is not a number, if geo_enabled is disabled, or if there not a corresponding lat parameter. ' />");
      sb.Cn("<input name='query' desc='Free-form text to match against while executing a geo-based query, best suited for finding nearby locations by name. Remember to URL encode the query.' />");
      sb.Cn("<input name='ip' desc='An IP address. Used when attempting to fix geolocation based off of the user&apos;s IP address. ' />");
      sb.Cn("<input name='granularity' desc='This is the minimal granularity of place types to return and must be one of: poi, neighborhood, city, admin or country. If no granularity is provided for the request neighborhood is assumed.\nSetting this to city, for example, will find places which have a type of city, admin or country. ' />");
      sb.Cn("<input name='accuracy' desc='A hint on the \"region\" in which to search. If a number, then this is a radius in meters, but it can also take a string that is suffixed with ft to specify feet. If this is not passed in, then it is assumed to be 0m. ' />");
      sb.Cn("<input name='max_results' desc='A hint as to the number of results to return. This does not guarantee that the number of results returned will equal max_results, but instead informs how many \"nearby\" results to return.' />");
      sb.Cn("<input name='contained_within' desc='This is the place_id which you would like to restrict the search results to. Setting this value means only places within the given place_id will be found.' />");
      sb.Cn(TwitterOperationBase.ConnectionInputSchema);
      sb.Cn(TwitterOperationBase.PlaceOutputs(""));
      sb.Cn("</rsb:info>");

      string ret = sb.ToString();
      return ret;
    }
  }
}
