/*
 * Implements the users/lookup call. Execute binds the request context, opens a RequestScope from
 * it and runs Run. Run authenticates, checks that a user_id or screen_name was given, builds the
 * query and sends a GET. When the send succeeds, it reads the response from the scope with
 * FetchFirstPage. GetDescriptor returns the XML-like description of the inputs and outputs this
 * operation advertises.
 */
using System;
using System.IO;
using System.Web;

namespace App.Drivers {
    class UserLookupOperation : TwitterConnectorBase, IApiMethod {
        public void Execute(IRequestContext context) {
            // Context must be set first, because the scope constructor argument and every input
            // read in Run come from it.
            this.Context = context;
            RequestScope scope = new RequestScope(this.Context.dY());
            try {
                this.Run(scope);
            } catch (Exception ex) {
                // Any failure inside Run, including the missing-input TwitterException, reaches
                // the caller only as a CommandException built from the original exception.
                throw new CommandException(ApiHelpers.rp(ex));
            } finally {
                // This runs whether Run succeeds or throws, and W is called on the scope only when
                // l returns false.
                bool flag = scope.l();
                if (!flag) {
                    scope.W();
                }
            }
        }

        private void Run(RequestScope scope) {
            Authenticate();
            string text = "https://api.twitter.com/1.1/users/lookup.json";

            string text2 = this.Context.dH("user_id");
            string text3 = this.Context.dH("screen_name");
            // The call is rejected only when bK holds for both inputs, so one of them is enough,
            // and if both are given both are sent.
            bool flag = ApiHelpers.bK(text2) && ApiHelpers.bK(text3);
            if (flag) {
                throw TwitterException.Create("User Lookup", "Either a screen name or user Id must be specified to call this operation with app-only authentication.", new object[0]);
            }
            QueryParameters parameters = new QueryParameters();
            flag = !ApiHelpers.bK(this.Context.dH("user_id"));
            if (flag) {
                parameters.V("user_id", this.Context.dH("user_id"));
            }
            flag = !ApiHelpers.bK(this.Context.dH("screen_name"));
            if (flag) {
                parameters.V("screen_name", this.Context.dH("screen_name"));
            }
            flag = !ApiHelpers.bK(this.Context.dH("include_entities"));
            if (flag) {
                parameters.V("include_entities", this.Context.dH("include_entities"));
            }
            // When TrySend returns false, nothing is read from the scope and Run ends without
            // raising an error.
            flag = !TrySend(scope, "GET", text, parameters);
            if (!flag) {
                FetchFirstPage(scope.Q(), "/json");
            }
        }

        public string GetDescriptor() {
            DescriptionBuilder builder = new DescriptionBuilder();
            builder.qd("<rsb:info desc='Looks up information on a specified user id or screen name.'>");
            builder.qd(TwitterConnectorBase.AuthInputs);
            builder.qd("<input name='user_id' desc='The ID of the user to return results for. Helpful for distinguishing when a valid user ID is also a valid screen name.' />");
            builder.qd("<input name='screen_name' desc='The screen name of the user to return results for. Helpful for distinguishing when a valid screen name is also a user ID.' />");
            builder.qd("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");
            builder.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
            builder.qd(TwitterConnectorBase.BuildUserOutputs(""));
            builder.qd("</rsb:info>");
            string result = builder.ToString();
            return result;
        }
    }
}
