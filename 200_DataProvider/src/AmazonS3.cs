/*
 * Builds and runs metadata queries over a cached table of column, procedure-parameter and index
 * descriptions, and turns the rows into typed objects or a DataTable. SchemaProviderBase holds the
 * table name in Session, the column definitions, the cache lifetime and the version and edition
 * read from DriverConfig, and it has helpers that assemble select, filter and mapping statement
 * trees. Each subclass constructor calls Initialize first, then fills ColumnDefinitions and
 * prepares statements whose select lists line up with the positional reads in its Read method.
 * Callers get a CommandExecutor from a Create method, call Execute with an IStatementBuilder, read
 * the ResultSet through the matching Read method, and then call ReleaseResources. Reading checks
 * the first row's CreateTime against CacheLifetime and throws CacheExpiredException when that time
 * plus the lifetime lies before now.
 */
namespace DataProvider {
    /// <summary>
    /// Pairs one parsed statement with its parameter list. Execute keeps the handle and the result
    /// it opens in fields, and ReleaseResources closes them through those fields.
    /// </summary>
    internal class CommandExecutor {
        private readonly ParsedStatement statement;
        private readonly TypedValueList parameters;
        /// <summary>
        /// Both fields stay null until Execute runs, and ReleaseResources checks each one for null
        /// before closing it.
        /// </summary>
        private EvdeFenStatement handle;
        private ResultSet result;

        public CommandExecutor(ParsedStatement statement, TypedValueList parameters){
            this.statement = statement;
            this.parameters = parameters;
        }

        public ResultSet Execute(IStatementBuilder builder){
            // The handle has to exist before CreateTable, which takes it together with the
            // parameters captured in the constructor and 0. Both objects are kept in fields so
            // ReleaseResources can close them even if the caller drops the returned ResultSet.
            handle = builder.CreateTableHandle(new NamedItem(statement, 1));
            result = builder.CreateTable(handle, parameters, 0);
            ResultSet resultSet = result;
            return resultSet;
        }

        /// <summary>
        /// Closes the result before the handle it was created from. Each close has its own
        /// catch-all, so a failure while closing the result still lets the handle be closed, and no
        /// exception reaches the caller. Calling this before Execute does nothing, because both
        /// fields are still null.
        /// </summary>
        public void ReleaseResources(){
            if (result != null){
                try{
                    result.Close();
                }
                catch (System.Exception){
                }
            }
            if (handle != null){
                try{
                    handle.Close();
                }
                catch (System.Exception){
                }
            }
        }
    }

    /*
     * メタデータの基本情報
     */
    internal abstract class SchemaProviderBase {
        /// <summary>
        /// Read once from DriverConfig when the object is built. Each subclass writes it as a fixed
        /// literal into its mapping statement, and ColumnsSchema.ToDataTable also writes it into
        /// every row it creates.
        /// </summary>
        protected internal readonly string DatabaseVersion;
        protected internal readonly string DatabaseEdition;
        /// <summary>
        /// Holds the table name that every statement here targets. Initialize sets it, so the Build
        /// helpers must run after that call or they would put a null table into their statements.
        /// </summary>
        protected internal QualifiedName Session;
        /// <summary>
        /// Initialize creates this list empty, and the subclass constructor fills it. ToDataTable
        /// builds one DataColumn per entry, in list order.
        /// </summary>
        protected internal ItemList2<ColumnSpec3> ColumnDefinitions;
        /// <summary>
        /// Initialize builds both statements from Session. ColumnsQuery is handed the
        /// ColumnDefinitions list object while that list is still empty; the subclass constructor
        /// adds the definitions afterwards.
        /// </summary>
        protected internal ParameterNode BaseQuery;
        protected internal InsertBuilder ColumnsQuery;
        /// <summary>
        /// Defaults to zero, so expiry checks stay off until SetCacheLifetime is given a positive
        /// value.
        /// </summary>
        protected internal long CacheLifetime;

        protected internal SchemaProviderBase(){
            DatabaseVersion = DriverConfig.GetProperty("Version");
            DatabaseEdition = DriverConfig.GetProperty("Edition");
        }

        // キャッシュの失効時間設定 0で無効
        public void SetCacheLifetime(long lifetime){
            // Negative values also turn the check off, because CheckCacheExpiry runs only when the
            // lifetime is above zero. The value is added directly to DateTimeParser.GetTime
            // results, so it must use the same unit.
            CacheLifetime = lifetime;
        }

        public QualifiedName GetSession(){
            QualifiedName session = Session;
            return session;
        }

        /// <summary>
        /// Each call wraps ColumnsQuery in a new executor with an empty parameter list. Executors
        /// are not shared, so each caller must release its own.
        /// </summary>
        public CommandExecutor CreateColumnsCommand(){
            CommandExecutor executor = new CommandExecutor(new ParsedStatement(ColumnsQuery), new TypedValueList());
            return executor;
        }

        /// <summary>
        /// Runs BaseQuery, a statement on Session with no WHERE and no parameters.
        /// </summary>
        public CommandExecutor CreateBaseCommand(){
            CommandExecutor executor = new CommandExecutor(new ParsedStatement(BaseQuery), new TypedValueList());
            return executor;
        }

        /// <summary>
        /// Builds a select on Session with the given columns in order, an optional AND-joined
        /// equality filter and an optional ascending ORDER BY. For example, columns {"A"},
        /// condition column {"B"} with value {"x"} and order column {"A"} give a select of A
        /// filtered on B equal to the string literal x and ordered by A.
        /// </summary>
        protected internal DerivedTable BuildQuery(string[] columns, string[] conditionColumns, object[] conditionValues, string[] orderColumns){
            DerivedTable query = new DerivedTable((SqlDialect) null);
            query.SetTable(Session);
            ItemList2<SqlNode> selectList = new ItemList2<SqlNode>(columns.Length);
            for (int index = 0; index < columns.Length; index++)
                selectList.Add(new ColumnExpression(columns[index]));
            query.SetColumns(selectList);
            // When conditionColumns is null or empty, the query gets no WHERE and conditionValues
            // is never read.
            if (conditionColumns != null && conditionColumns.Length > 0){
                RecordList2<Predicate> conditions = new RecordList2<Predicate>();
                for (int index = 0; index < conditionColumns.Length; index++){
                    // conditionValues is read at the same index as conditionColumns, so it must be
                    // at least as long. A shorter array throws IndexOutOfRangeException.
                    object value = conditionValues[index];
                    // A string value becomes a string literal, and an Expression is used as given.
                    // Any other value, including null, adds no condition for that column.
                    if (value is string){
                        conditions.Add(new ComparePredicate(new ColumnExpression(conditionColumns[index]), ComparisonKind.Equal, new ValueExpression(LiteralKind.String, (string) value)));
                    }
                    else if (value is Expression){
                        conditions.Add(new ComparePredicate(new ColumnExpression(conditionColumns[index]), ComparisonKind.Equal, (Expression) value));
                    }
                }
                // The collected equalities are combined with AND into one WHERE, in the order of
                // conditionColumns.
                query.SetWhere(SqlTypeMapper.JoinAll(conditions, CompareOperator.And));
            }
            if (orderColumns != null && orderColumns.Length > 0){
                ItemList2<AliasedExpression> orderList = new ItemList2<AliasedExpression>();
                // Each order column is added in the given order and sorted ascending.
                for (int index = 0; index < orderColumns.Length; index++)
                    orderList.Add(new AliasedExpression(new ColumnExpression(orderColumns[index]), Direction.Ascending, false, false));
                query.SetOrderBy(orderList);
            }
            DerivedTable result = query;
            return result;
        }

        /// <summary>
        /// Uses the same filter logic as BuildQuery, but on a ParameterNode with no column list and
        /// no ordering. Every constructor here calls it with nulls, so each filter statement starts
        /// without a WHERE.
        /// </summary>
        protected internal ParameterNode BuildSimpleQuery(string[] conditionColumns, object[] conditionValues)
        {
            ParameterNode query = new ParameterNode((SqlDialect)null);
            query.SetTable(Session);

            if (conditionColumns != null && conditionColumns.Length > 0){
                RecordList2<Predicate> conditions = new RecordList2<Predicate>();
                for (int index = 0; index < conditionColumns.Length; index++){
                    object value = conditionValues[index];
                    if (value is string){
                        conditions.Add(new ComparePredicate(new ColumnExpression(conditionColumns[index]), ComparisonKind.Equal, new ValueExpression(LiteralKind.String, (string)value)));
                    }else if (value is Expression){
                        conditions.Add(new ComparePredicate(new ColumnExpression(conditionColumns[index]), ComparisonKind.Equal, (Expression)value));
                    }
                }
                query.SetWhere(SqlTypeMapper.JoinAll(conditions, CompareOperator.And));
            }
            ParameterNode result = query;
            return result;
        }

        protected internal SqlLiteralValue BuildParameterQuery(string[] columns, object[] values)
        {
            SqlLiteralValue query = new SqlLiteralValue((SqlDialect)null);
            query.SetTable(Session);
            ItemList2<SqlNode> valueList = new ItemList2<SqlNode>(columns.Length);
            for (int index = 0; index < columns.Length; index++){
                object value = values[index];
                // A null value becomes the SQL null value, so a missing DriverConfig property ends
                // up as null. A string becomes a string literal, and a ValueExpression is used as
                // given. Any other type adds nothing, and the list then has fewer entries than
                // columns.
                if (value == null)
                    valueList.Add(new ColumnExpression(columns[index], new ValueExpression(SqlValue.GetNullValue())));
                else if (value is string)
                    valueList.Add(new ColumnExpression(columns[index], new ValueExpression(LiteralKind.String, (string)value)));
                else if (value is ValueExpression)
                    valueList.Add(new ColumnExpression(columns[index], (ValueExpression)value));
            }
            query.SetColumns(valueList);
            SqlLiteralValue result = query;
            return result;
        }

        /// <summary>
        /// The third argument is stored in Alias. Constructors pass a size text there, or null for
        /// some types.
        /// </summary>
        protected internal ColumnSpec3 CreateColumnDefinition(string name, string sqlType, string size)
        {
            ColumnSpec3 definition = new ColumnSpec3();
            definition.Label = name;
            definition.SqlType = sqlType;
            definition.Alias = size;
            ColumnSpec3 result = definition;
            return result;
        }

        protected internal string ReadString(ResultSet reader, int index, string defaultValue)
        {
            // A null or DBNull column gives defaultValue, as in ReadBool and ReadInt.
            object cell = reader.GetValue(index, 16);
            // DBNull is turned into null before the cast, so the cast does not fail on it. A cell
            // that holds a non-string object still throws InvalidCastException.
            string value = (cell == System.DBNull.Value) ? null : (string)cell;
            string result;
            if (value == null)
                result = defaultValue;
            else
                result = value;
            return result;
        }

        /// <summary>
        /// Returns defaultValue for a null or DBNull cell. Otherwise the cell must already be a
        /// boxed bool, because the unboxing cast does no conversion.
        /// </summary>
        protected internal bool ReadBool(ResultSet reader, int index, bool defaultValue)
        {
            object value = reader.GetValue(index, 3);
            bool result;
            if (value == null || value == System.DBNull.Value)
                result = defaultValue;
            else
                result = (bool)value;
            return result;
        }

        /// <summary>
        /// Same rule as ReadBool, for int. For example, a boxed long in the cell throws
        /// InvalidCastException instead of being narrowed.
        /// </summary>
        protected internal int ReadInt(ResultSet reader, int index, int defaultValue)
        {
            object value = reader.GetValue(index, 11);
            int result;
            if (value == null || value == System.DBNull.Value)
                result = defaultValue;
            else
                result = (int)value;
            return result;
        }

        /// <summary>
        /// Throws CacheExpiredException when the creation time plus CacheLifetime lies before now.
        /// Example: lifetime 60000, created at 1000 and now 62000 gives 61000 &lt; 62000, so it
        /// throws; with now 61000 it does not, because equality does not count as expired.
        /// </summary>
        protected internal void CheckCacheExpiry(object createTime)
        {
            // The check is skipped when CacheLifetime is zero or less, or when createTime is not a
            // DateTimeParser. A null or DBNull creation time therefore always passes.
            if (CacheLifetime > 0L && createTime is DateTimeParser){
                long now = DateTimeParser.Now().GetTime();
                if (((DateTimeParser)createTime).GetTime() + CacheLifetime < now)
                    throw new CacheExpiredException("DbMetadataStorage", "Cache is expired.");
            }
        }

        /// <summary>
        /// Returns the parameters that the statement's WHERE actually references, in the order
        /// their placeholders occur in the tree. A null query, or one without WHERE, gives an empty
        /// list, so unfiltered commands send no parameters.
        /// </summary>
        protected internal TypedValueList ResolveParameters(ColumnSchemaRow query, TypedValueList parameters)
        {
            TypedValueList collected;
            TypedValueList result;
            if (query == null || query.GetWhere() == null)
                result = new TypedValueList(0);
            else{
                collected = new TypedValueList();
                CollectMatchingParameters((Expression)query.GetWhere(), parameters, collected);
                result = collected;
            }
            return result;
        }

        /// <summary>
        /// Walks the condition tree depth first, left side before right, through BinaryPredicate
        /// nodes. For a ComparePredicate whose compared value is a ValueExpression, or for each
        /// ValueExpression item in an ExpressionGroup, it appends the first parameter whose text
        /// equals the placeholder name. Names with no match add nothing, and a name used twice is
        /// appended twice. Other node types are ignored.
        /// </summary>
        protected internal void CollectMatchingParameters(Expression condition, TypedValueList parameters, TypedValueList matched)
        {
            if (condition is BinaryPredicate){
                BinaryPredicate binary = (BinaryPredicate)condition;
                Expression left = binary.GetLeft();
                CollectMatchingParameters(left, parameters, matched);
                Expression right = binary.GetRight();
                CollectMatchingParameters(right, parameters, matched);
            }else if (condition is ComparePredicate){
                ComparePredicate comparison = (ComparePredicate)condition;
                if (comparison.GetValue() is ValueExpression){
                    ValueExpression value = (ValueExpression)comparison.GetValue();
                    string name = value.GetName();
                    // Example: "@SchemaName" becomes "SchemaName", which matches a TypedValue
                    // created with that text. A null or empty name is kept as is, and the '@' test
                    // is skipped so name[0] is never read on an empty string.
                    name = StringUtil.IsNullOrEmpty(name) ? name : name[0] == '@' ? StringSlicer.Substring(name, 1) : name;
                    for (int index = 0; index < parameters.GetCount(); index++){
                        if (StringUtil.AreEqual(name, parameters.GetAt(index).GetText())){
                            matched.Add(parameters.GetAt(index));
                            // The break keeps one entry per placeholder, even when several
                            // parameters share the same text.
                            break;
                        }
                    }
                }else if (comparison.GetValue() is ExpressionGroup){
                    // Handles a group of values compared at once. Each item is matched exactly
                    // like a single placeholder, and items that are not ValueExpression are
                    // skipped.
                    Expression[] items = ((ExpressionGroup)comparison.GetValue()).GetItems();
                    for (int itemIndex = 0; itemIndex < items.Length; itemIndex++){
                        Expression item = items[itemIndex];
                        if (item is ValueExpression){
                            ValueExpression value = (ValueExpression)item;
                            string name = value.GetName();
                            name = StringUtil.IsNullOrEmpty(name) ? name : name[0] == '@' ? StringSlicer.Substring(name, 1) : name;
                            for (int index = 0; index < parameters.GetCount(); index++){
                                if (StringUtil.AreEqual(name, parameters.GetAt(index).GetText())){
                                    matched.Add(parameters.GetAt(index));
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Must be the first call in a subclass constructor, because CreateColumnDefinition results
        /// are added to the list it creates and the Build helpers read Session. The columnCount
        /// passed by each subclass (26, 20 or 15) matches the number of definitions that subclass
        /// then adds.
        /// </summary>
        protected void Initialize(QualifiedName session, int columnCount)
        {
            Session = session;
            ColumnDefinitions = new ItemList2<ColumnSpec3>(columnCount);
            ColumnsQuery = BuildColumnsQuery();
            BaseQuery = BuildBaseQuery();
        }

        private InsertBuilder BuildColumnsQuery()
        {
            InsertBuilder query = new InsertBuilder((SqlDialect)null);
            query.SetTable(Session);
            query.SetColumnDefinitions(ColumnDefinitions);
            InsertBuilder result = query;
            return result;
        }

        private ParameterNode BuildBaseQuery()
        {
            ParameterNode query = new ParameterNode((SqlDialect)null);
            query.SetTable(Session);
            ParameterNode result = query;
            return result;
        }
    }

    /// <summary>
    /// Describes table columns. The public constructor adds 26 definitions and builds the select,
    /// filter and mapping statements from them. The protected parameterless constructor does none
    /// of this, so IndexesSchema can call Initialize with its own layout and store its statements
    /// in the same three fields, which the inherited Create methods then use.
    /// </summary>
    internal class ColumnsSchema : SchemaProviderBase {
        /// <summary>
        /// Its select-list order fixes the positions that the Read method uses. In ColumnsSchema,
        /// Ordinal is position 0 and CreateTime is position 20.
        /// </summary>
        protected internal DerivedTable ColumnsSelect;
        protected internal ParameterNode ColumnsFilterQuery;
        protected internal SqlLiteralValue ColumnsMappingQuery;

        protected internal ColumnsSchema() {
        }

        public ColumnsSchema(QualifiedName session) {
            // Initialize has to run before the Add calls, because it creates ColumnDefinitions.
            Initialize(session, 26);
            ColumnDefinitions.Add(CreateColumnDefinition("Index", "INTEGER", "10"));
            ColumnDefinitions.Add(CreateColumnDefinition("Ordinal", "INTEGER", "10"));
            ColumnDefinitions.Add(CreateColumnDefinition("CatalogName", "VARCHAR", "512"));
            ColumnDefinitions.Add(CreateColumnDefinition("SchemaName", "VARCHAR", "512"));
            ColumnDefinitions.Add(CreateColumnDefinition("TableName", "VARCHAR", "512"));
            ColumnDefinitions.Add(CreateColumnDefinition("ColumnName", "VARCHAR", "512"));
            ColumnDefinitions.Add(CreateColumnDefinition("ColumnSize", "INTEGER", "10"));
            ColumnDefinitions.Add(CreateColumnDefinition("Precision", "INTEGER", "10"));
            ColumnDefinitions.Add(CreateColumnDefinition("Scale", "INTEGER", "10"));
            ColumnDefinitions.Add(CreateColumnDefinition("DataType", "INTEGER", "10"));
            ColumnDefinitions.Add(CreateColumnDefinition("BinaryDataType", "INTEGER", "10"));
            ColumnDefinitions.Add(CreateColumnDefinition("IsDbGenerated", "BIT", "5"));
            ColumnDefinitions.Add(CreateColumnDefinition("IsOwnedByDB", "BIT", "512"));
            ColumnDefinitions.Add(CreateColumnDefinition("IsHidden", "BIT", "5"));
            ColumnDefinitions.Add(CreateColumnDefinition("IsNullable", "BIT", "5"));
            ColumnDefinitions.Add(CreateColumnDefinition("IsReadonly", "BIT", "5"));
            ColumnDefinitions.Add(CreateColumnDefinition("IsKey", "BIT", "5"));
            ColumnDefinitions.Add(CreateColumnDefinition("IsAutoIncrement", "BIT", "5"));
            ColumnDefinitions.Add(CreateColumnDefinition("DataTypeName", "VARCHAR", "512"));
            ColumnDefinitions.Add(CreateColumnDefinition("Description", "TEXT", "5000"));
            ColumnDefinitions.Add(CreateColumnDefinition("Reference", "VARCHAR", "2000"));
            ColumnDefinitions.Add(CreateColumnDefinition("ExtraInfo", "TEXT", "10000"));
            ColumnDefinitions.Add(CreateColumnDefinition("TableType", "VARCHAR", "50"));
            ColumnDefinitions.Add(CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
            ColumnDefinitions.Add(CreateColumnDefinition("Version", "VARCHAR", "50"));
            ColumnDefinitions.Add(CreateColumnDefinition("Edition", "VARCHAR", "50"));
            // No filter and no ordering are set here; CreateFilteredColumnsCommand adds its own
            // WHERE. Index, DataTypeName and TableType are defined above but are not part of this
            // select list.
            ColumnsSelect = BuildQuery(new string[] {
                "Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "ColumnSize", "Precision", "Scale",
                "DataType", "BinaryDataType", "IsDbGenerated", "IsOwnedByDB", "IsHidden", "IsNullable", "IsReadonly",
                "IsKey", "IsAutoIncrement", "Description", "Reference", "ExtraInfo", "CreateTime", "Version", "Edition" },
                null, null, null);
            ColumnsFilterQuery = BuildSimpleQuery(null, null);
            // Pairs 23 columns with @p0 to @p20 and the two config strings, so a caller binds 21
            // parameters in this column order.
            ColumnsMappingQuery = BuildParameterQuery(new string[] {
                "Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "ColumnSize", "Precision", "Scale",
                "DataType", "BinaryDataType", "IsDbGenerated", "IsOwnedByDB", "IsHidden", "IsNullable", "IsReadonly",
                "IsKey", "IsAutoIncrement", "Description", "Reference", "ExtraInfo", "CreateTime", "Version", "Edition" },
                new object[] {
                new ValueExpression("@p0"), new ValueExpression("@p1"), new ValueExpression("@p2"), new ValueExpression("@p3"),
                new ValueExpression("@p4"), new ValueExpression("@p5"), new ValueExpression("@p6"), new ValueExpression("@p7"),
                new ValueExpression("@p8"), new ValueExpression("@p9"), new ValueExpression("@p10"), new ValueExpression("@p11"),
                new ValueExpression("@p12"), new ValueExpression("@p13"), new ValueExpression("@p14"), new ValueExpression("@p15"),
                new ValueExpression("@p16"), new ValueExpression("@p17"), new ValueExpression("@p18"), new ValueExpression("@p19"),
                new ValueExpression("@p20"), DatabaseVersion, DatabaseEdition });
        }

        public CommandExecutor CreateFilteredColumnsCommand(string catalogName, string schemaName, string tableName){
            DerivedTable query = new DerivedTable((SqlDialect)null);
            query.SetTable(ColumnsSelect.GetTable());
            query.SetColumns(ColumnsSelect.GetColumns());
            TypedValueList parameters = new TypedValueList();
            RecordList2<Predicate> conditions = new RecordList2<Predicate>();
            CommandExecutor executor;
            if (catalogName != null){
                conditions.Add(new ComparePredicate(new ColumnExpression("CatalogName"), ComparisonKind.Equal, new ValueExpression("@CatalogName")));
                parameters.Add(new TypedValue("CatalogName", (object)catalogName));
            }
            if (schemaName != null){
                conditions.Add(new ComparePredicate(new ColumnExpression("SchemaName"), ComparisonKind.Equal, new ValueExpression("@SchemaName")));
                parameters.Add(new TypedValue("SchemaName", (object)schemaName));
            }
            if (tableName != null){
                conditions.Add(new ComparePredicate(new ColumnExpression("TableName"), ComparisonKind.Equal, new ValueExpression("@TableName")));
                parameters.Add(new TypedValue("TableName", (object)tableName));
            }
            // With no conditions the WHERE is left unset instead of joining an empty list.
            if (conditions.Length() > 0)
                query.SetWhere(SqlTypeMapper.JoinAll(conditions, CompareOperator.And));
            query.SetOrderBy(ColumnsSelect.GetOrderBy());
            // ResolveParameters keeps only the values that the WHERE references, in tree order, so
            // the parameter list follows the placeholders.
            executor = new CommandExecutor(new ParsedStatement(query), ResolveParameters(query, parameters));
            return executor;
        }

        /// <summary>
        /// Unlike CreateFilteredColumnsCommand, this writes the arguments into the statement as
        /// string literals and sends no parameters. The WHERE starts from ColumnsFilterQuery's own
        /// WHERE, then each non-null argument adds an equality, and all of them are joined with
        /// AND.
        /// </summary>
        public CommandExecutor CreateFilterCommand(string catalogName, string schemaName, string tableName){
            ParameterNode query = new ParameterNode((SqlDialect)null);
            query.SetTable(ColumnsFilterQuery.GetTable());
            RecordList2<Predicate> conditions = new RecordList2<Predicate>();
            conditions.Add(ColumnsFilterQuery.GetWhere());
            CommandExecutor executor;
            if (catalogName != null)
                conditions.Add(new ComparePredicate(new ColumnExpression("CatalogName"), ComparisonKind.Equal, new ValueExpression(LiteralKind.String, catalogName)));
            if (schemaName != null)
                conditions.Add(new ComparePredicate(new ColumnExpression("SchemaName"), ComparisonKind.Equal, new ValueExpression(LiteralKind.String, schemaName)));
            if (tableName != null)
                conditions.Add(new ComparePredicate(new ColumnExpression("TableName"), ComparisonKind.Equal, new ValueExpression(LiteralKind.String, tableName)));
            // The WHERE is set even when no argument was given, joining only the base filter's
            // condition.
            query.SetWhere(SqlTypeMapper.JoinAll(conditions, CompareOperator.And));
            executor = new CommandExecutor(new ParsedStatement(query), new TypedValueList());
            return executor;
        }

        public ParsedStatement GetColumnsMapping(){
            ParsedStatement statement = new ParsedStatement(ColumnsMappingQuery);
            return statement;
        }

        /// <summary>
        /// Reads rows until the reader is exhausted, using positions 0 to 20 in ColumnsSelect's
        /// select order. Cells are cast directly, so a DBNull in an int or bool position throws
        /// InvalidCastException. An empty result returns an empty array without checking expiry.
        /// </summary>
        public ConnectionSettings5[] ReadColumns(ResultSet reader){
            RecordList2<ConnectionSettings5> columns = new RecordList2<ConnectionSettings5>();
            SqlTextHelper helper = new SqlTextHelper();
            bool first = true;
            while (reader.Read()){
                if (first)
                {
                    // Only the first row's CreateTime, at position 20, is checked. If it throws,
                    // no rows are returned at all.
                    CheckCacheExpiry(reader.GetValue(20, 6));
                    first = false;
                }
                int ordinal = (int)reader.GetValue(0, 11);
                string catalogName = (string)reader.GetValue(1, 16);
                string schemaName = (string)reader.GetValue(2, 16);
                string tableName = (string)reader.GetValue(3, 16);
                string columnName = (string)reader.GetValue(4, 16);
                int columnSize = (int)reader.GetValue(5, 11);
                int precision = (int)reader.GetValue(6, 11);
                int scale = (int)reader.GetValue(7, 11);
                int dataType = (int)reader.GetValue(8, 11);
                int binaryDataType = (int)reader.GetValue(9, 11);
                bool isDbGenerated = (bool)reader.GetValue(10, 3);
                bool isOwnedByDb = (bool)reader.GetValue(11, 3);
                bool isHidden = (bool)reader.GetValue(12, 3);
                bool isNullable = (bool)reader.GetValue(13, 3);
                bool isReadonly = (bool)reader.GetValue(14, 3);
                bool isKey = (bool)reader.GetValue(15, 3);
                bool isAutoIncrement = (bool)reader.GetValue(16, 3);
                string description = (string)reader.GetValue(17, 16);
                string reference = (string)reader.GetValue(18, 16);
                string extraInfo = (string)reader.GetValue(19, 16);
                // ConnectionSettings5 takes dataType and binaryDataType before columnSize,
                // precision and scale, an order that differs from the reads above. The ExtraInfo
                // text passes through SqlTextHelper.Tokenize.
                columns.Add(new ConnectionSettings5(ordinal, catalogName, schemaName, tableName, columnName, dataType, binaryDataType, columnSize, precision, scale, isDbGenerated, isOwnedByDb, isHidden, isNullable, isReadonly, isKey, isAutoIncrement, description, reference, helper.Tokenize(extraInfo)));
            }
            ConnectionSettings5[] result = columns.ToArray();
            return result;
        }

        /// <summary>
        /// Creates one DataColumn per ColumnDefinitions entry, with a type found by mapping SqlType
        /// through DataTypeNames.GetTypeCode and then ReaderDefaults.GetClrType. It then adds one
        /// row per column object. Every name assigned below must exist in ColumnDefinitions, or
        /// DataRow throws ArgumentException. Columns that are not assigned, such as Index, keep
        /// DBNull.
        /// </summary>
        public System.Data.DataTable ToDataTable(ConnectionSettings5[] columns){
            System.Data.DataTable table = new System.Data.DataTable();
            for (int index = 0; index < ColumnDefinitions.Count; index++){
                ColumnSpec3 definition = ColumnDefinitions[index];
                int typeCode = DataTypeNames.GetTypeCode(definition.SqlType);
                table.Columns.Add(new System.Data.DataColumn(definition.Label, ReaderDefaults.GetClrType(typeCode)));
            }
            SqlTextHelper helper = new SqlTextHelper();
            for (int index = 0; index < columns.Length; index++){
                ConnectionSettings5 column = columns[index];
                System.Data.DataRow row = table.NewRow();
                row["Ordinal"] = column.GetId();
                row["CatalogName"] = column.GetHost();
                row["SchemaName"] = column.GetDatabase();
                row["TableName"] = column.GetUsername();
                row["ColumnName"] = column.GetPassword();
                row["ColumnSize"] = column.GetRetryCount();
                row["Precision"] = column.GetRetryDelay();
                row["Scale"] = column.GetPoolSize();
                row["DataType"] = column.GetPort();
                row["BinaryDataType"] = column.GetTimeout();
                row["IsDbGenerated"] = column.AllowNulls();
                row["IsOwnedByDB"] = column.IsPooled();
                row["IsHidden"] = column.UseCache();
                row["IsNullable"] = column.TrackChanges();
                row["IsReadonly"] = column.ForceEncryption();
                row["IsKey"] = column.AllowBatch();
                row["IsAutoIncrement"] = column.LogQueries();
                row["Description"] = column.GetCharset();
                row["Reference"] = column.GetCollation();
                // ExtraInfo is produced from the whole column object by SqlTextHelper.ToJsonText.
                row["ExtraInfo"] = helper.ToJsonText(column);
                // CreateTime is the local time at conversion, not a value carried by the column
                // object.
                row["CreateTime"] = System.DateTime.Now;
                row["Version"] = DatabaseVersion;
                row["Edition"] = DatabaseEdition;
                table.Rows.Add(row);
            }
            System.Data.DataTable result = table;
            return result;
        }
    }

    /// <summary>
    /// Describes procedure or function parameters with 20 definitions. It follows the same pattern
    /// as ColumnsSchema, but keeps its statements in private fields, orders them by Index and reads
    /// cells through the null-tolerant helpers.
    /// </summary>
    internal sealed class ProceduresSchema : SchemaProviderBase {
        private DerivedTable ProceduresSelect;
        private ParameterNode ProceduresFilterQuery;
        private SqlLiteralValue ProceduresMappingQuery;

        public ProceduresSchema(QualifiedName session){
            Initialize(session, 20);
            ColumnDefinitions.Add(CreateColumnDefinition("Index", "INTEGER", null));
            ColumnDefinitions.Add(CreateColumnDefinition("Ordinal", "INTEGER", null));
            ColumnDefinitions.Add(CreateColumnDefinition("Id", "VARCHAR", "2000"));
            ColumnDefinitions.Add(CreateColumnDefinition("CatalogName", "VARCHAR", "512"));
            ColumnDefinitions.Add(CreateColumnDefinition("SchemaName", "VARCHAR", "512"));
            ColumnDefinitions.Add(CreateColumnDefinition("FunctionName", "VARCHAR", "512"));
            ColumnDefinitions.Add(CreateColumnDefinition("ParameterName", "VARCHAR", "512"));
            ColumnDefinitions.Add(CreateColumnDefinition("ParamType", "INTEGER", null));
            ColumnDefinitions.Add(CreateColumnDefinition("DataType", "INTEGER", null));
            ColumnDefinitions.Add(CreateColumnDefinition("ColumnSize", "INTEGER", null));
            ColumnDefinitions.Add(CreateColumnDefinition("Precision", "INTEGER", null));
            ColumnDefinitions.Add(CreateColumnDefinition("Scale", "INTEGER", null));
            ColumnDefinitions.Add(CreateColumnDefinition("IsNullable", "BIT", null));
            ColumnDefinitions.Add(CreateColumnDefinition("IsRequired", "BIT", null));
            ColumnDefinitions.Add(CreateColumnDefinition("DataTypeName", "VARCHAR", "512"));
            ColumnDefinitions.Add(CreateColumnDefinition("Description", "TEXT", "5000"));
            ColumnDefinitions.Add(CreateColumnDefinition("ExtraInfo", "TEXT", "10000"));
            ColumnDefinitions.Add(CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
            ColumnDefinitions.Add(CreateColumnDefinition("Version", "VARCHAR", "50"));
            ColumnDefinitions.Add(CreateColumnDefinition("Edition", "VARCHAR", "50"));
            // In select order, CreateTime is position 16, which ReadProcedures checks. Rows are
            // ordered by Index, which is not in the select list.
            ProceduresSelect = BuildQuery(new string[] {
                "Ordinal", "Id", "CatalogName", "SchemaName", "FunctionName", "ParameterName", "ParamType", "DataType",
                "ColumnSize", "Precision", "Scale", "IsNullable", "IsRequired", "DataTypeName", "Description", "ExtraInfo",
                "CreateTime" },
                null, null, new string[] { "Index" });
            ProceduresFilterQuery = BuildSimpleQuery(null, null);
            // Pairs 20 columns, starting with Index, with @p0 to @p17 and the two config strings.
            ProceduresMappingQuery = BuildParameterQuery(new string[] {
                "Index", "Ordinal", "Id", "CatalogName", "SchemaName", "FunctionName", "ParameterName", "ParamType",
                "DataType", "ColumnSize", "Precision", "Scale", "IsNullable", "IsRequired", "DataTypeName", "Description",
                "ExtraInfo", "CreateTime", "Version", "Edition" },
                new object[] {
                new ValueExpression("@p0"), new ValueExpression("@p1"), new ValueExpression("@p2"), new ValueExpression("@p3"),
                new ValueExpression("@p4"), new ValueExpression("@p5"), new ValueExpression("@p6"), new ValueExpression("@p7"),
                new ValueExpression("@p8"), new ValueExpression("@p9"), new ValueExpression("@p10"), new ValueExpression("@p11"),
                new ValueExpression("@p12"), new ValueExpression("@p13"), new ValueExpression("@p14"), new ValueExpression("@p15"),
                new ValueExpression("@p16"), new ValueExpression("@p17"), DatabaseVersion, DatabaseEdition });
        }

        public CommandExecutor CreateFilteredProceduresCommand(string catalogName, string schemaName, string functionName){
            DerivedTable query = new DerivedTable((SqlDialect)null);
            query.SetTable(ProceduresSelect.GetTable());
            query.SetColumns(ProceduresSelect.GetColumns());
            TypedValueList parameters = new TypedValueList();
            RecordList2<Predicate> conditions = new RecordList2<Predicate>();
            CommandExecutor executor;
            if(catalogName != null){
                conditions.Add(new ComparePredicate(new ColumnExpression("CatalogName"), ComparisonKind.Equal, new ValueExpression("@CatalogName")));
                parameters.Add(new TypedValue("CatalogName", (object)catalogName));
            }
            if(schemaName != null){
                conditions.Add(new ComparePredicate(new ColumnExpression("SchemaName"), ComparisonKind.Equal, new ValueExpression("@SchemaName")));
                parameters.Add(new TypedValue("SchemaName", (object)schemaName));
            }
            if(functionName != null){
                conditions.Add(new ComparePredicate(new ColumnExpression("FunctionName"), ComparisonKind.Equal, new ValueExpression("@FunctionName")));
                parameters.Add(new TypedValue("FunctionName", (object)functionName));
            }
            if(conditions.Length() > 0)
                query.SetWhere(SqlTypeMapper.JoinAll(conditions, CompareOperator.And));
            // Copies the Index ordering from ProceduresSelect, so filtered rows keep the same
            // order as unfiltered ones.
            query.SetOrderBy(ProceduresSelect.GetOrderBy());
            executor = new CommandExecutor(new ParsedStatement(query), ResolveParameters(query, parameters));
            return executor;
        }

        /// <summary>
        /// Writes the arguments as string literals on top of ProceduresFilterQuery's WHERE and
        /// sends an empty parameter list.
        /// </summary>
        public CommandExecutor CreateProcedureFilterCommand(string catalogName, string schemaName, string functionName){
            ParameterNode query = new ParameterNode((SqlDialect)null);
            query.SetTable(ProceduresFilterQuery.GetTable());
            RecordList2<Predicate> conditions = new RecordList2<Predicate>();
            conditions.Add(ProceduresFilterQuery.GetWhere());
            CommandExecutor executor;
            if(catalogName != null)
                conditions.Add(new ComparePredicate(new ColumnExpression("CatalogName"), ComparisonKind.Equal, new ValueExpression(LiteralKind.String, catalogName)));
            if(schemaName != null)
                conditions.Add(new ComparePredicate(new ColumnExpression("SchemaName"), ComparisonKind.Equal, new ValueExpression(LiteralKind.String, schemaName)));
            if(functionName != null)
                conditions.Add(new ComparePredicate(new ColumnExpression("FunctionName"), ComparisonKind.Equal, new ValueExpression(LiteralKind.String, functionName)));
            query.SetWhere(SqlTypeMapper.JoinAll(conditions, CompareOperator.And));
            executor = new CommandExecutor(new ParsedStatement(query), new TypedValueList());
            return executor;
        }

        public ParsedStatement GetProceduresMapping(){
            ParsedStatement statement = new ParsedStatement(ProceduresMappingQuery);
            return statement;
        }

        /// <summary>
        /// Reads cells through ReadInt, ReadString and ReadBool, so null cells fall back to
        /// defaults instead of throwing. The expiry check reads CreateTime at position 16 on the
        /// first row only.
        /// </summary>
        public ColumnInfo2[] ReadProcedures(ResultSet reader){
            ParameterCollection procedures = new ParameterCollection();
            SqlTextHelper helper = new SqlTextHelper();
            bool first = true;
            while (reader.Read()){
                if(first)
                {
                    CheckCacheExpiry(reader.GetValue(16, 6));
                    first = false;
                }
                int ordinal = ReadInt(reader, 0, 0);
                string id = ReadString(reader, 1, null);
                string catalogName = ReadString(reader, 2, null);
                string schemaName = ReadString(reader, 3, null);
                string functionName = ReadString(reader, 4, null);
                string parameterName = ReadString(reader, 5, null);
                int paramType = ReadInt(reader, 6, 0);
                // Example defaults: a null DataType gives 16, and null ColumnSize and Precision
                // give 255. A null IsNullable gives true and a null IsRequired gives false, while
                // strings fall back to null.
                int dataType = ReadInt(reader, 7, 16);
                int columnSize = ReadInt(reader, 8, 255);
                int precision = ReadInt(reader, 9, 255);
                int scale = ReadInt(reader, 10, 0);
                bool isNullable = ReadBool(reader, 11, true);
                bool isRequired = ReadBool(reader, 12, false);
                string dataTypeName = ReadString(reader, 13, null);
                string description = ReadString(reader, 14, null);
                string extraInfo = ReadString(reader, 15, null);
                // The ExtraInfo text goes through SqlTextHelper.Tokenize before it is stored in
                // ColumnInfo2.
                procedures.Add(new ColumnInfo2(ordinal, id, catalogName, schemaName, functionName, parameterName, paramType, dataType, columnSize, precision, scale, isNullable, isRequired, dataTypeName, description, helper.Tokenize(extraInfo)));
            }
            ColumnInfo2[] result = procedures.ToArray();
            return result;
        }
    }

    /// <summary>
    /// Reuses ColumnsSchema's statement fields and Create methods for index rows. The implicit call
    /// to the protected parameterless base constructor does no setup, so this constructor's
    /// Initialize and Build calls define the layout. The inherited CreateFilteredColumnsCommand,
    /// CreateFilterCommand and GetColumnsMapping then work on that layout.
    /// </summary>
    internal sealed class IndexesSchema : ColumnsSchema {
        public IndexesSchema(QualifiedName session) {
            // Must precede the Add calls, because it creates ColumnDefinitions and sets Session
            // for the Build helpers.
            Initialize(session, 15);
            ColumnDefinitions.Add(CreateColumnDefinition("Index", "INTEGER", null));
            ColumnDefinitions.Add(CreateColumnDefinition("Ordinal", "INTEGER", null));
            ColumnDefinitions.Add(CreateColumnDefinition("CatalogName", "VARCHAR", "512"));
            ColumnDefinitions.Add(CreateColumnDefinition("SchemaName", "VARCHAR", "512"));
            ColumnDefinitions.Add(CreateColumnDefinition("TableName", "VARCHAR", "512"));
            ColumnDefinitions.Add(CreateColumnDefinition("ColumnName", "VARCHAR", "512"));
            ColumnDefinitions.Add(CreateColumnDefinition("IndexName", "VARCHAR", "512"));
            ColumnDefinitions.Add(CreateColumnDefinition("SortOrder", "VARCHAR", "20"));
            ColumnDefinitions.Add(CreateColumnDefinition("IsUnique", "BIT", null));
            ColumnDefinitions.Add(CreateColumnDefinition("IsPrimary", "BIT", null));
            ColumnDefinitions.Add(CreateColumnDefinition("Type", "INTEGER", null));
            ColumnDefinitions.Add(CreateColumnDefinition("ExtraInfo", "TEXT", "10000"));
            ColumnDefinitions.Add(CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
            ColumnDefinitions.Add(CreateColumnDefinition("Version", "VARCHAR", "50"));
            ColumnDefinitions.Add(CreateColumnDefinition("Edition", "VARCHAR", "50"));
            // In select order, ExtraInfo is position 10 and CreateTime is position 11, matching
            // ReadIndexes. Rows are ordered by Index.
            ColumnsSelect = BuildQuery(new string[] {
                "Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "IndexName", "SortOrder", "IsUnique",
                "IsPrimary", "Type", "ExtraInfo", "CreateTime", "Version", "Edition" },
                null, null, new string[] { "Index" });
            ColumnsFilterQuery = BuildSimpleQuery(null, null);
            // Pairs 15 columns with @p0 to @p12 and the two config strings.
            ColumnsMappingQuery = BuildParameterQuery(new string[] {
                "Index", "Ordinal", "CatalogName", "SchemaName", "TableName", "ColumnName", "IndexName", "SortOrder",
                "IsUnique", "IsPrimary", "Type", "ExtraInfo", "CreateTime", "Version", "Edition" },
                new object[] {
                new ValueExpression("@p0"), new ValueExpression("@p1"), new ValueExpression("@p2"), new ValueExpression("@p3"),
                new ValueExpression("@p4"), new ValueExpression("@p5"), new ValueExpression("@p6"), new ValueExpression("@p7"),
                new ValueExpression("@p8"), new ValueExpression("@p9"), new ValueExpression("@p10"), new ValueExpression("@p11"),
                new ValueExpression("@p12"), DatabaseVersion, DatabaseEdition });
        }

        /// <summary>
        /// Reads positions 0 to 10 with direct casts, so each cell must hold a value of the cast
        /// type. Expiry is checked from position 11 on the first row only, and an empty result
        /// gives an empty array.
        /// </summary>
        public ParameterDescriptor[] ReadIndexes(ResultSet reader){
            ColumnIdentifierList indexes = new ColumnIdentifierList();
            SqlTextHelper helper = new SqlTextHelper();
            bool first = true;
            while (reader.Read()){
                if(first)
                {
                    CheckCacheExpiry(reader.GetValue(11, 6));
                    first = false;
                }
                int ordinal = (int)reader.GetValue(0, 11);
                string catalogName = (string)reader.GetValue(1, 16);
                string schemaName = (string)reader.GetValue(2, 16);
                string tableName = (string)reader.GetValue(3, 16);
                string columnName = (string)reader.GetValue(4, 16);
                string indexName = (string)reader.GetValue(5, 16);
                string sortOrder = (string)reader.GetValue(6, 16);
                bool isUnique = (bool)reader.GetValue(7, 3);
                bool isPrimary = (bool)reader.GetValue(8, 3);
                int type = (int)reader.GetValue(9, 11);
                string extraInfo = (string)reader.GetValue(10, 16);
                // ParameterDescriptor receives indexName before columnName and ordinal near the
                // end, an order unlike the reads above.
                indexes.Add(new ParameterDescriptor(catalogName, schemaName, tableName, indexName, columnName, isUnique, isPrimary, type, sortOrder, ordinal, helper.Tokenize(extraInfo)));
            }
            ParameterDescriptor[] result = indexes.ToArray();
            return result;
        }
    }
}
