/*
 * Builds a Google Maps Distance Matrix request from the origins and destinations parameters, sends
 * it through WebRequestHelper, and emits one output row for each origin/destination pair in the
 * XML reply. Required inputs are checked before the request is made. handleStatus runs on the
 * top-level status before any row is added, so an error status throws and adds no rows. getInfo
 * publishes the matching inputs and the four output properties.
 */
using System;
using System.Text;
using System.Xml.XPath;

namespace rgo150m
{
    /// <summary>
    /// Distance
    /// </summary>
    class Rsb150ServerGoogleAppsDistance : Rsb150ServerGoogleApps, InterfaceEvdeFenODBCCommand
    {
        public void process(EvdeFenODBCProcedureParams iApiParams)
        {
            // On the JVM path only, string parameters are charset-converted before any of them is
            // read.
            Boolean lBoolean = !Utilities.isJVM();

            if (!lBoolean) { // JVM encoding conversions
                Utilities.convertStringParamsCharset(iApiParams, null);
            }

            // Stored in the shared apiParams member before the request is sent.
            apiParams = iApiParams;

            // The requester is created with the parameters up front; the finished URL is passed to
            // request afterwards.
            WebRequestHelper lRequester = new WebRequestHelper(iApiParams);

            StringBuilder lURL = new StringBuilder();
            lURL.Append("http://maps.googleapis.com/maps/api/distancematrix/xml?sensor=false");

            // Both lists are required. Each may hold several pipe-separated places and is
            // URL-encoded as a whole.
            lBoolean = Utilities.isNullOrEmpty(iApiParams.getStringParam("origins")) || Utilities.isNullOrEmpty(iApiParams.getStringParam("destinations"));
            if (!lBoolean)
            {
                lURL.Append("&origins="); lURL.Append(Utilities.urlEncode(iApiParams.getStringParam("origins")));
                lURL.Append("&destinations="); lURL.Append(Utilities.urlEncode(iApiParams.getStringParam("destinations")));
            }
            else
                throw ConnectorException.create("DistanceException", "The origins and the destinations must be specified.");


            String lMode = iApiParams.getStringParam("mode");

            lBoolean = Utilities.isNullOrEmpty(lMode);
            if (!lBoolean)
            {
                // Only mode is lowercased here. avoid, units and language are sent with the
                // caller's casing, which matches the lowercase values getInfo lists for them.
                lURL.Append("&mode="); lURL.Append(Utilities.urlEncode(iApiParams.getStringParam("mode").ToLower()));
            }
           
            lBoolean = Utilities.isNullOrEmpty(iApiParams.getStringParam("avoid"));
            if (!lBoolean)
            {
                lURL.Append("&avoid="); lURL.Append(Utilities.urlEncode(iApiParams.getStringParam("avoid")));
            }

            lBoolean = Utilities.isNullOrEmpty(iApiParams.getStringParam("units"));
            if (!lBoolean)
            {
                lURL.Append("&units="); lURL.Append(Utilities.urlEncode(iApiParams.getStringParam("units")));
            }

            lBoolean = Utilities.isNullOrEmpty(iApiParams.getStringParam("language"));
            if (!lBoolean)
            {
                lURL.Append("&language="); lURL.Append(Utilities.urlEncode(iApiParams.getStringParam("language")));
            }

            string lResponse = lRequester.request(lURL.ToString()) ;

            XPathHelper lXPath = new XPathHelper(iApiParams, lResponse);

            // status
            handleStatus(lXPath.getValue("/DistanceMatrixResponse/status", null));

            // Reply rows follow origins, and the elements within a row follow destinations, so
            // origin_address[i] and destination_address[j] label element j of row i. Example: 2
            // origins and 3 destinations give 2 rows of 3 elements, hence 6 output rows.
            int rows = lXPath.count("/DistanceMatrixResponse/row");
            for (int i = 1; i <= rows; ++i)
            {
                int elements = lXPath.count("/DistanceMatrixResponse/row[" + i + "]/element");
                for (int j = 1; j <= elements; ++j)
                {
                    // The origin address depends only on i but is read again for every element.
                    String originaddress = lXPath.getValue("/DistanceMatrixResponse/origin_address[" + i + "]", null);
                    String destinationaddress = lXPath.getValue("/DistanceMatrixResponse/destination_address[" + j + "]", null);
                
                    iApiParams.setProperty("origin_address", originaddress);
                    iApiParams.setProperty("destination_address", destinationaddress);

                    iApiParams.setProperty("duration", lXPath.getValue("/DistanceMatrixResponse/row[" + i + "]/element[" + j + "]/duration/text", null));
                    iApiParams.setProperty("distance", lXPath.getValue("/DistanceMatrixResponse/row[" + i + "]/element[" + j + "]/distance/text", null));
                    
                    // The label is built from both addresses, e.g. "Distance of A to B"; two pairs
                    // with the same addresses get the same label.
                    iApiParams.addRow("Distance of " + originaddress + " to " + destinationaddress, null);
                }
            }
        }


        /// <summary>
        /// Handles the Status Code returned by the distance service.
        /// </summary>
        /// <param name="code"></param>
        public void handleStatus(String code)
        {
            // Each listed code throws DistanceException with the code inserted in the message. Any
            // other value, including OK, returns normally. code must be non-null because Equals is
            // called on it.
            if (code.Equals("MAX_ELEMENTS_EXCEEDED")) throw ConnectorException.create("DistanceException", "{0}: The directions from the given origins and destinations exceeds the per query limit.", code);
            
            if (code.Equals("INVALID_REQUEST")) throw ConnectorException.create("DistanceException", "{0}: The request is invalid.", code);
            if (code.Equals("OVER_QUERY_LIMIT")) throw ConnectorException.create("DistanceException", "{0}: The service has received too many requests from your application within the allowed time period.", code);
            if (code.Equals("REQUEST_DENIED")) throw ConnectorException.create("DistanceException", "{0}: The service denied use of the directions service by your application.", code);
            if (code.Equals("UNKNOWN_ERROR")) throw ConnectorException.create("DistanceException", "{0}: A directions request could not be processed due to a server error. The request may succeed if you try again.", code);
        }

        public string getInfo()
        {
            // Returns rsb:info markup: shared Rsb150ServerGoogleApps fragments, then this
            // operation's inputs and the four outputs process sets.
            StringBuilder lBuilder = new StringBuilder();

            lBuilder.Append("<rsb:info desc='Calculates distance between locations.'>");
            lBuilder.Append(Rsb150ServerGoogleApps.US);
            lBuilder.Append(Rsb150ServerGoogleApps.US_LANGUAGE);

            // Input(s)
            lBuilder.Append("<input name=origins                    desc='One or more addresses and/or textual latitude/longitude values, separated with the pipe (|) character, from which to calculate distance and time.' required='true'/>");
            lBuilder.Append("<input name=destinations               desc='One or more addresses and/or textual latitude/longitude values, separated with the pipe (|) character, to which to calculate distance and time.' required='true'/>");
            lBuilder.Append("<input name=mode                       desc='Specifies what mode of transport to use when calculating distance.' values='Driving,Walking,Bicycling'/>");
            lBuilder.Append("<input name=avoid                      desc='Indicates that the calculated route(s) should avoid the indicated features: tolls - indicates that the calculated route should avoid toll roads/bridges; highways - indicates that the calculated route should avoid highways.' values='tolls,highways'/>");
            lBuilder.Append("<input name=units                      desc='Specifies what unit system to use when displaying results.' values='metric,imperial'/>");
            lBuilder.Append("<input name=language                   desc='The language in which to return results.'/>");

            // Output(s)
            lBuilder.Append("<output name=origin_address            desc='The origin address.' />");
            lBuilder.Append("<output name=destination_address       desc='The destination address.' />");
            lBuilder.Append("<output name=duration                  desc='The duration of this route.' />");
            lBuilder.Append("<output name=distance                  desc='The total distance of this route.' />");

            lBuilder.Append("</rsb:info>");

            string lString = lBuilder.ToString();

            return lString;
        }

        internal EvdeFenODBCProcedureParams procedureParams = null;

        internal static string OPERATION_NAME = "distance";
    }
}
