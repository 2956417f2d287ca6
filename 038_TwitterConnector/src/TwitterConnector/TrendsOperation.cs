/*
 * Gets trending topics for a place through up to two Twitter API calls that share this object's
 * fields. When StringUtil.Pl holds for the woeid input, trends/closest.json is asked first and
 * ProcessResponse keeps the returned woeid and country; trends/place.json is then asked for that
 * woeid. The pass field tells ProcessResponse which call a row belongs to, so it is set before
 * each request.
 */
using System;

namespace TwitterConnector
{
    class TrendsOperation : TwitterOperationBase, CommandBase, IResponseHandler
    {
        private string country = "";
        private string countryCode = "";
        private string latitude = "";
        private string longitude = "";
        private string woeid = "";

        /// <summary>
        /// Counts topic rows in the place pass to build their ids; it is never reset in this class,
        /// so a second Execute on the same instance continues the numbering.
        /// </summary>
        private int counter = 0;
        static int WOEID = 0;
        static int PLACE = 1;
        private int pass = WOEID;

        public void Execute(OperationContext requestState)
        {
            context = requestState;
            ConnectionRegistry httpClient = new ConnectionRegistry(context.BP());
            try
            {
                _ClosestWithTrends(httpClient);
            }
            catch (Exception e)
            {
                // Any failure, including errors from TwitterErrors.Create, reaches the caller only
                // as a ProtocolVersionException built from StringUtil.bS(e).
                throw new ProtocolVersionException(StringUtil.bS(e));
            }
            finally
            {
                // Runs on success and failure alike; Q is called only when httpClient.g() returns
                // false.
                if (!httpClient.g()) httpClient.Q();
            }
        }

        private void _ClosestWithTrends(ConnectionRegistry httpClient)
        {
            InitializeAuthentication();
            string url = "https://api.twitter.com/1.1/trends/closest.json";

            //Optional
            ConnectionPropertySet parameters = new ConnectionPropertySet();
            // The closest-place lookup runs only when StringUtil.Pl is true for the woeid input;
            // otherwise the given woeid is used and one request is saved.
            if (StringUtil.Pl(context.Gr("woeid")))
            {
                // Each coordinate is sent only if given, and is also kept in a field so the topic
                // rows can echo it.
                if (!StringUtil.Pl(context.Gr("latitude"))) { parameters.l("lat", context.Gr("latitude")); latitude = context.Gr("latitude"); }
                if (!StringUtil.Pl(context.Gr("longitude"))) { parameters.l("long", context.Gr("longitude")); longitude = context.Gr("longitude"); }


                // Set before the request so every row the paged read hands to ProcessResponse is
                // treated as place data, not as a topic.
                pass = WOEID;
                //make call
                SendRequest(httpClient, "GET", url, parameters);

                //parse results
                ReadPagedResult(httpClient.h(), "/json", this);
            }
            else
            {
                // With a woeid given, country and countryCode are never filled and stay empty in
                // every output row, as do latitude and longitude.
                woeid = context.Gr("woeid");
            }

            parameters = new ConnectionPropertySet();
            url = "https://api.twitter.com/1.1/trends/place.json";
            parameters.l("id", woeid);


            pass = PLACE;

            ConnectionPropertySet replace = new ConnectionPropertySet();
            // ProcessResponse reads a date value for each topic, and this map pairs /json/as_of
            // with that name for the aggregated read.
            replace.l("/json/as_of", "date");

            SendRequest(httpClient, "GET", url, parameters);

            ReadAggregatedResult(httpClient.h(), "/json/trends", this, replace);
        }

        public string Describe()
        {
            StringBuilderList arr = new StringBuilderList();
            arr.Cn("<rsb:info desc='Shows the trending topics.'>");
            arr.Cn(AuthInputSchema);
            arr.Cn("<input name='latitude' desc='The latitude to look for trends in.' default='40.7142' />");
            arr.Cn("<input name='longitude' desc='The longitude to look for trends in.' default='-74.0064' />");
            arr.Cn("<input name='woeid' desc='A Where On Earth id for the location. Input this to keep from making an extra request to get the woeid from Twitter each time.' />");
            arr.Cn(ConnectionInputSchema);
            arr.Cn("<output name=id              desc='A unique id of the topic in the format Date | #.'/>");
            arr.Cn("<output name=woeid           desc='A Where On Earth id for the location. Input this to keep from making an extra request to get the woeid from Twitter each time.'/>");
            arr.Cn("<output name=date            desc='Date the topic is trending.'/>");
            arr.Cn("<output name=country         desc='The country the topic is trending in.'/>");
            arr.Cn("<output name=countryCode     desc='The contry code the topic is trending in.'/>");
            arr.Cn("<output name=topic           desc='The trending topic.'/>");
            arr.Cn("<output name=search_terms    desc='The search terms you would need to search for this trending topic.'/>");
            arr.Cn("<output name=events          desc='Any events associated with the topic.'/>");
            arr.Cn("<output name=url             desc='A url to the Twitter seach for this topic.'/>");
            arr.Cn("<output name=latitude        desc='The latitude where trends are being searched for.'/>");
            arr.Cn("<output name=longitude       desc='The longitude where trends are being searched for.'/>");
            arr.Cn("<output name=promoted_content  desc='Any promoted content that is associated with the topic.'/>");
            arr.Cn("</rsb:info>");

            string info = arr.ToString();
            return info;
        }

        public void ProcessResponse(OperationContext response)
        {
            if (pass == WOEID)
            {
                // Values are taken only while StringUtil.Pl holds for woeid, so once a row leaves
                // a woeid that fails it, later rows change nothing.
                if (StringUtil.Pl(woeid))
                {
                    this.country = response.BJ().BH("country");
                    this.countryCode = response.BJ().BH("countrycode");
                    woeid = response.BJ().BH("woeid");
                }
            }
            else
            {
                if (pass == PLACE)
                {
                    // Numbers rows from 1: the third topic whose date is D gets the id D | 3.
                    counter += 1;
                    response.AI("id", response.BJ().BH("date") + " | " + counter);
                    response.AI("search_terms", response.BJ().BH("query"));
                    response.AI("topic", response.BJ().BH("name"));
                    response.AI("country", country);
                    response.AI("countryCode", countryCode);
                    response.AI("latitude", latitude);
                    response.AI("longitude", longitude);
                    response.AI("woeid", woeid);
                    response.Bo();
                }
            }
        }

        public void OnResults(List2<IInfoRow> results)
        {
        }
    }
}
