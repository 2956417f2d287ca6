/*
 * Looks up an address or a latitude/longitude pair through the Google Geocoding XML endpoint and
 * copies each result into the context outputs. Execute builds the query string from optional
 * inputs and sends a GET. It then walks the results and their address components by 1-based XPath
 * positions, calling AddResult once per result after setting that result's fields. Each address
 * component is written under its first type name with the administrative_ prefix removed, and the
 * country component is split into a code and a name.
 */
using System;

namespace QueryEngine {
    internal class GeocodeHandler : GoogleServiceClient, ICommand {
        public void Execute(RequestContext2 context) {
            if (!StringUtil.IsInitialized()) {
                StringUtil.Initialize(context, null);
            }
            settings = context;
            // The URL is set on this request only after the query string is complete, before
            // ByteWriter.Execute runs the handler that wraps it.
            HttpRequest request = new HttpRequest(context.GetConnectionSettings());
            HttpRequestHandler2 handler = new HttpRequestHandler2(request);
            TextBuilder url = new TextBuilder();
            url.Append("http://maps.googleapis.com/maps/api/geocode/xml?sensor=false");
            // address takes precedence; latlng is used only when address is empty, and with
            // neither the command throws. Every value is URL-encoded before it is appended after
            // the fixed sensor=false parameter.
            if (!StringUtil.IsNullOrEmpty(context.GetInput("address"))) {
                url.Append("&address=");
                url.Append(StringUtil.UrlEncode(context.GetInput("address")));
            } else if (!StringUtil.IsNullOrEmpty(context.GetInput("latlng"))) {
                url.Append("&latlng=");
                url.Append(StringUtil.UrlEncode(context.GetInput("latlng")));
            } else {
                throw GoogleErrorMessages.CreateError("GeocodeException", "Specify either the address or both the latitude and longitude.", new object[0]);
            }
            // bounds, region and language are optional and added only when non-empty.
            if (!StringUtil.IsNullOrEmpty(context.GetInput("bounds"))) {
                url.Append("&bounds=");
                url.Append(StringUtil.UrlEncode(context.GetInput("bounds")));
            }
            if (!StringUtil.IsNullOrEmpty(context.GetInput("region"))) {
                url.Append("&region=");
                url.Append(StringUtil.UrlEncode(context.GetInput("region")));
            }
            if (!StringUtil.IsNullOrEmpty(context.GetInput("language"))) {
                url.Append("&language=");
                url.Append(StringUtil.UrlEncode(context.GetInput("language")));
            }
            request.SetUrl(url.ToString());
            string response = new ByteWriter().Execute(handler, "GET");
            FeedReader reader = new FeedReader(context, response);
            // With zero results neither loop runs, so no outputs or results are added.
            int resultCount = reader.Count("/GeocodeResponse/result");
            // XPath positions start at 1, hence the loop runs from 1 to resultCount inclusive.
            for (int resultIndex = 1; resultIndex <= resultCount; resultIndex++) {
                context.SetOutput("status", reader.GetValue("/GeocodeResponse/Status", null));
                context.SetOutput("address", reader.GetValue("/GeocodeResponse/result[" + resultIndex + "]/formatted_address", null));
                int componentCount = reader.Count("/GeocodeResponse/result[" + resultIndex + "]/address_component");
                for (int componentIndex = 1; componentIndex <= componentCount; componentIndex++) {
                    // Only the first type element names the component. For example
                    // administrative_area_level_1 is written as area_level_1, while locality or
                    // postal_code keep their names as output keys.
                    string componentType = reader.GetValue("/GeocodeResponse/result[" + resultIndex + "]/address_component[" + componentIndex + "]/type[1]", null);
                    if (componentType.StartsWith("administrative_")) {
                        componentType = componentType.Replace("administrative_", "");
                    }
                    // country keeps both forms, short_name as country_code and long_name as
                    // country_name; every other component outputs only its short_name.
                    if (componentType.Equals("country")) {
                        context.SetOutput("country_code", reader.GetValue("/GeocodeResponse/result[" + resultIndex + "]/address_component[" + componentIndex + "]/short_name", null));
                        context.SetOutput("country_name", reader.GetValue("/GeocodeResponse/result[" + resultIndex + "]/address_component[" + componentIndex + "]/long_name", null));
                    } else {
                        context.SetOutput(componentType, reader.GetValue("/GeocodeResponse/result[" + resultIndex + "]/address_component[" + componentIndex + "]/short_name", null));
                    }
                }
                context.SetOutput("latitude", reader.GetValue("/GeocodeResponse/result[" + resultIndex + "]/geometry/location/lat", null));
                context.SetOutput("longitude", reader.GetValue("/GeocodeResponse/result[" + resultIndex + "]/geometry/location/lng", null));
                // coordinates puts longitude first, then latitude: lng 2.35 and lat 48.85 give
                // 2.35,48.85.
                context.SetOutput("coordinates", reader.GetValue("/GeocodeResponse/result[" + resultIndex + "]/geometry/location/lng", null) + "," + reader.GetValue("/GeocodeResponse/result[" + resultIndex + "]/geometry/location/lat", null));
                context.SetOutput("location_type", reader.GetValue("/GeocodeResponse/result[" + resultIndex + "]/geometry/location_type", null));
                // The viewport's northeast corner supplies lat_north and lon_east, and its
                // southwest corner supplies lat_south and lon_west.
                context.SetOutput("lat_north", reader.GetValue("/GeocodeResponse/result[" + resultIndex + "]/geometry/viewport/northeast/lat", null));
                context.SetOutput("lat_south", reader.GetValue("/GeocodeResponse/result[" + resultIndex + "]/geometry/viewport/southwest/lat", null));
                context.SetOutput("lon_east", reader.GetValue("/GeocodeResponse/result[" + resultIndex + "]/geometry/viewport/northeast/lng", null));
                context.SetOutput("lon_west", reader.GetValue("/GeocodeResponse/result[" + resultIndex + "]/geometry/viewport/southwest/lng", null));
                // Each result is labelled with latlng when that input is non-empty, otherwise with
                // address.
                context.AddResult("Google Geocode", StringUtil.IsNullOrEmpty(context.GetInput("latlng")) ? context.GetInput("address") : context.GetInput("latlng"));
            }
        }
        public string GetDescription() {
            string description = "";
            return description;
        }
        internal RequestContext2 Context = null;
        internal static string ServiceName = "geocode";
    }
}
