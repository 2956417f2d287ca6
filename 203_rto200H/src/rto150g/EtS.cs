/*
 * Searches Twitter places through geo/search.json. uA keeps the item in Y and wraps SearchPlaces
 * with an Elp client from Y.Ek(), rethrowing errors as EKf and calling client.j() in finally
 * unless client.M() is true. SearchPlaces reads nine inputs and refuses the call when no usable
 * search criterion is present. Otherwise it copies every input for which EKj.yU is false into an
 * EVn and issues a GET. When K returns true, client.n()'s result goes on with the
 * "/json/result/places" path.
 */
using System;
using System.Web;
using System.Resources;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace rto150g
{
  class EtS : Eft, mO
  {
    public void uA(Enf item)
    {
      Y = item;
      Elp client = new Elp(Y.Ek());
      try
      {
        SearchPlaces(client);
      }
      catch (System.Exception ex)
      {
        throw new EKf(EKj.XT(ex));
      }
      finally
      {
        if (!client.M())
        {
          client.j();
        }
      }
    }

    void SearchPlaces(Elp client)
    {
      s();
      // All inputs are read up front because the guard below needs four of them before any
      // parameter is built.
      string latitude = Y.Er("lat");
      string longitude = Y.Er("long");
      string query = Y.Er("query");
      string ip = Y.Er("ip");
      string granularity = Y.Er("granularity");
      string accuracy = Y.Er("accuracy");
      string maxResults = Y.Er("max_results");
      string containedWithin = Y.Er("contained_within");
      // attribute_street_address takes part in the check below and is sent as a request parameter.
      string attributeStreetAddress = Y.Er("attribute_street_address");

      // The call proceeds when street address, ip or query is given, or when lat and long are both
      // given; a lone lat or lone long does not count. Example: lat "37.7" alone throws, lat
      // "37.7" with long "-122.4" passes, and query "cafe" alone passes.
      if (EKj.yU(attributeStreetAddress) && EKj.yU(ip) && EKj.yU(query) && (EKj.yU(latitude) || EKj.yU(longitude)))
      {
        throw EBA.B("Geo Search", "You must provide valid coordinates, IP address, query, or attributes.", new object[0]);
      }

      // The parameter set is created only after the guard, so a rejected call builds no request.
      EVn parameters = new EVn();

      string apiMethodURL = "https://api.twitter.com/1.1/geo/search.json";

      // lat and long are each sent on their own when present. A lone lat still goes out if another
      // criterion already satisfied the guard.
      if (!EKj.yU(latitude))
      {
        parameters.O("lat", latitude);
      }

      if (!EKj.yU(longitude))
      {
        parameters.O("long", longitude);
      }

      if (!EKj.yU(query))
      {
        parameters.O("query", query);
      }

      if (!EKj.yU(ip))
      {
        parameters.O("ip", ip);
      }

      // granularity, accuracy, max_results and contained_within only refine the search; the guard
      // does not count them.
      if (!EKj.yU(granularity))
      {
        parameters.O("granularity", granularity);
      }

      if (!EKj.yU(accuracy))
      {
        parameters.O("accuracy", accuracy);
      }

      if (!EKj.yU(maxResults))
      {
        parameters.O("max_results", maxResults);
      }

      if (!EKj.yU(containedWithin))
      {
        parameters.O("contained_within", containedWithin);
      }

      if (!EKj.yU(attributeStreetAddress))
      {
        // The Twitter parameter name uses a colon where the input name uses an underscore.
        parameters.O("attribute:street_address", attributeStreetAddress);
      }

      // Example: inputs query "cafe" and max_results "5" produce a GET with exactly those two
      // parameters.
      if (K(client, "GET", apiMethodURL, parameters))
      {
        I(client.n(), "/json/result/places");
      }
    }

    /// <summary>
    /// The lat and long ranges and the granularity values in these descriptions are not enforced by
    /// SearchPlaces.
    /// </summary>
    public string HV()
    {

      EVB info = new EVB();
      info.xb("<rsb:info desc='Search for places that can be attached to a status/update. Given a latitude and a longitude pair, an IP address, or a name, this request will return a list of all the valid places that can be used as the place_id when updating a status.'>");
      info.xb(Eft.cfo);
      info.xb("<input name='lat' desc='The latitude to search around. This parameter will be ignored unless it is inside the range -90.0 to +90.0 (North is positive) inclusive. It will also be ignored if there is not a corresponding long parameter.' />");
      info.xb("<input name='long' desc='The longitude to search around. The valid ranges for longitude are -180.0 to +180.0 (East is positive) inclusive. This parameter will be ignored if outside that range, if it is not a number, if geo_enabled is disabled, or if there not a corresponding lat parameter. ' />");
      info.xb("<input name='query' desc='Free-form text to match against while executing a geo-based query, best suited for finding nearby locations by name. Remember to URL encode the query.' />");
      info.xb("<input name='ip' desc='An IP address. Used when attempting to fix geolocation based off of the user&apos;s IP address. ' />");
      info.xb("<input name='granularity' desc='This is the minimal granularity of place types to return and must be one of: poi, neighborhood, city, admin or country. If no granularity is provided for the request neighborhood is assumed.\nSetting this to city, for example, will find places which have a type of city, admin or country. ' />");
      info.xb("<input name='accuracy' desc='A hint on the \"region\" in which to search. If a number, then this is a radius in meters, but it can also take a string that is suffixed with ft to specify feet. If this is not passed in, then it is assumed to be 0m. ' />");
      info.xb("<input name='max_results' desc='A hint as to the number of results to return. This does not guarantee that the number of results returned will equal max_results, but instead informs how many \"nearby\" results to return.' />");
      info.xb("<input name='contained_within' desc='This is the place_id which you would like to restrict the search results to. Setting this value means only places within the given place_id will be found.' />");
      info.xb(Eft.W);
      info.xb(Eft.d(""));
      info.xb("</rsb:info>");
      return info.ToString();
    }
  }
}
