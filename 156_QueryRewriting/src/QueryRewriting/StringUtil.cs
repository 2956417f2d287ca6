/*
 * Groups query-engine helpers: case-insensitive name tests, counting and lag/offset aggregate
 * states, an in-memory row reader over expression lists, hopping and tumbling window functions,
 * and query tracers. Window functions check their arguments when created and again when built.
 * They then hand out a chain of HoppingWindowState objects, starting a new one each time the
 * newest reaches hop rows and linking it to the older windows that are still open. SqlTraceWriter
 * keeps a chain of TraceOperation nodes: each Begin call pushes a child of the current node and
 * EndOperation pops back to its parent, with all output to standard output serialized through one
 * static lock. CompositeTraceWriter forwards each tracer call to a QueryTraceWriter and, when one
 * is set, to a SqlTraceWriter, while NullTraceWriter ignores every call.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
    internal class StringUtil
    {
        /// <summary>
        /// Culture-sensitive, case-insensitive ordering through string.Compare with ignoreCase
        /// true. Per the framework, null sorts before any string and two nulls compare equal, so no
        /// null check is needed here.
        /// </summary>
        public static int CompareIgnoreCase(string first, string second)
        {
            int result = string.Compare(first, second, true);

            return result;
        }

        /// <summary>
        /// Same ordering as CompareIgnoreCase, but with case significant.
        /// </summary>
        public static int CompareCaseSensitive(string first, string second)
        {
            int result = string.Compare(first, second, false);

            return result;
        }

        /// <summary>
        /// Every name test in these classes goes through here, so names match in any letter case,
        /// e.g. "hoppingwindow" equals "HoppingWindow", and two null names count as equal.
        /// </summary>
        public static bool NamesEqual(string first, string second)
        {
            bool result = CompareIgnoreCase(first, second) == 0;

            return result;
        }

        public static bool IsNullOrEmpty(string value)
        {
            bool result = value == null || value.Length == 0;

            return result;
        }

        /// <summary>
        /// True only when the query has neither a nested source nor a parent.
        /// </summary>
        public static bool IsInternalTable(SelectQuery query)
        {
            bool result = !query.HasNestedSource() && !query.HasParent();

            return result;
        }

        public static bool ContainsName(string[] names, string name)
        {
            bool result = ContainsNameWithCase(names, name, true);

            return result;
        }

        /// <summary>
        /// Linear scan that returns at the first match; a null array or a null name is never a
        /// match.
        /// </summary>
        public static bool ContainsNameWithCase(string[] names, string name, bool ignoreCase)
        {
            if (names == null || name == null)
            {
                return false;
            }

            foreach (string candidate in names)
            {
                // && binds tighter than ||, so only one half applies per call. In the
                // case-sensitive half the null guard skips null entries; in the case-insensitive
                // half a null entry simply fails to equal the non-null name.
                bool match = ignoreCase && NamesEqual(candidate, name) || !ignoreCase && candidate != null && candidate.Equals(name);

                if (match)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A column counts as pseudo when either of its two resolved flags reads "true" in any
        /// letter case, e.g. "TRUE"; a null column is never pseudo.
        /// </summary>
        public static bool IsPseudoColumn(ColumnInfo2 column)
        {
            bool result = column != null && (NamesEqual(column.ResolveText("IsPseudoColumn"), "true") || NamesEqual(column.ResolveText("IsVirtualPseudoColumn"), "true"));

            return result;
        }

        public StringUtil() { }
    }
}

namespace QueryRewriting
{
    /// <summary>
    /// Counts rows through Increment, but holds back rows whose state is zero until a row with a
    /// nonzero state arrives.
    /// </summary>
    internal class CountAggregate : AggregateState
    {
        /// <summary>
        /// Number of zero-state rows seen since the last nonzero row or restart that have not yet
        /// been passed to Increment.
        /// </summary>
        private int pendingCount = 0;

        /// <summary>
        /// Starts the base held object as a boxed long zero.
        /// </summary>
        public CountAggregate()
            : base((object)0L)
        { }

        /// <summary>
        /// The clone carries over the pending count, so a copied aggregate still owes the held-back
        /// increments.
        /// </summary>
        protected override AggregateState CloneEmpty()
        {
            CountAggregate copy = new CountAggregate();

            copy.pendingCount = this.pendingCount;

            AggregateState result = copy;

            return result;
        }

        protected override void ResetState()
        {
            this.pendingCount = 0;
        }

        /// <summary>
        /// Trace: states 0, 0, 5 give three Increment calls on the third row, one for the row and
        /// two for the pending rows. States 5, 0 give one call and leave one row pending. Passing
        /// restart discards pending rows before the current row is weighed.
        /// </summary>
        public virtual void Accumulate(int state, bool restart, IWriterCursor cursor)
        {
            if (restart)
            {
                this.pendingCount = 0;
            }

            if (state != 0)
            {
                Increment();

                while (this.pendingCount > 0)
                {
                    Increment();

                    this.pendingCount--;
                }
            }
            else
            {
                this.pendingCount++;
            }
        }

        /// <summary>
        /// Empty override, so assigned values are dropped; the held value comes only from
        /// GetCounter.
        /// </summary>
        public override void SetHeldObject(object value)
        {
        }

        public override object GetHeldObject()
        {
            object result = GetCounter();

            return result;
        }
    }
}

namespace QueryRewriting
{
    /// <summary>
    /// Counting variant that increments at once for each nonzero state and never holds rows back.
    /// </summary>
    internal class PersistentCountAggregate : CountAggregate
    {
        /// <summary>
        /// Returns a fresh instance without copying any state, unlike CountAggregate's clone.
        /// </summary>
        protected override AggregateState CloneEmpty()
        {
            PersistentCountAggregate copy = new PersistentCountAggregate();

            AggregateState result = copy;

            return result;
        }

        /// <summary>
        /// Does nothing; this class's Accumulate keeps no pending count to clear.
        /// </summary>
        protected override void ResetState()
        {
        }

        /// <summary>
        /// restart and cursor are ignored, and zero states are not counted at all.
        /// </summary>
        public override void Accumulate(int state, bool restart, IWriterCursor cursor)
        {
            if (state != 0)
            {
                Increment();
            }
        }

        public PersistentCountAggregate() { }
    }
}

namespace QueryRewriting
{
    internal sealed class SimpleCountAggregate : PersistentCountAggregate
    {
        protected override AggregateState CloneEmpty()
        {
            AggregateState result = new SimpleCountAggregate();

            return result;
        }

        /// <summary>
        /// Increments on every call, whatever the state or restart flag.
        /// </summary>
        public override void Accumulate(int state, bool restart, IWriterCursor cursor)
        {
            Increment();
        }
    }
}

namespace QueryRewriting
{
    /// <summary>
    /// Per-row shifted value for lag and offset lookups: each shift sets the held object to an
    /// earlier input, or to a default, and records the current input.
    /// </summary>
    internal sealed class LagLeadBuffer : AggregateState
    {
        /// <summary>
        /// FIFO of the most recent inputs, used only by ShiftWithLag.
        /// </summary>
        private Queue<object> lagQueue = new Queue<object>();

        /// <summary>
        /// Inputs recorded by ShiftWithOffset, in arrival order.
        /// </summary>
        private ResultList<object> history = new ResultList<object>();

        public LagLeadBuffer(object initial)
            : base(initial)
        {
        }

        /// <summary>
        /// Keeps a sliding window of earlier values in lagQueue. Trace with offset 2 and inputs a,
        /// b, c: the first two calls hold defaultValue while the queue fills to two, and the third
        /// dequeues and holds a, then enqueues c. The offset must stay the same across calls
        /// because the queue size is tested for equality with it. Offset zero holds the current
        /// value and leaves the queue untouched.
        /// </summary>
        public void ShiftWithLag(object value, int offset, object defaultValue)
        {
            if (offset == 0)
            {
                this.SetHeldObject(value);
            }
            else
            {
                if (this.lagQueue.Count == offset)
                {
                    this.SetHeldObject(this.lagQueue.Dequeue());
                }
                else
                {
                    this.SetHeldObject(defaultValue);
                }

                this.lagQueue.Enqueue(value);
            }
        }

        /// <summary>
        /// Looks back into the history list by index instead of a queue. The index is ra() minus
        /// offset, and an index below zero or not below ra() holds defaultValue. The current value
        /// is appended only after the lookup, so this same call cannot read it.
        /// </summary>
        public void ShiftWithOffset(object value, int offset, object defaultValue)
        {
            int index = this.history.ra() - offset;

            bool outOfRange = index < 0 || !(index < this.history.ra());

            if (!outOfRange)
            {
                this.SetHeldObject(this.history.LB(index));
            }
            else
            {
                this.SetHeldObject(defaultValue);
            }

            this.history.Add(value);
        }

        /// <summary>
        /// The copy keeps the current held object but shares this instance's queue and history
        /// objects instead of new ones, so later shifts or a ResetState on either instance affect
        /// both.
        /// </summary>
        protected override AggregateState CloneEmpty()
        {
            LagLeadBuffer copy = new LagLeadBuffer(this.GetHeldObject());

            copy.lagQueue = this.lagQueue;

            copy.history = this.history;

            AggregateState result = copy;

            return result;
        }

        /// <summary>
        /// Empties both buffers; the held object keeps its last value.
        /// </summary>
        protected override void ResetState()
        {
            this.lagQueue.Clear();

            this.history.Clear();
        }
    }
}

namespace QueryRewriting
{
    /// <summary>
    /// Presents rows built from expression lists as a forward-only item collection: IsReadOnly
    /// moves to the next row, GetItemAt reads one column of the current row, and ContainsIndex(-1)
    /// rewinds.
    /// </summary>
    internal class ResultSetReader : IItemCollection
    {
        /// <summary>
        /// One object array per input row, in input order.
        /// </summary>
        private ResultList<object[]> rows;

        private readonly ExpressionList<Expression> columnNames;

        /// <summary>
        /// Column descriptors, created from the first row only; later rows reuse them for
        /// conversion.
        /// </summary>
        private ColumnInfo2[] columns;

        private readonly ValueConverter3 converter;

        /// <summary>
        /// Current row index. -1 means before the first row, so IsReadOnly must be called before
        /// any value is read.
        /// </summary>
        private int position = -1;

        /// <summary>
        /// names supplies column names by position. A null list is replaced by an empty one, so
        /// every column then falls back to a generated name.
        /// </summary>
        private ResultSetReader(ExpressionList<Expression> names, ExpressionList<Expression> values)
        {
            converter = new ValueConverter3();

            columnNames = names != null ? names : new ExpressionList<Expression>();

            this.LoadRows(values);
        }

        /// <summary>
        /// Each row is either an ArgumentHolder with one expression per column or a single
        /// expression that forms a one-column row. A null row adds a null entry to rows.
        /// </summary>
        private void LoadRows(ExpressionList<Expression> rowExpressions)
        {
            int rowCount = rowExpressions.l();

            this.rows = new ResultList<object[]>(rowCount);

            for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
            {
                Expression row = rowExpressions.t(rowIndex);

                object[] values = null;

                object raw;

                string name;

                if ((object)row is ArgumentHolder)
                {
                    ArgumentHolder holder = (ArgumentHolder)(object)row;

                    Expression[] items = holder.X();

                    values = new object[items.Length];

                    // The first row fixes the column count and types. A column's name comes from
                    // columnNames at the same position when there is one, else "Column" plus the
                    // position, e.g. "Column2".
                    if (rowIndex == 0)
                    {
                        columns = new ColumnInfo2[items.Length];
                    }

                    for (int column = 0; column < items.Length; column++)
                    {
                        if (rowIndex == 0)
                        {
                            int type = items[column].Ta().I();

                            name = "Column" + column;

                            if (column < columnNames.l())
                            {
                                name = ((ColumnReference)(object)columnNames.t(column)).F();
                            }

                            columns[column] = ColumnInfo3.FromDescriptor(column, null, null, name, name, new ColumnInfo2(name, type, column));
                        }

                        raw = items[column].Ta().k();

                        // If conversion throws, the exception does not propagate and that value
                        // stays null.
                        try
                        {
                            values[column] = converter.ConvertWithDefault(raw, columns[column].m(), columns[column].U(), "");
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else if (row != null)
                {
                    if (rowIndex == 0)
                    {
                        name = "Column0";

                        if (columnNames.l() > 0)
                        {
                            name = ((ColumnReference)(object)columnNames.t(0)).F();
                        }

                        columns = new ColumnInfo2[] { ColumnInfo3.FromDescriptor(0, null, null, name, name, new ColumnInfo2(name, row.Ta().I(), 0)) };
                    }

                    values = new object[1];

                    raw = row.Ta().k();

                    try
                    {
                        values[0] = converter.ConvertWithDefault(raw, columns[0].m(), columns[0].U(), "");
                    }
                    catch (Exception)
                    {
                    }
                }

                this.rows.Add(values);
            }
        }

        /// <summary>
        /// Secondary columns become the column names, and primary columns become the row
        /// expressions.
        /// </summary>
        public static IItemCollection Create(TableSource2 source)
        {
            IItemCollection result = new ResultSetReader(source.GetSecondaryColumns(), source.GetPrimaryColumns());

            return result;
        }

        /// <summary>
        /// Reports non-empty regardless of how many rows were loaded.
        /// </summary>
        public bool IsEmpty()
        {
            bool result = false;

            return result;
        }

        /// <summary>
        /// Acts as the cursor step: it advances position and returns whether the new position is
        /// below ra(). The row loop in SqlTraceWriter.WriteResults calls it once per row.
        /// </summary>
        public bool IsReadOnly()
        {
            position++;

            bool result = position < this.rows.ra();

            return result;
        }

        /// <summary>
        /// Only -1 is accepted. It rewinds so that the next IsReadOnly call moves to the first row.
        /// Any other index returns false and leaves position alone.
        /// </summary>
        public bool ContainsIndex(int index)
        {
            bool result;

            if (index == -1)
            {
                position = -1;

                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }

        public void ClearItems()
        {
        }

        public ColumnInfo2[] GetAllItems()
        {
            ColumnInfo2[] result = columns;

            return result;
        }

        /// <summary>
        /// An index outside the column range returns null instead of throwing; an index inside it
        /// reads that column of the row at the current position.
        /// </summary>
        public object GetItemAt(int index)
        {
            object result = index >= 0 && index < GetItemCount() ? this.rows.LB(position)[index] : null;

            return result;
        }

        /// <summary>
        /// The second argument is ignored, so this behaves like GetItemAt.
        /// </summary>
        public object GetItemPair(int index, int other)
        {
            object result = index >= 0 && index < GetItemCount() ? this.rows.LB(position)[index] : null;

            return result;
        }

        public int GetItemCount()
        {
            int result = columns.Length;

            return result;
        }

        public int GetItemCapacity()
        {
            int result = -1;

            return result;
        }

        public void AddItem(IMessageSink sink)
        {
        }
    }
}

namespace QueryRewriting
{
    internal class DerivedTableHelper
    {
        /// <summary>
        /// True when the query has a source and its name equals "VALUES_DERIVED_TABLE" in any
        /// letter case.
        /// </summary>
        public static bool IsValuesDerivedTable(SelectQuery query)
        {
            bool result = query.HasSource() && StringUtil.NamesEqual(query.GetName(), "VALUES_DERIVED_TABLE");

            return result;
        }

        public DerivedTableHelper() { }
    }
}

namespace QueryRewriting
{
    /// <summary>
    /// Base for windowing functions: it checks where the function may appear, picks the concrete
    /// window type by name, and compiles each child before reducing the collected values.
    /// </summary>
    internal abstract class WindowFunctionBase : QueryNodeBase
    {
        private AliasedColumn function;

        /// <summary>
        /// When node has children, Copy() is followed until it returns null, and the last node
        /// reached must report IsSelected; otherwise the error names HAVING or WHERE according to
        /// IsHidden. A null node, or one without children, skips that check. The function name is
        /// then matched in any letter case, and any other name throws.
        /// </summary>
        public static ILeafNode CreateWindowFunction(AliasedColumn function, ITreeNode node)
        {
            ILeafNode result;

            if (node != null && node.HasChildren())
            {
                while (node.Copy() != null)
                {
                    node = node.Copy();
                }

                if (!node.IsSelected())
                {
                    throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393217, "Window function is not allowed in " + (node.IsHidden() ? "HAVING clause" : "WHERE clause")));
                }
            }

            if (StringUtil.NamesEqual(((Expression2)function).F(), "TumblingWindow"))
            {
                result = new TumblingWindowFunction(function, node);
            }
            else if (StringUtil.NamesEqual(((Expression2)function).F(), "HoppingWindow"))
            {
                result = new HoppingWindowFunction(function, node);
            }
            else
            {
                throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393220, "Unsupported windowing function " + ((Expression2)function).F()));
            }

            return result;
        }

        public AliasedColumn GetFunction()
        {
            AliasedColumn result = function;

            return result;
        }

        protected WindowFunctionBase(AliasedColumn function, string name, ITreeNode node)
            : base(function, name, node)
        {
            this.function = function;
        }

        /// <summary>
        /// Enters every child with the cursor, in order, and yields no column itself.
        /// HoppingWindowFunction.BuildQuery calls this first and then checks the argument values.
        /// </summary>
        protected override ColumnInfo3 BuildQuery(IWriterCursor cursor)
        {
            RowEnumerator<ILeafNode> children = GetChildren().c();

            try
            {
                while (children.MoveNext())
                {
                    ILeafNode child = children.Current;

                    child.Enter(cursor);
                }
            }
            finally
            {
                // Disposing in finally releases the enumerator even when a child's Enter throws.
                if (children != null)
                {
                    ((IDisposable)children).Dispose();
                }
            }

            return null;
        }

        /// <summary>
        /// Collects one FindItem result per child, in child order, and passes the list to
        /// ReduceWithState with no row.
        /// </summary>
        protected override IObjectHolder2 CompileScalar(IItemList items, ColumnInfo3 column)
        {
            ResultList<IObjectHolder2> values = new ResultList<IObjectHolder2>();

            RowEnumerator<ILeafNode> children = GetChildren().c();

            try
            {
                while (children.MoveNext())
                {
                    ILeafNode child = children.Current;

                    IObjectHolder2 value = child.FindItem(items);

                    values.Add(value);
                }
            }
            finally
            {
                if (children != null)
                {
                    ((IDisposable)children).Dispose();
                }
            }

            IObjectHolder2 result = ReduceWithState(values, null);

            return result;
        }

        /// <summary>
        /// Same walk as CompileScalar, but it uses FindOwner and ReduceValues.
        /// </summary>
        protected override IObjectHolder2 CompileAggregate(IItemList items, ColumnInfo3 column)
        {
            ResultList<IObjectHolder2> values = new ResultList<IObjectHolder2>();

            RowEnumerator<ILeafNode> children = GetChildren().c();

            try
            {
                while (children.MoveNext())
                {
                    ILeafNode child = children.Current;

                    IObjectHolder2 value = child.FindOwner(items);

                    values.Add(value);
                }
            }
            finally
            {
                if (children != null)
                {
                    ((IDisposable)children).Dispose();
                }
            }

            IObjectHolder2 result = ReduceValues(values);

            return result;
        }

        protected abstract IObjectHolder2 ReduceWithState(ResultList<IObjectHolder2> values, object row);

        protected abstract IObjectHolder2 ReduceValues(ResultList<IObjectHolder2> values);
    }
}

namespace QueryRewriting
{
    /// <summary>
    /// Base for window states: each instance takes its base value from a static counter and stays
    /// invalid until Complete is called.
    /// </summary>
    internal abstract class WindowStateBase : ValueNode2, IIndexedItem, IObjectHolder2
    {
        /// <summary>
        /// Shared across all instances and post-incremented, so the first state gets 0, the next 1,
        /// and so on.
        /// </summary>
        private static int nextId = 0;

        private bool completed = false;

        public WindowStateBase()
            : base((object)nextId++, 11, false)
        { }

        /// <summary>
        /// A lone state answers index 0 or lower with itself; any higher index gives null.
        /// </summary>
        public virtual IIndexedItem WithIndex(int index)
        {
            IIndexedItem result = index > 0 ? null : this;

            return result;
        }

        public virtual int GetIndex()
        {
            int result = 1;

            return result;
        }

        /// <summary>
        /// True once Complete has run.
        /// </summary>
        public bool IsValid()
        {
            bool result = completed;

            return result;
        }

        public virtual void Complete()
        {
            completed = true;
        }
    }
}

namespace QueryRewriting
{
    /// <summary>
    /// Hopping window: windows of windowSize rows start every hopSize rows, so they overlap
    /// whenever hopSize is smaller than windowSize.
    /// </summary>
    internal class HoppingWindowFunction : WindowFunctionBase
    {
        /// <summary>
        /// Newest open window state; older windows are reached through its previous chain.
        /// </summary>
        private HoppingWindowState state;

        public HoppingWindowFunction(AliasedColumn function, ITreeNode node)
            : this(function, node, 4, "HoppingWindow")
        { }

        private int windowSize = 1;

        private int hopSize = 1;

        /// <summary>
        /// Upper bound on the argument count: 4 here, and 3 for TumblingWindowFunction through the
        /// protected constructor.
        /// </summary>
        private int maxArguments = 4;

        protected HoppingWindowFunction(AliasedColumn function, ITreeNode node, int maxArguments, string name)
            : base(NormalizeArguments(function, maxArguments), name, node)
        {
            this.maxArguments = maxArguments;
        }

        /// <summary>
        /// Runs before the base constructor, so a bad call fails before the node is built. It needs
        /// 1 to maxArguments arguments, and the first must be an Expression2. A first argument that
        /// is itself an AliasedColumn must be a Duration call, and the function is then kept
        /// unchanged. Otherwise at least two arguments are needed, and a new function is built
        /// whose first argument is a string variable holding the first argument's F() text,
        /// followed by the remaining arguments.
        /// </summary>
        private static AliasedColumn NormalizeArguments(AliasedColumn function, int maxArguments)
        {
            ExpressionList<Expression> arguments = function.U();

            if (!(arguments != null && arguments.l() <= maxArguments && !(arguments.l() < 1)))
            {
                throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393217, "Wrong parameters in function " + ((Expression2)function).F()));
            }

            Expression first = arguments.t(0);

            if (!((object)first is Expression2))
            {
                throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393217, "Wrong parameters in function " + ((Expression2)function).F()));
            }

            string unit = ((Expression2)(object)first).F();

            AliasedColumn result;

            if ((object)first is AliasedColumn)
            {
                if (StringUtil.NamesEqual(unit, "Duration"))
                {
                    result = function;
                }
                else
                {
                    throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393217, "Wrong parameters in function " + ((Expression2)function).F()));
                }
            }
            else
            {
                if (arguments.l() < 2)
                {
                    throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393217, "Wrong parameters in function " + ((Expression2)function).F()));
                }

                ExpressionList<Expression> normalized = new ExpressionList<Expression>();

                normalized.Add(new VariableExpression(ValueKind.String, unit));

                for (int index = 1; index < maxArguments && index < arguments.l(); index++)
                {
                    normalized.Add(arguments.t(index));
                }

                result = new AliasedColumn(((Expression2)function).F(), normalized);
            }

            return result;
        }

        /// <summary>
        /// Child 1 gives the window size and child 2, when present, gives the hop. Each must be a
        /// root with a non-empty held object, and that object is unboxed as int. With only two
        /// children the hop equals the size. Valid values satisfy 1 &lt;= hop &lt;= size: size 10
        /// with hop 5 passes, and size 5 with hop 10 throws.
        /// </summary>
        protected override ColumnInfo3 BuildQuery(IWriterCursor cursor)
        {
            ColumnInfo3 column = base.BuildQuery(cursor);

            ILeafNode argument = GetChildren().LB(1);

            if (!(argument.IsRoot() && !argument.IsHeldObjectEmpty()))
            {
                throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393217, "Wrong " + GetLabel() + " parameter value"));
            }

            windowSize = (int)argument.GetHeldObject();

            if (GetChildren().ra() == 2)
            {
                this.hopSize = windowSize;
            }
            else
            {
                argument = GetChildren().LB(2);

                if (!(argument.IsRoot() && !argument.IsHeldObjectEmpty()))
                {
                    throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393217, "Wrong " + GetLabel() + " parameter value"));
                }

                this.hopSize = (int)argument.GetHeldObject();
            }

            if (!(windowSize > 0 && this.hopSize <= windowSize && !(this.hopSize < 1)))
            {
                throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393217, "Wrong " + GetLabel() + " parameter value"));
            }

            return column;
        }

        /// <summary>
        /// The first call only creates a state. Each later call feeds the row to the newest state,
        /// and when that state first reaches hop rows a new state is chained in front of it. Trace
        /// with size 4 and hop 2: calls 1, 3 and 5 start new states; at call 5 the first state
        /// reaches four rows and completes, and the second drops its link to it.
        /// </summary>
        protected override IObjectHolder2 ReduceWithState(ResultList<IObjectHolder2> values, object row)
        {
            if (this.state == null || this.state.AddRow(row))
            {
                this.state = new HoppingWindowState(null, windowSize, this.hopSize, this.state);
            }

            IObjectHolder2 result = this.state;

            return result;
        }

        /// <summary>
        /// Aggregate compilation yields no value for these windows.
        /// </summary>
        protected override IObjectHolder2 ReduceValues(ResultList<IObjectHolder2> values)
        {
            IObjectHolder2 result = null;

            return result;
        }

        /// <summary>
        /// One window: it counts rows, completes when full, and links to the older window that is
        /// still open so that rows reach it too.
        /// </summary>
        public sealed class HoppingWindowState : WindowStateBase
        {
            private HoppingWindowState previous;

            private object key;

            private int size;

            private int hop;

            /// <summary>
            /// Set once the window reaches hop rows, so each window triggers at most one successor.
            /// </summary>
            private bool emitted;

            private int rowCount = 0;

            public HoppingWindowState(object key, int size, int hop, HoppingWindowState previous)
            {
                this.key = key;

                this.size = size;

                this.hop = hop;

                // A completed predecessor is not linked, so the chain holds only open windows.
                this.previous = previous == null || previous.IsValid() ? null : previous;
            }

            private bool IsFull(object row)
            {
                bool result = rowCount >= this.size;

                return result;
            }

            private bool ShouldEmit(object row)
            {
                bool result = !emitted && !(rowCount < hop);

                if (result)
                {
                    emitted = true;
                }

                return result;
            }

            /// <summary>
            /// The predecessor started hop rows earlier, so once rowCount reaches size minus hop it
            /// has reached size rows and completed. For a tumbling window, where hop equals size,
            /// this holds from the first row, so no link is ever kept.
            /// </summary>
            private bool IsDetached(object row)
            {
                bool result = rowCount >= this.size - hop;

                return result;
            }

            /// <summary>
            /// Depth of the chain: 1 for a lone window, 2 with one open predecessor, and so on.
            /// </summary>
            public override int GetIndex()
            {
                int result = previous == null ? 1 : previous.GetIndex() + 1;

                return result;
            }

            /// <summary>
            /// Index 0 is this window and index n is the window n links back; the result is null
            /// when the chain is shorter.
            /// </summary>
            public override IIndexedItem WithIndex(int index)
            {
                IIndexedItem result = index == 0 ? this : previous == null ? null : previous.WithIndex(index - 1);

                return result;
            }

            /// <summary>
            /// The row is counted here and then passed down the chain, so each open window sees
            /// every row. The completion check runs before detaching, and ShouldEmit runs last and
            /// returns true only on the call that first reaches hop rows.
            /// </summary>
            public bool AddRow(object row)
            {
                rowCount++;

                if (previous != null)
                {
                    previous.AddRow(row);
                }

                if (IsFull(row))
                {
                    Complete();
                }

                if (IsDetached(row))
                {
                    previous = null;
                }

                bool result = ShouldEmit(row);

                return result;
            }

            /// <summary>
            /// Completing a window completes every older window it links to and drops the link.
            /// </summary>
            public override void Complete()
            {
                base.Complete();

                if (previous != null)
                {
                    previous.Complete();
                }

                previous = null;
            }
        }
    }
}

namespace QueryRewriting
{
    /// <summary>
    /// Tumbling window: at most three arguments, and with no hop given the base BuildQuery sets the
    /// hop to the size, so windows do not overlap.
    /// </summary>
    internal sealed class TumblingWindowFunction : HoppingWindowFunction
    {
        public TumblingWindowFunction(AliasedColumn function, ITreeNode node)
            : base(function, node, 3, "TumblingWindow")
        { }

        protected override ColumnInfo3 BuildQuery(IWriterCursor cursor)
        {
            ColumnInfo3 result = base.BuildQuery(cursor);

            return result;
        }
    }
}

namespace QueryRewriting
{
    /// <summary>
    /// Text tracer that writes nested operation logs to standard output and keeps the innermost
    /// open operation in current.
    /// </summary>
    internal class SqlTraceWriter : IQueryTracer
    {
        private TraceOperation current;

        /// <summary>
        /// Source of operation ids. It is pre-incremented, so the first operation gets 1, and it is
        /// never reset, not even by CloseOutput.
        /// </summary>
        private int operationCounter;

        /// <summary>
        /// Only the operation whose id equals this value gets its schema and rows written by
        /// EndOperation.
        /// </summary>
        private int resultOperationId;

        private System.IO.Stream output;

        /// <summary>
        /// Static, so every SqlTraceWriter instance shares one lock. A C# lock is reentrant, so
        /// WriteSchema and WriteResults can take it again inside EndOperation.
        /// </summary>
        private static readonly object SyncRoot = new object();

        public void BeginStatementWithOptions(CacheRequest request, string description, bool flag, int index)
        {
            StartOperation(request, null, description);
        }

        public void BeginStatement(CacheRequest request, string description)
        {
            StartOperation(request, null, description);
        }

        public void BeginStatementIndexed(CacheRequest request, string description, int index)
        {
            StartOperation(request, null, description + " (#" + StringUtil2.CS(index) + ")");
        }

        public void BeginQuery(QueryNode query, string description)
        {
            StartOperation(null, query, description);
        }

        public void BeginOperation(string description)
        {
            StartOperation(null, null, description);
        }

        /// <summary>
        /// Does nothing when no operation is open. Results are written only when there is no error
        /// and the current id matches resultOperationId. The end line is written before current
        /// moves to the parent, so it still names the operation that is ending.
        /// </summary>
        public void EndOperation(Exception error, IItemCollection results)
        {
            lock (SyncRoot)
            {
                if (current == null)
                {
                    return;
                }

                if (results != null && error == null)
                {
                    int id = current.GetId();

                    if (id == resultOperationId)
                    {
                        ColumnInfo2[] columns = results.GetAllItems();

                        this.WriteSchema(columns);

                        WriteResults(results);
                    }
                }

                this.WriteEnd(error);

                current = current.ReturnToParent();
            }
        }

        public void TraceMarkedText(string text, LogLevel level)
        {
            WriteMessage(text, level, -1);
        }

        public void TraceSliceText(int slice, string text)
        {
            WriteMessage(text, LogLevel.Slice, slice);
        }

        /// <summary>
        /// Writes the evaluation header, then either the per-key lists from GetChains or, when that
        /// returns null, an "Unsupported" heading followed by the elements from GetCertificates.
        /// </summary>
        public void TraceEvaluation(IKeyStoreSource source, ContextKey level)
        {
            lock (SyncRoot)
            {
                if (current == null)
                {
                    return;
                }

                Write(StringUtil2.gB("Current operation {0}:\r\n\t{1}", new string[] { current.GetIdText(), "~ Evaluation result\r\nPushing level: " + level }));

                PropertyDictionary<ContextKey, ResultList<object>> unsupported = source.GetChains();

                if (unsupported == null)
                {
                    Write("\r\nUnsupported");

                    WriteElements(source.GetCertificates());
                }
                else
                {
                    WriteUnsupported(unsupported);
                }

                Write("\r\n\r\n");
            }
        }

        /// <summary>
        /// The parameters are read and checked before the lock is taken, and a null or empty list
        /// writes nothing. A null entry still gets its separating comma, so entries a, null, b
        /// print as "a = …,,b = …".
        /// </summary>
        public void TracePushedParameters(CacheRequest request)
        {
            BindParameterList parameters = request.GetWorkspaceState();

            if (parameters != null && parameters.l() != 0)
            {
                lock (SyncRoot)
                {
                    if (current == null)
                    {
                        return;
                    }

                    Write(StringUtil2.gB("Current operation {0}:\r\n\t{1}", new string[] { current.GetIdText(), "~ Pushed parameters: " }));

                    for (int index = 0; index < parameters.l(); index++)
                    {
                        BindParameter parameter = parameters.t(index);

                        if (index > 0)
                        {
                            Write(",");
                        }

                        if (parameter != null)
                        {
                            Write(parameter.GetName() + " = " + parameter.FormatInvariant());
                        }
                    }

                    Write("\r\n\r\n");
                }
            }
        }

        public void Flush()
        {
        }

        public string GetOutput()
        {
            string result = "";

            return result;
        }

        /// <summary>
        /// Drops the stream reference and every open operation at once. operationCounter keeps its
        /// value, so ids continue after the stream reopens.
        /// </summary>
        public void CloseOutput()
        {
            lock (SyncRoot)
            {
                output = null;
                current = null;
            }
        }

        /// <summary>
        /// When only a request is given, the query is taken from the request's workspace options
        /// through q() and then c(), and it stays null if any step yields null. A root operation is
        /// then created when none is open, or else a child of the current one, and its ToString
        /// text is written as the "New operation" line.
        /// </summary>
        private void StartOperation(CacheRequest request, QueryNode query, string description)
        {
            if (query == null && request != null)
            {
                ConnectionSource source = request.GetWorkspaceOptions();

                ICommandText command = source == null ? null : source.q();

                query = command == null ? null : command.c();
            }

            lock (SyncRoot)
            {
                if (current == null)
                {
                    // The stream opens lazily at the first root operation. After CloseOutput, the
                    // next operation is a root and reopens it.
                    if (output == null)
                    {
                        output = Console.OpenStandardOutput();
                    }

                    current = new TraceOperation(query, description, operationCounter = operationCounter + 1);
                }
                else
                {
                    current = current.StartChild(query, description, operationCounter = operationCounter + 1);
                }

                Write("\r\nNew operation " + current + "\r\n");
            }
        }

        /// <summary>
        /// Callers hold SyncRoot and have an open stream; this method neither locks nor checks
        /// output.
        /// </summary>
        private void Write(string text)
        {
            byte[] bytes = StringUtil2.xW(text);

            output.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Prefix markers: "~" for Info and Debug, "*" for Warning, "(!!!)" for Error, and "(Slice
        /// n)" for slice text. Any other level gets an empty marker, which leaves a leading space.
        /// For example, a Warning with text "late" becomes "* late".
        /// </summary>
        private void WriteMessage(string text, LogLevel level, int slice)
        {
            if (!StringUtil2.CZ(text))
            {
                lock (SyncRoot)
                {
                    if (current == null)
                    {
                        return;
                    }

                    if (text != null)
                    {
                        string marker = "";

                        if (level == LogLevel.Info || level == LogLevel.Debug)
                        {
                            marker = "~";
                        }
                        else if (level == LogLevel.Warning)
                        {
                            marker = "*";
                        }
                        else if (level == LogLevel.Error)
                        {
                            marker = "(!!!)";
                        }
                        else if (level == LogLevel.Slice)
                        {
                            marker = "(Slice " + slice + ")";
                        }

                        string message = StringUtil2.gB("{0} {1}", new string[] { marker, text });

                        Write(StringUtil2.gB("Current operation {0}:\r\n\t{1}", new string[] { current.GetIdText(), message }) + "\r\n");
                    }
                }
            }
        }

        /// <summary>
        /// Each distinct item, judged by Equals and GetHashCode, is written once, under the label
        /// of the first matching branch, so branch order decides the label of an item that matches
        /// several types. The two validator keys are matched by reference because item is typed
        /// object.
        /// </summary>
        private void WriteElements(ResultList<object> elements)
        {
            if (elements == null || elements.ra() == 0)
            {
                return;
            }

            Printer printer = Printer.b();

            Write("\telements:\r\n");

            HashSet<object> seen = new HashSet<object>();

            RowEnumerator<object> items = elements.c();

            try
            {
                while (items.MoveNext())
                {
                    object item = items.Current;

                    if (seen.Contains(item))
                    {
                        continue;
                    }

                    seen.Add(item);

                    if (item is BinaryExpression)
                    {
                        Write("\t\tSqlCriteria: " + printer.CO((BinaryExpression)item));
                    }
                    else if (item is LogicalCondition)
                    {
                        Write("\t\tSqlCondition: " + printer.CO((LogicalCondition)item));
                    }
                    else if (item is Expression2)
                    {
                        Write("\t\tSqlColumn: " + printer.CO((Expression2)item));
                    }
                    else if (item is SelectQuery)
                    {
                        Write("\t\tSqlTable: " + printer.Cl((SelectQuery)item));
                    }
                    else if (item == SqlQueryValidator.FormulaErrorKey)
                    {
                        Write("\t\tWHERE (partial only)");
                    }
                    else if (item == SqlQueryValidator.SecondaryLock)
                    {
                        Write("\t\tGROUP BY (partial)");
                    }
                    else if (item is TableSource)
                    {
                        Write("\t\tSqlJoin: " + printer.CO(((TableSource)item).N()));
                    }
                    else
                    {
                        Write("\t\t " + item);
                    }

                    Write("\r\n");
                }
            }
            finally
            {
                if (items != null)
                {
                    ((IDisposable)items).Dispose();
                }
            }
        }

        /// <summary>
        /// For each key, writes an "Unsupported 'key'" heading followed by that key's element list.
        /// A null map, or one whose Y() is zero, writes nothing.
        /// </summary>
        private void WriteUnsupported(PropertyDictionary<ContextKey, ResultList<object>> unsupported)
        {
            if (unsupported == null || unsupported.Y() == 0)
            {
                return;
            }

            Cursor keys = unsupported.G();

            while (keys.xi())
            {
                ContextKey key = (ContextKey)keys.xC();

                Write("\r\nUnsupported '" + key + "'");

                WriteElements(unsupported.Y(key));
            }
        }

        /// <summary>
        /// Writes a header row numbered #00000. For each column it then appends "| " followed by
        /// Y() with the type name, a dot, and J() with the display name, e.g. "#00000 | a(t).b(d) "
        /// for one column.
        /// </summary>
        private void WriteSchema(ColumnInfo2[] columns)
        {
            lock (SyncRoot)
            {
                if (current == null)
                {
                    return;
                }

                Write(StringUtil2.gB("Current operation {0}:\r\n\t{1}", new string[] { current.GetIdText(), "~ Intermediate schema\r\n<!--\r\n(header)" }));

                string line = string.Format("#{0:d5} ", (object)0);

                for (int index = 0; index < columns.Length; index++)
                {
                    line = string.Format("{0}| {1}.{2} ", line, columns[index].Y() + "(" + columns[index].GetTypeName() + ")", columns[index].J() + "(" + columns[index].GetDisplayName() + ")");
                }

                Write("\r\n" + line);

                Write("\r\n-->\r\n\r\n");
            }
        }

        /// <summary>
        /// Reads rows by calling IsReadOnly until it returns false and reads each column through
        /// GetItemAt, so a ResultSetReader is left past its last row. Lines are numbered from
        /// #00001, nulls print as "&lt;NULL&gt;", and values are joined by "|". Any exception is
        /// rethrown wrapped, and finally still writes the closing marker.
        /// </summary>
        private void WriteResults(IItemCollection results)
        {
            lock (SyncRoot)
            {
                if (current == null)
                {
                    return;
                }

                ColumnInfo2[] columns = results.GetAllItems();

                Write(StringUtil2.gB("Current operation {0}:\r\n\t{1}", new string[] { current.GetIdText(), "~ Intermediate result set\r\n<!--" }));

                try
                {
                    int rowNumber = 0;

                    while (results.IsReadOnly())
                    {
                        string line = string.Format("#{0:d5} ", (object)(rowNumber = rowNumber + 1));

                        for (int column = 0; column < columns.Length; column++)
                        {
                            object value = results.GetItemAt(column);

                            line = string.Format("{0}|{1}", line, value == null ? "<NULL>" : value);
                        }

                        Write("\r\n" + line);
                    }
                }
                catch (Exception ex)
                {
                    throw ExceptionConverter.WrapWithRecord(ex, new EvdeFen.Sql.ErrorRecord(393217, "[Tracing info] Getting result set while tracing has been interrupted by exception."));
                }
                finally
                {
                    Write("\r\n-->\r\n\r\n");
                }
            }
        }

        /// <summary>
        /// Runs under the caller's lock. A root operation names its parent as "parent IDataAccess".
        /// On error the exception's Message is written, or its ToString text when Message is null.
        /// </summary>
        private void WriteEnd(Exception error)
        {
            if (current == null)
            {
                return;
            }

            TraceOperation parent = current.GetParent();

            string parentText = parent == null ? "parent IDataAccess" : parent.GetIdText();

            if (error == null)
            {
                Write(StringUtil2.gB("Ended operation {0} (return to {1}): {2}", new string[] { current.GetIdText(), parentText, current.GetDescription() }));
            }
            else
            {
                Write(StringUtil2.gB("Exception {0} while ending operation {1} (return to {2}): {3}", new string[] { error.Message == null ? error.ToString() : error.Message, current.GetIdText(), parentText, current.GetDescription() }));
            }

            Write("\r\n");
        }
    }
}

namespace QueryRewriting
{
    /// <summary>
    /// Tracer that does nothing on every call. GetInstance returns one shared instance, and
    /// GetOutput returns an empty string.
    /// </summary>
    internal class NullTraceWriter : IQueryTracer
    {
        public static NullTraceWriter GetInstance()
        {
            NullTraceWriter result = instance;

            return result;
        }

        public void BeginStatementWithOptions(CacheRequest request, string description, bool flag, int index)
        {
        }

        public void BeginStatement(CacheRequest request, string description)
        {
        }

        public void BeginStatementIndexed(CacheRequest request, string description, int index)
        {
        }

        public void BeginQuery(QueryNode query, string description)
        {
        }

        public void BeginOperation(string description)
        {
        }

        public void EndOperation(Exception error, IItemCollection results)
        {
        }

        public void TraceMarkedText(string text, LogLevel level)
        {
        }

        public void TraceSliceText(int slice, string text)
        {
        }

        public void TraceEvaluation(IKeyStoreSource source, ContextKey level)
        {
        }

        public void TracePushedParameters(CacheRequest request)
        {
        }

        public void Flush()
        {
        }

        public string GetOutput()
        {
            string result = "";

            return result;
        }

        public void CloseOutput()
        {
        }

        /// <summary>
        /// The static initializer runs before any static member is first used, so GetInstance never
        /// returns null.
        /// </summary>
        private static NullTraceWriter instance = new NullTraceWriter();

        public NullTraceWriter() { }
    }
}

namespace QueryRewriting
{
    /// <summary>
    /// Immutable node of the trace operation tree. Each node knows only its parent, which is how
    /// SqlTraceWriter returns to the enclosing operation.
    /// </summary>
    internal sealed class TraceOperation
    {
        private int id;

        private string description;

        private QueryNode query;

        private TraceOperation parent;

        public TraceOperation(QueryNode query, string description, int id)
            : this(query, description, (TraceOperation)null, id)
        { }

        private TraceOperation(QueryNode query, string description, TraceOperation parent, int id)
        {
            this.query = query;

            this.description = description;

            this.parent = parent;

            this.id = id;
        }

        public int GetId()
        {
            int result = this.id;

            return result;
        }

        public string GetIdText()
        {
            string result = StringUtil2.CS(this.id);

            return result;
        }

        public string GetDescription()
        {
            string result = this.description;

            return result;
        }

        public TraceOperation GetParent()
        {
            TraceOperation result = parent;

            return result;
        }

        /// <summary>
        /// Creates a child that points back at this node; this node keeps no reference to the
        /// child.
        /// </summary>
        public TraceOperation StartChild(QueryNode query, string description, int id)
        {
            TraceOperation result = new TraceOperation(query, description, this, id);

            return result;
        }

        /// <summary>
        /// Same value as GetParent. It is null for a root, which leaves SqlTraceWriter with no open
        /// operation.
        /// </summary>
        public TraceOperation ReturnToParent()
        {
            TraceOperation result = parent;

            return result;
        }

        /// <summary>
        /// Starts from the id text, then adds ": [description]" and a tab-indented "(query): "
        /// line, each only when StringUtil2.CZ is false for that part.
        /// </summary>
        public override string ToString()
        {
            string queryText = query != null ? query.ToString() : "";

            string text = GetIdText();

            if (!StringUtil2.CZ(this.description))
            {
                text = text + ": [" + this.description + "]";
            }

            if (!StringUtil2.CZ(queryText))
            {
                text = text + "\r\n\t(query): " + queryText;
            }

            return text;
        }
    }
}

namespace QueryRewriting
{
    internal class TraceLabelHolder : TraceItemBase
    {
        private string label;

        public string GetLabel()
        {
            string result = this.label;

            return result;
        }
    }
}

namespace QueryRewriting
{
    /// <summary>
    /// Fans each tracer call out to queryWriter first and then to sqlWriter when one is set.
    /// queryWriter has no null check, so it must be set before any call.
    /// </summary>
    internal class CompositeTraceWriter : IQueryTracer
    {
        private QueryTraceWriter queryWriter;

        private SqlTraceWriter sqlWriter;

        public void BeginStatementWithOptions(CacheRequest request, string description, bool flag, int index)
        {
            queryWriter.WriteNewQuery(request, description, flag, index);

            if (this.sqlWriter != null)
            {
                this.sqlWriter.BeginStatementWithOptions(request, description, flag, index);
            }
        }

        public void BeginStatement(CacheRequest request, string description)
        {
            queryWriter.WriteStatement(request, description);

            if (this.sqlWriter != null)
            {
                this.sqlWriter.BeginStatement(request, description);
            }
        }

        public void BeginStatementIndexed(CacheRequest request, string description, int index)
        {
            queryWriter.WriteSlice(request, description, index);

            if (this.sqlWriter != null)
            {
                this.sqlWriter.BeginStatementIndexed(request, description, index);
            }
        }

        public void BeginQuery(QueryNode query, string description)
        {
            queryWriter.WriteBlock(query, description);

            if (this.sqlWriter != null)
            {
                this.sqlWriter.BeginQuery(query, description);
            }
        }

        public void BeginOperation(string description)
        {
            queryWriter.WriteText(description);

            if (this.sqlWriter != null)
            {
                this.sqlWriter.BeginOperation(description);
            }
        }

        public void EndOperation(Exception error, IItemCollection results)
        {
            queryWriter.CompleteResult(error, results);

            if (this.sqlWriter != null)
            {
                this.sqlWriter.EndOperation(error, results);
            }
        }

        public void TraceMarkedText(string text, LogLevel level)
        {
            queryWriter.WriteKindMessage(text, level);

            if (this.sqlWriter != null)
            {
                this.sqlWriter.TraceMarkedText(text, level);
            }
        }

        public void TraceSliceText(int slice, string text)
        {
            queryWriter.WriteSliceMessage(slice, text);

            if (this.sqlWriter != null)
            {
                this.sqlWriter.TraceSliceText(slice, text);
            }
        }

        public void TraceEvaluation(IKeyStoreSource source, ContextKey level)
        {
            queryWriter.WriteEvaluation(source, level);

            if (this.sqlWriter != null)
            {
                this.sqlWriter.TraceEvaluation(source, level);
            }
        }

        public void TracePushedParameters(CacheRequest request)
        {
            queryWriter.WriteParameters(request);

            if (this.sqlWriter != null)
            {
                this.sqlWriter.TracePushedParameters(request);
            }
        }

        /// <summary>
        /// Flush here maps to ResetResultFlag on the query writer.
        /// </summary>
        public void Flush()
        {
            queryWriter.ResetResultFlag();

            if (this.sqlWriter != null)
            {
                this.sqlWriter.Flush();
            }
        }

        /// <summary>
        /// Only queryWriter's text is returned; the SqlTraceWriter side writes to standard output
        /// instead.
        /// </summary>
        public string GetOutput()
        {
            string result = queryWriter.GetTraceText();

            return result;
        }

        public void CloseOutput()
        {
            queryWriter.CloseWriter();

            if (this.sqlWriter != null)
            {
                this.sqlWriter.CloseOutput();
            }
        }
    }
}
