/*
 * Models aggregate and value expression nodes of a query tree and drives aggregate evaluation
 * through pluggable window functions. Expression3 holds the key, the parent, an optional cached
 * value and column metadata for every node. Its FindItem returns a value stored with AddItem, or
 * else calls the subclass Evaluate. AggregateExpression collects its operands through Swap. Enter
 * must run before evaluation, because it enters each operand and builds the WindowFunction chosen
 * by the key. SetFlagged then points the window at the per-row AggregateState found at the node's
 * ordinal, Evaluate feeds each operand value to Step, and FindOwner finalizes that state.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace QueryRewriting {
    /// <summary>
    /// Base for tree expressions. It shares the parent, the key, lazily built column metadata, a
    /// list of attached objects and an optional cached value with its subclasses, which supply
    /// evaluation, child access and layout through the abstract members.
    /// </summary>
    internal abstract class Expression3 : ValueNode2, ITreeNode, IValueHolder {
        private ITreeNode parent;
        private string key;
        private ColumnInfo2 columnInfo;
        /// <summary>
        /// Objects attached with PushValue and removed with Detach; HasValue compares against them
        /// by reference.
        /// </summary>
        private ResultList<object> values = new ResultList<object>();
        /// <summary>
        /// Set by AddItem; while it is non-null, FindItem returns it and Evaluate is skipped.
        /// </summary>
        private IObjectHolder2 cachedValue = null;

        protected abstract ColumnInfo3 BuildColumnInfo(int index, int flags);
        protected abstract IObjectHolder2 Evaluate(IItemList items);
        public abstract void Swap(ILeafNode oldNode, ILeafNode newNode);
        public abstract ResultList<ILeafNode> GetChildren();
        public abstract bool IsRoot();
        public abstract string GetCaption();
        public abstract void Enter(IWriterCursor cursor);
        public abstract IObjectHolder2 FindOwner(IItemList items);
        public abstract ITreeNode[] GetAncestors();
        public abstract int GetOrdinal();
        public abstract int GetWidth();

        /// <summary>
        /// Passes null to the ValueNode2 base, so the held object starts empty; the key is what
        /// GetKey, GetLabel and Matches use.
        /// </summary>
        protected Expression3(string key, ITreeNode parent)
            : base((object)null) {
            this.parent = parent;
            this.key = key;
        }

        /// <summary>
        /// Compares the child lists of two nodes position by position with Matches. One null list
        /// against a non-null one is a mismatch, two null lists are a match, and differing sizes
        /// fail before any child is visited. Order matters, so children [a, b] and [b, a] match
        /// only if a matches b and b matches a.
        /// </summary>
        public static bool SameOperands(ITreeNode first, ITreeNode second, IWriterCursor cursor) {
            ResultList<ILeafNode> firstChildren = first.GetChildren();
            ResultList<ILeafNode> secondChildren = second.GetChildren();
            if ((firstChildren == null) ^ (secondChildren == null)) {
                return false;
            }
            if (firstChildren == null && secondChildren == null) {
                return true;
            }
            if (firstChildren.Size() != secondChildren.Size()) {
                return false;
            }
            for (int index = 0; index < firstChildren.Size(); index++) {
                ILeafNode firstChild = firstChildren.GetItemAt(index);
                ILeafNode secondChild = secondChildren.GetItemAt(index);
                if (!firstChild.Matches(secondChild, cursor)) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds metadata with empty table and type names, the caption as column and display name,
        /// and -99 as the type code. A null caption, which ValueExpression always returns, becomes
        /// an empty string.
        /// </summary>
        protected ColumnInfo3 BuildInfo(int index) {
            string caption = this.GetCaption();
            if (caption == null) {
                caption = "";
            }
            ColumnInfo3 result = new ColumnInfo3(index, "", "", caption, caption, this.GetKey(), this.GetLabel(), -99, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null);
            return result;
        }

        public bool IsLeaf() {
            bool result = false;
            return result;
        }

        public bool IsBranch() {
            bool result = false;
            return result;
        }

        public void AddItem(IObjectHolder2 value) {
            this.cachedValue = value;
        }

        public IObjectHolder2 GetFirst() {
            IObjectHolder2 result = this.cachedValue;
            return result;
        }

        /// <summary>
        /// Metadata is built once from the first call's index and flags and then cached. Every
        /// call, including later ones with another index, gets a fresh ColumnInfo3 from
        /// FromDescriptor that carries the requested index and the cached names.
        /// </summary>
        public ColumnInfo3 GetRange(int index, int flags) {
            if (this.columnInfo == null) {
                this.columnInfo = this.BuildColumnInfo(index, flags);
            }
            ColumnInfo3 result = ColumnInfo3.FromDescriptor(index, this.columnInfo.GetTableName(), this.columnInfo.GetTypeName(), this.columnInfo.GetColumnName(), this.columnInfo.GetDisplayName(), this.columnInfo);
            return result;
        }

        public string GetKey() {
            string result = this.key;
            return result;
        }

        /// <summary>
        /// Returns the parent given to the constructor, not a new node. The state queries below
        /// forward to it and answer false when there is no parent.
        /// </summary>
        public ITreeNode Copy() {
            ITreeNode result = this.parent;
            return result;
        }

        public void PushValue(object value) {
            this.values.Add(value);
        }

        public void Detach(object value) {
            this.values.Remove(value);
        }

        /// <summary>
        /// Uses reference comparison, because == on object operands does not call Equals; a null
        /// argument always yields false.
        /// </summary>
        public bool HasValue(object value) {
            bool result = false;
            if (value != null) {
                using (RowEnumerator<object> enumerator = this.values.Iterate()) {
                    while (enumerator.MoveNext()) {
                        if (value == enumerator.Current) {
                            result = true;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        public bool HasAllValues(ResultList<object> candidates) {
            bool result = false;
            if (candidates != null) {
                using (RowEnumerator<object> enumerator = candidates.Iterate()) {
                    while (enumerator.MoveNext()) {
                        if (this.HasValue(enumerator.Current)) {
                            result = true;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Nodes match only when their keys are equal under StringUtil2.AreEqual and their children
        /// match pairwise through SameOperands.
        /// </summary>
        public bool Matches(ITreeNode other, IWriterCursor cursor) {
            bool result;
            if (!StringUtil2.AreEqual(this.GetKey(), other.GetKey())) {
                result = false;
            } else {
                result = SameOperands(this, other, cursor);
            }
            return result;
        }

        /// <summary>
        /// A value stored with AddItem takes precedence. Otherwise each call runs Evaluate again,
        /// so an aggregate steps its window on every call.
        /// </summary>
        public IObjectHolder2 FindItem(IItemList items) {
            IObjectHolder2 result;
            if (this.cachedValue != null) {
                result = this.cachedValue;
            } else {
                result = this.Evaluate(items);
            }
            return result;
        }

        public virtual void SetOrdinal(int value) {
        }

        public virtual void SetWidth(int value) {
        }

        public virtual string GetLabel() {
            string result = this.GetKey();
            return result;
        }

        /// <summary>
        /// Forwards to the parent returned by Copy, as do the following Is* queries, and is false
        /// without a parent.
        /// </summary>
        public virtual bool HasChildren() {
            bool result = this.Copy() != null && this.Copy().HasChildren();
            return result;
        }

        public virtual bool IsHidden() {
            bool result = this.Copy() != null && this.Copy().IsHidden();
            return result;
        }

        public virtual bool IsSelected() {
            bool result = this.Copy() != null && this.Copy().IsSelected();
            return result;
        }

        public virtual bool IsExpanded() {
            bool result = this.Copy() != null && this.Copy().IsExpanded();
            return result;
        }

        public virtual bool IsVisible() {
            bool result = this.Copy() != null && this.Copy().IsVisible();
            return result;
        }

        public virtual bool IsDirty() {
            bool result = this.Copy() != null && this.Copy().IsDirty();
            return result;
        }

        public virtual bool IsLocked() {
            bool result = this.Copy() != null && this.Copy().IsLocked();
            return result;
        }

        public virtual bool IsNew() {
            bool result = this.Copy() != null && this.Copy().IsNew();
            return result;
        }

        public virtual void SetTable(ITableNode table) {
        }

        public virtual void Normalize() {
        }
    }

    /// <summary>
    /// An aggregate or window function call node. The first operand given through Swap becomes the
    /// main operand, whose value is fed to the window. Later operands are extras, whose values are
    /// collected into argValues.
    /// </summary>
    internal class AggregateExpression : Expression3, IFlaggedNode, ILeafNode, ITreeNode, IValueHolder, IObjectHolder2 {
        private WindowFunction window;
        private AliasedColumn function;
        private ILeafNode operand;
        private ResultList<ILeafNode> extraOperands;
        /// <summary>
        /// Set by Enter when an extra operand is neither root, visible nor dirty; it makes
        /// EnsureArgValues collect the values again on every evaluation.
        /// </summary>
        private bool hasNullOperand;
        private ResultList<IObjectHolder2> argValues;
        /// <summary>
        /// Index of this aggregate's state inside the items list. SetFlagged and FindOwner read it
        /// through GetArgCountForWindow.
        /// </summary>
        private int ordinal;
        private int width;
        private ColumnInfo3 columnInfo;
        private bool initialized;
        /// <summary>
        /// True for a '*' column argument, or for a DISTINCT operator that reports IsStarDistinct;
        /// only the two row-number functions accept it.
        /// </summary>
        private bool starArgument = false;

        /// <summary>
        /// The key is the function's name. The function itself is pushed as an attached value, and
        /// the node starts initialized, so Evaluate steps the window with real operand values.
        /// </summary>
        public AggregateExpression(AliasedColumn function, ITreeNode parent)
            : base(((Expression2)function).GetName(), parent) {
            this.function = function;
            this.PushValue(function);
            this.Initialize();
        }

        protected void Initialize() {
            this.initialized = true;
        }

        protected void Uninitialize() {
            this.initialized = false;
        }

        /// <summary>
        /// Needs the window that Enter creates; before Enter the field is null.
        /// </summary>
        protected void Dispatch(ITreeNode first, ITreeNode second, bool flag) {
            this.window.Handle(this.GetKey(), this.operand, first, second, flag);
        }

        public bool HasSpecialInner() {
            bool result = this.operand is DistinctOperator;
            return result;
        }

        /// <summary>
        /// Makes the window's current state the row at this node's ordinal in items; it must
        /// precede Evaluate so that Step works on that row's state.
        /// </summary>
        public void SetFlagged(IItemList items, bool flag) {
            this.window.Partition(items, this.GetArgCountForWindow(), flag);
        }

        protected virtual IObjectHolder2 EvaluateInner(IItemList items) {
            IObjectHolder2 result = this.operand.FindItem(items);
            return result;
        }

        public bool HasNullOperand() {
            bool result = this.hasNullOperand;
            return result;
        }

        /// <summary>
        /// Values are collected once and then reused, unless Enter flagged an extra operand, in
        /// which case they are read again for every row. With no extra operands the result stays
        /// null.
        /// </summary>
        private void EnsureArgValues(IItemList items) {
            if (this.argValues == null || this.HasNullOperand()) {
                this.argValues = this.CollectValues(items);
            }
        }

        protected virtual ResultList<IObjectHolder2> CollectValues(IItemList items) {
            ResultList<IObjectHolder2> result = null;
            if (this.extraOperands != null) {
                result = new ResultList<IObjectHolder2>();
                using (RowEnumerator<ILeafNode> enumerator = this.extraOperands.Iterate()) {
                    while (enumerator.MoveNext()) {
                        result.Add(enumerator.Current.FindItem(items));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Chooses the evaluator by comparing the key with FunctionNames. Row-number keys are
        /// matched first and accept a '*' argument; any other key with starArgument set throws an
        /// error record naming the upper-cased key. Unknown keys fall back to PassThroughFunction,
        /// which gets no owner, so its Step never deduplicates. Column metadata comes from the main
        /// operand's GetRange(-1, 0).
        /// </summary>
        protected virtual WindowFunction CreateWindow(ILeafNode node, IWriterCursor cursor) {
            ColumnInfo3 info = node.GetRange(-1, 0);
            WindowFunction result;
            if (StringUtil.NamesEqual(this.GetKey(), FunctionNames.RowNumber)) {
                result = new RowNumberFunction(this, cursor);
            } else if (StringUtil.NamesEqual(this.GetKey(), FunctionNames.BigRowNumber)) {
                result = new BigRowNumberFunction(this, cursor);
            } else {
                if (this.starArgument) {
                    throw ExceptionConverter.WrapRecord(new ErrorRecord(393217, "Aggregate function " + this.GetKey().ToUpper() + " cannot contain '*' argument"));
                }
                if (StringUtil.NamesEqual(this.GetKey(), FunctionNames.CachedType)) {
                    result = new CachedTypeFunction(this, info, cursor);
                } else if (StringUtil.NamesEqual(this.GetKey(), FunctionNames.Offset)) {
                    result = new OffsetEvaluator(this, info, cursor);
                } else if (StringUtil.NamesEqual(this.GetKey(), FunctionNames.Arithmetic)) {
                    result = new ArithmeticEvaluator(this, info, cursor);
                } else if (StringUtil.NamesEqual(this.GetKey(), FunctionNames.OffsetSqrt)) {
                    result = new OffsetSqrtEvaluator(this, info, cursor);
                } else if (StringUtil.NamesEqual(this.GetKey(), FunctionNames.Sqrt)) {
                    result = new SqrtEvaluator(this, info, cursor);
                } else if (StringUtil.NamesEqual(this.GetKey(), FunctionNames.Max)) {
                    result = new MaxFunction(this, info, cursor);
                } else if (StringUtil.NamesEqual(this.GetKey(), FunctionNames.Min)) {
                    result = new MinFunction(this, info, cursor);
                } else if (StringUtil.NamesEqual(this.GetKey(), FunctionNames.Widened)) {
                    result = new WidenedValueFunction(this, info, cursor);
                } else if (StringUtil.NamesEqual(this.GetKey(), FunctionNames.Numeric)) {
                    result = new NumericValueFunction(this, info, cursor);
                } else if (StringUtil.NamesEqual(this.GetKey(), FunctionNames.Chunked)) {
                    result = new ChunkedEvaluator(this, info, cursor);
                } else {
                    result = new PassThroughFunction(null, info, cursor);
                }
            }
            return result;
        }

        protected internal bool CanStream() {
            bool result = this.window.IsStreaming();
            return result;
        }

        protected bool IsFramed() {
            bool result = this.window.IsSorted();
            return result;
        }

        /// <summary>
        /// Must run after the operands are set and before SetFlagged, Evaluate, FindOwner or
        /// BuildColumnInfo, since all of them use the window created at the end. Every operand is
        /// entered with the same cursor.
        /// </summary>
        public override void Enter(IWriterCursor cursor) {
            Check.Assert(this.operand != null);
            this.operand.Enter(cursor);
            if (this.extraOperands != null) {
                using (RowEnumerator<ILeafNode> enumerator = this.extraOperands.Iterate()) {
                    while (enumerator.MoveNext()) {
                        ILeafNode node = enumerator.Current;
                        node.Enter(cursor);
                        if (!(node.IsRoot() || node.IsVisible() || node.IsDirty())) {
                            this.hasNullOperand = true;
                        }
                    }
                }
            }
            this.window = this.CreateWindow(this.operand, cursor);
        }

        /// <summary>
        /// When initialized, reads the main operand's value, refreshes argValues as needed and
        /// steps the window with that value. After Uninitialize the window is stepped with null,
        /// and Step then returns the current state unchanged.
        /// </summary>
        protected override IObjectHolder2 Evaluate(IItemList items) {
            IObjectHolder2 result;
            if (this.initialized) {
                IObjectHolder2 value = this.EvaluateInner(items);
                this.EnsureArgValues(items);
                result = this.window.Step(value);
            } else {
                result = this.window.Step(null);
            }
            return result;
        }

        protected virtual int GetArgCountForWindow() {
            int result = this.GetOrdinal();
            return result;
        }

        /// <summary>
        /// Lets each extra operand run its own FindOwner pass and discards those results, then
        /// finalizes the state stored at this node's ordinal.
        /// </summary>
        public override IObjectHolder2 FindOwner(IItemList items) {
            if (this.extraOperands != null) {
                using (RowEnumerator<ILeafNode> enumerator = this.extraOperands.Iterate()) {
                    while (enumerator.MoveNext()) {
                        enumerator.Current.FindOwner(items);
                    }
                }
            }
            IObjectHolder2 result = this.window.FinalizeRow(items, this.GetArgCountForWindow());
            return result;
        }

        /// <summary>
        /// A plain '*' column is replaced by a generated column that wraps the integer literal 1.
        /// Its label is the column's label, or key + "_" + aliasSuffix when that label is empty;
        /// for key COUNT and suffix 1 the label is COUNT_1.
        /// </summary>
        private void SetOperand(ILeafNode node) {
            if (node != null) {
                if (node is ColumnExpression2) {
                    ColumnExpression2 column = (ColumnExpression2)node;
                    if (StringUtil.NamesEqual(column.GetNodeText(), "*")) {
                        this.starArgument = true;
                        string label = column.GetLabel();
                        if (StringUtil.IsNullOrEmpty(label)) {
                            label = string.Concat(this.GetKey(), "_", aliasSuffix);
                        }
                        node = new GeneratedColumn(new VariableExpression(ValueKind.Integer, "1"), this, label);
                    }
                } else if (node is DistinctOperator) {
                    // For DISTINCT, the star flag is taken from the operator, so it is also
                    // cleared when the operator reports no star.
                    this.starArgument = ((DistinctOperator)node).IsStarDistinct();
                }
            }
            this.operand = node;
        }

        private void AddOperand(ILeafNode node) {
            if (this.extraOperands == null) {
                this.extraOperands = new ResultList<ILeafNode>();
            }
            this.extraOperands.Add(node);
        }

        /// <summary>
        /// Replaces the first extra operand that is the same reference as oldNode, or removes it
        /// when newNode is null. An emptied list is reset to null, so GetChildren and CollectValues
        /// see no extras.
        /// </summary>
        private void ReplaceOperand(ILeafNode oldNode, ILeafNode newNode) {
            if (this.extraOperands != null) {
                for (int index = 0; index < this.extraOperands.Size(); index++) {
                    if (oldNode == this.extraOperands.GetItemAt(index)) {
                        if (newNode == null) {
                            this.extraOperands.RemoveAt(index);
                        } else {
                            this.extraOperands.SetAt(index, newNode);
                        }
                        break;
                    }
                }
                if (this.extraOperands.Size() == 0) {
                    this.extraOperands = null;
                }
            }
        }

        protected ResultList<ILeafNode> GetOperandList() {
            ResultList<ILeafNode> result = this.extraOperands;
            return result;
        }

        public ResultList<IObjectHolder2> GetArgValues() {
            ResultList<IObjectHolder2> result = this.argValues;
            return result;
        }

        /// <summary>
        /// A null oldNode means append: the first such call fills the main operand and later calls
        /// add extras, so Swap(null, a) then Swap(null, b) gives operand a and extras [b].
        /// Otherwise oldNode is matched by reference, first against the main operand, then against
        /// the extras.
        /// </summary>
        public override void Swap(ILeafNode oldNode, ILeafNode newNode) {
            if (oldNode == null) {
                if (this.operand == null) {
                    this.SetOperand(newNode);
                } else {
                    this.AddOperand(newNode);
                }
            } else if (oldNode == this.operand) {
                this.SetOperand(newNode);
            } else {
                this.ReplaceOperand(oldNode, newNode);
            }
        }

        /// <summary>
        /// Puts the main operand first and then the extras, in a new list on each call; the result
        /// is null while no main operand is set.
        /// </summary>
        public override ResultList<ILeafNode> GetChildren() {
            ResultList<ILeafNode> result;
            if (this.operand == null) {
                result = null;
            } else {
                result = new ResultList<ILeafNode>();
                result.Add(this.operand);
                if (this.extraOperands != null) {
                    result.AddAll(this.extraOperands);
                }
            }
            return result;
        }

        public override int GetHashCode() {
            int result = base.GetHashCode();
            return result;
        }

        /// <summary>
        /// A star argument always makes the node non-root; otherwise the result follows the main
        /// operand.
        /// </summary>
        public override bool IsRoot() {
            bool result = !this.starArgument && this.operand != null && this.operand.IsRoot();
            return result;
        }

        public override bool HasChildren() {
            bool result = false;
            return result;
        }

        public override bool IsExpanded() {
            bool result = true;
            return result;
        }

        /// <summary>
        /// Needs the main operand to be set.
        /// </summary>
        public override string GetCaption() {
            string result = this.operand.GetCaption();
            return result;
        }

        public bool IsFlagged() {
            // True only once Enter has created a CachedTypeFunction window.
            bool result = this.window != null && this.window is CachedTypeFunction;
            return result;
        }

        public bool IsChecked() {
            bool result = StringUtil.NamesEqual(this.GetKey(), "COUNT");
            return result;
        }

        public override string GetLabel() {
            string result = this.function.GetSqlText();
            return result;
        }

        public override int GetOrdinal() {
            int result = this.ordinal;
            return result;
        }

        public override void SetOrdinal(int value) {
            this.ordinal = value;
        }

        public override int GetWidth() {
            int result = this.width;
            return result;
        }

        public override void SetWidth(int value) {
            this.width = value;
        }

        public override ITreeNode[] GetAncestors() {
            ITreeNode[] result = new ITreeNode[] { this };
            return result;
        }

        /// <summary>
        /// Built once and cached in this node's own field. The type code and sizes come from the
        /// window with useDefault true, so the SizeLimits defaults for that type are used instead
        /// of the operand's precision, scale and length.
        /// </summary>
        protected override ColumnInfo3 BuildColumnInfo(int index, int flags) {
            if (this.columnInfo == null) {
                int columnType = this.window.GetFunctionId();
                int maxSize = this.window.GetMaxSize(columnType, true);
                int scale = this.window.GetScale(columnType, true);
                int bufferSize = this.window.GetBufferSize(columnType, maxSize, true);
                this.columnInfo = new ColumnInfo3(index, "", "", "", "", this.GetKey(), this.GetLabel(), columnType, 0, maxSize, bufferSize, scale, false, false, false, true, true, false, false, null, null, null);
            }
            ColumnInfo3 result = this.columnInfo;
            return result;
        }

        private static int aliasSuffix = 1;
    }

    /// <summary>
    /// Base evaluator behind an AggregateExpression. Partition selects the AggregateState for the
    /// current row, Step feeds it one input value through Compute, and FinalizeRow turns a stored
    /// state into output through Finish. The static helpers throw error records for invalid OVER
    /// clauses.
    /// </summary>
    internal abstract class WindowFunction {
        private IWriterCursor context;
        private ColumnInfo2 columnInfo;
        /// <summary>
        /// The current row state, null until Partition runs.
        /// </summary>
        private AggregateState state;
        private AggregateExpression owner;

        protected abstract IObjectHolder2 Compute(AggregateState state, IObjectHolder2 value);

        protected static void ThrowOrderByRequired(string name) {
            throw ExceptionConverter.WrapRecord(new ErrorRecord(393217, "ORDER BY is required in the OVER clause for the function " + name + "."));
        }

        protected static void ThrowFrameNotAllowed(string name) {
            throw ExceptionConverter.WrapRecord(new ErrorRecord(393217, "A frame cannot be specified for the " + name + " window function."));
        }

        protected internal static void ThrowOrderByRequiredForFrame(string name) {
            throw ExceptionConverter.WrapRecord(new ErrorRecord(393217, "ORDER BY is required in the OVER clause for the function " + name + " when the window frame ROWS or RANGE is specified."));
        }

        protected internal static void ThrowDistinctNotSupported(string name) {
            throw ExceptionConverter.WrapRecord(new ErrorRecord(393217, "Keyword DISTINCT is not supported for the function " + name));
        }

        protected WindowFunction(AggregateExpression owner, ColumnInfo2 columnInfo, IWriterCursor context) {
            this.columnInfo = columnInfo;
            this.context = context;
            this.owner = owner;
        }

        public virtual void Handle(string name, ITreeNode operand, ITreeNode first, ITreeNode second, bool flag) {
        }

        protected AggregateExpression GetOwner() {
            AggregateExpression result = this.owner;
            return result;
        }

        protected IWriterCursor GetContext() {
            IWriterCursor result = this.context;
            return result;
        }

        protected virtual IObjectHolder2 Finish(AggregateState state) {
            IObjectHolder2 result = state;
            return result;
        }

        /// <summary>
        /// An index at or past the end of items yields a fresh ObjectValueNode holding null instead
        /// of an existing row state; otherwise the item is cast to AggregateState.
        /// </summary>
        protected virtual AggregateState SelectRow(IItemList items, int index, bool flag) {
            AggregateState result = items.Count <= index ? new ObjectValueNode(null) : (AggregateState)items.GetItemAt(index);
            return result;
        }

        /// <summary>
        /// When the owner's main operand is a DistinctOperator and a state is selected, a repeated
        /// value becomes Literal.Null through Deduplicate. Compute runs for a non-null value whose
        /// held object is present, or for any non-null value when RequiresValue is false; otherwise
        /// the state is returned untouched.
        /// </summary>
        public IObjectHolder2 Step(IObjectHolder2 value) {
            value = this.state == null || this.owner == null || !this.owner.HasSpecialInner() ? value : this.state.Deduplicate(value, this.GetContext());
            IObjectHolder2 result;
            if (value != null && (!value.IsHeldObjectEmpty() || !this.RequiresValue())) {
                result = this.Compute(this.state, value);
            } else {
                result = this.state;
            }
            return result;
        }

        /// <summary>
        /// Casts the item at index to AggregateState and passes it to Finish, which by default
        /// returns the state itself.
        /// </summary>
        public IObjectHolder2 FinalizeRow(IItemList items, int index) {
            AggregateState rowState = (AggregateState)items.GetItemAt(index);
            IObjectHolder2 result = this.Finish(rowState);
            return result;
        }

        /// <summary>
        /// Returns -99 when the window was given no column metadata.
        /// </summary>
        public virtual int GetFunctionId() {
            int result = this.columnInfo == null ? -99 : this.columnInfo.GetDataType();
            return result;
        }

        /// <summary>
        /// The SizeLimits defaults are used when there is no metadata or useDefault is true; only
        /// otherwise is the metadata's own precision returned. GetScale and GetBufferSize follow
        /// the same rule.
        /// </summary>
        public virtual int GetMaxSize(int columnType, bool useDefault) {
            int result = this.columnInfo == null || useDefault ? SizeLimits.DefaultPrecision(columnType) : this.columnInfo.GetPrecision();
            return result;
        }

        public virtual int GetScale(int columnType, bool useDefault) {
            int result = this.columnInfo == null || useDefault ? SizeLimits.DefaultScale(columnType) : this.columnInfo.GetScale();
            return result;
        }

        public virtual int GetBufferSize(int columnType, int maxSize, bool useDefault) {
            int result = this.columnInfo == null || useDefault ? SizeLimits.DefaultLength(columnType, maxSize) : this.columnInfo.GetLength();
            return result;
        }

        public void Partition(IItemList items, int index, bool flag) {
            this.state = this.SelectRow(items, index, flag);
        }

        public virtual bool RequiresValue() {
            bool result = true;
            return result;
        }

        public virtual bool IsStreaming() {
            bool result = false;
            return result;
        }

        public virtual bool IsSorted() {
            bool result = false;
            return result;
        }
    }

    /// <summary>
    /// Base for non-aggregate value nodes. Evaluation goes straight to EvaluateCore, the caption is
    /// null so BuildInfo uses an empty name, and ordinal and width report int.MaxValue.
    /// </summary>
    internal abstract class ValueExpression : Expression3, ILeafNode, ITreeNode, IValueHolder, IObjectHolder2 {
        protected abstract IObjectHolder2 EvaluateCore(IItemList items);

        protected ValueExpression(string key, ITreeNode parent)
            : base(key, parent) {
        }

        protected override IObjectHolder2 Evaluate(IItemList items) {
            IObjectHolder2 result = this.EvaluateCore(items);
            return result;
        }

        public override string GetCaption() {
            string result = null;
            return result;
        }

        public override int GetOrdinal() {
            int result = int.MaxValue;
            return result;
        }

        public override int GetWidth() {
            int result = int.MaxValue;
            return result;
        }

        public override ITreeNode[] GetAncestors() {
            ITreeNode[] result = new ITreeNode[] { this };
            return result;
        }
    }
}
