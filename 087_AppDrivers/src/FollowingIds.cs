/*
 * Returns the ids of accounts a user follows from friends/ids.json. It runs the same sequence as
 * FollowerIds with its own endpoint, error title and mode name. RunRequest checks identifiers,
 * sets count, user_id, screen_name and cursor, marks currentMode as the following mode, sends a
 * GET and then calls LookupUsers. UpdateCursor uses currentMode to decide between capturing the id
 * list with the next page token and emitting a user row. State moves between these calls only
 * through the instance fields.
 */
using System;
using Microsoft.VisualBasic;

namespace App.Drivers
{
    partial class FollowingIds : TwitterConnectorBase, IApiMethod, IPageable
    {
        /// <summary>
        /// results is replaced only by UpdateCursor in the following mode, and nextpage is later
        /// echoed into every lookup row.
        /// </summary>
        private int currentMode = mode_following;
        private string nextpage = null;
        private string[] results = new string[]{""};

        /// <summary>
        /// 0 marks the id page and 1 the user rows; currentMode starts in the id-page mode.
        /// </summary>
        private static int mode_following = 0;
        private static int mode_lookupusers = 1;

        /// <summary>
        /// Wraps RunRequest: errors surface as a CommandException from ApiHelpers.rp, and W is
        /// called on the scope in finally whenever l() is false.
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
            string url = "https://api.twitter.com/1.1/friends/ids.json";


            // Request data
            if ( ApiHelpers.bK(Context.dH("user_id")) && ApiHelpers.bK(Context.dH("screen_name")) && (ApiHelpers.bK(Context.dH("token")) || ApiHelpers.bK(Context.dH("secret_key"))) )
            {
                // Reached only when bK holds for user_id, screen_name, and for token or
                // secret_key. With both token and secret_key passing the check, an unidentified
                // request is allowed.
                throw TwitterException.Create("User Following","Either a screen name or user Id must be specified to call this operation with app-only authentication.");
            }
            QueryParameters data = new QueryParameters();

            // Number of results to return
            int maxresults = 5000;
            // 5000 is both the default and the ceiling. A bM result of 1 to 4999 replaces it,
            // while anything at or below 0 or at or above 5000 keeps 5000. Example: 4999 sends
            // "4999", 5000 sends "5000".
            if (!ApiHelpers.bK(Context.dH("limit")))
            {
                int count = ApiHelpers.bM(Context.dH("limit"));
                if (!(count <= 0 || count >= maxresults))
                { 
                    maxresults = count;
                }
            }
            data.V("count", maxresults + "");

            // Numeric user Id
            if (!ApiHelpers.bK(Context.dH("user_id")))
            {
                data.V("user_id", Context.dH("user_id"));
            }

            // Get by screen name
            if (!ApiHelpers.bK(Context.dH("screen_name")))
            {
                data.V("screen_name", Context.dH("screen_name"));
            }

            // Indicates the page.
            if (!ApiHelpers.bK(Context.dH("nextpagetoken")))
            {
                // The token is forwarded unchanged as cursor, matching the next_cursor and
                // previous_cursor values named in the description. Without a token, "-1" starts
                // from the beginning.
                data.V("cursor", Context.dH("nextpagetoken"));
            }
            else {
                data.V("cursor", "-1");
            }

            // Must be set before TrySend so that anything routed to UpdateCursor during the fetch
            // is read as the id page.
            currentMode = mode_following;
            // Get the response
            if (this.TrySend(context, "GET", url, data))
            {
                this.FetchPageWithCursor(context.Q(), "/json", this);
                // Runs only after a successful send and after the id page has been fetched.
                LookupUsers(context); // Bulk Lookup of users, if configured

            }
        }

        /// <summary>
        /// Returns the builder's text listing the shared auth and proxy blocks, the paging and
        /// lookup inputs, the common user outputs, and a user_id column.
        /// </summary>
        public string GetDescription()
        {
            DescriptionBuilder builder = new DescriptionBuilder();
            builder.qd("<rsb:info desc='Retrieves a list of people the authenticated user or specified id is following.'>");
            builder.qd(TwitterConnectorBase.AuthInputs);
            builder.qd("<input name='user_id' desc='The ID of the user to return results for. Helpful for distinguishing when a valid user ID is also a valid screen name.' />");
            builder.qd("<input name='screen_name' desc='The screen name of the user to return results for. Helpful for distinguishing when a valid screen name is also a user ID.' />");
            builder.qd("<input name='nextpagetoken' desc='Breaks the results into pages. This is recommended for users who are distinguishing many users. Provide a value of -1 to begin paging. Provide values as returned in the response body&apos;s next_cursor and previous_cursor attributes to page back and forth in the list.' />");
            builder.qd("<input name='maxuserlookup' desc='The maximum number of users to lookup. Each lookup operation is an extra request to Twitter and can get 100 users at a maximum per request.' default='100' />");
            builder.qd("<input name='lookupusers' desc='Specifies whether or not to perform an additional request to lookup user information. Normally only Id&apos;s will be returned, but additional requests can be made to Twitter to retrieve user data.' default='false' />");
            builder.qd("<input name='resultsreturned' desc='Number of results already returned - for use with maxuserlookup.' default='0' />");
            builder.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
            builder.qd(TwitterConnectorBase.BuildUserOutputs(""));
            builder.qd("<output name='user_id' desc='Id of the user.' />");
            builder.qd("</rsb:info>");
            string description = builder.ToString();
            return description;
        }

        public void UpdateCursor(IRequestContext requestContext)
        {
            // An "ids" value for which bK holds leaves results as it was. nextpage is taken from
            // every id page regardless.
            if (currentMode == mode_following)
            {
                if (!ApiHelpers.bK(requestContext.dC().Ea("ids")))
                {
                    results = ApiHelpers.bO(requestContext.dC().Ea("ids"), ",");
                }
                nextpage = requestContext.dC().Ea("nextpage");
            }
            else if (currentMode == mode_lookupusers)
            {
                // Get the user detail
                requestContext.YN("nextpage", nextpage);
                // A lookup row gets user_id from the "id" value, plus the nextpage saved from the
                // id request.
                requestContext.YN("user_id", requestContext.dC().Ea("id"));
                requestContext.dE();
            }
        }
    }
}
