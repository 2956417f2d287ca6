/*
 * Finds up to the API's limit of places near a latitude and longitude through geo/reverse_geocode.
 * Run stores the context and, unlike the other operations, creates its registry with no arguments
 * before calling ReverseGeocode. ReverseGeocode sets up authentication, checks that lat and long
 * are present, copies them and the optional granularity, accuracy and max_results into the query,
 * sends a GET and reads rows from /json/result/places. Errors are wrapped in
 * ProtocolVersionException, and Q is called on the registry in the finally block when g returns
 * false.
 */
using System;
using System.Management;
using System.Windows.Forms;
using System.Data.Common;
using System.IO.Compression;

namespace TwitterConnector {
 internal class ReverseGeocodeConnector : TwitterOperationBase, CommandBase  {
    public void Run(OperationContext ctx) {
      context = ctx;
      ConnectionRegistry r = new ConnectionRegistry();
      try
      {
        this.ReverseGeocode(r);
      }
      catch (Exception e)
      {
        throw new ProtocolVersionException(StringUtil.bS(e));
      }
      finally
      {
        if (!r.g()) {
          r.Q();
        }
      }
    }

    private void ReverseGeocode(ConnectionRegistry r) {
      InitializeAuthentication();

      // Both coordinates are checked after authentication is set up but before any parameter is
      // read.
      RequireAttribute("lat");
      RequireAttribute("long");

      //required params
      String lat = context.Gr("lat");
      String lon = context.Gr("long");

      //optional params
      String gran = context.Gr("granularity");
      String acc = context.Gr("accuracy");
      string rest = context.Gr("max_results");

      string URL = "https://api.twitter.com/1.1/geo/reverse_geocode.json";

      ConnectionPropertySet reqParams = new ConnectionPropertySet();

      // Each value is added only when StringUtil.Pl returns false for it. Optional values that are
      // not given are left out of the query, not sent empty.
      if (!StringUtil.Pl(lat)) {
        reqParams.l("lat", lat);
      }

      if (!StringUtil.Pl(lon)) {
        reqParams.l("long", lon);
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

      SendRequest(r, "GET", URL, reqParams);

      // The places array under result supplies the rows, the same path that geo search uses.
      ReadJsonResult(r.h(), "/json/result/places");
    }

    public String GetDescriptor() {
      StringBuilderList sb = new StringBuilderList();

      // Unlike the other descriptors here, this one includes
      // TwitterOperationBase.NamespaceDeclaration before the auth schema.
      sb.Cn("<rsb:info desc='Given a latitude and a longitude, searches for up to 20 places that can be used as a place_id when updating a status.'>");
      sb.Cn(TwitterOperationBase.NamespaceDeclaration);
      sb.Cn(TwitterOperationBase.AuthInputSchema);
      // lat and long are marked required here, to match the RequireAttribute calls in
      // ReverseGeocode.
      sb.Cn("<input name='lat' desc='The latitude to search around. This parameter will be ignored unless it is inside the range -90.0 to +90.0 (North is positive) inclusive. It will also be ignored if there is not a corresponding long parameter.' required='true' />");
      sb.Cn("<input name='long' desc='The longitude to search around. The valid ranges for longitude are -180.0 to +180.0 (East is positive) inclusive. This parameter will be ignored if outside that range, if it is not a number, if geo_enabled is disabled, or if there not a corresponding lat parameter.' required='true' />");
      sb.Cn("<input name='granularity' desc='This is the minimal granularity of place types to return and must be one of: poi, neighborhood, city, admin or country. If no granularity is provided for the request, neighborhood is assumed.\nSetting this to city, for example, will find places which have a type of city, admin or country. ' />");
      sb.Cn("<input name='accuracy' desc='A hint on the \"region\" in which to search. If a number, then this is a radius in meters, but it can also take a string that is suffixed with ft to specify feet. If this is not passed in, then it is assumed to be 0m. ' />");
      sb.Cn("<input name='max_results' desc='A hint as to the number of results to return. This does not guarantee that the number of results returned will equal max_results, but instead informs how many \"nearby\" results to return.' />");
      sb.Cn(TwitterOperationBase.ConnectionInputSchema);
      sb.Cn(TwitterOperationBase.PlaceOutputs(""));
      sb.Cn("</rsb:info>");

      string ret = sb.ToString();
      return ret;
    }
  }
}
