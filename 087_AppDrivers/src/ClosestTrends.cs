/*
 * Fetches trending topics for a location with up to two GET requests to the Twitter 1.1 trends
 * API. If no "woeid" value arrives, RunRequest first calls trends/closest.json with any latitude
 * and longitude values. It then always calls trends/place.json, sending whatever woeid holds as
 * "id". ProcessResults branches on the mode field: in the closest mode it keeps the woeid, country
 * and country code, and in the trends mode it builds a row per topic that carries those stored
 * location fields. RunRequest must therefore set mode before each TrySend, so results are read
 * under the matching mode.
 */
using System;
using Microsoft.VisualBasic;

namespace App.Drivers
{
    class ClosestTrends : TwitterConnectorBase, IApiMethod, IPageable
    {
        /// <summary>
        /// Location values copied into every trends row. country and countryCode are written only
        /// by the closest branch of ProcessResults. latitude and longitude come only from the
        /// inputs, so each stays "" unless RunRequest assigned it.
        /// </summary>
        private string country = "";
        private string countryCode = "";
        private string latitude = "";
        private string longitude = "";
        private string woeid = "";
        /// <summary>
        /// Row counter for the id column. It lives on the instance and is never reset here, so
        /// topic rows are numbered 1, 2, 3 in the order ProcessResults sees them.
        /// </summary>
        private int id = 0;

        /// <summary>
        /// Values compared against mode: 0 marks the closest lookup and 1 the place trends fetch.
        /// </summary>
        private static int mode_trends_closest = 0;
        private static int mode_trends_trends = 1;

        private int mode = mode_trends_closest;

        /// <summary>
        /// Stores the context for RunRequest, which reads inputs through Context. Any exception
        /// from the request is rethrown as a CommandException built from ApiHelpers.rp. The finally
        /// block calls W on the RequestScope whenever l() is false, on success and on failure
        /// alike.
        /// </summary>
        public void Execute(IRequestContext requestContext) {
            Context = requestContext;
    
            RequestScope context = new RequestScope(Context.dY());
            try         {
                RunRequest(context);
            }
            catch (Exception e) {
                throw new CommandException(ApiHelpers.rp(e));
            }
            finally         {
            if (!context.l())
                {
                    context.W();
                }
            }
        }

        private void RunRequest(RequestScope context)
        {
            // Set any Authentication Properties
            this.Authenticate();

            // Construct the Url
            string url = "https://api.twitter.com/1.1/trends/closest.json";

            // Request data
            QueryParameters requestparms = new QueryParameters();
            // The closest lookup runs only when ApiHelpers.bK holds for the "woeid" value.
            // Otherwise that value is used directly and the extra request is skipped, as the woeid
            // input description intends.
            if (ApiHelpers.bK(Context.dH("woeid"))) {
                // Set the Latitude and Longitude if either is provided
                if (!ApiHelpers.bK(Context.dH("latitude")))
                {
                    requestparms.V("lat", Context.dH("latitude"));
                    this.latitude = Context.dH("latitude");
                }
                if (!ApiHelpers.bK(Context.dH("longitude")))
                {
                    requestparms.V("long", Context.dH("longitude"));
                    this.longitude = Context.dH("longitude");
                }

                // Set before sending so that ProcessResults takes its closest branch for these
                // results.
                mode = mode_trends_closest;
                if (this.TrySend(context, "GET", url, requestparms)) {
                    // Parse the response
                    this.FetchPageWithCursor(context.Q(), "/json", this);
                }
            }
            else {
                // On this path no closest request is made, so country and countryCode keep "" in
                // every row.
                woeid = Context.dH("woeid");
            }

            // Currently a two part routine.
            // A request for closest, and a second for actual trends.
            requestparms = new QueryParameters();
            // The place request runs on both paths. If the closest lookup failed or left woeid
            // unset, this call still goes out with woeid's current value.
            url = "https://api.twitter.com/1.1/trends/place.json";

            // Set the woeid, either from the input or the request above
            requestparms.V("id", woeid);

            // Switched before the second send so that ProcessResults builds topic rows rather than
            // capturing location data.
            mode = mode_trends_trends;
            QueryParameters ns = new QueryParameters();
            // ns pairs the "/json/as_of" path with "date" and is passed to FetchAggregatedPages
            // alongside "/json/trends". ProcessResults reads a "date" value for each row's id.
            ns.V("/json/as_of", "date");

            if (this.TrySend(context, "GET", url, requestparms))
            { 
                // Parse the response
                FetchAggregatedPages(context.Q(), "/json/trends", this, ns);
            }
        }

        /// <summary>
        /// Returns the builder's accumulated text: TwitterConnectorBase's auth and proxy input
        /// blocks around this procedure's own inputs and outputs. The latitude and longitude
        /// defaults exist only in this text; RunRequest does not apply them.
        /// </summary>
        public string GetDescription()
        {
            DescriptionBuilder builder = new DescriptionBuilder();
            builder.qd("<rsb:info desc='Shows the trending topics.'>");
            builder.qd(TwitterConnectorBase.AuthInputs);
            builder.qd("<input name='latitude' desc='The latitude to look for trends in.' default='40.7142' />");
            builder.qd("<input name='longitude' desc='The longitude to look for trends in.' default='-74.0064' />");
            builder.qd("<input name='woeid' desc='A Where On Earth id for the location. Input this to keep from making an extra request to get the woeid from Twitter each time.' />");
            builder.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
            builder.qd("<output name=id              desc='A unique id of the topic in the format Date | #.'/>");
            builder.qd("<output name=woeid           desc='A Where On Earth id for the location. Input this to keep from making an extra request to get the woeid from Twitter each time.'/>");            
            builder.qd("<output name=date            desc='Date the topic is trending.'/>");
            builder.qd("<output name=country         desc='The country the topic is trending in.'/>");
            builder.qd("<output name=countryCode     desc='The contry code the topic is trending in.'/>");
            builder.qd("<output name=topic           desc='The trending topic.'/>");
            builder.qd("<output name=search_terms    desc='The search terms you would need to search for this trending topic.'/>");
            builder.qd("<output name=events          desc='Any events associated with the topic.'/>");
            builder.qd("<output name=url             desc='A url to the Twitter seach for this topic.'/>");
            builder.qd("<output name=latitude        desc='The latitude where trends are being searched for.'/>");
            builder.qd("<output name=longitude       desc='The longitude where trends are being searched for.'/>");
            builder.qd("<output name=promoted_content  desc='Any promoted content that is associated with the topic.'/>");
            builder.qd("</rsb:info>");
            string description = builder.ToString();
            return description;
        }

        public void ProcessResults(IRequestContext requestContext)
        {
            if (mode == mode_trends_closest)
            {
                // woeid, country and countryCode are all assigned under the same bK check on
                // woeid, so the three always describe the same closest result.
                if (ApiHelpers.bK(woeid))
                {
                    // Get the current Country ane CountryCode.
                    // There are a response for each location within the same
                    // area, so just use the first.
                    country = requestContext.dC().Ea("country");
                    countryCode = requestContext.dC().Ea("countrycode");
                    // Set what the woeid is                
                    woeid = requestContext.dC().Ea("woeid");
                }
            } 
            else if (mode == mode_trends_trends)
            {
                // Build a unique Id column. Concatenate the created date with the index of the
                // topic within the trends array.
                id++;
                // Example: for a topic whose "date" value is D, the third row handled gets the id
                // "D | 3".
                requestContext.YN("id", requestContext.dC().Ea("date") + " | " + id);
                
                // Map and set each top level input column. These correlate
                // to the input parameters of this API procedure.
                requestContext.YN("search_terms", requestContext.dC().Ea("query"));
                requestContext.YN("topic", requestContext.dC().Ea("name"));
                // The same stored location values are repeated on every topic row of one
                // execution.
                requestContext.YN("country", country);
                requestContext.YN("countryCode",countryCode);
                requestContext.YN("latitude", latitude);
                requestContext.YN("longitude", longitude);
                requestContext.YN("woeid", woeid);


                // Send the completed row back for processing.
                requestContext.dE();
            }
        }
    }
}
