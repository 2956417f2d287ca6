/*
 * Turns SQL-style statements into requests against a search service's REST API, and turns its JSON
 * or CSV replies back into rows and schemas. QueryTreeVisitor hands each clause of a parsed query
 * to a translator and falls back to O(...) for clauses the translator refuses. SavedObjectRequest,
 * CsvExportCommand and SchemaDiscovery each set RequestUrl, HttpMethod and postdata, then run an
 * operation with themselves as the row callback. ResponseReader2 handles those replies, choosing a
 * handler by format, adding auth headers and turning HTTP failures into connector errors.
 * CsvExportCommand calls SetFormat("csv") on it, and SchemaDiscovery relies on RegisterTable
 * counting rows so its paging loops know when to fetch another page.
 */
using System;
using System.IO;
using System.Xml;
using System.Web;
using System.Net;

namespace QueryRewriting
{
	internal class QueryTreeVisitor : ClauseMarkers
	{
		public QueryTreeVisitor()
		{
		}

		/// <summary>
		/// Sets up the translator first, then lets base.ExecuteQuery walk the query. Any exception
		/// during setup is swallowed, so the base walk still runs. Afterwards each translator error
		/// of kind ID is passed to I(...). When that error's term is a Binary that is a Wrapper, or
		/// whose O() is a GroupExpression, and d() is not null, the inner O() term is passed
		/// instead of the Binary itself. The cursor is disposed in the finally block even if I(...)
		/// throws.
		/// </summary>
		protected internal override ErrorReport ExecuteQuery(JobHandle job)
		{
			ErrorReport report;
			try
			{
				query = job;
				translator = new SplunkQueryTranslator(job, ColumnKind.SELECT);
				translator.SetFieldCatalog(OperationHelper.b(bxz, query.GetTableName()));
				translator.SetSettings(OperationHelper.f(bxz, null, null, query.GetTableName(), true, true));
				// For a data model search these inherited flags are all turned off and no search
				// command is built; every other search builds its command here.
				if (translator.IsDataModelSearch()) {
					bxo = false;
					bxl = false;
					bxp = false;
					e = false;
					q = false;
					A = false;
					bxm = false;
					bxn = false;
					i = false;
					W = false;
					x = false;
				} else {
					translator.BuildSearchCommand();
				}
				translator.GetTablePath();
			}
			catch (Exception) 
			{
			}
			report = base.ExecuteQuery(job);
			Cursor<ErrorMessage> errorCursor = translator.GetErrors().H();
			try
			{
			while (errorCursor.MoveNext ()) {
				ErrorMessage error = errorCursor.Current;
				if (error.a == ErrorKind.ID) {
					KeyedMap<object,object> markers = d() ;
					
					if (error.T is Binary) {
						Binary binary = (Binary)error.T;
						if ((binary is Wrapper || binary.O () is GroupExpression) && markers != null) {
							error.T = binary.O ();
						}
					}
					I (error.T, ErrorKind.ID);
				}
			}}
			finally
			{
				if (errorCursor != null) errorCursor.Dispose ();
			}
			return report;
		}

		/// <summary>
		/// Returns whatever TryAddSelectField reports. A ConnectorException hands the column to
		/// O(...) and the method returns false; other exceptions propagate.
		/// </summary>
		protected internal override bool VisitColumn(ColumnReference2 column)
		{
			bool returnFlag = false;
			try
			{
				returnFlag = translator.TryAddSelectField(column, query);
			}
			catch (ConnectorException)
			{
				O(column);
			}
			return returnFlag;
		}

		/// <summary>
		/// The sort clause is built from query.lh(), not from the source argument. A
		/// ConnectorException sends query.lh() to O(...) and the method returns false.
		/// </summary>
		protected internal override bool VisitSource(AliasedExpression source)
		{
			bool returnFlag = false;
			try
			{
				returnFlag = translator.BuildSortClause(query.lh());
			}
			catch (ConnectorException)
			{
				O(query.lh());
			}
			return returnFlag;
		}

		/// <summary>
		/// Without a translator (setup failed before it was assigned) the predicate goes straight
		/// to O(...). An exception from TryProcess is only logged, and the method returns false
		/// without calling O(...).
		/// </summary>
		protected internal override bool VisitPredicate(Expression expression)
		{
			if (translator == null)
			{
				O(expression);
				return false;
			}
			bool returnFlag = false;
			try
			{
				returnFlag = translator.TryProcess(expression);
			}
			catch (Exception ex)
			{
				if (bxz.ET() != null) bxz.ET().Y(3, LogLevel.iK, Compare.le(ex), new object[0]);
			}
			return returnFlag;
		}

		/// <summary>
		/// O(...) is called whenever the head was not accepted, whether TryAddHead returned false
		/// or threw after its error was logged.
		/// </summary>
		protected internal override bool VisitProjection(Expression expression)
		{
			bool returnFlag = false;
			try
			{
				returnFlag = translator.TryAddHead(query.t());
			}
			catch (Exception ex)
			{
				if (bxz.ET() != null) bxz.ET().Y(3, LogLevel.iK, Compare.le(ex), new object[0]);
			}
			if (!returnFlag)
			{
				O(expression);
			}
			return returnFlag;
		}

		protected internal override bool VisitGrouping(Expression expression)
		{
			bool returnFlag = false;
			try
			{
				returnFlag = translator.SetTailAllowed(expression);
				if (!returnFlag)
				{
					O(expression);
				}
			}
			catch (Exception)
			{
				O(expression);
			}
			return returnFlag;
		}

		/// <summary>
		/// Succeeds only when the having clause is built and CanIncludeFields also allows it;
		/// because of &amp;&amp;, CanIncludeFields is not called when the first part fails.
		/// </summary>
		protected internal override bool VisitJoin(Condition condition)
		{
			bool returnFlag = false;
			try
			{
				returnFlag = translator.BuildHavingClause(condition, new SqlBuilder()) && translator.CanIncludeFields();
			}
			catch (Exception)
			{
				O(condition);
			}
			return returnFlag;
		}

		/// <summary>
		/// Exactly two table and column pairs get special handling: datasets.DATAMODELID and
		/// searchjobs.sid. For those, c(Outcome.Handled) is called and a kfp value is returned. Any
		/// other pair, or an exception, yields null.
		/// </summary>
		protected internal override object ValidateRequestParam(Binary expression, SqlTable table, string column)
		{
			try
			{
				if ((Compare.sm(table.V(), "datasets") && Compare.sm(column, "DATAMODELID")) || (Compare.sm(table.V(), "searchjobs") && Compare.sm(column, "sid")))
				{
					c(Outcome.Handled);
					return new kfp(kfp.jm.jv, -1);
				}
			}
			catch (Exception)
			{
			}
			return null;
		}

		private SplunkQueryTranslator translator;

		private JobHandle query;
	}

	internal class TextHelpers
	{
		public static bool HasMatch(string v, string v2)
		{
			// The result is the negation of Compare.yO on the first match's O() value.
			return !Compare.yO(new PatternMatcher(v2).G(v).O());
		}

		/// <summary>
		/// Compare.yO is checked once on the first match. After that, group 0 of the current match
		/// is added and the loop continues for as long as match.n() returns true.
		/// </summary>
		public static CacheList<string> SplitByPattern(string v, string v2)
		{
			CacheList<string> matches = new CacheList<string>();
			Ai match = new PatternMatcher(v2).G(v);
			if (!Compare.yO(match.O())) {
				do {
					matches.Add(match.y(0));
				} while (match.n());
			}
			return matches;
		}

		/// <summary>
		/// Splits on | characters that lie outside double quotes and trims each piece. A backslash
		/// sets flag, so the next character is copied as it is and flag clears again; an escaped
		/// quote therefore does not toggle flag2. Example: a | "b|c" | d gives a, "b|c" and d. A
		/// trailing piece is added only if it has characters, so text ending in | adds nothing
		/// more, while an empty piece between two pipes is kept.
		/// </summary>
		public static CacheList<string> SplitPipeList(string str)
		{
			CacheList<string> parts = new CacheList<string>();
			bool flag = false;
			bool flag2 = false;
			int length = str.Length;
			SqlBuilder current = new SqlBuilder();
			
			for (int i = 0; i < length; i++) {
				char c = str[i];
				if (c == '\\' || flag) {
					flag ^= true;
					current.XX(c);
				} else if (c == '"') {
					flag2 ^= true;
					current.XX(c);
				} else if (c == '|' && !flag2) {
					parts.Add(current.ToString().Trim());
					current = new SqlBuilder();
				} else {
					current.XX(c);
				}
			}
			var str2 = current.ToString();
			if ( str2.Length > 0) {
				parts.Add(str2.Trim());
			}
			return parts;
		}
		
		public static string BuildNamespacePath(string v1, string v2)
		{
			// Gives servicesNS/-/ when the scheme, passed through Compare.sV with "Basic" as the
			// second argument, matches "accesstoken" under Compare.sm; otherwise v1 is used as the
			// owner segment.
			return "servicesNS/" + ((Compare.sm(Compare.sV(v2, "Basic"), "accesstoken") ? "-" : v1)) + "/";
		}
	}

	internal class SavedObjectRequest : SearchQueryExecutor, IOperation, IRowCallback
	{
		/// <summary>
		/// Filled from each column's other:internalname property and later applied to Parameters
		/// when the first record arrives.
		/// </summary>
		private KeyedMap<string,string> internalNames = new KeyedMap<string, string>();
		
		/// <summary>
		/// Rows kept by AddRecord; ReportResults writes them back out after the request.
		/// </summary>
		private CacheList<OAuthSettings> records = new CacheList<OAuthSettings>();
		
		private string objectName = null;

		/// <summary>
		/// ApplyParameters must run before Submit, because it sets up RequestUrl, the internal name
		/// map and objectName.
		/// </summary>
		public void Configure(OAuthContext context)
		{
			ApplyParameters(context);
			Submit();
		}

		/// <summary>
		/// Passes this object as the callback to ApplyOperation, and only afterwards reports
		/// whatever records were collected.
		/// </summary>
		public void Submit()
		{
			BuildRequestBody();
			ApplyOperation(TypeRegistry, connectionSettings, this, operationSettings);
			ReportResults();
		}

		/// <summary>
		/// When searchBuilder.J() is true, the parameters are cleared and replaced by a single
		/// description value built by UpdateObjects, with every "{}," removed. DELETE is used only
		/// for a DELETE statement outside that mode; every other case posts. output_mode=json is
		/// joined with ? or &amp;: a URL such as base/x becomes base/x?output_mode=json, and
		/// base/x?a=1 becomes base/x?a=1&amp;output_mode=json.
		/// </summary>
		public void BuildRequestBody()
		{
			ParameterMap requestParams = searchBuilder.F();
			string text = searchBuilder.k();
			if (searchBuilder.J())
			{
				requestParams.Clear();
				string text2 = UpdateObjects(text);
				text2 = Compare.Pv(text2, "{},", "");
				requestParams.F("description", text2);
			}
			base.HttpMethod = ((QueryStatement.A().Equals(ColumnKind.DELETE) && !searchBuilder.J()) ? "DELETE" : "POST");
			RequestUrl = BaseUrl + text;
			RequestUrl = RequestUrl + ((RequestUrl.Contains("?") ? "&" : "?")) + "output_mode=json";
			connectionSettings.aC("postdata", SearchQueryExecutor.BuildQueryString(requestParams));
			connectionSettings.aC("repeatElementXpath", requestContext.Mf(OperationHelper.SV(QueryStatement.A()) + "RepeatElementXPath"));
			PrepareRequest();
		}

		public void ReportResults()
		{
			// For DELETE the affected row count is fixed at 1; for other statements it is
			// records.Yq(). A first row is emitted, and then one more per kept record.
			requestContext.gT().aC("@affectedrows", "" + ((!QueryStatement.A().Equals(ColumnKind.DELETE) ? records.Yq() : 1)));
			requestContext.gq();
			foreach (OAuthSettings record in records)
			{
				requestContext.gT().XT(null);
				requestContext.gT().XE(true);
				requestContext.gT().Xq(record.gf());
				requestContext.gT().XR(record.gv());
				requestContext.gq();
			}
		}

		/// <summary>
		/// objectName is read from the statement's columns first, and from its foreign key only
		/// when Compare.yO holds for the first result.
		/// </summary>
		public void ApplyParameters(OAuthContext context)
		{
			Initialize(context);
			RequestUrl = BaseUrl + searchBuilder.k();
			Column[] columns = diagnostics.c();
			for (int i = 0; i < columns.Length; i++)
			{
				Column column = columns[i];
				OperationHelper.G(column, internalNames, "other:internalname");
			}
			objectName = OperationHelper.SH(QueryStatement.H().GetColumns(), "ObjectName");
			if (Compare.yO(objectName))
			{
				objectName = OperationHelper.ST(QueryStatement.H().GetForeignKey(), "ObjectName");
			}
		}

		public string GetBlankString()
		{
			string str = "";
			return str;
		}

		/// <summary>
		/// Parameters is taken from the first record only and mapped with internalNames. An Id
		/// starting with "http" is replaced by IdParser's W() result; if parsing throws, the
		/// original Id stays. When searchBuilder.J() is true, only records whose objectname matches
		/// objectName are kept, or all of them when Compare.yO holds for objectName.
		/// </summary>
		public void CollectRecord(OAuthSettings record)
		{
			if (Parameters == null)
			{
				Parameters = (ParameterMap)record.gf();
				OperationHelper.SE(Parameters, internalNames);
			}
			string left = record.XD("Id");
			if (!Compare.yO(left) && left.StartsWith("http"))
			{
				try
				{
					record.aC("Id", new IdParser(left).W());
				}
				catch (Exception)
				{
				}
			}
			if (searchBuilder.J())
			{
				string text = record.XD("objectname");
				if (Compare.sm(text, objectName) || Compare.yO(objectName))
				{
					AddRecord();
				}
			}
			else
			{
				AddRecord();
			}
		}

		/// <summary>
		/// Takes the context's current record, copies the gT() values onto it through Compare.PZ,
		/// keeps it, then calls Mv(null) on the context.
		/// </summary>
		private void AddRecord()
		{
			OAuthSettings record = requestContext.gE();
			record.XE(true);
			Compare.PZ(requestContext.gT(), record, false);
			records.Add(record);
			requestContext.Mv(null);
		}
	}

	internal class CsvExportCommand : CsvExportBase
	{
		/// <summary>
		/// Switches the shared reader to CSV before either URL is built. With an SID in the request
		/// context, the existing job's results are fetched: count comes from RowScanDepth, or
		/// DefaultPageSize if that is missing, and the path uses servicesNS/user/app when a user
		/// context is given and services otherwise. Without an SID, the table metadata drives a
		/// POST to the table path with /search/jobs rewritten to /search/v2/jobs and /export
		/// appended.
		/// </summary>
		public override void BuildRequest()
		{
			((ResponseReader2)TypeRegistry).SetFormat("csv");
			string text = requestContext.Mf("SID");
			if (!Compare.yO(text))
			{
				int num = Compare.se(connectionSettings.XD("RowScanDepth"), SearchQueryExecutor.DefaultPageSize);
				string text2 = requestContext.Mf("UserContext");
				string text3 = requestContext.Mf("AppContext");
				string text4 = (Compare.yO(text2) ? "services" : ("servicesNS/" + text2 + "/" + text3));
				// A / is added only when BaseUrl does not already end with one, so the two path
				// parts never run together.
				RequestUrl = BaseUrl + ((!BaseUrl.EndsWith("/")) ? "/" : "" ) + text4 + "/search/v2/jobs/" + text + "/results?output_mode=csv&count=" + num;
			}
			else
			{
				SearchResult table = OperationHelper.I(requestContext, requestContext.Mf("tablename"), true);
				isIndex = Compare.st(table.BY("isIndex"), false);
				search = Compare.sV(table.BY("search"), "");
				isSavedSearch = Compare.st(table.BY("savedSearch"), false);
				HttpMethod = "post";
				allStrings = Compare.sm(connectionSettings.XD("TypeDetectionScheme"), "None");
				RequestUrl = BaseUrl + table.BY("OTHER:TABLEPATH");
				RequestUrl = Compare.Pv(RequestUrl, "/search/jobs", "/search/v2/jobs");
				RequestUrl += "/export";
				connectionSettings.aC("postdata", SearchQueryExecutor.BuildQueryString(BuildSearchParams(table)));
			}
			connectionSettings.aC("RowDelimiter", "\n");
			connectionSettings.aC("TrimSpaces", "true");
		}

		public override void InitializeIfEmpty()
		{
			if (Compare.yO(TableName))
			{
				base.InitializeIfEmpty();
			}
		}

		/// <summary>
		/// Only one row is sampled unless TypeDetectionScheme is Rowscan, in which case
		/// RowScanDepth (or DefaultPageSize) is used; the same number feeds both the head stage and
		/// auto_finalize_ec. Example: Rowscan with RowScanDepth 50 gives "&lt;search&gt; | head
		/// 50". When the Compare.ow check on the trimmed search and "|" passes, the builder is cut
		/// back through c(...) before the head stage is appended.
		/// </summary>
		public ParameterMap BuildSearchParams(SearchResult table)
		{
			int num = 1;
			if (Compare.sm(connectionSettings.XD("TypeDetectionScheme"), "Rowscan"))
			{
				num = Compare.se(connectionSettings.XD("RowScanDepth"), SearchQueryExecutor.DefaultPageSize);
			}
			SqlBuilder builder = new SqlBuilder(table.BY("search"));
			if (Compare.ow(builder.ToString().Trim(), "|", false))
			{
				builder.c(builder.k() - builder.k("|"));
			}
			builder.XX(" | head " + num);
			// Outside compressed mode, a fields stage is appended that lists internal fields for
			// removal from the export.
			if (!IsCompressed)
			{
				builder.XX(" | fields - index, user, eventtype, _bkt, _cd, _indextime, _kv, _raw, _serial, _si, _sourcetype, _subsecond ");
			}
			ParameterMap searchParams = new ParameterMap();
			searchParams.F("search", builder.ToString());
			searchParams.F("exec_mode", "oneshot");
			searchParams.F("field_list", "*");
			searchParams.F("output_mode", "csv");
			searchParams.F("auto_finalize_ec", num.ToString());
			return searchParams;
		}

		/// <summary>
		/// An index with no collected fields gets only the default and source fields. Otherwise the
		/// collected names become fields, or the defaults are used if none were collected.
		/// Streaming adds JobId and an SID field whose source is also JobId, and a saved search
		/// adds its search parameters. base.BuildOutputSchema runs in every case, after U is
		/// filled.
		/// </summary>
		public override void BuildOutputSchema()
		{
			if (isIndex && fieldCollector.m().Yq() == 0)
			{
				AddDefaultFields();
				AddSourceFields();
			}
			else
			{
				if (fieldCollector.m().Yq() == 0)
				{
					AddDefaultFields();
				}
				else
				{
					KeyedMap<string,string> usedNames = new KeyedMap<string, string>();
					KeyedMap<string,xT> fieldTypes = fieldCollector.Q();
					foreach (string text in Compare.OB(Compare.lc(fieldCollector.m()), true))
					{
						xT fieldType = fieldTypes.c(text);
						// Collected names are made unique without regard to case, and each chosen
						// name is stored lowercased so later clashes are caught. With allStrings
						// set, every type is "string".
						string text2 = MakeUniqueName(text, usedNames);
						usedNames.c(text2.ToLower(), "");
						SchemaField field = new SchemaField(text2, allStrings ? "string" : fieldType.d(), text, null, null) ;
						U.Add(field);
					}
				}
				if (IsStreaming)
				{
					U.Add( new SchemaField("JobId", "string", "JobId", null, null) );
					SchemaField sidField = new SchemaField("SID", "string", "JobId", null, null);
					sidField.Q = true;
					U.Add(sidField);
				}
				if (isSavedSearch)
				{
					AddSearchParamFields();
					AddTemplateParams(search);
				}
			}
			base.BuildOutputSchema();
		}

		/// <summary>
		/// Feeds each key of the record and its value into fieldCollector, which BuildOutputSchema
		/// reads later.
		/// </summary>
		public override void ApplyRecordFields(OAuthSettings record)
		{
			DictionaryCursor keys = Compare.rk((ParameterMap)record.gf());
			while (keys.KD()) {
				string text = (string)keys.gZ();
				this.fieldCollector.p(text, record.XD(text));
			}
		}

		/// <summary>
		/// Returns v unchanged when its lowercased form is unused; otherwise it tries v_1, v_2 and
		/// so on. Example: with "host" and "host_1" taken, "Host" becomes "Host_2".
		/// </summary>
		private string MakeUniqueName(string v, KeyedMap<string,string> v2)
		{
			string str;
			if (!v2.ContainsKey(v.ToLower()))
			{
				str = v;
			}
			else
			{
				int i = 1;
				string str2;
				for (str2 = v + "_" + i; v2.ContainsKey(str2.ToLower()); str2 = (v + "_" + (++i)))
				{
				}
				str = str2;
			}
			return str;
		}

		private void AddDefaultFields()
		{
			U.Add(new SchemaField("_raw", "string", "_raw", null, null));
			U.Add(new SchemaField("_time", "datetime", "_time", null, null));
			// _indextime is added only for non-index tables.
			if (!isIndex)
			{
				U.Add(new SchemaField("_indextime", "string", "_indextime", null, null));
			}
			U.Add(new SchemaField("_cd", "string", "_cd", null, null));
		}

		private void AddSourceFields()
		{
			U.Add(new SchemaField("source", "string", "source", null, null));
			U.Add(new SchemaField("sourcetype", "string", "sourcetype", null, null));
		}

		private void AddSearchParamFields()
		{
			SchemaField field = new SchemaField("earliest", "string", "earliest", null, null);
			AddSearchParam(field);
			field = new SchemaField("latest", "string", "latest", null, null);
			AddSearchParam(field);
			field = new SchemaField("nosubstitution", "boolean", "nosubstitution", null, null);
			AddSearchParam(field);
		}

		/// <summary>
		/// Avoids duplicates: if a field with a matching k() already exists, that field is marked
		/// as a search parameter and mirror instead of a second one being added.
		/// </summary>
		private void AddSearchParam(SchemaField field)
		{
			int num = IndexOfField(field);
			if (num > -1)
			{
				SchemaField existing = U.ai(num);
				existing.e("other:issearchparam", "true");
				existing.e("other:mirror", "true");
				return;
			}
			
			field.e("other:issearchparam", "true");
			field.e("other:mirror", "true");
			U.Add(field);
		}

		/// <summary>
		/// Linear scan; returns the position of the first field in U whose k() matches under
		/// Compare.sm, or -1 when none does.
		/// </summary>
		private int IndexOfField(SchemaField field)
		{
			int num = -1;
			foreach (SchemaField existing in U)
			{
				num++;
				if (Compare.sm(existing.k(), field.k()))
				{
					return num;
				}
			}
			return -1;
		}

		/// <summary>
		/// Each $token$ in the saved search becomes a parameter field with the dollar signs
		/// removed; for example "earliest=$start$" adds a field named start. Errors are logged when
		/// a logger exists and otherwise ignored.
		/// </summary>
		private void AddTemplateParams(string str)
		{
			try
			{
				foreach (string obj in TextHelpers.SplitByPattern(str, "\\$[a-zA-Z0-9-_]+?\\$"))
				{
					AddSearchParam(new SchemaField(obj.Replace("$", "")));
				}
			}
			catch (Exception ex)
			{
				ColumnBuilder logger = connection.ET();
				if (logger != null) logger.oE(3, LogLevel.iK, ex);
			}
		}

		private string search;

		private bool isSavedSearch = false;
		
		private bool isIndex = false;
		
		private xe fieldCollector = new xe();
		
		private bool allStrings = false;
	}

	internal partial class SchemaDiscovery : SchemaDiscoveryBase
	{
		/// <summary>
		/// Rows received on the current page; RegisterTable increments it and the Load methods
		/// compare it with PageSize.
		/// </summary>
		private int pageCount;
		
		/// <summary>
		/// Paging offset for the current phase; StartPhase resets it to zero.
		/// </summary>
		private int offset;
		
		private DiscoveryPhase phase;
		
		/// <summary>
		/// Table definitions gathered across all phases, keyed by table name and written out by
		/// CreateTables.
		/// </summary>
		private KeyedMap<string,SchemaDiscovery.TableDefinition> tables;
		private SchemaDiscovery.TableDefinition current;

		/// <summary>
		/// Counts every record, including skipped metric indexes, so that paging still sees a full
		/// page. Indexes become search index="name" tables. Saved searches copy each aliased
		/// content_ value and use the author and app namespace path; they are flagged savedsearch
		/// only when neither links_alerts nor links_reschedule is present. Data models make one
		/// table for RootObject, or one per listed object keyed objectName + "In" + model name, so
		/// object A in model Web becomes AInWeb.
		/// </summary>
		public override void RegisterTable(OAuthSettings record)
		{
			this.pageCount++;
			this.current = new SchemaDiscovery.TableDefinition();
			this.current.Description = record.XD("Description");
			if (this.phase == DiscoveryPhase.Indexes)
			{
				if (!Compare.sm(record.XD("content_datatype"), "metric"))
				{
					this.current.AddProperty("other:isIndex", "true");
					string text = "services/search/v2/jobs";
					this.current.AddProperty("other:search", "search index=\"" + record.XD("name") + "\"");
					this.current.Path = text;
					this.tables.c(record.XD("name"), this.current);
				}
			}
			else if (this.phase == DiscoveryPhase.SavedSearches)
			{
				DictionaryCursor aliases = SearchQueryExecutor.ParameterAliases.x();
				while (aliases.KD())
				{
					string text2 = (string)aliases.gZ();
					string text3 = record.XD("content_" + SearchQueryExecutor.ParameterAliases.c(text2));
					if (!Compare.yO(text3))
					{
						this.current.AddProperty("other:" + text2, text3);
					}
				}
				string text = TextHelpers.BuildNamespacePath(record.XD("author"), this.authScheme) + record.XD("acl_app") + "/search/jobs";
				this.current.Path = text;
				if (record.XD("links_alerts") == null && record.XD("links_reschedule") == null)
				{
					this.current.AddProperty("other:savedsearch", "true");
				}
				this.tables.c(record.XD("name"), this.current);
			}
			else if (this.phase == DiscoveryPhase.DataModels)
			{
				if (!Compare.yO(record.XD("objectnamelist")))
				{
					string text = TextHelpers.BuildNamespacePath(connectionSettings.XD("user"), this.authScheme) + "search/search/jobs";
					if (Compare.sm(record.XD("objectnamelist"), "RootObject"))
					{
						this.current.AddProperty("other:search", "| from datamodel " + record.XD("modelname"));
						this.current.Path = text;
						this.tables.c(record.XD("modelname"), this.current);
					}
					else
					{
						string[] array = Compare.wt(record.XD("objectnamelist"), ",");
						for (int index = 0; index < array.Length; index++)
						{
							string objectName = array[index];
							this.current = new SchemaDiscovery.TableDefinition();
							this.current.Description = record.XD("Description");
							this.current.AddProperty("other:search", "| datamodel " + record.XD("modelname") + " " + objectName + " search ");
							this.current.Path = text;
							this.tables.c(objectName + "In" + record.XD("modelname"), this.current);
						}
					}
				}
			}
		}

		/// <summary>
		/// Emits one VIEW row per table, including its path and description, and adds each stored
		/// property as an extra column.
		/// </summary>
		private void WriteTable(string v, SchemaDiscovery.TableDefinition v2)
		{
			requestContext.gT().XT(null);
			requestContext.aD("TableName", v);
			requestContext.aD("BaseSchemaName", connection.ED());
			requestContext.aD("BaseCatalogName", connection.SZ());
			requestContext.aD("TableType", "VIEW");
			requestContext.aD("OTHER:TABLEPATH", v2.Path);
			requestContext.aD("other:tablename", v);
			requestContext.aD("Description", v2.Description);
			foreach (string text in v2.properties.O())
			{
				requestContext.aD(text, v2.properties.c(text));
			}
			requestContext.gq();
		}

		/// <summary>
		/// Must run before each Load method, since every phase pages from offset zero with a fresh
		/// row count.
		/// </summary>
		private void StartPhase(DiscoveryPhase newPhase)
		{
			this.phase = newPhase;
			this.pageCount = 0;
			this.offset = 0;
		}

		/// <summary>
		/// Phases run in a fixed order: saved searches, then data models, then indexes only when
		/// includeindexes (true by default) is on. The auth scheme is read first because the
		/// namespace paths depend on it.
		/// </summary>
		public override void InitializeDiscovery()
		{
			this.tables = new KeyedMap<string,SchemaDiscovery.TableDefinition>();
			HttpMethod = "get";
			authScheme = connectionSettings.XD("Authorization");
			StartPhase(DiscoveryPhase.SavedSearches);
			LoadSavedSearches();
			StartPhase(DiscoveryPhase.DataModels);
			LoadDataModels();
			if (connection.PZ("includeindexes", true))
			{
				StartPhase(DiscoveryPhase.Indexes);
				LoadIndexes();
			}
		}

		public override void ResetDiscovery()
		{
		}

		/// <summary>
		/// Fetches one page and, if RegisterTable counted at least PageSize rows, moves the offset
		/// on and calls itself again. Example: with PageSize 100 and 100 rows returned, the next
		/// request uses offset=100. A short page ends the recursion.
		/// </summary>
		private void LoadSavedSearches()
		{
			TypeRegistry = new ResponseReader2();
			RequestUrl = BaseUrl + TextHelpers.BuildNamespacePath(connectionSettings.XD("user"), this.authScheme) + "-/saved/searches?count=" + PageSize + "&offset=" + offset + "&output_mode=json&f=dispatch.latest_time&f=dispatch.earliest_time&f=qualifiedSearch";
			operationSettings.Ol(RequestUrl);
			operationSettings.W().Clear();
			operationSettings.H("/json/entry");
			connectionSettings.aC("requesttype", "get");
			ApplyOperation(TypeRegistry, connectionSettings, this, operationSettings);
			if (pageCount >= PageSize)
			{
				offset += pageCount;
				pageCount = 0;
				LoadSavedSearches();
			}
		}

		/// <summary>
		/// Pages like LoadSavedSearches. It marks the request ISSUBTABLE so the reader gathers the
		/// content descriptions.
		/// </summary>
		private void LoadDataModels()
		{
			TypeRegistry = new ResponseReader2();
			RequestUrl = BaseUrl + TextHelpers.BuildNamespacePath(connectionSettings.XD("user"), this.authScheme) + "-/datamodel/model?count=" + PageSize + "&offset=" + offset + "&output_mode=json&concise=0";
			connectionSettings.aC("requesttype", "get");
			connectionSettings.aC("ISSUBTABLE", "true");
			operationSettings.Ol(RequestUrl);
			operationSettings.W().Clear();
			operationSettings.H("/json/entry/content");
			ApplyOperation(TypeRegistry, connectionSettings, this, operationSettings);
			if (pageCount >= PageSize)
			{
				offset += pageCount;
				pageCount = 0;
				LoadDataModels();
			}
		}

		/// <summary>
		/// Pages like the other loaders, with ISSUBTABLE set to false so the reader does not gather
		/// descriptions.
		/// </summary>
		private void LoadIndexes()
		{
			TypeRegistry = new ResponseReader2();
			RequestUrl = BaseUrl + "services/data/indexes?count=" + PageSize + "&offset=" + offset + "&output_mode=json&datatype=all";
			connectionSettings.aC("requesttype", "get");
			connectionSettings.aC("ISSUBTABLE", "false");
			operationSettings.Ol(RequestUrl);
			operationSettings.W().Clear();
			operationSettings.H("/json/entry");
			ApplyOperation(TypeRegistry, connectionSettings, this, operationSettings);
			if (pageCount >= PageSize)
			{
				offset += pageCount;
				pageCount = 0;
				LoadIndexes();
			}
		}

		/// <summary>
		/// Writes every table definition gathered by the discovery phases, one row per key.
		/// </summary>
		public override void CreateTables()
		{
			DictionaryCursor names = Compare.rG<string, SchemaDiscovery.TableDefinition>(tables);
			while (names.KD()) {
				string text = (string)names.gZ();
				WriteTable(text, tables.c(text));
			}
		}

		private string authScheme = "Basic";
		public sealed class TableDefinition
		{
			public string Path;
			
			public string Description;
			
			public KeyedMap<string,string> properties;

			public TableDefinition()
			{
				this.properties = new KeyedMap<string, string>();
			}

			public void AddProperty(string q, string r)
			{
				this.properties.c(q, r);
			}
		}
	}

	internal class EventCollectorConnection : iUW
	{
		private bool useEventCollector = false;

		/// <summary>
		/// The collector token scheme posts to services/collector/event with the token header and
		/// reads error text from /json/text. Every other scheme makes a GET that lists at most one
		/// search job.
		/// </summary>
		public override void PrepareRequest()
		{
			useEventCollector = Compare.sm(connection.ET("AuthScheme"), "HTTPEventCollectorToken");
			if (useEventCollector)
			{
				HttpMethod = "post";
				RequestUrl = BaseUrl + "services/collector/event";
				operationSettings.c("test" );
				((HttpRequest)operationSettings).c("Splunk " + connection.ET("HTTPEventCollectorToken") );
				KeyedMap<string,string[]> errorPaths = new KeyedMap<string, string[]>();
				errorPaths.c("errormessagepath", new string[]
				{
					"/json/text"
				});
				operationSettings.qr(errorPaths);
				return;
			}
			HttpMethod = "get";
			RequestUrl = BaseUrl + "services/search/v2/jobs?output_mode=json&count=1";
		}

		/// <summary>
		/// Only in collector mode, an exception whose message matches "Invalid data format." is
		/// treated as success. Everything else is rethrown with its original stack trace.
		/// </summary>
		public override void ExecuteSafely()
		{
			try
			{
				base.ExecuteSafely();
			}
			catch (Exception ex)
			{
				if (useEventCollector && Compare.oC(Compare.le(ex), "Invalid data format.", true))
				{
					return;
				}
				throw;
			}
		}
	}

	internal class ResponseReader2 : iUc
	{
		private bool isSubTable;
		
		private bool isSubTableUpdate;
		
		private SqlBuilder descriptions = new SqlBuilder();
		
		private int descriptionCount = 0;
		
		private bool firstChunk = true;
		
		private string format = "json";

		public ResponseReader2() : base("")
		{
		}

		/// <summary>
		/// Read the subtable flags and reset the per-response state, so that descriptions and the
		/// first-chunk check from an earlier response do not carry over.
		/// </summary>
		public override void BeginResponse(string str, string str2)
		{
			isSubTable = Compare.st(d.Mf("issubtable"), false);
			isSubTableUpdate = Compare.st(d.Mf("issubtableupdate"), false);
			GetTransport().t(isSubTable || isSubTableUpdate);
			this.firstChunk = true;
			descriptionCount = 0;
			descriptions.c(0);
			base.BeginResponse(str, str2);
		}

		/// <summary>
		/// Joins non-empty description values with ", "; empty ones are skipped and do not add a
		/// separator.
		/// </summary>
		public override void AppendDescription(OAuthContext context)
		{
			string text = context.gT().XD("description");
			if (!Compare.yO(text))
			{
				if (++descriptionCount > 1)
				{
					descriptions.XX(", ");
				}
				descriptions.XX(text);
			}
		}

		/// <summary>
		/// An update response stores the joined descriptions as a single response value. A subtable
		/// with at least one description is parsed again. With one description, /json/objects is
		/// used as the repeat path and the path map strips the repeat prefix. With more, the
		/// gathered text is passed to YT with "[" and to XX with "]" before parsing.
		/// </summary>
		public override void EndResponse()
		{
			base.EndResponse();
			if (isSubTableUpdate)
			{
				d.aD("response", descriptions.ToString());
				d.gq();
				return;
			}

			if (!isSubTable || descriptionCount <= 0) return;
			
			LW reader = new LW(d);
			if (descriptionCount <= 1)
			{
				var paths = new CacheList<string>();
				paths.Add("/json/objects");
				reader.ga( paths );
				reader.gU(BuildPathMap());
			}
			else
			{
				descriptions.YT(0, "[").XX("]");
			}
			ParseObjects(reader, descriptions.ToString());
		}

		/// <summary>
		/// When a.J() returns 0 after the parse, a second reader parses the response again. If its
		/// first row has messages_type "fatal", a 500 error carrying messages_text is thrown.
		/// </summary>
		private void ParseObjects(LW a, string text)
		{
			a.O(true);
			a.s(false);
			a.L(LW.air);
			a.h(text, efk.K, "/json", true);
			if (a.J() == 0)
			{
				a = new LW(d);
				a.oT(new ParameterMap(), "/json", true);
				try
				{
					a.m(new im().L(efi));
				}
				catch (Exception)
				{
				}
				if (a.r().Yq() > 0)
				{
					OAuthSettings message = a.r().ai(0);
					if (Compare.sm(message.XD("messages_type"), "fatal"))
					{
						throw ErrorFactory2.Create("500", message.XD("messages_text"));
					}
				}
			}
		}

		/// <summary>
		/// Logs the message when a logger exists. A non-Ax exception with status 200 whose efi.Q()
		/// matches neither json nor csv is reported as an invalid URL. A 404 becomes a Div
		/// exception. For Ax, parsed error text, when present, replaces the message and the status
		/// code is kept.
		/// </summary>
		public override void HandleError(Exception ex)
		{
			if (ex != null)
			{
				int num = efi.p();
				string message = Compare.le(ex);
				object obj = d.Mg("connection");
				if (obj is ConnectionParams)
				{
					ColumnBuilder logger = ((ConnectionParams)obj).ET() ;
					if (logger != null) logger.Y(2, LogLevel.iK, message, new object[0]);
				}
				bool flag = ex is Ax;
				if (!flag)
				{
					flag = (num != 200 || (Compare.oC(efi.Q(), "json", true) || Compare.oC(efi.Q(), "csv", true)));
					if (!flag)
					{
						throw ErrorFactory2.Create("Invalid URL", "The specified URL is incorrect for a Splunk connection. Example of a correct url format: http://localhost:8089");
					}
				}
				if (num == 404)
				{
					throw new Div(message);
				}
				if (ex is Ax)
				{
					ic errorParser = new ic(efi, efj);
					errorParser.r( true );
					errorParser.u( efm.H() );
					if (!Compare.yO(errorParser.d()))
					{
						base.HandleError(new Ax(string.Concat(num), errorParser.d()));
						return;
					}
				}
			}
			base.HandleError(ex);
		}

		/// <summary>
		/// A ContentType other than application/json is passed to the session; otherwise the
		/// session keeps what base.ConfigureSession set.
		/// </summary>
		public override void ConfigureSession()
		{
			base.ConfigureSession();
			efj.Op(10000);
			string text = d.Mf("ContentType");
			if (text != null && !Compare.sm(text, "application/json"))
			{
				efj.qE(text);
			}
		}

		/// <summary>
		/// Handler choice goes in order: the Xml result limit first, then the raw format, then csv,
		/// and otherwise a JSON handler whose repeat paths gain subRepeatElementXPath when one is
		/// set.
		/// </summary>
		public override iUx CreateHandler()
		{
			ResultLimit limit = GetTransport().r();
			if (limit == ResultLimit.Xml )
			{
				inx fullHandler = new inx(d, false);
				fullHandler.R.O(false);
				fullHandler.jl();
				return fullHandler;
			}
			if (format.Equals("raw"))
			{
				return new iUz(d);
			}
			if (format.Equals("csv"))
			{
				iUA csvHandler = new iUA(d, null);
				YR csvReader = new YR(d);
				csvReader.W(false);
				csvHandler.gw(csvReader);
				return csvHandler;
			}
			GetTransport().V("/json/init_offset", "rows@next");
			iUn jsonHandler = new iUn(d, false);
			CacheList<string> paths = GetTransport().W();
			string text = d.Mf("subRepeatElementXPath");
			if (!Compare.yO(text))
			{
				paths.Add(text);
			}
			jsonHandler.d.Q("ldjson");
			jsonHandler.d.r(ResponseReader.D);
			jsonHandler.d.m('_');
			jsonHandler.d.oC(paths);
			return jsonHandler;
		}

		/// <summary>
		/// While the first chunk of kind 1 has not yet arrived, a chunk of exactly one whitespace
		/// byte is dropped. The first other chunk clears the flag and is processed normally.
		/// </summary>
		public override void ProcessChunk(int kind, long position, int count, byte[] data)
		{
			if (kind == 1 && this.firstChunk)
			{
				if (IsWhitespaceChunk(data))
				{
					return;
				}
				this.firstChunk = false;
			}
			base.ProcessChunk(kind, position, count, data);
		}

		/// <summary>
		/// Removes the repeat element path from each key. Example: with repeat path
		/// /json/entry/content, the key /json/entry/content/name becomes /name.
		/// </summary>
		private ParameterMap BuildPathMap()
		{
			string text = d.Mf("repeatelementxpath");
			ParameterMap source = new ParameterMap();
			ParameterMap result = new ParameterMap();
			source.W(GetTransport().d());
			DictionaryCursor keys = Compare.rk(source);
			while (keys.KD()) {
				string text2 = (string)keys.gZ();
				result.F(text2.Replace(text, ""), source.k(text2));
			}
			return result;
		}

		/// <summary>
		/// The accesstoken scheme sends "Bearer &lt;token&gt;". The collector scheme sends its own
		/// prefix with the value read from the accesstoken setting. Either scheme throws a 500
		/// error when that value is missing, and every other scheme uses the base header.
		/// </summary>
		public override void ApplyAuthHeader()
		{
			if (Compare.sm(d.Mf("AuthScheme"), "accesstoken"))
			{
				string text = d.Mf("accesstoken");
				if (!Compare.yO(text))
				{
					efj.c("Bearer " + text);
					return;
				}
				throw ErrorFactory.p("500", "The AccessToken property must be set when using AuthScheme=AccessToken.");
			}
			else if (Compare.sm(d.Mf("AuthScheme"), "HTTPEventCollectorToken"))
			{
				string text = d.Mf("accesstoken");
				if (!Compare.yO(text))
				{
					efj.c("Splunk " + text);
					return;
				}
				throw ErrorFactory.p("500", "The HTTPEventCollectorToken property must be set when using AuthScheme=AccessToken.");
			}
			else
			{
				base.ApplyAuthHeader();
			}
		}

		private bool IsWhitespaceChunk(byte[] array)
		{
			// True only for a chunk that holds exactly one byte and that byte is whitespace when
			// cast to char.
			return array.Length == 1 && char.IsWhiteSpace((char)array[0]);
		}

		/// <summary>
		/// Chooses the handler built by CreateHandler; "csv" and "raw" are the values it checks,
		/// and anything else gets the JSON handler.
		/// </summary>
		public void SetFormat(string s)
		{
			format = s;
		}

		public iUf GetTransport()
		{
			return (iUf)efj;
		}
	}

	internal class ErrorFactory2 : D
	{
		private KeyedMap<string,string> messages = null;
		/// <summary>
		/// Builds errors through Localizer.h using the shared Instance as the message source.
		/// </summary>
		public static ConnectorException Create(string str, string str2, params object[] obj)
		{
			return Localizer.h(Instance, str, str2, obj);
		}

		protected internal ErrorFactory2()
		{
			// Every template maps to itself, so looking one up returns the same text.
			messages = new KeyedMap<string, string>();
			messages.c("{0} column is required in INSERT statement.", "{0} column is required in INSERT statement.");
			messages.c("{0} operator is not supported.", "{0} operator is not supported.");
			messages.c("{0} is required in WHERE clause.", "{0} is required in WHERE clause.");
			messages.c("{0} connection parameter is required.", "{0} connection parameter is required.");
			messages.c("Invalid Datetime format specified (\" + {0} + \")", "Invalid Datetime format specified (\" + {0} + \")");
		}

		/// <summary>
		/// Looks messages up only when the locale equals Localizer.axi. It returns v unchanged for
		/// other locales, and also when Compare.yO holds for the lookup result.
		/// </summary>
		public string GetLocalizedMessage(string locale, string v)
		{
			string str = v;
			if (locale.Equals(Localizer.axi))
			{
				string text = messages.c(v);
				if (!Compare.yO(text))
				{
					str = text;
				}
			}
			return str;
		}

		public static ErrorFactory2 Instance = new ErrorFactory2() ;
	}
}
