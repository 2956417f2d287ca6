/*
 * Builds schema listings for an OData source and helpers around it. ODataTableSchemaProvider emits
 * one 11-value table row per entity set, either from a local $metadata response or by sending a
 * request with itself as the response sink. ViewSchemaProvider emits view rows for stored
 * procedures, navigation properties or feed entity sets through Context.pO and Context.MC.
 * EdmTypeMapper converts between Edm type names and integer codes, and BatchRequestBuilder
 * assembles a multipart batch body. EtagHeaderProvider adds an etag header when an expression
 * references it, and the Azure authenticators fill sign-in connection properties.
 */
using System;
using System.Xml.XPath;
using System.Security.Cryptography;


namespace Compression {
  /// <summary>
  /// Rows from AddTableRows and AddTableRecord share the column layout from MapColumnOrdinals, so
  /// values must be added in ordinal order 0 to 10 to land under the right column.
  /// </summary>
  internal class ODataTableSchemaProvider: ODataRequestWriter, IRequestPart, IResponseSink {
    public string GetDefaultText() {
      string text = "";
      return text;
    }
    /// <summary>
    /// ConfigureRequest is called before ApplySettings, which reads Connection and Parameters.
    /// </summary>
    public void ProcessRequest(IRequestContext context) {
      ConfigureRequest(context);
      ApplySettings(context);
    }
    public void ApplySettings(IRequestContext context) {
      // Returns without output unless UriFormatter.Vk accepts the context and StringUtil.Ts holds
      // for the FeedURL setting; when Ts fails for FeedURL, ViewSchemaProvider.CreateFeedViews is
      // the code that lists the feed.
      if(!(UriFormatter.Vk(context) && StringUtil.Ts(Connection.FI("FeedURL")))) { return; }
      useSimpleNames = Connection.VO("UseSimpleNames", false);
      ServiceRoot = Parameters.dI("url");
      if(!((StringUtil.Ts(ServiceRoot)||ServiceRoot.EndsWith("/")))) { ServiceRoot = ServiceRoot + "/"; }
      ProcessMetadataRequest(Context);
    }
    /// <summary>
    /// Two exclusive paths keyed on the Url setting ending in "$metadata", compared lower-cased:
    /// that case parses the metadata through ParseResponse and writes rows with AddTableRows, and
    /// the second check then returns; any other Url falls through to a live request.
    /// </summary>
    protected internal virtual void ProcessMetadataRequest(IRequestContext context) {
      if(!(StringUtil.Ts(Connection.FI("Url")) || !(Connection.FI("Url").ToLower().EndsWith("$metadata")))) {
        RecordEntry metadata = ODataRequestWriter.ParseResponse(context, Parameters);
        // The detected version is stored only while Ts holds for the current value, so a version
        // already on the connection is kept; row column 9 reads it back.
        if(StringUtil.Ts(Connection.FI("_DetectedODataVersion"))) {
          Connection.KZ("_DetectedODataVersion", metadata.Weight + "");
        }
        AddTableRows(metadata, Context, Connection, ServiceRoot);
        metadata=null;
      }
      if(!(StringUtil.Ts(Connection.FI("Url")) || !Connection.FI("Url").ToLower().EndsWith("$metadata"))) { return; }
      // The request path asks for headers in the output and then hands this object to context.IA
      // as the IResponseSink, together with a ConnectionDisconnectProcedure and the shared
      // Parameters.
      Parameters.pL("addHeadersToOutput", "true");
      if(UseCsrfToken && StringUtil.Ts(Connection.FI(""))) {
        Parameters.pA("header:name", "X-CSRF-Token");
        Parameters.pA("header:value", "Fetch");
      }
      context.IA(new ConnectionDisconnectProcedure(), Parameters, (IResponseSink)this);
    }
    public void AddTableRows(RecordEntry metadata, IRequestContext context, DriverConnection connection, string serviceRoot) {
      ColumnSchema columns = new ColumnSchema();
      MapColumnOrdinals(columns);
      context.MV().dp(true);
      context.MV().db(columns);
      foreach (SchemaCatalog2 schema in metadata.Entries) {
        foreach (CaseInsensitiveNameComparer entitySet in schema.Parameters) {
          BatchPartList row = new BatchPartList();
          row.Add(StringUtil.Hn(connection.FO(), context.xx("schemaname")));
          row.Add(connection.IZ());
          row.Add(entitySet.Name);
          row.Add(entitySet.Name);
          row.Add(serviceRoot + entitySet.Name);
          row.Add((entitySet.IsOpen ? "Singleton" : "EntitySet"));
          row.Add(null);
          row.Add("TABLE");
          row.Add("");
          row.Add(connection.FI("_DetectedODataVersion"));
          // Column 10 comes from the parent's "OpenType" option, with "false" when the set has no
          // Parent.
          row.Add(GetOptionValue(entitySet, "OpenType", "false"));
          // AddColumnEntries runs after the 11 fixed values, so anything the key hooks append
          // lands after ordinal 10.
          AddColumnEntries(metadata, entitySet, row);
          context.MV().dW(row);
          context.MC();
        }
      }
    }
    /// <summary>
    /// Calls the key hook when Terms is set and the foreign key hook when the parent's dzw list is
    /// set; both hooks are empty in this class, so rows gain extra values only when a subclass
    /// overrides them.
    /// </summary>
    protected internal virtual void AddColumnEntries(RecordEntry metadata, CaseInsensitiveNameComparer entitySet, BatchPartList row) {
      if(entitySet.Terms != null) {
        AddKeyEntries(entitySet.Terms, row);
      }
      if(entitySet.Parent != null && entitySet.Parent.dzw != null) {
        this.AddForeignKeyEntries(entitySet.Parent.dzw, row);
      }
    }
    protected internal virtual void AddKeyEntries(EntryList<ValueTermBuilder> entries, BatchPartList row) {
    }
    protected internal virtual void AddForeignKeyEntries(EntryList<ValueTermBuilder> entries, BatchPartList row) {
    }
    /// <summary>
    /// Returns defaultValue when the set has no Parent; otherwise StringUtil.Hn receives
    /// Parent.D.X(name) and defaultValue.
    /// </summary>
    protected internal static string GetOptionValue(CaseInsensitiveNameComparer entitySet, string name, string defaultValue) {
      string value;
      if(entitySet.Parent != null) { value = StringUtil.Hn(entitySet.Parent.D.X(name) , defaultValue); }
      else { value = defaultValue; }
      return value;
    }
    /// <summary>
    /// Ordinal map for both row writers; TableType sits at 7 after the other: entries at 3 to 6.
    /// The first nine keys are lowered at run time and the last two are already lower-case
    /// literals, so every key is lower case, e.g. "BaseSchemaName" is registered as
    /// "baseschemaname".
    /// </summary>
    public virtual void MapColumnOrdinals(ColumnSchema columns) {
      columns.m("BaseSchemaName".ToLower(), 0);
      columns.m("BaseCatalogName".ToLower(), 1);
      columns.m("TableName".ToLower(), 2);
      columns.m("TableType".ToLower(), 7);
      columns.m("other:TableRealName".ToLower(), 3);
      columns.m("other:TableHref".ToLower(), 4);
      columns.m("other:TableKind".ToLower(), 5);
      columns.m("other:ContentType".ToLower(), 6);
      columns.m("Description".ToLower(), 8);
      columns.m("other:odataversion", 9);
      columns.m("other:opentype", 10);
    }
    /// <summary>
    /// Fills Headers with the same ordinal map; AddTableRecord calls it once, before writing the
    /// header.
    /// </summary>
    protected internal virtual void EnsureCsrfToken() {
      MapColumnOrdinals(Headers);
    }
    /// <summary>
    /// Turns one response record into at most one row; the header is written only on the first
    /// call, guarded by headersPending.
    /// </summary>
    public virtual void AddTableRecord(BatchResponse record) {
      if(headersPending) {
        EnsureCsrfToken();
        Context.MV().dp(true);
        Context.MV().db(Headers);
        headersPending = false;
      }
      // ContentType is taken from a record only while Ts holds for ContentType, Ts fails for the
      // record's "contenttype", and the DataFormat setting either passes Ts or matches "AUTO"
      // under HV; once set it is not changed again, so later rows keep that value.
      if(!(!StringUtil.Ts(ContentType) || StringUtil.Ts(record.dI("contenttype")) || (!StringUtil.Ts(Connection.FI("DataFormat")) && !StringUtil.HV(Connection.FI("DataFormat"), "AUTO")))) {
        ContentType = record.dI("contenttype");
      }
      string kind = record.dI("kind");
      string name = record.dI("name");
      string title = record.dI("title");
      // The title falls back to the name when Ts holds for the title.
      if(StringUtil.Ts(title)) { title = name; }
      // A row is written only when the title is not yet in TableNames and the kind is "EntitySet"
      // or "Singleton"; other records produce no row but still reach the service URL and session
      // header steps below.
      if(!(TableNames.Contains(title) || StringUtil.Ts(kind) || !kind.Equals("EntitySet") && !kind.Equals("Singleton"))) {
        BatchPartList row = new BatchPartList();
        Context.MV().dW(row);
        // Capacity is raised to the 11 columns that AddTableRowValues adds.
        if(row.Capacity < 11) { row.Capacity = 11; }
        AddTableRowValues(row, record, title, name);
        TableNames.Add(name);
        Context.MC();
      }
      if(!(StringUtil.Ts(record.dI("_odataserviceurl")))) {
        Connection.KZ("_odataserviceurl" , record.dI("odata:_odataserviceurl"));
      }
      // Runs for every record, whether or not a row was written.
      ODataRequestWriter.ExtractSessionHeaders(UseCsrfToken , Connection , record);
    }
    /// <summary>
    /// Same 11-column order as AddTableRows, with values from the record: column 2 is the title
    /// through EncodeString, first reduced by StringUtil.Tj when useSimpleNames is on, column 3
    /// keeps the raw name, column 6 is the ContentType chosen in AddTableRecord, and column 10 is
    /// always "false".
    /// </summary>
    protected internal virtual void AddTableRowValues(BatchPartList row, BatchResponse record, string title, string name) {
      row.Add(StringUtil.Hn(Connection.FO(), record.dI("schemaname")));
      row.Add(Connection.IZ());
      if(useSimpleNames) {
        row.Add(EncodeString(StringUtil.Tj(title)));
      }
      else {
        row.Add(EncodeString(title));
      }
      row.Add(name);
      string href = record.dI("href");
      // When Ts holds for the record's href, one is built from ServiceRoot and
      // StringUtil.TP(name).
      if(StringUtil.Ts(href)) {
        href = ServiceRoot + StringUtil.TP(name);
      }
      row.Add(href);
      row.Add(record.dI("kind"));
      row.Add(this.ContentType);
      row.Add("TABLE");
      row.Add(record.dI("Description"));
      row.Add(Connection.FI("_DetectedODataVersion"));
      row.Add("false");
    }

    /// <summary>
    /// Receives each written row's name and is checked against each new record's title.
    /// </summary>
    protected internal RowList<string> TableNames = new RowList<string>();
    private bool useSimpleNames = false;
    /// <summary>
    /// Stays true until the first AddTableRecord call has written the header.
    /// </summary>
    private bool headersPending = true;
    protected internal string ContentType = "";
    /// <summary>
    /// Set in ApplySettings from the "url" parameter with a trailing slash; it prefixes every
    /// generated href.
    /// </summary>
    protected internal string ServiceRoot;
    protected internal ColumnSchema Headers = new ColumnSchema();
  }

  /// <summary>
  /// Each view is emitted as named fields through Context.pO and then closed by Context.MC, not as
  /// a positional row.
  /// </summary>
  internal class ViewSchemaProvider: ODataRequestWriter, IRequestPart {
    public string GetDefaultText() {
      string text = "";
      return text;
    }
    public void ProcessRequest(IRequestContext context) {
      ConfigureRequest(context);
      CreateViews(context);
    }
    public void CreateViews(IRequestContext context) {
      // Returns without output unless UriFormatter.VP accepts the context.
      if(!(UriFormatter.VP(context))) { return; }
      IsFeed = !StringUtil.Ts(Connection.FI("FeedURL"));
      bool proceduresAsViews = Connection.VO("StoredProceduresAsViews", false);
      // Procedure views are emitted first and do not depend on the metadata-based views below.
      if(proceduresAsViews) {
        AddProcedureViews ();
      }
      // A ServiceUrl that is already set is kept; the "url" parameter is used only when Ts holds
      // for it.
      if(StringUtil.Ts(ServiceUrl)) {
        ServiceUrl = Parameters.dI("url");
      }
      // The current UseNavigationViews value, true by default, is the default for the
      // "NavigationPropertiesAsViews" setting; only when that yields false is the
      // "NavigationProperitesAsViews" key read, with false as its default.
      UseNavigationViews = Connection.VO("NavigationPropertiesAsViews", UseNavigationViews);
      if(!(UseNavigationViews)) {
        UseNavigationViews = Connection.VO("NavigationProperitesAsViews", false);
      }
      // Metadata is fetched only when a feed is configured or navigation views are on; feed mode
      // takes precedence, so a feed source gets no navigation views, and procedure.Disconnect is
      // called after the views are emitted.
      if((IsFeed || UseNavigationViews)) {
        ConnectionTransactionProcedure procedure = new ConnectionTransactionProcedure();
        UseSimpleNames = Connection.VO("UseSimpleNames", false);
        // context.pK runs the procedure with the shared Parameters before GetCurrentConnection
        // supplies the metadata.
        context.pK(procedure, Parameters);
        RecordEntry metadata = procedure.GetCurrentConnection();
        // Stored only while Ts holds for the current version, so each view's "other:odataversion"
        // reads the first value found.
        if(StringUtil.Ts(Connection.FI("_DetectedODataVersion"))) {
          Connection.KZ("_DetectedODataVersion", metadata.Weight + "");
        }
        if(IsFeed) {
          CreateFeedViews(metadata);
        }
        else {
          CreateNavigationViews(metadata);
        }
        procedure.Disconnect();
      }
    }
    /// <summary>
    /// For each procedure that Connection.KJ returns for the current catalog and schema, emits a
    /// non-updateable VIEW with kind "navigation_set", an empty href and executeAsSP "true".
    /// </summary>
    private void AddProcedureViews() {
      try {
        string schema = ODataRequestWriter.GetSchemaName(Connection, Parameters);
        string catalog = ODataRequestWriter.GetCatalogName(Connection, Parameters);
        ProcedureInfo[] procedures = Connection.KJ(catalog , schema , null);
        foreach (ProcedureInfo procedure in procedures) {
          // A procedure is skipped unless StringUtil.HL reports "other:returnscollection" as true,
          // and is also skipped when HL reports "other:containsComplexTypeInput" as true; both
          // default to false.
          if(!(StringUtil.HL(procedure.WY("other:returnscollection"), false)) || StringUtil.HL(procedure.WY("other:containsComplexTypeInput"), false)) { continue; }
          string name = procedure.D();
          // TableName gets the encoded display name, reduced by Tj under UseSimpleNames, while
          // other:TableRealName keeps the raw procedure name.
          Context.pO("TableName", EncodeString((UseSimpleNames ? StringUtil.Tj(name) : name)));
          Context.pO("BaseCatalogName", catalog);
          Context.pO("TableType", "VIEW");
          Context.pO("BaseSchemaName", schema);
          Context.pO("IsUpdateable", "false");
          Context.pO("other:TableHref", "");
          Context.pO("other:TableRealName", name);
          Context.pO("other:TableKind", "navigation_set");
          Context.pO("other:ParentIsSingle", "false");
          Context.pO("other:executeAsSP", "true");
          Context.pO("other:odataversion", Connection.FI("_DetectedODataVersion"));
          // ApplyViewOptions runs before MC, so an override can add fields to the same view.
          ApplyViewOptions(Context);
          Context.MC();
        }
      }
      catch(Exception ex) {
        // A CodedException passes through unchanged; any other exception is wrapped in a
        // CodedException with code "500", a message from StringUtil.yF and the original as the
        // inner exception.
        if(ex is CodedException) {
          throw (CodedException)ex;
        }
        throw new CodedException("500", StringUtil.yF(ex), ex);
      }
    }
    /// <summary>
    /// Walks each entity set of each schema, skips sets with no Parent, and makes one view per
    /// entry in Parent.F; one DecimalBuilder is shared by all calls.
    /// </summary>
    protected internal virtual void CreateNavigationViews(RecordEntry metadata) {
      DecimalBuilder builder = new DecimalBuilder();
      foreach (SchemaCatalog2 schema in metadata.Entries) {
        foreach (CaseInsensitiveNameComparer entitySet in schema.Parameters) {
          if(entitySet.Parent == null) { continue; }
          foreach (SortableEntry2 navigation in entitySet.Parent.F) {
            AddNavigationView(navigation, builder, entitySet);
          }
        }
      }
    }
    protected internal virtual void AddNavigationView(SortableEntry2 navigation, DecimalBuilder builder, CaseInsensitiveNameComparer entitySet) {
      // The shared builder gets y(0) before each use. The name joins the set name, "_" and the
      // navigation key, e.g. "Orders" and "Customer" give "Orders_Customer".
      builder.y(0);
      builder.dt(entitySet.Name).dt("_").dt(navigation.Key);
      string name = builder.ToString();
      Context.pO("TableName", EncodeString((UseSimpleNames ? StringUtil.Tj(name) : name)));
      Context.pO("BaseSchemaName", ODataRequestWriter.GetSchemaName(Connection, Parameters));
      Context.pO("BaseCatalogName", ODataRequestWriter.GetCatalogName(Connection, Parameters));
      Context.pO("TableType", "VIEW");
      Context.pO("IsUpdateable", "false");
      Context.pO("other:TableRealName", name);
      builder.y(0);
      builder.dt(ServiceUrl).dt(entitySet.Name).dt("/").dt(navigation.Key);
      Context.pO("other:TableHref", builder.ToString());
      // IsReadOnly on the navigation entry picks "navigation_set" over "navigation_single", and
      // IsOpen on the parent set sets ParentIsSingle.
      Context.pO("other:TableKind", (navigation.IsReadOnly ? "navigation_set" : "navigation_single"));
      Context.pO("other:ParentIsSingle", (entitySet.IsOpen ? "true" : "false"));
      Context.pO("other:executeAsSP", "false");
      Context.pO("other:odataversion", Connection.FI("_DetectedODataVersion"));
      ApplyViewOptions(Context);
      Context.MC();
    }
    /// <summary>
    /// One view per entity set of each schema. Every href is the FeedURL setting itself, and the
    /// set's "feedpotentialxpath" annotation, or an empty value when absent, goes into
    /// other:feedpotentialxpath; ApplyViewOptions is not called for these views.
    /// </summary>
    protected internal virtual void CreateFeedViews(RecordEntry metadata) {
      foreach (SchemaCatalog2 schema in metadata.Entries) {
        foreach (CaseInsensitiveNameComparer entitySet in schema.Parameters) {
          string xpath = entitySet.Annotations.ContainsKey("feedpotentialxpath") ? entitySet.Annotations.X("feedpotentialxpath") : "";
          Context.pO("TableName", EncodeString((UseSimpleNames ? StringUtil.Tj(entitySet.Name) : entitySet.Name)));
          Context.pO("BaseSchemaName", ODataRequestWriter.GetSchemaName(Connection, Parameters));
          Context.pO("BaseCatalogName", ODataRequestWriter.GetCatalogName(Connection, Parameters));
          Context.pO("TableType", "VIEW");
          Context.pO("IsUpdateable", "false");
          Context.pO("other:TableHref", Connection.FI("FeedURL"));
          Context.pO("other:feedpotentialxpath" , xpath);
          Context.MC();
        }
      }
    }
    /// <summary>
    /// Empty hook, called before each procedure view and each navigation view is closed.
    /// </summary>
    protected internal virtual void ApplyViewOptions(IRequestContext context) {
    }

    protected internal bool UseSimpleNames = false;
    protected internal bool IsActive = false;
    /// <summary>
    /// Defaults to true and serves as the default for the navigation-view setting in CreateViews.
    /// </summary>
    protected internal bool UseNavigationViews = true;
    protected internal bool IsFeed = false;
  }

  internal class EdmTypeMapper {
    /// <summary>
    /// The name goes through SqlTypeNameMapper.k to a code and then back to an Edm name; codes
    /// outside GetEdmTypeName's list come out as "Edm.String".
    /// </summary>
    public static string NormalizeEdmType(string typeName) {
      string edmType = EdmTypeMapper.GetEdmTypeName(SqlTypeNameMapper.k(typeName));
      return edmType;
    }
    /// <summary>
    /// Any unlisted code, including 16 from ParseTypeCode, yields "Edm.String". Codes 5 and 6 both
    /// give "Edm.DateTime", so only GetSimpleTypeName keeps "date" and "datetime" apart; the
    /// separate if for 9 gives the same result because no earlier branch matches 9.
    /// </summary>
    public static string GetEdmTypeName(int typeCode) {
      string name = "Edm.String";
      if(typeCode == 8) {
        name = "Edm.Double";
      }
      else if(typeCode == 7) {
      	name = "Edm.Decimal";
      }
      else if(typeCode == 3) {
      	name = "Edm.Boolean";
      }
      else if(typeCode == 17) {
      	name = "Edm.Time";
      }
      else if(typeCode == 5 || typeCode == 6) {
      	name = "Edm.DateTime";
      }
      else if(typeCode == 11) {
      	name = "Edm.Int32";
      }
      else if(typeCode == 12) {
      	name = "Edm.Int64";
      }
      else if(typeCode == 1) {
      	name = "Edm.Binary";
      }
      if(typeCode == 9) {
      	name = "Edm.Guid";
      }
      return name;
    }
    /// <summary>
    /// Same codes as GetEdmTypeName but with lower-case simple names; unlisted codes yield
    /// "string".
    /// </summary>
    public static string GetSimpleTypeName(int typeCode) {
      string name = "string";
      if(typeCode == 8) {
        name = "double";
      }
      else if(typeCode == 7) {
      	name = "decimal";
      }
      else if(typeCode == 3) {
      	name = "boolean";
      }
      else if(typeCode == 17) {
      	name = "time";
      }
      else if(typeCode == 5) {
      	name = "date";
      }
      else if(typeCode == 6) {
      	name = "datetime";
      }
      else if(typeCode == 11) {
      	name = "integer";
      }
      else if(typeCode == 12) {
      	name = "long";
      }
      else if(typeCode == 1) {
      	name = "binary";
      }
      else if(typeCode == 9) {
      	name = "uuid";
      }
      return name;
    }
    /// <summary>
    /// Passes false for supportsGuid, so "Edm.Guid" gives 16 here rather than 9.
    /// </summary>
    public static int GetTypeCode(string typeName) {
      int typeCode = EdmTypeMapper.ParseTypeCode(typeName, false);
      return typeCode;
    }
    /// <summary>
    /// Matching is mostly by suffix, so order matters: "Edm.DateTime" does not end with "Edm.Date"
    /// and reaches 6, as does "Edm.DateTimeOffset", and a qualified name such as "x.Edm.Int16"
    /// gives 11, while "Edm.Time" must match whole. Anything unmatched gives 16, and a null
    /// typeName throws at the first EndsWith.
    /// </summary>
    public static int ParseTypeCode(string typeName, bool supportsGuid) {
      int code;
      if(typeName.EndsWith("Edm.Boolean")) {
        code = 3;
      }
      else if(typeName.EndsWith("Edm.Date")) {
        code = 5;
      }
      else if(typeName.EndsWith("Edm.DateTime") || typeName.EndsWith("Edm.DateTimeOffset")) {
      	code = 6;
      }
      else if(typeName.Equals("Edm.Time") || typeName.EndsWith("Edm.TimeOfDay")) {
      	code = 17;
      }
      else if(typeName.EndsWith("Edm.Double") || typeName.EndsWith("Edm.Single")) {
      	code = 8;
      }
      else if(typeName.EndsWith("Edm.Decimal")) {
      	code = 7;
      }
      else if(typeName.EndsWith("Edm.Byte") || typeName.EndsWith("Edm.SByte") || typeName.EndsWith("Edm.Int16") || typeName.EndsWith("Edm.Int32")) {
      	code = 11;
      }
      else if(typeName.EndsWith("Edm.Int64")) {
      	code = 12;
      }
      else if(typeName.EndsWith("Edm.Binary")) {
      	code = 1;
      }
      else if(supportsGuid && typeName.EndsWith("Edm.Guid")) {
      	code = 9;
      }
      else {
        code = 16;
      }
      int typeCode = code;
      return typeCode;
    }
    /// <summary>
    /// Checks both arguments through StringUtil.HV from Double down to Byte and returns the first
    /// listed type that matches, e.g. "Edm.Int32" and "Edm.Decimal" give "Edm.Decimal". When
    /// neither matches, first comes back unchanged, so ("Edm.String", "Edm.Int16") gives
    /// "Edm.Int16" but ("Edm.String", "Edm.Guid") gives "Edm.String".
    /// </summary>
    public static string GetWiderNumericType(string first, string second) {
      string wider;
      if(StringUtil.HV(first , "Edm.Double") || StringUtil.HV(second, "Edm.Double")) {
        wider = "Edm.Double";
      }
      else if(StringUtil.HV(first , "Edm.Decimal") || StringUtil.HV(second, "Edm.Decimal")) {
        wider = "Edm.Decimal";
      }
      else if(StringUtil.HV(first , "Edm.Int64") || StringUtil.HV(second, "Edm.Int64")) {
        wider = "Edm.Int64";
      }
      else if(StringUtil.HV(first , "Edm.Int32") || StringUtil.HV(second, "Edm.Int32")) {
        wider = "Edm.Int32";
      }
      else if(StringUtil.HV(first , "Edm.Int16") || StringUtil.HV(second, "Edm.Int16")) {
        wider = "Edm.Int16";
      }
      else if(StringUtil.HV(first , "Edm.SByte") || StringUtil.HV(second, "Edm.SByte")) {
        wider = "Edm.SByte";
      }
      else if(StringUtil.HV(first , "Edm.Byte") || StringUtil.HV(second, "Edm.Byte")) {
        wider = "Edm.Byte";
      }
      else {
        wider = first;
      }
      return wider;
    }
  }

  /// <summary>
  /// Each AddChangesetRequest appends one HTTP request part to body, and ToString wraps body in the
  /// outer batch framing. The method and single-changeset flag are read as each request is added,
  /// so they must be set first; serviceUrl only feeds GetHostName.
  /// </summary>
  internal class BatchRequestBuilder {
    private bool useFixedIds = false;
    /// <summary>
    /// When true, requests go straight into one changeset without their own batch boundary or
    /// changeset header, and ToString omits the outer changeset framing.
    /// </summary>
    private bool singleChangeset = false;
    private string batchId = "";
    private string changesetId = "";
    private string serviceUrl = "";
    private string httpMethod = "";
    private DecimalBuilder body = new DecimalBuilder();

    public static string NewLine = "\r\n";
    /// <summary>
    /// With fixedIds, batch and changeset ids are the literal "guid", so output repeats between
    /// runs; otherwise each id comes from StringUtil.a.
    /// </summary>
    public BatchRequestBuilder(bool fixedIds) {
      useFixedIds = fixedIds;
      if(useFixedIds) {
        batchId = "guid";
        changesetId = "guid";
      }
      else {
        batchId = StringUtil.a();
        changesetId = StringUtil.a();
      }
    }

    public void SetServiceUrl(string url) {
      this.serviceUrl = url;
    }

    public void SetSingleChangeset(bool single) {
      this.singleChangeset = single;
    }

    public string GetBatchId() {
      string id = batchId;
      return id;
    }

    /// <summary>
    /// With fixed ids outside single-changeset mode the changeset is "guid_" plus index + 1, e.g.
    /// index 0 gives "guid_1"; otherwise the shared changesetId is used. The caller's headers list
    /// gains a Content-Length entry.
    /// </summary>
    public void AddChangesetRequest(int index, string content, string path, RowList<HeaderEntry> headers) {
      string changeset;
      if((useFixedIds && !this.singleChangeset)) {
        changeset = "guid_"+(index + 1);
      }
      else {
        changeset = changesetId;
      }
      // When Ts fails for content, a Content-Length header starting at "0" is appended, then set
      // to the length of StringUtil.ya(content); a BatchException in that step leaves "0".
      if(!(StringUtil.Ts(content))) {
        HeaderEntry contentLength = new HeaderEntry("Content-Length", "0");
        try {
          contentLength.SetValue(StringUtil.Pk(StringUtil.ya(content).Length));
        } catch(BatchException) {
        }
        headers.Add(contentLength);
      }
      // Outside single-changeset mode each request opens with a batch boundary and its own
      // multipart/mixed header naming its changeset.
      if(!(this.singleChangeset)) {
        body.dt(BatchBoundary(batchId, false));
        body.dt("Content-Type: multipart/mixed; boundary=changeset_").dt(changeset).dt(NewLine).dt(NewLine);
      }
      body.dt(ChangesetBoundary(changeset, false));
      body.dt("Content-Type: application/http").dt(NewLine).dt("Content-Transfer-Encoding: binary").dt(NewLine).dt(NewLine);
      // Request line of the form method, path, "HTTP/1.1", e.g. "GET Orders HTTP/1.1", followed by
      // each header's Format() on its own line, a blank line and the content.
      body.dt(httpMethod).dt(" ").dt(path).dt(" HTTP/1.1").dt(NewLine);
      using (ItemEnumerator<HeaderEntry> enumerator = headers.i()) {
        while (enumerator.MoveNext()) {
          body.dt(enumerator.Current.Format()).dt(NewLine);
        }
      }
      body.dt(NewLine).dt(content).dt(NewLine);
      // Requests with content get one more blank line after it.
      if(!(StringUtil.Ts(content))) {
        body.dt(NewLine);
      }
      if(!(this.singleChangeset)) {
        body.dt(ChangesetBoundary(changeset, true));
      }
    }

    /// <summary>
    /// Outside single-changeset mode the body is preceded by another batch boundary and a multipart
    /// header for changesetId, then followed by its closing changeset boundary; the closing batch
    /// boundary always comes last.
    /// </summary>
    public override string ToString() {
      DecimalBuilder builder = new DecimalBuilder();
      if(!(this.singleChangeset)) {
        builder.dt(BatchBoundary(batchId, false));
        builder.dt("Content-Type: multipart/mixed; boundary=changeset_").dt(changesetId).dt(NewLine).dt(NewLine);
      }
      builder.dt(body.ToString());
      if(!(this.singleChangeset)) {
        builder.dt(ChangesetBoundary(changesetId, true));
      }
      builder.dt(BatchBoundary(batchId, true));
      string text = builder.ToString();
      return text;
    }

    public void SetHttpMethod(string method) {
      httpMethod = method;
    }

    public string GetHostName() {
      string url = this.serviceUrl;
      string host = StringHelper2.l(url , (url.IndexOf("://") + 3));
      if(host.Contains("/")) {
        host = StringHelper2.G(host, 0, host.IndexOf("/"));
      }
      string result = host;
      return result;
    }

    private static string BatchBoundary(string id, bool closing) {
      string boundary = Boundary("batch", id, closing);
      return boundary;
    }

    private static string ChangesetBoundary(string id, bool closing) {
      // Closing changeset boundaries get an extra CRLF, e.g. "--changeset_guid--" followed by two
      // CRLFs.
      string boundary = Boundary("changeset", id, closing) + (closing ? NewLine : "");
      return boundary;
    }

    /// <summary>
    /// Produces "--", the kind, "_" and the id, plus "--" when closing, then CRLF, e.g. ("batch",
    /// "guid", false) gives "--batch_guid" and CRLF.
    /// </summary>
    private static string Boundary(string kind, string id, bool closing) {
      DecimalBuilder builder = new DecimalBuilder();
      builder.dt("--").dt(kind).dt("_").dt(id);
      if(closing) {
        builder.dt("--");
      }
      builder.dt(NewLine);
      string boundary = builder.ToString();
      return boundary;
    }
  }

  /// <summary>
  /// Immutable settings made through the nested Builder; the constructor copies Connection, Prefix
  /// and HasPrefix from it.
  /// </summary>
  internal class SessionConfig {
    public sealed class Builder {
      internal string Prefix = null;
      internal Pkq Connection = null;
      public SessionConfig.Builder WithConnection(Pkq connection) {
        Connection = connection;
        return this;
      }
      public SessionConfig.Builder WithPrefix(string prefix) {
        Prefix = prefix;
        // HasPrefix is computed only here, so a builder that never calls WithPrefix leaves it
        // false.
        HasPrefix = !StringUtil.Ts(Prefix);
        return this;
      }
      public SessionConfig Build() {
        return new SessionConfig(this);
      }

      internal bool HasPrefix = false;
    }

    private SessionConfig(SessionConfig.Builder builder) {
      connection = builder.Connection;
      hasPrefix = builder.HasPrefix;
      prefix = builder.Prefix;
    }//End Constructor

    private readonly Pkq connection = null;
    private readonly bool hasPrefix = false;
    private readonly string prefix;
  }

  /// <summary>
  /// Adds an "etag" EntityTypeMarker to the headers when the operation's np() expression references
  /// a marker named etag.
  /// </summary>
  internal class EtagHeaderProvider: HPj, ITracer {
    /// <summary>
    /// Starts from the base class headers and appends the etag marker at the end.
    /// </summary>
    public override IExpressionList<EntityProperty> GetOperationHeaders(EvaluationContext context, IOperation operation) {
      IExpressionList<EntityProperty> headers = base.GetOperationHeaders(context, operation);
      if(IsEtagProperty(operation.np())) { headers.Add(new EntityTypeMarker("etag", "etag")); }
      return headers;
    }

    /// <summary>
    /// A ComparisonExpression qualifies when its m() is an EntityTypeMarker whose i() matches
    /// "etag" under StringUtil.HV. A LogicalExpression qualifies when j() or i() does, and both
    /// sides are always evaluated. Every other node, including null, gives false, so an etag
    /// comparison nested anywhere inside logical expressions is found.
    /// </summary>
    protected internal virtual bool IsEtagProperty(ExpressionNode2 node) {
      bool result;
      if(node is ComparisonExpression) {
        ComparisonExpression comparison = (ComparisonExpression)node;
        if(comparison.m() is EntityTypeMarker) {
          EntityTypeMarker marker = (EntityTypeMarker)comparison.m();
          if(StringUtil.HV(marker.i(), "etag")) {
            result = true;
          }
          else {
            result = false;
          }
        }
        else {
          result = false;
        }
      }
      else if(node is LogicalExpression) {
        LogicalExpression logical = (LogicalExpression)node;
        bool left = IsEtagProperty(logical.j());
        bool right = IsEtagProperty(logical.i());
        if(left || right) {
          result = true;
        }
        else {
          result = false;
        }
      }
      else {
        result = false;
      }
      return result;
    }

    /// <summary>
    /// Builds the list from scratch: each column from context.Kt for the parts of nR() where tm()
    /// holds becomes a marker named by v(), then etag is appended under the same rule as
    /// GetOperationHeaders.
    /// </summary>
    public IExpressionList<EntityProperty> GetHeaders(EvaluationContext context, IOperation operation) {
      IExpressionList<EntityProperty> headers = new IExpressionList<EntityProperty>();
      UriResolver table = operation.nR();
      foreach (ColumnInfo column in context.Kt(table.m(), table.e(), table.G())) {
        string name = column.v();
        if(column.tm()) { headers.Add(new EntityTypeMarker(name, name)); }
      }
      if(IsEtagProperty(operation.np())) { headers.Add(new EntityTypeMarker("etag", "etag")); }
      return headers;
    }
  }

  /// <summary>
  /// The URL getters return null here and are overridden in the subclass.
  /// </summary>
  internal class AzureAuthenticator {
    private static string[] errorCodePaths = { "/json/error_codes" };
    private static string[] errorDescriptionPaths = { "/json/error_description" };
    /// <summary>
    /// Properties come from context.MF(), StringUtil.dg copies context.MK() into them with true,
    /// and ApplyConnectionParameters finishes them.
    /// </summary>
    public virtual BatchResponse CreateConnectionParameters(IRequestContext context) {
      BatchResponse properties = context.MF();
      StringUtil.dg(context.MK(), properties, true);
      BatchResponse result = ApplyConnectionParameters(context, properties);
      return result;
    }

    /// <summary>
    /// AzureEnvironment is stored from StringUtil.Hn over the setting and "GLOBAL", then
    /// UriFormatter.i and the "/json/error_description" and "/json/error_codes" paths are applied,
    /// the password grant is chosen, and OIDC settings run last, so their scope and endpoint
    /// version are written after the earlier steps.
    /// </summary>
    public virtual BatchResponse ApplyConnectionParameters(IRequestContext context, BatchResponse properties) {
      ServiceContext connection = (ServiceContext)context.xL("connection");
      string environment = StringUtil.Hn(connection.FI("AzureEnvironment"), "GLOBAL");
      properties.pL("AzureEnvironment", environment);
      UriFormatter.i(properties, connection);
      StringUtil.Ve(properties, errorDescriptionPaths, errorCodePaths);
      ApplyPasswordGrant(context, properties);
      ApplyOidcSettings(connection , properties);
      BatchResponse result = properties;
      return result;
    }

    public static bool UsesClientCredentials(ServiceContext connection) {
      bool result = StringUtil.HV(connection.FI("oauthgranttype"), "CLIENT") || StringUtil.HV(connection.FI(""), "AzureServicePrincipal") || StringUtil.HV(connection.FI(""), "AzureServicePrincipalCert");
      return result;
    }

    public virtual string GetAuthorizationUrl() {
      string url = null;
      return url;
    }

    public virtual string GetTokenUrl() {
      string url = null;
      return url;
    }

    public virtual string GetRedirectUrl() {
      string url = null;
      return url;
    }

    public virtual string GetCallbackUrl() {
      string url = null;
      return url;
    }

    public void ApplyPasswordGrant(IRequestContext context, BatchResponse properties) {
      ServiceContext connection = (ServiceContext)context.xL("connection");
      if(StringUtil.HV(connection.FI(""), "AzurePassword")) {
        BatchResponse samlProperties = context.MF();
        BatchResponse request = context.MF();
        UriFormatter.i(request, connection);
        request.pL("user", connection.FI("user"));
        // kgw.a receives a fresh request carrying the connection's user and fills samlProperties;
        // when it returns true the grant type is "saml_1" and those properties are merged with
        // false, otherwise the grant type is "password".
        if(kgw.a(request, samlProperties, connection)) {
          properties.pL("GrantType", "saml_1");
          StringUtil.dg(samlProperties, properties, false);
        }
        else {
          properties.pL("GrantType", "password");
        }
      }
    }

    public void ApplyOidcSettings(ServiceContext connection, BatchResponse properties) {
      string scheme = StringUtil.Hn(properties.dI(""), connection.FI(""));
      bool useOidc = StringUtil.Hb(properties.dI("UseOIDCProtocol"), false);
      // OIDC applies for the "AzureADOpenID" scheme, or for "AzureAD" with UseOIDCProtocol on; the
      // tenant setting named by kgb.eft is then required, with error code "300".
      if(((StringUtil.HV(scheme, "AzureADOpenID")) || (StringUtil.HV(scheme, "AzureAD") && useOidc))) {
        if(StringUtil.Ts(connection.FI(kgb.eft))) {
          throw new CodedException("300", "When connecting using the AzureAD OpenID Authentication, the AzureTenant must be specified!");
        }
        string scope = connection.FI("scope");
        // The scope passes through StringUtil.Hn with "openid offline_access", and the endpoint
        // version is fixed at "2.0".
        properties.pL("scope", StringUtil.Hn(scope, "openid offline_access"));
        properties.pL("oauthendpointversion", "2.0");
      }
    }

    /// <summary>
    /// The cert type comes from StringUtil.HH on OAuthJWTCertType, and the subject passes through
    /// Hn with "*".
    /// </summary>
    public static string CreateJwtAssertion(ServiceContext connection) {
      int certType = StringUtil.HH(connection.FI("OAuthJWTCertType"));
      string cert = connection.FI("");
      string certPassword = connection.FI("OAuthJWTCertPassword");
      string subject = StringUtil.Hn(connection.FI("OAuthJWTSubject") , "*");
      // Throws code "300" when Ts holds for the cert value, with a separate message for the
      // AzureServicePrincipalCert scheme.
      if(StringUtil.Ts(cert)) {
        if(StringUtil.HV(connection.FI(""), "AzureServicePrincipalCert")) {
          throw new CodedException("300", "The OAuthJWTCert connection property is required to connect with the AzureServicePrincipalCert auth scheme.");
        }
        throw new CodedException("300", "To connect with Azure AD Certificate Authentication, JWT connection properties are required.");
      }
      string assertion = null;
      // The signer is configured with o(2) and X(certType, cert, password, subject) before i()
      // yields the assertion, which then passes through StringUtil.ya, Tb and Tk before return.
      CertificateSigner signer = new CertificateSigner(null, new object());
      signer.o(2);
      signer.X(certType, cert, certPassword, subject);
      assertion = signer.i();
      string result = StringUtil.Tk(StringUtil.Tb(StringUtil.ya(assertion)));
      return result;
    }
  }

  /// <summary>
  /// Token and redirect URLs return empty values instead of the base class nulls.
  /// </summary>
  internal class AzureOAuthAuthenticator: AzureAuthenticator {
    public AzureOAuthAuthenticator() {
    }

    public AzureOAuthAuthenticator(string authUrlProperty) {
      this.AuthUrlProperty = authUrlProperty;
    }

    /// <summary>
    /// Runs the whole base chain first and then writes over it: "oauthendpointversion" becomes
    /// "2.0" in every case, and a "scope" from the request context wins over the connection's
    /// "scope"; when Ts holds for both, the scope the base steps wrote stays.
    /// </summary>
    public override BatchResponse CreateConnectionParameters(IRequestContext context) {
      BatchResponse properties = base.CreateConnectionParameters(context);
      ServiceContext connection = (ServiceContext)context.xL("connection");
      properties.pL("useEvdeFenCallback", "true");
      properties.pL("oauthendpointversion", "2.0");
      BatchResponse result;
      if(!(StringUtil.Ts(context.xx("scope")))) {
        properties.pL("scope", context.xx("scope"));
      }
      else if(!(StringUtil.Ts(connection.FI("scope")))) {
        properties.pL("scope", connection.FI("scope"));
      }
      result = properties;
      return result;
    }

    public override string GetTokenUrl() {
      string url = "";
      return url;
    }

    public override string GetRedirectUrl() {
      string url = "";
      return url;
    }

    /// <summary>
    /// Defaults to "AuthURL" unless a value is given to the constructor.
    /// </summary>
    protected internal string AuthUrlProperty = "AuthURL";
  }

}
