/*
 * Shared base for the PayPal operations, where Initialize must run first: it stores the context
 * and loads the connection, query and parameter sets that every other member reads. QueryTable
 * passes ColumnDefinitions and the parameters to context.UB to get a table's columns.
 * BuildJsonFilter turns inputs named after those columns into filter terms for the invoices table.
 * BuildSoapRequest writes a SOAP envelope that carries the API credentials and the transaction
 * search fields. NormalizeValue and GetValueType turn a column's data type into the value text and
 * the field type that the filter builder receives.
 */
using System;
namespace App.Web
{
	/// <summary>
	/// Holds shared code for the PayPal operations
	/// </summary>
	internal class PayPalServiceBase
	{
		/// <summary>
		/// Object Fields
		/// </summary>
		protected internal ConnectionProperties connectionParams = null;
		/// <summary>
		/// Taken from the language service under "_connection"; QueryTable reads its
		/// connectionobject value.
		/// </summary>
		protected internal ConnectionProperties connectionObject = null;
		protected internal ConnectionProperties queryObject = null;
		protected internal IOperationContext context = null;
		
		/// <summary>
		/// Sets Object Fields
		/// </summary>
		protected internal void Initialize(IOperationContext operationContext)
		{
			
			this.context = operationContext;
			
			LanguageService sys = (LanguageService)operationContext.Ls("language.service");
			this.connectionObject = sys.LL("_connection");
			this.queryObject = sys.LL("_query");
			// The parameter set is fetched only on the first Initialize, so calling it again on
			// the same instance keeps the existing set.
			if(connectionParams == null)
			{
				this.connectionParams = operationContext.LL();
			}
			
			StringUtility.ns(operationContext.LU(), connectionParams, false);
			// Called after the context values have been given to StringUtility.ns, so the
			// connection mapping is applied on top of them.
			PayPalConnectionConfigurator.ApplyConnectionDefaults(operationContext, connectionObject, connectionParams);
		}
		
		/// <summary>
		/// Helper function to get the column definitions of a table from the service
		/// </summary>
		protected internal ConnectionProperties[] QueryTable(string tableName)
		{
			// Needs Initialize first, since connectionParams and connectionObject are null until
			// it runs.
			connectionParams.PU("query:table", tableName);
			connectionParams.PU("sysresults", "TRUE");
			connectionParams.PU("connectionobject", connectionObject.qH("connectionobject"));
			ConnectionProperties[] columns = context.UB(new ColumnDefinitions(), connectionParams);
			return columns;
		}
		
		/// <summary>
		/// Utility function to insert user_params into the query string.
		/// </summary>
		protected internal string BuildJsonFilter(string table)
		{
			ConnectionProperties[] columns = QueryTable(table);
			
			JsonFilterBuilder sb = new JsonFilterBuilder();
			
			sb.u(false);
			
			for(int i = 0; i < columns.Length; i++)
			{
				// Each column name is looked up as an input. Only the invoices table with a
				// non-empty input adds a term, so any other table gives a filter with no terms.
				string name = context.LR(columns[i].qH("columnname"));
				if(StringUtility.b(table, "invoices") && !StringUtility.oE(name))
				{
					string sname = columns[i].qH("columnname");
					string coltype = columns[i].qH("datatype");
					// An other:aggregate column is typed as aggregate, so NormalizeValue leaves
					// its value as given; other:xpath replaces the field name.
					if(!StringUtility.oE(columns[i].qH("other:aggregate")))
						coltype = "aggregate";
					if(!StringUtility.oE(columns[i].qH("other:xpath")))
						sname = columns[i].qH("other:xpath");
					
					int jsonType = GetValueType(coltype);
					
					name = NormalizeValue(name, coltype);
					
					// The status input goes through StringHelper.J with ","; each item must match
					// an InvoiceStatuses entry under StringUtility.b. Items DRAFT then SENT build
					// [\"DRAFT\" and then [\"DRAFT\",\"SENT\", and the closing bracket is added
					// after the loop.
					if(StringUtility.b(sname, "status"))
					{
						string[] splitStatuses = StringHelper.J(name, ",");
						name = "";
						foreach(string status in splitStatuses)
						{
							bool isMatch = false;
							foreach(string validStatus in InvoiceStatuses )
							{
								if(StringUtility.b(status, validStatus))
								{
									isMatch = true;
									break;
								}
							}
							if(isMatch)
							{
								if(StringUtility.oE(name))
									name = name + "[\"" + status.ToUpper() + "\"";
								else
									name = name + ",\"" + status.ToUpper() + "\"";
							}
							else
							{
								string code = "500";
								string message = "The value {0} is invalid.Please put a valid status value.";
								object[] args = new object[] {
				status};
								// An unlisted status stops the whole filter with error 500 that
								// names the value.
								throw PayPalErrorHelper.CreateError(code, message, args);
							}
						}
						name += "]";
						// The finished array is sent with FieldType.y rather than the column's own
						// type.
						jsonType = FieldType.y;
					}
					
					
					
					// The field path is /json/ plus the lower-cased name; for example, xpath
					// "Invoice_Date" gives /json/invoice_date.
					sb.x("/json/" + sname.ToLower(), name, jsonType, false);
					
				}
			}
			string result = sb.ToString();
			
			return result;
		}
		
		/// <summary>
		/// Canonical spellings for search field names and values; AddSearchFields replaces any
		/// input part that StringUtility.b matches to an entry with that entry's exact text.
		/// </summary>
		private static string[] SearchFieldNames = new string[] {
			"StartDate", // 0
				"EndDate", // 1
				"Payer", // 2
				"Receiver", // 3
				"ReceiptID", // 4
				"TransactionID", // 5
				"InvoiceID", // 6
				"CardNumber", // 7
				"PayerName", // 8
				"AuctionItemNumber", // 9
				"TransactionClass", // 10
				"Amount", // 11
				"CurrencyCode", // 12
				"Status", // 13
				"ProfileID", // 14
				"All", // 15
				"Sent", // 16
				"Received", // 17
				"MassPay", // 18
				"MoneyRequest", // 19
				"FundsAdded", // 20
				"FundsWithdrawn", // 21
				"Referral", // 22
				"Fee", // 23
				"Subscription", // 24
				"Dividend", // 25
				"Billpay", // 26
				"Refund", // 27
				"CurrencyConversions", // 28
				"BalanceTransfer", // 29
				"Reversal", // 30
				"Shipping", // 31
				"BalanceAffecting", // 32
				"ECheck", // 33
				"Pending", // 34
				"Processing", // 35
				"Success ", // 36
				"Denied", // 37
				"Reversed", // 38
			};
		/// <summary>
		/// Only these values are accepted in an invoice status filter.
		/// </summary>
		private static string[] InvoiceStatuses = new string[] {"DRAFT", "SENT", "PAID", "MARKED_AS_PAID", "CANCELLED", "REFUNDED",
				"PARTIALLY_REFUNDED", "MARKED_AS_REFUNDED",};
		/// <summary>
		/// Sets up fields and builds query params for each option in case-insensitive matter to make
		/// sure that end user is sending correct options
		/// </summary>
		private static void AddSearchFields(SoapXmlWriter writer, string[] fs, string pe)
		{
			
			string[] t = null;
			
			foreach(string s in fs)
			{
				// Both t[0] and t[1] are read, so StringUtility.of must give at least two parts
				// for every entry in fs.
				t = StringUtility.of(s, "=");
				foreach(string ss in SearchFieldNames)
				{
					if(StringUtility.b(t[0], ss))
						t[0] = ss;
					if(StringUtility.b(t[1], ss))
						t[1] = ss;
				}
				// The element path is pe followed by the field name, so with the transactions
				// prefix StartDate lands under TransactionSearchRequest.
				writer.l(pe + t[0], t[1]);
				
			}
		}
		/// <summary>
		/// Builds a SOAP request to make structure for api call.
		/// </summary>
		protected internal string BuildSoapRequest(IOperationContext operationContext, string[] fs, string pe)
		{
			SoapXmlWriter writer = new SoapXmlWriter(operationContext);
			writer.r("xmlns:SOAP-ENV", "http://www.w3.org/2003/05/soap-envelope/");
			writer.r("xmlns:SOAP-ENC", "http://schemas.xmlsoap.org/soap/encoding/");
			writer.r("xmlns:ns1", "urn:ebay:apis:eBLBaseComponents");
			writer.r("xmlns:ns2", "urn:ebay:api:PayPalAPI");
			
			
			// The credentials are written before the request body and are checked in the order
			// Username, Password, Signature, so only the first missing one is reported.
			writer.d("ns2:RequesterCredentials", "");
			writer.d("ns2:RequesterCredentials/ns1:Credentials", "");
			
			if(!StringUtility.oE(connectionParams.qH("Username")))
			{
				writer.d("ns2:RequesterCredentials/ns1:Credentials/Username", connectionParams.qH("Username"));
			}
			else
			{
				string code = "500";
				string message = "Connection parameter {0} is required";
				object[] args = new object[] {
				"Username"};
				throw PayPalErrorHelper.CreateError(code, message, args);
			}
			if(!StringUtility.oE(connectionParams.qH("Password")))
			{
				writer.d("ns2:RequesterCredentials/ns1:Credentials/Password", connectionParams.qH("Password"));
			}
			else
			{
				string code = "500";
				string message = "Connection parameter {0} is required";
				object[] args = new object[] {
				"Password"};
				throw PayPalErrorHelper.CreateError(code, message, args);
			}
			if(!StringUtility.oE(connectionParams.qH("Signature")))
			{
				writer.d("ns2:RequesterCredentials/ns1:Credentials/Signature", connectionParams.qH("Signature"));
			}
			else
			{
				string code = "500";
				string message = "Connection parameter {0} is required";
				object[] args = new object[] {
				"Signature"};
				throw PayPalErrorHelper.CreateError(code, message, args);
			}
			
			// pe picks the request type. Any value other than transactions or transactiondetails
			// gives an envelope with credentials only and leaves fs unused.
			if(StringUtility.b(pe, "transactions"))
			{
				writer.l("ns2:TransactionSearchReq", "");
				writer.l("ns2:TransactionSearchReq/ns2:TransactionSearchRequest", "");
				writer.l("ns2:TransactionSearchReq/ns2:TransactionSearchRequest/ns1:Version", "78");
				
				
				AddSearchFields(writer, fs, "ns2:TransactionSearchReq/ns2:TransactionSearchRequest/");
			}
			else if(StringUtility.b(pe, "transactiondetails"))
			{
				writer.l("ns2:GetTransactionDetailsReq", "");
				writer.l("ns2:GetTransactionDetailsReq/ns2:GetTransactionDetailsRequest", "");
				writer.l("ns2:GetTransactionDetailsReq/ns2:GetTransactionDetailsRequest/ns1:Version", "78");
				AddSearchFields(writer, fs, "ns2:GetTransactionDetailsReq/ns2:GetTransactionDetailsRequest/");
			}
			
			string result = writer.b();
			return result;
		}
		/// <summary>
		/// Helper function to transform parameters based upon their type to feed off to paypal
		/// </summary>
		protected internal string NormalizeValue(string val, string type)
		{
			// Only boolean and date types change the value: booleans become "true" or "false"
			// through StringUtility.y with false as its default, and dates become the
			// C("yyyy-MM-dd") text followed by " GMT". type must not be null because it is tested
			// with Equals.
			if(type.Equals("aggregate"))
			{
			} 
			else if(type.Equals("boolean"))
			{
				
				val = (StringUtility.y(val, false) ? "true" : "false");
			} 
			else if(type.Equals("decimal") || type.Equals("double") || type.Equals("integer") || type.Equals("long"))
			{
				// pass
			} 
			else if(type.Equals("datetime") || type.Equals("date"))
			{
				
				DateHelper c;
				c = DateHelper.v(val);
				
				val = (c.y().C("yyyy-MM-dd") + " GMT");
				
			}
			string result = val;
			return result;
		}
		/// <summary>
		/// Helper function to transform reader types so it goes smoothly with the reader
		/// </summary>
		protected internal int GetValueType(string type)
		{
			// FieldType.X is the start value, so unknown types and date types get the same field
			// type.
			int fieldType = FieldType.X;
			if(type.Equals("aggregate"))
			{
				fieldType = FieldType.p;
			} 
			else if(type.Equals("boolean"))
			{
				fieldType = FieldType.w;
			} 
			else if(type.Equals("decimal") || type.Equals("double") || type.Equals("integer") || type.Equals("long"))
			{
				fieldType = FieldType.u;
			} 
			else if(type.Equals("datetime") || type.Equals("date"))
			{
				fieldType = FieldType.X;
			}
			
			int result = fieldType;
			return result;
		}
	}
}
