/*
 * Fetches directions from the Google Maps Directions web service as XML and turns every step into
 * an output record. Execute builds the query URL from the required origin and destination and from
 * the optional mode, waypoints, alternatives, avoid, units, region and language inputs. It rejects
 * unsupported mode, avoid and units values, then sends a GET through HttpRequestHandler2 and
 * ByteWriter.L. CheckStatus turns the named error statuses into exceptions before nested loops
 * walk routes, legs and steps. Each leg's summary is repeated on every step record. GetHelpText
 * returns an empty string.
 */
using System;
using QueryEngine;
namespace QueryEngine
{
    ///<summary>
    /// The service component to get the direction from Google Maps APIs - Direction service.
    /// </summary>
    internal class DirectionsCommand : GoogleServiceClient, ICommand {
        /// <summary>
        /// To build the record of routes.
        /// </summary>
        /// <param name="context"> runtime parameters for the component</param>
        public void Execute(RequestContext2 context) {
        bool flag;
        flag = ! StringUtil.a();
        if (!flag) StringUtil.mZ(context, null);
        this.settings = context;

        //create the query url
        TextBuilder url = new TextBuilder ();
        // Every later parameter is appended with a leading "&" onto this base URL, which already
        // carries the sensor=false query.
        url.NV("http://maps.googleapis.com/maps/api/directions/xml?sensor=false");

        //deal with request
        flag = StringUtil.yv(context.Qz("origin")) || StringUtil.yv(context.Qz("destination"));
        // If StringUtil.yv returns true for origin or for destination, a DirectionsException is
        // thrown before any other input is examined and before any request is sent.
        if (!flag) {
            url.NV("&origin=");
            url.NV(StringUtil.yf(context.Qz("origin")));
            url.NV("&destination=");
            url.NV(StringUtil.yf(context.Qz("destination")));
        } else throw GoogleErrorMessages.CreateError("DirectionsException", "The origins and the destinations must be specified.");

        // mode is the StringUtil.Qs result of the mode input and "DRIVING". It must pass a Qn
        // check against DRIVING, WALKING or BICYCLING, and it is always appended in lower case.
        string mode = StringUtil.Qs(context.Qz("mode"), "DRIVING");
        flag = StringUtil.Qn(mode, "DRIVING") || StringUtil.Qn(mode, "WALKING") || StringUtil.Qn(mode, "BICYCLING");
        if (!flag) throw new TimeParseException("Mode should be set to one of these values: DRIVING, WALKING and BICYCLING");

        url.NV("&mode=");
        url.NV(StringUtil.yf(mode.ToLower()));

        flag = StringUtil.yv(context.Qz("waypoints"));
        if (!flag) {
            url.NV("&waypoints=");
            // The optimize:true| prefix is added only when waypoints_optimize is present and
            // equals exactly "true". The prefix does not go through StringUtil.yf, but the
            // lower-cased waypoint list does. For waypoints "A|B" with optimize "true", the URL
            // gains "&waypoints=optimize:true|" followed by yf("a|b").
            flag = !(StringUtil.yv(context.Qz("waypoints_optimize")) || !context.Qz("waypoints_optimize").Equals("true"));
            if (flag) url.NV("optimize:true|");
            url.NV(StringUtil.yf(context.Qz("waypoints").ToLower()));
        }

        flag = StringUtil.yv(context.Qz("alternatives"));
        if (!flag) {
            url.NV("&alternatives=");
            url.NV(StringUtil.yf(context.Qz("alternatives").ToLower()));
        }

        string avoid = context.Qz("avoid");
        flag = StringUtil.yv(avoid);
        if (!flag) {
            //check avoid type
            flag = StringUtil.Qn(avoid, "TOLLS") || StringUtil.Qn(avoid, "HIGHWAYS");
            // avoid and units are each checked against their two allowed values and then appended
            // in lower case. An unsupported value throws TimeParseException while the URL is still
            // being built, so nothing has been sent yet.
            if(!flag) throw new TimeParseException("Avoid should be set to one of these values: TOLLS, HIGHWAYS");

            url.NV("&avoid=");
            url.NV(StringUtil.yf(context.Qz("avoid").ToLower()));
        }

        string units = context.Qz("units");
        flag = StringUtil.yv(units);
        if (!flag) {
            flag = StringUtil.Qn(units, "METRICS") || StringUtil.Qn(units, "IMPERIAL");
            if (!flag) throw new TimeParseException("Units should be set to one of these values: METRICS, IMPERIAL");

            url.NV("&units=");
            url.NV(StringUtil.yf(context.Qz("units").ToLower()));
        }

        // region and language get no value check; they are only lower-cased and passed through
        // StringUtil.yf.
        flag = StringUtil.yv(context.Qz("region"));
        if (!flag) {
            url.NV("&region=");
            url.NV(StringUtil.yf(context.Qz("region").ToLower()));
        }

        flag = StringUtil.yv(context.Qz("language"));
        if (!flag) {
            url.NV("&language=");
            url.NV(StringUtil.yf(context.Qz("language").ToLower()));
        }

        // The handler wraps this request. The URL is set with BF before ByteWriter.L issues the
        // GET.
        HttpRequest request = new HttpRequest(context.Nm());
        HttpRequestHandler2 handler = new HttpRequestHandler2(request);
        request.BF(url.ToString());
        string response = "";

        try {
            response = new ByteWriter().L(handler, "GET");
        }finally {
            // Reset runs whether L returns or throws. There is no catch here, so any exception
            // from L passes on unchanged.
            handler.Reset();
        }


        FeedReader reader = new FeedReader(context, response);

        // Any status that CheckStatus does not name lets parsing continue.
        this.CheckStatus(reader.v("/DirectionsResponse/status",null));

        // Records are written per step, so a route or leg with no steps yields none. recordId
        // keeps counting across all routes and legs, while HT titles restart with each leg index.
        // For one route with legs of 3 and 2 steps, the Ids run 1 to 5 and the titles run Leg1
        // Step1 to Leg2 Step2.
        int routeCount = reader.n("/DirectionsResponse/route");
        int recordId = 0;
        int routeIndex = 1;

        while (routeIndex <= routeCount) {
            int legCount = reader.n("/DirectionsResponse/route[" + routeIndex + "]/leg");
            int legIndex = 1;

            while (legIndex <= legCount) {
                //get request one leg information
                string duration = reader.v("/DirectionsResponse/route[" + routeIndex + "]/leg[" + legIndex + "]/duration/text",null);
                string distance = reader.v("/DirectionsResponse/route[" + routeIndex + "]/leg[" + legIndex + "]/distance/text",null);
                string startAddress = reader.v("/DirectionsResponse/route[" + routeIndex + "]/leg[" + legIndex + "]/start_address",null);
                string endAddress = reader.v("/DirectionsResponse/route[" + routeIndex + "]/leg[" + legIndex + "]/end_address",null);
                // Each location is the lat text and the lng text joined by a comma. The leg values
                // are read once per leg and reused for all of its steps.
                string startLocation = reader.v("/DirectionsResponse/route[" + routeIndex + "]/leg[" + legIndex + "]/start_location/lat", null)+","+ reader.v("/DirectionsResponse/route[" + routeIndex + "]/leg[" + legIndex + "]/start_location/lng", null);
                string endLocation = reader.v("/DirectionsResponse/route[" + routeIndex + "]/leg[" + legIndex + "]/end_location/lat", null)+","+ reader.v("/DirectionsResponse/route[" + routeIndex + "]/leg[" + legIndex + "]/end_location/lng", null);
                int stepCount = reader.n("/DirectionsResponse/route[" + routeIndex + "]/leg[" + legIndex + "]/step");
                int stepIndex = 1;

                while (stepIndex <= stepCount) {
                    //output step level information
                    context.HA("duration", duration);
                    context.HA("distance", distance);
                    context.HA("start_address", startAddress);
                    context.HA("end_address", endAddress);
                    context.HA("start_location", startLocation);
                    context.HA("end_location", endLocation);
                    // travel_mode repeats the mode chosen before lower-casing; it is not read from
                    // the response.
                    context.HA("travel_mode", mode);

                    context.HA("step_html_instructions", reader.v("/DirectionsResponse/route[" + routeIndex + "]/leg[" + legIndex + "]/step[" + stepIndex + "]/html_instructions",null));
                    context.HA("step_distance", reader.v("/DirectionsResponse/route[" + routeIndex + "]/leg[" + legIndex + "]/step[" + stepIndex + "]/distance/text",null));
                    context.HA("step_duration", reader.v("/DirectionsResponse/route[" + routeIndex + "]/leg[" + legIndex + "]/step[" + stepIndex + "]/duration/text",null));
                    context.HA("step_start_location", reader.v("/DirectionsResponse/route[" + routeIndex + "]/leg[" + legIndex + "]/step[" + stepIndex + "]/start_location/lat",null) +","+ reader.v("/DirectionsResponse/route[" + routeIndex + "]/leg[" + legIndex + "]/step[" + stepIndex + "]/start_location/lng",null));
                    context.HA("step_end_location", reader.v("/DirectionsResponse/route[" + routeIndex + "]/leg[" + legIndex + "]/step[" + stepIndex + "]/end_location/lat",null) +","+ reader.v("/DirectionsResponse/route[" + routeIndex + "]/leg[" + legIndex + "]/step[" + stepIndex + "]/end_location/lng",null));

                    recordId++;
                    context.HA("Id", StringUtil.cd(recordId));
                    context.HT("Leg"+ legIndex+" Step" + stepIndex, null);
                    stepIndex++;
                }

                legIndex++;
            }

            routeIndex++;
        }
    }
        /// <summary>
        /// check whether an status is error.
        /// </summary>
        /// <param name="status"> the status string</param>
        public void CheckStatus(string status) {
        // Seven status codes each throw a DirectionsException that carries the code. Any other
        // value, OK included, returns normally. status must not be null, because Equals is called
        // on it.
        bool ok = !status.Equals("NOT_FOUND");
        if (!ok) throw GoogleErrorMessages.CreateError("DirectionsException", "{0}: At least one of the locations specified in the request's origin, destination, or waypoints could not be geocoded.", status);

        ok = !status.Equals("ZERO_RESULTS");
        if (!ok) throw GoogleErrorMessages.CreateError("DirectionsException", "{0}: No route could be found between the origin and destination.", status);

        ok = !status.Equals("MAX_WAYPOINTS_EXCEEDED");
        if (!ok) throw GoogleErrorMessages.CreateError("DirectionsException", "{0}: Too many waypoints were provided in the request. The maximum allowed waypoints is 8 plus the origin and destination.", status);

        ok = !status.Equals("INVALID_REQUEST");
        if (!ok) throw GoogleErrorMessages.CreateError("DirectionsException", "{0}: The request is invalid.", status);

        ok = !status.Equals("OVER_QUERY_LIMIT");
        if (!ok) throw GoogleErrorMessages.CreateError("DirectionsException", "{0}: The service has received too many requests from your application within the allowed time period.", status);

        ok = !status.Equals("REQUEST_DENIED");
        if (!ok) throw GoogleErrorMessages.CreateError("DirectionsException", "{0}: The service denied use of the directions service by your application.", status);

        ok = !status.Equals("UNKNOWN_ERROR");
        if (!ok) throw GoogleErrorMessages.CreateError("DirectionsException", "{0}: A directions request could not be processed due to a server error. The request may succeed if you try again.", status);
    }
        /// <summary>
        /// get a component help.
        /// </summary>
        /// <returns> the component xml file name for help</returns>
        public string GetHelpText() {
        string help = "";
        return help;
    }
        internal RequestContext2 Context = null;
        internal static string CommandName = "direction";
    }
}
