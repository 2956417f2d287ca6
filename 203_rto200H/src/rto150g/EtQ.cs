/*
 * Turns a latitude and longitude into nearby Twitter places through geo/reverse_geocode.json. uA
 * keeps the item in Y and runs ReverseGeocode inside try/catch/finally, so errors leave as EKf and
 * client.j() is reached unless client.M() is true. ReverseGeocode reads five inputs into locals
 * and adds each one for which EKj.yU is false to an EVn before issuing a GET. When K returns true,
 * client.n()'s result goes on with the "/json/result/places" path. HV declares the inputs and adds
 * Eft.C to the shared fragments.
 */
using System;
using System.Web;
using System.Resources;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace rto150g
{
  class EtQ : Eft, mO
  {
    public void uA(Enf item)
    {
      Y = item;
      // Built with Elp's parameterless constructor rather than from Y.Ek().
      Elp client = new Elp();
      try
      {
        ReverseGeocode(client);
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

    void ReverseGeocode(Elp client)
    {
      // Here s() runs before the j calls for lat and long, the reverse of the order in the
      // operations that call j first.
      s();
      j("lat");
      j("long");

      // Each input is read once into a local, so the EKj.yU test and the added parameter see the
      // same value.
      string latitude = Y.Er("lat");
      string longitude = Y.Er("long");
      string granularity = Y.Er("granularity");
      string accuracy = Y.Er("accuracy");
      string maxResults = Y.Er("max_results");
      // ---- Child-Specific Code Start

      string apiMethodURL = "https://api.twitter.com/1.1/geo/reverse_geocode.json";
      EVn parameters = new EVn();
      // Every optional input is sent under its own name and unchanged. An input for which EKj.yU
      // is true is left out of the request.
      if (!EKj.yU(latitude))
      {
        parameters.O("lat", latitude);
      }

      if (!EKj.yU(longitude))
      {
        parameters.O("long", longitude);
      }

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
      // ---- Child-Specific Code End

      if (K(client, "GET", apiMethodURL, parameters))
      {
        // The path passed with the response is "/json/result/places" rather than the plain "/json"
        // most operations use.
        I(client.n(), "/json/result/places");
      }
    }

    public string HV()
    {

      EVB info = new EVB();
      // The ranges and allowed values in these descriptions are not checked by ReverseGeocode;
      // lat, long, granularity, accuracy and max_results are forwarded as given.
      info.xb("<rsb:info desc='Given a latitude and a longitude, searches for up to 20 places that can be used as a place_id when updating a status.'>");
      info.xb(Eft.C);
      info.xb(Eft.cfo);
      info.xb("<input name='lat' desc='The latitude to search around. This parameter will be ignored unless it is inside the range -90.0 to +90.0 (North is positive) inclusive. It will also be ignored if there is not a corresponding long parameter.' required='true' />");
      info.xb("<input name='long' desc='The longitude to search around. The valid ranges for longitude are -180.0 to +180.0 (East is positive) inclusive. This parameter will be ignored if outside that range, if it is not a number, if geo_enabled is disabled, or if there not a corresponding lat parameter.' required='true' />");
      info.xb("<input name='granularity' desc='This is the minimal granularity of place types to return and must be one of: poi, neighborhood, city, admin or country. If no granularity is provided for the request, neighborhood is assumed.\nSetting this to city, for example, will find places which have a type of city, admin or country. ' />");
      info.xb("<input name='accuracy' desc='A hint on the \"region\" in which to search. If a number, then this is a radius in meters, but it can also take a string that is suffixed with ft to specify feet. If this is not passed in, then it is assumed to be 0m. ' />");
      info.xb("<input name='max_results' desc='A hint as to the number of results to return. This does not guarantee that the number of results returned will equal max_results, but instead informs how many \"nearby\" results to return.' />");
      info.xb(Eft.W);
      info.xb(Eft.d(""));
      info.xb("</rsb:info>");
      return info.ToString();

        }
    }
  }
