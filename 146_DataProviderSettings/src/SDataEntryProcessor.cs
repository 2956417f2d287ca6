/*
 * Turns one parsed statement into SData REST calls. Execute reads the connection settings and the
 * Resource name, derives the entity name, loads the column schema and per-column metadata, then
 * branches on the statement kind. A select becomes a URL with select, where, include, startIndex,
 * count and orderBy parameters plus JSON response mappings. An insert, update or delete becomes a
 * list of XPath/value pairs under /entry/sdata:payload and a URL that carries the key. Results
 * come back through AddItem, and the shared fields filled in Execute (column lists, maps,
 * StartIndex, IsUpdateUrlRequest) are read by every later helper, so Execute must run first.
 */
using System;
using System.Data;
using System.Data.Common;

namespace DataProviderSettings
{
	/// <summary>
	/// Passes itself as the handler argument to Dispatcher.IB and to XmlPathWriter, so one instance
	/// holds all the state for a single statement.
	/// </summary>
	internal class SDataEntryProcessor : IPathProvider, IHandler
	{
		/// <summary>
		/// Set from the tree given to Execute; it supplies fresh request trees and issues every
		/// request this class sends.
		/// </summary>
		protected internal IEntryTree Dispatcher;
		/// <summary>
		/// Working request tree built from the dispatcher; URL, Operation and the field entries are
		/// written into it before each dispatch.
		/// </summary>
		protected internal IValueTree Request = null;
		protected internal string ResourceName;
		/// <summary>
		/// Contact name parts that an update does not set, mapped to the values read back during
		/// the update-URL lookup; RetrieveUpdateUrl adds the keys, AddItem fills them and
		/// AddCurrentValues resends them.
		/// </summary>
		private KeyValueMap<string, string> CurrentValues = new KeyValueMap<string, string>();
		protected internal string EntityName;
		protected internal string RepeatElementPath;
		protected internal string SubRepeatElementPath;
		protected internal ColumnInfo[] Columns;
		protected internal IValueTree Arguments;
		protected internal ActionType Action;
		protected internal ParsedStatement Query;
		protected internal SageConnection Connection;
		protected internal string KeyName = ""; // Name of UUID Column
		/// <summary>
		/// DateColumns and TimeColumns are filled from schema type codes in InitializeColumnInfo
		/// and reformatted in each row by AddItem.
		/// </summary>
		protected internal ItemList<string> ArrayColumns = new ItemList<string>();
		protected internal ItemList<string> DateColumns = new ItemList<string>();
		protected internal ItemList<string> TimeColumns = new ItemList<string>();
		/// <summary>
		/// XPathByColumn and ColPrefixByColumn are keyed by lowercased column name, while
		/// RequiredIfPresentByColumn keeps the original casing.
		/// </summary>
		protected internal KeyValueMap<string, string> XPathByColumn = new KeyValueMap<string, string>();
		protected internal KeyValueMap<string, string> RequiredIfPresentByColumn = new KeyValueMap<string, string>();
		protected internal KeyValueMap<string, string> ColPrefixByColumn = new KeyValueMap<string, string>();
		/// <summary>
		/// Counts the rows delivered so far; on a later page it is seeded from the first part of
		/// rows@next.
		/// </summary>
		protected internal int StartIndex = 0;
		/// <summary>
		/// A value of -1 means no row cap; it is replaced only when MaxOutputItems is present on a
		/// select.
		/// </summary>
		protected internal int TotalResults = -1;
		/// <summary>
		/// True only while RetrieveUpdateUrl's lookup is being dispatched, so that AddItem treats
		/// the items it receives as URL data rather than rows.
		/// </summary>
		protected internal bool IsUpdateUrlRequest = false;
		protected internal string ModifyUrl = "";
		/// <summary>
		/// Filled lazily by LoadAggregateInfos on the first insert that needs it.
		/// </summary>
		protected internal AggregateInfoList AggregateInfos = new AggregateInfoList();
		protected internal ColumnIndexLookup Schema;

		#region Initialization

		/// <summary>
		/// Always returns null.
		/// </summary>
		public string GetDescription()
		{
			string description = null;

			return description;
		} // GetDescription

		public void Execute(IEntryTree tree)
		{
			// Dispatcher and Request must be set before anything else, because every later step
			// reads settings through Request.
			Dispatcher = tree;
			Request = Dispatcher.PU();
			Request.tt(Dispatcher.PI());
			ConnectionConfig.ApplyConnectionSettings(Dispatcher, Request);
			Connection = (SageConnection)tree.tI("connection");
			Query = (ParsedStatement)Dispatcher.tI("query");

			IValueTree request;

			request = Request;
			StringUtil.V(request, new string[] {"/diagnosis/sdata:sdataCode"}, new string[] {"/diagnosis/sdata:message"}, null, null, null, null, null, "xml");
			string startIndex = "";
			// rows@next holds "rowCount|startIndex" as written by AddItem for the previous page;
			// for example "10|11" resumes StartIndex at 10 and sends 11 as the startIndex
			// parameter.
			if (!StringUtil.Qk(Request.tH("rows@next")))
			{
				string[] next = StringUtil.mI(Request.tH("rows@next"), "|");
				StartIndex = StringUtil.nm(next[0], 0);
				startIndex = next[1];
			}

			// Get Query Action
			Action = Query.GetKind();

			// Get SData Resource Name
			ResourceName = StringUtil.nL(Request.tH("Resource"), "");
			// Throws when the Resource setting fails the StringUtil.Qk test; the singular-name
			// step below needs a non-empty name, because Substring with a length of -1 would
			// throw.
			if (!StringUtil.Qk(ResourceName) == false)
			{
				throw ErrorFactory.T("500", "Resource must be set.");
			}

			// The entity name is a naive singular: "Opportunities" becomes "Opportunity" and
			// "Contacts" becomes "Contact". It is used in payload paths and in the uuid response
			// path.
			if (ResourceName.EndsWith("ies"))
			{
				EntityName = ResourceName.Substring(0, ResourceName.Length - 3) + "y";
			}
			else
			{
				EntityName = ResourceName.Substring(0, ResourceName.Length - 1);
			}

			// Proceed with Default Repeat Element or User-Defined Repeat Element
			RepeatElementPath = StringUtil.nL(Request.tH("RepeatElement"), "/json/$resources/");
			// Writes the chosen path back, so the default "/json/$resources/" is also visible to
			// the response operation.
			Request.ga("RepeatElement", RepeatElementPath);
			SubRepeatElementPath = StringUtil.nL(Request.tH("SubRepeatElement"), "");

			// The schema comes from the statement's table; Columns must be set here before
			// InitializeColumnInfo and AddResponsePaths read it.
			Schema = ConfigFlags.W(tree, Query.GetStatement().G());
			Columns = Schema.L();
			GetSupportedColumns();

			// The builder produces the select, filter and order-by text, the select roots, the
			// filter values for joins and the bindings used by the update branch.
			SDataQueryBuilder builder = new SDataQueryBuilder(Schema, Query.GetStatement(), Query.GetKind());
			builder.BuildForOperation();

			// Fills KeyName, the date and time lists and the xPath, colPrefix and
			// requiredIfPresent maps that all four branches depend on.
			this.InitializeColumnInfo();

			KeyValueMap<string, string> parameters = new KeyValueMap<string, string>();

			// Get to Building the URL
			KeyBuilder url = new KeyBuilder(StringUtil.nL(Request.tH("URL"), ""));

			// Add Slash to End of URL if Needed
			if (url.p("/") != url.L() - 1)
			{
				url.PC("/");
			}

			// Add Resource to URL
			url.PC(ResourceName);

			// Query Results

			// On Select, Get Limit From Query, Add to PageSize Parameter if Smaller
			if (Action == ActionType.Select)
			{
				// The statement's limit value is copied into MaxOutputItems.
				string limit = StringUtil.nL(StringUtil.QB(Query.AsSelectModel().n()), "");
				if (!StringUtil.Qk(limit))
				{
					Request.ga("MaxOutputItems", StringUtil.nL(limit, ""));
				}

				// If MaxOutputItems Is Set, Reduce PageSize to the Remaining Rows
				if (!StringUtil.Qk(Request.tH("MaxOutputItems")))
				{
					TotalResults = Query.AsSelectModel().n();
					// Shrinks PageSize to the rows still allowed. For example, TotalResults 25,
					// StartIndex 20 and PageSize 10 give 5 < 10, so PageSize becomes 5. A PageSize
					// that cannot be read as a number counts as -1, so it is never reduced.
					if ((TotalResults > 0) && ((TotalResults - StartIndex) < StringUtil.nm(Request.tH("PageSize"), -1)))
					{
						Request.ga("PageSize", StringUtil.QB(TotalResults - StartIndex));
					}
				}

				// Get JSON Field Paths
				AddResponsePaths(Request);

				// Build Include Parameter
				string include = "";
				// When the builder fetches all fields, the Include setting passes through
				// unchanged.
				if (builder.FetchAllFields == true)
				{
					include = StringUtil.nL(Request.tH("Include"), "");
				}
				else
				{
					// Otherwise only the requested includes that equal a select root are kept, in
					// root order. For example, Include "notes,phones,addresses" with roots
					// {phones, addresses} gives "phones,addresses". A root requested twice appears
					// twice.
					string[] requested = StringUtil.mI(StringUtil.nL(Request.tH("Include"), ""), ",");
					ItemEnumerator<string> roots = builder.GetSelectRoots().k();
					try
					{
						while (roots.MoveNext())
						{
							string root = roots.Current;
							for (int i = 0; i < requested.Length; i++)
							{
								if (requested[i].Equals(root))
								{
									if (include.Length > 0)
									{
										include += ",";
									}
									include += root;
								}
							} // i
						}
					}
					finally
					{
						if (roots != null)
						{
							((System.IDisposable)roots).Dispose();
						}
					}
				}

				// Add Relevant Query Parameters
				parameters.L("select", builder.GetSelectClause());
				parameters.L("where", builder.GetFilterText());
				parameters.L("include", include);
				parameters.L("startIndex", StringUtil.nL(startIndex, ""));
				parameters.L("count", StringUtil.nL(Request.tH("PageSize"), ""));
				parameters.L("orderBy", builder.GetOrderByClause());

				string queryString = BuildQueryString(parameters);

				// Build URL for each URL Parameter (if this results from a join)
				if (builder.GetFilterValues().sB() > 0)
				{
					// For a join, baseUrl captures the resource URL before the loop. Each filter
					// value then gets its own URL of the form base('value')?query and its own
					// dispatch through the same Request and handler.
					string baseUrl = url.ToString();
					ItemEnumerator<string> filterValues = builder.GetFilterValues().k();
					try
					{
						while (filterValues.MoveNext())
						{
							string filterValue = filterValues.Current;
							url.u(0);
							url.PC(baseUrl);
							url.PC("('").PC(filterValue).PC("')");
							url.PC("?").PC(queryString);
							Request.ga("URL", url.ToString());

							Dispatcher.IB(new JsonResponseOperation(), Request, this);
						}
					}
					finally
					{
						if (filterValues != null)
						{
							((System.IDisposable)filterValues).Dispose();
						}
					}
				}
				else
				{
					url.PC("?").PC(queryString);
					Request.ga("URL", url.ToString());

					Dispatcher.IB(new JsonResponseOperation(), Request, this);
				}
			}

			// Insert
			else if (Action == ActionType.Insert)
			{
				// An insert sends only the statement's columns plus any aggregate child rows. The
				// uuid attribute of the created entry is mapped back to a result attribute named
				// after KeyName.
				AddRequestFields(Request, Query.AsQueryStatement().se());

				Request.ga("URL", url.ToString());
				Request.ga("Operation", "INSERT");
				Request.ga("XMLResponsePath#", "/entry/payload/" + EntityName + "@uuid");
				Request.ga("XMLResponseAttrName#", KeyName);

				Dispatcher.IB(new EntryProcessor(new SendRequestOperation()), Request, this);
			}

			// Update
			else if (Action == ActionType.Update)
			{
				// The key is read from the statement's entity link under the KeyName column; an
				// update without it throws before any request is sent.
				string key = StringUtil.nL(ConfigFlags.LD((EntityLink)Query.AsProcedureModel().sQ(), KeyName), "");
				if (!StringUtil.Qk(key) == false)
				{
					throw ErrorFactory.Yj("500", "{0} must be set.", new string[] {KeyName});
				}

				// Order matters. RetrieveUpdateUrl must fill ModifyUrl and CurrentValues first.
				// Then the preserved name parts, the statement's columns and finally the builder's
				// bindings are added as field pairs in that sequence.
				RetrieveUpdateUrl(Request, url.ToString() + "('" + key + "')");
				AddCurrentValues(Request, CurrentValues);

				AddRequestFields(Request, Query.AsProcedureModel().se());
				AddCurrentValues(Request, builder.GetBindings());

				// The update is sent to the edit URL returned by the lookup, not to the entity URL
				// built here.
				Request.ga("URL", ModifyUrl);
				Request.ga("Operation", "UPDATE");
				Request.ga("XMLResponsePath#", "/entry/payload/" + EntityName + "@uuid");
				Request.ga("XMLResponseAttrName#", KeyName);

				Dispatcher.IB(new EntryProcessor(new SendRequestOperation()), Request, this);
			}

			// Delete
			else if (Action == ActionType.Delete)
			{
				// A delete needs only the key; it becomes part of the URL, and no payload fields
				// are added.
				string key = StringUtil.nL(ConfigFlags.LD((EntityLink)Query.AsLoadStatement().sQ(), KeyName), "");
				if (!StringUtil.Qk(key) == false)
				{
					throw ErrorFactory.Yj("500", "{0} must be set.", new string[] {KeyName});
				}

				Request.ga("URL", url.ToString() + "('" + key + "')");
				Request.ga("Operation", "DELETE");
				Request.ga("XMLResponsePath#", "/entry/payload/" + EntityName + "@uuid");
				Request.ga("XMLResponseAttrName#", KeyName);

				Dispatcher.IB(new EntryProcessor(new SendRequestOperation()), Request, this);
			}

			// Catch All Other Operations
			else
			{
				// Any other statement kind is rejected before a request is made.
				throw ErrorFactory.T("500", "Only get, post, put, and delete are valid actions.");
			}
		}

		#endregion

		#region Supported Columns

		/// <summary>
		/// Looks up the column info for the statement's table through the connection, using the
		/// table identifier's parts.
		/// </summary>
		private ColumnInfo[] GetSupportedColumns()
		{
			TableIdentifier table = Query.GetStatement().sK();
			ColumnInfo[] columns = ConfigFlags.J(Connection, table.f(), table.R(), table.v());
			return columns;
		} // GetSupportedColumns

		#endregion

		#region Pagination and Update URL

		public void AddItem(IValueTree item)
		{
			// Items that arrive while IsUpdateUrlRequest is set belong to the update-URL lookup;
			// all other items are result rows.
			bool isRow = !IsUpdateUrlRequest;

			if (!isRow)
			{
				// Modify URL
				ModifyUrl = StringUtil.nL(item.tH("ModifyUrl"), "");

				// Drops any query string from the edit URL; a '?' at index 0 leaves the URL
				// unchanged.
				int queryStart = ModifyUrl.IndexOf('?');

				if (queryStart > 0)
				{
					ModifyUrl = ModifyUrl.Substring(0, queryStart);
				}

				// Copies each preserved contact name part from the lookup item, so
				// AddCurrentValues can resend the stored values.
				IMetaObject keys = CurrentValues.k();
				while (keys.wV())
				{
					string key = (string)keys.wj();
					CurrentValues.L(key, StringUtil.nL(item.tH(key), ""));
				}
			}
			else
			{
				// Check Date Columns
				FormatDateValues(DateColumns, item, "yyyy-MM-dd", "0001-01-01");

				// Check Time Columns
				FormatDateValues(TimeColumns, item, "HH:mm:ss", "00:00:00");

				// StartIndex counts every row received, including rows beyond TotalResults.
				StartIndex++;

				if ((StartIndex <= TotalResults) || (TotalResults < 0))
				{
					// nextStart is the response's StartIndex plus ItemsPerPage. For example, 1 +
					// 10 gives 11. If the cap, or the server's TotalResults when there is no cap,
					// exceeds 11, rows@next becomes "StartIndex|11" for the next page.
					// Dispatcher.Pg runs only for rows within the cap.
					int nextStart = StringUtil.nm(item.tH("StartIndex"), 0) + StringUtil.nm(item.tH("ItemsPerPage"), 0);

					// Handle Pagination
					if ((TotalResults > nextStart) || ((TotalResults < 0) && (nextStart < StringUtil.nm(item.tH("TotalResults"), -1))))
					{
						item.ga("rows@next", StartIndex + "|" + StringUtil.QB(nextStart));
					}

					Dispatcher.Pg();
				}
			}
		} // AddItem

		/// <summary>
		/// Reparses each non-blank value in the given columns and rewrites it in the given format
		/// in place.
		/// </summary>
		private void FormatDateValues(ItemList<string> columns, IValueTree item, string format, string minValue)
		{
			DateConverter date;
			string column;
			ItemEnumerator<string> enumerator = columns.k();
			try
			{
				while (enumerator.MoveNext())
				{
					column = enumerator.Current;
					if (!StringUtil.Qk(item.tH(column)))
					{
						string value = item.tH(column);
						// A '/' after the first character selects the DateConverter.d parse;
						// otherwise DateConverter.f is used.
						if (value.IndexOf('/') > 0)
						{
							date = DateConverter.d(value, false, true);
						}
						else
						{
							date = DateConverter.f(value, true);
						}
						// Dates at or below MinDateMillis are replaced by the caller's minValue
						// instead of being formatted.
						item.ga(column, (date.dX() <= MinDateMillis) ? minValue : date.VK(format));
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((System.IDisposable)enumerator).Dispose();
				}
			}
		} // FormatDateValues

		/// <summary>
		/// Threshold in milliseconds that FormatDateValues compares against; dates at or below it
		/// are written as the caller's minimum string.
		/// </summary>
		private static long MinDateMillis = -62135596800000L;
		/// <summary>
		/// The order of this array fixes the order of the select list and of the extra response
		/// mappings in RetrieveUpdateUrl.
		/// </summary>
		private static string[] ContactNameFields = new string[] {"Title", "FirstName", "MiddleName", "FamilyName", "Suffix"};

		/// <summary>
		/// True only when the procedure model's name matches "contacts" through StringUtil.nF and
		/// at least one statement column matches a name part. The loop returns as soon as the first
		/// match is found.
		/// </summary>
		private bool HasContactNameColumns()
		{
			bool result;

			if (StringUtil.nF(Query.AsProcedureModel().G(), "contacts"))
			{
				EntityEnumerator<Column> columns = Query.AsProcedureModel().se().M();
				try
				{
					while (columns.MoveNext())
					{
						Column column = columns.Current;
						string[] names = ContactNameFields;
						for (int i = 0; i < names.Length; i++)
						{
							string name = names[i];
							if (StringUtil.nF(column.L(), name))
							{
								return true;
							}
						} // i
					}
				}
				finally
				{
					if (columns != null)
					{
						((System.IDisposable)columns).Dispose();
					}
				}
				result = false;
			}
			else
			{
				result = false;
			}
			return result;
		} // HasContactNameColumns

		/// <summary>
		/// Sends a preliminary request on a copy of the source tree to fetch the entry's $url into
		/// ModifyUrl. For contacts, it also fetches the name parts the update leaves out.
		/// </summary>
		private void RetrieveUpdateUrl(IValueTree source, string entityUrl)
		{
			string url = entityUrl + "?select=";
			IValueTree urlRequest = Dispatcher.PU();
			urlRequest.tt(source);
			urlRequest.ga("JSONResponsePath#1", "/json/$resources/$url");
			urlRequest.ga("JSONResponseAttrName#1", "ModifyUrl");

			// For example, an update that sets only FirstName leaves Title, MiddleName, FamilyName
			// and Suffix in missing, so the URL ends "?select=title,middleName,familyName,suffix".
			// Each of these parts also gets a blank CurrentValues entry for AddItem to fill.
			if (HasContactNameColumns())
			{
				IndexedStringList<string> missing = StringUtil.Wu(ContactNameFields);
				EntityEnumerator<Column> columns = Query.AsProcedureModel().se().M();
				try
				{
					while (columns.MoveNext())
					{
						Column column = columns.Current;
						if (missing.IndexOf(column.L()) >= 0)
						{
							missing.L(missing.IndexOf(column.L()));
						}
					}
				}
				finally
				{
					if (columns != null)
					{
						((System.IDisposable)columns).Dispose();
					}
				}

				for (int i = 0; i < missing.n(); i++)
				{
					url = url + LowerFirst(missing.R(i)) + ((i == (missing.n() - 1)) ? "" : ",");
					urlRequest.ga("JSONResponsePath#" + i + 2, "/json/$resources/" + LowerFirst(missing.R(i)));
					urlRequest.ga("JSONResponseAttrName#" + i + 2, missing.R(i));
					CurrentValues.L(missing.R(i), "");
				} // i
			}
			// Without contact name columns, the select list stays blank and only $url is mapped.
			urlRequest.ga("URL", url);
			// The flag is set only for this dispatch; ModifyUrl is checked right after the call,
			// so the code expects AddItem to have run before IB returns.
			IsUpdateUrlRequest = true;

			Dispatcher.IB(new JsonResponseOperation(), urlRequest, this);

			IsUpdateUrlRequest = false;
			if (ModifyUrl.Length == 0)
			{
				throw ErrorFactory.T("500", "Unable to retrieve Update URL.");
			}

			// When both URLs have a port colon after position 7, ModifyUrl is rebuilt from its own
			// scheme, the host taken from entityUrl (the text between the scheme and the colon)
			// and the part of ModifyUrl computed from its port colon. A host on either URL without
			// an explicit port is left as returned.
			string host = null;
			int portIndex;
			portIndex = entityUrl.IndexOf(':', 7);
			if (portIndex > 0)
			{
				if (entityUrl.ToLower().StartsWith("https://"))
				{
					host = entityUrl.Substring(8, portIndex - 8);
				}
				else if (entityUrl.ToLower().StartsWith("http://"))
				{
					host = entityUrl.Substring(7, portIndex - 7);
				}
				if (host != null)
				{
					portIndex = ModifyUrl.IndexOf(':', 7);
					if (portIndex > 0)
					{
						if (ModifyUrl.ToLower().StartsWith("https://"))
						{
							ModifyUrl = "https://" + host + StringHelper2.T(ModifyUrl, portIndex);
						}
						else if (ModifyUrl.ToLower().StartsWith("http://"))
						{
							ModifyUrl = "http://" + host + StringHelper2.T(ModifyUrl, portIndex);
						}
					}
				}
			}
		} // RetrieveUpdateUrl

		#endregion

		#region Element Handlement and Reading

		/// <summary>
		/// A single pass over Columns. The first column flagged as a key becomes KeyName (later key
		/// columns are ignored). Type code 5 marks a date and 17 a time. The other:xPath,
		/// other:colPrefix and other:requiredIfPresent attributes are recorded only when present.
		/// </summary>
		private void InitializeColumnInfo()
		{
			bool isDate, isTime, isKey;
			string requiredIfPresent, name, lowerName, xPath, colPrefix;
			ColumnInfo[] columns = Columns;
			for (int i = 0; i < columns.Length; i++)
			{
				ColumnInfo column = columns[i];
				isDate = (column.b() == 5);
				isTime = (column.b() == 17);
				isKey = column.QM();
				requiredIfPresent = StringUtil.nL(column.sg("other:requiredIfPresent"), "");
				name = column.X();
				lowerName = name.ToLower();
				xPath = StringUtil.nL(column.sg("other:xPath"), "");
				colPrefix = StringUtil.nL(column.sg("other:colPrefix"), "");

				if (isKey)
				{
					if (StringUtil.Qk(KeyName))
					{
						KeyName = name;
					}
				}
				if (isDate)
				{
					DateColumns.Add(name);
				}
				else if (isTime)
				{
					TimeColumns.Add(name);
				}
				if (!StringUtil.Qk(requiredIfPresent))
				{
					RequiredIfPresentByColumn.L(name, requiredIfPresent);
				}
				if (!StringUtil.Qk(xPath))
				{
					XPathByColumn.L(lowerName, xPath);
				}
				if (!StringUtil.Qk(colPrefix))
				{
					ColPrefixByColumn.L(lowerName, colPrefix);
				}
			} // i
		} // InitializeColumnInfo

		/// <summary>
		/// Registers one JSON path and attribute-name pair per column that has an xPath, then the
		/// three paging values that AddItem reads.
		/// </summary>
		private void AddResponsePaths(IValueTree request)
		{
			string name, path;
			ColumnInfo[] columns = Columns;
			for (int i = 0; i < columns.Length; i++)
			{
				ColumnInfo column = columns[i];
				name = column.X();
				path = StringUtil.nL(column.sg("other:xPath"), "");
				if (!StringUtil.Qk(path))
				{
					// A relative xPath is joined to RepeatElementPath with exactly one slash:
					// "name" becomes "/json/$resources/name", and under RepeatElement
					// "/json/items" it becomes "/json/items/name".
					if (!path.StartsWith("/"))
					{
						path = RepeatElementPath + ((RepeatElementPath.EndsWith("/") == false) ? "/" : "") + path;
					}

					if (!ArrayColumns.Contains(name.ToLower()))
					{
						request.ga("JSONResponsePath#", path);
						request.ga("JSONResponseAttrName#", name);
					}
					else
					{
						request.ga("JSONArrayResponsePath#", path);
						request.ga("JSONArrayResponseAttrName#", name);
					}
					// A column named description also maps the raw description field to
					// original_description.
					if (name.ToLower().Equals("description"))
					{
						request.ga("JSONResponsePath#", RepeatElementPath + ((RepeatElementPath.EndsWith("/") == false) ? "/" : "") + "description");
						request.ga("JSONResponseAttrName#", "original_description");
					}
				}
			} // i
			// TotalResults, StartIndex and ItemsPerPage are the names AddItem reads from every
			// item to decide on rows@next.
			request.ga("JSONResponsePath#", "/json/$totalResults");
			request.ga("JSONResponseAttrName#", "TotalResults");
			request.ga("JSONResponsePath#", "/json/$startIndex");
			request.ga("JSONResponseAttrName#", "StartIndex");
			request.ga("JSONResponsePath#", "/json/$itemsPerPage");
			request.ga("JSONResponseAttrName#", "ItemsPerPage");
		} // AddResponsePaths

		/// <summary>
		/// Converts the statement's columns into RequestFieldXPath/RequestFieldValue pairs. Columns
		/// with an xPath follow it, and any other column maps through its schema element name.
		/// Read-only, duplicate or unknown columns stop the whole request with an error.
		/// </summary>
		private void AddRequestFields(IValueTree request, ColumnList<Column> columns)
		{
			KeyValueMap<string, string> elementNames = new KeyValueMap<string, string>();
			KeyValueMap<string, string> seen = new KeyValueMap<string, string>();

			bool isInsert = Action == ActionType.Insert;

			// Map Writable Columns to Element Names
			for (int k = 0; k < Columns.Length; k++)
			{
				// Columns whose QQ flag tests true are left out of elementNames, so a later
				// attempt to write them fails as read-only.
				if (StringUtil.nT(StringUtil.Qi(Columns[k].QQ()), false))
				{
					continue;
				}
				elementNames.L(Columns[k].X().ToLower(), this.LowerFirst(Columns[k].X()));
			} // k

			// For the entity "opportunity", payloadPath is "/entry/sdata:payload/crm:opportunity".
			string prefix = "crm:";
			string payloadPath = "/entry/sdata:payload/" + prefix + EntityName;

			ItemList<string> aggregateNames = new ItemList<string>();

			// Aggregate child rows are written before the ordinary fields, and only on insert.
			if (isInsert)
			{
				if (AggregateInfos.y() == 0)
				{
					LoadAggregateInfos();
				}
				for (int s = 0; s < AggregateInfos.y(); s++)
				{
					AggregateInfo info = (AggregateInfo)AggregateInfos.i(s);
					AddAggregateFields(request, info, payloadPath, prefix);
					aggregateNames.Add(info.ColumnName.ToLower());
				} // s
			}

			for (int t = 0; t < columns.W(); t++)
			{
				Column column = columns.u(t);
				// Schema.dN marks read-only columns; writing one aborts before any value is read.
				if (Schema.dN(column.L()))
				{
					throw ErrorFactory.Yj("500", "The  column [{0}] is ReadOnly and cannot be modified.", new string[] {column.L()});
				}

				ColumnMapping mapping = null;
				string value = null;
				try
				{
					// An expression column takes its value from the expression, and any other
					// column from its mapping. A mapping of kind Null yields null, and any
					// evaluation failure becomes a ProviderException.
					if (column.HY())
					{
						value = ((ColumnExpression)column).HI().HV().T((string)null);
					}
					else
					{
						mapping = column.v();
						if (mapping.y() == FieldKind.Null)
						{
							value = null;
						}
						else
						{
							value = mapping.T((string)null);
						}
					}
				}
				catch (System.Exception ex)
				{
					throw new ProviderException("", ErrorFormatter.S(ex));
				}

				// Names are compared lowercased, so "Phone" and "phone" count as duplicates.
				// Repeats must use distinct #n suffixes.
				if (seen.ContainsKey(column.L().ToLower()))
				{
					throw ErrorFactory.T("500", "If you wish to update multiple line items, you must use the hash notation; for example, LineItem_Description#1 or LineItem_Description#2.");
				}

				seen.L(column.L().ToLower(), "");

				// A value equal to KeyName is skipped. On insert, a value failing StringUtil.Qk is
				// skipped unless the column's schema type code is 16.
				if (StringUtil.nF(value, KeyName) || (isInsert && StringUtil.Qk(value) && (Schema.c(column.L()) != 16)))
				{
					continue;
				}

				string baseName = column.L().ToLower();
				string index = "";
				// "LineItem_Description#2" splits into baseName "lineitem_description" and index
				// "2"; the index becomes the element position in the path.
				if (column.L().IndexOf('#') > 0)
				{
					int hashIndex = column.L().IndexOf('#');
					baseName = column.L().Substring(0, hashIndex).ToLower();
					index = column.L().Substring(hashIndex + 1);
				}
				string key = column.L().ToLower();
				KeyBuilder path = new KeyBuilder();
				path.PC(payloadPath);

				if (XPathByColumn.ContainsKey(key))
				{
					string xPath = XPathByColumn.L(key);
					// Only columns with a colPrefix are checked against the requiredIfPresent
					// rules.
					CheckRequiredFields(value, column.L(), StringUtil.nL(ColPrefixByColumn.L(key), ""));

					// A column aimed at the second postal address ($resources[1]) is moved to the
					// first when no other column in the statement targets $resources[0]. A lone
					// second address therefore fills the first slot. Phones follow the same rule
					// below, but emails do not.
					if (xPath.StartsWith("postalAddresses"))
					{
						bool useFirst = false;
						if (xPath.Contains("$resources[1]"))
						{
							useFirst = true;
							EntityEnumerator<Column> others = columns.M();
							try
							{
								while (others.MoveNext())
								{
									Column other = others.Current;
									string otherPath = XPathByColumn.L(StringUtil.nL(other.L(), "").ToLower());
									if (!(StringUtil.Qk(otherPath)) && otherPath.StartsWith("postalAddresses") && otherPath.Contains("$resources[0]"))
									{
										useFirst = false;
									}
								}
							}
							finally
							{
								if (others != null)
								{
									((System.IDisposable)others).Dispose();
								}
							}
						}
						if (useFirst)
						{
							xPath = StringUtil.vu(xPath, "$resources[1]", "$resources[0]");
						}

						// The result is prefixed with "crm:", and the repeated element uses the
						// "sc:" prefix.
						xPath = prefix + BuildElementPath(xPath, "postalAddress", "sc:", index);
					}
					else if (xPath.StartsWith("phones"))
					{
						bool useFirst = false;
						if (xPath.Contains("$resources[1]"))
						{
							useFirst = true;
							EntityEnumerator<Column> others = columns.M();
							try
							{
								while (others.MoveNext())
								{
									Column other = others.Current;
									string otherPath = XPathByColumn.L(StringUtil.nL(other.L(), "").ToLower());
									if (!(StringUtil.Qk(otherPath)) && otherPath.StartsWith("phones") && otherPath.Contains("$resources[0]"))
									{
										useFirst = false;
									}
								}
							}
							finally
							{
								if (others != null)
								{
									((System.IDisposable)others).Dispose();
								}
							}
						}
						if (useFirst)
						{
							xPath = StringUtil.vu(xPath, "$resources[1]", "$resources[0]");
						}

						xPath = prefix + BuildElementPath(xPath, "phoneNumber", "sc:", index);
					}
					else if (xPath.StartsWith("emails"))
					{
						xPath = prefix + BuildElementPath(xPath, "email", "sc:", index);
					}
					else if (!xPath.StartsWith("/"))
					{
						xPath = prefix + BuildElementPath(xPath, "", prefix, index);
					}

					// An absolute xPath replaces the payload path entirely; other paths are
					// attached below payloadPath.
					if (xPath.StartsWith("/"))
					{
						path = new KeyBuilder(xPath);
					}
					else if ((path.L() == 5) && (path.T("$uuid") == 0))
					{
						path.PC(BuildElementPath(xPath, "", "", ""));
					}
					else
					{
						path.PC("/").PC(xPath);
					}
				}
				else
				{
					// Without an xPath, the column's base name must be a writable schema element.
					// The path is then payloadPath, an optional [index], and "/crm:" plus the
					// lower-first element name.
					if (!elementNames.ContainsKey(baseName))
					{
						throw ErrorFactory.Yj("500", "The  column [{0}] is ReadOnly and cannot be modified.", new string[] {column.L()});
					}
					if (!StringUtil.Qk(index))
					{
						path.PC("[").PC(index).PC("]");
					}
					path.PC("/").PC(prefix).PC(elementNames.L(baseName));
				}

				string formatted = StringUtil.nL(value, "");

				// Date columns are reparsed and rewritten through DateConverter; an unparsable
				// value reports the offending text.
				if (DateColumns.Contains(column.L()))
				{
					try
					{
						DateConverter date = DateConverter.d(formatted, false, true);
						formatted = date.VK("");
					}
					catch (ProviderException)
					{
						throw ErrorFactory.Yj("500", "Invalid Datetime format specified ({0}).", new string[] {formatted});
					}
				}
				else if (ConfigFlags.c(column.L(), Schema).b() == 3)
				{
					// Values of columns whose type code is 3 are sent lowercased.
					formatted = formatted.ToLower();
				}
				// Path and value are added as a pair, so each field's XPath is immediately
				// followed by its value in the request.
				request.ga("RequestFieldXPath#", path.ToString());
				request.ga("RequestFieldValue#", formatted);
			} // t
		} // AddRequestFields

		/// <summary>
		/// Same path rules as AddRequestFields but driven by a name-to-value map, used for
		/// preserved contact name parts and the builder's bindings. It has no read-only schema
		/// check, no required-field check, no insert skipping and no lowercasing for type code 3.
		/// </summary>
		private void AddCurrentValues(IValueTree request, KeyValueMap<string, string> values)
		{
			// All names are gathered first, so the postal-address and phone checks can see every
			// other name in the map.
			ItemList<string> names = new ItemList<string>();

			IMetaObject keys = values.k();
			while (keys.wV())
			{
				string name = (string)keys.wj();
				names.Add(name);
			}

			// Map Writable Columns to Element Names
			KeyValueMap<string, string> elementNames = new KeyValueMap<string, string>();
			for (int l = 0; l < Columns.Length; l++)
			{
				if (StringUtil.nT(StringUtil.Qi(Columns[l].QQ()), false))
				{
					continue;
				}
				elementNames.L(Columns[l].X().ToLower(), this.LowerFirst(Columns[l].X()));
			} // l

			KeyValueMap<string, string> seen = new KeyValueMap<string, string>();

			string prefix = "crm:";
			string payloadPath = "/entry/sdata:payload/" + prefix + EntityName;

			IMetaObject entries = values.k();
			while (entries.wV())
			{
				string name = (string)entries.wj();

				string value = null;
				try
				{
					value = values.L(name);
				}
				catch (System.Exception ex)
				{
					throw new ProviderException("", ErrorFormatter.S(ex));
				}
				if (seen.ContainsKey(name.ToLower()))
				{
					throw ErrorFactory.T("500", "If you wish to update multiple line items, you must use the hash notation; for example, LineItem_Description#1 or LineItem_Description#2.");
				}

				seen.L(name.ToLower(), "");

				// The key column is skipped when StringHelper2.L matches the name against KeyName.
				if (StringHelper2.L(name, KeyName))
				{
					continue;
				}

				string baseName = name.ToLower();
				string index = "";
				if (name.IndexOf('#') > 0)
				{
					int hashIndex = name.IndexOf('#');
					baseName = StringHelper2.A(name, 0, hashIndex).ToLower();
					index = StringHelper2.T(name, hashIndex + 1);
				}
				string key = name.ToLower();
				KeyBuilder path = new KeyBuilder();
				path.PC(payloadPath);

				if (XPathByColumn.ContainsKey(key))
				{
					string data = XPathByColumn.L(key);
					if (data.StartsWith("postalAddresses"))
					{
						bool useFirst = false;
						if (data.Contains("$resources[1]"))
						{
							useFirst = true;
							ItemEnumerator<string> others = names.k();
							try
							{
								while (others.MoveNext())
								{
									string other = others.Current;
									string otherPath = XPathByColumn.L(StringUtil.nL(other, "").ToLower());
									if (!(StringUtil.Qk(otherPath)) && otherPath.StartsWith("postalAddresses") && otherPath.Contains("$resources[0]"))
									{
										useFirst = false;
									}
								}
							}
							finally
							{
								if (others != null)
								{
									((System.IDisposable)others).Dispose();
								}
							}
						}
						if (useFirst)
						{
							data = StringUtil.vu(data, "$resources[1]", "$resources[0]");
						}

						data = prefix + BuildElementPath(data, "postalAddress", "sc:", index);
					}
					else if (data.StartsWith("phones"))
					{
						bool useFirst = false;
						if (data.Contains("$resources[1]"))
						{
							useFirst = true;
							ItemEnumerator<string> others = names.k();
							try
							{
								while (others.MoveNext())
								{
									string other = others.Current;
									string otherPath = XPathByColumn.L(StringUtil.nL(other, "").ToLower());
									if (!(StringUtil.Qk(otherPath)) && otherPath.StartsWith("phones") && otherPath.Contains("$resources[0]"))
									{
										useFirst = false;
									}
								}
							}
							finally
							{
								if (others != null)
								{
									((System.IDisposable)others).Dispose();
								}
							}
						}
						if (useFirst)
						{
							data = StringUtil.vu(data, "$resources[1]", "$resources[0]");
						}

						data = prefix + BuildElementPath(data, "phoneNumber", "sc:", index);
					}
					else if (data.StartsWith("emails"))
					{
						data = prefix + BuildElementPath(data, "email", "sc:", index);
					}
					else if (!data.StartsWith("/"))
					{
						data = prefix + BuildElementPath(data, "", prefix, index);
					}

					if (data.StartsWith("/"))
					{
						path = new KeyBuilder(data);
					}
					else if ((path.L() == 5) && (path.T("$uuid") == 0))
					{
						path.PC(BuildElementPath(data, "", "", ""));
					}
					else
					{
						path.PC("/").PC(data);
					}
				}

				else
				{
					if (!elementNames.ContainsKey(baseName))
					{
						throw ErrorFactory.Yj("500", "The  column [{0}] is ReadOnly and cannot be modified.", new string[] {name});
					}
					if (!StringUtil.Qk(index))
					{
						path.PC("[").PC(index).PC("]");
					}
					path.PC("/").PC(prefix).PC(elementNames.L(baseName));
				}

				string formatted = StringUtil.nL(value, "");

				if (DateColumns.Contains(name))
				{
					try
					{
						DateConverter date = DateConverter.d(formatted, false, true);
						formatted = date.VK("");
					}
					catch (ProviderException)
					{
						throw ErrorFactory.Yj("500", "Invalid Datetime format specified ({0}).", new string[] {formatted});
					}
				}
				request.ga("RequestFieldXPath#", path.ToString());
				request.ga("RequestFieldValue#", formatted);
			}
		} // AddCurrentValues

		/// <summary>
		/// Builds AggregateInfos from the dispatcher's AggregateColumns and ChildTables settings.
		/// Both lists are split on commas and paired by position.
		/// </summary>
		private void LoadAggregateInfos()
		{
			string[] aggregateColumns;
			string[] childTables;
			if (!StringUtil.Qk(Dispatcher.Bm("AggregateColumns")) && !StringUtil.Qk(Dispatcher.Bm("ChildTables")))
			{
				aggregateColumns = StringUtil.mI(Dispatcher.Bm("AggregateColumns"), ",");
				childTables = StringUtil.mI(Dispatcher.Bm("ChildTables"), ",");
				// Nothing is loaded unless both lists are present and have the same non-zero
				// length; for example, "Lines,Notes" with "OrderLine" gives no infos.
				if (aggregateColumns.Length >= 1 && aggregateColumns.Length == childTables.Length)
				{
					for (int d = 0; d < childTables.Length; d++)
					{
						AggregateInfo info = new AggregateInfo();
						info.TableName = childTables[d];
						info.ColumnName = aggregateColumns[d];

						// The statement column whose schema name matches the aggregate column
						// supplies the child xPath and, as DefaultValue, the XML data for the
						// child rows.
						ColumnList<Column> columns = Query.GetStatement().se();
						EntityEnumerator<Column> enumerator = columns.M();
						try
						{
							while (enumerator.MoveNext())
							{
								Column column = enumerator.Current;
								ColumnInfo columnInfo = Schema.h(column.L());
								if (StringUtil.nF(columnInfo.X(), info.ColumnName))
								{
									info.ChildXPath = StringUtil.nL(columnInfo.sg("other:xPath"), "");
									info.DefaultValue = column.HI().HV().T("");
									break;
								}
							}
						}
						finally
						{
							if (enumerator != null)
							{
								((System.IDisposable)enumerator).Dispose();
							}
						}

						IValueTree tableRequest = Dispatcher.PU();
						tableRequest.ga("query:table", info.TableName);
						tableRequest.ga("connectionobject", ConnectionConfig.GetConnectionObject(Dispatcher));

						// The child table's schema is loaded so that each of its writable columns
						// has an element name, an xPath and a datatype (default "string") keyed by
						// lowercased name.
						ColumnIndexLookup childSchema = ConfigFlags.W(Dispatcher, info.TableName);

						for (int q = 0; q < childSchema.G(); q++)
						{
							ColumnInfo childColumn = childSchema.d(q);
							string name = childColumn.X();
							if (StringUtil.nT(StringUtil.Qi(childColumn.QQ()), false))
							{
								continue;
							}
							info.ElementNames.L(name.ToLower(), this.LowerFirst(name));
							info.XPaths.L(name.ToLower(), StringUtil.nL(childColumn.sg("other:xPath"), ""));
							info.DataTypes.L(name.ToLower(), StringUtil.nL(childColumn.sg("datatype"), "string").ToLower());
						} // q

						AggregateInfos.Add(info);
					} // d
				}
			}
		} // LoadAggregateInfos

		/// <summary>
		/// Expands an aggregate column's XML (a table element holding Row elements) into one field
		/// pair per child value. The method returns at once when DefaultValue fails StringUtil.Qk.
		/// </summary>
		private void AddAggregateFields(IValueTree request, AggregateInfo info, string payloadPath, string prefix)
		{
			XmlPathWriter reader;
			string childPath, tablePath;
			int rowEnd, row, fieldEnd, field;
			string element;
			KeyBuilder path;
			string xPath, value;
			DateConverter date;
			if (StringUtil.Qk(info.DefaultValue))
			{
				return;
			}

			reader = new XmlPathWriter(this, this);
			reader.b(true);

			try
			{
				// For example, ChildXPath "lines/line" becomes "lines/crm:line", then
				// "/crm:lines/crm:line", and is finally appended to payloadPath.
				childPath = info.ChildXPath.Replace("/", "/" + prefix);
				if (childPath.IndexOf('/') != 0)
				{
					childPath = "/" + prefix + childPath;
				}
				childPath = payloadPath + childPath;

				reader.v(info.DefaultValue);
				tablePath = "/" + info.TableName;
				reader.sR(tablePath);
				// Rows and fields are visited by 1-based position, so the loop bounds are the
				// count plus one.
				rowEnd = reader.y() + 1;
				for (row = 1; row < rowEnd; row++)
				{
					reader.sR(tablePath + "/Row[" + row + "]");
					fieldEnd = reader.y() + 1;
					for (field = 1; field < fieldEnd; field++)
					{
						reader.sR(tablePath + "/Row[" + row + "]/[" + field + "]");
						element = reader.W().ToLower();
						// Every child element must be a known writable column of the child table;
						// otherwise the insert fails, naming the element and the aggregate column.
						if (!info.ElementNames.ContainsKey(element))
						{
							throw ErrorFactory.Yj("500", "{0} is not a valid element for {1}.", new string[] {reader.W(), info.ColumnName});
						}

						path = new KeyBuilder();
						// XML row positions are 1-based, but the payload index is row - 1, so
						// Row[1] goes to [0].
						path.PC(childPath).PC("[").PC(row - 1).PC("]");
						if (!StringUtil.Qk(info.XPaths.L(element)))
						{
							xPath = info.XPaths.L(element);
							if (!xPath.Equals("$uuid"))
							{
								path.PC("/").PC(prefix);
							}

							if (xPath.StartsWith("taxCodes"))
							{
								path.PC(BuildElementPath(xPath, "taxCode", prefix, ""));
							}
							else
							{
								path.PC(BuildElementPath(xPath, "", prefix, ""));
							}
						}
						else
						{
							path.PC("/").PC(prefix).PC(info.ElementNames.L(element));
						}
						value = StringUtil.Me(reader.q());

						// A "text" element longer than 61 characters is cut to 61.
						if ((StringUtil.nF(element, "text") == true) && (value.Length > 61))
						{
							value = StringHelper2.A(value, 0, 61);
						}

						if (info.DataTypes.L(element).Equals("date") || info.DataTypes.L(element).Equals("datetime"))
						{
							try
							{
								date = DateConverter.d(value, false, true);
								value = date.VK("");
							}
							catch (ProviderException)
							{
								throw ErrorFactory.Yj("500", "Invalid Datetime format specified ({0}).", new string[] {value});
							}
						}
						request.ga("RequestFieldXPath#", path.ToString());
						request.ga("RequestFieldValue#", value);
					} // field
				} // row
			}
			catch (ProviderException)
			{
				// ProviderExceptions pass through unchanged; any other failure is reported as
				// unparsable input for the aggregate column.
				throw;
			}
			catch (System.Exception)
			{
				throw ErrorFactory.Yj("500", "The input for {0} could not be parsed.", new string[] {info.ColumnName});
			}
		} // AddAggregateFields

		#endregion

		#region Utilities

		/// <summary>
		/// Rewrites a JSON-style xPath into a payload XML path, inserting an optional [index], the
		/// repeated element name and the namespace prefix.
		/// </summary>
		private string BuildElementPath(string xPath, string element, string prefix, string index)
		{
			KeyBuilder path = new KeyBuilder();

			int start = xPath.IndexOf("$resources");
			// Example: "phones/$resources[0]/number" with element "phoneNumber", prefix "sc:" and
			// no index gives "phones/sc:phoneNumber[0]/sc:number". A trailing "$uuid" becomes
			// "@sdata:uuid". A "/" must follow the bracket; without it, IndexOf returns -1 and
			// Substring throws.
			if (start > 0)
			{
				path.PC(xPath.Substring(0, start - 1));
				if (index.Length > 0)
				{
					path.PC("[").PC(index).PC("]");
				}
				if (!StringUtil.Qk(element))
				{
					path.PC("/");
					if (prefix.Length > 0)
					{
						path.PC(prefix);
					}
					path.PC(element);
				}
				start += "$resources".Length;
				int end = xPath.IndexOf("/", start);
				path.PC(xPath.Substring(start, end - start));
				if (xPath.EndsWith("$uuid"))
				{
					path.PC("@sdata:uuid");
				}
				else
				{
					path.PC("/");
					if (prefix.Length > 0)
					{
						path.PC(prefix);
					}
					path.PC(StringHelper2.T(xPath, end + 1));
				}
			}
			else if (xPath.Contains("/"))
			{
				// Example: "address/city" with index "2" and prefix "crm:" gives
				// "address[2]/crm:city".
				start = xPath.LastIndexOf("/") + 1;
				path.PC(xPath.Substring(0, start - 1));
				if (index.Length > 0)
				{
					path.PC("[").PC(index).PC("]");
				}
				if (xPath.EndsWith("$uuid"))
				{
					path.PC("@sdata:uuid");
				}
				else
				{
					path.PC("/");
					if (prefix.Length > 0)
					{
						path.PC(prefix);
					}
					path.PC(xPath.Substring(start));
				}
			}
			else
			{
				// A path with no slash is returned unchanged and ignores the index and prefix,
				// except that "$uuid" becomes "@sdata:uuid".
				if (xPath.Equals("$uuid"))
				{
					path.PC("@sdata:uuid");
				}
				else
				{
					path.PC(xPath);
				}
			}
			string result = path.ToString();
			return result;
		} // BuildElementPath

		/// <summary>
		/// Returns at once when the column has no colPrefix. Otherwise it finds the column's
		/// requiredIfPresent entry and applies the update rule (a ...UUID argument must pass the
		/// StringUtil.Qk check) or the rule for other actions (the value itself must pass), each
		/// only for names that start with the prefix.
		/// </summary>
		private void CheckRequiredFields(string value, string columnName, string colPrefix)
		{
			if (colPrefix.Length == 0)
			{
				return;
			}
			IMetaObject keys = RequiredIfPresentByColumn.k();
			while (keys.wV())
			{
				string key = (string)keys.wj();
				if (key.Equals(columnName))
				{
					if (RequiredIfPresentByColumn.L(key).Equals(Action))
					{
						if (Action == ActionType.Update)
						{
							if (key.StartsWith(colPrefix) && key.EndsWith("UUID") && StringUtil.Qk(Arguments.tH(key)))
							{
								throw ErrorFactory.Yj("500", "{0} is a required field when performing an Update.", new string[] {key});
							}
						}
						else
						{
							if (key.StartsWith(colPrefix) && StringUtil.Qk(value))
							{
								throw ErrorFactory.Yj("500", "{0} is a required field.", new string[] {key});
							}
						}
					}
				}
			}
		} // CheckRequiredFields

		/// <summary>
		/// Joins the parameters that have values with "&amp;". After StringUtil.np, "+" is turned
		/// back into "%20" and "%2C" into ",", so "name,status" stays readable in select.
		/// </summary>
		private string BuildQueryString(KeyValueMap<string, string> parameters)
		{
			KeyBuilder query = new KeyBuilder();

			IMetaObject keys = parameters.k();
			while (keys.wV())
			{
				string name = (string)keys.wj();
				if (!StringUtil.Qk(parameters.L(name)))
				{
					if (query.L() > 0)
					{
						query.PC("&");
					}

					string encoded = StringUtil.np(parameters.L(name), true);
					encoded = StringUtil.vu(encoded, "+", "%20");
					encoded = StringUtil.vu(encoded, "%2C", ",");
					query.PC(name).PC("=").PC(encoded);
				}
			}

			string result = query.ToString();
			return result;
		} // BuildQueryString

		/// <summary>
		/// null gives "", "A" gives "a", and "FirstName" gives "firstName"; only the first
		/// character changes.
		/// </summary>
		private string LowerFirst(string text)
		{
			string result;

			if (text is null)
			{
				result = "";
			}
			else if (text.Length <= 1)
			{
				result = text.ToLower();
			}
			else
			{
				result = (char.ToLower(text[0]) + text.Substring(1));
			}

			return result;
		} // LowerFirst

		#endregion

		/// <summary>
		/// Per aggregate column: its child table, the child xPath, the child columns' element
		/// names, xPaths and datatypes keyed by lowercased name, and the XML data to expand.
		/// </summary>
		private sealed class AggregateInfo
		{
			public string TableName = "";
			public string ColumnName = "";
			public string ChildXPath = "";
			public KeyValueMap<string, string> ElementNames = new KeyValueMap<string, string>();
			public KeyValueMap<string, string> XPaths = new KeyValueMap<string, string>();
			public KeyValueMap<string, string> DataTypes = new KeyValueMap<string, string>();
			public string DefaultValue = ""; // Data XML
		} // AggregateInfo

		/// <summary>
		/// Holds no setup; all state is established by Execute.
		/// </summary>
		public SDataEntryProcessor()
		{
		}
	}
}
