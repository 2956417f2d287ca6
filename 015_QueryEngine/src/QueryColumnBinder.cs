using System.Windows.Forms;
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Runtime.CompilerServices;

namespace QueryEngine
{
    /// <summary>
    /// This class takes a query tree and decorates its columns with column
    /// metadata, mostly from our static table/column metadata.
    /// </summary>
    internal class QueryColumnBinder : IVisitorOverloads
    {
        /// <summary>
        /// A connection object for determining the datasource metadata.
        /// </summary>
        private IProviderContext context;

        /// <summary>
        /// Static metadata for functions and constants.
        /// </summary>
        private IObjectLookup lookup;

        /// <summary>
        /// The data source name.
        /// </summary>
        private string dataSourceName;

        /// <summary>
        /// The table name this query is driven from.
        /// </summary>
        private string tableName;

        /// <summary>
        /// The connection name driving this query.
        /// </summary>
        private string connectionName;

        /// <summary>
        /// A cache of queryable tables.
        /// </summary>
        private AliasMap<string, ColumnSet> tableCache;

        /// <summary>
        /// An object to be used in table lookups.
        /// </summary>
        private ColumnSpec source;

        /// <summary>
        /// Original column name link.
        /// </summary>
        private AliasMap<string, string> originalNames = new AliasMap<string, string>();

        /// <summary>
        /// The constructor for this class.
        /// </summary>
        /// <param name="context">
        /// A DSN metadata object.
        /// </param>
        /// <param name="lookup">
        /// A central place for gathering static (local) metadata.
        /// </param>
        /// <param name="dataSourceName">
        /// The name of a datasource.
        /// </param>
        /// <param name="tableName">
        /// The table this query is driven from.
        /// </param>
        /// <param name="connectionName">
        /// The connect name this query is driven from.
        /// </param>
        /// <param name="tableCache">
        /// The table cache that makes it possible to avoid querying the entire
        /// set of tables.
        ///  </param>
        public QueryColumnBinder(IProviderContext context, IObjectLookup lookup, string dataSourceName, string tableName, string connectionName, AliasMap<string, ColumnSet> tableCache)
        {
            this.context = context;
            this.lookup = lookup;
            this.dataSourceName = dataSourceName;
            this.tableName = tableName;
            this.connectionName = connectionName;
            this.tableCache = tableCache;
        }

        /// <summary>
        /// Gets a query translator for finding columns in our results sets.
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        public static ColumnCheck CreateSchema(ColumnSet columns, string tableName, bool useStaticMetadata)
        {
            return CreateSchemaCore(columns, tableName, useStaticMetadata, null);
        }

        /// <summary>
        /// Gets a query translator for finding columns in our results sets.
        /// </summary>
        /// <param name="columns">The columns to use to populate this.</param>
        /// <param name="tableName">Where the query is originating from.</param>
        /// <param name="useStaticMetadata">Whether to restrict to static metadata columns or not.</param>
        /// <param name="spec">The table object associated with this.</param>
        /// <returns></returns>
        /// <remarks></remarks>
        public static ColumnCheck CreateSchemaCore(ColumnSet columns, string tableName, bool useStaticMetadata, ColumnSpec spec)
        {
            // L() true means no usable columns; that case throws instead of building an empty
            // schema.
            if (!columns.L())
            {
                IReferenceList<INode> nodes = new IReferenceList<INode>();
                int num = 0;
                while (num < columns.k())
                {
                    // With static metadata on, only columns for which Wd() is true are kept;
                    // otherwise every column is kept.
                    if (!useStaticMetadata || useStaticMetadata && columns.Wd(num))
                    {
                        IQueryClause table = null;
                        INode node = null;
                        string text = columns.k(num);
                        // A table and node are looked up only when a spec is given; the public
                        // overload passes null, so its columns carry no table.
                        if (spec is ColumnSpec)
                        {
                            if (!StringHelper.Ev(columns.C(num)))
                            {
                                IQueryClause found = spec.vu(columns.C(num));
                                if (found is IQueryClause)
                                    table = new IQueryClause(found.p());
                            }
                            if (!StringHelper.Ev(text))
                            {
                                node = spec.L(columns.C(num), text);
                            }
                        }
                        ColumnExpr column;
                        // A resolved node supplies the name from C() with the original text as
                        // alias; otherwise the column is built from the set's H() alone.
                        if (node is INode)
                            column = new ColumnExpr(table, node.C(), text);
                        else
                            column = new ColumnExpr(table, columns.H(num));
                        nodes.Add(column);
                    }
                    num++;
                }
                // The schema is a single group over the table named by tableName, with the other
                // clause slots left null or false.
                IReferenceGroup group = new IReferenceGroup(nodes, null, null, null, null, false, new IQueryClause(tableName), null, false, null, null, false, null);
                return new ColumnCheck(group);
            }
            throw ErrorFactory.q("MetadataSchemaMgr", "Unable to get schema.", new object[0]);
        }

        /// <summary>
        /// Used for getting the column metadata for the arguments of a function call.
        /// We also use this to query the type of nested calls.
        /// </summary>
        /// <param name="converter">The converter to query against.</param>
        /// <param name="term">The call we are studying.</param>
        /// <param name="objects">The datasource metadata.</param>
        /// <param name="columns">The table columns to study.</param>
        /// <returns>A parameter set with convenient type information.</returns>
        /// <remarks></remarks>
        public static IPairSource BuildExpression(IValueConverter converter, IGroupTerm term, IObjectLookup objects, ColumnSet columns)
        {
            IReferenceList<ITerm> terms = term.o();
            // One pair per argument, in argument order; arguments of unhandled kinds leave a null
            // slot in the array.
            IPairSource[] array = new IPairSource[terms.H()];
            int num = 0;
            while (num < terms.H())
            {
                ITerm item = terms.r(num);
                if (item is ColumnExpr)
                {
                    ColumnExpr column = (ColumnExpr)item;
                    ColumnInfo2 info = null;
                    // A column missing from the set still gets a holder, with null info.
                    if (columns is ColumnSet && columns.x(column.C()))
                    {
                        ColumnDefinition definition = columns.B(column.C());
                        info = ColumnInfo2.l(-1, definition.d(), definition.d(), definition.H(), definition.H(), definition);
                    }
                    array[num] = new PairHolder(info, null);
                }
                else if (item is IGroupTerm)
                {
                    IGroupTerm inner = (IGroupTerm)item;
                    // Nested calls recurse with their own converter, and only the first pair of
                    // the nested result is used as this argument's type.
                    IValueProvider provider = (objects is IObjectLookup) ? objects.FindObject(inner.S()) : null;
                    ColumnDefinition definition = null;
                    if (provider is IValueProvider)
                    {
                        IPairSource nested = BuildExpression(provider.GetValueBox(), inner, objects, columns);
                        definition = nested.GetFirstPair();
                    }
                    array[num] = new PairHolder(definition, null);
                }
                else if (item is ComparisonNode)
                {
                    ComparisonNode comparison = (ComparisonNode)item;
                    int num2;
                    // Concatenation is typed 16 and every other operation 8; the same rule appears
                    // in BindOperationColumn.
                    if (comparison.n() == yJz.Concatenate)
                    {
                        num2 = 16;
                    }
                    else
                        num2 = 8;
                    ColumnInfo2 info = new ColumnInfo2(-1, "", "", "", "", converter.GetTypeName(), converter.GetTypeName(), num2, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null);
                    array[num] = new PairHolder(info, null);
                }
                else if (item is IFunctionColumn)
                {
                    IFunctionColumn function = (IFunctionColumn)item;
                    ITerm inner = function.vm();
                    ColumnSchema schema = inner.vR();
                    array[num] = new PairHolder(null, schema);
                }
                else if (item is ParameterMarker)
                {
                    ParameterMarker marker = (ParameterMarker)item;
                    ColumnSchema schema = marker.vR();
                    array[num] = new PairHolder(null, schema);
                }
                num++;
            }
            IPairSource result = null;
            try
            {
                result = converter.ConvertPairs(array);
            }
            catch (Exception ex)
            {
                // Converter failures are rethrown as ConnectionException with the original kept as
                // the inner exception.
                throw new ConnectionException("", CryptoException.e(ex), ex);
            }
            return result;
        }

        /// <summary>
        /// These results do not need to be treated.
        /// </summary>
        /// <param name="clause"></param>
        /// <remarks></remarks>
        public void VisitExpression(IQueryClause clause)
        {
        }

        /// <summary>
        /// This is a bit filler in the case that we get a query translator.
        /// </summary>
        /// <param name="spec"></param>
        /// <remarks></remarks>
        public void VisitSource(ColumnSpec spec)
        {
            source = spec;
        }

        /// <summary>
        /// Resolves the metadata of a column referenced in the query, depending on
        /// whether it is a table column, a function call, a constant, an operation
        /// or a wrapped expression.
        /// </summary>
        /// <param name="node"></param>
        /// <remarks></remarks>
        public void VisitCommand(INode node)
        {
            // A column with no qualifier falls back to the connection name as its table.
            string text = (node.vl() != null) ? node.vl().p() : null;
            if (StringHelper.Ev(text))
                text = connectionName;
            // The index is the node's position in the source's column list, or -1 when it is
            // absent.
            int num = source.vv().IndexOf(node);
            ColumnSet columns = null;
            if (!StringHelper.Ev(text))
            {
                IQueryClause table = source.vu(text);
                if (table is IQueryClause)
                    text = table.n();
                // Cache keys are lower case, so the lookup uses the lower-cased table name.
                string key = text.ToLower();
                if (tableCache != null && tableCache.ContainsKey((object)key))
                {
                    columns = tableCache.U(key);
                }
            }
            if (node is ColumnExpr)
            {
                // Plain columns need their table's column set; without it the query cannot be
                // bound.
                if (!(columns is ColumnSet))
                {
                    throw ErrorFactory.q("MetadataSchemaMgr", "Unable to retrieve columns for table [{0}].", new object[1]
                    {
                        text
                    });
                }
                // A group with no Pu() entries uses the single table path; otherwise the column's
                // own table is resolved through the cache.
                if (source is IReferenceGroup && (((IReferenceGroup)source).Pu() == null || ((IReferenceGroup)source).Pu().H() < 1))
                {
                    BindStaticColumn(num, node, columns);
                }
                else
                    BindJoinedColumn(num, node, tableCache);
            }
            else if (node is IGroupTerm)
            {
                BindFunctionColumn(num, node, columns);
            }
            else if (node is IFunctionColumn)
            {
                BindConstantColumn(num, node);
            }
            else if (node is IExpressionColumn)
            {
                this.BindOperationColumn(num, node);
            }
            else if (node is WrappedExpr)
            {
                ExprWrapper wrapper = (ExprWrapper)((WrappedExpr)node).vm();
                if (wrapper is ExprWrapper)
                {
                    try
                    {
                        // The inner expression is visited with this binder first, then the wrapper
                        // gets a generic description typed -99 with size 2000.
                        wrapper.S().vX(this);
                    }
                    catch (Exception ex)
                    {
                        throw new ConnectionException("", CryptoException.e(ex), ex);
                    }
                }
                node.M(new ColumnDesc(new ColumnInfo2(num, "", "", "", "", node.C(), node.S(), -99, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null)));
            }
            // Every branch must attach a description; a node kind matched by none, or a function
            // or constant not found in lookup, ends here.
            if (node.p() == null)
            {
                throw ErrorFactory.q("MetadataSchemaMgr", "Unrecognized column [{0}] in query for table [{1}].", new object[2]
                {
                    node.C(),
                    text
                });
            }
            // FinishColumn reads node.p(), so it must run after the description is attached.
            FinishColumn(node, columns);
        }

        /// <summary>
        /// Results do not need to be treated.
        /// </summary>
        /// <param name="spec"></param>
        public void VisitResult(OrderSpec spec)
        {
        }

        /// <summary>
        /// This follow-up function is common to all implementations of the column
        /// metadata processing.  Mainly, we should be trying to retrieve supplemental
        /// column metadata and fixing case formatting issues.
        /// </summary>
        /// <param name="node">The column encapsulator being handled.</param>
        /// <param name="columns">The table that corresponds to this result, giving us info
        ///  about which table it came from.</param>
        /// <remarks></remarks>
        private void FinishColumn(INode node, ColumnSet columns)
        {
            ColumnDesc column = node.p();
            // The display name starts from the column's H() and is then overridden in order:
            // original name, internal name, lookup alias, configured alias; the last one that
            // applies wins.
            column.T = column.W().H();
            string alias = node.S();
            if (StringHelper.Ev(column.T))
                column.T = "";
            if (StringHelper.Ev(alias))
                alias = "";
            // Alias lookups ignore case, so the alias is lower-cased once here.
            alias = alias.ToLower();
            if (originalNames.j() > 0 && originalNames.ContainsKey((object)alias))
            {
                column.T = originalNames.U(alias);
            }
            string text = column.W().vh("extension");
            if (!StringHelper.Ev(text))
            {
                column.cxy = text;
            }
            string text2 = column.W().d();
            // When the column has no table of its own, the source's table name is used.
            if (StringHelper.Ev(text2))
                text2 = source.vT();
            if (context != null && !StringHelper.Ev(text2) && ConfigurationLookup.v.C(SettingKey.UseInternalColumnNames))
            {
                // Tables whose name starts with sys_ keep their names; others take the internal
                // column name when the set defines one.
                if (!text2.ToLower().StartsWith("sys_") && columns != null && columns.x(column.T))
                {
                    string text3 = columns.Jf(column.T, "internalcolumnname");
                    if (!StringHelper.Ev(text3))
                    {
                        column.T = text3;
                    }
                }
            }
            if (lookup is IObjectLookup)
            {
                column.b = lookup.FindObject(alias);
                if (column.b is IValueProvider)
                {
                    // A provided value is marked J unless its converter reports it as nullable.
                    column.J = true;
                    IValueConverter converter = column.b.GetValueBox();
                    if (converter is IValueConverter && converter.IsNullable())
                    {
                        column.J = false;
                    }
                }
                else
                    column.J = false;
                column.P = lookup.FindObjectType(alias);
                if (column.P is ColumnSchema)
                    column.cxx = true;
                else
                    column.cxx = false;
                if (column.b is IValueProvider)
                {
                    // A name found in lookup is shown by its lower-cased alias.
                    column.T = alias;
                }
            }
            if (ConfigurationLookup.v.j(SettingKey.UseColumnAliases, false) && source is ColumnSpec && !SchemaUtil.n(source.vT()) && node.vZ())
            {
                column.T = alias;
            }
        }

        /// <summary>
        /// This finishes up the column meta information from the static
        /// metadata of its table.
        /// </summary>
        /// <param name="index"></param>
        /// <remarks></remarks>
        private void BindStaticColumn(int index, INode node, ColumnSet columns)
        {
            string text = node.C();
            string text2 = null;
            IQueryClause clause = node.vl();
            if (clause is IQueryClause)
            {
                text2 = clause.p();
            }
            if (columns != null && columns.x(text))
            {
                ColumnDefinition definition = columns.B(text);
                node.M(new ColumnDesc(ColumnInfo2.l(index, definition.d(), text2, definition.H(), node.S(), definition)));
            }
            else
                node.M(new ColumnDesc(new ColumnInfo2(-1, "", "", "", "", text, node.S(), 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null)));
        }

        /// <summary>
        /// This finishes up the column meta information by looking up its table
        /// in the table cache.
        /// </summary>
        /// <param name="index"></param>
        /// <remarks></remarks>
        private void BindJoinedColumn(int index, INode node, AliasMap<string, ColumnSet> tables)
        {
            string text = node.vl() is IQueryClause ? node.vl().p() : null;
            if (StringHelper.Ev(text))
                text = connectionName;
            IQueryClause table = this.source.vu(text);
            if (table is IQueryClause)
            {
                text = table.n();
            }
            // A column with no qualifier falls back to the connection name, as in VisitCommand.
            string text3 = text.ToLower();
            string text2 = null;
            IQueryClause clause = node.vl();
            if (clause is IQueryClause)
            {
                text2 = clause.p();
            }
            // When the table is not cached, no description is attached, and VisitCommand then
            // reports the column as unrecognized.
            if (tables.ContainsKey((object)text3))
            {
                ColumnSet columns = tables.U(text3);
                string text4 = node.C();
                if (columns != null && columns.x(text4))
                {
                    ColumnDefinition definition = columns.B(text4);
                    ColumnInfo2 info;
                    // When vf() is set, the full definition is copied, including its own index,
                    // rather than the visit index.
                    if (this.source is ColumnSpec && this.source.vf())
                        info = new ColumnInfo2(definition.e(), definition.o(), definition.a(), definition.d(), text2, definition.H(), node.S(), definition.G(), 0, definition.y(), definition.S(), definition.W(), definition.F(), definition.k(), definition.L(), true, definition.q(), definition.ce(), definition.co(), definition.ca(), definition.cd(), OIN.V(definition));
                    else
                        info = ColumnInfo2.l(index, definition.d(), text2, definition.H(), node.S(), definition);
                    node.M(new ColumnDesc(info));
                }
                else
                    node.M(new ColumnDesc(new ColumnInfo2(-1, "", "", "", "", text4, node.S(), 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null)));
            }
        }

        /// <summary>
        /// Provides processing for the function calls referenced in the query.
        /// </summary>
        /// <param name="index">
        /// The index for the column to begin processing on.
        /// </param>
        /// <param name="node">The column expression to update.</param>
        /// <param name="columns">The table static metadata to use.</param>
        /// <remarks></remarks>
        private void BindFunctionColumn(int index, INode node, ColumnSet columns)
        {
            IValueProvider provider = (lookup != null) ? lookup.FindObject(node.S()) : null;
            if (provider is IValueProvider)
            {
                IValueConverter converter = provider.GetValueBox();
                // Nullable converters and ylw converters reuse a matching definition from the
                // column set when one exists.
                bool flag = converter.IsNullable() || converter is ylw;
                if (flag && columns != null && columns.Jh(null, node.S()))
                {
                    ColumnDefinition definition = columns.JY((string)null, node.S());
                    if (definition is ColumnInfo2)
                    {
                        node.M(new ColumnDesc(definition));
                        return;
                    }
                }
                Off<string> values = new Off<string>();
                // -99 stays the type when neither pair gives one.
                int num = -99;
                bool flag2 = false;
                IPairSource pairs = BuildExpression(converter, (IGroupTerm)node, lookup, columns);
                ColumnDefinition first = pairs.GetFirstPair();
                int[] array = null;
                if (first is ColumnDefinition)
                {
                    flag2 = first.ce();
                    num = first.G();
                    // Size and precision come from the first argument only when y() is positive;
                    // otherwise they come from SchemaUtil for type num.
                    if (first.y() > 0)
                    {
                        int[] array2 = new int[3];
                        array2[0] = first.y();
                        array2[1] = first.S();
                        array2[2] = first.W();
                        array = array2;
                    }
                }
                else if (pairs.GetSecondPair() is ColumnSchema)
                {
                    ColumnSchema schema = pairs.GetSecondPair();
                    num = schema.n();
                }
                if (array == null)
                {
                    array = SchemaUtil.B((IConnectionContext)this.context, num, null, null, null, false);
                }
                ColumnInfo2 info = new ColumnInfo2(index, "", "", null, null, node.C(), node.S(), num, 0, array[0], array[1], array[2], false, false, false, true, true, flag2, false, null, null, values);
                node.M(new ColumnDesc(info));
            }
        }

        /// <summary>
        /// Used to process constant values.  We can easily map the column name
        /// and type from the static metadata of the constant.
        /// </summary>
        /// <param name="index">The index for this entry.</param>
        /// <param name="node">The expression to process.</param>
        /// <remarks></remarks>
        private void BindConstantColumn(int index, INode node)
        {
            ColumnSchema schema = (lookup is IObjectLookup) ? lookup.FindObjectType(node.S()) : null;
            if (schema is ColumnSchema)
            {
                int num = 16;
                // A text constant becomes type 11 when QY accepts its value, 8 when QY throws, and
                // 16 stays the default for other kinds.
                if (schema.j() == LiteralKind.Text)
                {
                    try
                    {
                        ConnectionHelper.QY(schema.S((string)null));
                        num = 11;
                    }
                    catch (Exception)
                    {
                        num = 8;
                    }
                }
                else if (schema.j() == LiteralKind.Integer)
                {
                    num = 3;
                }
                int[] array = DataTableBuilder.H(num, null, null);
                ColumnInfo2 info = new ColumnInfo2(index, "", "", "", "", node.S(), node.S(), num, 0, array[0], array[1], array[2], false, false, false, false, true, false, false, "This column ia automatically generated and maps to a constant.", null, null);
                node.M(new ColumnDesc(info));
            }
        }

        /// <summary>
        /// This is mainly used to process operation columns that we put into our
        /// query.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="node"></param>
        /// <remarks></remarks>
        private void BindOperationColumn(int index, INode node)
        {
            int num;
            // Assumes the wrapped expression is a ComparisonNode; the cast throws otherwise.
            if (((ComparisonNode)((IExpressionColumn)node).vm()).n() == yJz.Concatenate)
            {
                num = 16;
            }
            else
                num = 8;
            int[] array = DataTableBuilder.H(num, null, null);
            ColumnInfo2 info = new ColumnInfo2(index, "", "", "", "", node.S(), node.S(), num, 0, array[0], array[1], array[2], false, false, false, false, true, false, false, "This column ia automatically generated and maps to a operation column.", null, null);
            node.M(new ColumnDesc(info));
        }
    }
}
