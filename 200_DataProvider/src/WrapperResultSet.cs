/*
 * Projects the select items of a statement over an inner result set. Each item becomes either a
 * binding to an inner column ordinal or a formula evaluated by a FormulaBuilder against the engine
 * context. Bindings are found by lowercased name, prefixed with a table alias for joins and
 * unions. Setters may supply the builder, namer, engine and ready flag before Initialize, which
 * must run before any row is read. Every move clears the engine's values, forwards to inner and
 * tracks position, and failures are rethrown as DetailedException.
 */
using System;
using System.Text;

namespace DataProvider {
internal sealed class WrapperResultSet:ColumnFilteringAccessor, ICountable,IChunkReader {
    ColumnSchemaRow statement;
    QualifiedName table;
    ItemList2<SqlNode> items;
    /// <summary>
    /// Parallel to items: the inner ordinal for each item, or -1 for formulas and unmatched items.
    /// </summary>
    ColumnBinding[] bindings;
    /// <summary>
    /// Parallel to items. An entry is null where the item is read from inner, including aggregate
    /// function calls.
    /// </summary>
    IResultFactory[] formulas;
    DefaultEngineContext engine;
    FormulaBuilder formulaBuilder;
    ColumnNamer namer;
    /// <summary>
    /// When true, column expressions are matched by alias instead of by name in BindColumns.
    /// </summary>
    bool ready;
    /// <summary>
    /// Starts at -1 before the first move. HasPreviousRow raises it, HasNextRow lowers it and Seek
    /// sets it.
    /// </summary>
    int position;
    public WrapperResultSet ( IDatabaseEx s, ColumnSchemaRow t, ResultSet u ):base ( s, u ) {
        statement = t;
        // With no statement, items stays null and no columns are built.
        if ( statement != null ) {
            table = statement.GetTable();
            items =  statement.GetItems ();
        }
        ready = false;
        position = -1;
    }
    public void SetTypeResolver(FormulaBuilder builder) {
        formulaBuilder=builder;
    }
    public void SetColumnNamer(ColumnNamer columnNamer){
        namer=columnNamer;
    }
    public void SetRowBinder(DefaultEngineContext context){
        engine=context;
    }
    public void SetReady(bool value){
        ready=value;
    }
    public void Initialize() {
        if (engine == null) {
            // A supplied engine is kept; otherwise one is built over the inner columns.
            engine = new DefaultEngineContext ( context, statement, inner.GetColumns () );
        }
        engine.Attach ( this );
        if (formulaBuilder == null) {
            formulaBuilder = new FormulaBuilder ();
        }
        // BindColumns reads the formulas array that BuildColumns fills, so this order must stay.
        this.BuildColumns ( items );
        BindColumns ();
    }

    public int GetTotal(){
        int l=position;
        return l;
    }
    
    public override bool HasNextRow(){
        // Rewind nulls engine, so this check keeps ClearValues from running on null.
        if (rewound) {
            return false;
        }
        try{
            engine.ClearValues();
        if(inner.HasNextRow()) {
            position--;
            return true;
        } return false;
        } catch ( Exception e ) {
            // Keeps the original exception as the inner one, along with its formatted message.
            throw new DetailedException ( "WrapperResultSet", ExceptionFormatter.GetMessage ( e ), e );
        }
    }

    public override bool HasPreviousRow(){
        if (rewound) {
            return false;
        }
        try{
            engine.ClearValues();
            if(inner.HasPreviousRow()) {
                position++;
                return true;
            } return false;
        } catch ( Exception e ) {
            throw new DetailedException ( "WrapperResultSet", ExceptionFormatter.GetMessage ( e ), e );
        }
    }

    public override bool Seek ( int x ) {
        if (rewound) {
            return false;
        }
        try{
            engine.ClearValues();
            if(inner.Seek(x)){
                // position changes only when the inner set accepts the index.
                position=x;
                return true;
            } return false;
        } catch ( Exception e ) {
            throw new DetailedException ( "WrapperResultSet", ExceptionFormatter.GetMessage ( e ), e );
        }
    }

    public override void Rewind(){
        if ( !rewound ) {
            table = null;
            items = null;
            columns = null;
            readers = null;
            bindings = null;
            // Needs engine to be set, by Initialize or SetRowBinder, before Rewind runs.
            engine.ClearValues();
            engine = null;
            position = -1;
            base.Rewind();
        }
    }

    public override object GetRawValue ( int i ) {
        // -99 asks for the value in the column's own type; see ReadValue.
        return this.ReadValue ( i, -99, -1 );
    }

    public override object GetNestedValue ( int i, int ck ) {
        return this.ReadValue ( i, ck, -1 );
    }

    public bool HasChunk ( int column, int chunk ) {
        // Only columns bound to an inner ordinal have chunks; computed columns report none.
        if (bindings != null && bindings[column].ordinal > -1) {
            if (inner is IChunkReader) {
                if (((IChunkReader)inner).HasChunk(bindings[column].ordinal, chunk)) {
                    return true;
                }
            }
        }
        return false;
    }

    public bool GetBytes ( int column, out byte[] buffer, out int offset, out int length, out Encoding encoding ) {
        // No checks are made: inner must be an IChunkReader and bindings must already be built.
        return ((IChunkReader)inner).GetBytes(bindings[column].ordinal, out buffer, out offset, out  length, out  encoding);
    }

    void BuildColumns ( ItemList2<SqlNode> l ) {
        int b = l == null ? 0 : l.GetCount ();
        columns = new ConnectionSettings5[b];
        formulas = new IResultFactory[b];
        for ( int i = 0; i < b; i ++ ) {
            SqlNode y = l.GetAt ( i );
            QualifiedName qualifier = y.GetQualifier ();
            ConnectionSettings5 T = null;
            string tableAlias = qualifier == null ? null : qualifier.GetAlias ();
            if ( y is FunctionCall ) {
                IResultFactory c = formulaBuilder.CreateFormula ( y );
                IDataNode a = null;
                if ( c is FunctionFormula ) {
                    a = ((FunctionFormula) c).GetTable ( engine );
                }
                // Aggregate functions get no formula here. They fall through to a source column,
                // and BindColumns looks up their alias in the inner columns.
                if ( a == null || ! a.IsAggregate () ) {
                    T = this.CreateComputedColumn ( i, tableAlias, y, c );
                    formulas[i] = c;
                }
            } else if ( y is ConstantWrapper ) {
                formulas[i] = formulaBuilder.CreateFormula ( y );
                // A constant with no formula is treated as a source column instead.
                if ( formulas[i] != null ) {
                    T = this.CreateComputedColumn ( i, tableAlias, y, formulas[i] );
                }
            }
            // Plain items, aggregates and constants without a formula are resolved through the
            // namer, which may still return null.
            if ( T == null ) {
                T = this.CreateSourceColumn ( i, tableAlias, y );
            }
            columns[i] = T;
        }
    }

    object ReadValue ( int i, int ck, int H ) {
        if ( inner == null ) {
            return null;
        }
        ColumnBinding binding = bindings[i];
        int ordinal = binding.ordinal;
        if ( ordinal > -1 ) {
            try {
                if ( ck == -99 ) {

                    ConnectionSettings5 column = columns[i];
                    // For -99, a bound column is read with its own GetPort value as the second
                    // argument; with no column description it is read raw.
                    if ( column != null ) {
                        return inner.GetNestedValue ( ordinal, column.GetPort () );
                    } else {
                        return inner.GetRawValue ( ordinal );
                    }
                } else {
                    return inner.GetNestedValue ( ordinal, ck );
                }
            } catch ( Exception ex ) {
                throw new DetailedException ( "WrapperResultSet", ExceptionFormatter.GetMessage ( ex ), ex );
            }
        } else {
            IResultFactory c = formulas[i];
            // With no binding and no formula, the value is null.
            if ( c == null ) {
                return null;
            }
            object oj;
            try {
                oj = c.GetValue ( engine, inner );
            } catch ( Exception ex ) {
                if ( typeInfo != null ) {
                    typeInfo.WriteError ( 0, LogEntry.SqlResultSetLog, ex );
                }
                throw new DetailedException ( "WrapperResultSet", ExceptionFormatter.GetMessage ( ex ), ex );
            }
            // -99 takes the formula result as it comes, with no type check.
            if ( ck == -99 ) {
                return oj;
            }
            ColumnDescriptor2 x;
            try {
                x = c.GetColumn ( engine );
            } catch ( Exception ex ) {
                if ( typeInfo != null ) {
                    typeInfo.WriteError ( 0, LogEntry.SqlResultSetLog, ex );
                }
                throw new DetailedException ( "WrapperResultSet", ExceptionFormatter.GetMessage ( ex ), ex );
            }
            int v = TypeCodeMapper.MapFromStandard ( x.DataType );
            // When the requested type code equals the formula's mapped type, no conversion is
            // needed.
            if ( ck == v ) {
                return oj;
            }
            try {
                IValueConverter k = engine.GetWriter ();
                return k.ConvertTo ( oj, ck, H, null );
            } catch ( Exception ex ) {
                // If ContainsColumn(ck) holds, a failed conversion is logged and gives null
                // instead of an error.
                if ( this.ContainsColumn ( ck ) ) {
                    if ( typeInfo != null ) {
                        typeInfo.WriteError ( 0, LogEntry.SqlResultSetLog, ex );
                    }
                    return null;
                }
                // With hideCustomerData, the message names the table and both types but not the
                // value. Otherwise the original exception is rethrown with its stack.
                if ( hideCustomerData ) {
                    SqlBuilder n = new SqlBuilder ();
                    n.Append ( "Error obtaining value for column '" + c.GetTable( engine ).GetName() + "'. " );
                    n.Append("Failed to convert " + " to datatype: '" + DataTypeNames.GetName(ck) + "'. The original datatype of the column is: '" + DataTypeNames.GetName(v) + "'.");
                    throw new DetailedException ( "", n.ToString () );
                } else {
                    throw;
                }
            }
        }
    }

    void BindColumns() {
        // Joins and unions qualify names with a table alias on both sides of the match.
        bool qualify =(statement != null && (statement.IsJoin() || statement.IsUnion()));
        CookieJar c = null;
        if (inner != null) {
            try {
                ConnectionSettings5[] sourceColumns = inner.GetColumns();
                if (sourceColumns != null && sourceColumns.Length > 0) {
                    c = new CookieJar();
                    int index = 0;
                    foreach (ConnectionSettings5 column in sourceColumns) {
                        // The key is the unit name, or GetPassword when the unit name is null,
                        // lowercased.
                        string cName = column.GetUnitName() != null ? column.GetUnitName().ToLower() : column.GetPassword().ToLower();
                        if (qualify) {
                            // The prefix is the column's display name, or else the statement
                            // table's alias. For example, column id with prefix A gives the key
                            // a.id.
                            string prefix = column.GetDisplayName();
                            if (StringUtil.IsNullOrEmpty(prefix)) {
                                QualifiedName q = table;
                                prefix = q != null ? q.GetAlias() : null;
                            }
                            if (!StringUtil.IsNullOrEmpty(prefix)) {
                                cName = prefix.ToLower() + "." + cName;
                            }
                            // With duplicate keys, the first inner column keeps the index.
                            if (!c.ContainsKey(cName)) {
                                c.Put(cName, index);
                            }
                        } else {
                            if (!c.ContainsKey(cName)) {
                                c.Put(cName, index);
                            }
                        }
                        index++;
                    }
                }
            } catch (Exception e) {
                throw new DetailedException("WrapperResultSet", ExceptionFormatter.GetMessage(e), e);
            }
        }
        QualifiedName defaultTable = table;
        int size = items == null ? 0 : items.GetCount();
        bindings = new ColumnBinding[size];
        for (int n = 0; n < size; n ++ ) {
            SqlNode node = items.GetAt(n);
            string s = node.GetName();
            if (formulas[n] != null) {
                bindings[n] = new ColumnBinding(-1, s);
            } else {
                object right = null; 
                if (c != null) {
                    if (node is ColumnExpression) {
                        string key = ready ? node.GetAlias() : node.GetName();
                        if (qualify) {
                            // The qualifier comes from the item, or from the statement table when
                            // the item has none.
                            QualifiedName z = node.GetQualifier();
                            if (z == null) {
                                z = defaultTable;
                            }
                            if (z != null) {
                                string alias = z.GetAlias();
                                if (!StringUtil.IsNullOrEmpty(alias)) {
                                    key = alias.ToLower() + "." + key;
                                }
                            }
                        }
                        if (key != null) {
                            right = c.Get(key.ToLower());
                        }
                    } else if (node is FunctionCall) {
                        // Function calls without a formula, such as aggregates, are matched by
                        // alias, qualified only by the statement table.
                        string key = node.GetAlias();
                        if (qualify) {
                            if (defaultTable != null) {
                                string alias = defaultTable.GetAlias();
                                if (!StringUtil.IsNullOrEmpty(alias)) {
                                    key = alias.ToLower() + "." + key;
                                }
                            }
                        }
                        right = c.Get(key.ToLower());
                    } else {
                        QualifiedName z = node.GetQualifier();
                        if (z == null) {
                            z = defaultTable;
                        }
                        string key = node.GetAlias();
                        if (key == null) {
                            // With no alias, the namer resolves the column and its unit name
                            // becomes the key.
                            key = this.namer.ResolveColumn (z, node).GetUnitName();
                        }
                        if (qualify && z != null) {
                            string alias = z.GetAlias();
                            if (!StringUtil.IsNullOrEmpty(alias)) {
                                key = alias.ToLower() + "." + key;
                            }
                        }
                        right = c.Get(key.ToLower());
                    }
                }

                // An unmatched item keeps ordinal -1; with no formula, reading it gives null.
                int ordinal = -1;
                if (right != null) {
                    ordinal = (int)right;
                }
                bindings[n] = new ColumnBinding(ordinal, s);
            }
        }
    }

    ConnectionSettings5 CreateComputedColumn ( int i, string tableAlias, SqlNode y, IResultFactory a ) {
        ColumnDescriptor2 it = a.GetColumn ( engine );
        // The name and display name are both the item's alias. Type, size, precision and scale
        // come from the formula's column descriptor.
        ConnectionSettings5 T = new ExtendedSettings ( i, "", "", null, null, y.GetAlias (), y.GetAlias (), TypeCodeMapper.MapFromStandard ( it.DataType ), 0, it.Size, it.Precision, it.Scale, false, false, false, true, true, false, false, null, null, null );
        return T;
    }

    ConnectionSettings5 CreateSourceColumn ( int i, string tableAlias, SqlNode y ) {
        // Resolved first without a table, then against the statement table.
        ConnectionSettings5 source = this.namer.ResolveColumn(null, y);
        if (source == null) {
            source = this.namer.ResolveColumn(table, y);
        }
        string cName = y is ColumnExpression ? y.GetName() : y.GetAlias ();
        string dName = y.GetAlias ();
        // With neither a name nor an alias, both names come from the resolved column.
        if ( cName == null && dName == null && source != null ) {
            cName = source.GetPassword ();
            dName = source.GetUnitName ();
        }
        if (source != null) {
            ConnectionSettings5 m;
            // For joins, several flags are fixed rather than copied from the source column.
            if (statement.IsJoin()) {
                m = new ExtendedSettings ( i, source.GetHost (), source.GetDatabase (), source.GetUsername (), tableAlias, cName, dName,
                    source.GetPort (), source.GetTimeout (), source.GetRetryCount (), source.GetRetryDelay (), source.GetPoolSize (), source.AllowNulls (), source.IsPooled (), source.UseCache (),
                    true, source.ForceEncryption (), false, false, source.GetCharset (), source.GetCollation (), OptionListHelpers.Flatten ( source ) );
            } else {
                m = new ExtendedSettings ( i, source.GetHost (), source.GetDatabase (), source.GetUsername (), tableAlias, cName, dName,
                source.GetPort (), source.GetTimeout (), source.GetRetryCount (), source.GetRetryDelay (), source.GetPoolSize (), source.AllowNulls (), source.IsPooled (), source.UseCache (),
                source.TrackChanges (),
                source.ForceEncryption (), source.AllowBatch (), source.LogQueries (),
                source.GetCharset (), source.GetCollation (), OptionListHelpers.Flatten ( source ) ); 
            }

            return m;
        }
        // When unresolved, the caller stores null, and ReadValue then reads the raw inner value.
        return null;
    }

    sealed class ColumnBinding {
        public readonly int ordinal;
        /// <summary>
        /// Holds the item's GetName(), not a qualified key.
        /// </summary>
        public readonly string qualifiedName;

        public ColumnBinding ( int ordinal, string qualifiedName  ) {
            this.ordinal = ordinal;
            this.qualifiedName = qualifiedName;
        }
    }
}}
