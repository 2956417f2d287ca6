/*
 * Prepares and sends requests to a remote API. The base class's Initialize must run first, because
 * it sets the context, connection, query and request attribute fields that every later step reads,
 * and it finishes with the mapper, which copies connection settings into the request attributes
 * and fills defaults. The create operation turns the table into a URL by filling {name}
 * placeholders from the matching column inputs. It then builds a JSON body from the remaining
 * writable columns, using QueryTable's column list, and sends a POST. The delete operation sends a
 * DELETE with an empty url, and the dispatcher picks one of three commands from operationName.
 */
using System;

namespace Records
{
	internal class OAuthAttributeMapper
	{
		/// <summary>
		/// The private constructor leaves MapAttributes, called statically, as the only way to use
		/// this class.
		/// </summary>
		private OAuthAttributeMapper()
		{
		}
		
		/// <summary>
		/// Passes attributes and connection to ny first, then copies each connection setting for
		/// which Sh returns false under a new key on attributes. version, authorize_url and
		/// access_token_url fall back to fixed values when the connection has none.
		/// </summary>
		public static void MapAttributes(IOperationContext context, IDataNode connection, IDataNode attributes)
		{
			AttributeUtil.ny(attributes, connection);

			//re-add the custom connection properties
			if((AttributeUtil.Sh(connection.GetAttr("Version"))) == (false))
			{
				attributes.SetAttr("Version", connection.GetAttr("Version"));
			}
			if((AttributeUtil.Sh(connection.GetAttr("OAuthAccessToken"))) == (false))
			{
				attributes.SetAttr("AccessToken", connection.GetAttr("OAuthAccessToken"));
			}
			if((AttributeUtil.Sh(connection.GetAttr("OAuthLaunchBrowserCmd"))) == (false))
			{
				attributes.SetAttr("launch_browser_cmd", connection.GetAttr("OAuthLaunchBrowserCmd"));
			}
			// A callback_url already on attributes is written back unchanged. Only when Sh returns
			// true for it does the connection's CallbackURL, and after that a fixed local address,
			// take its place.
			if((AttributeUtil.Sh(attributes.GetAttr("callback_url"))) == (false))
			{
				attributes.SetAttr("callback_url", attributes.GetAttr("callback_url"));
			}
			else
			{
				if((AttributeUtil.Sh(connection.GetAttr("CallbackURL"))) == (false))
				{
					attributes.SetAttr("callback_url", connection.GetAttr("CallbackURL"));
				}
				else
				{
					attributes.SetAttr("callback_url", "http://localhost:33333");
				}
			}
			if((AttributeUtil.Sh(connection.GetAttr("OAuthClientId"))) == (false))
			{
				attributes.SetAttr("client_id", connection.GetAttr("OAuthClientId"));
			}
			if((AttributeUtil.Sh(connection.GetAttr("OAuthClientSecret"))) == (false))
			{
				attributes.SetAttr("client_secret", connection.GetAttr("OAuthClientSecret"));
			}
			// refresh_token comes first from the "OAuthRefreshToken" key already on attributes,
			// and only then from the connection's value of the same name.
			if((AttributeUtil.Sh(attributes.GetAttr("OAuthRefreshToken"))) == (false))
			{
				attributes.SetAttr("refresh_token", attributes.GetAttr("OAuthRefreshToken"));
			}
			else 
			{
				if((AttributeUtil.Sh(connection.GetAttr("OAuthRefreshToken"))) == (false))
				{
					attributes.SetAttr("refresh_token", connection.GetAttr("OAuthRefreshToken"));
				}
			}
			if((AttributeUtil.Sh(connection.GetAttr("OAuthAuthorizationURL"))) == (false))
			{
				attributes.SetAttr("authorize_url", connection.GetAttr("OAuthAuthorizationURL"));
			}
			else
			{
				attributes.SetAttr("authorize_url", "https://app.smartsheet.com/b/authorize");
			}
			if((AttributeUtil.Sh(connection.GetAttr("OAuthVersion"))) == (false))
			{
				attributes.SetAttr("version", connection.GetAttr("OAuthVersion"));
			}
			else
			{
				attributes.SetAttr("version", "2.0");
			}
			if((AttributeUtil.Sh(connection.GetAttr("OAuthAccessTokenURL"))) == (false))
			{
				attributes.SetAttr("access_token_url", connection.GetAttr("OAuthAccessTokenURL"));
			}
			else
			{
				attributes.SetAttr("access_token_url", "https://api.smartsheet.com/2.0/token");
			}
			// __httptestfile keeps its own name, unlike the other settings, which are renamed.
			if((AttributeUtil.Sh(connection.GetAttr("__httptestfile"))) == (false))
			{
				attributes.SetAttr("__httptestfile", connection.GetAttr("__httptestfile"));
			}
		}
	}
}

namespace Records
{
	internal class SmartsheetOperationBase
	{
		/// <summary>
		/// Filled by Initialize. requestAttributes is created only while still null, so a node set
		/// before Initialize is kept and built on.
		/// </summary>
		protected internal IDataNode requestAttributes = null;
		protected internal IDataNode connection = null;
		protected internal IDataNode query = null;
		protected internal IOperationContext context = null;
		/// <summary>
		/// Ends with a slash so that an endpoint path or a table name can be appended directly.
		/// </summary>
		public static string BaseUrl = "https://api.smartsheet.com/2.0/";

		public SmartsheetOperationBase()
		{
		}
		
		/// <summary>
		/// Maps a table name, matched through Ao, to a path template. parentOnly cuts it back to
		/// the parent segment: "cells" gives "pages/{page_id}/cells", or "pages/{page_id}/" with
		/// parentOnly. Tables not listed give "", and "merchant" gives a single space.
		/// </summary>
		public static string GetEndpointPath(string table, bool parentOnly)
		{
			string path = default(string);

			if((AttributeUtil.Ao(table, "modifieroptions")) == (true))
			{
				if((parentOnly) == (true))
				{
					path = "modifier-lists/{modifier_list_id}/";
				}
				else
				{
					path = "modifier-lists/{modifier_list_id}/modifier-options";
				}
				return path;
			}
			if((AttributeUtil.Ao(table, "cells")) == (true))
			{
				if((parentOnly) == (true))
				{
					path = "pages/{page_id}/";
				}
				else
				{
					path = "pages/{page_id}/cells";
				}
				return path;
			}
			if((AttributeUtil.Ao(table, "modifierlists")) == (true))
			{
				path = "modifier-lists";
				return path;
			}
			if((AttributeUtil.Ao(table, "bankaccounts")) == (true))
			{
				path = "bank-accounts";
				return path;
			}
			if((AttributeUtil.Ao(table, "itemvariations")) == (true))
			{
				if((parentOnly) == (true))
				{
					path = "items/{item_id}/";
				}
				else
				{
					path = "items/{item_id}/variations";
				}
				return path;
			}
			if((AttributeUtil.Ao(table, "merchant")) == (true))
			{
				path = " ";
			}
			else
			{
				path = "";
			}
			return path;
		}
		
		/// <summary>
		/// The connection and query nodes come from qq with "_connection" and "_query".
		/// context.qw() and requestAttributes then go to cV, and MapAttributes runs only after
		/// that, so the keys it writes are set last.
		/// </summary>
		protected internal void Initialize(IOperationContext context)
		{
			this.context = context;
			
			//initialise variables.
			ILanguageService languageService = ((ILanguageService)context.qf("language.service"));
			
			this.connection = languageService.qq("_connection");
			this.query = languageService.qq("_query");
			if((this.requestAttributes) == (null))
			{
				this.requestAttributes = context.qq();
			}
			AttributeUtil.cV(context.qw(), this.requestAttributes, false);
			OAuthAttributeMapper.MapAttributes(context, this.connection, this.requestAttributes);
		}
		
		protected internal IDataNode[] QueryTable(string table)
		{
			// These keys stay on requestAttributes after the query, so a later request built on
			// the same node also carries them.
			this.requestAttributes.SetAttr("query:table", table);
			this.requestAttributes.SetAttr("sysresults", "TRUE");
			this.requestAttributes.SetAttr("connectionobject", this.connection.GetAttr("connectionobject"));
			
			IDataNode[] columns = default(IDataNode[]);
			columns = this.context.wH(new QueryOperation(), this.requestAttributes);
			return columns;
		}
		
		/// <summary>
		/// Takes each column from QueryTable and reads the input named by its columnname. A column
		/// is written with K under "/json/" plus its lower-cased name only when p reports
		/// isreadonly as false, Sh returns false for the input and the name is not in
		/// excludedColumns. For example, a column "Title" with input "Q3" gives key "/json/title".
		/// </summary>
		protected internal string BuildPostData(string table, ValueList<string> excludedColumns)
		{
			string result = default(string);

			IDataNode[] columns = null;
			columns = this.QueryTable(table);
			
			JsonBuilder json;
			json = new JsonBuilder();
			json.g(false);
			for(int i = 0; i < columns.Length; i++)
			{
				string value = this.context.qE(columns[i].GetAttr("columnname"));
				if(((AttributeUtil.p(columns[i].GetAttr("isreadonly"), false)) == (false)) && ((AttributeUtil.Sh(value)) == (false)))
				{
					string columnName = columns[i].GetAttr("columnname");
					bool excluded = false;
					{
						// A linear, case-sensitive search through excludedColumns; the enumerator
						// is disposed in the finally block even when the search stops early.
						ValueEnumerator<string> enumerator = excludedColumns.d();
						try	{
							while((enumerator.MoveNext()) == (true))
							{
								string current = enumerator.get_Current();
								if((columnName.Equals(current)) == (true))
								{
									excluded = true;
									break;
								}											
							}
						}
						finally
						{
							if((enumerator) != (null))
							{
								((System.IDisposable)enumerator).Dispose();
							}
						}
					}
					if((excluded) == (false))
					{
						string dataType = columns[i].GetAttr("datatype");
						
						// A non-blank other:aggregate replaces the datatype with "aggregate",
						// which changes both the type code and the normalising below.
						string other = columns[i].GetAttr("other:aggregate");
						if((AttributeUtil.Sh(other)) == (false))
						{
							dataType = "aggregate";
						}
						// other:xpath replaces the name only for the JSON key; the exclusion check
						// above has already compared the original columnname.
						other = columns[i].GetAttr("other:xpath");
						if((AttributeUtil.Sh(other)) == (false))
						{
							columnName = columns[i].GetAttr("other:xpath");
						}
						
						int typeCode = 0;
						typeCode = this.MapDataType(dataType);
						
						value = this.NormalizeValue(value, dataType);
						json.K("/json/" + columnName.ToLower(), value, typeCode, false);
					}
				}
			}
			
			string postData = json.ToString();
			result = postData;
			return result;
		}
		
		/// <summary>
		/// Only "boolean" changes the value: it becomes "true" when p with default false returns
		/// true, and "false" otherwise. "aggregate" and every other type pass the value through
		/// unchanged.
		/// </summary>
		protected internal string NormalizeValue(string value, string dataType)
		{
			string result = default(string);

			if((dataType.Equals("aggregate")) == (false))
			{
				if((dataType.Equals("boolean")) == (true))
				{
					if((AttributeUtil.p(value, false)) == (true))
					{
						value = "true";
					}
					else
					{
						value = "false";
					}
				}
			}
			result = value;
			return result;
		}
		
		/// <summary>
		/// Starts from DataTypeCodes.r. "aggregate" gives C, "boolean" gives ciy, and "decimal",
		/// "double", "integer", "long", "datetime" and "date" all give cix. Matching is exact and
		/// case-sensitive, so any other string keeps r.
		/// </summary>
		protected internal int MapDataType(string dataType)
		{
			int result = default(int);

			int typeCode = DataTypeCodes.r;
			
			if((dataType.Equals("aggregate")) == (true))
			{
				typeCode = DataTypeCodes.C;
			}
			else
			{
				if((dataType.Equals("boolean")) == (true))
				{
					typeCode = DataTypeCodes.ciy;
				}
				else
				{
					if(((dataType.Equals("decimal")) == (true)) || ((dataType.Equals("double")) == (true)) || ((dataType.Equals("integer")) == (true)) || ((dataType.Equals("long")) == (true)))
					{
						typeCode = DataTypeCodes.cix;
					}
					else
					{
						if(((dataType.Equals("datetime")) == (true)) || ((dataType.Equals("date")) == (true)))
						{
							typeCode = DataTypeCodes.cix;
						}
					}
				}
			}
			result = typeCode;
			return result;
		}
	}
}

namespace Records
{
	internal class HubspotDeleteOperation : SmartsheetOperationBase, IOperation
	{
		
		public void Execute(IOperationContext context)
		{
			this.Initialize(context);
			// url is set to the empty string before the DELETE is handed to wM with a
			// PagedRequestHandler.
			this.requestAttributes.SetAttr("url", "");
			this.requestAttributes.SetAttr("requesttype", "DELETE");
			this.context.wM(new PagedRequestHandler(), this.requestAttributes);
		}
		
		public string GetDescription()
		{
			LineBuilder builder = default(LineBuilder);
			builder = new LineBuilder();
			// The descriptor declares wildcard inputs and outputs only, with no fixed names.
			builder.Mt("<rsb:info                     desc='Executes a request against Hubspot.'>");
			builder.Mt("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
			builder.Mt("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
			builder.Mt("</rsb:info>");
			string description = default(string);
			description = builder.ToString();
			return description;
		}
	}
}

namespace Records
{
	internal class OAuthOperationDispatcher : SmartsheetOperationBase, IOperation
	{
		
		public void Execute(IOperationContext context)
		{
			this.Initialize(context);
			string operationName = context.qE("operationName");
			// operationName is matched through Ao against three names in turn; any other name runs
			// no command. Each command gets requestAttributes as Initialize left them.
			if((AttributeUtil.Ao(operationName, "GetOAuthAccessToken")) == (true))
			{
				context.wM(new EtradeOAuthCommand(), this.requestAttributes);
			}
			else
			{
				if((AttributeUtil.Ao(operationName, "GetOAuthAuthorizationURL")) == (true))
				{
					context.wM(new OAuthUrlCommand(), this.requestAttributes);
				}
				else
				{
					if((AttributeUtil.Ao(operationName, "RefreshOAuthAccessToken")) == (true))
					{
						context.wM(new OAuthRefreshCommand(), this.requestAttributes);
					}
				}
			}
		}
		
		public string GetDescription()
		{
			string description = default(string);
			// Returns an empty descriptor.
			description = "";
			return description;
		}
	}
}

namespace Records
{
	internal class HubspotCreateOperation : SmartsheetOperationBase, IOperation
	{
		
		public void Execute(IOperationContext context)
		{
			this.Initialize(context);
			string table = this.query.GetAttr("Table");
			
			string url = "";
			ValueList<string> urlColumns = null;
			urlColumns = new ValueList<string>();
			// When Sh returns false for the endpoint template, each column whose lower-cased name
			// appears in braces in it has that placeholder replaced by the column's input and is
			// added to urlColumns. Table "itemvariations" with column "Item_Id" and input "42"
			// gives BaseUrl plus "items/42/variations". Otherwise the url is BaseUrl plus the
			// table name.
			if((AttributeUtil.Sh(SmartsheetOperationBase.GetEndpointPath(table, false))) == (false))
			{
				IDataNode[] columns = null;
				// QueryTable runs here and again inside BuildPostData, so the column query runs
				// twice when a template exists.
				columns = this.QueryTable(table);
				
				string endpointPath = SmartsheetOperationBase.GetEndpointPath(table, false);
				url = SmartsheetOperationBase.BaseUrl + endpointPath;
				IDataNode[] columnList = columns;
				for( int i = 0; i < columnList.Length; i++)
				{
					IDataNode column = columnList[i];
					string placeholder = "{" + column.GetAttr("columnname").ToLower() + "}";
					if((endpointPath.Contains(placeholder)) == (true))
					{
						urlColumns.Add(column.GetAttr("columnname"));
						url = url.Replace(placeholder, this.context.qE(column.GetAttr("columnname")));
					}
				}
			}
			else
			{
				url = SmartsheetOperationBase.BaseUrl + table;
			}
			this.requestAttributes.SetAttr("url", url);
			// urlColumns is passed as the exclusion list, so values already placed in the URL are
			// left out of the JSON body.
			this.requestAttributes.SetAttr("postdata", this.BuildPostData(table, urlColumns));
			this.requestAttributes.SetAttr("requesttype", "POST");
			this.context.wM(new PagedRequestHandler(), this.requestAttributes);
		}
		
		public string GetDescription()
		{
			LineBuilder builder = default(LineBuilder);
			builder = new LineBuilder();
			builder.Mt("<rsb:info                     desc='Executes a request against Hubspot.'>");
			builder.Mt("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
			builder.Mt("<output name='id'             desc='Id of the returned entity.' />");
			builder.Mt("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
			builder.Mt("</rsb:info>");
			string description = default(string);
			description = builder.ToString();
			return description;
		}
	}
}
