/*
 * Rewrites Select statements that have a CROSS APPLY source chain so that table functions run over
 * a base query's rows. RewriteCrossApply produces a rewritten statement. MapColumns ties each
 * original select column to a table-function source, a rewritten column or neither. The base
 * connection runs or describes the rewritten statement. CreateRowSources then builds one cursor
 * per function in the chain, BuildColumnSources builds one column source per output column, and a
 * RowCursor combines them. CreateTable returns that cursor as the result, while BeginScope returns
 * only its column descriptors. Statements without a source chain pass straight to the base.
 */
using System;

namespace DataProvider {
    internal class TableFunctionRewriter: DelegatingConnection {
        public static bool IsTableFunction(string name)
        {
            return StringUtil.tA(name, "XMLTABLE") || StringUtil.tA(name, "JSONTABLE") || StringUtil.tA(name, "CSVTABLE");
        }

        private IDatabase database;

        public TableFunctionRewriter(IDatabase database, IStatementBuilder builder) : base(database, new DelegatingDatabaseHandle(database, new QueryExecModel(database, builder)))
        {
            this.database = database;
        }
        /// <summary>
        /// Describes the result without returning rows. The base describes a separate handle built
        /// from the rewritten item, a QueryBuilder turns those settings into a result set, and the
        /// same row and column sources as in CreateTable are assembled. The descriptors come from
        /// the RowCursor built over them.
        /// </summary>
        public override DescriptorSet BeginScope(EvdeFenStatement statement)
        {
            ParsedStatement parsed = statement.ww().GetTarget();
            if (this.UsesTableFunctions(parsed))
            {
                int[] firstIndex;
                NamedItem rewritten;
                ColumnMapping[] mappings;
                EvdeFenStatement subStatement;
                DescriptorSet subselect;
                ResultSet parse_tree;
                LineRow[] rows;
                ColumnInfo[] columns;
                RowCursor cursor;
                firstIndex = new int[1];
                // RewriteCrossApply reports through firstIndex[0] the index that CreateRowSources
                // gives to the first source in the chain.
                rewritten = TableFunctionRewriter2.RewriteCrossApply(statement.ww(), firstIndex);
                mappings = this.MapColumns(parsed, rewritten);
                subStatement = this.CreateTableHandle(rewritten);
                subselect = base.BeginScope(subStatement);
                parse_tree = new QueryBuilder((IDatabaseEx)this.database, null).W(subselect.GetSettings(), null).U();
                rows = this.CreateRowSources(parsed, firstIndex[0], parse_tree);
                columns = this.BuildColumnSources(mappings, rows, parse_tree);
                cursor = new RowCursor(parse_tree, (IDatabaseEx)this.database, columns, rows);
                return new DescriptorSet(OptionListHelpers.ToDescriptors(cursor.GetColumns()), null);
            }
            return base.BeginScope(statement);
        }

        /// <summary>
        /// Unlike BeginScope, this sets the rewritten target through statement.ww() before the base
        /// executes the statement.
        /// </summary>
        public override ResultSet CreateTable(EvdeFenStatement statement, TypedValueList parameters, int maxRows)
        {
            ParsedStatement parsed = statement.ww().GetTarget();
            if (this.UsesTableFunctions(parsed))
            {
                int[] firstIndex = new int[1];
                NamedItem rewritten = TableFunctionRewriter2.RewriteCrossApply(statement.ww(), firstIndex);
                ColumnMapping[] mappings = this.MapColumns(parsed, rewritten);
                statement.ww().SetTarget(rewritten.GetTarget());
                // parse_tree is the base result of the rewritten query; the RowCursor wrapping it
                // becomes the returned result.
                ResultSet parse_tree = base.CreateTable(statement, parameters, maxRows);
                try
                {
                    LineRow[] rows = this.CreateRowSources(parsed, firstIndex[0], parse_tree);
                    ColumnInfo[] columns = this.BuildColumnSources(mappings, rows, parse_tree);
                    return new RowCursor(parse_tree, (ConnectionContext)this.database, columns, rows);
                }
                catch (System.Exception e)
                {
                    // If building the sources fails, the base result is rewound, any failure of
                    // that is ignored, and the original exception is rethrown.
                    if (parse_tree != null)
                    {
                        try { parse_tree.Rewind(); }
                        catch (System.Exception) { }
                    }
                    throw e;
                }
            }
            return base.CreateTable(statement, parameters, maxRows);
        }

        /// <summary>
        /// Returns one mapping per original select column, in order. A ColumnExpression claimed by
        /// a source maps to that source with ordinal -1. Otherwise the column maps to the ordinal
        /// of a matching rewritten column, or to (-1, null) when none matches. Example: if original
        /// column 1 matches rewritten column 3, mappings[1] holds ordinal 3 and no source.
        /// </summary>
        private ColumnMapping[] MapColumns(ParsedStatement statement, NamedItem rewritten)
        {
            CsvDialect firstSource = statement.AsSelect().GX().bq();
            ItemList2<SqlNode> columns = statement.AsSelect().Ga();
            ItemList2<SqlNode> rewrittenColumns = rewritten.GetTarget().AsSelect().Ga();

            ColumnMapping[] mappings = new ColumnMapping[columns.GetCount()];
            for (int i = 0; i < columns.GetCount(); ++i)
            {
                SqlNode column = columns.GetAt(i);
                if ((column is ColumnExpression))
                {
                    CsvDialect source = this.FindOwningSource(column, firstSource);
                    if (source != null)
                    {
                        mappings[i] = new ColumnMapping(column, -1, source);
                        continue;
                    }
                }
                // Name matching takes the first rewritten column for which StringUtil.tA accepts
                // the two l() values.
                for (int k = 0; k < rewrittenColumns.GetCount(); ++k)
                {
                    SqlNode candidate = rewrittenColumns.GetAt(k);
                    if (StringUtil.tA(column.l(), candidate.l()))
                    {
                        mappings[i] = new ColumnMapping(column, k, null);
                        break;
                    }
                }
                // With neither a source nor a match the mapping is (-1, null), which IsConstant
                // reports and BuildColumnSources turns into an ExpressionColumnSource.
                if (mappings[i] == null)
                    mappings[i] = new ColumnMapping(column, -1, null);
            }

            return mappings;
        }

        /// <summary>
        /// A column with a real, non-placeholder qualifier is never claimed here and goes to name
        /// matching. Otherwise the chain is walked from firstSource through g(), and the first
        /// source whose U(column, false) returns true owns the column.
        /// </summary>
        private CsvDialect FindOwningSource(SqlNode column, CsvDialect firstSource)
        {
            QualifiedName qualifier = column.Gk();
            if (qualifier != null && !qualifier.IsPlaceholder())
                return null;
            CsvDialect source = firstSource;
            while (source != null)
            {
                if (source.U(column, false))
                    return source;
                source = source.g();
            }
            return null;
        }

        /// <summary>
        /// A parse error on the statement is thrown here, so UsesTableFunctions raises it before
        /// any rewriting; non-Select statements report no source and go to the base unchanged.
        /// </summary>
        private CsvDialect GetCrossApplySource(ParsedStatement statement)
        {
            if (statement.Error != null)
                throw statement.Error;
            if (statement.GetKind() != CommandKind.Select)
                return null;
            return statement.AsSelect().GX().bq();
        }

        private bool UsesTableFunctions(ParsedStatement statement)
        {
            return this.GetCrossApplySource(statement) != null;
        }

        /// <summary>
        /// Each source in the chain gets a cursor chosen by its function name and an index counting
        /// up from firstIndex. With firstIndex 1 and a JSONTABLE followed by a CSVTABLE, they get 1
        /// and 2. A source without any column definition, a STRING_SPLIT with more than one, or an
        /// unknown name throws a SqlException.
        /// </summary>
        private LineRow[] CreateRowSources(ParsedStatement statement, int firstIndex, ResultSet parse_tree)
        {
            SelectStatement select = statement.AsSelect();
            CsvDialect source = select.GX().bq();
            RecordList2<LineRow> rows = new RecordList2<LineRow>();

            int index = firstIndex;
            while (source != null)
            {
                string functionName = TableFunctionRewriter2.GetFunctionName(source);
                if (source.j().GetCount() == 0)
                    throw ErrorFormatter.I("SqlException", "Table-valued function requires '{0}' at least 1 column definition in the WITH clause.", new object[] { functionName });
                if (StringUtil.tA("JSONTABLE", functionName))
                {
                    rows.Add(new JsonPathCursor(parse_tree, index, source));
                }
                else if (StringUtil.tA("XMLTABLE", functionName))
                {
                    rows.Add(new XmlPathCursor(parse_tree, index, source));
                }
                else if (StringUtil.tA("CSVTABLE", functionName))
                {
                    rows.Add(new ExpansionCursor(parse_tree, index, source));
                }
                else if (StringUtil.tA("STRING_SPLIT", functionName))
                {
                    if (source.j().GetCount() > 1)
                        throw ErrorFormatter.I("SqlException", "STRING_SPLIT table-valued function only supports a single column definition.", new object[0]);
                    rows.Add(new DelimitedLine(parse_tree, index, source));
                }
                else
                {
                    throw ErrorFormatter.I("SqlException", "CROSS APPLY clause is followed by unsupported table-valued function '{0}'.", new object[] { functionName });
                }
                source = source.g();
                ++index;
            }
            return rows.ToArray();
        }

        /// <summary>
        /// Output position i always matches original select column i. Constants become expression
        /// sources. A column owned by a source gets the spec that source returns for column.q() and
        /// the cursor that owns the source, which can be null. Any other column reads the
        /// parse_tree column at its mapped ordinal.
        /// </summary>
        private ColumnInfo[] BuildColumnSources(ColumnMapping[] mappings, LineRow[] rows, ResultSet parse_tree)
        {
            ConnectionSettings5[] columns = parse_tree.GetColumns();
            ColumnInfo[] sources = new ColumnInfo[mappings.Length];
            for (int i = 0; i < sources.Length; ++i)
            {
                SqlNode column = mappings[i].GetColumn();

                if (mappings[i].IsConstant())
                    sources[i] = new ExpressionColumnSource(column);
                else if (mappings[i].HasSourceType())
                {
                    CsvDialect source = mappings[i].GetSourceType();
                    ColumnSpec3 spec = source.j(column.q());
                    LineRow row = this.FindRowSource(rows, source);
                    sources[i] = new MappedColumnSource(i, row, spec, column.l());
                }
                else
                    sources[i] = new ColumnReferenceSource(columns[mappings[i].GetOrdinal()], i);
            }
            return sources;
        }

        /// <summary>
        /// Returns the first cursor whose OwnsSource accepts the source, or null when none does.
        /// </summary>
        private LineRow FindRowSource(LineRow[] rows, CsvDialect source)
        {
            LineRow[] candidates = rows;
            for (int i = 0; i < candidates.Length; ++i)
            {
                LineRow row = candidates[i];
                if (row.OwnsSource(source))
                    return row;
            }
            return null;
        }

        /// <summary>
        /// Holds one of three cases: a table-function source with ordinal -1, a rewritten-column
        /// ordinal with no source, or neither, which IsConstant reports. BuildColumnSources tests
        /// IsConstant, then HasSourceType, and only then uses the ordinal.
        /// </summary>
        private sealed class ColumnMapping
        {
            private readonly int ordinal;
            private readonly CsvDialect sourceType;
            private readonly SqlNode column;

            public ColumnMapping(SqlNode column, int ordinal, CsvDialect sourceType)
            {
                this.column = column;
                this.ordinal = ordinal;
                this.sourceType = sourceType;
            }

            public int GetOrdinal()
            {
                return this.ordinal;
            }

            public SqlNode GetColumn()
            {
                return this.column;
            }

            public CsvDialect GetSourceType()
            {
                return this.sourceType;
            }

            public bool HasSourceType()
            {
                return this.sourceType != null;
            }

            public bool IsConstant()
            {
                return this.sourceType == null && ordinal < 0;
            }
        }
    }
}
