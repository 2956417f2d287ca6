/*
 * Abstract visitor holding an inner visitor, exposed by GetInner, that passes each non-null node
 * to the subclass's VisitNode and ignores null ones.
 */
using System;

namespace Aggregates
{
	internal abstract class VisitorBase<TResult> : IVisitor<TResult>
	{
		public VisitorBase(IVisitor<TResult> inner)
		{
			this.inner = inner;
		}

		public void Visit<TNode>(IVisitable<TNode, TResult> node)
		{
			try
			{
				bool flag = node != null;
				if (flag)
				{
					this.VisitNode<TNode>(node);
				}
			}
			catch (Exception)
			{
				// Rethrows unchanged, keeping the original stack trace.
				throw;
			}
		}

		public IVisitor<TResult> GetInner()
		{
			return this.inner;
		}

		protected abstract void VisitNode<TNode>(IVisitable<TNode, TResult> node);

		private IVisitor<TResult> inner;
	}
}
