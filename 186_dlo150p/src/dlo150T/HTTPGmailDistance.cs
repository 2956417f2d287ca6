/*
 * Queries the Maps Distance Matrix XML endpoint and emits one cloned row for each origin and
 * destination pair. handleOperation builds the query from ProcData properties, fetches it with
 * HTTPRequest, checks the top-level status, and then walks the matrix. Matrix row i pairs with
 * origin_address[i] and element j with destination_address[j]. getInfo lists the matching inputs
 * and outputs.
 */
namespace dlo150T {
    using System;
    using System.Web;
    using System.Text;
    using System.Security.Cryptography.X509Certificates;
    using EvdeFen.ODBCm;
    
    internal class HTTPGmailDistance : HTTPGmail, Operation2 {
        internal static String distance = "distance";
        
        internal ProcData procData = null;
        
        public void handleOperation(ProcData doc) {
            if(Utils.passIntegrityCheck2()){
                Utils.getIntegrityCheck2(doc, null);
            }  
	     	
            this.m = doc;
            
            // HTTPRequest is built from doc, unlike the directions operation, which uses an
            // HTTPCaller with explicit closing.
            HTTPRequest http = new HTTPRequest(doc);
            SBuffer buffer = new SBuffer();
            buffer.Add("http://maps.googleapis.com/maps/api/distancematrix/xml?sensor=false");
            
            // origins and destinations may each hold several pipe-separated values; each whole
            // string is encoded as one parameter.
            if(Utils.isNullOrWhitespace(doc.prop("origins")) || Utils.isNullOrWhitespace(doc.prop("destinations"))) {
                throw EvdeFenException.make("DistanceException", "The origins and the destinations must be specified.");
            }
            else {
                buffer.Add("&origins=");
                buffer.Add(Utils.encode(doc.prop("origins")));
                buffer.Add("&destinations=");
                buffer.Add(Utils.encode(doc.prop("destinations")));
            }
            // There is no default mode here: a blank mode sends nothing, and mode is never written
            // to the output.
            String mode = doc.prop("mode");
            
            if(!Utils.isNullOrWhitespace(mode)) {
                buffer.Add("&mode=");
                buffer.Add(Utils.encode(doc.prop("mode").ToLower()));
            }
            
            // avoid, units and language are encoded as given without lowercasing; only mode is
            // lowercased.
            if(!Utils.isNullOrWhitespace(doc.prop("avoid"))) {
                buffer.Add("&avoid=");
                buffer.Add(Utils.encode(doc.prop("avoid")));
            }
            
            if(!Utils.isNullOrWhitespace(doc.prop("units"))) {
                buffer.Add("&units=");
                buffer.Add(Utils.encode(doc.prop("units")));
            }
            
            if(!Utils.isNullOrWhitespace(doc.prop("language"))) {
                buffer.Add("&language=");
                buffer.Add(Utils.encode(doc.prop("language")));
            }
            
            string result = http.get(buffer.ToString());
            
            
            EvdeFenAnyXmlParser xmlParser = new EvdeFenAnyXmlParser(doc, result);
            // Only the top-level response status is checked. Per-element values are read as they
            // are, with no status check of their own.
            this.checkStatus(xmlParser.getSave("/DistanceMatrixResponse/status"));
            // Matrix rows follow the order of the origins. With 2 origins and 3 destinations, the
            // outer loop runs twice and the inner loop three times, giving 6 output rows.
            int r = xmlParser.FindFirstIndex("/DistanceMatrixResponse/row"); // for mulitple rows
            for(int i = 1; i <= r; i++) {
                int l = xmlParser.FindFirstIndex("/DistanceMatrixResponse/row["+i+"]/element");
                for(int j = 1; j <= l; j++) {
                    // The same i and j that index the matrix also index the address lists, so the
                    // origin and destination names stay aligned with their element.
                    string origin = xmlParser.getSave("/DistanceMatrixResponse/origin_address["+i+"]");
                    string dest = xmlParser.getSave("/DistanceMatrixResponse/destination_address["+j+"]");

                    doc.addProp("origin_address", origin);
                    doc.addProp("destination_address", dest);
                    doc.addProp("duration", xmlParser.getSave("/DistanceMatrixResponse/row["+i+"]/element["+j+"]/duration/text"));
                    doc.addProp("distance", xmlParser.getSave("/DistanceMatrixResponse/row["+i+"]/element["+j+"]/distance/text"));
                    
                    // The row name is built from the resolved addresses returned by the service,
                    // not from the input text, so duplicate pairs produce duplicate names.
                    doc.addCloneRow("Distance of " + origin + " to " + dest, null);
                }
            }
        }
        
        /// <summary>
        /// Covers the top-level error codes this endpoint can return. An unlisted status, including
        /// OK, lets handleOperation continue.
        /// </summary>
        public void checkStatus(String statusCode) {
            if(statusCode.Equals("MAX_ELEMENTS_EXCEEDED")) {
                throw EvdeFenException.make("DistanceException", "{0}: The directions from the given origins and destinations exceeds the per query limit.", statusCode);
            }
            if(statusCode.Equals("INVALID_REQUEST")) {
                throw EvdeFenException.make("DistanceException", "{0}: The request is invalid.", statusCode);
            }
            if(statusCode.Equals("OVER_QUERY_LIMIT")) {
                throw EvdeFenException.make("DistanceException", "{0}: The service has received too many requests from your application within the allowed time period.", statusCode);
            }
            if(statusCode.Equals("REQUEST_DENIED")) {
                throw EvdeFenException.make("DistanceException", "{0}: The service denied use of the directions service by your application.", statusCode);
            }
            if(statusCode.Equals("UNKNOWN_ERROR")) {
                throw EvdeFenException.make("DistanceException", "{0}: A directions request could not be processed due to a server error. The request may succeed if you try again.", statusCode);
            }
        }

        /// <summary>
        /// Advertised mode, avoid and units values are lower- or mixed-case, matching
        /// handleOperation, which sends only mode lowercased.
        /// </summary>
        public string getInfo() {
			StringBuilder sb = new StringBuilder();
			sb.Append("<rsb:info desc='Calculates distance between locations.'>");
            sb.Append(service);
			sb.Append (tablenameinput);
            sb.Append("<input name=origins                    desc='One or more addresses and/or textual latitude/longitude values, separated with the pipe (|) character, from which to calculate distance and time.' required='true'/>");
            sb.Append("<input name=destinations               desc='One or more addresses and/or textual latitude/longitude values, separated with the pipe (|) character, to which to calculate distance and time.' required='true'/>");
            sb.Append("<input name=mode                       desc='Specifies what mode of transport to use when calculating distance.' values='Driving,Walking,Bicycling'/>");
            sb.Append("<input name=avoid                      desc='Indicates that the calculated route(s) should avoid the indicated features: tolls - indicates that the calculated route should avoid toll roads/bridges; highways - indicates that the calculated route should avoid highways.' values='tolls,highways'/>");
            sb.Append("<input name=units                      desc='Specifies what unit system to use when displaying results.' values='metric,imperial'/>");
            sb.Append("<input name=language                   desc='The language in which to return results.'/>");
            sb.Append("<output name=origin_address            desc='The origin address.' />");
            sb.Append("<output name=destination_address       desc='The destination address.' />");
            sb.Append("<output name=duration                  desc='The duration of this route.' />");
            sb.Append("<output name=distance                  desc='The total distance of this route.' />");
			sb.Append("</rsb:info>");

			return sb.ToString();
    	}
    }
}
