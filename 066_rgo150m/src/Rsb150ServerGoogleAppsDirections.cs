/*
 * Builds a Google Maps Directions request from the procedure parameters, fetches the XML reply,
 * and turns each step of each leg of each returned route into one output row. process checks
 * origin and destination first and appends each optional parameter only when it is non-empty. It
 * then passes the reply's status to handleStatus before any row is emitted, so a listed error
 * status throws and adds no rows. Leg-level values are set again on every step row, so each row
 * carries its own leg's data. getInfo describes the inputs process reads and the output property
 * names it sets.
 */
using System;
using System.Text;
using System.Xml.XPath;

namespace rgo150m
{
    /// <summary>
    /// Directions
    /// </summary>
    class Rsb150ServerGoogleAppsDirections : Rsb150ServerGoogleApps, InterfaceEvdeFenODBCCommand
    {
        /// <summary>
        /// Missing endpoints throw DirectionsException before any HTTP call is made. An error
        /// status in the reply throws later, after the client has been closed.
        /// </summary>
        public void process(EvdeFenODBCProcedureParams iApiParams)
        {
            // lBoolean is true when not running on the JVM. Only the JVM path converts the charset
            // of the string parameters, and that must happen before any parameter is read below.
            Boolean lBoolean = !Utilities.isJVM();

            if (!lBoolean)
            { // JVM encoding conversions
                Utilities.convertStringParamsCharset(iApiParams, null);
            }

            // Stored in the shared apiParams member before the request is built.
            apiParams = iApiParams;

            StringBuilder lURL = new StringBuilder();
            lURL.Append("http://maps.googleapis.com/maps/api/directions/xml?sensor=false");

            // Both endpoints are required, and an empty string is treated the same as a missing
            // one.
            lBoolean = Utilities.isNullOrEmpty(iApiParams.getStringParam("origin")) || Utilities.isNullOrEmpty(iApiParams.getStringParam("destination"));
            if (!lBoolean)
            {
                lURL.Append("&origin="); lURL.Append(Utilities.urlEncode(iApiParams.getStringParam("origin")));
                lURL.Append("&destination="); lURL.Append(Utilities.urlEncode(iApiParams.getStringParam("destination")));
            }
            else
                throw ConnectorException.create("DirectionsException", "The origins and the destinations must be specified.");


            // lMode keeps the caller's casing for the travel_mode output, while the URL gets a
            // lowercased copy. For example, "Walking" is sent as mode=walking but reported as
            // Walking. With no mode, nothing is sent and travel_mode reports DRIVING.
            String lMode = iApiParams.getStringParam("mode");
            lBoolean = Utilities.isNullOrEmpty(lMode);
            if (!lBoolean)
            {
                lURL.Append("&mode="); lURL.Append(Utilities.urlEncode(iApiParams.getStringParam("mode").ToLower()));
            }
            else lMode = "DRIVING";


            lBoolean = Utilities.isNullOrEmpty(iApiParams.getStringParam("waypoints"));
            if (!lBoolean)
            {
                lURL.Append("&waypoints=");

                // Only the exact, case-sensitive string "true" turns optimisation on; "True" or
                // "yes" leave it off.
                lBoolean = Utilities.isNullOrEmpty(iApiParams.getStringParam("waypoints_optimize")) || !iApiParams.getStringParam("waypoints_optimize").Equals("true");
                // The optimize:true| prefix is appended as literal text, ahead of the encoded
                // waypoint list.
                if (!lBoolean) lURL.Append("optimize:true|");

                // Waypoints are lowercased before encoding, so addresses are sent in lower case.
                lURL.Append(Utilities.urlEncode(iApiParams.getStringParam("waypoints").ToLower()));

            }

            // alternatives, avoid, units, region and language each follow the same pattern:
            // appended only when non-empty, lowercased and then encoded. For example,
            // units=IMPERIAL is sent as &units=imperial.
            lBoolean = Utilities.isNullOrEmpty(iApiParams.getStringParam("alternatives"));
            if (!lBoolean)
            {
                lURL.Append("&alternatives="); lURL.Append(Utilities.urlEncode(iApiParams.getStringParam("alternatives").ToLower()));
            }

            lBoolean = Utilities.isNullOrEmpty(iApiParams.getStringParam("avoid"));
            if (!lBoolean)
            {
                lURL.Append("&avoid="); lURL.Append(Utilities.urlEncode(iApiParams.getStringParam("avoid").ToLower()));
            }

            lBoolean = Utilities.isNullOrEmpty(iApiParams.getStringParam("units"));
            if (!lBoolean)
            {
                lURL.Append("&units="); lURL.Append(Utilities.urlEncode(iApiParams.getStringParam("units").ToLower()));
            }

            lBoolean = Utilities.isNullOrEmpty(iApiParams.getStringParam("region"));
            if (!lBoolean)
            {
                lURL.Append("&region="); lURL.Append(Utilities.urlEncode(iApiParams.getStringParam("region").ToLower()));
            }

            lBoolean = Utilities.isNullOrEmpty(iApiParams.getStringParam("language"));
            if (!lBoolean)
            {
                lURL.Append("&language="); lURL.Append(Utilities.urlEncode(iApiParams.getStringParam("language").ToLower()));

            }


            // The helper is built on the connection carried by the parameters.
            HttpClientHelper lClient = new HttpClientHelper(iApiParams.getConn());
            string lString;

            try
            {
                lString = lClient.get(lURL.ToString());
            }
            finally
            {
                // The finally block runs whether get returned or threw, so the client is closed in
                // both cases unless it already reports itself closed.
                lBoolean = lClient.isClosed();

                if (!lBoolean) {
                    lClient.close();
                }
            }

            // The reply is parsed only after the client has been closed; the whole body is held in
            // lString.
            XPathHelper lXPath = new XPathHelper(iApiParams, lString);

            // status
            handleStatus(lXPath.getValue("/DirectionsResponse/status", null));

            // ctr counts rows across all routes and legs, so Id values run 1..N over the whole
            // result instead of restarting for each leg.
            int total = lXPath.count("/DirectionsResponse/route");
            int ctr = 0;

            // XPath positions are 1-based, so the loops run from 1 to the count inclusive. A count
            // of 0 skips the loop.
            for (int i = 1; i <= total; ++i)
            {
                int legs = lXPath.count("/DirectionsResponse/route[" + i + "]/leg");

                for (int j = 1; j <= legs; ++j)
                {
                    string duration = lXPath.getValue("/DirectionsResponse/route[" + i + "]/leg[" + j + "]/duration/text", null);
                    string distance = lXPath.getValue("/DirectionsResponse/route[" + i + "]/leg[" + j + "]/distance/text", null);
                    string startaddress = lXPath.getValue("/DirectionsResponse/route[" + i + "]/leg[" + j + "]/start_address", null);
                    string endaddress = lXPath.getValue("/DirectionsResponse/route[" + i + "]/leg[" + j + "]/end_address", null);
                    // Locations are joined as "lat,lng"; for example, lat 40.7 and lng -74.0 give
                    // "40.7,-74.0".
                    string startlocation = lXPath.getValue("/DirectionsResponse/route[" + i + "]/leg[" + j + "]/start_location/lat", null) + "," + lXPath.getValue("/DirectionsResponse/route[" + i + "]/leg[" + j + "]/start_location/lng", null);
                    string endlocation = lXPath.getValue("/DirectionsResponse/route[" + i + "]/leg[" + j + "]/end_location/lat", null) + "," + lXPath.getValue("/DirectionsResponse/route[" + i + "]/leg[" + j + "]/end_location/lng", null);

                    // A leg with no step elements emits no row, so its duration and distance never
                    // appear in the output.
                    int total_steps = lXPath.count("/DirectionsResponse/route[" + i + "]/leg[" + j + "]/step");
                    for (int k = 1; k <= total_steps; ++k)
                    {
                        // Leg values are set again before every step, so each step row repeats its
                        // leg's duration, distance, addresses, locations and mode.
                        iApiParams.setProperty("duration", duration);
                        iApiParams.setProperty("distance", distance);
                        iApiParams.setProperty("start_address", startaddress);
                        iApiParams.setProperty("end_address", endaddress);
                        iApiParams.setProperty("start_location", startlocation);
                        iApiParams.setProperty("end_location", endlocation);
                        iApiParams.setProperty("travel_mode", lMode);

                        iApiParams.setProperty("step_html_instructions", lXPath.getValue("/DirectionsResponse/route[" + i + "]/leg[" + j + "]/step[" + k + "]/html_instructions", null));
                        iApiParams.setProperty("step_distance", lXPath.getValue("/DirectionsResponse/route[" + i + "]/leg[" + j + "]/step[" + k + "]/distance/text", null));
                        iApiParams.setProperty("step_duration", lXPath.getValue("/DirectionsResponse/route[" + i + "]/leg[" + j + "]/step[" + k + "]/duration/text", null));
                        iApiParams.setProperty("step_start_location", lXPath.getValue("/DirectionsResponse/route[" + i + "]/leg[" + j + "]/step[" + k + "]/start_location/lat", null) + "," + lXPath.getValue("/DirectionsResponse/route[" + i + "]/leg[" + j + "]/step[" + k + "]/start_location/lng", null));
                        iApiParams.setProperty("step_end_location", lXPath.getValue("/DirectionsResponse/route[" + i + "]/leg[" + j + "]/step[" + k + "]/end_location/lat", null) + "," + lXPath.getValue("/DirectionsResponse/route[" + i + "]/leg[" + j + "]/step[" + k + "]/end_location/lng", null));

                        // Example: two routes, each with one leg, having 3 and 2 steps, give Ids 1
                        // to 5.
                        ctr++;

                        iApiParams.setProperty("Id", Utilities.toString(ctr));

                        // The label holds the leg and step numbers but not the route number. With
                        // several routes, the second route's rows reuse labels such as "Leg1
                        // Step1", while Id stays distinct.
                        iApiParams.addRow("Leg" + j + " Step" + k, null);
                    }

                }
            }
        }


        /// <summary>
        /// Handles the Status Code returned by the directions service.
        /// </summary>
        /// <param name="code"></param>
        public void handleStatus(String code)
        {
            // Each listed status throws DirectionsException with the code inserted in the message.
            // Any other value, including OK, returns normally and processing continues. code must
            // be non-null because Equals is called on it.
            if (code.Equals("NOT_FOUND")) throw ConnectorException.create("DirectionsException", "{0}: At least one of the locations specified in the request's origin, destination, or waypoints could not be geocoded.", code);

            if (code.Equals("ZERO_RESULTS")) throw ConnectorException.create("DirectionsException", "{0}: No route could be found between the origin and destination.", code);
            if (code.Equals("MAX_WAYPOINTS_EXCEEDED")) throw ConnectorException.create("DirectionsException", "{0}: Too many waypoints were provided in the request. The maximum allowed waypoints is 8 plus the origin and destination.", code);
            if (code.Equals("INVALID_REQUEST")) throw ConnectorException.create("DirectionsException", "{0}: The request is invalid.", code);
            if (code.Equals("OVER_QUERY_LIMIT")) throw ConnectorException.create("DirectionsException", "{0}: The service has received too many requests from your application within the allowed time period.", code);
            if (code.Equals("REQUEST_DENIED")) throw ConnectorException.create("DirectionsException", "{0}: The service denied use of the directions service by your application.", code);
            if (code.Equals("UNKNOWN_ERROR")) throw ConnectorException.create("DirectionsException", "{0}: A directions request could not be processed due to a server error. The request may succeed if you try again.", code);
        }

        public string getInfo()
        {
            // Returns the operation's metadata as an rsb:info markup string: shared fragments from
            // Rsb150ServerGoogleApps, then the inputs and outputs. Mode and avoid values are
            // listed in upper case, and process lowercases them before sending.
            StringBuilder lBuilder = new StringBuilder();

            lBuilder.Append("<rsb:info desc='Calculates directions between locations.'>");
            lBuilder.Append(Rsb150ServerGoogleApps.US);
            lBuilder.Append(Rsb150ServerGoogleApps.US_LANGUAGE);

            // Input(s)
            lBuilder.Append("<input name=origin                     desc='The address or textual latitude/longitude value from which you wish to calculate directions.' required='true'/>");
            lBuilder.Append("<input name=destination                desc='The address or textual latitude/longitude value from which you wish to calculate directions.' required='true'/>");
            lBuilder.Append("<input name=mode                       desc='specifies what mode of transport to use when calculating directions.' values='DRIVING,WALKING,BICYCLING'/>");
            lBuilder.Append("<input name=waypoints                  desc='Waypoints alter a route by routing it through the specified location(s). A waypoint is specified as either a latitude/longitude coordinate or as an address which will be geocoded. e.g. Barossa Valley,SA|Clare,SA|Connawarra,SA|McLaren Vale' />");
            lBuilder.Append("<input name=waypoints_optimize         desc='If set to true, allow the Directions service to optimize the provided route by rearranging the waypoints in a more efficient order.' />");
            lBuilder.Append("<input name=alternatives               desc='If set to true, specifies that the Directions service may provide more than one route alternative in the response.' />");
            lBuilder.Append("<input name=avoid                      desc='Indicates that the calculated route(s) should avoid the indicated features: tolls - indicates that the calculated route should avoid toll roads/bridges; highways - indicates that the calculated route should avoid highways.' values='TOLLS,HIGHWAYS'/>");
            lBuilder.Append("<input name=units                      desc='Specifies what unit system to use when displaying results.' values='METRIC,IMPERIAL'/>");
            lBuilder.Append("<input name=region                     desc='The region code, specified as a ccTLD (\"top-level domain\") two-character value.'/>");
            lBuilder.Append("<input name=language                   desc='The language in which to return results.'/>");

            // Output(s)
            lBuilder.Append("<output name=Id                        desc='The Id of the current step.' />");
            // These output names match the properties process sets on each row.
            lBuilder.Append("<output name=duration                  desc='The total duration of this leg.' />");
            lBuilder.Append("<output name=distance                  desc='The total distance covered by this leg.' />");
            lBuilder.Append("<output name=start_location            desc='Contains the latitude/longitude coordinates of the origin of this leg.' />");
            lBuilder.Append("<output name=end_location              desc='contains the latitude/longitude coordinates of the given destination of this leg.' />");
            lBuilder.Append("<output name=start_address             desc='Contains the human-readable address (typically a street address) reflecting the start_location of this leg.' />");
            lBuilder.Append("<output name=end_address               desc='Contains the human-readable address (typically a street address) reflecting the end_location of this leg.' />");
            lBuilder.Append("<output name=travel_mode               desc='Mode of transport to use when calculating directions..' />");
            lBuilder.Append("<output name=step_html_instructions    desc='Contains formatted instructions for this step, presented as an HTML text string.' />");
            lBuilder.Append("<output name=step_distance             desc='Contains the distance covered by this step until the next step.' />");
            lBuilder.Append("<output name=step_duration             desc='Contains the typical time required to perform the step, until the next step.' />");
            lBuilder.Append("<output name=step_start_location       desc='Contains the location of the starting point of this step, as a single set of lat and lng fields.' />");
            lBuilder.Append("<output name=step_end_location         desc='Contains the location of the starting point of this step, as a single set of lat and lng fields.' />");
            
            lBuilder.Append("</rsb:info>");

            string lString = lBuilder.ToString();

            return lString;
        }

        internal EvdeFenODBCProcedureParams procedureParams = null;

        internal static string OPERATION_NAME = "direction";
    }
}
