/*
 * Sends the HTTP call prepared by SelectOperation or TestConnectionOperation and feeds the reply
 * into row output. ExecuteRequest reads url, requesttype, limit, resultsSoFar, postdata,
 * query:table, isbyid and jsonPath, adds a Bearer token from oauthaccesstoken, and parses the
 * reply as JSON or SOAP depending on the table. AdvancePage counts its calls in rowCount. When a
 * page ends with room left under the limit, it stores rows@next as 'rowsSoFar|nextPath', which
 * SelectOperation uses to request the following page.
 */
using System;

namespace App.Web
{
    internal class PayPalRequestExecutor : IOperation, IResultHandler, IPagedOperation, IRequestHandler
    {
        /// <summary>
        /// -1 means no limit; otherwise it is the total number of rows wanted across all pages.
        /// </summary>
        private int limit = -1;

        /// <summary>
        /// The number of AdvancePage calls on this request.
        /// </summary>
        private int rowCount = 0;

        private HttpRequestHelper httpRequest;

        /// <summary>
        /// Rows returned by earlier pages, so the limit applies to the running total.
        /// </summary>
        private int resultsSoFar = 0;

        private RestRequest restRequest;
        public void AdvancePage(IOperationContext operationContext)
        {
            // The running total is rowCount + resultsSoFar. With limit 50 and resultsSoFar 40,
            // calls 1 to 10 pass this check and call 11 does nothing.
            this.rowCount++;
            if (this.rowCount + this.resultsSoFar <= this.limit || this.limit == -1)
            {
                if (this.restRequest.f().o() == this.rowCount)
                {
                    // A following page is offered only while the total is still below the limit,
                    // or when there is no limit. With limit 20, resultsSoFar 0 and 20 rows, 20 <
                    // 20 fails and nothing is written; a limit of 0 never gets this far.
                    if ((this.limit > 0 && this.rowCount + this.resultsSoFar < this.limit) || this.limit == -1)
                    {
                        //If the 'next_id' context parameter is set then use it to trigger filtering next time.
                        if (operationContext.LP().qO("__next_id__") > 0)
                        {
                            // The RestUrl prefix is removed so SelectOperation can prefix it
                            // again. For example, RestUrl + 'payments/payment?count=20' with next
                            // id N gives rows@next '20|payments/payment?count=20&start_id=N'.
                            string nextUrl = this.httpRequest.g().Replace(operationContext.LR("RestUrl"), "");
                            string nextId = operationContext.LP().qH("__next_id__#1");

                            if (nextUrl.Contains("?"))
                            {
                                //Check whether start_id is already in the URL, replace it if it is. Otherwise
                                //just append using "&".
                                if (nextUrl.Contains("start_id"))
                                {
                                    nextUrl = StringHelper.m(nextUrl, 0, nextUrl.IndexOf("start_id") - 1);
                                }
                                // The '?' is checked again because the text kept before start_id
                                // may no longer contain it.
                                nextUrl += (nextUrl.Contains("?") ? "&" : "?") + "start_id=" + nextId;
                            } else
                            {
                                nextUrl += "?" + "start_id=" + nextId;
                            }
                            operationContext.Uc("rows@next", (this.rowCount + this.resultsSoFar) + "|" + nextUrl);
                        }
                    }
                }
                operationContext.Lq();
            }
        }

        /// <summary>
        /// Dispatches on requesttype. Any value other than GET, POST, PUT or DELETE sends nothing,
        /// and the empty reply is then parsed as '[]' for REST tables.
        /// </summary>
        public void ExecuteRequest(IOperationContext operationContext)
        {
            LanguageService languageService = (LanguageService)operationContext.Ls("language.service");
            ConnectionProperties connection = languageService.LL("_connection");

            this.httpRequest = new HttpRequestHelper(operationContext.LU());
            this.httpRequest.Q("application/json");
            string url = operationContext.LR("url");
            string requestType = operationContext.LR("requesttype");
            string response = "";
            this.restRequest = new RestRequest(operationContext);
            SoapXmlWriter soapWriter = new SoapXmlWriter(operationContext);
            string jsonPath = "/json";
            StringMap responseMappings = new StringMap();
            
            // Only GET reads limit and resultsSoFar, which int.Parse rejects if they are not
            // numeric. GET also reads the aggregatexpaths and aggregatenames pairs by index into
            // one map.
            if (requestType.Equals("GET"))
            {
                this.httpRequest.i("Bearer " + connection.qH("oauthaccesstoken"));
                if (!StringUtility.oE(operationContext.LR("limit")))
                {
                    this.limit = int.Parse(operationContext.LR("limit"));
                }
                if (!StringUtility.oE(operationContext.LR("resultsSoFar")))
                {
                    this.resultsSoFar = int.Parse(operationContext.LR("resultsSoFar"));
                }
                response = this.httpRequest.y(url);
                this.restRequest.y(this);
                this.restRequest.f(false);
                this.restRequest.I = true;
                this.restRequest.h("json");
                StringMap topLevelProperties = new StringMap();
                for (int i = 0; i < operationContext.Lt("aggregatexpaths"); i++)
                {
                    topLevelProperties.h(operationContext.UP("aggregatexpaths", i), operationContext.UP("aggregatenames", i));
                }
                this.restRequest.W(topLevelProperties);
            }
            else
            {
                if (requestType.Equals("POST"))
                {
                    this.httpRequest.E("application/json");
                    this.httpRequest.l(operationContext.LR("postdata"));
                    //apiv2 payments table use oauth, other tables which are still in v1 use v1 services.
                    if (!StringUtility.b(operationContext.LR("query:table"), "transactions") && !StringUtility.b(operationContext.LR("query:table"), "transactiondetails"))
                    {
                        this.httpRequest.i("Bearer " + connection.qH("oauthaccesstoken"));
                    }
                    response = this.httpRequest.n(url);
                    soapWriter.Q(this);
                    this.restRequest.y(this);
                }
                else
                {
                    if (requestType.Equals("PUT"))
                    {
                        this.httpRequest.E("application/json");
                        this.httpRequest.l(operationContext.LR("postdata"));
                        this.httpRequest.i("Bearer " + connection.qH("oauthaccesstoken"));
                        this.httpRequest.m(url);
                        response = this.httpRequest.E();
                    }
                    else
                    {
                        if (requestType.Equals("DELETE"))
                        {
                            this.httpRequest.i("Bearer " + connection.qH("oauthaccesstoken"));
                            response = this.httpRequest.A(url);
                        }
                    }
                }
            }
           
            // Replies for transactions and transactiondetails are SOAP envelopes and are read from
            // their response element paths; every other table is read as JSON.
            if (StringUtility.b(operationContext.LR("query:table"), "transactions"))
            {
                soapWriter.t(response, responseMappings, "/Envelope/Body/TransactionSearchResponse/PaymentTransactions", true);
            }
            else
            {
                if (StringUtility.b(operationContext.LR("query:table"), "transactiondetails"))
                {
                    soapWriter.t(response, responseMappings, "/Envelope/Body/GetTransactionDetailsResponse/PaymentTransactionDetails", true);
                }
                else
                {
                    // A reply that does not start with '[' is wrapped into a one-element array, so
                    // a single record parses like a list.
                    if (response.IndexOf('[') != 0)
                    {
                        response = "[" + response + "]";
                    }
                    // By-id replies are read at /json; list replies use the jsonPath from
                    // SelectOperation, for example the table's relative path 'payments'.
                    if (StringUtility.b(operationContext.LR("isbyid"), "true"))
                    {
                        jsonPath = "/json";
                    }
                    else
                    {
                        jsonPath = operationContext.LR("jsonPath");
                    }
                    // Captures next_id from the reply as __next_id__, which AdvancePage checks
                    // before building the next page URL.
                    responseMappings.h("/json/next_id", "__next_id__");
                    this.restRequest.f(response, responseMappings, jsonPath, true);
                }
            }
        }

        public string GetDescription()
        {
            DescriptorBuilder builder = new DescriptorBuilder();
            builder.BL("<rsb:info                     desc='Executes a request against PayPal.'>");
            builder.BL("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
            builder.BL("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
            builder.BL("</rsb:info>");
            string description = builder.ToString();
            return description;
        }

        public void OnCompleted(ConnectionProperties properties)
        {
        }


    }
}
