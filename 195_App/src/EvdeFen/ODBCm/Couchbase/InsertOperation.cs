/*
 * Turns parsed INSERT or UPSERT, UPDATE and DELETE statements into Couchbase N1QL text. Each
 * inserted row is written as a key, a JSON document and, when TTL is supported, an expiration
 * options object. WriteInsert, WriteUpdate and WriteDelete first look up the target's parent
 * table. Child tables are handed to a ChildTableWriter and flagged in isChildTable, which the
 * key-column and table-name overrides then consult while SQL is written. Inserts take rows from
 * VALUES lists, from a bulk reader that replaces the SELECT, or from a server-side SELECT; for the
 * last, WriteInsertSelect sets the fields that WriteSelectList reads.
 */
using System;
using System.Globalization;

namespace EvdeFen.ODBCm.Couchbase {

  internal class InsertOperation : DocumentSqlWriter {
    /// <summary>
    /// Category codes compared with GetTypeCategory's result in FormatValue. Key and TTL columns
    /// are forced to TypeKey and TypeLong whatever their declared data type.
    /// </summary>
    private const int TypeBoolean = 1;
    private const int TypeString = 2;
    private const int TypeDouble = 3;
    private const int TypeLong = 4;
    private const int TypeKey = 5;

    /// <summary>
    /// Row source for bulk inserts and deletes. Each Read() advances it, and the insert and delete
    /// writers call Read() once to test for a first row before anything is written.
    /// </summary>
    private BulkDataReader bulkReader;
    /// <summary>
    /// Holds the parallel Names, Columns and Ordinals arrays for bulk rows. ResolveBulkColumns
    /// fills null Columns entries before any row is formatted.
    /// </summary>
    private BulkColumnMap bulkColumns;
    /// <summary>
    /// Holds unquoted keys of bulk-inserted rows; only WriteBulkRow adds to it.
    /// </summary>
    private ItemList<string> insertedKeys;
    /// <summary>
    /// Set when the target has a parent table; from then on key-column and table-name rendering is
    /// routed to childWriter.
    /// </summary>
    private bool isChildTable;
    private ChildTableWriter childWriter;
    /// <summary>
    /// INSERT SELECT state, set by WriteInsertSelect before the SELECT is rendered. WriteSelectList
    /// uses it to match selected columns to insertColumns of insertTable by position.
    /// </summary>
    private bool isInsertSelect;
    private TableReference insertTable;
    private NodeList<ColumnExpression> insertColumns;
    /// <summary>
    /// When false, null-valued columns are left out of inserted documents, and GetArrayPaths
    /// compacts array indexes so skipped elements leave no gaps.
    /// </summary>
    private bool insertNullValues;
    /// <summary>
    /// When false, an UPDATE assignment whose value renders as NULL is written as MISSING.
    /// </summary>
    private bool updateNullValues;

    public InsertOperation(QueryCommand command, OrderedMap<string, TableSchema> schemas, MetadataCatalog metadata) : base(command, schemas, metadata) {
      isInsertSelect = false;
      insertNullValues = true;
      updateNullValues = true;
      insertedKeys = new ItemList<string>();
    }

    public void SetInsertNullValues(bool value) {
      insertNullValues = value;
    }

    public void SetUpdateNullValues(bool value) {
      updateNullValues = value;
    }

    public void SetBulkColumns(BulkColumnMap columns) {
      bulkColumns = columns;
    }

    public void SetBulkReader(BulkDataReader reader) {
      bulkReader = reader;
    }

    /// <summary>
    /// Child-table inserts keep their own key list in the child writer.
    /// </summary>
    public ItemList<string> GetInsertedKeys() {
      if (isChildTable) {
        return childWriter.GetInsertedKeys();
      }
      return insertedKeys;
    }

    public int GetChildRowCount() {
      if (isChildTable) {
        return childWriter.GetRowCount();
      }
      return -1;
    }

    /// <summary>
    /// Converts a document path into the /json/ pointer form used as the JSON builder key. Each
    /// segment after the first becomes /name or [name]. When pathTypes is non-empty, it holds one
    /// character per such segment, and '[' marks an array index; otherwise any integer-looking
    /// segment is taken as an index. Example: segments addr, items, 0, zip with empty pathTypes
    /// give /json/addr/items[0]/zip.
    /// </summary>
    public string BuildJsonPath(string path, string pathTypes) {
      TextBuilder builder = new TextBuilder();
      string[] segments = Utilities.Split(path, NamingOptions);
      builder.Append("/json/").Append(segments[0]);
      for (int i = 1; i < segments.Length; i++) {
        bool isArrayIndex;
        if (pathTypes.Equals("")) {
          isArrayIndex = Utilities.IsInteger(segments[i]);
        } else {
          // Uses index i - 1 because the first segment is always written as a name and has no
          // entry in pathTypes.
          isArrayIndex = pathTypes[i - 1] == '[';
        }
        if (isArrayIndex) {
          builder.Append("[").Append(segments[i]).Append("]");
        } else {
          builder.Append("/").Append(segments[i]);
        }
      }
      return builder.ToString();
    }

    /// <summary>
    /// Renders raw text as a N1QL literal for the column's type. C# null passes through as null,
    /// meaning no value, while text equal to null (ignoring case and spaces) becomes NULL.
    /// Unparsable input falls back to 0 or false: "abc" in a long column becomes 0, and "12.50" in
    /// a double column becomes 12.5. Categories not listed leave the text unchanged.
    /// </summary>
    private string FormatValue(ColumnInfo column, string value) {
      if (value == null) {
        return null;
      }
      if (IsNullValue(value)) {
        return ToSqlValue(null);
      }
      int category;
      // Key and TTL columns are tested first, so they become a quoted string and a whole number
      // whatever type the schema gives them.
      if (DocumentColumns.IsKeyColumn(column)) {
        category = TypeKey;
      } else if (DocumentColumns.IsTtlColumn(column)) {
        category = TypeLong;
      } else {
        category = GetTypeCategory(column.DataType);
      }
      switch (category) {
        case TypeLong:
          long longValue = Utilities.ParseLong(value, 0L);
          value = string.Concat(longValue);
          break;
        case TypeDouble:
          double doubleValue = Utilities.ParseDouble(value, 0d);
          value = doubleValue.ToString(CultureInfo.InvariantCulture);
          break;
        case TypeString:
        case TypeKey:
          // Uses an empty JSON string literal if the JSON string conversion yields null.
          value = Utilities.Coalesce(Utilities.ToJsonString(value), "\"\"");
          break;
        case TypeBoolean:
          bool boolValue = Utilities.ParseBool(value, false);
          value = boolValue ? "true" : "false";
          break;
      }
      return value;
    }

    /// <summary>
    /// Renders one VALUES or SET expression for a column, resolving bound parameters now. A key
    /// parameter becomes a string literal, so a numeric key 42 is written as "42". A TTL parameter
    /// becomes a number literal, and other parameters are formatted by FormatValue for the column
    /// type. Non-parameters, JSON-attributed columns and parameters bound to null are written as
    /// expressions unchanged.
    /// </summary>
    public string WriteValue(ColumnInfo column, Expression value) {
      bool isJson = Utilities.ParseBool(column.GetAttribute(DocumentColumns.JsonAttribute), false);
      bool isParameter = value.IsParameter() || value is LiteralExpression && ((LiteralExpression)value).IsParameterMarker();
      if (DocumentColumns.IsKeyColumn(column)) {
        ParameterValue key = isParameter ? value.GetParameterValue() : null;
        if (key == null || key.Kind == LiteralKind.Null) {
          return WriteExpression(value);
        }
        return WriteExpression(new LiteralExpression(LiteralKind.String, key.AsString("")));
      }
      if (SupportsTtl && DocumentColumns.IsTtlColumn(column)) {
        ParameterValue ttl = isParameter ? value.GetParameterValue() : null;
        if (ttl == null || ttl.Kind == LiteralKind.Null) {
          return WriteExpression(value);
        }
        return WriteExpression(new LiteralExpression(LiteralKind.Number, ttl.AsString("")));
      }
      if (isJson || !isParameter) {
        return WriteExpression(value);
      }
      ParameterValue parameter = value.GetParameterValue();
      // ToSqlValue turns a null parameter into NULL, which FormatValue returns as NULL without
      // type formatting.
      return FormatValue(column, ToSqlValue(parameter.AsString(null)));
    }

    /// <summary>
    /// Maps each written column's document path to a path whose array indexes are renumbered 0, 1,
    /// 2… in their original order. Key columns and null values are skipped, and so are child-id and
    /// TTL columns depending on mode, so none of them take an element. Example: items[0] and
    /// items[2] written with items[1] null come out as items[0] and items[1]. The names and nodes
    /// lists stay parallel, so each original path pairs with its renumbered node.
    /// </summary>
    private OrderedMap<string, string> GetArrayPaths(ColumnInfo[] columns, string[] values) {
      OrderedMap<string, string> result = new OrderedMap<string, string>();
      ItemList<string> names = new ItemList<string>();
      ItemList<PathNode> nodes = new ItemList<PathNode>();
      PathNode root = new PathNode();
      for (int i = 0; i < columns.Length; i++) {
        ColumnInfo column = columns[i];
        if (DocumentColumns.IsKeyColumn(column)) {
          continue;
        }
        if (NewChildJoinsMode && DocumentColumns.IsChildIdColumn(column)) {
          continue;
        }
        if (SupportsTtl && DocumentColumns.IsTtlColumn(column)) {
          continue;
        }
        if (IsNullValue(values[i])) {
          continue;
        }
        string name = DocumentColumns.GetDocumentPath(column);
        names.Add(name);
        string pathTypes = Utilities.Coalesce(column.GetAttribute(DocumentColumns.PathTypesAttribute), "");
        nodes.Add(root.AddPath(name, pathTypes, NamingOptions));
      }
      ItemList<PathNode> arrays = new ItemList<PathNode>();
      root.CollectArrays(arrays);
      ItemIterator<PathNode> arrayIterator = arrays.Iterate();
      try {
        while (arrayIterator.MoveNext()) {
          PathNode array = arrayIterator.Current;
          int[] indexes = new int[array.Children.Count];
          int count = 0;
          ItemIterator<PathNode> childIterator = array.Children.Iterate();
          try {
            while (childIterator.MoveNext()) {
              indexes[count++] = childIterator.Current.Index;
            }
          } finally {
            if (childIterator != null) {
              ((IDisposable)childIterator).Dispose();
            }
          }
          // Sorting keeps the original element order: the smallest old index gets position 0, and
          // so on.
          Array.Sort<int>(indexes);
          int position = 0;
          foreach (int index in indexes) {
            // Each child is found by its old index before its Index is overwritten with the new
            // position.
            PathNode child = array.FindChild(index);
            child.Index = position;
            position++;
          }
        }
      } finally {
        if (arrayIterator != null) {
          ((IDisposable)arrayIterator).Dispose();
        }
      }
      TextBuilder builder = new TextBuilder();
      for (int i = 0; i < names.Count; i++) {
        string name = names.Get(i);
        PathNode node = nodes.Get(i);
        builder.SetLength(0);
        node.WritePath(NamingOptions, builder);
        result.Put(name, builder.ToString());
      }
      return result;
    }

    /// <summary>
    /// Maps the insert column names to schema metadata by position. If the schema lookup rejects a
    /// name with a DriverException, a column is created for it, so columns outside the known schema
    /// can still be inserted.
    /// </summary>
    private ColumnInfo[] ResolveColumns(TableReference table, NodeList<ColumnExpression> columns) {
      TableSchema schema = Schemas.Get(table.Name.ToLower());
      ColumnInfo[] result = new ColumnInfo[columns.Count];
      for (int i = 0; i < columns.Count; i++) {
        string name = columns.Get(i).Name;
        try {
          result[i] = schema.GetColumn(name);
        } catch (DriverException) {
          result[i] = CreateColumn(table, name, NamingOptions);
        }
      }
      return result;
    }

    /// <summary>
    /// Fills each null entry in bulkColumns.Columns with a created column. The name comes from the
    /// insert column list at the same position or, past its end, from the bulk map's own name.
    /// </summary>
    private void ResolveBulkColumns(TableReference table) {
      NodeList<ColumnExpression> columns = GetInsertColumns((InsertStatement)Statement);
      for (int i = 0; i < bulkColumns.Names.Length; i++) {
        if (bulkColumns.Columns[i] == null) {
          string name = i >= columns.Count ? bulkColumns.Names[i] : columns.Get(i).Name;
          bulkColumns.Columns[i] = CreateColumn(table, name, NamingOptions);
        }
      }
    }

    /// <summary>
    /// Reads the reader's current row into an array ordered like map.Columns, using map.Ordinals to
    /// find each field. Fields with no value stay C# null, which FormatValue passes through as
    /// null.
    /// </summary>
    public static string[] ReadBulkValues(BulkColumnMap map, BulkDataReader reader) {
      string[] values = new string[map.Columns.Length];
      for (int i = 0; i < map.Columns.Length; i++) {
        int ordinal = map.Ordinals[i];
        if (reader.HasValue(ordinal)) {
          values[i] = reader.GetString(ordinal);
        }
      }
      return values;
    }

    /// <summary>
    /// Formats one row. expressions is null for bulk rows; rawValues is then used and each value
    /// goes through FormatValue, otherwise each expression goes through WriteValue. Too many values
    /// throw a count mismatch, and too few throw at the first column lacking a value: 3 columns
    /// with 2 expressions fail at index 2. childValuesByName is filled only when null values are
    /// omitted.
    /// </summary>
    public SQLDocument GetRowValues(ColumnInfo[] columns, Expression[] expressions, string[] rawValues) {
      SQLDocument document = new SQLDocument();
      document.values = new string[columns.Length];
      bool useRawValues = expressions == null;
      int valueCount = useRawValues ? rawValues.Length : expressions.Length;
      if (valueCount > columns.Length) {
        throw new DriverException("Couchbase", "Column count mismatch. Column list has " + valueCount + " values, but only " + columns.Length + " columns expected");
      }
      for (int i = 0; i < columns.Length; i++) {
        string columnName = columns[i].Name;
        ColumnInfo column = columns[i];
        bool valueProvided = (useRawValues || expressions.Length > i) && (!useRawValues || rawValues.Length > i);
        if (!valueProvided) {
          throw new DriverException("Couchbase", "Value for column [" + columnName + "] not provided in row");
        }
        if (useRawValues) {
          document.values[i] = FormatValue(column, rawValues[i]);
        } else {
          document.values[i] = WriteValue(column, expressions[i]);
        }
      }
      if (!insertNullValues) {
        document.childValuesByName = GetArrayPaths(columns, document.values);
      }
      return document;
    }

    /// <summary>
    /// Writes one VALUES tuple as (key, {document}) plus an options object when TTL is supported. A
    /// key that is null, empty or an empty JSON string rejects the row. A missing TTL is written as
    /// NULL, and NULLIF also turns a TTL of 0 into NULL. Fields go under their /json/ paths,
    /// rewritten first when GetArrayPaths compacted their indexes.
    /// </summary>
    private string WriteRow(ColumnInfo[] columns, Expression[] expressions) {
      string key = null;
      string ttl = null;
      JsonObjectBuilder document = new JsonObjectBuilder();
      document.SetPretty(false);
      SQLDocument row = GetRowValues(columns, expressions, null);
      bool isEmpty = true;
      for (int i = 0; i < columns.Length; i++) {
        ColumnInfo column = columns[i];
        string value = row.values[i];
        if (DocumentColumns.IsKeyColumn(column)) {
          if (!IsNullOrEmptyValue(value)) {
            key = value;
          }
        } else if (SupportsTtl && DocumentColumns.IsTtlColumn(column)) {
          if (!Utilities.IsNullOrEmpty(value)) {
            ttl = value;
          }
        } else if (insertNullValues || !IsNullValue(value)) {
          isEmpty = false;
          string path = DocumentColumns.GetDocumentPath(column);
          if (row.childValuesByName != null && row.childValuesByName.ContainsKey(path)) {
            path = row.childValuesByName.Get(path);
          }
          string pathTypes = Utilities.Coalesce(column.GetAttribute(DocumentColumns.PathTypesAttribute), "");
          document.Put(BuildJsonPath(path, pathTypes), ToSqlValue(value));
        }
      }
      if (key == null) {
        throw new DriverException("Couchbase", "INSERT row must provide a value for the primary key");
      }
      TextBuilder sql = new TextBuilder();
      sql.Append("(").Append(key).Append(", ");
      if (isEmpty) {
        sql.Append("{}");
      } else {
        sql.Append(document.ToString());
      }
      if (SupportsTtl) {
        sql.Append(", {\"expiration\":NULLIF(");
        sql.Append(ToSqlValue(ttl));
        sql.Append(", 0)}");
      }
      sql.Append(")");
      return sql.ToString();
    }

    /// <summary>
    /// Same tuple layout as WriteRow, but values come from the bulk reader's current row as raw
    /// text, and each accepted key is recorded in insertedKeys.
    /// </summary>
    private string WriteBulkRow() {
      string key = null;
      string ttl = null;
      bool isEmpty = true;
      JsonObjectBuilder document = new JsonObjectBuilder();
      document.SetPretty(false);
      string[] rawValues = ReadBulkValues(bulkColumns, bulkReader);
      SQLDocument row = GetRowValues(bulkColumns.Columns, null, rawValues);
      for (int i = 0; i < bulkColumns.Names.Length; i++) {
        ColumnInfo column = bulkColumns.Columns[i];
        string value = row.values[i];
        if (DocumentColumns.IsKeyColumn(column)) {
          if (!IsNullOrEmptyValue(value)) {
            // The list holds the key passed through Unquote, not the literal written into the SQL.
            insertedKeys.Add(Utilities.Unquote(value, true));
            key = value;
          }
        } else if (SupportsTtl && DocumentColumns.IsTtlColumn(column)) {
          if (!Utilities.IsNullOrEmpty(value)) {
            ttl = value;
          }
        } else if (insertNullValues || !IsNullValue(value)) {
          isEmpty = false;
          string path = DocumentColumns.GetDocumentPath(column);
          if (row.childValuesByName != null && row.childValuesByName.ContainsKey(path)) {
            path = row.childValuesByName.Get(path);
          }
          string pathTypes = Utilities.Coalesce(column.GetAttribute(DocumentColumns.PathTypesAttribute), "");
          document.Put(BuildJsonPath(path, pathTypes), ToSqlValue(value));
        }
      }
      if (key == null) {
        throw new DriverException("Couchbase", "INSERT row must provide a value for the primary key");
      }
      TextBuilder sql = new TextBuilder();
      sql.Append("(").Append(key).Append(", ");
      if (isEmpty) {
        sql.Append("{}");
      } else {
        sql.Append(document.ToString());
      }
      if (SupportsTtl) {
        sql.Append(", {\"expiration\":NULLIF(");
        sql.Append(ToSqlValue(ttl));
        sql.Append(", 0)}");
      }
      sql.Append(")");
      return sql.ToString();
    }

    /// <summary>
    /// Builds the SET list of a top-level UPDATE as comma-separated col = value pairs. Parameters
    /// go through WriteValue, and TTL values are wrapped as NULLIF(ttl, 0). If the parent-table
    /// lookup fails, the error is stored in LastError and an empty list is returned. Assigning the
    /// TTL of a child table throws, which is checked only after every column has been seen.
    /// </summary>
    public override string WriteSetList(NodeList<ColumnExpression> columns) {
      string parentTable;
      try {
        parentTable = Metadata.GetParentTableName(Statement.Table.Name);
      } catch (DriverException ex) {
        LastError = ex;
        return "";
      }
      TextBuilder sql = new TextBuilder();
      TableSchema schema = Schemas.Get(Statement.TableName.ToLower());
      bool setsTtl = false;
      NodeIterator<ColumnExpression> iterator = columns.Iterate();
      try {
        while (iterator.MoveNext()) {
          ColumnExpression column = iterator.Current;
          ColumnInfo info = schema.GetColumn(column.Name);
          string value;
          if (SupportsTtl && DocumentColumns.IsTtlColumn(info)) {
            setsTtl = true;
            Expression expression = column.Value;
            string ttl;
            if (expression.IsParameter() || expression is LiteralExpression && ((LiteralExpression)expression).IsParameterMarker()) {
              ttl = ToSqlValue(WriteValue(info, expression));
            } else {
              ttl = WriteExpression(column.Value);
            }
            value = string.Concat("NULLIF(", ttl, ", 0)");
          } else if (column.Value != null) {
            Expression expression = column.Value;
            if (expression.IsParameter() || expression is LiteralExpression && ((LiteralExpression)expression).IsParameterMarker()) {
              value = ToSqlValue(WriteValue(info, expression));
            } else {
              value = WriteExpression(column.Value);
            }
          } else {
            // A column with no assigned value is written as the column expression itself.
            value = WriteExpression(column);
          }
          if (sql.Length > 0) {
            sql.Append(", ");
          }
          sql.Append(WriteColumnName(column));
          sql.Append(" = ");
          if (!updateNullValues && Utilities.EqualsIgnoreCase(value, "NULL")) {
            sql.Append("MISSING");
          } else {
            sql.Append(value);
          }
        }
      } finally {
        if (iterator != null) {
          ((IDisposable)iterator).Dispose();
        }
      }
      if (!Utilities.IsNullOrEmpty(parentTable) && setsTtl) {
        throw new DriverException("Couchbase", "Child table UPDATE cannot affect the parent table TTL");
      }
      // For a top-level table with TTL support whose TTL is not assigned, the document's current
      // expiration is assigned back to itself, as META(alias).expiration = META(alias).expiration
      // after the other assignments.
      if (Utilities.IsNullOrEmpty(parentTable) && !setsTtl && SupportsTtl) {
        if (sql.Length > 0) {
          sql.Append(", ");
        }
        string expiration = string.Concat("META(", DocumentColumns.QuoteIdentifier(Statement.Table.Alias), ").expiration");
        sql.Append(expiration).Append(" = ").Append(expiration);
      }
      return sql.ToString();
    }

    /// <summary>
    /// During INSERT SELECT, replaces the select list with the key as `$insertKey` and a JSON
    /// object of the other columns as `$insertDocument`. When a TTL column is selected, it also
    /// adds an options object as `$insertTTL`. Both column lists must have the same length, and a
    /// key column is required. Outside INSERT SELECT, the base select list is written.
    /// </summary>
    public override string WriteSelectList(NodeList<ColumnExpression> columns) {
      if (!isInsertSelect) {
        return base.WriteSelectList(columns);
      }
      if (columns.Count != insertColumns.Count) {
        throw new DriverException("Couchbase", "INSERT columns and SELECT columns must have the same number of columns");
      }
      TableSchema schema = Schemas.Get(insertTable.Name.ToLower());
      Expression key = null;
      Expression ttl = null;
      bool isEmpty = true;
      JsonObjectBuilder document = new JsonObjectBuilder();
      document.SetPretty(false);
      for (int i = 0; i < insertColumns.Count; i++) {
        ColumnExpression target = insertColumns.Get(i);
        // Unlike ResolveColumns, there is no created-column fallback here; an unknown name raises
        // the lookup's exception.
        ColumnInfo column = schema.GetColumn(target.Name);
        if (DocumentColumns.IsKeyColumn(column)) {
          // A bound key parameter becomes a string literal under the original alias; any other key
          // expression is used as selected.
          ParameterValue keyValue = columns.Get(i).IsParameter() ? columns.Get(i).GetParameterValue() : null;
          if (keyValue == null || keyValue.Kind == LiteralKind.Null) {
            key = columns.Get(i);
          } else {
            key = new AliasedExpression(columns.Get(i).Alias, new LiteralExpression(LiteralKind.String, keyValue.AsString("")));
          }
        } else if (SupportsTtl && DocumentColumns.IsTtlColumn(column)) {
          ttl = columns.Get(i);
        } else {
          isEmpty = false;
          string path = DocumentColumns.GetDocumentPath(column);
          string pathTypes = Utilities.Coalesce(column.GetAttribute(DocumentColumns.PathTypesAttribute), "");
          string jsonPath = BuildJsonPath(path, pathTypes);
          ColumnExpression selected = UnwrapAlias(columns.Get(i));
          document.Put(jsonPath, WriteExpression(selected));
        }
      }
      if (key == null) {
        throw new DriverException("Couchbase", "INSERT SELECT expression must assign value to primary key");
      }
      TextBuilder sql = new TextBuilder();
      sql.Append(WriteExpression(key));
      sql.Append(" AS ").Append("`$insertKey`");
      sql.Append(", ");
      if (isEmpty) {
        sql.Append("{}");
      } else {
        sql.Append(document.ToString());
      }
      sql.Append(" AS ").Append("`$insertDocument`");
      if (SupportsTtl && ttl != null) {
        sql.Append(", {\"expiration\":NULLIF(");
        sql.Append(WriteExpression(ttl));
        sql.Append(", 0)} AS ").Append("`$insertTTL`");
      }
      return sql.ToString();
    }

    /// <summary>
    /// Writes KEYWORD INTO table (KEY, VALUE[, OPTIONS]) VALUES followed by row tuples from the
    /// bulk reader or from the statement's rows. Any failure, including a rejected row, is stored
    /// in LastError, and an empty string is returned, so rows already written are discarded.
    /// </summary>
    private string WriteInsertValues(InsertStatement statement, TableReference table, bool fromBulk) {
      TextBuilder sql = new TextBuilder();
      sql.Append(statement.Keyword);
      sql.Append(" INTO ");
      try {
        sql.Append(WriteTableName(table));
      } catch (Exception ex) {
        LastError = ex;
        return "";
      }
      if (SupportsTtl) {
        sql.Append("(KEY, VALUE, OPTIONS) VALUES ");
      } else {
        sql.Append("(KEY, VALUE) VALUES ");
      }
      bool isFirst = true;
      if (fromBulk) {
        ResolveBulkColumns(table);
        // Uses do-while because the caller's Read() already put the reader on the first row; the
        // loop ends when Read() finds no further row.
        do {
          if (!isFirst) {
            sql.Append(", ");
          }
          isFirst = false;
          try {
            sql.Append(WriteBulkRow());
          } catch (Exception ex) {
            LastError = ex;
            return "";
          }
        } while (bulkReader.Read());
      } else {
        ColumnInfo[] columns;
        try {
          columns = ResolveColumns(table, GetInsertColumns(statement));
        } catch (Exception ex) {
          LastError = ex;
          return "";
        }
        NodeIterator<Expression[]> rows = statement.Rows.Iterate();
        try {
          while (rows.MoveNext()) {
            Expression[] row = rows.Current;
            if (!isFirst) {
              sql.Append(", ");
            }
            isFirst = false;
            try {
              sql.Append(WriteRow(columns, row));
            } catch (Exception ex) {
              LastError = ex;
              return "";
            }
          }
        } finally {
          if (rows != null) {
            ((IDisposable)rows).Dispose();
          }
        }
      }
      return sql.ToString();
    }

    /// <summary>
    /// Writes a server-side INSERT SELECT. The INSERT SELECT fields must be set before WriteSelect
    /// runs, because WriteSelectList reads them to emit the `$insertKey`, `$insertDocument` and
    /// `$insertTTL` columns. The SELECT text held in QueryBuffer is then appended after the
    /// KEY/VALUE/OPTIONS mapping.
    /// </summary>
    private string WriteInsertSelect(InsertStatement statement) {
      isInsertSelect = true;
      insertTable = statement.Table;
      insertColumns = statement.Columns;
      try {
        WriteSelect(statement.Select);
      } catch (Exception ex) {
        LastError = ex;
        return "";
      }
      TextBuilder sql = new TextBuilder();
      try {
        sql.Append(statement.Keyword);
        sql.Append(" INTO ").Append(WriteTableName(insertTable));
      } catch (Exception ex) {
        LastError = ex;
        return "";
      }
      sql.Append("(KEY ").Append("`$insertKey`");
      sql.Append(", VALUE ").Append("`$insertDocument`");
      if (SupportsTtl) {
        sql.Append(", OPTIONS ").Append("`$insertTTL`");
      }
      sql.Append(") ").Append(QueryBuffer.ToString());
      return sql.ToString();
    }

    /// <summary>
    /// Picks how a top-level INSERT is written and appends RETURNING META().id under the key column
    /// name. Bulk rows are used only when the statement has a SELECT and the reader yields a first
    /// row; that Read() moves the reader onto the row written first. A SELECT with no bulk rows
    /// becomes a server-side INSERT SELECT.
    /// </summary>
    private string WriteInsertStatement(InsertStatement statement) {
      TableReference table = statement.Table;
      bool fromBulk = statement.Select != null && bulkReader != null && bulkReader.Read();
      string sql;
      if (fromBulk || statement.Select == null) {
        sql = WriteInsertValues(statement, table, fromBulk);
      } else {
        sql = WriteInsertSelect(statement);
      }
      return sql + " RETURNING META().id AS " + DocumentColumns.QuoteIdentifier(DocumentColumns.GetKeyColumnName(NamingOptions));
    }

    /// <summary>
    /// Entry point for INSERT and UPSERT. A parent name that splits into several segments marks a
    /// nested child table, which needs NewChildJoinsMode. Child tables are written by a
    /// ChildTableWriter given this writer's settings and either bulk rows or resolved VALUES rows.
    /// UPSERT and server-side INSERT SELECT are rejected for child tables.
    /// </summary>
    public override string WriteInsert() {
      InsertStatement statement = (InsertStatement)Statement;
      string parentTable;
      try {
        parentTable = Metadata.GetParentTableName(statement.Table.Name);
      } catch (DriverException ex) {
        LastError = ex;
        return "";
      }
      string[] segments = Utilities.Split(parentTable, ChildTableSeparator);
      if (segments.Length > 1 && !NewChildJoinsMode) {
        LastError = new DriverException("Couchbase", "Nested child table INSERT operations are unsupported without NewChildJoinsMode");
        return "";
      }
      try {
        if (!Utilities.IsNullOrEmpty(parentTable)) {
          if (statement is UpsertStatement) {
            LastError = new DriverException("Couchbase", "Child table UPSERT operations are unsupported");
            return "";
          }
          isChildTable = true;
          childWriter = new ChildTableWriter(this, statement.TableName, Schemas, Metadata);
          childWriter.SetSupportsTtl(SupportsTtl);
          childWriter.SetNamingOptions(NamingOptions);
          childWriter.SetInsertNullValues(insertNullValues);
          childWriter.SetNewChildJoinsMode(NewChildJoinsMode);
          bool fromBulk = statement.Select != null && bulkReader != null && bulkReader.Read();
          if (statement.Select != null && !fromBulk) {
            LastError = new DriverException("Couchbase", "Server-side child table INSERT SELECT operations are unsupported");
            return "";
          }
          if (fromBulk) {
            ResolveBulkColumns(statement.Table);
            childWriter.SetBulkSource(bulkColumns, bulkReader);
          } else {
            ColumnInfo[] columns;
            try {
              columns = ResolveColumns(statement.Table, GetInsertColumns(statement));
            } catch (Exception ex) {
              LastError = ex;
              return "";
            }
            childWriter.SetRows(columns, statement.Rows);
          }
          try {
            return childWriter.Write();
          } catch (Exception ex) {
            LastError = ex;
            return "";
          }
        }
        return WriteInsertStatement(statement);
      } catch (Exception ex) {
        LastError = ex;
        return "";
      }
    }

    /// <summary>
    /// Child tables delegate to the child writer, and INSERT SELECT uses the base form; otherwise
    /// the key is META(table).id.
    /// </summary>
    protected internal override string WriteKeyColumn(string table) {
      if (isChildTable) {
        return childWriter.WriteKeyColumn(table);
      }
      if (isInsertSelect) {
        return base.WriteKeyColumn(table);
      }
      return "META(" + DocumentColumns.QuoteIdentifier(table) + ").id";
    }

    protected internal override string WriteTableReference(TableReference table) {
      if (isChildTable) {
        return childWriter.WriteTableReference(table.Name);
      }
      return base.WriteTableReference(table);
    }

    /// <summary>
    /// For a top-level table, the source is written the same way as a table reference.
    /// </summary>
    protected internal override string WriteTableSource(TableReference table) {
      if (isChildTable) {
        return childWriter.WriteTableAlias(table.Name);
      }
      return base.WriteTableReference(table);
    }

    protected internal override string WriteTableAlias(string table) {
      if (isChildTable) {
        return childWriter.WriteTableAlias(table);
      }
      return base.WriteTableAlias(table);
    }

    protected internal override bool WritesChildTable() {
      return isChildTable;
    }

    /// <summary>
    /// Entry point for UPDATE; UPDATEs with a source are rejected. For a child table, the WHERE
    /// clause is analyzed. When FindCorrelation finds a correlation, the analyzer's key criteria
    /// are used; otherwise key criteria come straight from the WHERE clause. Top-level tables
    /// prepare the WHERE, resolve tables, and write the base UPDATE followed by RETURNING
    /// META().id.
    /// </summary>
    public override string WriteUpdate() {
      UpdateStatement statement = (UpdateStatement)Statement;
      if (statement.Source != null) {
        LastError = new DriverException("Couchbase", "Bulk UPDATEs are not supported");
        return "";
      }
      string parentTable;
      try {
        parentTable = Metadata.GetParentTableName(statement.Table.Name);
      } catch (DriverException ex) {
        LastError = ex;
        return "";
      }
      string[] segments = Utilities.Split(parentTable, ChildTableSeparator);
      if (segments.Length > 1 && !NewChildJoinsMode) {
        LastError = new DriverException("Couchbase", "Nested child table UPDATE operations are unsupported without NewChildJoinsMode");
        return "";
      }
      if (!Utilities.IsNullOrEmpty(parentTable)) {
        isChildTable = true;
        childWriter = new ChildTableWriter(this, statement.TableName, Schemas, Metadata);
        childWriter.SetSupportsTtl(SupportsTtl);
        childWriter.SetNamingOptions(NamingOptions);
        childWriter.SetInsertNullValues(insertNullValues);
        childWriter.SetNewChildJoinsMode(NewChildJoinsMode);
        CorrelationAnalyzer analyzer = new CorrelationAnalyzer(Metadata, Schemas);
        try {
          analyzer.Analyze(statement, statement.Where);
        } catch (Exception ex) {
          LastError = ex;
          return "";
        }
        bool isCorrelated = FindCorrelation(analyzer) != null;
        KeyCriteria key;
        if (isCorrelated) {
          key = analyzer.GetKeyCriteria();
        } else {
          key = KeyCriteria.FromWhere(statement.Where);
        }
        childWriter.SetUpdate(statement.Columns, statement.Where, key);
        try {
          return childWriter.Write();
        } catch (Exception ex) {
          LastError = ex;
          return "";
        }
      }
      TextBuilder sql = new TextBuilder();
      try {
        PrepareWhere(statement.Where, false, true);
        ResolveTables();
        sql.Append(base.WriteUpdate());
      } catch (Exception ex) {
        LastError = ex;
        return "";
      }
      sql.Append(" RETURNING META().id AS ");
      sql.Append(DocumentColumns.QuoteIdentifier(DocumentColumns.GetKeyColumnName(NamingOptions)));
      return sql.ToString();
    }

    /// <summary>
    /// Writes a top-level DELETE with RETURNING META().id. Bulk deletes are rejected; testing for
    /// them calls Read(), which advances the bulk reader.
    /// </summary>
    private string WriteBucketDelete(DeleteStatement statement) {
      bool fromBulk = statement.Source != null && bulkReader != null && bulkReader.Read();
      if (fromBulk) {
        throw new DriverException("Couchbase", "Bulk DELETE should never be executed on buckets.");
      }
      TextBuilder sql = new TextBuilder();
      PrepareWhere(statement.Where, false, true);
      ResolveTables();
      sql.Append(base.WriteDelete());
      sql.Append(" RETURNING META().id AS ");
      sql.Append(DocumentColumns.QuoteIdentifier(DocumentColumns.GetKeyColumnName(NamingOptions)));
      return sql.ToString();
    }

    /// <summary>
    /// Entry point for DELETE; nested child tables need NewChildJoinsMode. A child-table DELETE
    /// uses bulk rows when the statement has a source and the reader yields a first row, which also
    /// requires NewChildJoinsMode; a source without bulk rows is rejected. Otherwise key criteria
    /// come from the WHERE clause, or from correlation analysis when a correlation is found.
    /// Failures go to LastError with an empty result.
    /// </summary>
    public override string WriteDelete() {
      DeleteStatement statement = (DeleteStatement)Statement;
      string parentTable;
      try {
        parentTable = Metadata.GetParentTableName(statement.Table.Name);
      } catch (DriverException ex) {
        LastError = ex;
        return "";
      }
      string[] segments = Utilities.Split(parentTable, ChildTableSeparator);
      if (segments.Length > 1 && !NewChildJoinsMode) {
        LastError = new DriverException("Couchbase", "Nested child table DELETE operations are unsupported without NewChildJoinsMode");
        return "";
      }
      try {
        if (!Utilities.IsNullOrEmpty(parentTable)) {
          isChildTable = true;
          childWriter = new ChildTableWriter(this, statement.TableName, Schemas, Metadata);
          childWriter.SetSupportsTtl(SupportsTtl);
          childWriter.SetNamingOptions(NamingOptions);
          childWriter.SetNewChildJoinsMode(NewChildJoinsMode);
          bool fromBulk = statement.Source != null && bulkReader != null && bulkReader.Read();
          if (statement.Source != null && !fromBulk) {
            throw new DriverException("Couchbase", "Server-side child table DELETE SELECT operations are unsupported");
          }
          if (fromBulk) {
            if (!NewChildJoinsMode) {
              throw new DriverException("Couchbase", "Child table DELETE only supported with NewChildJoinsMode");
            }
            childWriter.SetBulkDelete(bulkColumns, bulkReader);
          } else {
            CorrelationAnalyzer analyzer = new CorrelationAnalyzer(Metadata, Schemas);
            analyzer.Analyze(statement, statement.Where);
            bool isCorrelated = FindCorrelation(analyzer) != null;
            KeyCriteria key;
            if (isCorrelated) {
              key = analyzer.GetKeyCriteria();
            } else {
              key = KeyCriteria.FromWhere(statement.Where);
            }
            childWriter.SetDelete(statement.Where, key);
          }
          return childWriter.Write();
        }
        return WriteBucketDelete(statement);
      } catch (Exception ex) {
        LastError = ex;
        return "";
      }
    }

    /// <summary>
    /// Both overloads ignore their argument and return a new Couchbase command holding a clone of
    /// this writer.
    /// </summary>
    public override QueryCommand CreateCommand(ParseContext context) {
      return CreateCommand("");
    }

    public override QueryCommand CreateCommand(string sql) {
      QueryCommand command = new CouchbaseQueryCommand();
      command.SetWriter(Clone());
      return command;
    }

    /// <summary>
    /// Copies settings, the null-value flags and the INSERT SELECT fields, sharing the insertTable
    /// and insertColumns references. Bulk source, child-table state and inserted keys are not
    /// copied.
    /// </summary>
    protected internal void CopyTo(InsertOperation other) {
      CopySettingsTo(other);
      other.SetInsertNullValues(insertNullValues);
      other.SetUpdateNullValues(updateNullValues);
      other.isInsertSelect = isInsertSelect;
      other.insertTable = insertTable;
      other.insertColumns = insertColumns;
    }

    protected internal InsertOperation Clone() {
      InsertOperation copy = new InsertOperation(Command, Schemas, Metadata);
      CopyTo(copy);
      return copy;
    }

    /// <summary>
    /// With no explicit column list, every schema column is used in schema order, so VALUES rows
    /// must follow that order.
    /// </summary>
    private NodeList<ColumnExpression> GetInsertColumns(InsertStatement statement) {
      TableReference table = statement.Table;
      if (statement.Columns.Count > 0) {
        return statement.Columns;
      }
      NodeList<ColumnExpression> columns = new NodeList<ColumnExpression>();
      TableSchema schema = Schemas.Get(table.Name.ToLower());
      for (int i = 0; i < schema.ColumnCount; i++) {
        ColumnInfo column = schema.GetColumnAt(i);
        columns.Add(new ColumnReference(table, column.Name));
      }
      return columns;
    }

    /// <summary>
    /// True for C# null and for text that, trimmed, is empty, null in any case, or an empty JSON
    /// string, so " NULL " counts as empty. Used to decide whether a key was really supplied.
    /// </summary>
    public static bool IsNullOrEmptyValue(string value) {
      if (value == null) {
        return true;
      }
      value = value.Trim();
      return Utilities.IsNullOrEmpty(value) || Utilities.EqualsIgnoreCase(value, "null") || value.Equals("\"\"");
    }

    /// <summary>
    /// Unlike IsNullOrEmptyValue, empty text is not null here.
    /// </summary>
    public static bool IsNullValue(string value) {
      return value == null || Utilities.EqualsIgnoreCase(value.Trim(), "null");
    }

    /// <summary>
    /// Maps C# null and any trimmed, case-insensitive "null" to the NULL literal; other text is
    /// returned unchanged.
    /// </summary>
    public static string ToSqlValue(string value) {
      if (IsNullValue(value)) {
        return "NULL";
      }
      return value;
    }
  }
}
