/*
 * Implements the users/search call with page-based paging. Run authenticates, requires searchterms
 * and sends q, include_entities, a page number and a fixed per_page of 20 as a GET. It then hands
 * the scope's response to FetchPageWithCursor together with this object. The nextPage field
 * carries the paging state: it is loaded from the nextpagetoken input, used as the page to
 * request, then advanced so WriteNextPageToken can emit the token for the following page.
 */
using System;
using System.IO;
using System.Web;

namespace App.Drivers {
    class UserSearchOperation : TwitterConnectorBase, IApiMethod, IPageable {
        public void Execute(IRequestContext context) {
            this.Context = context;
            RequestScope scope = new RequestScope(this.Context.dY());
            try {
                this.Run(scope);
            } catch (Exception ex) {
                throw new CommandException(ApiHelpers.rp(ex));
            } finally {
                bool flag = scope.l();
                if (!flag) {
                    scope.W();
                }
            }
        }

        private void Run(RequestScope scope) {
            Authenticate();
            string text = "https://api.twitter.com/1.1/users/search.json";
            // When a token is present, it takes precedence over the page input in choosing which
            // page to request.
            this.nextPage = this.Context.dH("nextpagetoken");
            string text2 = this.Context.dH("searchterms");
            bool flag = ApiHelpers.bK(text2);
            if (flag) {
                throw TwitterException.Create("User Search", "SearchTerms must be specified.", new object[0]);
            }
            QueryParameters parameters = new QueryParameters();
            flag = !ApiHelpers.bK(this.Context.dH("searchterms"));
            if (flag) {
                parameters.V("q", this.Context.dH("searchterms"));
            }
            flag = !ApiHelpers.bK(this.Context.dH("include_entities"));
            if (flag) {
                parameters.V("include_entities", this.Context.dH("include_entities"));
            }
            // For example, nextpagetoken 5 with page 3 requests page 5.
            flag = !ApiHelpers.bK(this.nextPage);
            if (flag) {
                parameters.V("page", this.nextPage);
            }
            else {
                flag = !ApiHelpers.bK(this.Context.dH("page"));
                if (flag) {
                    parameters.V("page", this.Context.dH("page"));
                }
            }
            // This is fixed at 20, matching the page size stated in the descriptor, and no input
            // can change it.
            parameters.V("per_page", "20");
            flag = ApiHelpers.bK(this.nextPage);
            if (flag) {
                // Without a token, the next page follows the page input, or is 2 when none is given.
                int page;
                // For page 3 this gives 4, and for page 0, a negative number or a non-numeric
                // value it gives 2.
                this.nextPage = int.TryParse(this.Context.dH("page"), out page) && page > 0
                    ? Convert.ToString(page + 1) : "2";
            }
            else {
                // With token 5 the next token becomes 6, and a token that is not an integer makes
                // int.Parse throw, which Execute turns into a CommandException.
                this.nextPage = Convert.ToString(int.Parse(this.nextPage) + 1);
            }
            // nextPage is already advanced before sending, so the value it holds afterwards does
            // not depend on how many results come back.
            flag = !TrySend(scope, "GET", text, parameters);
            if (!flag) {
                // Unlike the other user operations, this passes itself along as the IPageable.
                FetchPageWithCursor(scope.Q(), "/json", this);
            }
        }

        public string GetDescriptor() {
            DescriptionBuilder builder = new DescriptionBuilder();
            builder.qd("<rsb:info desc='Searches user accounts with a given query. Returns up to 1000 results, 20 results per page.'>");
            builder.qd(TwitterConnectorBase.AuthInputs);
            builder.qd("<input name='searchterms' desc='The query to use when searching.' required='true' />");
            builder.qd("<input name='page' desc='Specifies the page of results to retrieve. For instance, 3.' />");
            builder.qd("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use page.' />");
            builder.qd("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");
            builder.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
            builder.qd(TwitterConnectorBase.BuildUserOutputs(""));
            builder.qd("</rsb:info>");
            string result = builder.ToString();
            return result;
        }

        public void WriteNextPageToken(IRequestContext context) {
            // Writes the current nextPage under the key nextpage, and before Run has executed this
            // is the field's initial value of 1.
            context.dC().CY("nextpage", this.nextPage);
            context.dE();
        }
        private string nextPage = "1";
    }
}
