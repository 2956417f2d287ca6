/*
 * Wraps one aggregate call in the expression tree. It keeps a main argument and optional extra
 * arguments, and on Bind it binds them and picks an AggregateFunction by matching the alias
 * against the known function names. BindRow then gives the function the row and the slot that
 * holds its accumulator. Each EvaluateRow evaluates the argument (a literal one for '*'),
 * refreshes the extra-argument values and feeds the value to the function; while collecting is
 * off, the current state comes back untouched. EvaluateAggregate later reads the finished result
 * from the same slot.
 */
using System;

namespace JiraConnector
{
    /// <summary>
    /// This class stands for any function that applies to a set of elements.
    /// </summary>
    internal class AggregateExpression : ExpressionNode, IExpressionNode, IAggregateExpression
    {
        /// <summary>
        /// While collecting is false, EvaluateRow skips argument evaluation and ApplyValue(null)
        /// returns the accumulator unchanged; the constructor switches collecting on.
        /// </summary>
        protected void StartCollecting()
        {
            collecting = true;
        }

        protected void StopCollecting()
        {
            collecting = false;
        }

        /// <summary>
        /// Passes the alias and main argument, with the two given expressions, to the function's
        /// OnSetup, whose base implementation does nothing; aggregateFunction is null until Bind,
        /// so this must come after it.
        /// </summary>
        protected void ForwardAggregate(IExpression first, IExpression second)
        {
            aggregateFunction.OnSetup(GetAlias(), argument, first, second);
        }

        /// <summary>
        /// Must run before EvaluateRow: the function records the slot index, which ReadArgument
        /// uses later, and takes the accumulator from that slot, or a fresh EmptyCounter when the
        /// row has no such slot.
        /// </summary>
        public void BindRow(IValueRow row, int position, bool restart)
        {
            aggregateFunction.Initialize(row, position, restart);
            currentRow = row;
        }

        /// <summary>
        /// For a '*' argument every row contributes the literal 1, so an aggregate over n rows sees
        /// n ones whatever the columns hold.
        /// </summary>
        protected virtual IValue EvaluateValue(IValueRow row)
        {
            return isStar ? LiteralValue.One : argument.Evaluate(row);
        }

        public bool HasNonConstantArgs()
        {
            return hasNonConstantArgs;
        }

        /// <summary>
        /// Evaluates the extra arguments on the first call and afterwards only when Bind found a
        /// non-constant one; with only constant extras, such as a fixed separator, the first row's
        /// values are reused for all later rows.
        /// </summary>
        private void RefreshArguments(IValueRow row)
        {
            if (!(evaluatedArguments != null && !HasNonConstantArgs()))
            {
                evaluatedArguments = CollectArgumentValues(row);
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when there are no extra arguments, otherwise one
        /// value per extra argument in list order.
        /// </summary>
        protected virtual EntryList<IValue> CollectArgumentValues(IValueRow row)
        {
            EntryList<IValue> values = null;
            if (extraArguments != null)
            {
                values = new EntryList<IValue>();
                using (ItemEnumerator<IExpressionNode> items = extraArguments.GetIterator())
                {
                    while (items.MoveNext())
                    {
                        IExpressionNode item = items.Current;
                        values.Add(item.Evaluate(row));
                    }
                }
            }

            return values;
        }

        /// <summary>
        /// Chooses the implementation by alias through IdentifierComparer. The Count and RowNumber
        /// names are tested before the star check, so only they accept a '*' argument; a star with
        /// any other name throws. A name matching none of the listed ones gets a NullAggregate
        /// built with a null owner. The column descriptor comes from the node at position -1, level
        /// 0.
        /// </summary>
        protected virtual AggregateFunction CreateAggregateFunction(IExpressionNode node, IEvalContext context)
        {
            ColumnDescriptor column = node.GetColumnDescriptor(-1, 0);
            AggregateFunction function;
            if (IdentifierComparer.AreEqual(GetAlias(), FunctionNames.Count))
            {
                function = new StarCountAggregate(this, context);
            }
            else if (IdentifierComparer.AreEqual(GetAlias(), FunctionNames.RowNumber))
            {
                function = new RowNumberAggregate(this, context);
            }
            else if (isStar)
            {
                throw new Exception("Aggregate function " + GetAlias().ToUpper() + " cannot contain '*' argument");
            }
            else if (IdentifierComparer.AreEqual(GetAlias(), FunctionNames.Avg))
            {
                // avg
                function = new AverageAggregate(this, column, context);
            }
            else if (IdentifierComparer.AreEqual(GetAlias(), FunctionNames.Sum))
            {
                function = new SumAggregate(this, column, context);
            }
            else if (IdentifierComparer.AreEqual(GetAlias(), FunctionNames.Min))
            {
                function = new MinAggregate(this, column, context);
            }
            else if (IdentifierComparer.AreEqual(GetAlias(), FunctionNames.Max))
            {
                // max
                function = new MaxAggregate(this, column, context);
            }
            else if (IdentifierComparer.AreEqual(GetAlias(), FunctionNames.StdDev))
            {
                function = new StdDevAggregate(this, column, context);
            }
            else if (IdentifierComparer.AreEqual(GetAlias(), FunctionNames.Variance))
            {
                function = new VarianceAggregate(this, column, context);
            }
            else if (IdentifierComparer.AreEqual(GetAlias(), FunctionNames.First))
            {
                function = new FirstAggregate(this, column, context);
            }
            else if (IdentifierComparer.AreEqual(GetAlias(), FunctionNames.Last))
            {
                function = new LastAggregate(this, column, context);
            }
            else if (IdentifierComparer.AreEqual(GetAlias(), FunctionNames.GroupConcat))
            {
                function = new GroupConcatAggregate(this, column, context);
            }
            else if (IdentifierComparer.AreEqual(GetAlias(), FunctionNames.Rank))
            {
                function = new RankAggregate(this, column, context);
            }
            else
            {
                function = new NullAggregate(null, column, context);
            }

            return function;
        }

        protected bool IsDistinctAggregate()
        {
            return aggregateFunction.IsDistinct();
        }

        protected bool IsEmptyAggregate()
        {
            return aggregateFunction.IsEmpty();
        }

        /// <summary>
        /// Binding order matters: the argument and extras are bound first so
        /// CreateAggregateFunction can read the argument's column descriptor. An extra argument
        /// sets hasNonConstantArgs unless it is constant, windowed or holds a distinct aggregate,
        /// and that flag decides whether RefreshArguments re-evaluates extras per row. A null
        /// argument fails the Guard.Assert.
        /// </summary>
        public override void Bind(IEvalContext context)
        {
            Guard.Assert(argument != null);

            argument.Bind(context);

            if (extraArguments != null)
            {
                using (ItemEnumerator<IExpressionNode> items = extraArguments.GetIterator())
                {
                    while (items.MoveNext())
                    {
                        IExpressionNode item = items.Current;
                        item.Bind(context);
                        if (!(item.IsConstant() || item.IsWindowed() || item.HasDistinctAggregate()))
                        {
                            hasNonConstantArgs = true;
                        }
                    }
                }
            }

            aggregateFunction = CreateAggregateFunction(argument, context);
        }

        /// <summary>
        /// The argument is evaluated and the extra values refreshed before ApplyValue, so
        /// GetEvaluated already holds the current row's extras when the function accumulates; a
        /// null value passed to ApplyValue means no input and yields the current state.
        /// </summary>
        protected override IValue EvaluateRow(IValueRow row)
        {
            IValue result;
            if (!collecting)
            {
                result = aggregateFunction.ApplyValue(null);
            }
            else
            {
                IValue value = EvaluateValue(row);
                RefreshArguments(row);
                result = aggregateFunction.ApplyValue(value);
            }

            return result;
        }

        /// <summary>
        /// Extra arguments are evaluated as aggregates only for their side effects and their
        /// results are dropped; the returned value comes from the accumulator in the slot recorded
        /// by BindRow, through the function's GetResult.
        /// </summary>
        public override IValue EvaluateAggregate(IValueRow row)
        {
            if (extraArguments != null)
            {
                using (ItemEnumerator<IExpressionNode> items = extraArguments.GetIterator())
                {
                    while (items.MoveNext())
                    {
                        items.Current.EvaluateAggregate(row);
                    }
                }
            }

            return aggregateFunction.ReadArgument(row);
        }

        /// <summary>
        /// A bare '*' column becomes a ColumnReference on the number token 1 and marks the
        /// expression as star; an unnamed star gets the alias plus StarSuffix, so an alias of COUNT
        /// yields COUNT_1. Any other node is stored as given.
        /// </summary>
        private void SetArgument(IExpressionNode node)
        {
            NamedColumnExpression column = node as NamedColumnExpression;
            if (column != null && IdentifierComparer.AreEqual(column.GetColumnName(), "*"))
            {
                isStar = true;
                string alias = column.GetName();
                if (IdentifierComparer.IsNullOrEmpty(alias))
                {
                    alias = GetAlias() + "_" + StarSuffix;
                }

                node = new ColumnReference(new IIssueSource(TokenKind.Number, "1"), this, alias);
            }

            argument = node;
        }

        /// <summary>
        /// Creates the list lazily, so extraArguments stays null until the first extra argument
        /// arrives.
        /// </summary>
        private void AddExtraArgument(IExpressionNode node)
        {
            if (extraArguments == null)
            {
                extraArguments = new EntryList<IExpressionNode>();
            }

            extraArguments.Add(node);
        }

        /// <summary>
        /// Finds the first extra argument that is the same reference as oldNode and overwrites it,
        /// or deletes it when newNode is null. An emptied list is set back to null so GetChildren
        /// and CollectArgumentValues see no extras; with no match the list is left as it was.
        /// </summary>
        private void ReplaceExtraArgument(IExpressionNode oldNode, IExpressionNode newNode)
        {
            if (extraArguments == null)
            {
                return;
            }

            for (int index = 0; index < extraArguments.Size(); index++)
            {
                IExpressionNode current = extraArguments.GetAt(index);
                if (oldNode == current)
                {
                    if (newNode == null)
                    {
                        extraArguments.DeleteAt(index);
                    }
                    else
                    {
                        extraArguments.SetAt(index, newNode);
                    }

                    break;
                }
            }

            if (extraArguments.Size() == 0)
            {
                extraArguments = null;
            }
        }

        protected EntryList<IExpressionNode> GetExtraArguments()
        {
            return extraArguments;
        }

        public EntryList<IValue> GetEvaluated()
        {
            return evaluatedArguments;
        }

        /// <summary>
        /// A null oldNode appends: the first node becomes the main argument and later ones become
        /// extras. Once the main argument is a '*', every replacement is ignored unless this is a
        /// StarAggregateExpression. Matching is by reference.
        /// </summary>
        public override void ReplaceChild(IExpressionNode oldNode, IExpressionNode newNode)
        {
            if (isStar && !(this is StarAggregateExpression))
            {
                return;
            }

            if (oldNode == null)
            {
                if (argument == null)
                {
                    SetArgument(newNode);
                }
                else
                {
                    AddExtraArgument(newNode);
                }
            }
            else if (oldNode == argument)
            {
                SetArgument(newNode);
            }
            else
            {
                ReplaceExtraArgument(oldNode, newNode);
            }
        }

        /// <summary>
        /// Builds a new list on each call, main argument first and extras after; returns null until
        /// a main argument is set.
        /// </summary>
        public override EntryList<IExpressionNode> GetChildren()
        {
            if (argument == null)
            {
                return null;
            }

            EntryList<IExpressionNode> children = new EntryList<IExpressionNode>();
            children.Add(argument);
            if (extraArguments != null)
            {
                children.AddAll(extraArguments);
            }

            return children;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Only the main argument decides constancy; extras are not consulted, and with no argument
        /// the result is false.
        /// </summary>
        public override bool IsConstant()
        {
            return argument != null && argument.IsConstant();
        }

        public override bool IsCorrelated()
        {
            return false;
        }

        public override bool IsAggregate()
        {
            return true;
        }

        public override string GetRawText()
        {
            return argument.GetRawText();
        }

        public bool IsAverage()
        {
            return aggregateFunction != null && aggregateFunction is AverageAggregate;
        }

        public bool IsCountAll()
        {
            return IdentifierComparer.AreEqual(GetAlias(), "COUNT");
        }

        /// <summary>
        /// The label comes from the table reference given to the constructor, which must implement
        /// IResultItem or the cast throws InvalidCastException.
        /// </summary>
        public override string GetName()
        {
            return ((IResultItem)tableReference).GetLabel();
        }

        public override int GetMinWidth()
        {
            return minWidth;
        }

        public override void SetMinWidth(int width)
        {
            minWidth = width;
        }

        public override int GetMaxWidth()
        {
            return maxWidth;
        }

        public override void SetMaxWidth(int width)
        {
            maxWidth = width;
        }

        public override IExpression[] GetOperands()
        {
            return new IExpression[] { this };
        }

        /// <summary>
        /// Built once and cached in columnDescriptor, and it needs Bind first. Size comes from the
        /// function's GetPosition; with useDefault true, the base AggregateFunction takes width,
        /// scale and precision from SizeCalculator for that size rather than from column metadata.
        /// </summary>
        protected override ColumnDescriptor CreatePlanColumn(int position, int level)
        {
            if (columnDescriptor == null)
            {
                int size = aggregateFunction.GetPosition();
                int width = aggregateFunction.ComputeWidth(size, true);
                int scale = aggregateFunction.ComputeScale(size, true);
                int precision = aggregateFunction.ComputePrecision(size, width, true);
                columnDescriptor = new ColumnDescriptor(position, "", "", "", "", GetAlias(), GetName(), size, 0, width, precision, scale, false, false, false, true, true, false, false, null, null, null);
            }

            return columnDescriptor;
        }

        public IValueRow GetCurrentRow()
        {
            return currentRow;
        }

        /// <summary>
        /// Null until Bind; apart from IsAverage, the members that read it need Bind to have run
        /// first.
        /// </summary>
        private AggregateFunction aggregateFunction;

        private ITableReference tableReference;

        private IExpressionNode argument;

        /// <summary>
        /// Kept null rather than empty when there are no extra arguments.
        /// </summary>
        private EntryList<IExpressionNode> extraArguments;

        private bool hasNonConstantArgs;

        /// <summary>
        /// Extra-argument values from the last refresh, exposed through GetEvaluated.
        /// </summary>
        private EntryList<IValue> evaluatedArguments;

        private int minWidth;

        private int maxWidth;

        private ColumnDescriptor columnDescriptor;

        private IValueRow currentRow;

        private bool collecting;

        /// <summary>
        /// Only read, so every unnamed star alias gets the same suffix.
        /// </summary>
        private static int StarSuffix = 1;

        private bool isStar = false;

        /// <summary>
        /// Names the node after the reference, registers the reference as an observer so
        /// ContainsObserver finds it, and starts in collecting mode.
        /// </summary>
        public AggregateExpression(ITableReference reference, IExpression innerExpression) : base(reference.GetName(), innerExpression)
        {
            tableReference = reference;
            Attach(reference);

            StartCollecting();
        }
    }
}
