/*
 * Requests directions from the Maps Directions XML endpoint and turns the reply into one cloned
 * row per step. handleOperation builds the query from ProcData properties, fetches it, passes the
 * status to checkStatus, and then walks routes, legs and steps through 1-based XPath indexes. For
 * each step, the leg-level values are repeated next to the step values before addCloneRow is
 * called. getInfo describes the same inputs and outputs for callers.
 */
namespace dlo150T {
    using System;
    using System.Web;
    using System.Text;
    using System.Security.Cryptography.X509Certificates;
    using EvdeFen.ODBCm;
    
    internal class HTTPGmailDirection : HTTPGmail,  Operation2 {
        internal static string direction = "direction";
        
        internal ProcData procData = null;
        
        /// <summary>
        /// Both origin and destination are required. Every other input is optional and is only
        /// added to the URL when it is not blank.
        /// </summary>
        public void handleOperation(ProcData doc) {
            if(Utils.passIntegrityCheck2()){
                Utils.getIntegrityCheck2(doc, null);
            }  
	     	this.m = doc;
            
              
            SBuffer buffer = new SBuffer();
            // Later parameters are joined with '&', which relies on this base URL already ending
            // in a query string.
            buffer.Add("http://maps.googleapis.com/maps/api/directions/xml?sensor=false");
            
            if(Utils.isNullOrWhitespace(doc.prop("origin")) || Utils.isNullOrWhitespace(doc.prop("destination"))) {
                throw EvdeFenException.make("DirectionsException", "The origins and the destinations must be specified.");
            }
            else {
                buffer.Add("&origin=");
                buffer.Add(Utils.encode(doc.prop("origin")));
                buffer.Add("&destination=");
                buffer.Add(Utils.encode(doc.prop("destination")));
            }
            
            // Without a mode, no mode parameter is sent and "DRIVING" is used only as the
            // travel_mode output value. A given mode is lowercased for the URL, but travel_mode
            // echoes it as typed.
            String mode = doc.prop("mode");
            
            if(!Utils.isNullOrWhitespace(mode)) {
                buffer.Add("&mode=");
                buffer.Add(Utils.encode(doc.prop("mode").ToLower()));
            }
            else {
                mode = "DRIVING";
            }
            
            // With waypoints "A|B" and waypoints_optimize "true", the URL gets
            // "&waypoints=optimize:true|" followed by the encoded, lowercased "a|b". The prefix is
            // appended unencoded.
            if(!Utils.isNullOrWhitespace(doc.prop("waypoints"))) {
                buffer.Add("&waypoints=");
                // Only the exact string "true" turns on optimization; "True" or "1" leaves it off.
                if(!Utils.isNullOrWhitespace(doc.prop("waypoints_optimize")) && doc.prop("waypoints_optimize").Equals("true")) {
                    buffer.Add("optimize:true|");
                }
                buffer.Add(Utils.encode(doc.prop("waypoints").ToLower()));
            }
            
            // alternatives, avoid, units, region and language are all lowercased before encoding.
            // Upper-case values such as TOLLS or METRIC from getInfo therefore reach the service
            // in lower case.
            if(!Utils.isNullOrWhitespace(doc.prop("alternatives"))) {
                buffer.Add("&alternatives=");
                buffer.Add(Utils.encode(doc.prop("alternatives").ToLower()));
            }
            
            if(!Utils.isNullOrWhitespace(doc.prop("avoid"))) {
                buffer.Add("&avoid=");
                buffer.Add(Utils.encode(doc.prop("avoid").ToLower()));
            }
            
            if(!Utils.isNullOrWhitespace(doc.prop("units"))) {
                buffer.Add("&units=");
                buffer.Add(Utils.encode(doc.prop("units").ToLower()));
            }
            
            if(!Utils.isNullOrWhitespace(doc.prop("region"))) {
                buffer.Add("&region=");
                buffer.Add(Utils.encode(doc.prop("region").ToLower()));
            }
            
            if(!Utils.isNullOrWhitespace(doc.prop("language"))) {
                buffer.Add("&language=");
                buffer.Add(Utils.encode(doc.prop("language").ToLower()));
            }
            
            // The finally block closes the caller whenever it reports it is not done, whether
            // doGet returned or threw. A failed request therefore propagates only after cleanup.
            HTTPCaller caller = new HTTPCaller(doc.getConn());
            string result = null;
            try{
                result = caller.doGet(buffer.ToString());
            }
            finally{
                if(caller != null && !caller.done())
                    caller.close();
            }
            
            EvdeFenAnyXmlParser xmlParser = new EvdeFenAnyXmlParser(doc, result);
            // checkStatus throws only for its listed error codes. Any other status, such as OK,
            // lets parsing continue.
            this.checkStatus(xmlParser.getSave("/DirectionsResponse/status"));
            // The route count bounds the outer loop. With alternatives enabled there can be
            // several routes, and their rows are all added to the same doc.
            int r = xmlParser.FindFirstIndex("/DirectionsResponse/route");
            
            // rowNum runs across every route and leg, so Id is unique within one call and starts
            // at 1.
            int rowNum = 0;
            for(int i = 1; i <= r; i++) {
                int l = xmlParser.FindFirstIndex("/DirectionsResponse/route["+i+"]/leg");
                // Leg-level values are read once per leg and reused for each of its steps. A leg
                // with zero steps produces no rows at all.
                for(int j = 1; j <= l; j++) {
                    string dText = xmlParser.getSave("/DirectionsResponse/route["+i+"]/leg["+j+"]/duration/text");
                    string dDesc = xmlParser.getSave("/DirectionsResponse/route["+i+"]/leg["+j+"]/distance/text");
                    string startAdd = xmlParser.getSave("/DirectionsResponse/route["+i+"]/leg["+j+"]/start_address");
                    string endAdd = xmlParser.getSave("/DirectionsResponse/route["+i+"]/leg["+j+"]/end_address");
                    // Coordinates are joined as "lat,lng", for example "-34.9,138.6".
                    string startCoord = xmlParser.getSave("/DirectionsResponse/route["+i+"]/leg["+j+"]/start_location/lat")+","+xmlParser.getSave("/DirectionsResponse/route["+i+"]/leg["+j+"]/start_location/lng");
                    string endCoord = xmlParser.getSave("/DirectionsResponse/route["+i+"]/leg["+j+"]/end_location/lat")+","+xmlParser.getSave("/DirectionsResponse/route["+i+"]/leg["+j+"]/end_location/lng");
                    Int32 stepCount = xmlParser.FindFirstIndex("/DirectionsResponse/route["+i+"]/leg["+j+"]/step");
                    for(int k = 1; k <= stepCount; k++) {
                        // Every row repeats the full leg context. For a leg with 3 steps,
                        // duration, distance and both addresses appear identically on 3 rows.
                        doc.addProp("duration", dText);
                        doc.addProp("distance", dDesc);
                        doc.addProp("start_address", startAdd);
                        doc.addProp("end_address", endAdd);
                        doc.addProp("start_location", startCoord);
                        doc.addProp("end_location", endCoord);
                        doc.addProp("travel_mode", mode);
                        doc.addProp("step_html_instructions", xmlParser.getSave("/DirectionsResponse/route["+i+"]/leg["+j+"]/step["+k+"]/html_instructions"));
                        doc.addProp("step_distance", xmlParser.getSave("/DirectionsResponse/route["+i+"]/leg["+j+"]/step["+k+"]/distance/text"));
                        doc.addProp("step_duration", xmlParser.getSave("/DirectionsResponse/route["+i+"]/leg["+j+"]/step["+k+"]/duration/text"));
                        doc.addProp("step_start_location", xmlParser.getSave("/DirectionsResponse/route["+i+"]/leg["+j+"]/step["+k+"]/start_location/lat")+","+xmlParser.getSave("/DirectionsResponse/route["+i+"]/leg["+j+"]/step["+k+"]/start_location/lng"));
                        doc.addProp("step_end_location", xmlParser.getSave("/DirectionsResponse/route["+i+"]/leg["+j+"]/step["+k+"]/end_location/lat")+","+xmlParser.getSave("/DirectionsResponse/route["+i+"]/leg["+j+"]/step["+k+"]/end_location/lng"));
                        rowNum++;
                        // Id is set last, just before cloning, so it carries the running count.
                        // With two legs of 3 and 2 steps, the Ids are 1 to 5.
                        doc.addProp("Id", Utils.fromInt(rowNum));
                        // The row name includes leg and step numbers but not the route number, so
                        // rows from alternative routes can share a name such as "Leg1 Step1".
                        doc.addCloneRow("Leg"+j+" Step" + k, null);
                    }
                }
            }
        }
        
        /// <summary>
        /// Maps each known error status to a DirectionsException whose message starts with the
        /// code. An empty status or an unlisted one returns normally.
        /// </summary>
        public void checkStatus(String statusCode) {
            if(statusCode.Equals("NOT_FOUND")) {
                throw EvdeFenException.make("DirectionsException", "{0}: At least one of the locations specified in the request's origin, destination, or waypoints could not be geocoded.", statusCode);
            }
            if(statusCode.Equals("ZERO_RESULTS")) {
                throw EvdeFenException.make("DirectionsException", "{0}: No route could be found between the origin and destination.", statusCode);
            }
            if(statusCode.Equals("MAX_WAYPOINTS_EXCEEDED")) {
                throw EvdeFenException.make("DirectionsException", "{0}: Too many waypoints were provided in the request. The maximum allowed waypoints is 8 plus the origin and destination.", statusCode);
            }
            if(statusCode.Equals("INVALID_REQUEST")) {
                throw EvdeFenException.make("DirectionsException", "{0}: The request is invalid.", statusCode);
            }
            if(statusCode.Equals("OVER_QUERY_LIMIT")) {
                throw EvdeFenException.make("DirectionsException", "{0}: The service has received too many requests from your application within the allowed time period.", statusCode);
            }
            if(statusCode.Equals("REQUEST_DENIED")) {
                throw EvdeFenException.make("DirectionsException", "{0}: The service denied use of the directions service by your application.", statusCode);
            }
            if(statusCode.Equals("UNKNOWN_ERROR")) {
                throw EvdeFenException.make("DirectionsException", "{0}: A directions request could not be processed due to a server error. The request may succeed if you try again.", statusCode);
            }
        }

        /// <summary>
        /// Describes the inputs and outputs of handleOperation. The service and tablenameinput
        /// fragments come from the base class.
        /// </summary>
        public string getInfo() {
			StringBuilder sb = new StringBuilder();
			sb.Append("<rsb:info desc='Calculates directions between locations.'>");
			sb.Append (service);
			sb.Append (tablenameinput);
            sb.Append("<input name=origin                     desc='The address or textual latitude/longitude value from which you wish to calculate directions.' required='true'/>");
            sb.Append("<input name=destination                desc='The address or textual latitude/longitude value from which you wish to calculate directions.' required='true'/>");
            sb.Append("<input name=mode                       desc='specifies what mode of transport to use when calculating directions.' values='DRIVING,WALKING,BICYCLING'/>");
            sb.Append("<input name=waypoints                  desc='Waypoints alter a route by routing it through the specified location(s). A waypoint is specified as either a latitude/longitude coordinate or as an address which will be geocoded. e.g. Barossa Valley,SA|Clare,SA|Connawarra,SA|McLaren Vale' />");
            sb.Append("<input name=waypoints_optimize         desc='If set to true, allow the Directions service to optimize the provided route by rearranging the waypoints in a more efficient order.' />");
            sb.Append("<input name=alternatives               desc='If set to true, specifies that the Directions service may provide more than one route alternative in the response.' />");
            sb.Append("<input name=avoid                      desc='Indicates that the calculated route(s) should avoid the indicated features: tolls - indicates that the calculated route should avoid toll roads/bridges; highways - indicates that the calculated route should avoid highways.' values='TOLLS,HIGHWAYS'/>");
            sb.Append("<input name=units                      desc='Specifies what unit system to use when displaying results.' values='METRIC,IMPERIAL'/>");
            sb.Append("<input name=region                     desc='The region code, specified as a ccTLD (\"top-level domain\") two-character value.'/>");
            sb.Append("<input name=language                   desc='The language in which to return results.'/>");
            sb.Append("<output name=Id                        desc='The Id of the current step.' />");
            sb.Append("<output name=duration                  desc='The total duration of this leg.' />");
            sb.Append("<output name=distance                  desc='The total distance covered by this leg.' />");
            sb.Append("<output name=start_location            desc='Contains the latitude/longitude coordinates of the origin of this leg.' />");
            sb.Append("<output name=end_location              desc='contains the latitude/longitude coordinates of the given destination of this leg.' />");
            sb.Append("<output name=start_address             desc='Contains the human-readable address (typically a street address) reflecting the start_location of this leg.' />");
            sb.Append("<output name=end_address               desc='Contains the human-readable address (typically a street address) reflecting the end_location of this leg.' />");
            sb.Append("<output name=travel_mode               desc='Mode of transport to use when calculating directions..' />");
            sb.Append("<output name=step_html_instructions    desc='Contains formatted instructions for this step, presented as an HTML text string.' />");
            sb.Append("<output name=step_distance             desc='Contains the distance covered by this step until the next step.' />");
            sb.Append("<output name=step_duration             desc='Contains the typical time required to perform the step, until the next step.' />");
            sb.Append("<output name=step_start_location       desc='Contains the location of the starting point of this step, as a single set of lat and lng fields.' />");
            sb.Append("<output name=step_end_location         desc='Contains the location of the starting point of this step, as a single set of lat and lng fields.' />");
            sb.Append("</rsb:info>");
			return sb.ToString();
    	}
    }
}
