/*
 * Implements the friendships/destroy call, which stops following a user. Run authenticates,
 * requires a user_id or screen_name and sends whichever are given as a POST. It then reads the
 * response from the scope with FetchFirstPage. Execute wraps the run in a RequestScope, converting
 * errors and cleaning up afterwards.
 */
using System;
using System.IO;
using System.Web;

namespace App.Drivers {
    class UserUnfollowOperation : TwitterConnectorBase, IApiMethod {
        public void Execute(IRequestContext context) {
            this.Context = context;
            RequestScope scope = new RequestScope(this.Context.dY());
            try {
                this.Run(scope);
            } catch (Exception ex) {
                throw new CommandException(ApiHelpers.rp(ex));
            } finally {
                // This runs after Run whether it succeeded or threw, and W is called only when l
                // returns false.
                bool flag = scope.l();
                if (!flag) {
                    scope.W();
                }
            }
        }

        private void Run(RequestScope scope) {
            Authenticate();
            string text = this.Context.dH("user_id");
            string text2 = this.Context.dH("screen_name");
            string text3 = "https://api.twitter.com/1.1/friendships/destroy.json";
            // The call is rejected only when bK holds for both inputs, and the values read here
            // are reused below rather than read again.
            bool flag = ApiHelpers.bK(text) && ApiHelpers.bK(text2);
            if (flag) {
                throw TwitterException.Create("User Unfollow", "The user_id or screen_name must be specified.", new object[0]);
            }
            QueryParameters parameters = new QueryParameters();
            flag = !ApiHelpers.bK(text);
            if (flag) {
                parameters.V("user_id", text);
            }
            flag = !ApiHelpers.bK(text2);
            if (flag) {
                parameters.V("screen_name", text2);
            }
            // Unlike the lookup, show and search operations this sends POST, and a false result
            // skips reading the response.
            flag = !TrySend(scope, "POST", text3, parameters);
            if (!flag) {
                FetchFirstPage(scope.Q(), "/json");
            }
        }

        public string GetDescriptor() {
            DescriptionBuilder builder = new DescriptionBuilder();
            builder.qd("<rsb:info desc='Stop following the specified screen name or id.'>");
            builder.qd(TwitterConnectorBase.AuthInputs);
            builder.qd("<input name='user_id' desc='The ID of the user to return results for. Helpful for distinguishing when a valid user ID is also a valid screen name.' />");
            builder.qd("<input name='screen_name' desc='The screen name of the user to return results for. Helpful for distinguishing when a valid screen name is also a user ID.' />");
            builder.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
            // The descriptor advertises the same user outputs as the lookup and show operations.
            builder.qd(TwitterConnectorBase.BuildUserOutputs(""));
            builder.qd("</rsb:info>");
            string result = builder.ToString();
            return result;
        }
    }
}
