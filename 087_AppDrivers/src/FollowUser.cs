/*
 * Makes the authenticated account follow another user with a single POST to
 * friendships/create.json. RunRequest throws a TwitterException when bK holds for both user_id and
 * screen_name. Otherwise it sends every identifier that is neither null nor "", adds follow only
 * for the exact string "true", and hands the first page of the JSON reply to FetchFirstPage.
 */
using System;
using Microsoft.VisualBasic;

namespace App.Drivers
{
    class FollowUser : TwitterConnectorBase, IApiMethod
    {
        /// <summary>
        /// Same wrapper as the other procedures: any failure in RunRequest becomes a
        /// CommandException, and the scope's W runs in finally whenever l() is false.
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

                // Request data
            string id = Context.dH("user_id");
            string screen_name = Context.dH("screen_name");
            
            // Either an id or screen_name is Required
            if (ApiHelpers.bK(id) && ApiHelpers.bK(screen_name))
            {
                // This English message is a key in TwitterException's translation table, so its
                // wording must stay identical for Localize to find it.
                throw TwitterException.Create("User Follow", "The user_id or screen_name must be specified.");
            }

            // Construct the Url
            string url = "https://api.twitter.com/1.1/friendships/create.json";

            QueryParameters data = new QueryParameters();
            // These checks test null and "" directly instead of using ApiHelpers.bK. When both
            // identifiers are present, both are sent.
            if (id != null && !id.Equals(""))
            {
                data.V("user_id", id);
            }
            if (screen_name != null && !screen_name.Equals(""))
            {
                data.V("screen_name", screen_name);
            }

            // Create follow subscription
            string follow = Context.dH("follow");
            // The comparison is case-sensitive, so "True" leaves follow out. A null follow value
            // makes Equals throw, which Execute turns into a CommandException.
            if (follow.Equals("true"))
            {
                data.V("follow", follow);
            }

            // Get the response
            if (this.TrySend(context, "POST", url, data))             
            { 
                this.FetchFirstPage(context.Q(), "/json");
            }
        }


        public string GetDescription()
        {
            DescriptionBuilder builder = new DescriptionBuilder();
            builder.qd("<rsb:info desc='Begin following the specified screen name or id.'>");
            builder.qd(TwitterConnectorBase.AuthInputs);
            builder.qd("<input name='user_id' desc='The ID of the user to return results for.' />");
            builder.qd("<input name='screen_name' desc='The screen name of the user to return results for.' />");
            builder.qd("<input name='follow' desc='The screen name of the user to return results for. Default false.' values='true,false' default='false' />");            
            builder.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
            builder.qd(TwitterConnectorBase.BuildUserOutputs(""));
            builder.qd("</rsb:info>");
            string description = builder.ToString();
            return description;
        }
    }
}
