/*
 * Builds an Elasticsearch request from the execution context's inputs, sends it, and turns the
 * reply or its error into results or exceptions. Execute reads the inputs, builds the URL,
 * registers JSON-path-to-attribute mappings and sends the request, with this object handed to the
 * ConnectionManager as its result handler. If sending throws a CacheException, Execute sets
 * Connected and parses the reply text with a JsonRowParser that reports back to HandleResults. In
 * that mode HandleResults only stores each row in ResponseRow, and Execute builds the rethrown
 * message from it. Otherwise HandleResults turns a row with an errorstatus into PendingError,
 * which Execute throws once the request is closed.
 */
using System;
using System.Management;
using System.Net.Mail;
using System.Security;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace CodeMessages
{
	internal class ElasticSearchReceiveOperation : ElasticConnector, IProcedure, IResultHandler2
	{

		public string Describe()
		{
			TextBuilder strBuilder = new TextBuilder();
			// The rsb:info block advertises the accepted inputs and the searchtotal output; the
			// desc attributes are returned exactly as written.
			strBuilder.Ic("<rsb:info                                desc='Lists all the tables for the specified Dataset.' >");
			strBuilder.Ic(ElasticConnector.NamespaceDeclaration);
			strBuilder.Ic(ElasticConnector.HostInputsXml);
			strBuilder.Ic("<input name='schema'                     desc='The schema (the Elastic Search index) to retrieve table columns for.' />");
			strBuilder.Ic("<input name='tablename'                  desc='The table (the Elastic Search document type) to retrieve table columns for.' />");
			strBuilder.Ic("<input name='apicommand'                 desc='The api command to execute.  This gets appended to the end of the URL.  Example values: _search, _count, or an index value.' />");
			strBuilder.Ic("<input name='requestdata'                desc='The data to send in the body of the request.' />");
			strBuilder.Ic("<input name='usescrollapi'               desc='Specifies whether to use the Scroll API.' default='false' />");

			strBuilder.Ic("<Output name='searchtotal'               desc='The total number of results available for the search.' />");
			strBuilder.Ic("</rsb:info>");
			string strInfo = strBuilder.ToString();
			return strInfo;
		} // End Function

		public void Execute(ExecutionContext msoectx)
		{
			Request = msoectx;
			string schema = StringUtil.CR(Request.Lk("schema"), "");
			string tableName = StringUtil.CR(Request.Lk("tablename"), "");
			string apicommand = StringUtil.CR(Request.Lk("apicommand"), "");
			bool useScrollApi = StringUtil.Cx(Request.Lk("usescrollapi"), false);

			// Create a new request.
			ConnectionManager request = new ConnectionManager(Request.Ik(), ElasticConnector.ConnectionIdFromRequest(Request));
			request.F(this);

			TextBuilder requestUrl = new TextBuilder(ElasticConnector.BuildBaseUrl(Request.Ik()));
			// With the scroll API, schema, tablename and apicommand are left out of the URL;
			// otherwise schema logs, tablename doc and apicommand _search give the base URL
			// followed by logs/doc/_search.
			if (useScrollApi)
			{
				requestUrl.Ic("_search/scroll");
			}
			else
			{
				requestUrl.Ic(schema + "/" + tableName + "/" + apicommand);
			}
			request.O(requestUrl.ToString());

			// Paths and attribute names are paired by index, so the counts must match; two paths
			// with one name throw before any request is sent.
			if (Request.LJ("JSONResponsePath") != Request.LJ("JSONResponseAttrName"))
			{
				throw new CacheException("ElasticSearchReceiveData", "You must specify an JSONResponsePath for each JSONResponseAttrName, and vice versa.");
			}
			for (int i = 0; i < Request.LJ("JSONResponsePath"); i++)
			{
				responseMappings.F(Request.bI("JSONResponsePath", i), Request.bI("JSONResponseAttrName", i));
			}
			// These three pairs are appended after the user's pairs, so they are registered for
			// every request.
			responseMappings.F("/json/status", "ErrorStatus");
			responseMappings.F("/json/_scroll_id", "ScrollId");
			responseMappings.F("/json/hits/total", "SearchTotal");

			// Parsing Settings
			ItemList<string> nodePaths = new ItemList<string>();
			nodePaths.Add("/json/error");
			if (apicommand.Equals("_count"))
			{
				nodePaths.Add("/json");
			}
			else
			{
				if (Request.LJ("repeatelement") == 0)
				{
					nodePaths.Add("/json/hits/hits/");
				}
				else
				{
					for (int i = 0; i < Request.LJ("repeatelement"); i++)
					{
						nodePaths.Add(Request.bI("repeatelement", i));
					}
				}
			}

			try
			{
				// Send the request.
				request.g(StringUtil.CR(Request.Lk("requestdata"), ""));
				request.C();
			}
			catch (CacheException ex)
			{
				// Connected switches HandleResults into capture mode, so parsed error rows are
				// stored in ResponseRow instead of being checked for errorstatus.
				this.Connected = true;
				JsonRowParser msoParser = new JsonRowParser(msoectx);
				msoParser.SetResultHandler(this);
				KeyValueStore errorPaths = new KeyValueStore();
				errorPaths.F("/json/error/root_cause/type", "root_cause_type");
				errorPaths.F("/json/error/root_cause/reason", "root_cause_reason");
				// Each object at /json/error starts a row, with root_cause type and reason mapped
				// to their own columns.
				msoParser.ConfigureMapping(errorPaths, "/json/error", true);
				msoParser.ParseText(request.P());
				msoParser.Finish();
				// If no row was parsed, or its reason is blank, the raw response text is appended
				// to the original exception message.
				if (ResponseRow == null)
				{
					// Not all errors are inside of error/root_cause/(type|reason),
					// so return the raw exception data to the user.
					throw new CacheException("ElasticSearchReceiveData", ex.GetBaseMessage() + ": " + StringUtil.SP(request.P()));
				}
				else if (!StringUtil.SB(ResponseRow.LT("root_cause_reason")))
				{
					throw new CacheException("ElasticSearchReceiveData", ResponseRow.LT("root_cause_type") + ": " + ResponseRow.LT("root_cause_reason"));
				}
				else
				{
					throw new CacheException("ElasticSearchReceiveData", ex.GetBaseMessage() + ": " + StringUtil.SP(request.P()));
				}
			}
			finally
			{
				// The finally block runs after both a successful send and the rethrow above.
				if (!request.H())
				{
					request.N();
				}
			}
			// PendingError is thrown only after the finally block has run.
			if (PendingError != null)
			{
				throw PendingError;
			}
		}


		public void HandleResults(ExecutionContext msoectx)
		{
			if (this.Connected)
			{
				ResponseRow = msoectx.Im();
			}
			else
			{
				IRecord result = msoectx.Im();
				// For example, errorstatus 404 with type index_not_found_exception gives the
				// message "Elasticsearch Request Failed - 404 (index_not_found_exception): "
				// followed by the reason.
				if (!StringUtil.SB(result.LT("errorstatus")))
				{
					PendingError = new CacheException("ElasticSearchReceiveData", "Elasticsearch Request Failed - " + result.LT("errorstatus") + " (" + StringUtil.CR(result.LT("type"), "") + "): " + StringUtil.CR(result.LT("reason"), ""));
				}
				else
				{
					msoectx.Ic();
				}
			}
		} // End Sub

		/// <summary>
		/// Holds JSON paths mapped to attribute names, filled by Execute with the user's pairs
		/// first.
		/// </summary>
		private KeyValueStore responseMappings = new KeyValueStore();

		protected internal int BatchIndex = -1;
		protected internal int PageIndex = -1;
	}

}
