/*
 * Swaps leaf expressions in a tree for OperandWrapper instances that share their text and title,
 * and gives a query context or a filter row to every wrapper. ResolveAll or AssignFilterAll
 * creates the cache that Visit reads, but only ResolveAll fills it. Visit walks children through
 * GetSiblings. It replaces only nodes that have no sibling list, have a parent and implement
 * ExpressionNode2.
 */
using System;

namespace QueryEngine
{
	internal class ExpressionVisitor
	{
		private ItemList<OperandWrapper> wrappers;

        /// <summary>
        /// Keyed by the lowercased "text-&gt;title" of each wrapper and created on first use by
        /// ResolveAll or AssignFilterAll.
        /// </summary>
        private WrapperCache cache;

        public ExpressionVisitor(ItemList<OperandWrapper> operandWrappers)
		{
			wrappers = operandWrappers;
		}

		private void Visit(IExpression expression)
		{
			// A non-null sibling list marks an inner node: its children are visited depth first,
			// and the node itself is never replaced.
			if (expression.GetSiblings() != null)
			{
				ColumnEnumerator<ExpressionNode2> children = expression.GetSiblings().CreateEnumerator();
                try
                {
                    while (children.MoveNext())
				    {
					    ExpressionNode2 child = children.Current;
					    Visit(child);
                    }
                }
                finally
                {
                    if (children != null)
                    {
                        ((IDisposable)children).Dispose();
                    }
                }
			}
            else
			{
				// In the leaf case, a cached wrapper with the same key takes the leaf's place in
				// its parent through Swap.
				ExpressionNode2 replacement = cache.Find(expression);
				if (replacement != null && expression.GetParent() != null && (expression is ExpressionNode2))
				{
					expression.GetParent().Swap((ExpressionNode2)expression, replacement);
				}
			}
		}

        public void ResolveAll(IQueryContext context)
		{
			if (cache == null)
			{
				cache = new WrapperCache();
			}
			ColumnEnumerator<OperandWrapper> items = wrappers.CreateEnumerator();
            try
            {
                while (items.MoveNext())
			    {
				    OperandWrapper wrapper = items.Current;
                    // Store overwrites by key, so when two wrappers share the same text and title
                    // only the last one can be found. Every wrapper still receives the context.
                    cache.Store(wrapper);
				    wrapper.SetContext(context);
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

        public void AssignFilterAll(IRow row)
		{
			if (cache == null)
			{
				cache = new WrapperCache();
			}
			ColumnEnumerator<OperandWrapper> items = wrappers.CreateEnumerator();
            try
            {
                while (items.MoveNext())
			    {
				    OperandWrapper wrapper = items.Current;
				    wrapper.SetFilter(row);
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

        public ItemList<OperandWrapper> GetWrappers()
		{
			ItemList<OperandWrapper> result;
			result = wrappers;
			return result;
		}

        public void VisitAll(ItemList<IExpression> expressions)
		{
			for (int index = 0; index < expressions.CountItems(); index++)
			{
				IExpression expression = expressions.GetAt(index);
				Visit(expression);
			}
		}
	}
}
