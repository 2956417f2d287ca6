/*
 * Serves SELECT on OrderItemsRest in two REST passes against the commerce order endpoint. The
 * first pass, with _output true, reads the order and collects its own record URL and each order
 * item URL into _orderItemTables. The second pass requests each collected URL in turn. The first
 * response, the order itself, is stored as name/value pairs. Every later response becomes an
 * output row prefixed with the order's values.
 */
namespace EvdeFen.ODBC.Salesforce {
    using EvdeFen.BaseConnector;
    using System;
	using System.Data;
    using System.Data.Common;

	/// <summary>
	/// ExecuteCursor for OrderItemsRest.  Supports only SELECT.
	/// </summary>
	internal class SalesforceOrderItemsRest : BaseCursor, IExecuteCursor, IRequestCursor {
        /// <summary>
        /// Column names and values of the order.
        /// </summary>
        private readonly ItemList<string> _columns = new ItemList<string>();

        /// <summary>
        /// Whether the order columns are still to be collected.
        /// </summary>
        private bool _consolidated = true;

        /// <summary>
        /// Requests the order and then each of its items.
        /// </summary>
        /// <param name="request">XmlRequest request.</param>
        public void Execute(XmlRequest request) {
            Initialize(request);
            // The order id must come from the statement's OrderId criterion, and there is no
            // fallback.
            string ordernum = SalesforceStructureUtilities.GetCriteriaValue(Statement.GetQuery().GetCriteria(), "OrderId");
            if(PrintUtilities.IsNullOrEmptyString(ordernum)) {
                throw HXFactory.Create("", "OrderId is required when executing SELECT statements against the OrderItemsRest table.");
            }
            // The REST API version defaults to 55.0 when ApiVersion is not set.
            string version = PrintUtilities.Coalesce(SubRequestContext.GetProperty("ApiVersion"), "55.0");
            
            // Everything from "/services/" onward in the server URL is replaced with the commerce
            // order path, for example ".../services/data/v55.0/commerce/sale/order/" followed by
            // the order id.
            string uri = PrintUtilities.SubstituteRegex(Definition.GetValue("ServerUrl"), @"/services/.*", "/services/data/v" + version + "/commerce/sale/order/") + ordernum;
            FindTablesForSelect(request,uri);
            // Switching _output before the loop makes SetValues and FindTablesForSelect treat the
            // following responses as records instead of URL lists.
            _output = false;
            foreach(string targetTable in _orderItemTables) {
                // Each collected URL is a path that replaces everything from "/services/" in the
                // server URL. The order's own URL is first, so the order is requested before its
                // items.
                string orderUri = PrintUtilities.SubstituteRegex(Definition.GetValue("ServerUrl"), @"/services/.*",targetTable);
                FindTablesForSelect(request, orderUri);
            }

        }

        /// <summary>
        /// Processes a returned record.
        /// </summary>
        /// <param name="request">XmlRequest request.</param>
        public void SetValues(XmlRequest request) {
            if(_output) {               
                // In the first pass, the order URL is added first and then item URLs for indexes
                // 0, 1, 2 and so on. Collection stops at the first index whose URL is empty.
                _orderItemTables.Add(request.GetRow().GetValue("attributes.url"));
                int i = 0;
                while(!PrintUtilities.IsNullOrEmptyString(request.GetRow().GetValue("orderitems.records." + i + ".attributes.url"))) {
                    _orderItemTables.Add(request.GetRow().GetValue("orderitems.records." + i + ".attributes.url"));
                    i++;
                }
            } else {
                // The first record of the second pass is the order. Its names and values are
                // stored alternately in _columns, with names at even and values at odd positions,
                // and the order itself produces no output row.
                if(_consolidated) {
                    string[] columnnames = request.GetRow().GetColumnNames();
                    int i = 0;
                    while(i < columnnames.Length) {
                        _columns.Add(columnnames[i]);
                        _columns.Add(request.GetRow().GetValue(columnnames[i]));
                        i++;
                    }
                    _consolidated = false;
                } else {
                    int i = 0;
                    while(i < _columns.Count()) {
                        // Each stored order value is added with an "Order" prefix, so a stored
                        // pair "Status" and "Draft" becomes "OrderStatus" = "Draft" on the item
                        // row.
                        request.SetProperty("Order"+_columns.Get(i), _columns.Get(i+1));
                        i+=2;
                    }
                    request.EndRow();
                }               
            }
        }
        /// <summary>
        /// Get the connector query string. Not applicable for this table, so null is returned.
        /// </summary>
        /// <returns>Return query string.</returns>
        public string GetQueryString() {
            string response = null;
            return response;
        }

		void FindTablesForSelect(XmlRequest request, string uri){
			HttpCompiler http = new HttpCompiler(Definition);
			http.SetUrl(uri);
			// The session id from Definition is sent as a bearer token, and both the request and
			// the response are JSON.
			http.SetAuthorization("Bearer "+Definition.GetValue("SessionId"));
			http.SetAccept("application/json");
			http.SetContentType("application/json");

            PropertyMap<string, string[]> settings = new PropertyMap<string, string[]>();
            settings.Add("errorcodepath", new string[] { "/json/errorCode" });
            settings.Add("errormessagepath", new string[] { "/json/message" });

            JsonErrorHandler errorhandler = new JsonErrorHandler(settings);

			XmlJsonInputStream instream = new XmlJsonInputStream(request);

            ItemList<string> keypath = new ItemList<string>();
            // In the first pass records sit under /json/records, while each record fetched in the
            // second pass is the /json root.
            if(_output) {
                keypath.Add("/json/records");
            } else {
                keypath.Add("/json");
            }
            instream.SetKeyPaths(keypath);

			// This cursor receives the parsed records through SetValues, and error bodies are
			// routed to the error handler.
			instream.SetSource(this);
			instream.SetDestination(errorhandler);
            try {
                new HttpJsonReader(http, instream).Run();
            } catch(HXException ex) {
                // An error parsed from the response body takes precedence over the transport
                // exception. The message about no records for the filter and order id is reported
                // as a no-records result.
                HXException error = errorhandler.GetError();
                if(error != null) {
                    string message = PrintUtilities.GetHerculesException(error);
                    if(message.Contains("[INVALID_FILTER_VALUE] No records return for given filter criteria and Order Id")) {
                        throw new HXNoRecordsException(message);
                    }
                    throw error;
                }
                throw ex;
            }
		}
		
        /// <summary>
        /// Buffer of URIs for subqueries (e.g. order items rest GET)
        /// </summary>
        readonly ItemList<string> _orderItemTables = new ItemList<string>();
        /// <summary>
        /// Control variable indicating output of _orderItemTables
        /// </summary>
        bool _output = true;
    
    	}
}
