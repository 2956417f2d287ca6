/*
 * Implements the users/show call. Execute binds the request context and opens a RequestScope, and
 * Run authenticates and requires a user_id or screen_name. Run then sends whichever are given as a
 * GET query and reads the response from the scope with FetchFirstPage. GetDescriptor returns the
 * advertised inputs and outputs.
 */
using System;
using System.IO;
using System.Web;

namespace App.Drivers {
    class UserShowOperation : TwitterConnectorBase, IApiMethod {
        public void Execute(IRequestContext context) {
            // Context is assigned first because the RequestScope is built from this.Context and
            // Run reads all its inputs from it.
            this.Context = context;
            RequestScope scope = new RequestScope(this.Context.dY());
            try {
                this.Run(scope);
            } catch (Exception ex) {
                // Every exception from Run, including the missing-input TwitterException, is
                // rethrown as a CommandException.
                throw new CommandException(ApiHelpers.rp(ex));
            } finally {
                // This cleanup runs on both success and failure, and W is called only when l is
                // false.
                bool flag = scope.l();
                if (!flag) {
                    scope.W();
                }
            }
        }

        private void Run(RequestScope scope) {
            Authenticate();
            string text = "https://api.twitter.com/1.1/users/show.json";
            string text2 = this.Context.dH("user_id");
            string text3 = this.Context.dH("screen_name");
            // The request is refused only when bK holds for both names, and supplying both sends
            // both in the query.
            bool flag = ApiHelpers.bK(text2) && ApiHelpers.bK(text3);
            if (flag) {
                throw TwitterException.Create("User Show", "The user_id or screen_name must be specified.", new object[0]);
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
            // If TrySend returns false, no response is read and Run returns without raising an
            // error.
            flag = !TrySend(scope, "GET", text, parameters);
            if (!flag) {
                FetchFirstPage(scope.Q(), "/json");
            }
        }

        public string GetDescriptor() {
            DescriptionBuilder builder = new DescriptionBuilder();
            builder.qd("<rsb:info desc='Shows extended information of the specified screen name or id.'>");
            builder.qd(TwitterConnectorBase.AuthInputs);
            builder.qd("<input name='user_id' desc='The ID of the user to return results for. Helpful for distinguishing when a valid user ID is also a valid screen name.' />");
            builder.qd("<input name='screen_name' desc='The screen name of the user to return results for. Helpful for distinguishing when a valid screen name is also a user ID.' />");
            builder.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
            builder.qd(TwitterConnectorBase.BuildUserOutputs(""));
            builder.qd("</rsb:info>");
            string result = builder.ToString();
            return result;
        }
    }
}
