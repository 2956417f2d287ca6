/*
 * Runs a sub-query for each outer row and yields True when the result reports Ri(), otherwise
 * False. The outer column sources it depends on live in an ExecutionState2. Wrap hands the current
 * row to that state, then lets the base re-run the query, because the base clears its cache for
 * correlated operators. At execution the statement is copied, and CorrelationMatcher replaces
 * correlated column references with literals. The copy runs without state only if every argument
 * was replaced.
 */
namespace DataProvider {
    using System;

    internal class CorrelatedOperator
     : SubQueryOperatorBase
     {
        private RecordList2<IBaseNode>
        placeholders;

        private ExecutionState2
        correlation;

        /// <summary>
        /// When there are no arguments, true is passed for uncorrelated, so the base keeps one
        /// cached result for all rows instead of re-running per row.
        /// </summary>
        public CorrelatedOperator(RecordList2<ColumnSource> arguments, SourceExpression source, String name, IExpression parent, bool assignment, IFactory factory, ICompilationContext context) : base(source, name, parent, assignment, arguments == null || arguments.Length() == 0, factory, context)
        {
            this.correlation = new ExecutionState2(arguments);
            ItemEnumerator<ColumnSource> items = arguments.CreateEnumerator();
            try
            {
                // Each argument is re-parented: its former owner is told to point at this operator
                // in its place, and te(this) is called on the argument itself.
                while (items.MoveNext())
                {
                    ITypeNode argument = items.get_Current();
                    IExpression owner = argument.GetParentExpression();
                    if (owner != null)
                    {
                        owner.Link(argument, this);
                    }
                    argument.te(this);
                }
            }
            finally
            {
                if (items != null)
                {
                    ((IDisposable)items).Dispose();
                }
            }
            // With no arguments, a single dummy function node is added, so GetSubtree still
            // returns a non-empty list.
            if (arguments.Length() == 0)
            {
                this.placeholders = new RecordList2<IBaseNode>();
                this.placeholders.Add(new RewriteNode(new FunctionCall("dummy", new ItemList2<Expression>()), this, QualifiedName.Begin("dummy").U()));
            }
        }

        /// <summary>
        /// Builds a fresh list of the current arguments, so the copy made by CreateOperator does
        /// not share the list object with this instance.
        /// </summary>
        protected RecordList2<ColumnSource>
        CollectChildren()
        {
            RecordList2<ColumnSource> children = new RecordList2<ColumnSource>();
            ItemEnumerator<ColumnSource> items = this.correlation.q().CreateEnumerator();
            try
            {
                while (items.MoveNext())
                {
                    ColumnSource item = items.get_Current();
                    children.Add(item);
                }
            }
            finally
            {
                if (items != null)
                {
                    ((IDisposable)items).Dispose();
                }
            }
            RecordList2<ColumnSource> result = children;
            return result;
        }

        /// <summary>
        /// Only a type node is accepted as a replacement. Every argument receives it, but only the
        /// first placeholder that is the same object as oldNode is swapped.
        /// </summary>
        public override void Link(IBaseNode oldNode, IBaseNode newNode)
        {
            if (!(newNode is ITypeNode))
            {
                return;
            }
            RecordList2<ColumnSource> arguments = this.correlation.q();
            for (int index = 0; index < arguments.Length(); index++)
            {
                ColumnSource argument = arguments.GetAt(index);
                argument.Link(oldNode, newNode);
            }
            if (this.placeholders != null)
            {
                for (int position = 0; position < this.placeholders.Length(); position++)
                {
                    if (oldNode == this.placeholders.GetAt(position))
                    {
                        this.placeholders.SetAt(position, newNode);
                        break;
                    }
                }
            }
        }

        public override RecordList2<IBaseNode> GetSubtree()
        {
            RecordList2<IBaseNode> subtree;
            // Arguments take precedence; the placeholders are returned only when the argument list
            // is empty.
            if (this.correlation.q().Length() > 0)
            {
                subtree = new RecordList2<IBaseNode>();
                ItemEnumerator<ColumnSource> items = this.correlation.q().CreateEnumerator();
                try
                {
                    while (items.MoveNext())
                    {
                        IExpression item = items.get_Current();
                        subtree.Add((ITypeNode)item);
                    }
                }
                finally
                {
                    if (items != null)
                    {
                        ((IDisposable)items).Dispose();
                    }
                }
                RecordList2<IBaseNode> result = subtree;
                return result;
            }
            return this.placeholders;
        }

        protected override ColumnExprBase
        CreateOperator(SourceExpression source, String name, IExpression parent, bool assignment, IFactory factory, ICompilationContext context)
        {
            ColumnExprBase copy = new CorrelatedOperator(this.CollectChildren(), source, name, parent, assignment, factory, context);
            return copy;
        }

        public override bool IsConstant()
        {
            bool result = true;
            return result;
        }

        public override void Prepare(ICompilationContext context)
        {
            base.Prepare(context);
            // Base Prepare does nothing, so the real work here is the correlation state's own
            // preparation.
            this.correlation.l(context);
        }

        public override IElement Wrap(IChildCollection row)
        {
            // The row must reach the correlation state before base.Wrap, since base.Wrap may
            // execute the sub-query right away.
            this.correlation.g(row);
            IElement value = base.Wrap(row);
            return value;
        }

        protected override IScopeContext
        ExecuteSubQuery(SelectStatement statement, ExecutionState2 state)
        {
            // Example: with outer arguments t.a and t.b, both must appear in the copy as qualified
            // columns. If only t.a does, AllMatched is false, and the untouched statement runs
            // with the correlation state instead.
            if (this.correlation != null && this.correlation.q() != null && this.correlation.q().Length() != 0)
            {
                CorrelationMatcher matcher = new CorrelationMatcher(this.correlation);
                SelectStatement copy = (SelectStatement)statement.Gh();
                matcher.VisitNode(new ParsedStatement((ColumnSchemaRow)copy));
                if (matcher.AllMatched())
                {
                    return base.ExecuteSubQuery(copy, null);
                }
                return base.ExecuteSubQuery(statement, this.correlation);
            }
            else
            {
                return base.ExecuteSubQuery(statement, null);
            }
        }

        protected override bool IsValidResult(ResultSet result)
        {
            bool valid = result != null;
            return valid;
        }

        protected override IElement CreateResult(ResultSet result)
        {
            // Only whether the result reports Ri() matters; no column value is read.
            IElement value = result.Ri() ? (IElement)BooleanLiteral.True : (IElement)BooleanLiteral.False;
            return value;
        }
    }
}
