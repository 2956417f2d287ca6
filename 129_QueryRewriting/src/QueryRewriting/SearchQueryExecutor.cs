using System;

namespace QueryRewriting
{
	/// <summary>
	/// Runs searches against the service's REST endpoint and updates stored objects. </summary>
	internal class SearchQueryExecutor : QueryExecutorBase
	{
		protected internal int MatchCount;
		protected internal int PageSize;
		protected internal SplunkQueryTranslator searchBuilder;

		/// <summary>
		/// Called to setup all of the instance variables for this class. </summary>
		public override void Initialize(OAuthContext parent)
		{
			string[] tempStaticEdf = new string[]{ "/json/messages/[]/text", "messages/msg", "/response/message/msg" };
			ErrorMessagePaths = tempStaticEdf;
			base.Initialize(parent);
			PageSize = Compare.se(this.connectionSettings.XD("PageSize"), 5000);

			this.IsStreaming = Compare.st(this.connectionSettings.XD(AuthConfig.UseJobsKey), false);
			this.BaseUrl = this.connectionSettings.XD("url");

			this.IsCompressed = Compare.st(this.connectionSettings.XD(AuthConfig.IncludeInternalFieldsKey), false);
			this.connectionSettings.aC("baseurl", this.BaseUrl);

			this.PrepareSearch();

		}

		/// <summary>
		/// Begin filling in private instance variables and any connection related prerequisites. </summary>
		private void PrepareSearch()
		{

			this.connectionSettings.aC("authscheme", Compare.sV(this.connection.ET(TT.S), "Basic"));

			if (!(this.QueryStatement == null || this.QueryStatement.c()))
			{
				SplunkQueryTranslator tempVar = new SplunkQueryTranslator(this.QueryStatement.H(), this.QueryStatement.A());
				tempVar.SetLogger(this.connection.ET());
				tempVar.SetKeepAllFields(this.IsCompressed);
				this.searchBuilder = tempVar;
				this.writer = this.searchBuilder;

				if (!this.IsSupportedStatement(this.QueryStatement.A()))
				{
					throw ErrorFactory2.Create("Invalid Statement", "'{0}' statement is not supported.", new object[0]);
				}

				this.TableName = this.QueryStatement.H().s();
				this.requestContext.aD("tablename", this.TableName);

				this.diagnostics = OperationHelper.L(this.requestContext, this.TableName);
				this.searchBuilder.SetFieldCatalog(this.diagnostics);
				this.searchBuilder.SetSettings(OperationHelper.I(this.requestContext, this.TableName, true));
				this.searchBuilder.SetRawMode(Compare.st(this.connectionSettings.XD("isSubTable"), false));

				this.IsEnabled = this.searchBuilder.IsDataModelSearch();

			}
			ParameterAliases.c("search", "qualifiedSearch");
			ParameterAliases.c("earliest_time", "dispatch.earliest_time");
			ParameterAliases.c("latest_time", "dispatch.latest_time");

		}

		/// <summary>
		/// Rewrite the search if it is not in the correct format to execute well. </summary>
		/// <param name="search">     The original search string. </param>
		/// <returns> The qualified search string. </returns>
		public static string NormalizeSearchTerms(string search)
		{
			SqlBuilder returnValue = new SqlBuilder();

			Cursor<string> partsOfSearch = TextHelpers.SplitPipeList(search).H();
			try
			{
				while (partsOfSearch.MoveNext())
				{
					string part = partsOfSearch.Current;
					if (IsComplex(part))
					{
						break;
					}
					else if (!ContainsMacro(part))
					{
						returnValue.XX(part).XX("|");
					}
					else
					{
						string newPart = RewritePart(part);
						if (!IsSingleTerm(newPart))
						{
							returnValue.XX(newPart).XX(" |");
						}
					}
				}
			}
			finally
			{
				IDisposable disposable = partsOfSearch as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}

			if (returnValue.k() == 0)
			{
				throw new ConnectorException("ProviderCore", "Possible malformed search query: " + search);
			}
			returnValue.G(returnValue.k() - 1, returnValue.k());
			return returnValue.ToString();
		}

		/// <summary>
		/// Returns true if search part is complex. </summary>
		/// <param name="search">     The original search string part. </param>
		/// <returns> True if quotes or brackets are unbalanced. </returns>
		private static bool IsComplex(string search)
		{
			int leftBracketCount = 0;
			int rightBracketCount = 0;
			int doubleQuoteCount = 0;
			for (int i = 0; i < search.Length; i++)
			{
				if (search[i] == '[')
				{
					leftBracketCount++;
				}
				else if (search[i] == ']')
				{
					rightBracketCount++;
				}
				else if (search[i] == '"')
				{
					doubleQuoteCount++;
				}
			}
			return doubleQuoteCount % 2 != 0 || leftBracketCount != rightBracketCount;
		}

		/// <summary>
		/// Returns true if macro exists in search part. </summary>
		private static bool ContainsMacro(string search)
		{
			return TextHelpers.HasMatch(search, "\\$[a-zA-Z0-9-_]+?\\$");
		}

		/// <summary>
		/// Rewrite the search part into a well formed string. </summary>
		/// <param name="search">     The original search string part. </param>
		/// <returns> The qualified search string part. </returns>
		private static string RewritePart(string search)
		{
			if (Compare.oC(search, "AND", false) || Compare.oC(search, "OR", false))
			{
				string[] parts = Compare.wt(search, "|");
				if (parts == null)
				{
					return search;
				}
				//convert to list
				CacheList<string> searchParts = Compare.lS(parts);
				//remove macro parts
				for (int i = 0; i < searchParts.Yq(); i++)
				{
					string part = searchParts.ai(i);
					if (Compare.oC(part, "$", false))
					{
						searchParts.Remove(part);
						i--;
					}
				}
				return JoinPipeParts(searchParts);
			}
			CacheList<string> partsList = new CacheList<string>();
			SqlBuilder str = new SqlBuilder();
			bool inQuote = false;
			bool keepNextChar = false;
			//go through this char by char
			for (int i = 0; i < search.Length; i++)
			{
				char c = search[i];
				//check for continued char
				if (c == '\\' || keepNextChar)
				{
					if (keepNextChar)
					{
						keepNextChar = false;
					}
					else
					{
						keepNextChar = true;
					}
					str.XX(c);
				}
				else if (c == '"') //check for quoting
				{
					inQuote = !inQuote;
					str.XX(c);
				}
				else if (!inQuote && c == '$' && i > 0 && search[i - 1] == '=') //check for macro
				{
					str = new SqlBuilder();
					do
					{
						i++;
					}
					while (i < search.Length - 1 && search[i] != '$');
				}
				else if (c == ' ' && !inQuote) //check for spaces
				{
					string strPart = str.ToString();
					if (!Compare.yO(strPart))
					{
						partsList.Add(strPart);
					}
					str = new SqlBuilder();
				}
				else
				{
					str.XX(c);
				}
			}
			string last = str.ToString();
			if (last.Length > 0)
			{
				partsList.Add(last.Trim());
			}

			return JoinParts(partsList);
		}

		/// <summary>
		/// Build the search string part by part. </summary>
		/// <param name="parts">     The list of strings that make up the search. </param>
		/// <returns> The search string. </returns>
		private static string JoinParts(CacheList<string> parts)
		{
			SqlBuilder field = new SqlBuilder();
			for (int i = 0; i < parts.Yq(); i++)
			{
				string part = parts.ai(i);
				field.XX(part);
				if (!part.Equals(",") && !part.Equals("_") && !part.Equals("=") && i < parts.Yq() - 1 && !parts.ai(i + 1).Equals("="))
				{
					field.XX(" ");
				}
			}
			return field.ToString();
		}

		/// <summary>
		/// Joins the search parts with pipes. </summary>
		/// <param name="parts">     The list of strings that make up the search. </param>
		/// <returns> The search string. </returns>
		private static string JoinPipeParts(CacheList<string> parts)
		{
			string finalString = "";
			for (int i = 0; i < parts.Yq(); i++)
			{
				finalString += parts.ai(i) + "|";
			}
			return Compare.yO(finalString) ? "" : StringUtil.r(finalString, 0, finalString.Length - 1);
		}

		/// <summary>
		/// Returns true if the search part holds at most one term. </summary>
		private static bool IsSingleTerm(string search)
		{
			return Compare.wt(search, " ").Length <= 1;
		}

		/// <summary>
		/// Builds a URL encoded query string from the parameters, rewriting a search that holds macros. </summary>
		/// <param name="instance">     The parameters. </param>
		/// <returns> The encoded query string. </returns>
		public static string BuildQueryString(ParameterMap instance)
		{
			SqlBuilder queryParams = new SqlBuilder();
			String enc;
			foreach (string key in Compare.m(instance, true))
			{

				if (queryParams.k() > 0)
				{
					queryParams.XX("&");
				}
				if (StringUtil.Yq(key, "search") && ContainsMacro((string)instance.k(key)))
				{
					instance.F(key, NormalizeSearchTerms((string)instance.k(key)));

				}
				enc = Compare.sz((string)instance.k(key), true).Replace("%20", "+");
				queryParams.XX(key).XX("=").XX(enc);
			}
			return queryParams.ToString();
		}

		/// <summary>
		/// Creates the authentication settings and the response reader. </summary>
		public override void CreateComponents()
		{
			base.Authenticator = new AuthConfig();
			base.TypeRegistry = new ResponseReader2();
		}

		/// <summary>
		/// Fetches the stored objects, applies the statement's column values and returns the updated document. </summary>
		public string UpdateObjects(string id)
		{
			OAuthSettings[] resp = this.FetchEntry(id);

			string sJsonEntry = resp[0].XD("response");

			CacheList<SplunkQueryTranslator.FieldMapping> cols = this.searchBuilder.GetFieldMappings();
			ParseHandler xpather = new ParseHandler();
			TrackedList<ElementNode> xml = new TrackedList<ElementNode>();
			TrackedList<ElementNode> documentElement = xpather.Parse("/json", "json", sJsonEntry, true);

			this.MatchCount = 0;
			string keyVal = this.searchBuilder.GetLastFieldPath();
			int keyLocation = this.FindObjectIndex(documentElement, keyVal, 0);

			if (ColumnKind.UPDATE.Equals(QueryStatement.A()) && keyLocation == -1 && !Compare.yO(keyVal))
			{
				throw ErrorFactory2.Create(TT.Ea, "Id '{0}' does not exist in {1}", new object[] { searchBuilder.GetLastFieldPath(), this.TableName });
			}
			if (ColumnKind.INSERT.Equals(QueryStatement.A()))
			{
				keyLocation = MatchCount;
			}
			if (ColumnKind.DELETE.Equals(QueryStatement.A()))
			{
				if (keyLocation > -1)
				{
					ResultTreeHelper.FindMatchingNodes(documentElement.y(0).Children.y(4).Children, "[" + keyLocation + "]", new string[0], new string[0]);
				}
				else
				{
					throw ErrorFactory2.Create("", "Object does not exist", new object[0]);
				}
			}

			for (int i = 0; i < cols.Yq(); i++)
			{
				SplunkQueryTranslator.FieldMapping col = cols.ai(i);
				Column fieldColumn = col.Binding.K;
				string current = !Compare.yO(fieldColumn.BY("other:internalname")) ? fieldColumn.BY("other:internalname") : col.Key;

				if (current.Contains("objects/"))
				{
					if (keyLocation > -1)
					{
						current = Compare.Pv(current, "objects/", "objects/[" + keyLocation + "]/");
					}
					else
					{
						throw ErrorFactory2.Create("", "Specify which object to update", new object[0]);
					}
				}

				ResultTreeHelper.AddPath(xml, Compare.Pq(("/json/" + current), true, "/"), IdentifierUtils.H(fieldColumn.n()), col.Binding.Rg(), GetValueKind(fieldColumn.n()), false, false, false);
			}
			ResultTreeHelper.MergeNodes(documentElement, xml, 1);

			string xmlValue = ResultTreeHelper.Serialize(documentElement, false);

			return xmlValue;
		}

		private int GetValueKind(int type)
		{
			switch (type)
			{
			case 16:
				return 2;
			case 7:
			case 8:
			case 11:
			case 12:
			case 15:
				return 3;
			case 3:
				return 4;
			default:
				return -1;
			}
		}

		private int FindObjectIndex(TrackedList<ElementNode> elements, string value, int count)
		{
			TrackedList<ElementNode> children = elements.y(0).Children;
			int k = -1;

			for (int i = 0;i < children.s();i++)
			{
				if (children.y(i).Children.s() > 0)
				{
					TrackedList<ElementNode> child = new TrackedList<ElementNode>();
					child.Add(children.y(i));
					k = FindObjectIndex(child, value, i);
					if (k != -1)
					{
						break;
					}
				}
				else if (Compare.sm(children.y(i).Name, "objectName"))
				{
					MatchCount++;
					if (Compare.sm(children.y(i).Text, value))
					{
						return count;
					}
				}
			}

			return k;
		}

		private OAuthSettings[] FetchEntry(string s)
		{
			OAuthSettings tmpIn = this.requestContext.gE();
			Compare.PZ(this.connectionSettings, tmpIn, false);

			this.HttpMethod = "get";

			RequestUrl = BaseUrl + s + "?output_mode=json";

			tmpIn.aC("repeatelementXPath", "/json/entry/content/");
			tmpIn.aC("subrepeatElementXpath", "/json/objects");
			tmpIn.aC("ISSUBTABLEUPDATE", "true");

			PrepareRequest();
			OAuthSettings[] retVal = ExecuteOperation(TypeRegistry, tmpIn, operationSettings);

			if (retVal.Length == 0)
			{
				throw ErrorFactory2.Create("500", "Schema could not be retrieved for '{0}'", new object[0]);
			}

			return retVal;
		}

		/// <summary>
		/// Sets up the URL and http method of the request.
		/// </summary>
		public void PrepareRequest()
		{
			TypeRegistry = new ResponseReader2();

			operationSettings = new iUf();
			operationSettings.Ol(RequestUrl);
			operationSettings.k(this.HttpMethod);
		}

		protected internal ParameterMap Parameters = null;

		protected internal bool IsEnabled = true;

		protected internal bool IsStreaming = false;
		protected internal bool IsCompressed = false;

		/// <summary>
		/// DateTime format occasionally used in search queries. </summary>
		public static readonly object DateFormat = "%Y-%m-%d %H:%M:%S.%3N%z";
		/// <summary>
		/// The number of entries to return per call.
		/// </summary>
		public static readonly int DefaultPageSize = 50;

		public static readonly KeyedMap<string, string> ParameterAliases = new KeyedMap<string, string>();
	}
}
