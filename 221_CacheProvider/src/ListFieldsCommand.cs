/*
 * Provides metadata discovery and query translation for a REST-style resource service.
 * ListObjectsCommand emits a hard-coded table list in which each table has a resource path with
 * '{name}' placeholders and a key column. ListFieldsCommand looks up that path and key for one
 * table, turns the placeholders into required columns, requests the table's '/describe' resource
 * through PagingRequestHandler, and then emits the gathered columns. QueryTranslator turns select,
 * insert, update and delete statements into a resource path, a query string and lists of
 * column/value filters. It needs SetConnection and SetSource before Translate, and its getters
 * return only what the last Translate left in its fields.
 */
namespace CacheProvider {
  using System;
  using System.Web;
  using System.Text;
  using System.IO;
  using System.Data;

  internal class ListFieldsCommand : QueryOperationBase, ICommand, IOperationHandler {
    /// <summary>
    /// Set in Execute before the describe request. AddColumn reads its Extra and EmitColumns its
    /// Key, so both rely on Execute having run first.
    /// </summary>
    private QueryOperationBase.ServiceOption service = null;
    /// <summary>
    /// Receives placeholder columns from BuildRepeatPath first and described columns from AddColumn
    /// later. EmitColumns reorders and outputs all of them.
    /// </summary>
    private EntityList<ListFieldsCommand.ColumnDefinition> columns = new EntityList<ListFieldsCommand.ColumnDefinition>();
    /// <summary>
    /// Holds the most recent column that AddColumn marked as key. It stays null when no described
    /// column is marked.
    /// </summary>
    private ListFieldsCommand.ColumnDefinition keyColumn = null;

    public void Execute(ExecutionContext executionContext) {
      Initialize(executionContext);

      String tableName = request.qN("tablename");

      MetadataCatalog catalog = connection.Q((string)null, (string)null, (string)null);

      Boolean found = catalog.x(tableName);
      // An unknown table name ends the command with an error naming it, before any request is
      // sent.
      if (!found)
        throw ConnectorErrors.Create("ListTables", "Unable to find a table that matches {0}.", (new Object[]{tableName}));

      String keyName = catalog.rp(tableName, QueryOperationBase.KeyColumnKey);
      String href = catalog.rp(tableName, QueryOperationBase.HrefKey);

      // The repeat path is built from the full href with its placeholders still in place, because
      // BuildRepeatPath also records each '{name}' as a column.
      request.mq("repeatElementXpath", BuildRepeatPath(href));      
      
      // The href is cut one character before the first '{', so the slash goes too. For example,
      // '/r/latest/accounts/{PartyNumber}/child/Note' becomes '/r/latest/accounts'.
      if (href.IndexOf("{") != -1)
        href = href.Substring(0, href.IndexOf("{")-1);

      service = new QueryOperationBase.ServiceOption(tableName, href, keyName);
      // The describe URL is the HOSTURL setting, then the trimmed href kept in service.Value, then
      // '/describe'.
      String url = request.qN("HOSTURL") + service.Value + "/describe";
      request.mq("url", url);

      request.mq("requesttype", "GET");
      // The GET runs with this command passed along as handler. EmitColumns runs only after this
      // call has returned.
      context.vK(new PagingRequestHandler(), request, this);
      EmitColumns();
    }

    /// <summary>
    /// The start index passed to TextUtil.g is the position just past '/latest/', which is 8
    /// characters long. The loop runs while any '{' remains and removes only '/{name}', so every
    /// placeholder must be preceded by '/'. Each removed name, such as PartyNumber from
    /// '/{PartyNumber}', becomes a string column that is queryable and required but not a key. The
    /// result then has every 'child' replaced by 'children' and '/attributes' appended.
    /// </summary>
    String BuildRepeatPath(String href) {
      String path = "/json/Resources/" + TextUtil.g(href, (href.IndexOf("/latest/") + 8), href.Length);

      while(path.IndexOf('{') != -1)
      {
        String parameter = TextUtil.g(path, (path.IndexOf('{') + 1), path.IndexOf('}'));
        path = path.Replace(("/{" + parameter + "}"), "");

        ListFieldsCommand.ColumnDefinition column = new ListFieldsCommand.ColumnDefinition(parameter,"string","",false,true,true);
        columns.Add(column);
      }

      String result = path.Replace("child", "children") + "/attributes";
      return result;
    }

    /// <summary>
    /// Fills one column from a described row. IsKey is derived from the row name and service.Extra,
    /// which is the key column name taken from the catalog. A key column is always queryable and
    /// required; any other column is queryable only through its 'queryable' value, with false as
    /// the fallback, and is never required. Each key column overwrites keyColumn, so with several
    /// matches the last one is the one moved to the front.
    /// </summary>
    public void AddColumn(ConnectionSettings row) {
      ListFieldsCommand.ColumnDefinition column = new ListFieldsCommand.ColumnDefinition();
      column.Name = row.qN("name");
      column.IsKey = StringUtil.JF(column.Name, service.Extra);
      column.DataType = this.ResolveDataType(row);
      column.Description = row.qN("annotations_description");
      column.IsQueryable = column.IsKey || StringUtil.a(row.qN("queryable"),false);
      column.IsRequired = column.IsKey;
      columns.Add(column);
      if (column.IsKey)
        keyColumn = column;
    }

    /// <summary>
    /// The comparison passed to columns.R orders columns by Name using String.CompareTo, which
    /// compares by culture rather than ordinally. Each column is then written out with its table
    /// name and three flags, followed by one CG call per column.
    /// </summary>
    void EmitColumns() {
      columns.R(delegate(ListFieldsCommand.ColumnDefinition left, ListFieldsCommand.ColumnDefinition right) {
      int result = left.Name.CompareTo(right.Name);
      return result;
      });

      Int32 keyIndex = columns.IndexOf(keyColumn);
      // A key already at index 0 needs no move. Only a key found further back is removed and then
      // passed with index 0 to columns.F.
      if (keyIndex > 0) {
        columns.RemoveAt(keyIndex);
        columns.F(0, keyColumn); 
      }

      EntityEnumerator<ListFieldsCommand.ColumnDefinition> enumerator = columns.g();
      try
      {
        while(enumerator.MoveNext())
        {
          ListFieldsCommand.ColumnDefinition column = enumerator.Current;

          context.JX("ColumnName", column.Name);
          context.JX("SystemDataType", column.DataType);
          context.JX("Description", column.Description);
          context.JX("TableName", service.Key);
          // The bools are concatenated onto an empty string, so the flags are emitted as 'True' or
          // 'False'.
          context.JX("IsKey", "" + column.IsKey);
          context.JX(QueryOperationBase.QueryableKey, "" + column.IsQueryable);
          // IsRequired goes out under the path-parameter key, the same key QueryTranslator reads
          // from column metadata to decide whether a value fills a '{name}' placeholder or becomes
          // a query condition.
          context.JX(QueryOperationBase.PathParameterKey, "" + column.IsRequired);
          context.CG();
        }
      }
      finally
      {
        if (enumerator != null)
          ((IDisposable)enumerator).Dispose();
      }
    }

    /// <summary>
    /// Each branch compares the described type through StringUtil.JF. 'integer' becomes 'long' when
    /// the precision, read with 11 as fallback, is above 10; for example precision 9 stays
    /// 'integer' and 18 gives 'long'. 'string' becomes 'datetime' when the name contains 'Date', a
    /// case-sensitive match, so 'updatedate' stays 'string'. 'attachment' becomes 'string', and any
    /// other type is returned unchanged.
    /// </summary>
    String ResolveDataType(ConnectionSettings row) {
      String type = row.qN("type");
      String name = row.qN("name");
      if (StringUtil.JF(type, "integer") && StringUtil.O(row.qN("precision"),11) > 10)
        type = "long";
      else if (StringUtil.JF(type, "string") && name.Contains("Date"))
        type = "datetime";
      else if (StringUtil.JF(type, "attachment"))
        type = "string";
      String result = type;
      return result;
    }

    /// <summary>
    /// Column record. The six-argument constructor serves the placeholder columns and the empty one
    /// serves described rows, which are filled field by field.
    /// </summary>
    public sealed class ColumnDefinition {
      public String Name = "";
      public String DataType = "";
      public String Description = "";
      public Boolean IsKey = false;
      public Boolean IsQueryable = false;
      public Boolean IsRequired = false;

      public ColumnDefinition() {
      }

      public ColumnDefinition(String name, String dataType, String description, Boolean isKey, Boolean isQueryable, Boolean isRequired) {
        Name=name;
        DataType=dataType;
        Description=description;
        IsKey=isKey;
        IsQueryable=isQueryable;
        IsRequired=isRequired;

      }

    }

    public String GetInfo() {
      String result = null;
      return result;
    }
  }
  /// <summary>
  /// Lists tables from the fixed list in BuildServiceList without making any request.
  /// </summary>
  internal class ListObjectsCommand : QueryOperationBase, ICommand {
    public void Execute(ExecutionContext executionContext) {
        base.Initialize(executionContext);
      EntityList<QueryOperationBase.ServiceOption> services = this.BuildServiceList();

      EmitTables(services);
    }


    /// <summary>
    /// Each service becomes one row with Key as TableName, Value under HrefKey and Extra under
    /// KeyColumnKey. These are the keys ListFieldsCommand later reads from the catalog for a table.
    /// </summary>
    void EmitTables(EntityList<QueryOperationBase.ServiceOption> services) {
      EntityEnumerator<QueryOperationBase.ServiceOption> enumerator = services.g();
      try
      {
        while(enumerator.MoveNext())
        {
          QueryOperationBase.ServiceOption service = enumerator.Current;
          context.JX("TableName", service.Key);
          context.JX(QueryOperationBase.HrefKey, service.Value);
          context.JX(QueryOperationBase.KeyColumnKey, service.Extra);
          context.CG();
        }
      }
      finally
      {
        if (enumerator != null)
          ((IDisposable)enumerator).Dispose();
      }
    }

    /// <summary>
    /// A child resource nests under its parent's path with the parent key as a placeholder; for
    /// example, AccountAddressPurposes needs both {PartyNumber} and {AddressNumber}.
    /// ListFieldsCommand turns each placeholder into a required column, and
    /// QueryTranslator.BuildResourcePath must fill every one of them, or it raises an error.
    /// </summary>
    EntityList<QueryOperationBase.ServiceOption> BuildServiceList() {
      EntityList<QueryOperationBase.ServiceOption> services = new EntityList<QueryOperationBase.ServiceOption>();

      services.Add(new QueryOperationBase.ServiceOption("Accounts", "/crmCommonApi/resources/latest/accounts", "PartyNumber"));
      services.Add(new QueryOperationBase.ServiceOption("AccountResources", "/crmCommonApi/resources/latest/accounts/{PartyNumber}/child/SalesTeamMember", "TeamMemberId"));
      services.Add(new QueryOperationBase.ServiceOption("AccountAddresses", "/crmCommonApi/resources/latest/accounts/{PartyNumber}/child/Address", "AddressNumber"));
      services.Add(new QueryOperationBase.ServiceOption("AccountAddressPurposes", "/crmCommonApi/resources/latest/accounts/{PartyNumber}/child/Address/{AddressNumber}/child/AddressPurpose", "AddressPurposeId"));
      services.Add(new QueryOperationBase.ServiceOption("AccountsNotes", "/crmCommonApi/resources/latest/accounts/{PartyNumber}/child/Note", "NoteId"));
      services.Add(new QueryOperationBase.ServiceOption("AccountPrimaryAddresses", "/crmCommonApi/resources/latest/accounts/{PartyNumber}/child/PrimaryAddress", "AddressNumber"));
      services.Add(new QueryOperationBase.ServiceOption("AccountRelationships", "/crmCommonApi/resources/latest/accounts/{PartyNumber}/child/Relationship", "RelationshipRecId"));

      services.Add(new QueryOperationBase.ServiceOption("Contacts", "/crmCommonApi/resources/latest/contacts", "PartyNumber"));
      services.Add(new QueryOperationBase.ServiceOption("ContactAddresses", "/crmCommonApi/resources/latest/contacts/{PartyNumber}/child/Address", "AddressNumber"));
      services.Add(new QueryOperationBase.ServiceOption("ContactAddressesPurposes", "/crmCommonApi/resources/latest/contacts/{PartyNumber}/child/Address/{AddressNumber}/child/AddressPurpose", "AddressPurposeId"));
      services.Add(new QueryOperationBase.ServiceOption("ContactPrimaryAddresses", "/crmCommonApi/resources/latest/contacts/{PartyNumber}/child/PrimaryAddress", "AddressNumber"));
      services.Add(new QueryOperationBase.ServiceOption("ContactNotes", "/crmCommonApi/resources/latest/contacts/{PartyNumber}/child/Note", "NoteId"));
      services.Add(new QueryOperationBase.ServiceOption("ContactRelationships", "/crmCommonApi/resources/latest/contacts/{PartyNumber}/child/Relationship", "RelationshipRecId"));
      services.Add(new QueryOperationBase.ServiceOption("ContactSalesAccountResources", "/crmCommonApi/resources/latest/contacts/{PartyNumber}/child/SalesTeamMember", "TeamMemberId"));

      services.Add(new QueryOperationBase.ServiceOption("Opportunities", "/salesApi/resources/latest/opportunities", "OptyNumber"));
      services.Add(new QueryOperationBase.ServiceOption("OpportunityNotes", "/salesApi/resources/latest/opportunities/{OptyNumber}/child/Note", "NoteId"));
      services.Add(new QueryOperationBase.ServiceOption("OpportunityCompetitors ", "/salesApi/resources/latest/opportunities/{OptyNumber}/child/OpportunityCompetitor2", "OptyCompetitorId"));
      services.Add(new QueryOperationBase.ServiceOption("OpportunityContacts", "/salesApi/resources/latest/opportunities/{OptyNumber}/child/OpportunityContact", "OptyConId"));
      services.Add(new QueryOperationBase.ServiceOption("OpportunityDeals", "/salesApi/resources/latest/opportunities/{OptyNumber}/child/OpportunityDeal", "OptyDealId"));
      services.Add(new QueryOperationBase.ServiceOption("OpportunityLeads", "/salesApi/resources/latest/opportunities/{OptyNumber}/child/OpportunityLead", "OptyLeadId"));
      services.Add(new QueryOperationBase.ServiceOption("OpportunityPartners", "/salesApi/resources/latest/opportunities/{OptyNumber}/child/RevenuePartnerPrimary", "RevnPartOrgPartyId"));
      services.Add(new QueryOperationBase.ServiceOption("OpportunitySources", "/salesApi/resources/latest/opportunities/{OptyNumber}/child/OpportunitySource1", "OptySrcId"));
      services.Add(new QueryOperationBase.ServiceOption("OpportunityTeamMembers ", "/salesApi/resources/latest/opportunities/{OptyNumber}/child/OpportunityResource", "OptyResourceId"));
      services.Add(new QueryOperationBase.ServiceOption("OpportunityRevenueItems", "/salesApi/resources/latest/opportunities/{OptyNumber}/child/ChildRevenue", "RevnId"));
      services.Add(new QueryOperationBase.ServiceOption("OpportunityRevenue ", "/salesApi/resources/latest/opportunities/{OptyNumber}/child/ChildRevenue/{RevnId}/child/RevenueTerritory", "RevenueTerritoryUniqID"));
      services.Add(new QueryOperationBase.ServiceOption("OpportunityProductGroups", "/salesApi/resources/latest/opportunities/{OptyNumber}/child/ChildRevenue/{RevnId}/child/productGroups", "ProdGroupId"));
      services.Add(new QueryOperationBase.ServiceOption("OpportunityProducts", "/salesApi/resources/latest/opportunities/{OptyNumber}/child/ChildRevenue/{RevnId}/child/products", "productsUniqID"));

      EntityList<QueryOperationBase.ServiceOption> result = services;
      return result;
    }
    public String GetInfo() {
      String result = "";
      return result;
    }
  }
  internal partial class QueryTranslator {
    /// <summary>
    /// Reassigned from TypeConverter2.n for each converted value. Each instance is used only for
    /// the value it was just built from.
    /// </summary>
    private TypeConverter2 converter = new TypeConverter2();
    /// <summary>
    /// Translate sets this for selects before calling BuildQueryString, which appends it as the
    /// orderBy parameter, so the two calls must stay in that order.
    /// </summary>
    private String orderBy = "";
    

    private IConnection connection = null;
    public void SetConnection(IConnection value)
    {
      connection = value;  
    }
    private String queryString = "";
    public void SetSource(IStatementSource value)
    {
      source = value;  
    }

    /// <summary>
    /// Column/value pairs for path-parameter columns, gathered by ApplyPredicate and
    /// CollectFilters. BuildResourcePath substitutes them into the path, and SelectCommand.EmitRows
    /// writes them onto every returned row.
    /// </summary>
    private EntityList<QueryTranslator.FilterItem> filters = new EntityList<QueryTranslator.FilterItem>();
    /// <summary>
    /// Non-path column/value pairs from an update or delete. UpdateCommand passes them to
    /// BuildJsonBody for the request body.
    /// </summary>
    private EntityList<QueryTranslator.FilterItem> childFilters = new EntityList<QueryTranslator.FilterItem>();

    public String GetResourcePath() {
      String result = resourcePath;
      return result;
    }
    public String GetQueryString() {
      String result = this.queryString;
      return result;
    }
    public EntityList<QueryTranslator.FilterItem> GetFilters() {
      EntityList<QueryTranslator.FilterItem> result = filters;
      return result;
    }
    public EntityList<QueryTranslator.FilterItem> GetChildFilters() {
      EntityList<QueryTranslator.FilterItem> result = childFilters;
      return result;
    }

    public Boolean IsPathExtended() {
      Boolean result = pathExtended;
      return result;
    }

    IStatementSource source = null;

    String resourcePath = "";

    /// <summary>
    /// Set once a filter has been appended to the path as '/value'. SelectCommand then reads rows
    /// from '/json' instead of '/json/items'.
    /// </summary>
    Boolean pathExtended = false;

    /// <summary>
    /// Every branch first gathers path-parameter filters, through ApplyPredicate (directly or
    /// inside BuildQueryString) or through CollectFilters, and builds the resource path last,
    /// because BuildResourcePath substitutes those filters. Any other statement type raises a '500'
    /// error.
    /// </summary>
    public void Translate(IStatement statement) {
      if (statement is SelectStatement)
      {
        orderBy = this.BuildOrderBy((SelectStatement)statement);
        this.queryString = BuildQueryString((SelectQuery)statement);
        resourcePath = BuildResourcePath(statement.W(), PathKind.Select);
      }
      else if (statement is DeleteStatement) 
      {
        childFilters = CollectFilters(statement.TU());
        resourcePath = BuildResourcePath(statement.W(), PathKind.Delete);
      }
      else if (statement is UpdateStatement)
      {
      // The throwaway NameMap keeps only the predicate's path-parameter filters; for updates, the
      // query conditions gathered into it are dropped.
      ApplyPredicate((Predicate)statement.Ti(), new NameMap());

        childFilters = CollectFilters(statement.TU());
        resourcePath = BuildResourcePath(statement.W(), PathKind.Update);
      }
      else if (statement is InsertStatement)
      {
      ApplyPredicate((Predicate)statement.Ti(), new NameMap());

        resourcePath = BuildResourcePath(statement.W(), PathKind.Insert);
      }
      else
        throw ConnectorErrors.Create("500", "Invalid statement type.", (new object[0]));
    }

    /// <summary>
    /// Each expression's Gp() must be a NamedParameter, or the cast fails. Expressions whose value
    /// StringUtil.pb flags are skipped. A value whose column has W() equal to 5 is rewritten in
    /// QueryOperationBase.DateFormat through TypeConverter2. Items for columns flagged as path
    /// parameters go into the shared filters list, and all other items go into the returned list.
    /// </summary>
    EntityList<QueryTranslator.FilterItem> CollectFilters(ExpressionList<Expression> expressions)
    {
    EntityList<QueryTranslator.FilterItem> result = new EntityList<QueryTranslator.FilterItem>();
      EntityCursor<Expression> cursor = expressions.j();
      try
      {
        while(cursor.MoveNext())
        {
        Expression expression = cursor.Current;
        QueryTranslator.OperandInfo value = this.ReadValue((NamedParameter)expression.Gp());

          if (!StringUtil.pb(value.Name))
          {
          QueryTranslator.FilterItem item = new QueryTranslator.FilterItem();
            item.Column =  connection.k(expression.u());

            if (item.Column.W() == 5)
            {
			converter = TypeConverter2.n (value.Name);
			value.Name = converter.pn(QueryOperationBase.DateFormat);
            }

            item.Value = value.Name;

            if (StringUtil.a(item.Column.V(QueryOperationBase.PathParameterKey), false) &&  !filters.Contains(item))
              filters.Add(item);
            else
              result.Add(item);
          }
        }
      }
      finally
      {
        if (cursor != null)
          ((IDisposable)cursor).Dispose();
      }

      return result;
    }
    /// <summary>
    /// Condition texts are joined as 'q=c1;c2', then '&amp;limit=n' is added when the limit is
    /// positive and '&amp;orderBy=...' when one is set. Whichever part comes first drops its
    /// separator. For example, conditions c1 and c2 with limit 10 and order 'Name:asc' give
    /// 'q=c1;c2&amp;limit=10&amp;orderBy=Name:asc', while limit 10 alone gives 'limit=10'.
    /// </summary>
    String BuildQueryString(SelectQuery query)
    {
    TextBuilder builder = new TextBuilder();
    NameMap conditions = new NameMap();

      if (query.Ti() != null)
        this.ApplyPredicate((Predicate)query.Ti(), conditions);

      KeyEnumerator keys = conditions.j();
      while (keys.KJ())
        builder.Cl((builder.I() == 0 ? "q=" + conditions.I(keys.Kw()) : ";" + conditions.I(keys.Kw())));

      Int32 limit = query.I();
      if (limit > 0)
        builder.Cl((builder.I() == 0 ? "limit=" + limit : "&limit=" + limit));

      if (!StringUtil.pb(orderBy))
            builder.Cl((builder.I() == 0 ? "orderBy=" + orderBy : "&orderBy=" + orderBy));

          String result = builder.ToString();
      return result;
    }
    /// <summary>
    /// Only sort items on a ColumnReference whose metadata the connection resolves are included; a
    /// ConnectorException from the lookup just drops that item. A direction value of 0 gives 'asc'
    /// and any other gives 'desc'. For example, Name ascending then Created descending give
    /// 'Name:asc,Created:desc'.
    /// </summary>
    string BuildOrderBy(SelectStatement statement)
    {
    string result = "";
      EntityCursor<SortItem> cursor = statement.GD().j();
      try
      {
        while(cursor.MoveNext())
        {
        SortItem sortItem = cursor.Current;
        if (sortItem.g() is ColumnReference)
          {
          ColumnReference reference = (ColumnReference)sortItem.g();
            ColumnMetadata metadata = null;
            try
          {
              metadata = connection.k(reference.u());
          }
          catch (ConnectorException)
          {
          }
            if (metadata != null)
            {
            string columnName = metadata.F();
              string direction = ((Int32)sortItem.x() == 0 ? "asc" : "desc");

              result += (result.Length == 0 ? columnName + ":" + direction : "," + columnName + ":" + direction);
            }
          }
        }
      }
      finally
      {
        if (cursor != null)
          ((IDisposable)cursor).Dispose();
      }

      string orderText = result;
      return orderText;
    }

    /// <summary>
    /// A null predicate matches neither type check and adds nothing. An AND node recurses into both
    /// sides, while other logical operators and unsupported comparison operators are ignored. A
    /// comparison is used only when exactly one side is a column, the other side's text is not
    /// flagged by StringUtil.pb, and the column's metadata marks it queryable. A queryable
    /// path-parameter column becomes a filter, and any other becomes condition text keyed by its
    /// column name.
    /// </summary>
    void ApplyPredicate(Predicate predicate, NameMap conditions)
    {
      if (predicate is AndPredicate)
      {
      AndPredicate andPredicate = (AndPredicate)predicate;
      LogicalOperator logical = andPredicate.Q();

        if (logical == LogicalOperator.And)
        {
          this.ApplyPredicate(andPredicate.u(), conditions);
          this.ApplyPredicate(andPredicate.Y(), conditions);
        }
      }
      else if (predicate is ComparisonPredicate)
      {
      ComparisonPredicate comparison = (ComparisonPredicate)predicate;
      Operator op = comparison.W();

        if (IsSupportedOperator(op))
        {
        QueryTranslator.OperandInfo left = new QueryTranslator.OperandInfo();
        QueryTranslator.OperandInfo right = new QueryTranslator.OperandInfo();

          try
          {
            if (comparison.c() is ColumnReference)
              left = this.ReadColumn((ColumnReference)comparison.c());
            else if (comparison.c() is NamedParameter)
              left = this.ReadValue((NamedParameter)comparison.c());

            if (comparison.L() is ColumnReference)
              right = this.ReadColumn((ColumnReference)comparison.L());
            else if (comparison.L() is NamedParameter)
              right = this.ReadValue((NamedParameter)comparison.L());
          }
          catch (ConnectorException ex)
          {
            throw ex;
          }

        QueryTranslator.OperandInfo column = null;
        QueryTranslator.OperandInfo value = null;
          if (left.Kind == QueryTranslator.OperandKind.Column)
          {
            if (right.Kind == QueryTranslator.OperandKind.Column)
              return;

            column = left;
            value = right;
          }
          else if (right.Kind == QueryTranslator.OperandKind.Column)
          {
            column = right;
            value = left;
          }
          else return;

          if (!StringUtil.pb(value.Name))
          {
            if (column.ColumnMetadata != null && StringUtil.a(column.ColumnMetadata.V(QueryOperationBase.QueryableKey), false))
            {
              if (StringUtil.a(column.ColumnMetadata.V(QueryOperationBase.PathParameterKey), false))
              {
              QueryTranslator.FilterItem item = new QueryTranslator.FilterItem();
                item.Value = value.Name;
                item.Column = column.ColumnMetadata;

                filters.Add(item);
              }
              else
              {
                // With the column on the right the operator is mirrored so the text reads
                // column-first; for example, '5 < Amount' becomes 'Amount>5'.
                op = this.NormalizeOperator(left, op);
              String columnName = column.Name;
              string operatorText = this.GetOperatorText(op);
              string operand = value.Name;

              Int32 columnType = column.ColumnMetadata.W();
                // For column types 6 and 5 the operand is reparsed and written in
                // QueryOperationBase.DateFormat.
                if (columnType == 6 || columnType == 5)
                {
					converter = TypeConverter2.n (operand);
					operand = converter.pn(QueryOperationBase.DateFormat);
                }

                // When conditions.I returns an earlier text for this column, that text is stored
                // back under the column name. For types other than 6 and 5, ' and ' with the new
                // operator and operand is appended first; for those two types the earlier text is
                // stored unchanged.
                string previous = (string)conditions.I(columnName, StringUtil.pu((columnName + operatorText + operand)));
                if (previous != null)
                {
                  if (columnType != 6 && columnType != 5)
                  {
                    previous = previous + StringUtil.pu(" and " + operatorText + operand);
                  }

                  conditions.I(columnName, previous);
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Starts from the source's HrefKey value and applies the filters in order. The first filter
    /// whose column reports HS() is appended as '/value' and sets pathExtended. Every other filter
    /// replaces '{ColumnName}' with its value. Any placeholders still left are gathered into one
    /// 'Column {0} is required' error that lists their quoted names separated by commas.
    /// </summary>
    String BuildResourcePath(String table, PathKind kind)
    {
      resourcePath = source.g(QueryOperationBase.HrefKey);

      QueryTranslator.FilterItem item;
      EntityEnumerator<QueryTranslator.FilterItem> enumerator = filters.g();
      try
      {
        while(enumerator.MoveNext())
        {
          item = enumerator.Current;

          if (!pathExtended && item.Column.HS())
          {
            resourcePath = resourcePath + "/" + item.Value;
            pathExtended = true;
            continue;
          }

          resourcePath = resourcePath.Replace(("{" + item.Column.F() + "}"), item.Value);
        }
      }
      finally
      {
        if (enumerator != null)
          ((IDisposable)enumerator).Dispose();
      }

      if (resourcePath.IndexOf("{") != -1 && resourcePath.IndexOf("}") != -1)
      {
      TextBuilder missing = new TextBuilder();
        while(resourcePath.IndexOf("{") != -1)
        {
        string name = TextUtil.g(resourcePath, resourcePath.IndexOf('{') + 1, resourcePath.IndexOf('}'));

          missing.Cl(missing.I() != 0 ? ",'" + name + "'" : "'" + name + "'");
          resourcePath = resourcePath.Replace(("{" + name + "}"), "");
        }

        throw ConnectorErrors.Create("500", "Column {0} is required", (new object[]{missing.ToString()}));
      }

          String result = resourcePath;
      return result;
    }

    /// <summary>
    /// Ordering operators are swapped only when the column was on the right. Equal, NotEqual and
    /// Like read the same either way and pass through unchanged.
    /// </summary>
    Operator NormalizeOperator(QueryTranslator.OperandInfo left, Operator op)
    {
      if (left.Kind == QueryTranslator.OperandKind.Column)
        return op;

      switch (op)
      {
        case Operator.Greater: return Operator.Less;
        case Operator.Less: return Operator.Greater;
        case Operator.GreaterOrEqual: return Operator.LessOrEqual;
        case Operator.LessOrEqual: return Operator.GreaterOrEqual;
        default: return op;
      }
    }


    /// <summary>
    /// These seven operators are the only ones ApplyPredicate translates.
    /// </summary>
    Boolean IsSupportedOperator(Operator op)
    {
      switch (op)
      {
        case Operator.Equal:
        case Operator.GreaterOrEqual:
        case Operator.Greater:
        case Operator.LessOrEqual:
        case Operator.Less:
        case Operator.NotEqual:
        case Operator.Like: return true;
        default: return false;
      }
    }

    /// <summary>
    /// The operand is marked as a column even when FindColumn returns null, which leaves Name empty
    /// and ColumnMetadata null, and ApplyPredicate's metadata check then skips it. The name comes
    /// from the 'other:internalcolumnname' setting and falls back to metadata.F() when
    /// StringUtil.pb flags that setting.
    /// </summary>
    QueryTranslator.OperandInfo ReadColumn(ColumnReference reference)
    {
    QueryTranslator.OperandInfo operand = new QueryTranslator.OperandInfo();
    operand.Kind = QueryTranslator.OperandKind.Column;
    
    ColumnMetadata metadata = this.FindColumn(reference.u());

      if (metadata != null)
      {
        operand.ColumnMetadata = metadata;
        String name = metadata.V("other:internalcolumnname");
        if (StringUtil.pb(name))
            name = metadata.F();

        operand.Name = name;
      }
      return operand;
    }

    /// <summary>
    /// Kinds other than String, Number, Boolean and Null keep Kind Unknown but still take their
    /// string form. A Null value ends with Kind Null and Name null.
    /// </summary>
    QueryTranslator.OperandInfo ReadValue(NamedParameter parameter)
    {
    QueryTranslator.OperandInfo operand = new QueryTranslator.OperandInfo();
    TypedValue typedValue = parameter.ResolveValue();

      if (typedValue.GetKind() == ValueKind.String)
        operand.Kind = QueryTranslator.OperandKind.String;
      else if (typedValue.GetKind() == ValueKind.Number)
        operand.Kind = QueryTranslator.OperandKind.Number;
      else if (typedValue.GetKind() == ValueKind.Boolean)
        operand.Kind = QueryTranslator.OperandKind.Boolean;

      operand.Name = typedValue.GetString(null);

      if (typedValue.GetKind() == ValueKind.Null)
      {
      operand.Kind = QueryTranslator.OperandKind.Null;
      operand.Name = null;
      }

      return operand;
    }

    /// <summary>
    /// Like is padded with spaces, so joining 'Name', the operator and 'abc%' gives 'Name LIKE
    /// abc%'. Any operator not listed returns null.
    /// </summary>
    String GetOperatorText(Operator op)
    {
      if (Operator.Equal == op)
      return "=";
      else if (Operator.GreaterOrEqual == op)
        return ">=";
      else if (Operator.Greater == op)
        return ">";
      else if (Operator.LessOrEqual == op)
        return "<=";
      else if (Operator.Less == op)
        return "<";
      else if (Operator.NotEqual == op)
        return "!=";
      else if (Operator.Like == op)
        return " LIKE ";

      return null;
    }

    /// <summary>
    /// The connection is not asked when none is set or when connection.F() is true; the method then
    /// returns null.
    /// </summary>
    ColumnMetadata FindColumn(String name)
    {
    ColumnMetadata metadata = null;
      if (connection != null && !connection.F())
        metadata = connection.k(name);

      ColumnMetadata result = metadata;
      return result;
    }

    /// <summary>
    /// Value already holds the text used in the URL, row or body, after any date reformatting.
    /// </summary>
    public sealed class FilterItem {
      public ColumnMetadata Column = null;
      public String Value = "";
    }



    /// <summary>
    /// Kind lets ApplyPredicate tell which side holds the column. ColumnMetadata is set only when a
    /// column resolved.
    /// </summary>
    internal sealed class OperandInfo {
      public String Name = "";
      public QueryTranslator.OperandKind Kind = QueryTranslator.OperandKind.Unknown;
      public ColumnMetadata ColumnMetadata = null;

      public OperandInfo(){
      }
    }
  }
}
