/*
 * Evaluates window aggregate expressions over rows and builds the column descriptors for their
 * results; the error messages refer to OVER clauses, ORDER BY and NTILE. ExpressionNode supplies
 * the shared plumbing: a fixed value that overrides computation, a cached result column, an object
 * list matched by reference, and state flags inherited from the parent expression. WindowAggregate
 * builds on it with one main argument, optional extra arguments and an Accumulator chosen by
 * function name in SetContext. InsertChildren binds the accumulator to a slot of an ExpressionList
 * row, ComputeResult feeds argument values into the accumulator state, and Evaluate reads the
 * per-row state back through ToResult. Because the accumulator only exists after SetContext, that
 * call must come before InsertChildren, ComputeResult, Evaluate or GetRange.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
    /// <summary>
    /// Wraps a value through the Defaults base and carries an integer type code that GetSize
    /// returns; -99 is the default code, the same value the base Accumulator.GetResultType gives
    /// when it has no column info.
    /// </summary>
    internal class IntegerConstant : Defaults, IValueNode
    {
        /// <summary>
        /// The one-argument form keeps the type code at -99 and passes false as the null flag to
        /// the base constructor.
        /// </summary>
        public IntegerConstant(object obj) : this(obj, -99, false)
        {
        }
        public IntegerConstant(object obj, int type, bool bNull) : base(obj, bNull)
        {
            dataType = type;
        }
        /// <summary>
        /// Returns the stored type code, not a byte size; NtileAccumulator accepts an argument only
        /// when this code is 11 or 12, so a value built with the one-argument constructor is
        /// rejected there.
        /// </summary>
        public override int GetSize()
        {
            return dataType;
        }
        private int dataType = -99;
    }
    /// <summary>
    /// Abstract base for expression nodes; subclasses supply the column frame, the computed value,
    /// sibling access, text, level, weight and path, while this class handles fixed values,
    /// descriptor caching, object membership and flags inherited from the parent.
    /// </summary>
    internal abstract class ExpressionNode : IntegerConstant, IValueNode, IExpression, IObjectCollection
    {
        protected ExpressionNode(string func, IExpression expr) : base(null)
        {
            parent = expr;
            name = func;
        }
        /// <summary>
        /// Compares two expressions by their GetSiblings lists, pairwise and in order, using each
        /// sibling's Compare. Two null lists count as equal, exactly one null list as unequal, and
        /// lists of different length as unequal; for example, lists of 2 and 3 items return false
        /// before any item is compared. The same siblings in a different order also give false.
        /// </summary>
        public static bool AreEquivalent(IExpression first, IExpression second, IQueryContext context)
        {
            ItemList<ExpressionNode2> cExpressions = first.GetSiblings();
            ItemList<ExpressionNode2> cExpressions1 = second.GetSiblings();
            if ((cExpressions == null) ^ (cExpressions1 == null))
            {
                return false;
            }
            else if (cExpressions == null && cExpressions1 == null)
            {
                return true;
            }
            else if (cExpressions.CountItems() != cExpressions1.CountItems())
            {
                return false;
            }
            for (int i = 0; i < cExpressions.CountItems(); i++)
            {
                ExpressionNode2 cExpression = cExpressions.GetAt(i);
                ExpressionNode2 cExpression1 = cExpressions1.GetAt(i);
                if (!cExpression.Compare(cExpression1, context))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Builds a descriptor with type code -99, empty strings for the first name fields and
        /// GetText in two text slots; LeafExpression.GetText returns null, which this turns into an
        /// empty string before use.
        /// </summary>
        protected IColumnInfo CreateDescriptor(int ordinal)
        {
            string text = GetText();
            IColumnInfo cColumnDefinition;
            if (text == null)
            {
                text = "";
            }
            cColumnDefinition = new ColumnDefinition3(ordinal, "", "", text, text, this.GetName(), GetTitle(), -99, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null);
            return cColumnDefinition;
        }
        public bool IsEmpty()
        {
            return false;
        }
        public bool IsLocked()
        {
            return false;
        }
        /// <summary>
        /// Stores a single fixed value, replacing any earlier one rather than adding to a list;
        /// once it is set, Resolve returns it for every row and never calls ComputeResult.
        /// </summary>
        public void Append(IValueNode value)
        {
            fixedValue = value;
        }
        public IValueNode GetFirst()
        {
            return fixedValue;
        }
        /// <summary>
        /// The frame from CreateFrame is built on the first call and cached, so the ordinal and
        /// flags of later calls do not change it; each call still wraps the cached column with the
        /// requested ordinal through ColumnDefinition3.G.
        /// </summary>
        public IColumnInfo GetRange(int ordinal, int flags)
        {
            if (cachedColumn == null)
            {
                cachedColumn = this.CreateFrame(ordinal, flags);
            }
            IColumnInfo cColumnDefinition = ColumnDefinition3.G(ordinal, cachedColumn.mc(), cachedColumn.mq(), cachedColumn.mf(), cachedColumn.mu(), cachedColumn);
            return cColumnDefinition;
        }
        public string GetName()
        {
            return name;
        }
        public IExpression GetParent()
        {
            return parent;
        }
        /// <summary>
        /// Nothing here checks for duplicates before adding; membership is tested by reference in
        /// ContainsObject.
        /// </summary>
        public void AddObject(object item)
        {
            objects.Add(item);
        }
        public void RemoveListener(object item)
        {
            objects.Remove(item);
        }
        /// <summary>
        /// Matches by reference (== on object), not by Equals, and a null item is never reported as
        /// present even if null was added.
        /// </summary>
        public bool ContainsObject(object item)
        {
            if (item == null)
            {
                return false;
            }
            foreach (object candidate in objects.CreateEnumerator())
            {
                if (item == candidate)
                {
                    return true;
                }
            }
            return false;
        }
        public bool ContainsAll(ItemList<object> items)
        {
            if (items == null)
            {
                return false;
            }
            foreach (object candidate in items.CreateEnumerator())
            {
                if (this.ContainsObject(candidate))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Equal only when the names match under StringUtil.Ay and the sibling lists match item by
        /// item through AreEquivalent.
        /// </summary>
        public bool Compare(IExpression other, IQueryContext context)
        {
            if (!StringUtil.Ay(GetName(), other.GetName()))
            {
                return false;
            }
            return AreEquivalent(this, other, context);
        }
        /// <summary>
        /// A value set through Append wins; without one, the subclass's ComputeResult produces the
        /// value for this row.
        /// </summary>
        public IValueNode Resolve(IRow row)
        {
            if (fixedValue != null)
            {
                return fixedValue;
            }
            else
            {
                return ComputeResult(row);
            }
        }
        /// <summary>
        /// Default no-ops; WindowAggregate overrides both setters to store the values it later
        /// returns.
        /// </summary>
        public virtual void SetLevel(int level)
        {
        }
        public virtual void SetWeight(int weight)
        {
        }
        public virtual string GetTitle()
        {
            return GetName();
        }
        /// <summary>
        /// Each of these flags is taken from the parent expression and is false when there is no
        /// parent; WindowAggregate replaces IsLeaf and IsHidden with fixed answers.
        /// </summary>
        public virtual bool IsLeaf()
        {
            return this.GetParent() != null && this.GetParent().IsLeaf();
        }
        public virtual bool HasChildren()
        {
            return this.GetParent() != null && this.GetParent().HasChildren();
        }
        public virtual bool IsExpanded()
        {
            return this.GetParent() != null && this.GetParent().IsExpanded();
        }
        public virtual bool IsHidden()
        {
            return this.GetParent() != null && this.GetParent().IsHidden();
        }
        public virtual bool IsEnabled()
        {
            return this.GetParent() != null && this.GetParent().IsEnabled();
        }
        public virtual bool IsVisible()
        {
            return this.GetParent() != null && this.GetParent().IsVisible();
        }
        public virtual bool IsChecked()
        {
            return this.GetParent() != null && this.GetParent().IsChecked();
        }
        public virtual bool IsFocused()
        {
            return this.GetParent() != null && this.GetParent().IsFocused();
        }
        public virtual void SetHandlers(IVisitor3 visitor)
        {
        }
        public virtual void Reset()
        {
        }
        /// <summary>
        /// CreateFrame supplies the column that GetRange caches, and ComputeResult is the fallback
        /// Resolve uses when no fixed value was appended.
        /// </summary>
        protected abstract IColumnInfo CreateFrame(int ordinal, int flags);
        protected abstract IValueNode ComputeResult(IRow row);
        public abstract void Swap(ExpressionNode2 oldExpr, ExpressionNode2 newExpr);
        public abstract ItemList<ExpressionNode2> GetSiblings();
        public abstract bool IsRoot();
        public abstract string GetText();
        public abstract void SetContext(IQueryContext context);
        public abstract IValueNode Evaluate(IRow row);
        public abstract IExpression[] GetPath();
        public abstract int GetLevel();
        public abstract int GetWeight();
        /// <summary>
        /// Parent link set once in the constructor; the delegated flag methods read it through
        /// GetParent.
        /// </summary>
        private IExpression parent = null;
        private string name = null;
        /// <summary>
        /// Objects registered with AddObject; WindowAggregate registers its AggregateTerm here so
        /// ContainsObject finds it.
        /// </summary>
        private ItemList<object> objects = new ItemList<object>();
        /// <summary>
        /// Value set by Append; while non-null it short-circuits Resolve.
        /// </summary>
        private IValueNode fixedValue = null;
        /// <summary>
        /// Frame cached by GetRange on first use; it is never cleared here.
        /// </summary>
        private IColumnInfo cachedColumn = null;
    }

    /// <summary>
    /// One window-aggregate call: a main argument (a '*' is rewritten into a constant TableRef),
    /// optional extra arguments, and an Accumulator chosen by function name that holds the running
    /// state. The result column is created once and cached, and level and weight are plain stored
    /// values.
    /// </summary>
    internal class WindowAggregate : ExpressionNode, ExpressionNode2, IExpression, IObjectCollection, IValueNode, IAggregateExpression
    {
        /// <summary>
        /// The node name comes from aggrFuncExpr.e(); the term is also registered in the object
        /// list, and collecting mode starts on so ComputeResult feeds values into the accumulator.
        /// </summary>
        public WindowAggregate(AggregateTerm aggrFuncExpr, IExpression expr) : base(aggrFuncExpr.e(), expr)
        {
            functionTerm = aggrFuncExpr;
            this.AddObject(aggrFuncExpr);
            BeginCollecting();
        }
        /// <summary>
        /// While collecting is false, ComputeResult returns the current accumulator state without
        /// evaluating any argument.
        /// </summary>
        protected void BeginCollecting()
        {
            collecting = true;
        }
        protected void EndCollecting()
        {
            collecting = false;
        }
        /// <summary>
        /// Delegates to the accumulator: the base accepts anything, while the NthValue, Ntile and
        /// RelativeRank accumulators throw when orderBy is null, and Ntile also demands a root
        /// TableRef argument.
        /// </summary>
        protected void ValidateArguments(IExpression expr, IExpression orderBy)
        {
            accumulator.ValidateOperands(GetName(), argument, expr, orderBy);
        }
        /// <summary>
        /// Binds the accumulator to slot index of rows: an existing item at that slot is reused as
        /// the state, otherwise CreateState makes a fresh one. The row is kept for GetChildList,
        /// and flag is only used by RowNumberAccumulator, where true turns accumulation off.
        /// </summary>
        public void InsertChildren(IRow rows, int index, bool flag)
        {
            accumulator.Initialize(rows, index, flag);
            childList = rows;
        }
        /// <summary>
        /// For a '*' argument RowFlags.b is used instead of resolving the argument, which
        /// SetArgument has already replaced with a TableRef.
        /// </summary>
        protected virtual IValueNode GetArgumentResult(IRow row)
        {
            return isStar ? RowFlags.b : argument.Resolve(row);
        }
        /// <summary>
        /// Default frame settings passed to every Accumulate call: start 0, no range frame, end -1.
        /// RelativeRankAccumulator turns the start into a boolean, so the default start of 0
        /// becomes false.
        /// </summary>
        protected virtual int GetFrameStart()
        {
            return 0;
        }
        protected virtual bool UsesRangeFrame()
        {
            return false;
        }
        protected virtual int GetFrameEnd()
        {
            return -1;
        }
        /// <summary>
        /// Resolves each extra argument against the row in order; returns null rather than an empty
        /// list when there are none, and FrameAccumulator passes that null on to ConcatAggregate.
        /// </summary>
        protected virtual ItemList<IValueNode> EvaluateArguments(IRow row)
        {
            ItemList<IValueNode> cList = null;
            if (extraArguments != null)
            {
                cList = new ItemList<IValueNode>();
                foreach (ExpressionNode2 cExpression in extraArguments.CreateEnumerator())
                {
                    cList.Add(cExpression.Resolve(row));
                }
            }
            return cList;
        }
        /// <summary>
        /// Compares GetName() with CountFunctionName constants through IdentifierUtil.NamesEqual,
        /// in order, and the first match wins. The first two checks come before the '*' test and
        /// take no column info, so only those two accept a '*' argument; any other name with '*'
        /// throws. A name that matches none of the constants gets PassThroughAccumulator, which
        /// never changes its state. globalColDef is the argument's column from GetRange(-1, 0).
        /// </summary>
        protected virtual Accumulator CreateAccumulator(ExpressionNode2 arg, IQueryContext context)
        {
            IColumnInfo globalColDef = arg.GetRange(-1, 0);
            if (IdentifierUtil.NamesEqual(this.GetName(), CountFunctionName.t))
            {
                return new RowNumberAccumulator(context);
            }
            else if (IdentifierUtil.NamesEqual(this.GetName(), CountFunctionName.V))
            {
                return new DenseRankAccumulator(context);
            }
            else if (isStar)
            {
                throw new Exception("Aggregate function " + this.GetName().ToUpper() + " cannot contain '*' argument");
            }
            else if (IdentifierUtil.NamesEqual(this.GetName(), CountFunctionName.S))
            {
                return new RunningAccumulator(globalColDef, context);
            }
            else if (IdentifierUtil.NamesEqual(this.GetName(), CountFunctionName.p))
            {
                return new SampleVarianceAccumulator(globalColDef, context);
            }
            else if (IdentifierUtil.NamesEqual(this.GetName(), CountFunctionName.X))
            {
                return new VarianceAccumulator(globalColDef, context);
            }
            else if (IdentifierUtil.NamesEqual(this.GetName(), CountFunctionName.h))
            {
                return new SampleStdDevAccumulator(globalColDef, context);
            }
            else if (IdentifierUtil.NamesEqual(this.GetName(), CountFunctionName.j))
            {
                return new StdDevAccumulator(globalColDef, context);
            }
            else if (IdentifierUtil.NamesEqual(this.GetName(), CountFunctionName.K))
            {
                return new MaxAccumulator(globalColDef, context);
            }
            else if (IdentifierUtil.NamesEqual(this.GetName(), CountFunctionName.e))
            {
                return new MinAccumulator(globalColDef, context);
            }
            else if (IdentifierUtil.NamesEqual(this.GetName(), CountFunctionName.r))
            {
                return new NumericAccumulator(globalColDef, context);
            }
            else if (IdentifierUtil.NamesEqual(this.GetName(), CountFunctionName.i))
            {
                return new RankingAccumulator(globalColDef, context);
            }
            else if (IdentifierUtil.NamesEqual(this.GetName(), CountFunctionName.M))
            {
                return new FrameAccumulator(globalColDef, context);
            }
            else if (IdentifierUtil.NamesEqual(this.GetName(), CountFunctionName.Q))
            {
                return new NthValueAccumulator(globalColDef, context, false);
            }
            else if (IdentifierUtil.NamesEqual(this.GetName(), CountFunctionName.C))
            {
                return new NthValueAccumulator(globalColDef, context, true);
            }
            else if (IdentifierUtil.NamesEqual(this.GetName(), CountFunctionName.A))
            {
                return new LastValueAccumulator(globalColDef, context);
            }
            else if (IdentifierUtil.NamesEqual(this.GetName(), CountFunctionName.O))
            {
                return new NtileAccumulator(globalColDef, context);
            }
            else if (IdentifierUtil.NamesEqual(this.GetName(), CountFunctionName.N))
            {
                return new RelativeRankAccumulator(globalColDef, context);
            }
            else
            {
                return new PassThroughAccumulator(globalColDef, context);
            }
        }
        /// <summary>
        /// True for NumericAccumulator and its subclasses, RowNumberAccumulator and
        /// DenseRankAccumulator, Max, Min and RelativeRank; the other accumulators keep the base
        /// answer false.
        /// </summary>
        protected bool HasFinalPass()
        {
            return accumulator.NeedsFinalPass();
        }
        /// <summary>
        /// Argument and extra arguments get the context before the accumulator is created, since
        /// CreateAccumulator reads the argument's column through GetRange. The main argument must
        /// already have been supplied through Swap, as Check.g is given argument != null. Calling
        /// this again replaces the accumulator and drops its state.
        /// </summary>
        public override void SetContext(IQueryContext context)
        {
            Check.g(argument != null);
            argument.SetContext(context);
            if (extraArguments != null)
            {
                foreach (ExpressionNode2 cExpression in extraArguments.CreateEnumerator())
                {
                    cExpression.SetContext(context);
                }
            }
            accumulator = CreateAccumulator(argument, context);
        }
        /// <summary>
        /// In collecting mode it resolves the extra arguments, then the main argument, and hands
        /// both with the frame settings to the accumulator; outside collecting mode it passes a
        /// null value, which makes ComputeValue return the held state unchanged.
        /// </summary>
        protected override IValueNode ComputeResult(IRow row)
        {
            IValueNode cValue;
            if (!collecting)
            {
                return accumulator.ComputeValue(null, null, 0, false, -1);
            }
            ItemList<IValueNode> cList = EvaluateArguments(row);
            IValueNode cValue1 = this.GetArgumentResult(row);
            cValue = accumulator.ComputeValue(cValue1, cList, GetFrameStart(), UsesRangeFrame(), GetFrameEnd());
            return cValue;
        }
        /// <summary>
        /// Extra arguments are evaluated only for their effect and their results are dropped. The
        /// returned value is read from the row slot bound in InsertChildren and converted by
        /// ToResult, not taken from the accumulator's own state field.
        /// </summary>
        public override IValueNode Evaluate(IRow row)
        {
            if (extraArguments != null)
            {
                foreach (ExpressionNode2 cExpression in extraArguments.CreateEnumerator())
                {
                    cExpression.Evaluate(row);
                }
            }
            IValueNode cValue = accumulator.GetRowResult(row);
            return cValue;
        }
        /// <summary>
        /// A ColumnReference2 tagged "*" sets isStar and is replaced by a TableRef over
        /// BoolConstant(DataKind.eMd, "1"), giving later code an expression it can resolve. The
        /// alias is the reference's title, or GetName() + "_" + aliasIndex when the title is blank;
        /// aliasIndex is not changed in this class, so such aliases end in "_1".
        /// </summary>
        private void SetArgument(ExpressionNode2 ex)
        {
            if (ex != null && ex is ColumnReference2)
            {
                ColumnReference2 cStarExpr = (ColumnReference2)ex;
                if (IdentifierUtil.NamesEqual(cStarExpr.GetTag(), "*"))
                {
                    isStar = true;
                    string text = cStarExpr.GetTitle();
                    if (IdentifierUtil.IsBlank(text))
                    {
                        text = GetName() + "_" + aliasIndex;
                    }
                    ex = new TableRef(new BoolConstant(DataKind.eMd, "1"), this, text);
                }
            }
            argument = ex;
        }
        /// <summary>
        /// Creates the list lazily so extraArguments stays null when there are no extras;
        /// GetSiblings, Evaluate and EvaluateArguments test for null, not for an empty list.
        /// </summary>
        private void AddArgument(ExpressionNode2 ex)
        {
            if (extraArguments == null)
            {
                extraArguments = new ItemList<ExpressionNode2>();
            }
            extraArguments.Add(ex);
        }
        /// <summary>
        /// Finds oldExpr by reference, replaces it or deletes it when newExpr is null, and stops at
        /// the first match. A list left empty is set back to null to keep the null-means-none rule;
        /// for example, extras [b] with ReplaceArgument(b, null) ends with extraArguments null.
        /// </summary>
        private void ReplaceArgument(ExpressionNode2 oldExpr, ExpressionNode2 newExpr)
        {
            if (extraArguments == null)
            {
                return;
            }
            for (int i = 0; i < extraArguments.CountItems(); i++)
            {
                ExpressionNode2 cExpression = extraArguments.GetAt(i);
                if ((object)oldExpr == cExpression)
                {
                    if (newExpr == null)
                    {
                        extraArguments.DeleteAt(i);
                    }
                    else
                    {
                        extraArguments.SetAt(i, newExpr);
                    }
                    break;
                }
            }
            if (extraArguments.CountItems() == 0)
            {
                extraArguments = null;
            }
        }
        protected ItemList<ExpressionNode2> GetArgumentList()
        {
            return extraArguments;
        }
        /// <summary>
        /// oldExpr null adds newExpr as the main argument if there is none yet, otherwise as an
        /// extra; oldExpr equal by reference to the main argument replaces it; anything else goes
        /// to the extra list. Example: Swap(null, a) then Swap(null, b) gives argument a and extras
        /// [b]. Once a '*' argument is set, later swaps are ignored unless this object is a
        /// GroupedExpression.
        /// </summary>
        public override void Swap(ExpressionNode2 oldExpr, ExpressionNode2 newExpr)
        {
            if (isStar && !(this is GroupedExpression))
            {
                return;
            }
            else if (oldExpr == null)
            {
                if (argument == null)
                {
                    SetArgument(newExpr);
                }
                else
                {
                    AddArgument(newExpr);
                }
            }
            else if ((object)oldExpr == argument)
            {
                SetArgument(newExpr);
            }
            else
            {
                ReplaceArgument(oldExpr, newExpr);
            }
        }
        /// <summary>
        /// Builds a new list each call with the main argument first and then the extras; returns
        /// null without a main argument, which AreEquivalent treats as matching only another null
        /// list.
        /// </summary>
        public override ItemList<ExpressionNode2> GetSiblings()
        {
            if (argument == null)
            {
                return null;
            }
            ItemList<ExpressionNode2> cList = new ItemList<ExpressionNode2>();
            cList.Add(argument);
            if (extraArguments != null)
            {
                cList.AddAll(extraArguments);
            }
            return cList;
        }
        public override int GetHashCode()
        {
            int num = base.GetHashCode();
            return num;
        }
        /// <summary>
        /// Follows the main argument and is false when there is none.
        /// </summary>
        public override bool IsRoot()
        {
            return argument != null && argument.IsRoot();
        }
        /// <summary>
        /// Fixed answers replace the parent delegation from ExpressionNode: an aggregate never
        /// reports itself as a leaf and always reports hidden.
        /// </summary>
        public override bool IsLeaf()
        {
            return false;
        }
        public override bool IsHidden()
        {
            return true;
        }
        /// <summary>
        /// Delegates to the main argument, so a main argument must be set before this is called.
        /// </summary>
        public override string GetText()
        {
            return argument.GetText();
        }
        /// <summary>
        /// True for RunningAccumulator and every accumulator derived from it here (Ranking,
        /// Variance, SampleVariance, SampleStdDev, StdDev); false before SetContext, while the
        /// accumulator is still null.
        /// </summary>
        public bool IsDirty()
        {
            return accumulator != null && accumulator is RunningAccumulator;
        }
        /// <summary>
        /// Compares the node name with "COUNT" through IdentifierUtil.NamesEqual, independent of
        /// which accumulator was chosen.
        /// </summary>
        public bool IsReadOnly()
        {
            return IdentifierUtil.NamesEqual(this.GetName(), "COUNT");
        }
        /// <summary>
        /// Uses the term's own label from functionTerm.n() when it is not blank, otherwise a key
        /// built from the whole term by DbUtilities.BuildExpressionKey.
        /// </summary>
        public override string GetTitle()
        {
            string text = functionTerm.n();
            if (IdentifierUtil.IsBlank(text))
            {
                return DbUtilities.BuildExpressionKey(functionTerm);
            }
            else
            {
                return text;
            }
        }
        public override int GetLevel()
        {
            return level;
        }
        public override void SetLevel(int level)
        {
            this.level = level;
        }
        public override int GetWeight()
        {
            return this.weight;
        }
        public override void SetWeight(int weight)
        {
            this.weight = weight;
        }
        public override IExpression[] GetPath()
        {
            IExpression[] cExpressions = new IExpression[]
            {
                this
            };
            return cExpressions;
        }
        /// <summary>
        /// Built once and reused: the type code comes from the accumulator's GetResultType, and
        /// size, precision and a size for that type come from SchemaDefinitions. The cached column
        /// keeps the ordinal of the first call, and GetRange re-wraps it for later ordinals.
        /// </summary>
        protected override IColumnInfo CreateFrame(int ordinal, int flags)
        {
            if (resultColumn != null)
            {
                return resultColumn;
            }
            int num = accumulator.GetResultType();
            int cType = SchemaDefinitions.GetDefaultSize(num);
            int num1 = SchemaDefinitions.GetDefaultPrecision(num);
            int cOption = SchemaDefinitions.GetSizeForType(num, cType);
            resultColumn = new ColumnDefinition3(ordinal, "", "", "", "", this.GetName(), GetTitle(), num, 0, cType, cOption, num1, false, false, false, true, true, false, false, null, null, null);
            return resultColumn;
        }
        /// <summary>
        /// The row passed to the latest InsertChildren, or null before any.
        /// </summary>
        public IRow GetChildList()
        {
            return childList;
        }
        /// <summary>
        /// Per-aggregate strategy holding one state object and the row slot index it was bound to.
        /// Initialize picks the state through CreateState, ComputeValue feeds values into
        /// Accumulate against that held state, and GetRowResult reads a state back from a row slot
        /// and converts it with ToResult. Subclasses vary the state type, the update rule,
        /// validation, result type and the final-pass answer.
        /// </summary>
        protected abstract class Accumulator
        {
            protected Accumulator(IColumnInfo columnInfo, IQueryContext context)
            {
                this.columnInfo = columnInfo;
                this.context = context;
            }
            /// <summary>
            /// Always throws; shared by the accumulators whose functions need ORDER BY in the OVER
            /// clause.
            /// </summary>
            protected static void ThrowOrderByRequired(string funcName)
            {
                throw new Exception("ORDER BY is mandated in the OVER clause for the function " + funcName + ".");
            }
            public virtual void ValidateOperands(string funcName, IExpression argument, IExpression expr, IExpression orderBy)
            {
            }
            protected IQueryContext GetContext()
            {
                return context;
            }
            /// <summary>
            /// Default conversion returns the state object itself as the row's value.
            /// </summary>
            public virtual IValueNode ToResult(CounterValue state)
            {
                return state;
            }
            /// <summary>
            /// Reuses the row's item at index when the row is long enough, otherwise makes a new
            /// ValueCounter(null). Example: a row of 3 items with index 3 gets a new counter, while
            /// index 1 reuses item 1, which must be a CounterValue or the cast throws.
            /// </summary>
            public virtual CounterValue CreateState(IRow row, int index, bool flag)
            {
                return row.Count <= index ? new ValueCounter(null) : (CounterValue)row.GetAt(index);
            }
            /// <summary>
            /// When value is null or value.HasValue() returns true, the held state comes back
            /// untouched and Accumulate is not called; otherwise Accumulate updates the held state.
            /// The state passed on is this accumulator's field, not anything read from a row.
            /// </summary>
            public IValueNode ComputeValue(IValueNode value, ItemList<IValueNode> args, int frameStart, bool rangeFrame, int frameEnd)
            {
                if (value == null || value.HasValue())
                {
                    return state;
                }
                else
                {
                    return this.Accumulate(state, value, args, frameStart, rangeFrame, frameEnd);
                }
            }
            /// <summary>
            /// Reads the slot fixed by Initialize; the row must hold a CounterValue there or the
            /// cast throws.
            /// </summary>
            public IValueNode GetRowResult(IRow row)
            {
                CounterValue rowState = (CounterValue)row.GetAt(this.index);
                IValueNode cValue = this.ToResult(rowState);
                return cValue;
            }
            /// <summary>
            /// Uses the argument column's type code from columnInfo.mm(), or -99 without column
            /// info, as for RowNumberAccumulator.
            /// </summary>
            public virtual int GetResultType()
            {
                int typeCode = columnInfo == null ? -99 : columnInfo.mm();
                return typeCode;
            }
            /// <summary>
            /// Must run before ComputeValue, since most Accumulate overrides dereference the state.
            /// Storing index first lets GetRowResult later read the same slot.
            /// </summary>
            public void Initialize(IRow row, int index, bool flag)
            {
                this.index = index;
                state = this.CreateState(row, index, flag);
            }
            public virtual bool NeedsFinalPass()
            {
                return false;
            }
            public abstract IValueNode Accumulate(CounterValue state, IValueNode value, ItemList<IValueNode> args, int frameStart, bool rangeFrame, int frameEnd);
            private IQueryContext context = null;
            private IColumnInfo columnInfo = null;
            private CounterValue state = null;
            private int index = 0;
        }
        /// <summary>
        /// Returns the state unchanged for every value, so the result is whatever CreateState
        /// supplied.
        /// </summary>
        private class PassThroughAccumulator : Accumulator
        {
            public PassThroughAccumulator(IColumnInfo columnInfo, IQueryContext context) : base(columnInfo, context)
            {
            }
            public override IValueNode Accumulate(CounterValue state, IValueNode value, ItemList<IValueNode> args, int frameStart, bool rangeFrame, int frameEnd)
            {
                return state;
            }
        }
        /// <summary>
        /// When state.HasValue() is true the value is stored after widening; otherwise it is
        /// combined with the state through Defaults.x. Every accepted value increments the count,
        /// which RunningAccumulator reads later.
        /// </summary>
        private class NumericAccumulator : Accumulator
        {
            public NumericAccumulator(IColumnInfo columnInfo, IQueryContext context) : base(columnInfo, context)
            {
            }
            /// <summary>
            /// Kinds D and T are unboxed as int and short and stored as long; kind r is unboxed as
            /// byte and stored as int; other kinds are stored as they are. Each unboxing cast
            /// requires the boxed type to match exactly.
            /// </summary>
            public override IValueNode Accumulate(CounterValue state, IValueNode value, ItemList<IValueNode> args, int frameStart, bool rangeFrame, int frameEnd)
            {
                if (state.HasValue())
                {
                    object converted;
                    if (value.GetKind() == Defaults.DefaultRegistry.D.g())
                    {
                        converted = (long)(int)value.GetValue();
                    }
                    else if (value.GetKind() == Defaults.DefaultRegistry.T.g())
                    {
                        converted = (long)(short)value.GetValue();
                    }
                    else if (value.GetKind() == Defaults.DefaultRegistry.r.g())
                    {
                        converted = (int)(byte)value.GetValue();
                    }
                    else
                    {
                        converted = value.GetValue();
                    }
                    state.SetValue(converted);
                }
                else
                {
                    state.SetValue(Defaults.x(state, value, GetContext()).GetValue());
                }
                state.Increment();
                return state;
            }
            /// <summary>
            /// Widens the argument's type code: 2 becomes 11, 10 and 11 become 12, and any other
            /// code is kept. Example: an argument column of type 11 gives a result type of 12.
            /// </summary>
            public override int GetResultType()
            {
                int baseType = base.GetResultType();
                int type;
                switch (baseType)
                {
                    case 2:
                        {
                            type = 11;
                            break;
                        }
                    case 10:
                    case 11:
                        {
                            type = 12;
                            break;
                        }
                    default:
                        {
                            type = baseType;
                            break;
                        }
                }
                return type;
            }
            public override bool NeedsFinalPass()
            {
                return true;
            }
        }
        /// <summary>
        /// Accumulates through NumericAccumulator and, when the result is read, combines the state
        /// with its count through Defaults.W. ToLong and ToBoxedValue are the hooks subclasses
        /// override.
        /// </summary>
        private class RunningAccumulator : NumericAccumulator
        {
            public RunningAccumulator(IColumnInfo columnInfo, IQueryContext context) : base(columnInfo, context)
            {
            }
            protected virtual long ToLong(CounterValue state)
            {
                return state.GetCount();
            }
            protected virtual object ToBoxedValue(IValueNode value)
            {
                return value.GetValue();
            }
            public override IValueNode Accumulate(CounterValue state, IValueNode value, ItemList<IValueNode> args, int frameStart, bool rangeFrame, int frameEnd)
            {
                return base.Accumulate(state, value, args, frameStart, rangeFrame, frameEnd);
            }
            /// <summary>
            /// A null state, or one whose HasValue() is true, is returned unchanged. Otherwise
            /// Defaults.W is applied to the state and ToLong(state), the result is boxed by
            /// ToBoxedValue and written back, so the row's state object holds the final value after
            /// this call.
            /// </summary>
            public override IValueNode ToResult(CounterValue state)
            {
                if (state == null || state.HasValue())
                {
                    return state;
                }
                IValueNode cValue = Defaults.W(state, this.ToLong(state));
                state.SetValue(this.ToBoxedValue(cValue));
                return state;
            }
            /// <summary>
            /// Always 8, computed on the first call and cached; the argument column's type is
            /// ignored, and RankingAccumulator inherits this value.
            /// </summary>
            public override int GetResultType()
            {
                if (resultType != -99)
                {
                    return resultType;
                }
                resultType = 8;
                return resultType;
            }
            int resultType = -99;
        }
        /// <summary>
        /// Keeps a RowListAccumulator state. On the first value whose HasValue() is false it
        /// decides once, from the value's kind, whether the argument is one of seven listed kinds;
        /// only then are values stored. The decision is per accumulator instance and never
        /// revisited, so a first value of another kind leaves later values unstored.
        /// </summary>
        private class RankingAccumulator : RunningAccumulator
        {
            public RankingAccumulator(IColumnInfo columnInfo, IQueryContext context) : base(columnInfo, context)
            {
            }
            public override CounterValue CreateState(IRow row, int index, bool flag)
            {
                return row.Count <= index ? new RowListAccumulator() : (CounterValue)row.GetAt(index);
            }
            public override IValueNode Accumulate(CounterValue state, IValueNode value, ItemList<IValueNode> args, int frameStart, bool rangeFrame, int frameEnd)
            {
                if (firstValue && !value.HasValue())
                {
                    int type = value.GetKind();
                    isNumeric = type == Defaults.DefaultRegistry.O.g() || type == Defaults.DefaultRegistry.e.g() || type == Defaults.DefaultRegistry.F.g() || type == Defaults.DefaultRegistry.D.g() || type == Defaults.DefaultRegistry.q.g() || type == Defaults.DefaultRegistry.r.g() || type == Defaults.DefaultRegistry.T.g();
                    firstValue = false;
                }
                if (isNumeric)
                {
                    state.SetValue(value);
                }
                return state;
            }
            /// <summary>
            /// Calls AppendEvaluated with the inherited result type 8 and the context; the state
            /// must be a RowListAccumulator, as CreateState makes it.
            /// </summary>
            public override IValueNode ToResult(CounterValue state)
            {
                if (state == null || state.HasValue())
                {
                    return state;
                }
                RowListAccumulator mType = (RowListAccumulator)state;
                mType.AppendEvaluated(this.GetResultType(), GetContext());
                return state;
            }
            private bool isNumeric = false;
            private bool firstValue = true;
        }
        /// <summary>
        /// Keeps a DoubleAccumulator state holding a count and a total.
        /// </summary>
        private class VarianceAccumulator : RunningAccumulator
        {
            public VarianceAccumulator(IColumnInfo columnInfo, IQueryContext context) : base(columnInfo, context)
            {
            }
            public override CounterValue CreateState(IRow row, int index, bool flag)
            {
                return row.Count <= index ? new DoubleAccumulator() : (CounterValue)row.GetAt(index);
            }
            /// <summary>
            /// runningTotal and state are the same object, so the count read here comes before this
            /// value; count + 1 drives the update and Increment at the end makes the stored count
            /// match. A first p(value, old total) is taken, the total becomes x(total, W(first,
            /// count + 1)), a second p uses the new total, and the product of both as doubles is
            /// combined into the state via x, or stored directly when HasValue() is true. Both p
            /// results must box doubles.
            /// </summary>
            public override IValueNode Accumulate(CounterValue state, IValueNode value, ItemList<IValueNode> args, int frameStart, bool rangeFrame, int frameEnd)
            {
                DoubleAccumulator runningTotal = (DoubleAccumulator)state;
                long count = runningTotal.GetCount();
                count++;
                IValueNode cValue1 = runningTotal.GetTotal();
                IValueNode cValue2 = Defaults.p(value, cValue1, GetContext());
                cValue1 = Defaults.x(cValue1, Defaults.W(cValue2, count), GetContext());
                runningTotal.SetTotal(cValue1);
                IValueNode cValue3 = Defaults.p(value, cValue1, GetContext());
                object deviation = cValue2.GetValue();
                object newDeviation = cValue3.GetValue();
                IValueNode cValue4 = new IntegerConstant(((double)deviation * (double)newDeviation));
                state.SetValue(state.HasValue() ? cValue4.GetValue() : Defaults.x(state, cValue4, GetContext()).GetValue());
                state.Increment();
                return state;
            }
            /// <summary>
            /// Returns the combined value unchanged; StdDevAccumulator and SampleStdDevAccumulator
            /// replace this with a square root.
            /// </summary>
            protected override object ToBoxedValue(IValueNode value)
            {
                return value.GetValue();
            }
        }
        private class SampleVarianceAccumulator : VarianceAccumulator
        {
            public SampleVarianceAccumulator(IColumnInfo columnInfo, IQueryContext context) : base(columnInfo, context)
            {
            }
            /// <summary>
            /// Passes one less than the count to Defaults.W; after 5 values, W receives 4 instead
            /// of 5.
            /// </summary>
            protected override long ToLong(CounterValue state)
            {
                return state.GetCount() - 1;
            }
        }
        private class SampleStdDevAccumulator : SampleVarianceAccumulator
        {
            public SampleStdDevAccumulator(IColumnInfo columnInfo, IQueryContext context) : base(columnInfo, context)
            {
            }
            /// <summary>
            /// Returns null when the combined value reports HasValue(), otherwise its square root;
            /// the value must box a double.
            /// </summary>
            protected override object ToBoxedValue(IValueNode value)
            {
                if (value.HasValue())
                {
                    return null;
                }
                else
                {
                    return Math.Sqrt(((double)value.GetValue()));
                }
            }
        }
        private class StdDevAccumulator : VarianceAccumulator
        {
            public StdDevAccumulator(IColumnInfo columnInfo, IQueryContext context) : base(columnInfo, context)
            {
            }
            /// <summary>
            /// Square root of the combined value, which must box a double for the unboxing cast.
            /// </summary>
            protected override object ToBoxedValue(IValueNode value)
            {
                return Math.Sqrt(((double)value.GetValue()));
            }
        }
        /// <summary>
        /// Counts accepted values and ignores what they hold; it has no column info, so its result
        /// type is fixed. When the flag given at Initialize is true, Accumulate leaves the state
        /// untouched.
        /// </summary>
        private class RowNumberAccumulator : Accumulator
        {
            public RowNumberAccumulator(IQueryContext context) : base(null, context)
            {
            }
            /// <summary>
            /// Stored as int to match result type 11; DenseRankAccumulator keeps the count as
            /// GetCount returns it.
            /// </summary>
            protected virtual object ToCountValue(CounterValue state)
            {
                return (int)state.GetCount();
            }
            /// <summary>
            /// Records flag for later Accumulate calls and starts a new counter with value 0.
            /// </summary>
            public override CounterValue CreateState(IRow row, int index, bool flag)
            {
                passThrough = flag;
                return row.Count <= index ? new ValueCounter(0) : (CounterValue)row.GetAt(index);
            }
            public override IValueNode Accumulate(CounterValue state, IValueNode value, ItemList<IValueNode> args, int frameStart, bool rangeFrame, int frameEnd)
            {
                if (passThrough)
                {
                    return state;
                }
                state.Increment();
                state.SetValue(this.ToCountValue(state));
                return state;
            }
            public override bool NeedsFinalPass()
            {
                return true;
            }
            public override int GetResultType()
            {
                return 11;
            }
            private bool passThrough = false;
        }
        /// <summary>
        /// Counts the same way as RowNumberAccumulator but stores the count without the int cast
        /// and reports type 12.
        /// </summary>
        private class DenseRankAccumulator : RowNumberAccumulator
        {
            public DenseRankAccumulator(IQueryContext context) : base(context)
            {
            }
            protected override object ToCountValue(CounterValue state)
            {
                return state.GetCount();
            }
            public override int GetResultType()
            {
                return 12;
            }
        }
        /// <summary>
        /// When state.HasValue() is true the incoming value replaces it; otherwise the value
        /// replaces the state only if state.CompareValue(value) is positive, so ties keep the
        /// current state. MinAccumulator does the same with a negative comparison.
        /// </summary>
        private class MaxAccumulator : Accumulator
        {
            public MaxAccumulator(IColumnInfo columnInfo, IQueryContext context) : base(columnInfo, context)
            {
            }
            public override IValueNode Accumulate(CounterValue state, IValueNode value, ItemList<IValueNode> args, int frameStart, bool rangeFrame, int frameEnd)
            {
                IValueNode cValue = state.HasValue() ? value : (state.CompareValue(value, GetContext()) > 0 ? value : state);
                state.SetValue(cValue.GetValue());
                return state;
            }
            public override bool NeedsFinalPass()
            {
                return true;
            }
        }
        private class MinAccumulator : Accumulator
        {
            public MinAccumulator(IColumnInfo columnInfo, IQueryContext context) : base(columnInfo, context)
            {
            }
            public override IValueNode Accumulate(CounterValue state, IValueNode value, ItemList<IValueNode> args, int frameStart, bool rangeFrame, int frameEnd)
            {
                IValueNode cValue = state.HasValue() ? value : (state.CompareValue(value, GetContext()) < 0 ? value : state);
                state.SetValue(cValue.GetValue());
                return state;
            }
            public override bool NeedsFinalPass()
            {
                return true;
            }
        }
        /// <summary>
        /// Skips values whose HasValue() is true and passes the rest, with the extra argument
        /// values (null when there are none), to ConcatAggregate.Accumulate.
        /// </summary>
        private class FrameAccumulator : Accumulator
        {
            public FrameAccumulator(IColumnInfo columnInfo, IQueryContext context) : base(columnInfo, context)
            {
            }
            public override CounterValue CreateState(IRow row, int index, bool flag)
            {
                return row.Count <= index ? new ConcatAggregate() : (CounterValue)row.GetAt(index);
            }
            public override IValueNode Accumulate(CounterValue state, IValueNode value, ItemList<IValueNode> args, int frameStart, bool rangeFrame, int frameEnd)
            {
                if (value.HasValue())
                {
                    return state;
                }
                ((ConcatAggregate)state).Accumulate(value, args, GetContext());
                return state;
            }
        }
        /// <summary>
        /// Requires ORDER BY and ignores the value: Accumulate only passes the frame start and
        /// range flag to the state. chained picks ChainedCountAggregate over CountAggregate for new
        /// states, and Accumulate casts every state to CountAggregate.
        /// </summary>
        private class NthValueAccumulator : Accumulator
        {
            public NthValueAccumulator(IColumnInfo columnInfo, IQueryContext context, bool chained) : base(columnInfo, context)
            {
                this.chained = chained;
            }
            public override void ValidateOperands(string funcName, IExpression argument, IExpression expr, IExpression orderBy)
            {
                if (orderBy == null)
                {
                    Accumulator.ThrowOrderByRequired(funcName);
                }
            }
            public override CounterValue CreateState(IRow row, int index, bool flag)
            {
                CounterValue iVar;
                if (row.Count > index)
                {
                    iVar = (CounterValue)row.GetAt(index);
                }
                else if (!chained)
                {
                    iVar = new CountAggregate();
                }
                else
                {
                    iVar = new ChainedCountAggregate();
                }
                return iVar;
            }
            public override IValueNode Accumulate(CounterValue state, IValueNode value, ItemList<IValueNode> args, int frameStart, bool rangeFrame, int frameEnd)
            {
                ((CountAggregate)state).Accumulate(frameStart, rangeFrame, GetContext());
                return state;
            }
            public override int GetResultType()
            {
                return 12;
            }
            private bool chained;
        }
        /// <summary>
        /// Passes chained = true, but the CreateState override makes new states
        /// ForwardingCountAggregate, so the flag picks nothing here; the inherited Accumulate casts
        /// that state to CountAggregate.
        /// </summary>
        private class LastValueAccumulator : NthValueAccumulator
        {
            public LastValueAccumulator(IColumnInfo columnInfo, IQueryContext context) : base(columnInfo, context, true)
            {
            }
            public override CounterValue CreateState(IRow row, int index, bool flag)
            {
                return row.Count <= index ? new ForwardingCountAggregate() : (CounterValue)row.GetAt(index);
            }
        }
        private class NtileAccumulator : Accumulator
        {
            public NtileAccumulator(IColumnInfo columnInfo, IQueryContext context) : base(columnInfo, context)
            {
            }
            /// <summary>
            /// New states start as RankAggregate(1); an existing row slot is reused as in the base.
            /// </summary>
            public override CounterValue CreateState(IRow row, int index, bool flag)
            {
                return row.Count <= index ? new RankAggregate(1) : (CounterValue)row.GetAt(index);
            }
            /// <summary>
            /// Besides ORDER BY, the argument must be a TableRef whose IsRoot is true, otherwise it
            /// throws.
            /// </summary>
            public override void ValidateOperands(string funcName, IExpression argument, IExpression expr, IExpression orderBy)
            {
                if (orderBy == null)
                {
                    Accumulator.ThrowOrderByRequired(funcName);
                }
                if (!(argument is TableRef) || !argument.IsRoot())
                {
                    throw new Exception("Only an outer scope or standalone expressions and sub-queries are allowed in the function 'NTILE'");
                }
            }
            /// <summary>
            /// The bucket count is read from the value on every call: its GetSize code must be 11
            /// (unboxed as int) or 12 (unboxed as long), and the count must be positive. Example:
            /// code 11 with value 4 passes 4 buckets, the frame end and the range flag to the
            /// state, while value 0 or -2 throws.
            /// </summary>
            public override IValueNode Accumulate(CounterValue state, IValueNode value, ItemList<IValueNode> args, int frameStart, bool rangeFrame, int frameEnd)
            {
                int type = value.GetSize();
                if (type != 11 && type != 12)
                {
                    throw new Exception("Only constant integer value is allowed in the 'NTILE' argument.");
                }
                long bucketCount = type == 11 ? (int)value.GetValue() : (long)value.GetValue();
                if (bucketCount <= 0)
                {
                    throw new Exception("Function 'NTILE' takes only positive integer values");
                }
                ((RankAggregate)state).Accumulate(bucketCount, frameEnd, rangeFrame);
                return state;
            }
        }
        /// <summary>
        /// New states are VarianceAggregate(0). The value is ignored: Finish gets the frame end,
        /// the range flag and whether frameStart is non-zero, which is false for the default start
        /// of 0. Needs ORDER BY and reports type 8.
        /// </summary>
        private class RelativeRankAccumulator : Accumulator
        {
            public RelativeRankAccumulator(IColumnInfo columnInfo, IQueryContext context) : base(columnInfo, context)
            {
            }
            public override CounterValue CreateState(IRow row, int index, bool flag)
            {
                return row.Count <= index ? new VarianceAggregate(0) : (CounterValue)row.GetAt(index);
            }
            public override void ValidateOperands(string funcName, IExpression argument, IExpression expr, IExpression orderBy)
            {
                if (orderBy == null)
                {
                    Accumulator.ThrowOrderByRequired(funcName);
                }
            }
            public override IValueNode Accumulate(CounterValue state, IValueNode value, ItemList<IValueNode> args, int frameStart, bool rangeFrame, int frameEnd)
            {
                ((VarianceAggregate)state).Finish(frameEnd, rangeFrame, frameStart != 0);
                return state;
            }
            public override bool NeedsFinalPass()
            {
                return true;
            }
            public override int GetResultType()
            {
                return 8;
            }
        }

        /// <summary>
        /// Null until SetContext; most methods of this class dereference it.
        /// </summary>
        private Accumulator accumulator = null;
        private AggregateTerm functionTerm = null;
        /// <summary>
        /// Main argument, set by the first Swap with a null oldExpr; may be a TableRef standing in
        /// for '*'.
        /// </summary>
        private ExpressionNode2 argument = null;
        /// <summary>
        /// Extra arguments after the main one; null means none and an empty list is never kept.
        /// </summary>
        private ItemList<ExpressionNode2> extraArguments = null;
        private int level = 0;
        private int weight = 0;
        /// <summary>
        /// Result column built once by CreateFrame.
        /// </summary>
        private IColumnInfo resultColumn = null;
        private IRow childList = null;
        /// <summary>
        /// Set once a '*' reference is seen; Swap then ignores changes, and CreateAccumulator
        /// throws for every name but the first two.
        /// </summary>
        private bool isStar = false;
        /// <summary>
        /// Chooses between feeding values and returning the held state in ComputeResult.
        /// </summary>
        private bool collecting = false;
        /// <summary>
        /// Shared by all instances and read only when building the alias for a blank-titled '*'.
        /// </summary>
        private static int aliasIndex = 1;
    }

    /// <summary>
    /// Base for nodes without text or sub-path: ComputeResult forwards to ComputeLeafResult, and
    /// level and weight are both int.MaxValue.
    /// </summary>
    internal abstract class LeafExpression : ExpressionNode, IValueNode, IExpression, IObjectCollection, ExpressionNode2
    {
        protected LeafExpression(string func, IExpression expr) : base(func, expr)
        {
        }
        protected override IValueNode ComputeResult(IRow row)
        {
            IValueNode cValue = ComputeLeafResult(row);
            return cValue;
        }
        /// <summary>
        /// Null text; CreateDescriptor replaces it with an empty string.
        /// </summary>
        public override string GetText()
        {
            return null;
        }
        public override int GetLevel()
        {
            return int.MaxValue;
        }
        public override int GetWeight()
        {
            return int.MaxValue;
        }
        public override IExpression[] GetPath()
        {
            IExpression[] cExpressions = new IExpression[]
            {
                this
            };
            return cExpressions;
        }
        protected abstract IValueNode ComputeLeafResult(IRow row);
    }

    /// <summary>
    /// A row of value nodes with a start index, a total and a per-instance serial number. total is
    /// kept apart from the item count, and Truncate only sets it without removing any item.
    /// </summary>
    internal class ExpressionList : ItemList<IValueNode>, IRow, System.Collections.Generic.IEnumerable<IValueNode>, System.Collections.IEnumerable, System.Collections.Generic.IList<IValueNode>, System.Collections.Generic.ICollection<IValueNode>
    {
        /// <summary>
        /// Empty row whose start index and total both begin at index.
        /// </summary>
        public ExpressionList(int index)
        {
            startIndex = index;
            total = index;
        }
        /// <summary>
        /// Items are copied through AddNode, so IRow items are flattened one level, then the start
        /// index and total are copied; the copy still gets its own serial.
        /// </summary>
        protected ExpressionList(IRow source)
        {
            foreach (IValueNode cValue in source)
            {
                AddNode(cValue);
            }
            startIndex = source.GetFirstIndex();
            total = source.GetTotal();
        }
        public int GetFirstIndex()
        {
            return startIndex;
        }
        public int GetTotal()
        {
            return total;
        }
        public void Truncate(int value)
        {
            total = value;
        }
        protected virtual ExpressionList CloneList()
        {
            ExpressionList cList = new ExpressionList(this);
            return cList;
        }
        /// <summary>
        /// Goes through the virtual CloneList so subclasses can return their own type.
        /// </summary>
        public IRow Clone2()
        {
            IRow cList = CloneList();
            return cList;
        }
        /// <summary>
        /// An IRow is spread into its items with Add, not AddNode, so only one level is flattened
        /// and an IRow nested inside stays a single item; anything else is added as it is.
        /// </summary>
        public virtual void AddNode(IValueNode newRow)
        {
            if (newRow is IRow)
            {
                foreach (IValueNode cValue in (IRow)newRow)
                {
                    Add(cValue);
                }
            }
            else
            {
                Add((IValueNode)newRow);
            }
        }
        public void RemoveNode(IValueNode newCell)
        {
            InsertAt(0, newCell);
        }
        /// <summary>
        /// Order-sensitive: starts at 1, then 31 * hash + item hash, with 0 for null. Items hashing
        /// to 2 and 3 give 31 * 1 + 2 = 33, then 31 * 33 + 3 = 1026; the arithmetic wraps on
        /// overflow in the default unchecked context.
        /// </summary>
        public override int GetHashCode()
        {
            int num = 1;
            foreach (IValueNode cValue in CreateEnumerator())
            {
                num = 31 * num + ((cValue == null) ? 0 : cValue.GetHashCode());
            }
            return num;
        }
        /// <summary>
        /// Values at or above Modulus come back unchanged. Others are squared modulo Modulus, and
        /// for values above Modulus / 2 that remainder is subtracted from Modulus. Example:
        /// Scramble(3) = 9.
        /// </summary>
        private long Scramble(long value)
        {
            if (value >= Modulus)
            {
                return value;
            }
            long num = value * value % Modulus;
            return (value > Modulus / 2) ? (Modulus - num) : num;
        }
        /// <summary>
        /// Appends the other row's items (flattened as in AddNode) and shifts startIndex by a
        /// twice-scrambled value, leaving total unchanged. Example: first index 3 gives Scramble(3)
        /// = 9, plus 1000000 is 1000009, Scramble of that is 3585588569, and the int cast in the
        /// default unchecked context wraps it to -709378727, which is added to startIndex.
        /// </summary>
        public void AppendList(IRow other)
        {
            foreach (IValueNode cValue in other)
            {
                AddNode(cValue);
            }
            startIndex += (int)Scramble(Scramble(other.GetFirstIndex()) + 1000000);
        }
        /// <summary>
        /// Boxes the content hash from GetHashCode, so rows with equal items in equal order give
        /// equal values.
        /// </summary>
        public object GetHashValue()
        {
            return this.GetHashCode();
        }
        /// <summary>
        /// Returns the instance serial, not an item position.
        /// </summary>
        public int GetLastIndex()
        {
            return serial;
        }
        private int startIndex = 0;
        private int total = 0;
        /// <summary>
        /// Taken from the static counter at construction, so each new instance, clones included,
        /// gets the next number.
        /// </summary>
        private int serial = nextSerial++;
        private static int nextSerial = 0;
        /// <summary>
        /// Bound for Scramble: inputs at or above it pass through unchanged.
        /// </summary>
        private static long Modulus = 4294967291;
    }
}
