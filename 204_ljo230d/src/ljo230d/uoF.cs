/*
 * Base for plan-tree nodes that carry a query, a context and child nodes. N(plan) registers this
 * node's columns under its depth. It then runs vv bottom-up over the uoF descendants, with levels
 * counted from 0 at this node, and finally calls XE(true) on the plan. MO likewise sends the
 * visitor to every child before calling vC on this node.
 */
using System;

namespace ljo230d
{
	internal abstract class uoF<TContext> : uEr<TContext>
	{
		private Car<uEJ<TContext>> children;
		private CQS query;
		private TContext context;

		protected uoF(TContext context, CQS query, uEJ<TContext> parent) : base(parent)
		{
			children = new Car<uEJ<TContext>>();
			this.query = query;
			this.context = context;
		}

		private Col GetColumn()
		{
			Col column = Sp(x());
			return column;
		}

		internal TContext d()
		{
			TContext result = context;
			return result;
		}

		public Car<uEJ<TContext>> V()
		{
			Car<uEJ<TContext>> result = children;
			return result;
		}

		public CQS x()
		{
			CQS result = query;
			return result;
		}

		/// <summary>
		/// Depth is the number of ancestors reached through Ay(), so a root gives 0.
		/// </summary>
		protected int N()
		{
			int depth = 0;
			for (uEJ<TContext> ancestor = Ay(); ancestor != null; ancestor = ancestor.Ay())
			{
				depth++;
			}
			return depth;
		}

		/// <summary>
		/// Exceptions from Sf are swallowed, so a throwing override never reaches the caller.
		/// </summary>
		protected void P()
		{
			try
			{
				Sf(children);
			}
			catch (Exception)
			{
			}
		}

		protected virtual void Sf(Car<uEJ<TContext>> items)
		{
			items.Clear();
		}

		protected override void MO<TResult>(uQW<TResult, TContext> visitor)
		{
			IIx<uEJ<TContext>> enumerator = V().x();
			try
			{
				while (enumerator.MoveNext())
				{
					uEJ<TContext> child = enumerator.Current;
					child.MA<TResult>(visitor);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			visitor.vC(this, d());
		}

		protected abstract void vv(int level, urW plan);

		public void N(urW plan)
		{
			this.m(plan);
			VisitChildren(0, plan);
			plan.XE(true);
		}

		public void m(urW plan)
		{
			Car<Col> columns = vR(plan, x());
			// Columns are registered under N(), the absolute depth, while vv receives levels
			// relative to the node where N(plan) started.
			plan.Rk(N(), columns);
		}

		/// <summary>
		/// Only uoF children are descended into, and each node's vv runs after its children's, so
		/// the deepest level is handled first; m is not called for the children here.
		/// </summary>
		private void VisitChildren(int level, urW plan)
		{
			IIx<uEJ<TContext>> enumerator = V().x();
			try
			{
				while (enumerator.MoveNext())
				{
					uEJ<TContext> child = enumerator.Current;
					uoF<TContext> node = child as uoF<TContext>;
					if (node != null)
					{
						node.VisitChildren(level + 1, plan);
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
			vv(level, plan);
		}

		/// <summary>
		/// By default there is at most one column: the source's Wn(), or none when that is null.
		/// </summary>
		protected virtual Car<Col> vR(urW plan, CQS source)
		{
			Car<Col> columns = new Car<Col>();
			Col column = GetColumn();
			if (column != null)
			{
				columns.Add(column);
			}
			return columns;
		}

		protected virtual Col Sp(CQS source)
		{
			Col column = source.Wn();
			return column;
		}
	}
}
