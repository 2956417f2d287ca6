/*
 * Reads one page of a user's tweets from statuses/user_timeline.json. Execute wraps _GetTimeline
 * the same way as the other operations: failures come back as ProtocolVersionException, and Q runs
 * afterwards unless g() is true. _GetTimeline maps the inputs onto API parameters, always asks for
 * 200 tweets, sends a GET and passes the result to ReadPagedResult with this object as handler.
 * SetNextPage gives a row a nextpage value one below its id; fed back as nextpagetoken, that value
 * becomes the next request's max_id.
 */
using System;

namespace TwitterConnector
{
    class UserTimelineOperation : TwitterOperationBase, CommandBase, IResponseHandler
    {
        public void Execute(OperationContext requestState)
        {
            context = requestState;
            ConnectionRegistry httpClient = new ConnectionRegistry(context.BP());
            try
            {
                _GetTimeline(httpClient);
            }
            catch (Exception e)
            {
                throw new ProtocolVersionException(StringUtil.bS(e));
            }
            finally
            {
                if (!httpClient.g()) httpClient.Q();
            }
        }

        private void _GetTimeline(ConnectionRegistry httpClient)
        {
            InitializeAuthentication();
            string url = "https://api.twitter.com/1.1/statuses/user_timeline.json";

            // Both identity inputs are read once and reused for the check and for the parameters.
            string user_id = context.Gr("user_id");
            string screen_name = context.Gr("screen_name");


            //Required Parameters
            ConnectionPropertySet parameters = new ConnectionPropertySet();

            // When StringUtil.Pl holds for both user_id and screen_name, an error is thrown before
            // any request is sent.
            if (StringUtil.Pl(user_id) && StringUtil.Pl(screen_name))
            {
                throw TwitterErrors.Create("Status User Timeline", "The user_id or screen_name must be specified.", new object[0]);
            }

            // If both are given, both are sent.
            if (!StringUtil.Pl(user_id))
            {
                parameters.l("user_id", user_id);
            }
            if (!StringUtil.Pl(screen_name))
            {
                parameters.l("screen_name", screen_name);
            }

            if (!StringUtil.Pl(context.Gr("min_id")))
            {
                // The min_id input is sent under the API name since_id.
                parameters.l("since_id", context.Gr("min_id"));
            }

            //next page takes precendence because it is explicitly set by user as part of query/pagination
            //default new search when no max id is provided
            if (!StringUtil.Pl(context.Gr("nextpagetoken")))
            {
                // Example: nextpagetoken 500 with max_id 900 sends max_id=500; the max_id input is
                // used only when StringUtil.Pl holds for nextpagetoken.
                parameters.l("max_id", context.Gr("nextpagetoken"));
            }
            else if (!StringUtil.Pl(context.Gr("max_id")))
            {
                parameters.l("max_id", context.Gr("max_id"));
            }

            // Forwarded only for the exact value true.
            if ("true".Equals(context.Gr("trim_user")))
            {
                parameters.l("trim_user", context.Gr("trim_user"));
            }

            if (!StringUtil.Pl(context.Gr("include_retweets")))
            {
                // Any value given for include_retweets goes out as include_rts, unchecked.
                parameters.l("include_rts", context.Gr("include_retweets"));
            }
            //end of parameters specified by the user
            parameters.l("count", "200");

            //make call
            SendRequest(httpClient, "GET", url, parameters);

            //parse results
            ReadPagedResult(httpClient.h(), "/json", this);
        }


        public string Describe()
        {
            StringBuilderList arr = new StringBuilderList();
            // The description states the 3,200-tweet limit, while each call itself requests a
            // count of 200.
            arr.Cn("<rsb:info desc='Retrieves a timeline for the authenticated user or id. Only the most recent 3,200 tweets may be returned using this method.'>");
            arr.Cn(AuthInputSchema);
            arr.Cn("<input name='user_id' desc='The ID of the user to return results for. Helpful for distinguishing when a valid user ID is also a valid screen name.' />");
            arr.Cn("<input name='screen_name' desc='The screen name of the user to return results for. Helpful for distinguishing when a valid screen name is also a user ID. ' />");
            arr.Cn("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID. There are limits to the number of Tweets which can be accessed through the API.' />");
            arr.Cn("<input name='max_id' desc='Returns results with an ID less than (that is, older than) or equal to the specified ID. ' />");
            arr.Cn("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use max_id.' />");
            arr.Cn("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID. Default false.' values='true,false' default='false' />");
            arr.Cn("<input name='include_retweets' desc='When set to true, the timeline will contain native retweets (if they exist) in addition to the standard stream of tweets. The output format of retweeted tweets is identical to the representation you see in home_timeline. Default true.' values='true,false' default='true' />");
            arr.Cn(ConnectionInputSchema);
            arr.Cn(StatusOutputs(""));
            arr.Cn(EntityOutputs(""));
            arr.Cn(UserOutputs("from_user_"));
            arr.Cn("</rsb:info>");

            string info = arr.ToString();
            return info;
        }

        public void SetNextPage(OperationContext response)
        {
            // If StringUtil.Z gives 1000 for the id, nextpage is 999; since max_id is inclusive,
            // using it as the next token skips the row already returned.
            response.BJ().Az("nextpage", Convert.ToString((StringUtil.Z(response.BJ().BH("id"), 0L) - 1L)));
            response.Bo();
        }

        /// <summary>
        /// Nothing further is done with the collected rows here.
        /// </summary>
        public void OnResults(List2<IInfoRow> results)
        {
        }
    }
}
