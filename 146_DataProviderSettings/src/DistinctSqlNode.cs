/*
 * Drops repeated values as they pass through a wrapped input node. FilterExpression keeps the
 * first occurrence of each value within a scope. It replaces later repeats, and null or empty
 * leaves, with the shared EmptyLeaf. Seen values are held per scope key and cleared by Prepare
 * after the input is prepared, so each run starts with nothing seen. SetInput rejects a star
 * input, and limits are handed to rC() rather than stored.
 */
namespace DataProviderSettings
{
    using System;
    using System.Collections;

    internal class DistinctSqlNode : ForwardingSqlNode
    {
        /// <summary>
        /// The outer key is the scope's lj() value. The inner map holds values that have already
        /// passed, and EmptyLeaf fills the map values only as a placeholder.
        /// </summary>
        private ColumnMap<int, ColumnMap<object, object>> seenValues = new ColumnMap<int, ColumnMap<object, object>>();

        public DistinctSqlNode(FunctionCall call, IParentNode parent) : base("DISTINCT", parent)
        {
            this.sw(call);
        }

        public override void SetInput(INode previous, INode next)
        {
            if ((next != null) && (next is ITreeNode))
            {
                if (StringUtil2.S(((ITreeNode) next).BU(), "*"))
                {
                    throw new Exception("Incorrect syntax near '*': " + this.rV());
                }
            }
            base.SetInput(previous, next);
        }

        public override void Prepare(ISchemaHost host)
        {
            base.Prepare(host);
            // The inner maps are emptied, not removed, so the outer map keeps its scope keys
            // between runs.
            IEnumerator enumerator = this.seenValues.Values.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    ((ColumnMap<object, object>) enumerator.Current).Clear();
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        public override void SetLimit(int limit)
        {
            if (this.rC() != null)
            {
                this.rC().SetLimit(limit);
            }
        }

        protected override ILeaf FilterExpression(ILeaf value)
        {
            if ((value == null) || value.IsEmpty())
            {
                return EmptyLeaf;
            }
            // The scope comes from the head node's rF() when rC() is set and rN() is true.
            // Otherwise every value shares DefaultScope, a ConstantValue of 0.
            INodeList scope = (this.rC() != null) && this.rC().rN() ? ((IHeadNode) this.rC()).rF() : DefaultScope;
            if (!this.seenValues.ContainsKey(scope.lj()))
            {
                this.seenValues.L(scope.lj(), new ColumnMap<object, object>());
            }
            ColumnMap<object, object> seen = this.seenValues.L(scope.lj());
            if (seen.ContainsKey(value.GetValue()))
            {
                return EmptyLeaf;
            }
            seen.L(value.GetValue(), EmptyLeaf);
            return value;
        }

        protected override ILeaf MapExpression(ILeaf value)
        {
            ILeaf result = value;
            return result;
        }

        private static ILeaf EmptyLeaf = NullExpressionFactory.q;
        private static INodeList DefaultScope = new ConstantValue(0);
    }
}
