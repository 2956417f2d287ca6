/*
 * Reads one page of up to 200 tweets from a user's timeline via statuses/user_timeline.json.
 * RunRequest requires a user_id or screen_name, maps min_id, the page token or max_id, trim_user
 * and include_retweets onto API parameters, and fetches with FetchPageWithCursor. UpdatePaging
 * derives the next token from a tweet's id minus one. A later execution sends that token back as
 * max_id, moving the window to older tweets.
 */
using System;
using Microsoft.VisualBasic;

namespace App.Drivers
{
    class UserTimeline : TwitterConnectorBase, IApiMethod, IPageable
    {
        /// <summary>
        /// Errors from RunRequest are rethrown as a CommandException, and W is called on the scope
        /// in finally whenever l() is false.
        /// </summary>
        public void Execute(IRequestContext requestContext) {
            Context = requestContext;

            RequestScope scope = new RequestScope(Context.dY());
            try {
                RunRequest(scope);
            }
            catch (Exception e) {
                throw new CommandException(ApiHelpers.rp(e));
            }
            finally {
                if (!scope.l()) {
                    scope.W();
                }
            }
        }

        private void RunRequest(RequestScope context)
        {
            // Set any Authentication Properties
            this.Authenticate();

            // Construct the Url
            string url = "https://api.twitter.com/1.1/statuses/user_timeline.json";

            // Request Parameters
            string id = Context.dH("user_id");
            string screen_name = Context.dH("screen_name");
            QueryParameters data = new QueryParameters();
            // Throws when bK holds for both identifiers. When both are supplied, both are sent.
            if (ApiHelpers.bK(id) && ApiHelpers.bK(screen_name))
            {
                // Either an id or screen_name is Required
                throw TwitterException.Create("Status User Timeline", "The user_id or screen_name must be specified.");
            }
            if (!ApiHelpers.bK(id))
            {
                data.V("user_id", id);
            }
            if (!ApiHelpers.bK(screen_name)) {
                data.V("screen_name", screen_name);
            }

            // Get input properties
            if (!ApiHelpers.bK(Context.dH("min_id")))
            {
                // The input is named min_id but goes out as since_id.
                data.V("since_id", Context.dH("min_id"));
            }
            // A nextpagetoken overrides max_id: when both are supplied, the max_id input is
            // ignored. Either way the API receives max_id.
            if (!ApiHelpers.bK(Context.dH("nextpagetoken")))
            {
                data.V("max_id", Context.dH("nextpagetoken"));
            }
            else if (!ApiHelpers.bK(Context.dH("max_id")))
            {
                data.V("max_id", Context.dH("max_id"));
            }
            // The literal's Equals is called, so a null trim_user is not a problem; anything other
            // than the exact string "true" leaves the parameter out.
            if ( "true".Equals(Context.dH("trim_user")))
            {
                data.V("trim_user", Context.dH("trim_user"));
            }
            if (!ApiHelpers.bK(Context.dH("include_retweets")))
            {
                // Renamed to include_rts and passed through as given, without checking for "true"
                // or "false".
                data.V("include_rts", Context.dH("include_retweets"));
            }

            // Maximum count of data to return
            data.V("count", "200");

            // Send the request
            if (this.TrySend(context, "GET", url, data))
            {
                this.FetchPageWithCursor(context.Q(), "/json", this);                      
            }
        }

        public string GetDescription()
        {
            DescriptionBuilder builder = new DescriptionBuilder();
            builder.qd("<rsb:info desc='Retrieves a timeline for the authenticated user or id. Only the most recent 3,200 tweets may be returned using this method.'>");
            builder.qd(TwitterConnectorBase.AuthInputs);
            builder.qd("<input name='user_id' desc='The ID of the user to return results for. Helpful for distinguishing when a valid user ID is also a valid screen name.' />");
            builder.qd("<input name='screen_name' desc='The screen name of the user to return results for. Helpful for distinguishing when a valid screen name is also a user ID. ' />");
            builder.qd("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID. There are limits to the number of Tweets which can be accessed through the API.' />");
            builder.qd("<input name='max_id' desc='Returns results with an ID less than (that is, older than) or equal to the specified ID. ' />");	
            builder.qd("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use max_id.' />");
            builder.qd("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID. Default false.' values='true,false' default='false' />");
            builder.qd("<input name='include_retweets' desc='When set to true, the timeline will contain native retweets (if they exist) in addition to the standard stream of tweets. The output format of retweeted tweets is identical to the representation you see in home_timeline. Default true.' values='true,false' default='true' />");
            builder.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
            builder.qd(TwitterConnectorBase.BuildStatusOutputs(""));
            builder.qd(TwitterConnectorBase.BuildEntityOutputs(""));
            builder.qd(TwitterConnectorBase.BuildUserOutputs("from_user_"));
            builder.qd("</rsb:info>");
            string description = builder.ToString();
            return description;
        }

        /// <summary>
        /// Writes "nextpage" as the ApiHelpers.t result for the tweet's "id" (with 0L as the second
        /// argument) minus one, then calls dE. Because max_id includes the tweet it names, stepping
        /// down by one keeps the next page from repeating that tweet. Example: a value of 1000
        /// gives "999"; a value of 0 gives "-1".
        /// </summary>
        public void UpdatePaging(IRequestContext requestContext)
        {
            requestContext.dC().CY("nextpage", "" + (ApiHelpers.t(requestContext.dC().Ea("id"), 0L) - 1L));
            requestContext.dE();
        }
    }
}
