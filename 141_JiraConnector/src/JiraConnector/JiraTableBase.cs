/*
 * Supplies the Jira-specific setup and JSON body building that the table operations share.
 * ApplyConnectionSettings registers error XPaths, derives api_key, picks the base URL, looks up
 * the timezone and appends the REST path. The base URL is a cloud gateway address for OAuth 2.0
 * cloud calls and otherwise the url setting. SyncRowSettings fills empty settings from table
 * settings and, unless UsesOAuth is set, rebuilds BaseUrl from url. BuildJsonPayload turns
 * column/value rows into one JSON body, and BuildIssueUpdates packs such bodies into bulk requests
 * of up to 50. ApplyPagingFields registers response XPaths, and GetUnknownCustomFields caches, per
 * table, path descriptions for custom fields that have no explicit mapping.
 */
using System;

namespace JiraConnector
{
	internal class JiraTableBase : JiraRequestBase
	{
		/// <summary>
		/// Read from the IsCloudInstance setting; it selects the gateway URL, cursor paging,
		/// rich-text document fields in batch issue payloads and the CloudXPath repeat path.
		/// </summary>
		public bool IsCloudInstance = false;
		/// <summary>
		/// Table settings row whose attributes fill the connection settings that are still empty in
		/// SyncRowSettings.
		/// </summary>
		protected internal SettingsSource SourceRow = null;
		/// <summary>
		/// Set in ApplyConnectionSettings; when true, SyncRowSettings keeps the BaseUrl already
		/// chosen instead of rebuilding it from url.
		/// </summary>
		protected internal bool UsesOAuth = false;

		/// <summary>
		/// Returns a CustomField, named and labelled by the column's data type name, for every
		/// column that is read-only or whose given attribute parses as true; a missing or
		/// unparseable attribute counts as false, and no matches give an empty list.
		/// </summary>
		public static ColumnList<ColumnDescriptor> BuildFieldList(MetadataProvider provider, TableReference table, string attribute)
		{
			ColumnList<ColumnDescriptor> fields = new ColumnList<ColumnDescriptor>();

			ColumnMetadata[] columns = provider.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());

			//Iterate over Columns
			for (int index = 0; index < columns.Length; index++)
			{
				ColumnMetadata column = columns[index];
				string name = column.GetDataTypeName();

				if (column.IsReadOnly() || ConnectionStringParser.ToBool(column.GetAttribute(attribute), false))
				{
					fields.Add(new CustomField(name, name));
				}
			}
			return fields;
		}

		public override void ApplyConnectionSettings(OperationRequest request)
		{
			// These XPath lists are static, so each assignment replaces them for every instance;
			// they point at the message, errorMessages and errors members of a JSON error body.
			JiraRequestBase.ErrorXPaths = new string[] {"/json/message", "/json/errorMessages/*", "/json/errors/*", "/json/errors/elementErrors/*/errors/*" };
			JiraRequestBase.ErrorObjectXPaths = new string[] { "/json/errors" };
			base.ApplyConnectionSettings(request);

			//if login credentials are user/password then
			// add api_key property
			if (!ConnectionStringParser.IsNullOrEmpty(Settings.Get("user")) && !ConnectionStringParser.IsNullOrEmpty(Settings.Get("password")))
			{
				// With both user and password present, api_key holds ToBase64 of the two joined by
				// a colon; for example, user a and password b encode the text a:b.
				Settings.Set("api_key", ConnectionStringParser.ToBase64(Settings.Get("user") + ":" + Settings.Get("password")));
			}

			//UsesOAuth = OAuth && version==2.0
			UsesOAuth = (ConnectionStringParser.EqualsIgnoreCase(Settings.Get(""), "OAUTH") || ConnectionStringParser.EqualsIgnoreCase(Settings.Get(""), "AUTO")) && ConnectionStringParser.EqualsIgnoreCase(Settings.Get("OAuthVersion"), "2.0");
			// A missing or unparseable IsCloudInstance setting counts as false.
			IsCloudInstance = ConnectionStringParser.ToBool(Settings.Get("IsCloudInstance"), false);

			//cloud OAuth 2.0 requests go through the Atlassian API gateway, except the OAuth operations
			string operationName = request.GetParameter("operationName");
			// The three token operations are excluded so that they keep using the url setting even
			// on cloud with OAuth 2.0.
			bool isOAuthOperation = ConnectionStringParser.EqualsIgnoreCase(operationName, "GetOAuthAccessToken") || ConnectionStringParser.EqualsIgnoreCase(operationName, "GetOAuthAuthorizationURL") || ConnectionStringParser.EqualsIgnoreCase(operationName, "RefreshOAuthAccessToken");
			// BaseUrl has no REST path yet, and GetTimezone relies on that because it appends the
			// full /rest/api/2/myself path itself; the path from GetApiPath is added only
			// afterwards.
			base.BaseUrl = UsesOAuth && !isOAuthOperation && IsCloudInstance ? "https://api.atlassian.com/ex/jira/" + CloudOAuth2Authorizer.ResolveCloudId(request, Settings, Settings.Get("token")) : Settings.Get("url");

			//fetch Timezone from Jira
			if (Parser != null && !Parser.IsSchemaOnly() && base.SearchBuilder != null)
			{
				((JqlSearchBuilder)base.SearchBuilder).SetTimeZoneId(GetTimezone(Context, Settings, base.BaseUrl));
			}

			//append REST API path
			base.BaseUrl += GetApiPath(TableName);

			//Set TableName into HTTP Client Session
			Settings.Set("TableName", TableName);
			// BaseApiUrl keeps the final value; for example, a Sprints table ends in
			// /rest/agile/1.0/ and Issues ends in /rest/api/2/.
			Settings.Set("BaseApiUrl", base.BaseUrl);
		}

		public override void CreateDependencies()
		{
			// SearchBuilder must stay a JqlSearchBuilder because ApplyConnectionSettings,
			// SyncRowSettings and ResolveRepeatXPath cast it to that type.
			Request = new JiraRestRequest();
			this.ConnectionSetup = new JiraConnectionSetup();
			base.SearchBuilder = new JqlSearchBuilder();
		}

		public override void SyncRowSettings()
		{
			base.SyncRowSettings();

			// Each of the five keys below is copied only when the connection setting is empty and
			// the table attribute is not, so explicit connection values win.
			SourceRow = StateHelper.GetTableSettings(Context, TableName, true);

			if (ConnectionStringParser.IsNullOrEmpty(Settings.Get("RepeatElement")) && !ConnectionStringParser.IsNullOrEmpty(SourceRow.GetAttribute("RepeatElement")))
			{
				Settings.Set("RepeatElement", SourceRow.GetAttribute("RepeatElement"));
			}
			if (ConnectionStringParser.IsNullOrEmpty(Settings.Get("SubRepeatElement")) && !ConnectionStringParser.IsNullOrEmpty(SourceRow.GetAttribute("SubRepeatElement")))
			{
				Settings.Set("SubRepeatElement", SourceRow.GetAttribute("SubRepeatElement"));
			}
			if (ConnectionStringParser.IsNullOrEmpty(Settings.Get("IsSearch")) && !ConnectionStringParser.IsNullOrEmpty(SourceRow.GetAttribute("IsSearch")))
			{
				Settings.Set("IsSearch", SourceRow.GetAttribute("IsSearch"));
			}
			if (ConnectionStringParser.IsNullOrEmpty(Settings.Get("CloudXPath")) && !ConnectionStringParser.IsNullOrEmpty(SourceRow.GetAttribute("CloudXPath")))
			{
				Settings.Set("CloudXPath", SourceRow.GetAttribute("CloudXPath"));
			}
			if (ConnectionStringParser.IsNullOrEmpty(Settings.Get("XPath")) && !ConnectionStringParser.IsNullOrEmpty(SourceRow.GetAttribute("XPath")))
			{
				Settings.Set("XPath", SourceRow.GetAttribute("XPath"));
			}

			//setup relative Url of Tables
			if (base.SearchBuilder != null)
			{
				// With OAuth the gateway URL chosen earlier is kept; otherwise BaseUrl is rebuilt
				// as url plus the API path, so a url ending in /jira with table Boards gives
				// /jira/rest/agile/1.0/.
				base.BaseUrl = UsesOAuth ? base.BaseUrl : Settings.Get("url") + GetApiPath(TableName);
				// Cloud instances use cursor paging; notifyUsers and UseDefaultOrderBy default to
				// true when missing or unparseable.
				IsCloudInstance = ConnectionStringParser.ToBool(Settings.Get("IsCloudInstance"), false);
				((JqlSearchBuilder)base.SearchBuilder).UsesCursorPaging = IsCloudInstance;

				//set properties for the search builder
				((JqlSearchBuilder)base.SearchBuilder).SetNotifyUsers(ConnectionStringParser.ToBool(Settings.Get("notifyUsers"), true));
				((JqlSearchBuilder)base.SearchBuilder).SetUseDefaultOrder(ConnectionStringParser.ToBool(Settings.Get("UseDefaultOrderBy"), true));
			}
		}

		protected internal override void RegisterAdditionalTypes()
		{
			base.RegisterAdditionalTypes();

			// Only two tables register an extra row writer, and only when a request object exists.
			if (Request != null)
			{
				if (ConnectionStringParser.EqualsIgnoreCase(TableName, "ProjectRoles"))
				{
					Request.RegisterType(typeof(ProjectRoleRowWriter), ResponseHandler.HandlerKind.RowWriter);
				}
				else if (ConnectionStringParser.EqualsIgnoreCase(TableName, "IssueCustomFields"))
				{
					Request.RegisterType(typeof(AttachmentMappingFilter), ResponseHandler.HandlerKind.RowWriter);
				}
			}
		}
		/// <summary>
		/// Single-row variant: isBatch is false and no project keys are passed, so the cloud
		/// rich-text fields and the ProjectName-to-ProjectKey swap never apply.
		/// </summary>
		public string BuildRequestBody(BatchList<JqlSearchBuilder.ResultRow> rows, string tableName, bool isUpdate, OperationRequest context)
		{
			string func_result = null;

			func_result = BuildJsonPayload(rows, tableName, isUpdate, false, context, null);
			return func_result;
		}

		/// <summary>
		/// Each row's path is /JSON/ plus insertXPath, else relativexpath, else the camel-cased
		/// column name. Custom field types and a few table-specific columns write their own shapes
		/// and move on to the next row. The other rows reach one generic write whose type comes
		/// from the column size and the aggregate attributes. The tableName argument drives the
		/// insertField, Labels, SubTask and Products cases, while the rich-text, parentid and
		/// options-wrapping checks use the instance's TableName.
		/// </summary>
		public string BuildJsonPayload(BatchList<JqlSearchBuilder.ResultRow> rows, string tableName, bool isUpdate, bool isBatch, OperationRequest context, UserInputStore projectKeys)
		{
			string func_result = null;

			BulkBody json = new BulkBody();

			//iterate through values
			for (int index = 0; index < rows.GetCount(); index++)
			{
				JqlSearchBuilder.ResultRow row = rows.GetAt(index);

				// Only with a non-empty key map is a ProjectName row rewritten to the ProjectKey
				// column, with its value looked up by project name.
				if (projectKeys != null && projectKeys.GetCount() > 0 && ConnectionStringParser.EqualsIgnoreCase(row.Definition.GetDataTypeName(), "ProjectName"))
				{
					row.Definition = this.Table.GetColumn("ProjectKey");
					row.Value = projectKeys.GetValue(row.Value).ToString();
				}

				//read-only columns cannot be written
				if (ConnectionStringParser.ToBool(row.Definition.GetAttribute("other:readonly"), false))
				{
					// A read-only column aborts the whole payload rather than being skipped.
					throw JiraErrors.CreateError(0, "Column {0} is readonly.", new object[] { row.Definition.GetDataTypeName() });
				}

				//insertXPath takes precedence over relativexpath
				string insertXPath = ConnectionStringParser.IsNullOrEmpty(row.Definition.GetAttribute("other:insertXPath")) ? row.Definition.GetAttribute("other:relativexpath") : row.Definition.GetAttribute("other:insertXPath");

				//if RelativeXPath is null then ResourceName
				if (ConnectionStringParser.IsNullOrEmpty(insertXPath))
				{
					insertXPath = ConnectionStringParser.ToCamelCase(row.Definition.GetDataTypeName());
				}

				// For example, relativexpath fields/summary gives /JSON/fields/summary.
				string XPath = "/JSON/" + insertXPath;


				//on cloud, Description, Environment and text area fields
				// are written as documents
				if (isBatch && IsCloudInstance && ConnectionStringParser.EqualsIgnoreCase(TableName, "Issues"))
				{
					// The document goes under fields/ plus the lower-cased column name, or under
					// the urlname attribute, and the row then continues to the handling below.
					if (ConnectionStringParser.EqualsIgnoreCase(row.Definition.GetDataTypeName(), "Description") || ConnectionStringParser.EqualsIgnoreCase(row.Definition.GetDataTypeName(), "Environment"))
					{
						WriteRichText(json, row.Definition.GetDataTypeName().ToLower(), row.Value);
					}
					else if (ConnectionStringParser.EqualsIgnoreCase(row.Definition.GetAttribute("other:customFieldType"), "textarea"))
					{
						WriteRichText(json, row.Definition.GetAttribute("other:urlname"), row.Value);
					}
				}

				// The column size serves as the type hint that MergeAggregate combines with Text
				// for the writes below.
				int valueType = row.Definition.GetSize();
				string customFieldType = row.Definition.GetAttribute("other:customFieldType");
				// ParseFieldType returns None for a null or unrecognised type, which sends the row
				// to the non-custom branches.
				JiraTableBase.FieldType fieldType = JiraTableBase.ParseFieldType(customFieldType);

				//value interpolation
				if (fieldType != JiraTableBase.FieldType.None)
				{
					//	handle for multigrouppicker, multiuserpicker
					if (fieldType == JiraTableBase.FieldType.MultiGroupPicker || fieldType == JiraTableBase.FieldType.MultiUserPicker)
					{
						// An empty picker value writes null and skips the row; otherwise a single
						// entry is written, so /JSON/fields/customfield_1 becomes
						// /JSON/fields/customfield_1[0]/name.
						if (ConnectionStringParser.IsNullOrEmpty(row.Value))
						{
							json.Set(XPath, null, ValueSet<BulkValue>.Text);
							continue;
						}
						XPath = XPath + "[0]/name";
					}
					//	handle for sprint values
					else if (fieldType == JiraTableBase.FieldType.Sprint)
					{
						// Sprint replaces the size-derived hint with a fixed code and then takes
						// the generic write.
						valueType = 11;
					}
					//	handle multiselect, multicheckboxes
					else if (fieldType == JiraTableBase.FieldType.MultiSelect || fieldType == JiraTableBase.FieldType.MultiCheckboxes)
					{
						if (!ConnectionStringParser.IsNullOrEmpty(row.Value))
						{
							// Each comma-separated item becomes an array entry, so A,B writes
							// [0]/value as A and [1]/value as B; an empty value writes null.
							string[] values = ConnectionStringParser.Split(row.Value, true, ",");
							string itemXPath = "";
							for (int item = 0; item < values.Length; item++)
							{
								itemXPath = XPath + "[" + item + "]/value";
								json.Set(itemXPath, values[item], StateHelper.MergeAggregate(valueType, ValueSet<BulkValue>.Text));
							}
						}
						else
						{
							json.Set(XPath, null, ValueSet<BulkValue>.Text);
						}
						continue;
					}
					//	handle for cascade select
					else if (fieldType == JiraTableBase.FieldType.CascadingSelect)
					{
						if (!ConnectionStringParser.IsNullOrEmpty(row.Value))
						{
							// A value such as Parent->Child writes /value as Parent and
							// /child/value as Child; a value starting with the separator has an
							// empty parent and throws, and a missing child is left out.
							string[] options = ConnectionStringParser.Split(row.Value, false, "->");
							if (options.Length > 0 && ConnectionStringParser.IsNullOrEmpty(options[0]))
							{
								throw JiraErrors.CreateError(0, "No parent option selected for column '{0}'", new object[] { row.Definition.GetDataTypeName() });
							}
							json.Set(XPath + "/value", options[0], StateHelper.MergeAggregate(valueType, ValueSet<BulkValue>.Text));
							if (options.Length > 1 && !ConnectionStringParser.IsNullOrEmpty(options[1]))
							{
								json.Set(XPath + "/child/value", options[1], StateHelper.MergeAggregate(valueType, ValueSet<BulkValue>.Text));
							}
						}
						else
						{
							json.Set(XPath, null, ValueSet<BulkValue>.Text);
						}
						continue;
					}
					//	handle for labels
					else if (fieldType == JiraTableBase.FieldType.Labels)
					{
						if (!ConnectionStringParser.IsNullOrEmpty(row.Value))
						{
							// For example, x,y writes [0] as x and [1] as y; an empty value writes
							// a one-element array holding an empty string, not null.
							string[] labels = ConnectionStringParser.Split(row.Value, true, ",");
							string labelXPath = "";
							for (int item = 0; item < labels.Length; item++)
							{
								labelXPath = XPath + "[" + item + "]";
								json.Set(labelXPath, labels[item], StateHelper.MergeAggregate(valueType, ValueSet<BulkValue>.Text));
							}
						}
						else
						{
							json.Set(XPath + "[0]", "", ValueSet<BulkValue>.Text);
						}
						continue;
					}
					//select, radio and category values go under /value
					else if (fieldType == JiraTableBase.FieldType.RadioButtons || fieldType == JiraTableBase.FieldType.Select || fieldType == JiraTableBase.FieldType.Category)
					{
						// An empty selection writes null; otherwise the path moves under /value
						// and the row continues to the generic write.
						if (ConnectionStringParser.IsNullOrEmpty(row.Value))
						{
							json.Set(XPath, null, ValueSet<BulkValue>.Text);
							continue;
						}
						XPath += "/value";
					}
				}
				//insertField goes under /JSON/update
				else if (!ConnectionStringParser.IsNullOrEmpty(row.Definition.GetAttribute("other:insertField")) && ConnectionStringParser.EqualsIgnoreCase("issues", tableName))
				{
					// For issues, a column with insertField writes to /JSON/update/ plus the field
					// plus [0], so insertField comment gives /JSON/update/comment[0]; the type is
					// parsed from the keyword aggregate.
					XPath = "/JSON/update/";
					string value = row.Definition.GetAttribute("other:insertField");
					XPath += value + "[0]";
					json.Set(XPath, row.Value, StateHelper.ParseAggregate("aggregate", ValueSet<BulkValue>.Text));
					continue;
				}
				//Labels of issues are written as an array
				else if (ConnectionStringParser.EqualsIgnoreCase("Issues", tableName) && ConnectionStringParser.EqualsIgnoreCase(row.Definition.GetDataTypeName(), "Labels"))
				{
					// Issue labels without a custom field type become array entries; the null
					// check covers a null result from Split.
					string[] labels = ConnectionStringParser.Split(row.Value, true, ",");
					string labelXPath = "";
					if (labels != null)
					{
						for (int item = 0; item < labels.Length; item++)
						{
							labelXPath = XPath + "[" + item + "]";
							json.Set(labelXPath, labels[item], StateHelper.MergeAggregate(valueType, ValueSet<BulkValue>.Text));
						}
					}
					continue;
				}
				//	subTask
				else if (ConnectionStringParser.EqualsIgnoreCase("IssueTypes", tableName) && ConnectionStringParser.EqualsIgnoreCase(row.Definition.GetDataTypeName(), "SubTask"))
				{
					// SubTask is never sent on update; on insert a true value writes subtask and a
					// false one writes nothing.
					if (isUpdate)
					{
						continue;
					}
					bool isSubTask = ConnectionStringParser.ToBool(row.Value, false);
					if (isSubTask)
					{
						row.Value = "subtask";
						json.Set(XPath, row.Value, ValueSet<BulkValue>.Text);
					}
					continue;
				}

				int aggregate = StateHelper.MergeAggregate(valueType, ValueSet<BulkValue>.Text);
				if (ConnectionStringParser.EqualsIgnoreCase(TableName, "Issues") && ConnectionStringParser.EqualsIgnoreCase(row.Definition.GetDataTypeName(), "parentid"))
				{
					// parentid on Issues is always sent as text, whatever the column size.
					aggregate = ValueSet<BulkValue>.Text;
				}

				//pass aggregate values as JSON objects
				if (!ConnectionStringParser.IsNullOrEmpty(row.Definition.GetAttribute("other:aggregate")))
				{
					// Columns with an aggregate attribute are sent as JSON. For custom fields the
					// value must also be wrapped in braces or brackets and parse without a
					// BatchException. Plain text such as abc falls back to the size-based type.
					aggregate = ValueSet<BulkValue>.JsonObject;

					if (!ConnectionStringParser.IsNullOrEmpty(customFieldType))
					{
						JsonPathReader reader = new JsonPathReader(context);
						if (!(ConnectionStringParser.StartsWith(row.Value, "{", true) && ConnectionStringParser.EndsWith(row.Value, "}", true) || ConnectionStringParser.StartsWith(row.Value, "[", true) && ConnectionStringParser.EndsWith(row.Value, "]", true)))
						{
							aggregate = StateHelper.MergeAggregate(valueType, ValueSet<BulkValue>.Text);
						}
						else
						{
							try
							{
								reader.Parse(row.Value);
							}
							catch (BatchException)
							{
								aggregate = StateHelper.MergeAggregate(valueType, ValueSet<BulkValue>.Text);
							}
						}
					}
				}
				//	convert array values
				if (ConnectionStringParser.EqualsIgnoreCase(tableName, "Users") && ConnectionStringParser.EqualsIgnoreCase(row.Definition.GetDataTypeName(), "Products"))
				{
					// Spaces are removed only for the empty check: an empty value or [] writes a
					// raw empty array, while otherwise each item of the original value becomes an
					// array entry.
					string products = ConnectionStringParser.Replace(row.Value, " ", "");
					if (ConnectionStringParser.IsNullOrEmpty(products) || ConnectionStringParser.EqualsIgnoreCase(products, "[]"))
					{
						json.Set(XPath, "[]", ValueSet<BulkValue>.Raw);
					}
					else
					{
						string[] items = ConnectionStringParser.SplitList(row.Value, ",");

						for (int item = 0; item < items.Length; item++)
						{
							json.Set(XPath + "[" + item + "]", items[item], ValueSet<BulkValue>.Text);
						}
					}
				}
				else
				{
					//interpolate value with aggregate from column
					json.Set(XPath, row.Value, aggregate);
				}
				
			}

			// The finished body is embedded raw as the first element of an options array in a new
			// outer body.
			if (ConnectionStringParser.EqualsIgnoreCase(TableName, "IssueCustomFieldOptions"))
			{
				//wrap IssueCustomFieldOptions into a list of options
				BulkBody wrapper = new BulkBody();
				wrapper.Set("/json/options[0]", json.ToString(), ValueSet<BulkValue>.Raw);
				func_result = wrapper.ToString();
			}
			else
			{
				func_result = json.ToString();
			}
			return func_result;
		}

		/// <summary>
		/// Takes the timezone from the connection cache, else from the Timezone setting. With
		/// neither, it asks the myself endpoint and caches the answer so that later calls on the
		/// connection skip the request. A value found in settings is returned without being cached.
		/// </summary>
		private static string GetTimezone(OperationRequest request, ResultRow settings, string baseUrl)
		{
			string func_result = null;

			string timezone = ConnectionStringParser.Coalesce((string)StateHelper.GetCached(StateHelper.GetConnectionCache(request), "Timezone"), settings.Get("Timezone"));
			if (ConnectionStringParser.IsNullOrEmpty(timezone))
			{
				string authScheme = settings.Get("");
				// With Anonymous the lookup is not attempted, and an explicit value is required
				// instead.
				if (ConnectionStringParser.EqualsIgnoreCase(authScheme, "Anonymous"))
				{
					throw JiraErrors.CreateError(327683, "For AuthScheme=Anonymous, Timezone connection property must be explicitly set.", new object[0]);
				}
				ResultRow requestSettings = request.CreateSettings();
				// The lookup runs on its own copy of the settings and passes URL, method and
				// repeat path through the OpSettings item.
				ConnectionStringParser.CopySettings(settings, requestSettings, false);
				RequestSettings options = new RequestSettings();
				options.SetUrl(baseUrl + "/rest/api/2/myself");
				options.SetMethod("get");
				options.SetRepeatXPath("/json");
				request.SetItem("OpSettings", options);
				ResultRow[] users = request.Execute((ExecutableOperation)new JiraRestRequest(), requestSettings);
				// Zero rows or several rows fall back to a fixed default zone.
				if (users.Length == 1)
				{
					timezone = users[0].Get("Timezone");
				}
				else
				{
					timezone = "America/New_York";
				}
				StateHelper.SetCached(StateHelper.GetConnectionCache(request), "Timezone", timezone);
			}

			func_result = timezone;
			return func_result;
		}

		private string GetApiPath(string table)
		{
			string func_result = null;
			string path = "/rest/";

			// Seven agile tables get /rest/agile/1.0/; every other name gets /rest/api/2/.
			if (ConnectionStringParser.EqualsIgnoreCase(table, "Boards") || ConnectionStringParser.EqualsIgnoreCase(table, "Sprints") || ConnectionStringParser.EqualsIgnoreCase(table, "SprintIssues") || ConnectionStringParser.EqualsIgnoreCase(table, "BoardIssues") || ConnectionStringParser.EqualsIgnoreCase(table, "BoardSprints") || ConnectionStringParser.EqualsIgnoreCase(table, "BoardConfiguration") || ConnectionStringParser.EqualsIgnoreCase(table, "Epics"))
			{
				path += "agile/1.0/";
			}
			else
			{
				path += "api/2/";
			}

			func_result = path;
			return func_result;
		}




		/// <summary>
		/// Turns each result row into a batch payload, with ProjectName values swapped for project
		/// keys, and places it at /JSON/issueUpdates[n]. Every 50 rows the body is flushed and the
		/// index restarts at 0, so 120 rows give bodies of 50, 50 and 20 updates. No rows give an
		/// empty list.
		/// </summary>
		protected internal BatchList<string> BuildIssueUpdates(TempTableResult result)
		{
			BatchList<string> func_result = new BatchList<string>();

			BulkBody body = new BulkBody();

			UpdateColumnSet columnSet = new UpdateColumnSet(result, Parser.GetUpdate().GetTable().GetName(), Parser.GetUpdate().GetName(), Parser.GetUpdate().GetAlias(), (ConnectionInfo)Connection);

			string[] names = columnSet.ColumnNames;
			ColumnMetadata[] columns = columnSet.Columns;

			UserInputStore projectKeys = new UserInputStore();
			int count = 0;

			while (result.Read())
			{
				BatchList<JqlSearchBuilder.ResultRow> rows = new BatchList<JqlSearchBuilder.ResultRow>();

				string projectName = null;
				for (int index = 0; index < names.Length; index++)
				{
					JqlSearchBuilder.ResultRow row = new JqlSearchBuilder.ResultRow();
					// Unassigned or null columns are left out, so an update carries only the
					// values that were given.
					if (result.IsAssigned(result.GetOrdinal(names[index])) && result.GetString(result.GetOrdinal(names[index])) != null)
					{
						if (ConnectionStringParser.EqualsIgnoreCase(TableName, "Issues") && ConnectionStringParser.EqualsIgnoreCase(columns[index].GetDataTypeName(), "ProjectName"))
						{
							projectName = result.GetString(result.GetOrdinal(names[index]));
						}
						row.Value = result.GetString(result.GetOrdinal(names[index]));
						row.Definition = columns[index];
						rows.Add(row);
					}
				}

				// Each distinct project name is looked up once, since the key map persists across
				// rows.
				if (!ConnectionStringParser.IsNullOrEmpty(projectName) && !projectKeys.ContainsKey(projectName))
				{
					this.ResolveProjectKey(null, projectName, projectKeys);
				}

				string payload = BuildJsonPayload(rows, TableName, false, true, Context, projectKeys);
				body.Set("/JSON/issueUpdates[" + count + "]", payload, ValueSet<BulkValue>.Raw);

				count++;
				if (count == 50)
				{
					count = 0;
					func_result.Add(body.ToString());
					body = new BulkBody();
				}
			}

			//remaining updates
			if (count != 0)
			{
				func_result.Add(body.ToString());
			}
			return func_result;
		}

		/// <summary>
		/// A ProjectName filter found in columns overrides the projectName argument, and with null
		/// columns the argument is used as is. The name is searched through project/search on
		/// BaseUrl. The key of the first result whose name matches, ignoring case, is stored unless
		/// one is already present. No match leaves the map unchanged.
		/// </summary>
		protected internal void ResolveProjectKey(ColumnList<ColumnDescriptor> columns, string projectName, UserInputStore projectKeys)
		{

			//resolve the project key from the project name
			string projectKey = null;
			if (columns != null)
			{
				IRecordEnumerator<ColumnDescriptor> enumerator = columns.Enumerate();
				try
				{
					while (enumerator.MoveNext())
					{
						ColumnDescriptor column = enumerator.Current;
						if (ConnectionStringParser.EqualsIgnoreCase(column.GetName(), "ProjectName"))
						{
							FilterContext filter = new FilterContext();
							StateHelper.ParseFilter((IIssueSource)column.GetValue(), filter);
							projectName = filter.Value;
							break;
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}

			// Nothing is resolved for an empty name.
			if (ConnectionStringParser.IsNullOrEmpty(projectName))
			{
				return;
			}
			ResultRow requestSettings = Context.CreateSettings();
			ConnectionStringParser.CopySettings(Settings, requestSettings, false);

			JiraRestRequest request = new JiraRestRequest();
			// For Issues, BaseUrl already ends with /rest/api/2/, so the query goes to
			// rest/api/2/project/search with the encoded name.
			requestSettings.Set("url", base.BaseUrl + "project/search?query=" + ConnectionStringParser.UrlEncode(projectName));
			requestSettings.Set("requesttype", "get");
			requestSettings.Set("repeatelementxpath", "/json/values");
			ResultRow[] projects = Context.Execute((ExecutableOperation)request, requestSettings);
			foreach (ResultRow project in projects)
			{
				if (ConnectionStringParser.EqualsIgnoreCase(projectName, project.Get("name")))
				{
					projectKey = project.Get("key");
					break;
				}
			}
			if (projects.Length >= 1 && !ConnectionStringParser.IsNullOrEmpty(projectKey))
			{
				if (!projectKeys.ContainsKey(projectName))
				{
					projectKeys.Put(projectName, projectKey);
				}
			}
		}

		/// <summary>
		/// Writes a document of version 1 holding one paragraph with one text node; for field
		/// description the text lands at /JSON/fields/description/content[0]/content[0]/text.
		/// </summary>
		private void WriteRichText(BulkBody json, string field, string text)
		{
			json.Set("/JSON/fields/" + field + "/type", "doc", ValueSet<BulkValue>.Text);
			json.Set("/JSON/fields/" + field + "/version", "1", ValueSet<BulkValue>.Number);
			json.Set("/JSON/fields/" + field + "/content[0]/type", "paragraph", ValueSet<BulkValue>.Text);
			json.Set("/JSON/fields/" + field + "/content[0]/content[0]/type", "text", ValueSet<BulkValue>.Text);
			json.Set("/JSON/fields/" + field + "/content[0]/content[0]/text", text, ValueSet<BulkValue>.Text);
		}

		/// <summary>
		/// Returns the Name setting when it is present; otherwise FilePath is required, and its
		/// file-name part is returned, or the whole path when extracting that part throws.
		/// </summary>
		protected internal string GetColumnName()
		{
			string func_result = null;
			string filePath;

			if (!ConnectionStringParser.IsNullOrEmpty(Settings.Get("Name")))
			{
				func_result = Settings.Get("name");
			}
			else
			{
				filePath = Settings.Get("FilePath");
				if (ConnectionStringParser.IsNullOrEmpty(filePath))
				{
					throw JiraErrors.CreateError(393219, "Column '{0}' or '{1}' is required.", new object[] { "FilePath", "Name" });
				}
				else
				{
					try
					{
						func_result = ConnectionStringParser.GetFileName(filePath);
					}
					catch (System.Exception)
					{
						func_result = filePath;
					}
				}
			}
			return func_result;
		}

		/// <summary>
		/// Chooses the repeat path in this order: an explicit override, /json/issues when fields
		/// are disabled or an issue list is read, /json for wrapped results, CloudXPath on cloud,
		/// XPath, and finally /json.
		/// </summary>
		protected internal string ResolveRepeatXPath(bool isWrapped, bool isIssueList, string overrideXPath)
		{
			string func_result = null;

			//overrides in derived table-classes
			if (!ConnectionStringParser.IsNullOrEmpty(overrideXPath))
			{
				func_result = overrideXPath;
			}
			//For Worklogs of Issue SELECTLIST
			else if (((JqlSearchBuilder)base.SearchBuilder).IsFieldsDisabled() || isIssueList)
			{
				func_result = "/json/issues";
			}
			//wrapped result at the root
			else if (isWrapped)
			{
				func_result = "/json";
			}
			else if (IsCloudInstance && !ConnectionStringParser.IsNullOrEmpty(Settings.Get("CloudXPath")))
			{
				func_result = Settings.Get("CloudXPath");
			}
			else if (!ConnectionStringParser.IsNullOrEmpty(Settings.Get("XPath")))
			{
				func_result = Settings.Get("XPath");
			}
			else
			{
				func_result = "/json";
			}
			return func_result;
		}

		//JIRA Specific overrides
		protected internal void ApplyPagingFields(string rootXPath)
		{

			// Paging members are mapped under fixed names; Audit reads offset and limit instead of
			// startAt and maxResults.
			JiraRequestBase.AddXPathMapping(Settings, "__total", "/json/total");
			JiraRequestBase.AddXPathMapping(Settings, "__isLast", "/json/isLast");
			if (ConnectionStringParser.EqualsIgnoreCase(TableName, "Audit"))
			{
				JiraRequestBase.AddXPathMapping(Settings, "__startat", "/json/offset");
				JiraRequestBase.AddXPathMapping(Settings, "__maxresults", "/json/limit");
			}
			else
			{
				JiraRequestBase.AddXPathMapping(Settings, "__startat", "/json/startAt");
				JiraRequestBase.AddXPathMapping(Settings, "__maxresults", "/json/maxResults");
			}
			//	for SubTables __total,__startat,__maxresults
			string subTableXPath = null;
			// Sub-tables nested in issues get their own totals; for example, comments maps
			// tableTotal to /json/issues/fields/comment/total.
			if (ConnectionStringParser.EqualsIgnoreCase(TableName, "comments"))
			{
				subTableXPath = "/json/issues/fields/comment/";
			}
			else if (ConnectionStringParser.EqualsIgnoreCase(TableName, "issuechangelogs"))
			{
				subTableXPath = "/json/issues/changelog/";
			}
			else if (ConnectionStringParser.EqualsIgnoreCase(TableName, "worklogs"))
			{
				subTableXPath = "/json/issues/fields/worklog/";
			}
			else if (ConnectionStringParser.EqualsIgnoreCase(TableName, "attachments"))
			{
				subTableXPath = "/json/issues/fields/attachment/";
			}
			if (subTableXPath != null)
			{
				JiraRequestBase.AddXPathMapping(Settings, "tableTotal", subTableXPath + "total");
				JiraRequestBase.AddXPathMapping(Settings, "tableMax", subTableXPath + "maxResults");
			}
			//	column mappings
			ColumnMetadata[] columns = this.Table.GetColumns();
			// Every column is mapped against rootXPath except the unknown custom fields of issues,
			// which GetUnknownCustomFields describes instead.
			foreach (ColumnMetadata column in columns)
			{
				//unknown custom fields of issues are not mapped
				if (ConnectionStringParser.EqualsIgnoreCase(TableName, "issues") && IsUnknownCustomField(column))
				{
					continue;
				}
				MapColumnXPath(column, rootXPath);
			}
		}

		private bool IsUnknownCustomField(ColumnMetadata column)
		{
			// Unknown means a custom field type is set, the aggregate attribute is absent (an
			// empty value still counts as present) and AttributeXPath is empty.
			bool func_result = (!ConnectionStringParser.IsNullOrEmpty(column.GetAttribute("other:customFieldType"))) && column.GetAttribute("other:aggregate") == null && ConnectionStringParser.IsNullOrEmpty(column.GetAttribute("AttributeXPath"));
			return func_result;
		}

		//	custom fields of issues
		protected internal UserInputStore GetUnknownCustomFields()
		{
			// Built once per table and cached; later calls return the cached map, keyed by field
			// id.
			UserInputStore func_result = null;

			//Get cached unknown custom fields from the first call
			func_result = (UserInputStore)StateHelper.GetCached(StateHelper.GetTableCache(Context), "unKnownCustomFields");
			if (func_result == null)
			{
				func_result = new UserInputStore();

				ColumnMetadata[] columns = this.Table.GetColumns();
				int index = 0;
				while (index < columns.Length)
				{
					ColumnMetadata column = columns[index];
					if (IsUnknownCustomField(column))
					{
						// For example, relativexpath fields/customfield_5 gives id
						// fields_customfield_5, with child paths fields_customfield_5,
						// fields_customfield_5_name and fields_customfield_5_value.
						string fieldId = ConnectionStringParser.Replace(column.GetAttribute("other:relativexpath"), "/", "_");
						JiraTableBase.CustomFieldInfo field = new JiraTableBase.CustomFieldInfo(column.GetDataTypeName(), column.GetAttribute("other:customFieldType"), fieldId);

						field.SetChildPaths(new string[] { field.FieldId, field.FieldId + "_name", field.FieldId + "_value" });
						string[] namePaths = null;
						string nameFormat = field.FieldId + "_{0}_name";
						string valueFormat = field.FieldId + "_{0}_value";
						// A further underscore after the fields_customfield_ prefix adds an item
						// format with the index placed before the last segment, so
						// fields_customfield_5_id gives fields_customfield_5_{0}_id; both cases
						// include the _{0}_name and _{0}_value formats.
						if (field.FieldId.Replace("fields_customfield_", "").IndexOf('_') > -1)
						{
							int position = field.FieldId.LastIndexOf('_');
							string itemFormat = field.GetFieldId().Substring(0, position) + "_{0}_" + field.GetFieldId().Substring(position + 1);

							namePaths = new string[] {itemFormat, nameFormat, valueFormat};
						}
						else
						{
							namePaths = new string[] {nameFormat, valueFormat};
						}
						// Value paths cover the plain value and a cascading child value.
						field.SetValuePaths(new string[] {field.FieldId + "_value", field.FieldId + "_child_value"});
						field.SetNamePaths(namePaths);
						func_result.Put(fieldId, field);
					}
					index++;
				}
				StateHelper.SetCached(StateHelper.GetTableCache(Context), "unKnownCustomFields", func_result);
			}
			return func_result;
		}

		private void MapColumnXPath(ColumnMetadata column, string rootXPath)
		{
			// relativexpath goes under rootXPath, with AttributeXPath preferred when set, so root
			// /json/issues and fields/summary map to /json/issues/fields/summary; absolutexpath is
			// used as is, and a column with neither is not mapped.
			string relativeXPath = column.GetAttribute("other:relativexpath");
			if (!ConnectionStringParser.IsNullOrEmpty(relativeXPath))
			{
				JiraRequestBase.AddXPathMapping(Settings, column.GetDataTypeName(), rootXPath + "/" + ConnectionStringParser.Coalesce(column.GetAttribute("AttributeXPath"), relativeXPath));
			}
			else if (!ConnectionStringParser.IsNullOrEmpty(column.GetAttribute("other:absolutexpath")))
			{
				JiraRequestBase.AddXPathMapping(Settings, column.GetDataTypeName(), column.GetAttribute("other:absolutexpath"));
			}
		}

		public static JiraTableBase.FieldType ParseFieldType(string type)
		{
			// Matching ignores case; null or unknown text gives None.
			if (type == null)
			{
				return JiraTableBase.FieldType.None;
			}
			switch (type.ToLower())
			{
				case "labels":
					return JiraTableBase.FieldType.Labels;
				case "gh-sprint":
					return JiraTableBase.FieldType.Sprint;
				case "project":
					return JiraTableBase.FieldType.Project;
				case "multigrouppicker":
					return JiraTableBase.FieldType.MultiGroupPicker;
				case "multiuserpicker":
					return JiraTableBase.FieldType.MultiUserPicker;
				case "userpicker":
					return JiraTableBase.FieldType.UserPicker;
				case "grouppicker":
					return JiraTableBase.FieldType.GroupPicker;
				case "select":
					return JiraTableBase.FieldType.Select;
				case "multiselect":
					return JiraTableBase.FieldType.MultiSelect;
				case "multicheckboxes":
					return JiraTableBase.FieldType.MultiCheckboxes;
				case "cascadingselect":
					return JiraTableBase.FieldType.CascadingSelect;
				case "radiobuttons":
					return JiraTableBase.FieldType.RadioButtons;
				case "datetime":
					return JiraTableBase.FieldType.DateTime;
				case "textarea":
					return JiraTableBase.FieldType.TextArea;
				case "float":
					return JiraTableBase.FieldType.Float;
				case "version":
					return JiraTableBase.FieldType.Version;
				case "multiversion":
					return JiraTableBase.FieldType.MultiVersion;
				case "jwm-category":
					return JiraTableBase.FieldType.Category;
				default:
					return JiraTableBase.FieldType.None;
			}
		}

		//	Jira custom field types
		public enum FieldType
		{
			None = 0,
			CascadingSelect = 1,
			DateTime = 3,
			Float = 4,
			GroupPicker = 5,
			Labels = 7,
			MultiCheckboxes = 8,
			MultiGroupPicker = 9,
			MultiSelect = 10,
			MultiUserPicker = 11,
			Project = 12,
			RadioButtons = 13,
			Select = 15,
			Sprint = 16,
			TextArea = 17,
			UserPicker = 20,
			Version = 21,
			MultiVersion = 22,
			Category = 23
		}
		//	class to hold an unknown Jira custom field
		public sealed class CustomFieldInfo
		{
			/// <summary>
			/// Derived from the type text in the constructor.
			/// </summary>
			public JiraTableBase.FieldType FieldType;
			public string FieldId;
			public string Label;
			/// <summary>
			/// The three path lists are assigned by GetUnknownCustomFields and stay null until
			/// then.
			/// </summary>
			private string[] childPaths;
			private string[] namePaths;
			private string[] valuePaths;

			public string GetFieldId()
			{
				string func_result = FieldId;
				return func_result;
			}

			public string[] GetValuePaths()
			{
				string[] func_result = valuePaths;
				return func_result;
			}

			public void SetValuePaths(string[] paths)
			{
				valuePaths = paths;
			}

			public string[] GetNamePaths()
			{
				string[] func_result = namePaths;
				return func_result;
			}

			public void SetNamePaths(string[] paths)
			{
				namePaths = paths;
			}

			public string[] GetChildPaths()
			{
				string[] func_result = childPaths;
				return func_result;
			}

			public void SetChildPaths(string[] paths)
			{
				childPaths = paths;
			}

			public CustomFieldInfo(string label, string customFieldType, string fieldId)
			{
				this.FieldType = JiraTableBase.ParseFieldType(customFieldType);
				FieldId = fieldId;
				Label = label;
			}
		}

	}
}
