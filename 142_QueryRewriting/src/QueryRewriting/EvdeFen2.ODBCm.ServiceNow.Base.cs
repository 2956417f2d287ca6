/*
 * Parses, rewrites and executes SQL-style queries against a REST data source. SortableEntry and
 * ColumnMapping hold metadata for entries and column predicates. ErrorCapturingReader stores
 * exceptions raised by its Reader during condition checks and rethrows them once the whole
 * statement has run. QueryExpander uses InClauseRewriter first to collect the column predicates of
 * a SELECT, then to split it into one statement per key value. The paged and insert operation
 * classes fill a shared settings object N and hand the request on, and FilterExpressionBuilder
 * turns a condition tree into a textual filter clause.
 */
using System;

namespace QueryRewriting
{
    /// <summary>
    /// Carries display and type metadata for one entry, and also acts as an IComparer that orders
    /// directories ahead of everything else and then orders by lower-cased name. The comparer reads
    /// only its two arguments and never the fields of the instance it is called on.
    /// </summary>
    internal class SortableEntry : System.Collections.IComparer
    {
        public bool IsDirectory = false;
        public bool IsReadOnly = false;
        public bool IsKey = false;
        public bool IsLocked = false;
        public bool IsHidden = false;
        public string Path = "";
        public string Description = "";
        public string Title = "";
        public string Name = "";
        /// <summary>
        /// The data type starts as "string" rather than empty, so an entry that nobody configures
        /// still reports that type.
        /// </summary>
        public string DataType = "string";
        public string Prefix = "";
        public bool IsVisible = false;
        public string Format = "";
        public string Category = "";
        public string Tag = "";
        public string Value = "";
        public string Suffix = "";
        public string Label = "";
        public string Alias = "";
        /// <summary>
        /// Position starts at -1, and nothing in this class assigns it afterwards.
        /// </summary>
        public int Position = -1;
        /// <summary>
        /// The criteria object is created eagerly, and AddCriterion still re-creates it if the
        /// field has been set to null.
        /// </summary>
        private ProviderEventArgs criteria = new ProviderEventArgs();

        /// <summary>
        /// Only these four fields are set here, so every flag stays false and the other strings
        /// keep their initial values.
        /// </summary>
        public SortableEntry(string name, string title, string path, string description)
        {
            this.Name = name;
            this.Description = description;
            this.Path = path;
            this.Title = title;
        }

        public string GetValue()
        {
            return this.Value;
        }

        public void SetValue(string value)
        {
            this.Value = value;
        }

        public bool GetIsDirectory()
        {
            return this.IsDirectory;
        }

        public bool GetIsReadOnly()
        {
            return this.IsReadOnly;
        }

        public bool GetIsKey()
        {
            return this.IsKey;
        }

        public string GetSuffix()
        {
            return this.Suffix;
        }

        public bool GetIsLocked()
        {
            return this.IsLocked;
        }

        public string GetName()
        {
            return this.Name;
        }

        public string GetPath()
        {
            return this.Path;
        }

        public void SetPath(string value)
        {
            this.Path = value;
        }

        public string GetDescription()
        {
            return this.Description;
        }

        public void SetDescription(string value)
        {
            this.Description = value;
        }

        public string GetTitle()
        {
            return this.Title;
        }

        public void SetTitle(string value)
        {
            this.Title = value;
        }

        public string GetDataType()
        {
            return this.DataType;
        }

        public string GetPrefix()
        {
            return this.Prefix;
        }

        public bool GetIsVisible()
        {
            return this.IsVisible;
        }

        public string GetFormat()
        {
            return this.Format;
        }

        public string GetCategory()
        {
            return this.Category;
        }

        public string GetTag()
        {
            return this.Tag;
        }

        public int GetPosition()
        {
            return this.Position;
        }

        public bool GetIsHidden()
        {
            return this.IsHidden;
        }

        public string GetLabel()
        {
            return this.Label;
        }

        public string GetAlias()
        {
            return this.Alias;
        }

        public ProviderEventArgs GetCriteria()
        {
            return this.criteria;
        }

        public void AddCriterion(string key, string value)
        {
            if (this.criteria == null)
            {
                this.criteria = new ProviderEventArgs();
            }
            this.criteria.L(key, value);
        }

        /// <summary>
        /// A null argument or one that is not a SortableEntry compares as equal (0), so a mixed
        /// list does not throw. For example, a directory named "zeta" sorts before a file named
        /// "alpha", because the directory test runs before any name comparison.
        /// </summary>
        public int Compare(object a, object b)
        {
            if (a == null || b == null || !(a is SortableEntry) || !(b is SortableEntry))
            {
                return 0;
            }
            SortableEntry first = (SortableEntry)a;
            SortableEntry second = (SortableEntry)b;
            if (first.IsDirectory && !second.IsDirectory)
            {
                return -1;
            }
            if (!first.IsDirectory && second.IsDirectory)
            {
                return 1;
            }
            // Both names must be non-null, because ToLower throws on a null Name, and the
            // constructor stores the name it is given without checking it. Lower-casing makes
            // "Beta" and "beta" compare the same way.
            string firstName = first.GetName().ToLower();
            string secondName = second.GetName().ToLower();
            return ImportHelpers.ST(firstName, secondName);
        }
    }

    /// <summary>
    /// Records one column predicate. Which fields are filled depends on the constructor used: the
    /// two shorter ones leave condition, spec, key, values and expression null.
    /// </summary>
    internal class ColumnMapping
    {
        private AZI leftLogic;
        private AZI rightLogic;
        private ProcedureInfo column;
        private string columnName;
        private ExecutionMode comparison;
        private string expression;
        private string value;
        private DbTypeConverter.PD dataType;
        private string key;
        private ColumnSpec2 spec;
        private Condition condition;
        private bool flag;
        private ItemList<string> values;

        /// <summary>
        /// Every reference field starts null, the comparison is ExecutionMode.None, the data type
        /// is PD.Default and both logic operands are AZI.None.
        /// </summary>
        public ColumnMapping()
            : this((Condition)null, false, (ProcedureInfo)null, (ColumnSpec2)null, (string)null, (string)null, ExecutionMode.None, (string)null, DbTypeConverter.PD.Default, (ItemList<string>)null, AZI.None, AZI.None, (string)null)
        {
        }

        public ColumnMapping(string columnName, string value, ExecutionMode comparison, ProcedureInfo column)
            : this((Condition)null, false, column, (ColumnSpec2)null, columnName, (string)null, comparison, value, DbTypeConverter.PD.Default, (ItemList<string>)null, AZI.None, AZI.None, (string)null)
        {
        }

        /// <summary>
        /// Every argument is stored as given with no validation, and the values list is kept by
        /// reference, so later changes to it by the caller show through here.
        /// </summary>
        public ColumnMapping(Condition condition, bool flag, ProcedureInfo column, ColumnSpec2 spec, string columnName, string key, ExecutionMode comparison, string value, DbTypeConverter.PD dataType, ItemList<string> values, AZI leftLogic, AZI rightLogic, string expression)
        {
            this.leftLogic = leftLogic;
            this.rightLogic = rightLogic;
            this.column = column;
            this.columnName = columnName;
            this.comparison = comparison;
            this.expression = expression;
            this.value = value;
            this.dataType = dataType;
            this.key = key;
            this.spec = spec;
            this.condition = condition;
            this.flag = flag;
            this.values = values;
        }

        public ProcedureInfo GetColumn()
        {
            return this.column;
        }

        public void SetColumn(ProcedureInfo value)
        {
            this.column = value;
        }

        public string GetColumnName()
        {
            return this.columnName;
        }

        public void SetColumnName(string value)
        {
            this.columnName = value;
        }

        public void SetComparison(ExecutionMode value)
        {
            this.comparison = value;
        }

        public string GetAlias()
        {
            return this.value;
        }

        public void SetKey(string value)
        {
            this.value = value;
        }

        public string GetKey()
        {
            return this.key;
        }
    }

    /// <summary>
    /// Wraps an Ahl so that exceptions from Reader inside the override hooks do not escape
    /// mid-walk. Each hook stores the exception in CapturedError and answers false, and ro rethrows
    /// it after base.ro returns. The lock serialises statements per instance, because CapturedError
    /// and Results are shared instance state.
    /// </summary>
    internal abstract class ErrorCapturingReader : Ahl
    {
        /// <summary>
        /// When Reader is null, IsExcludedCondition, rG and rs all answer false without calling
        /// base or the reader.
        /// </summary>
        protected internal NON Reader;
        /// <summary>
        /// Only the most recent exception is kept, so a later failure in the same statement
        /// overwrites an earlier one.
        /// </summary>
        protected internal Exception CapturedError;
        /// <summary>
        /// Results is not cleared in this class, so entries added by one FinalizeResult call are
        /// still present at the next one unless Flush or the reader removes them.
        /// </summary>
        protected internal SettingValue Results = new SettingValue();

        protected ErrorCapturingReader()
        {
        }

        public abstract void Flush();

        public override AhK ro(IStatement statement)
        {
            lock (this)
            {
                // This is cleared first so that an error captured during a previous statement
                // cannot be thrown for this one.
                CapturedError = null;
                AhK result = base.ro(statement);
                if (CapturedError != null)
                {
                    throw CapturedError;
                }
                return result;
            }
        }

        /// <summary>
        /// Runs only when target.Vs() gives a spec that passes both tests. It then adds every entry
        /// of the dictionary returned by bvf's L to Results, calls Flush, and hands Results,
        /// ImportOption.Select, target.m() and the target to Reader in that order. Any exception
        /// inside is discarded, and base.FinalizeResult runs in every case.
        /// </summary>
        protected internal override AhK FinalizeResult(LiveTableTarget target)
        {
            try
            {
                ColumnSpec2 spec = target.Vs();
                if (!(spec == null || ParameterListBuilder.y(spec.e()) || spec.rv()))
                {
                    ContextVariableDictionary<string, SettingValue> columns = ((ConnectionCore)(object)bvf).L((ConnectionProperty)target, AFl.tN("*=*"));
                    KeyEnumerator keys = columns.kt();
                    while (keys.If())
                    {
                        string key = (string)keys.Iq();
                        Results.R((TW<ProcedureInfo>)columns.m(key));
                    }
                    // Flush runs after collection and before Reader receives Results, so a
                    // subclass sees the full set at that point.
                    Flush();
                    Reader.YJ(Results);
                    Reader.Yk(ImportOption.Select);
                    Reader.Yq(target.m());
                    Reader.YY(target);
                }
            }
            catch (Exception)
            {
            }
            return base.FinalizeResult(target);
        }

        /// <summary>
        /// An exception from Reader.Ms counts as "not handled", and ReportFailure still runs for
        /// it. The stored exception is then rethrown by ro once the statement finishes.
        /// </summary>
        protected internal override bool IsExcludedCondition(Condition condition)
        {
            if (Reader == null)
            {
                return false;
            }
            bool handled;
            try
            {
                handled = Reader.Ms(condition, null, false);
            }
            catch (Exception ex)
            {
                CapturedError = ex;
                handled = false;
            }
            if (!handled)
            {
                // ReportFailure reads Reader without a null check, so the early return above is
                // what keeps this call from dereferencing a null reader.
                ReportFailure(hNl.Unsupported);
            }
            return handled;
        }

        /// <summary>
        /// Reader.BY is consulted only when base.rG accepts the item first, so either side can
        /// reject it. An exception from either side is captured rather than thrown.
        /// </summary>
        protected internal override bool rG(AZe item)
        {
            if (Reader == null)
            {
                return false;
            }
            try
            {
                if (base.rG(item))
                {
                    return Reader.BY(item);
                }
            }
            catch (Exception ex)
            {
                CapturedError = ex;
                return false;
            }
            return false;
        }

        /// <summary>
        /// This hook works the same way as rG, with base.rs as the first gate and Reader.BH as the
        /// second.
        /// </summary>
        protected internal override bool rs(IItem item)
        {
            if (Reader == null)
            {
                return false;
            }
            try
            {
                if (base.rs(item))
                {
                    return Reader.BH(item);
                }
            }
            catch (Exception ex)
            {
                CapturedError = ex;
                return false;
            }
            return false;
        }

        /// <summary>
        /// Walks the entries from Reader.h().m() whose j equals kind and passes each entry's l to
        /// c. A ComparisonCondition that is an ARI, an In whose P() is an ARy, or an Equal whose
        /// P() is an hbS is first replaced by its P() operand. Reader must be non-null here.
        /// </summary>
        protected internal void ReportFailure(hNl kind)
        {
            ItemEnumerator<NOl> entries = Reader.h().m();
            try
            {
                while (entries.MoveNext())
                {
                    NOl entry = entries.Current;
                    if (entry.j != kind)
                    {
                        continue;
                    }
                    if (entry.l is ComparisonCondition)
                    {
                        ComparisonCondition comparison = (ComparisonCondition)entry.l;
                        if ((object)comparison is ARI
                            || (comparison.e() == ExecutionMode.In && (object)comparison.P() is ARy)
                            || (comparison.e() == ExecutionMode.Equal && (object)comparison.P() is hbS))
                        {
                            // The replacement is written back into the entry itself, so the list
                            // keeps the unwrapped operand after this method returns.
                            entry.l = comparison.P();
                        }
                    }
                    c(entry.l, kind);
                }
            }
            finally
            {
                // Disposal sits in finally so the enumerator is released even when c throws.
                if (entries != null)
                {
                    ((IDisposable)entries).Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Splits a SELECT into several statements, one per value of a key column. Expand resets the
    /// per-call state, collects the column predicates into Results, lets the subclass fill
    /// TableKeys in PrepareQuery, and then generates the rewritten statements. The call order
    /// inside Expand is required, because PrepareQuery can only see Results and CurrentTable once
    /// they are filled.
    /// </summary>
    internal abstract class QueryExpander : ANl
    {
        /// <summary>
        /// Context is set to the connection on each Expand call that passes the rU() check, and it
        /// is not cleared afterwards.
        /// </summary>
        protected internal IClusterContext Context;
        protected internal string CurrentTable;
        /// <summary>
        /// Maps a table name to its key column names. ExpandStatement looks entries up by the
        /// lower-cased table name, so entries that PrepareQuery adds should use that form.
        /// </summary>
        protected internal ContextVariableDictionary<string, string[]> TableKeys = new ContextVariableDictionary<string, string[]>();
        /// <summary>
        /// Filled by CollectColumns and keyed by the lower-cased column name, with one
        /// ColumnMapping per comparison the rewriter sees.
        /// </summary>
        protected internal ContextVariableDictionary<string, ColumnMapping> Results = new ContextVariableDictionary<string, ColumnMapping>();
        /// <summary>
        /// With the default of -1, or with 0, each value becomes an equality rewrite. Only a
        /// positive value is passed on as the depth to DbTypeConverter.y and the rewriter, and it
        /// switches the rewriter to the IN form.
        /// </summary>
        protected internal int MaxDepth = -1;
        private ItemList<StatementRequest> statements = new ItemList<StatementRequest>();

        protected QueryExpander()
        {
        }

        public abstract void PrepareQuery();

        /// <summary>
        /// Returns null when rU() is false, when the statement is not a SELECT, or when no rewrite
        /// was produced. A non-null result always has at least one element.
        /// </summary>
        public StatementRequest[] Expand(ConnectionCore connection, StatementRequest request)
        {
            if (!connection.rU())
            {
                return null;
            }
            Context = connection;
            SqlParser parser = request.b();
            StatementRequest[] expanded = null;
            if (parser.i() == ImportOption.Select)
            {
                this.CurrentTable = parser.w().m().ToLower();
                statements.Clear();
                TableKeys.Clear();
                Results.Clear();
                // The collection pass runs on the result of parser.Vt(), while the expansion pass
                // later runs on the request's own parser.
                CollectColumns((SqlParser)parser.Vt());
                PrepareQuery();
                ExpandStatement(request);
                if (statements.sC() > 0)
                {
                    expanded = statements.A(typeof(StatementRequest));
                    statements.Clear();
                }
                // The dictionaries are cleared again after use so no table or column data carries
                // over to the next Expand call. The statements buffer was already emptied inside
                // the branch above.
                TableKeys.Clear();
                Results.Clear();
            }
            return expanded;
        }

        /// <summary>
        /// Stops when the table has no TableKeys entry or the statement has no WHERE condition.
        /// Otherwise it tries each key column in order, and the first column whose values list is
        /// non-empty produces one StatementRequest per value, after which later columns are
        /// ignored. For example, with keys ["a","b"] and two values found for "a", two statements
        /// are added and "b" is never examined.
        /// </summary>
        private void ExpandStatement(StatementRequest request)
        {
            SqlParser parser = request.b();
            if (!IsTableKnown(this.CurrentTable))
            {
                return;
            }
            ARD where = parser.D().VV();
            if (where == null)
            {
                return;
            }
            string[] columns = TableKeys.m(this.CurrentTable);
            for (int index = 0; index < columns.Length; index++)
            {
                string column = columns[index];
                ItemList<string> values = new ItemList<string>();
                if (MaxDepth > 0)
                {
                    DbTypeConverter.y((Condition)where, values, column, MaxDepth);
                }
                else
                {
                    DbTypeConverter.y((Condition)where, values, column);
                }
                if (values.sC() > 0)
                {
                    ItemEnumerator<string> enumerator = values.m();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            string value = enumerator.Current;
                            try
                            {
                                InClauseRewriter rewriter = new InClauseRewriter(column, value, MaxDepth);
                                // The rewriter is applied to the object returned by lx rather than
                                // to parser, and that object becomes the first argument of the new
                                // StatementRequest.
                                SqlParser copy = parser.lx();
                                rewriter.ds(copy);
                                statements.Add(new StatementRequest(copy, 1));
                            }
                            catch (Exception ex)
                            {
                                // Any failure while rewriting one value aborts the whole expansion
                                // as an ImportException built from ImportHelpers.oV(ex).
                                throw new ImportException("", ImportHelpers.oV(ex));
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
                    // This return is what limits the expansion to the first key column that yields
                    // values.
                    return;
                }
            }
        }

        /// <summary>
        /// This method is virtual so a subclass can decide differently which tables get expanded.
        /// The default only checks for a TableKeys entry.
        /// </summary>
        protected internal virtual bool IsTableKnown(string text)
        {
            return TableKeys.ContainsKey(text);
        }

        /// <summary>
        /// Runs the rewriter in its mapping-collecting mode, in which dt records entries into
        /// Results and never replaces a node. A failure is wrapped in the same way as in
        /// ExpandStatement.
        /// </summary>
        private void CollectColumns(SqlParser parser)
        {
            InClauseRewriter rewriter = new InClauseRewriter(Results);
            try
            {
                rewriter.ds(parser);
            }
            catch (Exception ex)
            {
                throw new ImportException("", ImportHelpers.oV(ex));
            }
        }
    }

    /// <summary>
    /// Has two modes, chosen by the constructor. With a mappings dictionary, dt records the column,
    /// value and mode of every comparison it sees. Without one, dt replaces an In comparison on
    /// columnName with a condition parsed from generated SQL. Every node that is not replaced goes
    /// to base.dt.
    /// </summary>
    internal sealed class InClauseRewriter : ml
    {
        private string columnName;
        private string columnValue;
        /// <summary>
        /// A positive limit selects the IN (...) form, and zero or a negative limit selects the
        /// single-value equality form.
        /// </summary>
        private int limit;
        private ContextVariableDictionary<string, ColumnMapping> mappings;

        public InClauseRewriter(ContextVariableDictionary<string, ColumnMapping> mappings)
        {
            this.mappings = mappings;
        }

        public InClauseRewriter(string columnName, string columnValue, int limit)
        {
            this.columnName = columnName;
            this.columnValue = columnValue;
            this.limit = limit;
        }

        /// <summary>
        /// The column name can come from three comparison shapes, tried in order: column on the
        /// left, column on the right, or column on the left with an ARy operand. In the first two
        /// shapes the value is taken only when the operand's VG() is true. In the ARy shape it is
        /// kept only when exactly one value is found, so a three-value list leaves value null.
        /// </summary>
        protected override ARD dt(ARD node)
        {
            if ((object)node is ComparisonCondition)
            {
                ComparisonCondition comparison = (ComparisonCondition)(object)node;
                ExecutionMode mode = comparison.e();
                string column = null;
                string value = null;
                if ((object)comparison.S() is ColumnRef && !((object)comparison.P() is ARy))
                {
                    column = ((ColumnRef)(object)comparison.S()).S();
                    Condition operand = comparison.P();
                    if (operand.VG())
                    {
                        value = operand.Vk().L((string)null);
                    }
                }
                else if ((object)comparison.P() is ColumnRef && !((object)comparison.S() is ARy))
                {
                    column = ((ColumnRef)(object)comparison.P()).S();
                    Condition operand = comparison.S();
                    if (operand.VG())
                    {
                        value = operand.Vk().L((string)null);
                    }
                }
                else if ((object)comparison.S() is ColumnRef && (object)comparison.P() is ARy)
                {
                    column = ((ColumnRef)(object)comparison.S()).S();
                    ItemList<string> values = new ItemList<string>();
                    DbTypeConverter.y((Condition)comparison, values, column, -1);
                    if (values.sC() == 1)
                    {
                        value = values.tk(0);
                    }
                }

                // In collecting mode, a comparison with no recognisable column is skipped. Several
                // comparisons on the same column each call D with the same lower-cased key.
                if (mappings != null)
                {
                    if (column != null)
                    {
                        ColumnMapping mapping = new ColumnMapping();
                        mapping.SetColumnName(column);
                        mapping.SetKey(value);
                        mapping.SetComparison(mode);
                        mappings.D(column.ToLower(), mapping);
                    }
                }
                else if (mode == ExecutionMode.In && ImportHelpers.Cr(column, columnName))
                {
                    if (limit > 0)
                    {
                        // columnValue is inserted inside the parentheses exactly as given, so it
                        // must already be formatted as a list. For example, column x with value
                        // "'1','2'" gives "... where [x] IN ('1','2')", and the node from
                        // .D().VV() of the parsed result replaces the original comparison.
                        return SqlParser.h("select * from t where [" + columnName + "] IN (" + columnValue + ")").D().VV();
                    }
                    // Single quotes are doubled before the value is wrapped in quotes. For
                    // example, O'Brien becomes [x]='O''Brien'.
                    string quotedValue = columnValue == null ? null : columnValue.Replace("'", "''");
                    return SqlParser.h("select * from t where [" + columnName + "]='" + quotedValue + "'").D().VV();
                }
            }
            return base.dt(node);
        }
    }

    /// <summary>
    /// Holds table, schema, filter, sort and criteria for one query. Only filter and sort have
    /// setters in this class.
    /// </summary>
    internal class QueryContext
    {
        private string table;
        private string schema;
        private string filter;
        private string sort;
        private ProviderEventArgs criteria;

        public string GetTable()
        {
            return table;
        }

        public string GetSchema()
        {
            return schema;
        }

        public string GetFilter()
        {
            return filter;
        }

        public void SetFilter(string value)
        {
            filter = value;
        }

        public string GetSort()
        {
            return sort;
        }

        public void SetSort(string value)
        {
            sort = value;
        }

        public ProviderEventArgs GetCriteria()
        {
            return criteria;
        }
    }

    /// <summary>
    /// Execute calls ConfigureRequest and then BuildRequest. ConfigureRequest fixes the path "/"
    /// and the verb "get" and reads the "rows@next" setting and the "PageProvider" object.
    /// BuildRequest lets the subclass Initialize, copies e, dzf and w into N, and passes everything
    /// to S with this object as the record processor.
    /// </summary>
    internal abstract class PagedReadOperation : NKZ, IRestTask, NOq, IRecordProcessor
    {
        protected internal string Endpoint;
        protected internal PageProvider PageProvider;
        /// <summary>
        /// RowCount is incremented once per processed row and is never reset in this class.
        /// </summary>
        protected internal int RowCount = 0;

        protected PagedReadOperation()
        {
        }

        public abstract void Initialize();

        public virtual void Execute(ImportRequest request)
        {
            ConfigureRequest(request);
            BuildRequest();
        }

        public virtual void ConfigureRequest(ImportRequest request)
        {
            Bk(request);
            dzf = "/";
            base.w = "get";
            Endpoint = dzd.pq("rows@next");
            PageProvider = (PageProvider)u.Wl("PageProvider");
        }

        public virtual void BuildRequest()
        {
            // Initialize runs before N is filled, so any change a subclass makes to e, dzf or w
            // there is what N receives.
            Initialize();
            N.my(e);
            N.K(dzf);
            N.P(base.w);
            this.S((IRestTask)dzg, dzd, (IRecordProcessor)this, N);
        }

        public string GetCursorToken()
        {
            return null;
        }

        /// <summary>
        /// RowCount is incremented before any hook runs, so the hooks see a count that already
        /// includes the current row.
        /// </summary>
        public virtual void ProcessRow(ImportRecord row)
        {
            RowCount++;
            OnRowBody(row);
            OnRowStart(row);
            OnRowEnd(row);
        }

        public virtual void OnRowStart(ImportRecord row)
        {
        }

        public virtual void OnRowBody(ImportRecord row)
        {
        }

        /// <summary>
        /// The default calls u.Bt(), so an override that does not call base drops that call for
        /// every row.
        /// </summary>
        public virtual void OnRowEnd(ImportRecord row)
        {
            u.Bt();
        }
    }

    /// <summary>
    /// Handles a "post" request in two paths. When ResolveSource finds a source, BuildRequest
    /// resolves Target and passes the looked-up record to InsertRecord. Otherwise it calls
    /// Initialize instead. After the optional send through S, the result is reported through
    /// DbTypeConverter.rf when Target is set, or otherwise through RecordsExecutor.
    /// </summary>
    internal abstract class InsertOperation : NKZ, IRecordProcessor, IRestTask, NOb
    {
        /// <summary>
        /// Because this lock object is static, rf calls from all InsertOperation instances are
        /// serialised against each other, not just calls within one instance.
        /// </summary>
        private static object syncRoot = new object();

        protected internal IDataSource Target;
        protected internal string TargetName;
        protected internal RecordList<ImportRecord> Rows = new RecordList<ImportRecord>();
        protected internal ProcedureInfo[] Keys = null;
        /// <summary>
        /// IsKeyed only matters on the last branch of BuildRequest, where there is no Target and B
        /// is empty, and it produces an affected count of 1.
        /// </summary>
        protected internal bool IsKeyed = false;

        protected InsertOperation()
        {
        }

        public abstract void Initialize();

        public virtual void Execute(ImportRequest request)
        {
            ConfigureRequest(request);
            this.BuildRequest();
        }

        public virtual void ConfigureRequest(ImportRequest request)
        {
            Bk(request);
            dzf = "/";
            base.w = "post";
        }

        public virtual void BuildRequest()
        {
            ConnectionProperty source = ResolveSource(base.D);
            if (source != null)
            {
                TargetName = source.m();
                Target = dzc.MJ();
                TD record;
                try
                {
                    // When ImportHelpers.dG accepts TargetName, null is passed to InsertRecord and
                    // no lookup is made on Target.
                    record = ImportHelpers.dG(TargetName) ? null : Target.O(ColumnSpec2.w(TargetName).L());
                }
                catch (Exception ex)
                {
                    // A failure while resolving the record is rethrown as CryptoException built
                    // from NgO.m(ex).
                    throw new CryptoException(NgO.m(ex));
                }
                InsertRecord(record);
            }
            else
            {
                // Initialize runs only when there is no source, so a subclass that needs set-up in
                // the source path must do it in InsertRecord.
                Initialize();
            }
            // The request goes through S only when dzg is non-null. The result reporting below
            // runs whether or not it was sent.
            if (dzg != null)
            {
                N.my(e);
                N.K(dzf);
                N.P(base.w);
                this.S((IRestTask)dzg, dzd, (IRecordProcessor)this, N);
            }
            if (Target != null)
            {
                lock (syncRoot)
                {
                    DbTypeConverter.rf(Keys, Target, Rows);
                }
            }
            else if (B.sC() > 0)
            {
                RecordsExecutor.EmitAffectedCount(u, B.sC());
                RecordsExecutor.EmitRows(u, B);
            }
            else if (IsKeyed)
            {
                RecordsExecutor.EmitAffectedCount(u, 1);
            }
        }

        /// <summary>
        /// Returns parser.lw().K() only when parser.w() is an ARZ, and null otherwise. A null
        /// result selects the Initialize path in BuildRequest.
        /// </summary>
        public virtual ConnectionProperty ResolveSource(SqlParser parser)
        {
            ConnectionProperty target = parser.w();
            if ((object)target is ARZ)
            {
                return parser.lw().K();
            }
            return null;
        }

        /// <summary>
        /// Both insert hooks throw unless overridden. A subclass that handles sources must override
        /// InsertRecord, and it must override InsertRow when rows arrive while Target is set.
        /// </summary>
        public virtual void InsertRecord(TD record)
        {
            throw new ImportException("Generic Insert", "You must override this method.");
        }

        public virtual void InsertRow(ImportRecord row)
        {
            throw new ImportException("Generic Insert", "You must override this method.");
        }

        /// <summary>
        /// Rows reach InsertRow only when BuildRequest set Target. Otherwise they go to
        /// OnRowSkipped, which by default only calls u.Bt().
        /// </summary>
        public virtual void ProcessRow(ImportRecord row)
        {
            if (Target != null)
            {
                InsertRow(row);
            }
            else
            {
                OnRowSkipped(row);
            }
        }

        public virtual void OnRowSkipped(ImportRecord row)
        {
            u.Bt();
        }

        public string GetCursorToken()
        {
            return null;
        }
    }

    /// <summary>
    /// A "get" operation whose ApplyPaging either configures an ADq page provider and stops, or
    /// fills the paging settings, column attributes and transform settings in N before the request
    /// is sent. ConfigureRequest must run before BuildRequest, because ApplyPaging reads NextToken,
    /// Cursor, PageSize and IsPaged.
    /// </summary>
    internal abstract class PagedOperationBase : NKZ, IRestTask, IRecordProcessor, NOq
    {
        protected internal string NextToken;
        protected internal PageProvider PageProvider;
        protected internal int PageSize;
        protected internal int Timeout;
        protected internal string Cursor;
        protected internal ProviderEventArgs Sort = null;
        protected internal ProviderEventArgs Criteria = new ProviderEventArgs();
        protected internal int RowCount = 0;
        protected internal bool IsPaged = false;
        /// <summary>
        /// IsFirstPage is cleared only on the ApplyPaging branch that configures the ADq provider
        /// and returns early, and BuildRequest then skips the call to S.
        /// </summary>
        protected internal bool IsFirstPage = true;

        protected PagedOperationBase()
        {
        }

        public abstract void Initialize();

        public virtual void Execute(ImportRequest request)
        {
            ConfigureRequest(request);
            BuildRequest();
        }

        public virtual void ConfigureRequest(ImportRequest request)
        {
            Bk(request);
            dzf = "/";
            base.w = "get";
            NextToken = dzd.pq("rows@next");
            PageProvider = (PageProvider)request.Wl("PageProvider");
            // The same result, with 500 as the second argument to Cq, is assigned to both PageSize
            // and Timeout.
            PageSize = Timeout = ImportHelpers.Cq(dzd.pq("PageSize"), 500);
            // Paging through the provider needs both an ADq provider and IsPagingEnabled() to
            // return true, and a subclass can switch it off by overriding the latter.
            IsPaged = (object)PageProvider is ADq && IsPagingEnabled();
        }

        public virtual void BuildRequest()
        {
            ApplyPaging();
            if (IsFirstPage)
            {
                this.S((IRestTask)dzg, dzd, (IRecordProcessor)this, N);
            }
        }

        /// <summary>
        /// Has three paths. Paged with dG(NextToken) true configures the provider with Timeout and
        /// Cq(Cursor, 0), calls qk and returns before N is touched. Paged otherwise derives Cursor
        /// from NextToken through ADq.K and dN. Not paged sets Cursor through Ce, with "0" as the
        /// innermost fallback. After the last two paths, base.g receives PageSize and Cursor,
        /// Initialize runs, and the columns and settings are written into N.
        /// </summary>
        protected internal virtual void ApplyPaging()
        {
            if (IsPaged)
            {
                if (ImportHelpers.dG(NextToken))
                {
                    ((ADq)(object)PageProvider).v(Timeout);
                    ((ADq)(object)PageProvider).g(ImportHelpers.Cq(Cursor, 0));
                    PageProvider.qk("foo");
                    IsFirstPage = false;
                    return;
                }
                Cursor = ImportHelpers.dN(ADq.K(NextToken, new int[1]));
            }
            else
            {
                Cursor = ImportHelpers.Ce(NextToken, ImportHelpers.Ce(Cursor, "0"));
            }
            if (base.g != null)
            {
                base.g.Yd(PageSize);
                base.g.Yl(Cursor);
                base.g.b();
            }
            Initialize();
            // For example, with dzf "/" and a column whose other:aggregate is "sum", N.R receives
            // the column's K() and "/sum".
            string prefix = ImportHelpers.dG(dzf) ? "" : dzf;
            for (int index = 0; index < dze.e(); index++)
            {
                ProcedureInfo column = dze.P(index);
                if (!ImportHelpers.dG(column.NV("other:aggregate")))
                {
                    string aggregate = prefix + column.NV("other:aggregate");
                    N.R(column.K(), aggregate);
                }
                string path = column.NV("other:delimitedxpath");
                if (!ImportHelpers.dG(path))
                {
                    N.P(column.K(), path);
                }
                // OnColumn is called after both attributes of that column have been written to N,
                // so an override sees them already registered.
                OnColumn(column);
            }
            // For each mapping in base.g.j() with a non-null column whose other:mirror is accepted
            // by CN (false as fallback), the mapping's GetAlias() value is stored in dzd under the
            // lower-cased column K().
            if (base.g != null)
            {
                KeyEnumerator keys = base.g.j().kt();
                while (keys.If())
                {
                    ColumnMapping mapping = base.g.j().m((string)keys.Iq());
                    if (mapping.GetColumn() != null && ImportHelpers.CN(mapping.GetColumn().NV("other:mirror"), false))
                    {
                        dzd.tY(mapping.GetColumn().K().ToLower(), mapping.GetAlias());
                    }
                }
            }
            // Both transform settings are written on every path that reaches this point, and the
            // table name is taken from p.
            dzd.tY("usetransformsink", "true");
            dzd.tY("transform:tableName", p);
            N.my(base.e);
            N.K(dzf);
            N.P(base.w);
        }

        public virtual void OnColumn(ProcedureInfo column)
        {
        }

        public virtual bool IsPagingEnabled()
        {
            return true;
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnRowBegin(ImportRecord row)
        {
        }

        public virtual void OnRowHeader(ImportRecord row)
        {
        }

        public virtual void OnRowBody(ImportRecord row)
        {
            u.Bt();
        }

        /// <summary>
        /// Sort is captured from the first row only, while it is still null, and later rows leave
        /// it unchanged. The hooks then run in the order header, begin, body.
        /// </summary>
        public virtual void ProcessRow(ImportRecord row)
        {
            RowCount++;
            if (Sort == null)
            {
                Sort = (ProviderEventArgs)(object)row.Bk();
            }
            OnRowHeader(row);
            OnRowBegin(row);
            OnRowBody(row);
        }

        public string GetCursorToken()
        {
            return null;
        }
    }

    /// <summary>
    /// Keeps an AgA iterator in the "StateStore" context store under "ITERATOR", so successive
    /// BuildRequest calls continue reading from the same source. A call with no usable iterator
    /// runs ApplyPaging, creates and configures a new one and stores it. Each call then reads at
    /// most PageLimit pages.
    /// </summary>
    internal abstract class PagedIteratorOperation : PagedOperationBase
    {
        protected internal IRestTask Target;
        protected internal AgA Iterator;
        protected internal int PageLimit;

        protected PagedIteratorOperation()
        {
        }

        public override void BuildRequest()
        {
            PageLimit = ImportHelpers.Cq(dzd.pq("PageSize"), 1000);
            ContextStore store = (ContextStore)u.Wl("StateStore");
            // A stored iterator is probed with S.Bp(). A RequestException discards it so a new one
            // is built. Any other ImportException ends the call when dG accepts u.WG("rows@next"),
            // and otherwise the stored iterator is still used. Exceptions that are not
            // ImportException propagate.
            this.Iterator = (AgA)(object)store.rJ("ITERATOR");
            if (this.Iterator != null)
            {
                try
                {
                    this.Iterator.S.Bp();
                }
                catch (ImportException ex)
                {
                    if ((object)ex is RequestException)
                    {
                        this.Iterator = null;
                    }
                    else if (ImportHelpers.dG(u.WG("rows@next")))
                    {
                        return;
                    }
                }
            }
            // A usable stored iterator is read directly, without running ApplyPaging or touching N
            // again.
            if (this.Iterator != null)
            {
                ReadPages(store);
                return;
            }
            // ApplyPaging runs before N is stored as "OpSettings" and before u.to is called, so N
            // already holds the paging and column settings by then.
            ApplyPaging();
            if (Target == null)
            {
                Target = dzg;
            }
            this.Iterator = new AgA();
            u.tM("OpSettings", N);
            this.Iterator.S = u.to(Target, dzd);
            // The timeout has 300 as its fallback argument. px receives five times PageLimit, so a
            // PageLimit of 1000 gives 5000.
            int timeout = ImportHelpers.Cq(dzd.pq("Timeout"), 300);
            this.Iterator.S.pk(timeout);
            this.Iterator.S.px(PageLimit * 5);
            this.Iterator.S.pG(1);
            // The iterator is stored before reading starts, so a later call finds it even if this
            // call reads only part of the pages.
            store.dI("ITERATOR", this.Iterator);
            ReadPages(store);
        }

        /// <summary>
        /// An ImportException removes the stored iterator before it is rethrown, so the next call
        /// starts fresh. Other exceptions leave it in the store.
        /// </summary>
        private void ReadPages(ContextStore store)
        {
            try
            {
                this.ReadAllPages();
            }
            catch (ImportException)
            {
                store.rz("ITERATOR");
                throw;
            }
        }

        /// <summary>
        /// Calls pV once per page while Bp() is true and fewer than PageLimit pages have been read.
        /// With PageLimit 1000, at most 1000 pages are read per call, and the rest are left for the
        /// next call through the stored iterator.
        /// </summary>
        public virtual void ReadAllPages()
        {
            int count = 0;
            while (this.Iterator.S.Bp() && count < PageLimit)
            {
                this.Iterator.S.pV(u);
                count++;
            }
        }
    }

    /// <summary>
    /// Converts a condition tree into a textual filter clause, using Table to resolve fields and
    /// values. Parts it cannot express are recorded in failures instead of raising an error.
    /// </summary>
    internal class FilterExpressionBuilder
    {
        protected internal readonly SettingValue Table;
        private readonly Condition filter;
        /// <summary>
        /// Each unsupported comparison or node type adds one entry with kind hNl.Unsupported.
        /// </summary>
        private ItemList<NOl> failures;

        /// <summary>
        /// With AND, whichever sides produced text are kept, so "a = 1 AND &lt;unsupported&gt;"
        /// gives "(a = 1)". With OR, both sides must produce text, otherwise the whole OR becomes
        /// null. Any other logic operator gives null. Returning null discards the "(" already
        /// appended, and an empty buffer also yields null.
        /// </summary>
        protected internal virtual string BuildClause(Condition condition, bool negate)
        {
            CharBuffer sb = new CharBuffer();
            if ((object)condition is CompoundCondition)
            {
                CompoundCondition compound = (CompoundCondition)(object)condition;
                sb.pI("(");
                string left = this.BuildClause(compound.m(), negate);
                string right = this.BuildClause(compound.j(), negate);
                AZI logicOp = compound.i();
                if (logicOp == AZI.And)
                {
                    if (left == null && right == null)
                    {
                        return null;
                    }
                    if (left == null)
                    {
                        sb.pI(right);
                    }
                    else if (right == null)
                    {
                        sb.pI(left);
                    }
                    else
                    {
                        sb.pI(left).pI(" AND ").pI(right);
                    }
                }
                else if (logicOp == AZI.Or)
                {
                    if (left == null || right == null)
                    {
                        return null;
                    }
                    sb.pI(left).pI(" OR ").pI(right);
                }
                else
                {
                    return null;
                }
                sb.pI(")");
            }
            else if ((object)condition is NegatedCondition)
            {
                // The negate flag passes down only to the comparison operators. It is not used to
                // change AND or OR here.
                string inner = this.BuildClause(((NegatedCondition)(object)condition).O(), true);
                if (inner != null)
                {
                    sb.pI(inner);
                }
            }
            else if ((object)condition is ComparisonCondition)
            {
                CharBuffer comparison = this.BuildComparison((ComparisonCondition)(object)condition, negate);
                if (comparison != null)
                {
                    sb.pI(comparison);
                }
                else
                {
                    failures.Add(new NOl(condition, hNl.Unsupported));
                }
            }
            else
            {
                failures.Add(new NOl(condition, hNl.Unsupported));
            }
            return sb.y() == 0 ? null : sb.ToString();
        }

        /// <summary>
        /// Produces text only when GetOperatorText knows the mode and DbTypeConverter.m fills both
        /// items from Table. The field is written under its other:internalname attribute. For
        /// example, a Greater comparison on a field named "priority" with unquoted value 2 gives
        /// "priority &gt; 2". IsNull gives "priority IS NULL" with no value appended.
        /// </summary>
        protected internal virtual CharBuffer BuildComparison(ComparisonCondition filter, bool negate)
        {
            CharBuffer sb = new CharBuffer();
            ExecutionMode filterType = filter.e();
            string op = GetOperatorText(filterType, negate);
            ZI fieldItem = new ZI();
            ZI valueItem = new ZI();
            if (!(op == null || !DbTypeConverter.m(filter, (ZF)fieldItem, (ZF)valueItem, Table, filterType, "")))
            {
                string fieldName = fieldItem.Cl().NV("other:internalname");
                string valueText = BuildValueList(valueItem, fieldItem.Cl());
                sb.pI(fieldName).pI(" ").pI(op);
                if (filterType != ExecutionMode.IsNull && filterType != ExecutionMode.IsNotNull)
                {
                    sb.pI(" ").pI(valueText);
                }
            }
            return sb.y() == 0 ? null : sb;
        }

        /// <summary>
        /// Writes a single value when CH() is null, and otherwise a parenthesised, comma-separated
        /// list. When the column type is quoted, single quotes inside each value are doubled and
        /// the value is wrapped in quotes, so O'Neil and Smith become ('O''Neil','Smith'). Values
        /// of numeric columns go through EscapeName first.
        /// </summary>
        protected internal virtual string BuildValueList(ZI value, ProcedureInfo col)
        {
            CharBuffer sb = new CharBuffer();
            ItemList<string> values = value.CH();
            bool isSingleQuoted = IsQuotedType(col);
            bool isNumeric = IsNumericType(col);
            string segment;
            if (values == null)
            {
                segment = isNumeric ? EscapeName(value.CB()) : value.CB();
                if (isSingleQuoted && segment != null)
                {
                    segment = segment.Replace("'", "''");
                }
                sb.pI(isSingleQuoted ? "'" : "").pI(segment).pI(isSingleQuoted ? "'" : "");
            }
            else
            {
                sb.pI("(");
                for (int i = 0; i < values.sC(); i++)
                {
                    segment = isNumeric ? EscapeName(values.tk(i)) : values.tk(i);
                    if (isSingleQuoted && segment != null)
                    {
                        segment = segment.Replace("'", "''");
                    }
                    if (i != 0)
                    {
                        sb.pI(",");
                    }
                    sb.pI(isSingleQuoted ? "'" : "").pI(segment).pI(isSingleQuoted ? "'" : "");
                }
                sb.pI(")");
            }
            return sb.ToString();
        }

        /// <summary>
        /// An ImportException gives null, but other exceptions propagate to the caller.
        /// </summary>
        public override string ToString()
        {
            try
            {
                return this.BuildClause(filter, false);
            }
            catch (ImportException)
            {
                return null;
            }
        }

        /// <summary>
        /// negate returns the complementary operator, so Less with negate gives "&gt;=" and In
        /// gives "NOT IN". Any other mode gives null, which makes BuildComparison return null and
        /// record a failure.
        /// </summary>
        protected internal static string GetOperatorText(ExecutionMode type, bool negate)
        {
            if (type == ExecutionMode.Equal)
            {
                return negate ? "<>" : "=";
            }
            if (type == ExecutionMode.NotEqual)
            {
                return negate ? "=" : "<>";
            }
            if (type == ExecutionMode.LessOrEqual)
            {
                return negate ? ">" : "<=";
            }
            if (type == ExecutionMode.Less)
            {
                return negate ? ">=" : "<";
            }
            if (type == ExecutionMode.GreaterOrEqual)
            {
                return negate ? "<" : ">=";
            }
            if (type == ExecutionMode.Greater)
            {
                return negate ? "<=" : ">";
            }
            if (type == ExecutionMode.IsNull)
            {
                return negate ? "IS NOT NULL" : "IS NULL";
            }
            if (type == ExecutionMode.IsNotNull)
            {
                return negate ? "IS NULL" : "IS NOT NULL";
            }
            if (type == ExecutionMode.In)
            {
                return negate ? "NOT IN" : "IN";
            }
            if (type == ExecutionMode.NotIn)
            {
                return negate ? "IN" : "NOT IN";
            }
            return null;
        }

        /// <summary>
        /// Compares col.T() against three codes, and both codes tested in IsNumericType are among
        /// them, so values of numeric columns are quoted as well.
        /// </summary>
        protected internal static bool IsQuotedType(ProcedureInfo col)
        {
            return col.T() == 16 || col.T() == 6 || col.T() == 5;
        }

        /// <summary>
        /// Returns the result of qx("") on the object returned by EvdeFenDateTime.U(text, false,
        /// true).
        /// </summary>
        protected internal static string EscapeName(string text)
        {
            EvdeFenDateTime date = EvdeFenDateTime.U(text, false, true);
            return date.qx("");
        }

        protected internal static bool IsNumericType(ProcedureInfo col)
        {
            return col.T() == 5 || col.T() == 6;
        }
    }
}
