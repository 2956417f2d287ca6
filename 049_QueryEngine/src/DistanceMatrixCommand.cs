/*
 * Queries the Google Maps Distance Matrix web service for the distance and duration between each
 * origin and each destination. Execute builds the XML query URL from the required origins and
 * destinations and the optional mode, avoid, units and language inputs. It sends the URL as a GET
 * through HttpRequestHandler2 and ByteWriter.L and lets CheckStatus reject the named error
 * statuses. It then emits one output record for each row and element pair in the response.
 * GetHelpText returns an empty string.
 */
using System;
using QueryEngine;
namespace QueryEngine
{
    ///<summary>
    /// The service component to get the distance from Google Maps APIs - Distance Matrix service.
    /// </summary>
    internal class DistanceMatrixCommand : GoogleServiceClient, ICommand {
        /// <summary>
        /// To build the record of routes.
        /// </summary>
        /// <param name="context"> runtime parameters for the component</param>
        public void Execute(RequestContext2 context) {
        bool flag;
        flag = ! StringUtil.a();
        if (!flag) StringUtil.mZ(context, null);
        this.settings = context;
        // The request and handler are created before the URL exists. The URL is handed to the
        // request with BF only just before the GET.
        HttpRequest request = new HttpRequest(context.Nm());
        HttpRequestHandler2 handler = new HttpRequestHandler2(request);

        //create the query url
        TextBuilder url = new TextBuilder ();
        url.NV("http://maps.googleapis.com/maps/api/distancematrix/xml?sensor=false");

        flag = StringUtil.yv(context.Qz("origins")) || StringUtil.yv(context.Qz("destinations"));
        // If StringUtil.yv returns true for origins or for destinations, a DistanceException is
        // thrown before any other input is examined.
        if (!flag) {
            url.NV("&origins=");
            url.NV(StringUtil.yf(context.Qz("origins")));
            url.NV("&destinations=");
            url.NV(StringUtil.yf(context.Qz("destinations")));
        } else throw GoogleErrorMessages.CreateError("DistanceException", "The origins and the destinations must be specified.");

        string mode = context.Qz("mode");
        flag = StringUtil.yv(mode);
        // mode has no default here. When StringUtil.yv returns true for mode, no mode parameter is
        // added at all.
        if (!flag) {
            flag = StringUtil.Qn(mode, "Driving") || StringUtil.Qn(mode, "Walking") || StringUtil.Qn(mode, "BICYCLING");
            if (!flag) throw new TimeParseException("Mode should be set to one of these values: DRIVING, WALKING and BICYCLING");

            url.NV("&mode=");
            url.NV(StringUtil.yf(mode.ToLower()));
        }

        string avoid = context.Qz("avoid");
        flag = StringUtil.yv(avoid);
        if (!flag) {
            //check avoid type
            flag = StringUtil.Qn(avoid, "TOLLS") || StringUtil.Qn(avoid, "HIGHWAYS");
            if(!flag) throw new TimeParseException("Avoid should be set to one of these values: TOLLS, HIGHWAYS");

            url.NV("&avoid=");
            // After passing their checks, avoid and units are appended as given, without
            // lower-casing. Language is appended without any check.
            url.NV(StringUtil.yf(avoid));
        }

        string units = context.Qz("units");
        flag = StringUtil.yv(units);
        if (!flag) {
            flag = StringUtil.Qn(units, "METRICS") || StringUtil.Qn(units, "IMPERIAL");
            if (!flag) throw new TimeParseException("Units should be set to one of these values: METRICS, IMPERIAL");

            url.NV("&units=");
            url.NV(StringUtil.yf(units));
        }

        flag = StringUtil.yv(context.Qz("language"));
        if (!flag) {
            url.NV("&language=");
            url.NV(StringUtil.yf(context.Qz("language")));
        }

        //execute request
        request.BF(url.ToString());
        // The response string is parsed directly, and any exception from L propagates unchanged.
        string response = new ByteWriter().L(handler, "GET");

        FeedReader reader = new FeedReader(context, response);

        this.CheckStatus(reader.v("/DistanceMatrixResponse/status", null));

        // Row positions index origin_address, and element positions index destination_address;
        // both start at 1. With 2 origins and 3 destinations the loops produce 6 records, and row
        // 2, element 3 pairs origin_address[2] with destination_address[3]. Both addresses are
        // read again for each element and also make up the HT title.
        int rowCount = reader.n("/DistanceMatrixResponse/row");
        int rowIndex = 1;

        while (rowIndex <= rowCount) {
            int elementCount = reader.n("/DistanceMatrixResponse/row["+rowIndex+"]/element");
            int elementIndex = 1;

            while (elementIndex <= elementCount) {
                //get related information
                string originAddress = reader.v("/DistanceMatrixResponse/origin_address[" + rowIndex + "]",null);
                string destinationAddress = reader.v("/DistanceMatrixResponse/destination_address[" + elementIndex + "]",null);
                //output element records
                context.HA("origin_address", originAddress);
                context.HA("destination_address",destinationAddress);
                context.HA("duration", reader.v("/DistanceMatrixResponse/row[" + rowIndex + "]/element[" + elementIndex + "]/duration/text",null));
                context.HA("distance", reader.v("/DistanceMatrixResponse/row[" + rowIndex + "]/element[" + elementIndex + "]/distance/text",null));
                context.HT("Distance of " + originAddress + " to " + destinationAddress, null);
                elementIndex++;
            }
            rowIndex++;
        }
    }
        /// <summary>
        /// check whether an status is error.
        /// </summary>
        /// <param name="status"> the status string</param>
        public void CheckStatus(string status) {
        // Five status codes each throw a DistanceException that carries the code. Every other
        // value, OK included, returns normally. status must not be null, because Equals is called
        // on it.
        bool ok = !status.Equals("MAX_ELEMENTS_EXCEEDED");
        if (!ok) throw GoogleErrorMessages.CreateError("DistanceException", "{0}: The directions from the given origins and destinations exceeds the per query limit.", status);

        ok = !status.Equals("INVALID_REQUEST");
        if (!ok) throw GoogleErrorMessages.CreateError("DistanceException", "{0}: The request is invalid.", status);

        ok = !status.Equals("OVER_QUERY_LIMIT");
        if (!ok) throw GoogleErrorMessages.CreateError("DistanceException", "{0}: The service has received too many requests from your application within the allowed time period.", status);

        ok = !status.Equals("REQUEST_DENIED");
        if (!ok) throw GoogleErrorMessages.CreateError("DistanceException", "{0}: The service denied use of the directions service by your application.", status);

        ok = !status.Equals("UNKNOWN_ERROR");
        if (!ok) throw GoogleErrorMessages.CreateError("DistanceException", "{0}: A directions request could not be processed due to a server error. The request may succeed if you try again.", status);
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
        internal static string CommandName = "distance";
    }
}
