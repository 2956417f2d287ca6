/*
 * Turns a filter tree, a list of selected columns and a list of sort terms into the text of three
 * query items (Where, IncludeAttributes, OrderBy). Each column name is mapped to its "other:xPath"
 * value, or to a camel-cased name, using the field list in the query context. A request factory
 * hands out a new forwarding processor. One command probes a connection by running a select
 * against a fixed path under the configured URL, and another passes a connection id to
 * ConnectionManager.R. RestRequestBase holds request settings; its verb helpers set Verb, and
 * sometimes Url, before calling the subclass's PrepareRequest and then ReadResponse, so
 * configuration must be in place before one of them runs.
 */
using System;
using System.IO;

namespace App.Session
{
    /// <summary>
    /// Adds three query items on top of the base class; text it can build for an item wins, and an
    /// empty result falls back to the base class.
    /// </summary>
    internal class SageQueryBuilder : QueryItemBase
    {
        public SageQueryBuilder()
		{
		}

        /// <summary>
        /// The base list's names come first, then Where, IncludeAttributes and OrderBy in that
        /// order.
        /// </summary>
        public override ItemList<string> GetQueryItemNames()
		{
			ItemList<string> l = base.GetQueryItemNames();
			l.Add("Where");
			l.Add("IncludeAttributes");
			l.Add("OrderBy");
			return l;
		}

		/// <summary>
		/// A null or empty text from BuildItemValue means the item was unknown or had nothing to
		/// build, so the base class resolves it instead; for example, Where with no filter tree
		/// yields "" and goes to the base.
		/// </summary>
		public override string ResolveQueryItem(string func, QueryContext context)
		{
			string text = this.BuildItemValue(func, context);
			bool flag = text != null && text.Length > 0;
			string result;
			if (flag)
			{
				result = text;
			}
			else
			{
				result = base.ResolveQueryItem(func, context);
			}
			return result;
		}

		/// <summary>
		/// Picks the item by name via StringUtil.U and builds it from context.S.d(): the filter
		/// tree bdh for Where, the column list g for IncludeAttributes and the sort list bdi for
		/// OrderBy. Each column lookup scans context.l for an entry whose ColumnName matches and
		/// stops at the first hit, so with duplicate ColumnName entries the earliest one wins.
		/// </summary>
		private string BuildItemValue(string name, QueryContext context)
		{
			ItemList<ConnectionInfo> fields = context.l;
			bool flag = global::StringUtil.U(name, "Where");
			string result;
			if (flag)
			{
				TextBuilder where = new TextBuilder();
				// Any null link among S, d() and bdh leaves the Where text empty instead of
				// throwing.
				bool flag2 = context.S != null && context.S.d() != null && context.S.d().bdh != null;
				if (flag2)
				{
					this.AppendFilter(context.S.d().bdh, where, context.H, fields);
				}
				string text = where.ToString();
				// A Where text that StringUtil.hM rejects is not returned here; control falls
				// through to the final "" so the base class handles the item.
				bool flag3 = !StringUtil.hM(text);
				if (flag3)
				{
					result = text;
					return result;
				}
			}
			else
			{
				bool flag4 = global::StringUtil.U(name, "IncludeAttributes");
				if (flag4)
				{
					bool flag5 = context.S != null && context.S.d() != null && context.S.d().g != null;
					if (flag5)
					{
						TextBuilder builder = new TextBuilder();
						ItemList<SelectColumn> g = context.S.d().g;
						// One entry per selected column, with a comma given to the builder before
						// every entry except the first, so three columns give two commas even when
						// an entry turns out empty.
						for (int i = 0; i < g.G(); i++)
						{
							bool flag6 = i > 0;
							if (flag6)
							{
								builder.uy(",");
							}
							// Stays "" when no field's ColumnName matches, so an unmatched column
							// still takes a slot in the list.
							string text2 = "";
							SequenceEnumerator<ConnectionInfo> enumerator = fields.Q();
							try
							{
								while (enumerator.MoveNext())
								{
									ConnectionInfo current = enumerator.Current;
									string text3 = current.MP("ColumnName");
									bool flag7 = global::StringUtil.U(text3, g.N(i).D);
									if (flag7)
									{
										string text4 = StringUtil.N(current.MP("other:xPath"), "");
										text4 = this.ToWildcardPath(text4);
										bool flag8 = text4.Length > 0;
										if (flag8)
										{
											bool flag9 = builder.N(text4) < 0;
											if (flag9)
											{
												text2 = text4;
											}
										}
										else
										{
											// With no xPath the column name is used with its first
											// character lowered, so "Name" starts with 'n'.
											text2 = this.ToCamelCase(text3);
										}
										break;
									}
								}
							}
							finally
							{
								bool flag10 = enumerator != null;
								if (flag10)
								{
									((IDisposable)enumerator).Dispose();
								}
							}
							builder.uy(text2);
						}
						result = builder.ToString();
						return result;
					}
				}
				else
				{
					bool flag11 = global::StringUtil.U(name, "OrderBy");
					if (flag11)
					{
						bool flag12 = context.S != null && context.S.d() != null && context.S.d().bdi != null;
						if (flag12)
						{
							TextBuilder builder2 = new TextBuilder();
							ItemList<ExpressionBinding> bdi = context.S.d().bdi;
							for (int i = 0; i < bdi.G(); i++)
							{
								bool flag13 = i > 0;
								if (flag13)
								{
									builder2.uy(",");
								}
								// The sort term's Text is the column name that is looked up in the
								// field list.
								string text5 = bdi.N(i).Text;
								string text6 = "";
								SequenceEnumerator<ConnectionInfo> enumerator2 = fields.Q();
								try
								{
									while (enumerator2.MoveNext())
									{
										ConnectionInfo current2 = enumerator2.Current;
										string text7 = current2.MP("ColumnName");
										bool flag14 = global::StringUtil.U(text7, text5);
										if (flag14)
										{
											string text8 = StringUtil.N(current2.MP("other:xPath"), "");
											// Sorting on an xPath that contains '/' is rejected
											// with a ConnectorException; a flat xPath is used as
											// the name.
											bool flag15 = text8.Contains("/");
											if (flag15)
											{
												throw new ConnectorException("GaltaLorQueryItemImpl", "Ordering by nested values is not supported: " + text7);
											}
											bool flag16 = text8.Length > 0;
											if (flag16)
											{
												text6 = text8;
											}
											else
											{
												text6 = this.ToCamelCase(text7);
											}
											break;
										}
									}
								}
								finally
								{
									bool flag17 = enumerator2 != null;
									if (flag17)
									{
										((IDisposable)enumerator2).Dispose();
									}
								}
								// Each term is the mapped name, a space and the lower-cased text
								// of the term's Expression; a term with no matching field still
								// contributes the space and direction, with an empty name.
								builder2.uy(text6).uy(" ").uy(bdi.N(i).Expression.ToString().ToLower());
							}
							result = builder2.ToString();
							return result;
						}
					}
				}
			}
			// Reached for unknown item names, for missing context parts and for a Where text that
			// StringUtil.hM rejects.
			result = "";
			return result;
		}

		private string ToWildcardPath(string p)
		{
			bool flag = !StringUtil.hM(p);
			string result;
			if (flag)
			{
				TextBuilder builder = new TextBuilder();
				int num = p.IndexOf("$resources");
				bool flag2 = num > 0;
				if (flag2)
				{
					builder.uy(global::StringUtil.k(p, 0, num - 1));
					builder.uy("/*");
				}
				else
				{
					bool flag3 = p.Contains("/");
					if (flag3)
					{
						num = p.LastIndexOf("/") + 1;
						builder.uy(global::StringUtil.k(p, 0, num - 1));
						builder.uy("/*");
					}
					else
					{
						builder.uy(p);
					}
				}
				result = builder.ToString();
			}
			else
			{
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Writes a filter tree into query by recursion: a LogicalFilter writes its Q side, then an
		/// operator, then its O side, while any other node is written as name, operator and value.
		/// Comparison nodes can write nothing (related-resource names and key columns), so
		/// query.N() is measured around each side to avoid stray operator text. A null node writes
		/// nothing.
		/// </summary>
		private void AppendFilter(FilterNode node, TextBuilder query, ItemList<SelectionItem> records, ItemList<ConnectionInfo> fields)
		{
			bool flag = node == null;
			if (!flag)
			{
				bool flag2 = node is LogicalFilter;
				if (flag2)
				{
					LogicalFilter qw = (LogicalFilter)node;
					// query.N() is read before the left side; if it is unchanged afterwards, the
					// left side wrote nothing and no operator is added.
					int i = query.N();
					this.AppendFilter(qw.Q, query, records, fields);
					bool flag3 = i != query.N();
					if (flag3)
					{
						// The 5 and 4 subtracted below are the lengths of " and " and " or ", and
						// are used with query.E when the text ends in one of them after the nested
						// left side.
						bool flag4 = query.ToString().EndsWith(" and ");
						if (flag4)
						{
							query.E(query.N() - 5);
						}
						else
						{
							bool flag5 = query.ToString().EndsWith(" or ");
							if (flag5)
							{
								query.E(query.N() - 4);
							}
						}
						LogicalOperator op = qw.v;
						// Only And and Or are accepted; any other operator value throws
						// ConnectorException.
						if (op != LogicalOperator.And)
						{
							if (op != LogicalOperator.Or)
							{
								throw new ConnectorException("GaltaLorQueryItemImpl", "Invalid logical operator.  Only the AND operator is supported.");
							}
							query.uy(" or ");
						}
						else
						{
							query.uy(" and ");
						}
					}
					int k = query.N();
					this.AppendFilter(qw.O, query, records, fields);
					// If the right side produced no text, the operator written above is removed
					// again so the filter does not end with a dangling operator.
					if (flag3 && query.N() == k)
					{
						query.E(k - (qw.v == LogicalOperator.Or ? 4 : 5));
					}
				}
				else
				{
					// Any node that is not a LogicalFilter is cast here, so another FilterNode
					// subtype throws InvalidCastException.
					ComparisonFilter qq = (ComparisonFilter)node;
					string text = qq.d.l;
					// Stays "string" when no field matches, so an unknown column gets a
					// double-quoted value.
					string dataType = "string";
					// Comparisons on RelatedResourceType or RelatedResourceUUID write nothing at
					// all, and the LogicalFilter branch then leaves out the operator around them.
					bool flag6 = global::StringUtil.U(text, "RelatedResourceType") || global::StringUtil.U(text, "RelatedResourceUUID");
					if (flag6)
					{
						return;
					}
					SequenceEnumerator<ConnectionInfo> enumerator = fields.Q();
					try
					{
						while (enumerator.MoveNext())
						{
							ConnectionInfo current = enumerator.Current;
							string columnName = current.MP("ColumnName");
							bool flag7 = global::StringUtil.U(columnName, text);
							if (flag7)
							{
								// Key columns, flagged by IsKey through StringUtil.W with false as
								// its fallback argument, are left out of the filter without any
								// text.
								bool flag8 = StringUtil.W(current.MP("IsKey"), false);
								if (flag8)
								{
									return;
								}
								string text2 = StringUtil.N(current.MP("other:xPath"), "");
								// An xPath with '/' is refused as nested; a flat xPath replaces
								// the column name, and otherwise the camel-cased column name does.
								bool flag9 = text2.Contains("/");
								if (flag9)
								{
									throw new ConnectorException("GaltaLorQueryItemImpl", "Filtering using nested values is not supported: " + columnName);
								}
								bool flag10 = text2.Length > 0;
								if (flag10)
								{
									text = text2;
								}
								else
								{
									text = this.ToCamelCase(columnName);
								}
								// DataType is lower-cased, so "DateTime" and "datetime" both
								// select the @ wrapping below.
								dataType = current.MP("DataType").ToLower();
								break;
							}
						}
					}
					finally
					{
						bool flag11 = enumerator != null;
						if (flag11)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
					// Operators map as follows: != to ne, < to lt, <= to le, > to gt, >= to ge and
					// LIKE to like; anything else, including "=", becomes eq. Matching uses
					// Equals, so case matters, and "like" in lower case becomes eq.
					string op = qq.bdt;
					query.uy(text);
					bool flag12 = op.Equals("!=");
					if (flag12)
					{
						query.uy(" ne ");
					}
					else
					{
						bool flag13 = op.Equals("<");
						if (flag13)
						{
							query.uy(" lt ");
						}
						else
						{
							bool flag14 = op.Equals("<=");
							if (flag14)
							{
								query.uy(" le ");
							}
							else
							{
								bool flag15 = op.Equals(">");
								if (flag15)
								{
									query.uy(" gt ");
								}
								else
								{
									bool flag16 = op.Equals(">=");
									if (flag16)
									{
										query.uy(" ge ");
									}
									else
									{
										bool flag17 = op.Equals("LIKE");
										if (flag17)
										{
											query.uy(" like ");
										}
										else
										{
											query.uy(" eq ");
										}
									}
								}
							}
						}
					}
					// The value from FilterValueFormatter.d is wrapped in @ for datetime, in
					// double quotes for string and left bare for other types; for example, a
					// string column with no xPath and "=" yields its camel-cased name, " eq ", and
					// then the quoted value.
					bool flag18 = dataType.Equals("datetime");
					if (flag18)
					{
						query.uy("@").uy(FilterValueFormatter.d(qq, records)).uy("@");
					}
					else
					{
						bool flag19 = dataType.Equals("string");
						if (flag19)
						{
							query.uy("\"").uy(FilterValueFormatter.d(qq, records)).uy("\"");
						}
						else
						{
							query.uy(FilterValueFormatter.d(qq, records));
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns "" for null, a fully lower-cased name for length 0 or 1, and for longer names
		/// the first character lowered by char.ToLower, joined with StringUtil.A(columnName, 1).
		/// </summary>
		protected internal string ToCamelCase(string columnName)
		{
			bool flag = columnName == null;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				bool flag2 = columnName.Length <= 1;
				if (flag2)
				{
					result = columnName.ToLower();
				}
				else
				{
					result = char.ToLower(columnName[0]) + global::StringUtil.A(columnName, 1);
				}
			}
			return result;
		}

		private static string WhereItem = "Where";

		private static string IncludeAttributesItem = "IncludeAttributes";

		private static string OrderByItem = "OrderBy";
	}

    internal sealed class SageRequestFactory : RequestFactoryBase
    {
        public override IRequestProcessor CreateRequestProcessor()
		{
			return new ForwardingOperationProvider();
		}

		public SageRequestFactory()
		{
		}
    }

    internal class TestConnectionCommand : IPrimaryConnector
    {
        /// <summary>
        /// Describes the inputs (URL, User, Password, and AuthScheme with values BASIC, DIGEST and
        /// NONE and default BASIC) and the success output as one info string.
        /// </summary>
        public string GetInfoXml()
		{
			TextBuilder builder = new TextBuilder();
			builder.uy("<rsb:info                     desc='Test the connection to PreEmptive Analytics Workbench.'>");
			builder.uy("<input name='URL'             desc='The URL, including query parameters, to the Sage 50 UK Accounts service.' />");
			builder.uy("<input name='User'            desc='The user who is authenticating to the Sage 50 UK Accounts service.' />");
			builder.uy("<input name='Password'        desc='The password used to authenticate to the Sage 50 UK Accounts service.' />");
			builder.uy("<input name='AuthScheme'      desc='The authorization method to use.' values='BASIC,DIGEST,NONE' default='BASIC' />");
			builder.uy("<output name='success'        desc='Whether the test was successful or not.' />");
			builder.uy("</rsb:info>");
			return builder.ToString();
		}

		/// <summary>
		/// Builds a probe URL from the URL input and runs one select with RepeatElement
		/// "/json/$resources/" on the connection info; the success pair goes to ctx.ee only after
		/// ctx.eK returns without throwing.
		/// </summary>
		public void RunConnectionTest(CommandContext ctx)
		{
			ConnectionInfo info = ctx.HT();
			info.Ma(ctx.Kz());
			ConnectionHelper.L(ctx, info);
			TextBuilder url = new TextBuilder(StringUtil.N(ctx.HJ("URL"), ""));
			// When url.t("/") differs from url.N() - 1, "/" is given to url before the fixed path.
			bool flag = url.t("/") != url.N() - 1;
			if (flag)
			{
				url.uy("/");
			}
			url.uy("tradingAccounts?select=&count=1");
			try
			{
				info.ry("URL", url.ToString());
				info.ry("RepeatElement", "/json/$resources/");
				ctx.eK(new SageUkSelectOperation(), info);
				ctx.ee("success", "true");
				ctx.He();
			}
			catch (Exception ex)
			{
				// Any exception from the probe or the output calls becomes a ConnectorException
				// with "Connection failed" and the original message; the original exception object
				// is not passed on.
				throw new ConnectorException("Connection failed", ex.Message);
			}
		}

		public TestConnectionCommand()
		{
		}
    }

    internal class CloseConnectionCommand : IPrimaryConnector
    {
        public string GetInfoXml()
		{
			string result = "<rsb:info desc='Close the alive http connections.'><input name='connectionid' desc='The connection id.' required='true' /></rsb:info>";
			return result;
		}

		/// <summary>
		/// Passes the connectionid input straight to ConnectionManager.R with no check.
		/// </summary>
		public void CloseConnection(CommandContext ctx)
		{
			string data = ctx.HJ("connectionid");
			ConnectionManager.R(data);
		}

		public CloseConnectionCommand()
		{
		}
    }

    internal abstract class RestRequestBase : RequestBase
    {
        protected internal string Url = null;

        protected internal PairList QueryParameters = new PairList();

        protected internal string[] Fields = null;

        protected internal string[] FormFields = null;

        protected internal string[] HeaderNames = null;

        protected internal string ContentType = null;

        protected internal string Cookies = null;

        protected internal string BodyText = "";

        protected internal string BodyFormat = "";

        protected internal string Accept = "";

        protected internal string UserAgent = "";

        protected internal string ProxyUrl = null;

        /// <summary>
        /// Kept as text, and "false" until changed; this class has no setter for it.
        /// </summary>
        protected internal string AllowAutoRedirect = "false";

        /// <summary>
        /// Stays -1 until SetMaxResponseSize is called, which stores any value without a range
        /// check.
        /// </summary>
        protected internal int MaxResponseSize = -1;

        protected internal string Host = null;

        protected internal string Proxy = null;

        protected internal string UserName = null;

        protected internal string Password = null;

        /// <summary>
        /// Defaults to "auto" here, while SetAuthScheme stores any string without checking it.
        /// </summary>
        protected internal string AuthScheme = "auto";

        protected internal string Realm = null;

        protected internal int ConnectionLimit = -1;

        protected internal string Origin = null;

        protected internal string Referer = null;

        protected internal string Authorization = null;

        protected internal PairList FormParameters = new PairList();

        /// <summary>
        /// Sixty until SetTimeoutSeconds is called; zero or negative values are stored as given.
        /// </summary>
        protected internal int TimeoutSeconds = 60;

        protected internal string MimeType = null;

        protected internal string BodyFilePath = null;

        protected internal string SoapAction = null;

        protected internal string Verb = null;

        protected internal string ResponseFormat = null;

        protected internal byte[] RequestBytes = null;

        protected internal bool KeepAlive = true;

        protected internal PairList ResponseHeaders = new PairList();

        protected internal PairList RequestHeaders = new PairList();

        /// <summary>
        /// Starts as an empty array rather than null.
        /// </summary>
        protected internal byte[] ResponseBytes = new byte[0];

        protected internal byte[] RequestBody = new byte[0];

        protected internal PairList PostParameters = new PairList();

        protected internal string Charset = null;

        protected internal byte[] UploadBytes = null;

        /// <summary>
        /// Once set through SetHttpVersion this holds only "1.0" or "1.1", because that method
        /// refuses other values.
        /// </summary>
        protected internal string HttpVersion = "1.1";

        protected internal string UrlParameterName = "URL";

        protected internal string RemoteAddress = null;

        protected internal bool ValidateCertificate = true;

        protected internal string TextEncoding = "utf-8";

        protected internal string AcceptHeader = null;

        protected internal string CacheControl = "";

        protected internal string ContentEncoding = "";

        protected internal string Callback = null;

        protected internal ClientConfig ClientConfig = null;

        protected internal string SessionId = null;

        protected internal int MaxRedirects = 1;

        protected internal string Identity = null;

        protected internal string Certificate = null;

        protected internal bool UseProxy = false;

        protected internal CommandContext Context;
        /// <summary>
        /// Called by every verb helper after Verb (and Url, for the WithUrl forms and Upload) is
        /// set and before ReadResponse.
        /// </summary>
        protected internal abstract void PrepareRequest();
        public abstract void AddHeader(string name, string value);
        public abstract string GetResponseText();
        public abstract string GetResponseEncoding();
        public abstract int GetStatusCode();
        public abstract string GetStatusText();
        public abstract string ReadResponse();
        public abstract byte[] GetResponseBytes();
        public abstract Stream GetResponseStream();

        public RestRequestBase()
		{
		}

		/// <summary>
		/// Joins each key with "=" and its value passed through StringUtil.hJ, with "&amp;" added
		/// before a pair once builder.N() is above zero. Each value is cast to string, so a
		/// non-string value throws InvalidCastException.
		/// </summary>
		protected internal string BuildQueryString(PairList parameters)
		{
			TextBuilder builder = new TextBuilder();
			KeyEnumerator enumerator = parameters.R();
			while (enumerator.Mn())
			{
				string key = (string)enumerator.Ml();
				bool flag = builder.N() > 0;
				if (flag)
				{
					builder.uy("&");
				}
				builder.uy(key);
				builder.uy("=");
				builder.uy(StringUtil.hJ((string)parameters.F(key)));
			}
			return builder.ToString();
		}

		public void AddPostParameter(string name, string value)
		{
			this.PostParameters.x(name, value);
		}

		public void SetClientConfig(ClientConfig config)
		{
			this.ClientConfig = config;
		}

		public void AddQueryParameter(string name, string value)
		{
			this.QueryParameters.x(name, value);
		}

		/// <summary>
		/// Get, Post, Put, Delete and Head keep the current Url, while the WithUrl forms and Upload
		/// replace it first, so later calls on the same object reuse that URL.
		/// </summary>
		public string Get()
		{
			this.Verb = "get";
			this.PrepareRequest();
			return this.ReadResponse();
		}

		public string GetWithUrl(string url)
		{
			this.Url = url;
			this.Verb = "get";
			this.PrepareRequest();
			return this.ReadResponse();
		}

		public string Post()
		{
			this.Verb = "post";
			this.PrepareRequest();
			return this.ReadResponse();
		}

		public string PostWithUrl(string url)
		{
			this.Url = url;
			this.Verb = "post";
			this.PrepareRequest();
			return this.ReadResponse();
		}

		public string Put()
		{
			this.Verb = "put";
			this.PrepareRequest();
			return this.ReadResponse();
		}

		public string PutWithUrl(string url)
		{
			this.Url = url;
			this.Verb = "put";
			this.PrepareRequest();
			return this.ReadResponse();
		}

		public string Delete()
		{
			this.Verb = "delete";
			this.PrepareRequest();
			return this.ReadResponse();
		}

		public string DeleteWithUrl(string url)
		{
			this.Url = url;
			this.Verb = "delete";
			this.PrepareRequest();
			return this.ReadResponse();
		}

		public string Head()
		{
			this.Verb = "head";
			this.PrepareRequest();
			return this.ReadResponse();
		}

		public string HeadWithUrl(string url)
		{
			this.Url = url;
			this.Verb = "head";
			this.PrepareRequest();
			return this.ReadResponse();
		}

		public string Upload(string url)
		{
			this.Url = url;
			this.Verb = "upload";
			this.PrepareRequest();
			return this.ReadResponse();
		}

		/// <summary>
		/// Clears the query, field, form, body path and post inputs so the object can be reused;
		/// URL, headers, credentials, body text and response data are kept.
		/// </summary>
		public void ResetRequest()
		{
			this.QueryParameters = new PairList();
			this.Fields = null;
			this.FormFields = null;
			this.FormParameters = new PairList();
			this.BodyFilePath = null;
			this.PostParameters = new PairList();
		}

		public PairList GetResponseHeaders()
		{
			return this.ResponseHeaders;
		}

		public PairList GetRequestHeaders()
		{
			return this.RequestHeaders;
		}

		public string GetCacheControl()
		{
			return this.CacheControl;
		}

		public string GetContentEncoding()
		{
			return this.ContentEncoding;
		}

		public string GetHttpVersion()
		{
			return this.HttpVersion;
		}

		/// <summary>
		/// null or "1.1" give "1.1", and "1.0" or "1" give "1.0"; any other text, such as "2",
		/// throws ProcessingException and leaves HttpVersion unchanged.
		/// </summary>
		public void SetHttpVersion(string httpProtocolVersion)
		{
			bool flag = httpProtocolVersion == null;
			if (flag)
			{
				this.HttpVersion = "1.1";
			}
			else
			{
				bool flag2 = httpProtocolVersion.Equals("1.0") || httpProtocolVersion.Equals("1");
				if (flag2)
				{
					this.HttpVersion = "1.0";
				}
				else
				{
					bool flag3 = httpProtocolVersion.Equals("1.1");
					if (flag3)
					{
						this.HttpVersion = "1.1";
					}
					else
					{
						throw new ProcessingException("Unknown HTTP Protocol version: " + httpProtocolVersion);
					}
				}
			}
		}

		public string GetUrl()
		{
			return this.Url;
		}

		public void SetUrl(string url)
		{
			this.Url = url;
		}

		public void SetQueryParameters(PairList parameters)
		{
			this.QueryParameters = parameters;
		}

		public PairList GetQueryParameters()
		{
			return this.QueryParameters;
		}

		public string GetContentType()
		{
			return this.ContentType;
		}

		public void SetContentType(string contentType)
		{
			this.ContentType = contentType;
		}

		public string GetCookies()
		{
			return this.Cookies;
		}

		public void SetCookies(string cookies)
		{
			this.Cookies = cookies;
		}

		public string GetBodyText()
		{
			return this.BodyText;
		}

		public void SetBodyText(string data)
		{
			this.BodyText = data;
		}

		public string GetProxyUrl()
		{
			return this.ProxyUrl;
		}

		public void SetProxyUrl(string url)
		{
			this.ProxyUrl = url;
		}

		public void SetMaxResponseSize(int maxSize)
		{
			this.MaxResponseSize = maxSize;
		}

		public int GetMaxResponseSize()
		{
			return this.MaxResponseSize;
		}

		public void SetHost(string host)
		{
			this.Host = host;
		}

		public string GetHost()
		{
			return this.Host;
		}

		public void SetProxy(string proxy)
		{
			this.Proxy = proxy;
		}

		public string GetProxy()
		{
			return this.Proxy;
		}

		public void SetUserName(string userName)
		{
			this.UserName = userName;
		}

		public string GetUserName()
		{
			return this.UserName;
		}

		public void SetPassword(string password)
		{
			this.Password = password;
		}

		public string GetPassword()
		{
			return this.Password;
		}

		public void SetAuthScheme(string authScheme)
		{
			this.AuthScheme = authScheme;
		}

		public string GetAuthScheme()
		{
			return this.AuthScheme;
		}

		public void SetRealm(string realm)
		{
			this.Realm = realm;
		}

		public string GetRealm()
		{
			return this.Realm;
		}

		public void SetConnectionLimit(int limit)
		{
			this.ConnectionLimit = limit;
		}

		public int GetConnectionLimit()
		{
			return this.ConnectionLimit;
		}

		public void SetOrigin(string origin)
		{
			this.Origin = origin;
		}

		public string GetOrigin()
		{
			return this.Origin;
		}

		public void SetReferer(string referer)
		{
			this.Referer = referer;
		}

		public string GetReferer()
		{
			return this.Referer;
		}

		public string GetAuthorization()
		{
			return this.Authorization;
		}

		public void SetAuthorization(string authorization)
		{
			this.Authorization = authorization;
		}

		public PairList GetFormParameters()
		{
			return this.FormParameters;
		}

		public void SetFormParameters(PairList parameters)
		{
			this.FormParameters = parameters;
		}

		public void AddFormParameter(string name, string value)
		{
			this.FormParameters.x(name, value);
		}

		public int GetTimeoutSeconds()
		{
			return this.TimeoutSeconds;
		}

		public void SetTimeoutSeconds(int timeoutSeconds)
		{
			this.TimeoutSeconds = timeoutSeconds;
		}

		public string GetMimeType()
		{
			return this.MimeType;
		}

		public string GetBodyFilePath()
		{
			return this.BodyFilePath;
		}

		public void SetBody(string postData)
		{
			this.SetBodyFilePath(postData);
		}

		/// <summary>
		/// Post parameters are encoded as a query string only when no body path is set and
		/// PostParameters.W() is above zero; otherwise BodyFilePath is returned, which may be null.
		/// </summary>
		public string GetBody()
		{
			bool flag = (this.BodyFilePath == null || this.BodyFilePath.Equals("")) && this.PostParameters.W() > 0;
			string result;
			if (flag)
			{
				result = this.BuildQueryString(this.PostParameters);
			}
			else
			{
				result = this.BodyFilePath;
			}
			return result;
		}

		public void SetBodyFilePath(string input)
		{
			bool flag = !StringUtil.hM(input);
			if (flag)
			{
				bool flag2 = input.StartsWith("file://");
				if (flag2)
				{
					this.BodyFilePath = StringUtil.o(global::StringUtil.A(input, "file://".Length));
				}
				else
				{
					this.BodyFilePath = input;
				}
			}
		}

		public void SetSoapAction(string soapAction)
		{
			this.SoapAction = soapAction;
		}

		public string GetSoapAction()
		{
			return this.SoapAction;
		}

		public bool IsKeepAlive()
		{
			return this.KeepAlive;
		}

		public void SetKeepAlive(bool keepAlive)
		{
			this.KeepAlive = keepAlive;
		}

		public string GetAcceptHeader()
		{
			return this.AcceptHeader;
		}

		public void SetAcceptHeader(string input)
		{
			this.AcceptHeader = input;
		}
    }
}
