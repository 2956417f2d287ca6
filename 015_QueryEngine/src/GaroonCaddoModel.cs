/*
 * Adapts a generic query pipeline to a web service addressed by URL. QueryBuilder2 turns parsed
 * queries into named request parameters (limit/offset paging, orderBy, a fields projection,
 * filters and date ranges), and CreateResultText serializes them into a query string.
 * SelectCommand appends that string to the base URL, sets repeat and aggregate paths on the
 * request, and post-processes each returned row. EmptyRowChecker flags rows whose configured
 * filter column is empty. ConfigurationLookup's static constructor registers default settings and
 * maps command keys to handler types, and BuildPipeline stacks connection wrappers. State is
 * shared through the builder's Parameters map, where each Replace overwrites by key.
 */
using System;

namespace QueryEngine
{
  /// <summary>
  /// Records each query element as a named entry in the inherited Parameters map; a later Replace
  /// with the same key overwrites an earlier one, so only the last value per key survives.
  /// </summary>
  class QueryBuilder2 : QueryBuilder {
    /// <summary>
    /// Holds the operand text from ApplyGroup, or a next-page token that SelectCommand passes in
    /// through SetCursor.
    /// </summary>
    private string cursor;
    public QueryBuilder2() {}
    public override void Dispatch() {
      // Execute-mode statements run ProcessSimple before the base dispatch; all other modes go
      // straight to the base.
      if ((Mode == StatementKind.Execute)) {
        this.ProcessSimple();
      }
      base.Dispatch();
    }
    public override string CreateResultText() {
      // The "paths" option is a comma-separated list that is passed to BuildQueryString along with
      // the parameters.
      string[] paths = StringHelper.Split(Options.GetAttribute("paths"), ",");
      string id;
      string result;
      // For events, Id values built by SelectCommand.SetEventId carry "-" plus the start and end
      // timestamps. Only the part before the first dash is sent, so "123-1700000000-1700003600"
      // becomes "123".
      if (TextUtil.Matches(ItemKey, "events") && ((Parameters.Get("Id") != null))) {
        id = Parameters.Get("Id").GetValue();
        id = StringHelper.Split(id, "-")[0];
        Parameters.Get("Id").SetValue(id);
      }
      // Level doubles as the page size. A value of 1000 passes, and anything above it throws
      // before any parameter is written.
      ValidatePageSize(this.Level);
      // Limit and offset are added only to a select that has no filter column set. The offset
      // comes from SortOrder, and the limit is Level rendered as text.
      if ((!HasNonEmptyParameter() && (Mode == StatementKind.Select))) {
        Parameters.Replace("limit", new QueryParameter("limit", (this.Level + ""), ColumnCategory.Equal, new ColumnDefinition("limit", "limit")));
        Parameters.Replace("offset", new QueryParameter("offset", SortOrder, ColumnCategory.Equal, new ColumnDefinition("offset", "offset")));
      }
      // Only select statements rebuild Result; other modes return whatever Result already held.
      if ((Mode == StatementKind.Select)) {
        Result = QueryBuilder.BuildQueryString(Parameters, paths, true, true, true);
      }
      result = Result;
      return result;
    }
    /// <summary>
    /// Returns false, meaning the ordering was not applied, when the column's metadata lacks
    /// supportedInOrderBy; a missing attribute defaults to false.
    /// </summary>
    public override bool ApplyOrdering(IOrderItem item) {
      string name = item.GetColumnName();
      ColumnDefinition column = Schema.GetColumn(name);
      SortDirection direction;
      bool applied;
      if (StringHelper.ToBool(column.GetAttribute("other:supportedInOrderBy"), false)) {
        // A column "subject" with nameInOrderBy "title", sorted descending, yields orderBy "title
        // desc". Without that attribute the column name itself is used.
        if (!StringHelper.IsNullOrEmpty(column.GetAttribute("other:nameInOrderBy"))) {
          name = column.GetAttribute("other:nameInOrderBy");
        }
        direction = item.GetDirection();
        // Replace keeps a single orderBy, so when there are several order items the last supported
        // one wins.
        Parameters.Replace("orderBy", new QueryParameter("orderBy", (name + (" " + ((direction == SortDirection.Descending) ? "desc" : "asc"))), ColumnCategory.Equal, new ColumnDefinition("orderBy", "orderBy")));
        applied = true;
      }
      else {
        applied = false;
      }
      return applied;
    }
    /// <summary>
    /// Stores the term operand's text in cursor and always reports success.
    /// </summary>
    public override bool ApplyGroup(ITerm term) {
      cursor = term.GetOperand().GetValue().ToString();
      bool result = true;
      return result;
    }
    private void ValidatePageSize(int pageSize) {
      if ((pageSize > 1000)) {
        throw ErrorFactory2.CreateError("500", "PageSize must be less than or equal to 1000.");
      }
    }
    /// <summary>
    /// Wrapping both sides in commas matches whole entries only. With list "ab,c" and item "b",
    /// ",ab,c," does not contain ",b,", so the result is false; an empty item counts as present.
    /// </summary>
    private static bool ListContains(string list, string item) {
      return item.Length == 0 || ("," + list + ",").Contains("," + item + ",");
    }
    public override void ApplyFilters(IReferenceList<INode> columns) {
      TextBuilder fields;
      int index;
      INode node;
      string name, projectionName;
      string internalName;
      string required;
      // Projection counts as enabled when the option is absent.
      if (StringHelper.ToBool(Options.GetAttribute("other:supportsProjection"), true)) {
        fields = new TextBuilder();
        for (index = 0; index < columns.GetCount(); index++) {
          node = columns.Get(index);
          name = node.GetName();
          // A "*" column adds nothing, so a select-all leaves fields unset unless other columns
          // are listed.
          if (!name.Equals("*")) {
            projectionName = Schema.GetColumn(name).GetAttribute("other:nameInProjection");
            internalName = Schema.GetColumn(name).GetAttribute("other:internalname");
            // The projection name wins over the internal name. With neither, the name is empty,
            // which ListContains treats as already present, so such a column is skipped.
            name = StringHelper.IsNullOrEmpty(projectionName) ? (StringHelper.IsNullOrEmpty(internalName) ? "" : internalName) : projectionName;
            // Duplicates are dropped, so two columns that map to the same projection name appear
            // only once.
            if (!ListContains(fields.ToString(), name)) {
              if ((index != 0)) {
                fields.Append(",");
              }
              fields.Append(name);
            }
          }
        }
        // The required field is appended only when something was projected and the field isn't
        // already in the list.
        if (!StringHelper.IsNullOrEmpty(fields.ToString())) {
          required = Options.GetAttribute("other:requiredInProjection");
          if (!(StringHelper.IsNullOrEmpty(required) || ListContains(fields.ToString(), required))) {
            fields.Append(",").Append(required);
          }
          Parameters.Replace("fields", new QueryParameter("fields", fields.ToString(), ColumnCategory.Equal, new ColumnDefinition("fields", "fields")));
        }
      }
    }
    /// <summary>
    /// Returns whether the condition became a request parameter.
    /// </summary>
    public override bool TryAddParameter(ColumnCategory op, SchemaRequestState column, SchemaRequestState value, bool flag) {
      bool added = true;
      // Non-select statements are first checked against supportedInCUD. A select, or a column
      // without supportedInCUD, needs filterable plus the operator listed in supportedoperators.
      if ((Mode != StatementKind.Select) && StringHelper.ToBool(column.Table.GetAttribute("other:supportedInCUD"), false)) {
        AddFilterParameter(op, column, value);
      }
      else if (StringHelper.ToBool(column.Table.GetAttribute("other:filterable"), false) && ConnectionHelper.SupportsOperator(column.Table.GetAttribute("other:supportedoperators"), op)) {
        AddFilterParameter(op, column, value);
      }
      else {
        added = false;
      }
      return added;
    }
    private void AddFilterParameter(ColumnCategory op, SchemaRequestState column, SchemaRequestState value) {
      string name = column.Text;
      string text = value.Text;
      ColumnDefinition definition = column.Table;
      // A filterName on the command target renames the parameter and swaps in a bare definition,
      // so isDateRange and xpath are then read from that new definition.
      if (!StringHelper.IsNullOrEmpty(column.GetCommandTarget().GetAttribute("other:filterName"))) {
        name = column.GetCommandTarget().GetAttribute("other:filterName");
        definition = new ColumnDefinition(name, name);
      }
      // An IN list becomes one comma-joined, upper-cased text: values "a" and "b" give "A,B".
      if ((op == ColumnCategory.In)) {
        text = JoinUpper(value.GetCommandOptions());
      }
      // Date-range columns expand into start and end parameters instead of a single one. The
      // original column text and the raw value are passed here, not the filterName.
      if (StringHelper.ToBool(definition.GetAttribute("other:isDateRange"), false)) {
        AddDateRangeParameters(Parameters, column.Text, value.Text, op);
      }
      else {
        Parameters.Replace(name, new QueryParameter(name, text, op, definition, definition.GetAttribute("xpath")));
      }
    }
    /// <summary>
    /// The column's xpath becomes the parameter's alias before the base formatting runs.
    /// </summary>
    public override void FormatDate(QueryParameter parameter) {
      parameter.SetAlias(parameter.Column().GetAttribute("xpath"));
      base.FormatDate(parameter);
    }
    private string JoinUpper(ValueList<string> values) {
      TextBuilder builder = new TextBuilder();
      for (int index = 0; index < values.GetCount(); index++) {
        if ((index != 0)) {
          builder.Append(",");
        }
        builder.Append(values.Get(index).ToUpper());
      }
      string result = builder.ToString();
      return result;
    }
    /// <summary>
    /// Scans the keys in order and stops at the first parameter whose column IsSet; an empty map
    /// gives false.
    /// </summary>
    protected internal bool HasNonEmptyParameter() {
      bool found = false;
      IValueHolder keys = Parameters.GetKeyList();
      while (keys.MoveNext()) {
        string key = (string)keys.GetCurrent();
        if (Parameters.Get(key).Column().IsSet()) {
          found = true;
          break;
        }
      }
      return found;
    }
    protected internal void SetCursor(string value) {
      cursor = value;
    }
    /// <summary>
    /// Turns one comparison on a date column into start and end bounds named by the column's
    /// startRangeName and endRangeName. Each bound is formatted with an offset pattern, the
    /// invariant culture and a "JST" zone label.
    /// </summary>
    private void AddDateRangeParameters(AliasMap<string, QueryParameter> parameters, string columnName, string value, ColumnCategory op) {
      string startValue = "";
      string endValue = "";
      string current = value;
      string next;
      string previous;
      bool hasStart = false;
      bool hasEnd = false;
      // Each bound is parsed separately from the same text and then shifted with AddDays: one day
      // ahead for next, one day back for previous.
      DateTimeValue date = DateTimeValue.Parse(current);
      DateTimeValue nextDate = DateTimeValue.Parse(current);
      nextDate.AddDays(1);
      DateTimeValue previousDate = DateTimeValue.Parse(current);
      previousDate.AddDays(-1);
      string startName = Schema.GetColumn(columnName).GetAttribute("other:startRangeName");
      string endName = Schema.GetColumn(columnName).GetAttribute("other:endRangeName");
      current = date.Format("yyyy-MM-dd'T'HH:mm:sszzz", false, System.Globalization.CultureInfo.InvariantCulture, "JST");
      next = nextDate.Format("yyyy-MM-dd'T'HH:mm:sszzz", false, System.Globalization.CultureInfo.InvariantCulture, "JST");
      previous = previousDate.Format("yyyy-MM-dd'T'HH:mm:sszzz", false, System.Globalization.CultureInfo.InvariantCulture, "JST");
      // For a day D, "=" gives start D and end D+1, ">=" gives start D, ">" gives start D+1, "<"
      // gives end D-1, and "<=" gives end D. Any other operator throws.
      if ((op == ColumnCategory.Equal)) {
        startValue = current;
        endValue = next;
        hasStart = true;
        hasEnd = true;
      }
      else if ((op == ColumnCategory.GreaterThanOrEqual)) {
        startValue = current;
        hasStart = true;
      }
      else if ((op == ColumnCategory.GreaterThan)) {
        startValue = next;
        hasStart = true;
      }
      else if ((op == ColumnCategory.LessThan)) {
        endValue = previous;
        hasEnd = true;
      }
      else if ((op == ColumnCategory.LessThanOrEqual)) {
        endValue = current;
        hasEnd = true;
      }
      else {
        string code = "500";
        string message = "{0} operator is not supported for {1} column.";
        object operatorName = op;
        object upperName = columnName.ToUpper();
        object[] args = { operatorName, upperName };
        throw ErrorFactory2.CreateError(code, message, args);
      }
      // Only the bounds that were set are written, so a one-sided comparison leaves the other
      // bound untouched.
      if (hasStart) {
        parameters.Replace(startName, new QueryParameter(startName, startValue, ColumnCategory.Equal, new ColumnDefinition(startName, startName)));
      }
      if (hasEnd) {
        parameters.Replace(endName, new QueryParameter(endName, endValue, ColumnCategory.Equal, new ColumnDefinition(endName, endName)));
      }
    }
  }
  /// <summary>
  /// Its single Instance is passed to CultureInitializer.CreateException along with the code, the
  /// message and the format arguments.
  /// </summary>
  class ErrorFactory2 : IPathResolver {
    private AliasMap<string, string> mappings;
    private ErrorFactory2() {
      mappings = new AliasMap<string, string>();
    }
    public static ConnectionException CreateError(string code, string message, params object[] args) {
      return CultureInitializer.CreateException(Instance, code, message, args);
    }
    /// <summary>
    /// A mapped path is substituted only for the default culture. Other cultures, and paths without
    /// a mapping, come back unchanged.
    /// </summary>
    public string ResolvePath(string culture, string path) {
      string resolved = path;
      string mapped;
      string result;
      if (culture.Equals(CultureInitializer.DefaultCulture)) {
        mapped = mappings.Get(path);
        if (!StringHelper.IsNullOrEmpty(mapped)) {
          resolved = mapped;
        }
      }
      result = resolved;
      return result;
    }
    /// <summary>
    /// Created inline; the private constructor means instances come only from inside the class.
    /// </summary>
    public static ErrorFactory2 Instance = new ErrorFactory2();
  }
  /// <summary>
  /// Prepare installs a new QueryBuilder2 as Builder, and SelectCommand later casts Builder back to
  /// that type.
  /// </summary>
  class QueryBuilderFactory : GuardedResponseHandler {
    public override void Prepare() {
      Builder = new QueryBuilder2();
    }
    public QueryBuilderFactory() {}
  }
  /// <summary>
  /// Calls ResolveTargetsCore with true; UpdateCommand2 does the same.
  /// </summary>
  class InsertCommand : RequestHandler {
    public override void ResolveTargets() {
      ResolveTargetsCore(true);
    }
    public InsertCommand() {}
  }
  class SelectCommand : PagedRequestHandler {
    /// <summary>
    /// Reads the table kind and settings into fields before any rows arrive, because AddItem and
    /// BeforeAdd branch on them for every row.
    /// </summary>
    public override void FetchPage() {
      isRequestItems = TextUtil.Matches(TableName, "requestitems");
      isEvents = TextUtil.Matches(TableName, "events");
      hasArrayValues = StringHelper.ToBool(Settings.Get("hasArrayValues"), false);
      // A pending next-page token is handed to the builder's cursor before the URL is built.
      if ((NextPageToken != null)) {
        ((QueryBuilder2)Builder).SetCursor(NextPageToken);
      }
      // The URL is the base URL plus the query string from the builder's CreateResultText.
      Url = BaseUrl + Builder.GetResult();
      Request.SetUrl(Url);
      SkipOutput = Settings.Get("repeatelementxpath");
      // subrepeatelement is a path below repeatelementxpath, and the two joined register an extra
      // repeat path.
      if (!StringHelper.IsNullOrEmpty(Settings.Get("subrepeatelement"))) {
        Request.AddRepeatPath(SkipOutput + Settings.Get("subrepeatelement"));
      }
      Settings.Set("repeatelementxpath", SkipOutput);
      // Each column with an aggregatepath is registered as an aggregate named after the column,
      // with its path read relative to the repeat element path.
      for (int index = 0; (index < Columns.ToArray().Length); index++) {
        string path = Columns.Get(index).GetAttribute("aggregatepath");
        if (!StringHelper.IsNullOrEmpty(path)) {
          Request.AddAggregate(Columns.Get(index).GetName(), (SkipOutput + path));
        }
      }
    }
    public override bool UsesClientPaging() {
      bool found = false;
      AliasMap<string, QueryParameter> parameters;
      IValueHolder keys;
      // Builds the condition into the builder's parameters only to check whether any parameter
      // column IsSet, then clears the map. Returns true when there is no condition or nothing was
      // set.
      if ((Context.GetQuery().GetCondition() != null)) {
        parameters = Builder.GetParameters();
        Builder.ApplyCondition(Context.GetQuery().GetCondition(), null, false);
        keys = parameters.GetKeyList();
        while (keys.MoveNext()) {
          string key = (string)keys.GetCurrent();
          if (parameters.Get(key).Column().IsSet()) {
            found = true;
            break;
          }
        }
        parameters.Clear();
      }
      bool result = !found;
      return result;
    }
    public override void OnAdd(IEntry entry) {
      // A full page means more rows may follow. With PageSize 100 and CurrentPage "200", the next
      // page is "300"; a shorter page sets nothing.
      if ((RowCount == PageSize)) {
        int offset = int.Parse(CurrentPage);
        PageProvider.SetNextPage(StringHelper.ToText((offset + PageSize)));
      }
    }
    /// <summary>
    /// For requestitems rows, the value is stored under the type plus "_VALUE", so type "text"
    /// writes column "text_VALUE". Events rows get a composite Id. Every row is then ended.
    /// </summary>
    public override void AddItem(IEntry entry) {
      if (!isRequestItems) {
        if (isEvents) {
          SetEventId(entry);
        }
      }
      else {
        Writer.Put((entry.Get("type") + "_VALUE"), entry.Get("value"));
      }
      Writer.EndRow();
    }
    private void SetEventId(IEntry entry) {
      // The Id is the eventid, followed by "-" and the start timestamp and then "-" and the end
      // timestamp, each only when present; CreateResultText cuts it back at the first dash.
      TextBuilder id = new TextBuilder(entry.Get("eventid"));
      if (!StringHelper.IsNullOrEmpty(entry.Get("startdatetime"))) {
        id.Append(("-" + (DateTimeValue.Parse(entry.Get("startdatetime")).ToTimestamp() + "")));
      }
      if (!StringHelper.IsNullOrEmpty(entry.Get("enddatetime"))) {
        id.Append(("-" + (DateTimeValue.Parse(entry.Get("enddatetime")).ToTimestamp() + "")));
      }
      Writer.Put("Id", id.ToString());
    }
    public override void BeforeAdd(IEntry entry) {
      if (hasArrayValues) {
        AppendChildIds(entry);
      }
    }
    /// <summary>
    /// Reads numbered child fields from 0 upward until the first empty one. For table "events",
    /// "childevents_0_id", "childevents_1_id" and so on are joined with commas into column
    /// "Childevents".
    /// </summary>
    private void AppendChildIds(IEntry entry) {
      int index = 0;
      TextBuilder ids = new TextBuilder();
      while (!StringHelper.IsNullOrEmpty(entry.Get(("child" + ((TableName + ("_" + (index + "_id")))))))) {
        if ((index != 0)) {
          ids.Append(",");
        }
        ids.Append(entry.Get(("child" + ((TableName + ("_" + (index + "_id")))))));
        index += 1;
      }
      Writer.Put(("Child" + TableName), ids.ToString());
    }
    private bool isRequestItems = false;
    private bool isEvents = false;
    private bool hasArrayValues = false;
    public SelectCommand() {}
  }
  /// <summary>
  /// Active only when the table defines emptyrowfilter, and marks a row as empty when that column's
  /// value is empty.
  /// </summary>
  class EmptyRowChecker : RowProcessor {
    private MetadataRecord table;
    private bool hasFilter;
    private bool isEmpty;
    public override void Initialize(IDocumentNode node) {
      table = ConnectionHelper.GetTable(node, node.GetAttribute("transform:tableName"), true);
      hasFilter = !StringHelper.IsNullOrEmpty(table.GetAttribute("other:emptyrowfilter"));
    }
    public override void ObserveRow(IEntry entry) {
      // Recomputed for each observed row, so the flag reflects only the most recent row.
      isEmpty = (hasFilter && StringHelper.IsNullOrEmpty(entry.Get(table.GetAttribute("other:emptyrowfilter"))));
    }
    public override void ProcessRow(IEntry entry) {
    }
    /// <summary>
    /// Pending output and empty output report the same flag.
    /// </summary>
    public override bool HasPendingOutput() {
      bool result = IsEmptyOutput();
      return result;
    }
    public override bool IsEnabled() {
      bool result = hasFilter;
      return result;
    }
    public override bool IsEmptyOutput() {
      bool result = isEmpty;
      return result;
    }
    public EmptyRowChecker() {}
  }
  class TestConnectionCommand : SimpleRequestHandler {
    public override void Configure() {
      // The connection test requests the "schedule/facilities" path under the base URL.
      Url = BaseUrl + "schedule/facilities";
    }
    public TestConnectionCommand() {}
  }
  class UpdateCommand2 : UpdateRequestHandler {
    public override void ResolveTargets() {
      ResolveTargetsCore(true);
    }
    public UpdateCommand2() {}
  }
  /// <summary>
  /// Holds static defaults in Converters and a table of command types keyed by name.
  /// </summary>
  class ConfigurationLookup {
    public static AliasMap<string, System.Type> CommandTypes;
    public static AliasMap<string, System.Type> ReservedTypes;
    public static DefaultOptions Converters;
    static ConfigurationLookup() {
      CommandTypes = new AliasMap<string, System.Type>();
      ReservedTypes = null;
      Converters = new DefaultOptions();
      // Dates are parsed with a pattern that includes milliseconds and an offset.
      // QueryBuilderFactory is registered as the builder factory, and UpdatedAt is the timestamp
      // column.
      Converters.Set(SettingKey.DateTimeFormats, (new string[] { "yyyy-MM-dd'T'HH:mm:ss.fffzzz" }));
      Converters.Set(SettingKey.ConnectionHandler, DefaultConnectionHandler.Instance);
      Converters.Set(SettingKey.Validation, ValidationContext.Default);
      Converters.Set(SettingKey.QueryBuilderFactory, typeof(QueryBuilderFactory));
      Converters.Set(SettingKey.IsEnabled, true);
      Converters.Set(SettingKey.TimestampColumns, (new string[] { "UpdatedAt" }));
      // Each key maps a command to a handler type; Replace overwrites any earlier entry for the
      // same key.
      CommandTypes.Replace("MELMETRO.GAROONADOOPS.DOWNLOADFILE", typeof(FileDownloadAction));
      CommandTypes.Replace("MELMETRO.GAROONADOOPS.SELECT", typeof(SelectCommand));
      CommandTypes.Replace("MELMETRO.GAROONADOOPS.UPDATE", typeof(UpdateCommand2));
      CommandTypes.Replace("MELMETRO.GAROONADOOPS.INSERT", typeof(InsertCommand));
      CommandTypes.Replace("MELMETRO.GAROONADOOPS.DELETE", typeof(ConnectorWithoutPaging));
      CommandTypes.Replace("MELMETRO.GAROONADOOPS.TESTCONNECTION", typeof(TestConnectionCommand));
    }
    /// <summary>
    /// Execute mode stacks the metadata connection, RealDbWrapper, ExecModel and ConnectionWrapper;
    /// other modes leave out ExecModel. Both start from a SysMetadataConnection given a null inner
    /// connection.
    /// </summary>
    public static ITransaction BuildPipeline(IConnectionContext context, PipelineMode mode) {
      ITransaction metadata, realDb, model, wrapper, result;
      if ((mode == PipelineMode.Execute)) {
        metadata = new SysMetadataConnection(context, null);
        realDb = new RealDbWrapper(context, metadata);
        model = new ExecModel(context, realDb);
        result = new ConnectionWrapper(context, model);
      }
      else {
        metadata = new SysMetadataConnection(context, null);
        wrapper = new RealDbWrapper(context, metadata);
        result = new ConnectionWrapper(context, wrapper);
      }
      return result;
    }
  }
  class NumberParser {
    /// <summary>
    /// Null gives 0 and surrounding whitespace is trimmed. Any parse failure, overflow included,
    /// becomes a ConnectionException with code "rsb:StrFormat" that quotes the raw value.
    /// </summary>
    public static int ParseInt(string value) {
      int result;
      if (value == null) {
        result = 0;
      }
      else {
        try {
          result = int.Parse(value.Trim());
        }
        catch (Exception) {
          throw new ConnectionException("rsb:StrFormat", ("Error parsing integer value [" + (value + "]")));
        }
      }
      return result;
    }
    /// <summary>
    /// Same rules as ParseInt over the long range: null gives 0, and bad or overflowing text throws
    /// with the value quoted.
    /// </summary>
    public static long ParseLong(string value) {
      long result;
      if (value == null) {
        result = 0L;
      }
      else {
        try {
          result = long.Parse(value.Trim());
        }
        catch (Exception) {
          throw new ConnectionException("rsb:StrFormat", ("Error parsing long value [" + (value + "]")));
        }
      }
      return result;
    }
    /// <summary>
    /// After trimming, accepts "1" and "0" plus yes, no, true and false in any case. Null gives
    /// false, and anything else, the empty string included, throws.
    /// </summary>
    public static bool ParseBool(string value) {
      bool result;
      if (value == null) {
        result = false;
      }
      else {
        value = value.Trim();
        if ((value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true"))) {
          result = true;
        }
        else if ((value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false"))) {
          result = false;
        }
        else {
          throw new ConnectionException("rsb:StrFormat", ("Error parsing boolean value [" + (value + "]")));
        }
      }
      return result;
    }
  }
  class GarooProviderFactory : System.Data.Common.DbProviderFactory {
    public static GarooProviderFactory Instance;
    public static object SyncRoot;
    private GarooProviderFactory() {}
    /// <summary>
    /// Instance is built once, when the type is first initialized.
    /// </summary>
    static GarooProviderFactory() {
      Instance = null;
      SyncRoot = new object();
      lock (SyncRoot) {
        if ((Instance == null)) {
          Instance = new GarooProviderFactory();
        }
      }
    }
    /// <summary>
    /// Reports that data source enumeration isn't offered.
    /// </summary>
    public override bool CanCreateDataSourceEnumerator {
      get {
        bool result = false;
        return result;
      }
    }
    /// <summary>
    /// Each Create method returns a new instance of the matching provider type, with nothing shared
    /// between calls.
    /// </summary>
    public override System.Data.Common.DbCommand CreateCommand() {
      System.Data.Common.DbCommand result = new GarooCommand();
      return result;
    }
    public override System.Data.Common.DbCommandBuilder CreateCommandBuilder() {
      System.Data.Common.DbCommandBuilder result = new GarooCommandBuilder();
      return result;
    }
    public override System.Data.Common.DbConnection CreateConnection() {
      System.Data.Common.DbConnection result = new GarooConnection();
      return result;
    }
    public override System.Data.Common.DbDataAdapter CreateDataAdapter() {
      System.Data.Common.DbDataAdapter result = new GarooDataAdapter();
      return result;
    }
    public override System.Data.Common.DbDataSourceEnumerator CreateDataSourceEnumerator() {
      System.Data.Common.DbDataSourceEnumerator result = new GarooDataSourceEnumerator();
      return result;
    }
    public override System.Data.Common.DbParameter CreateParameter() {
      System.Data.Common.DbParameter result = new GarooParameter();
      return result;
    }
    public override System.Data.Common.DbConnectionStringBuilder CreateConnectionStringBuilder() {
      System.Data.Common.DbConnectionStringBuilder result = new GarooConnectionStringBuilder();
      return result;
    }
  }
}
