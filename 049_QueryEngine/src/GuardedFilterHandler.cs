/*
 * Extends QueryValidator so that, once a filter handler exists for the query, the handler also
 * judges filter expressions, sort items and aggregated columns. ResolveLeft locks this instance,
 * resets the per-call fields, runs the base resolution and rethrows PendingException if one was
 * set during it. ValidateQuery builds Resolver and Handler only when h.bs().S() is null, and
 * swallows any failure, which leaves Handler null. Each Is…Allowed check uses the base rule while
 * Handler is null. Otherwise it needs the handler's approval, and any handler exception counts as
 * false.
 */
using System;
using dlb211e;
namespace QueryEngine
{
    internal abstract class GuardedFilterHandler: QueryValidator
	{
		protected internal IFilterHandler Handler;
		
		protected internal ColumnCollection2 Resolver;
		
		protected internal System.Exception PendingException;
		
		public override IMappingSource ResolveLeft(SessionContext ab)
		{
			lock(this)
			{
				// Reset at the start of each call so that a handler, resolver or error from an
				// earlier query is not reused.
				PendingException = null;
				Handler = null;
				Resolver = null;
                IMappingSource fADi_A = base.ResolveLeft(ab);
				if(PendingException != null)
				{
					throw PendingException;
				}
				return fADi_A;
			}
		}
		
		/// <summary>
		/// Returns null in this class, which keeps the base rules in force.
		/// </summary>
		protected internal virtual IFilterHandler CreateHandler(ColumnCollection2 i, IQueryNode X)
		{
			IFilterHandler r = null;
			return r;
		}
		
		protected internal override IMappingSource ValidateQuery(ColumnSource h)
		{
			try
			{
				if(h.bs().S() == null)
				{
					Resolver = ColumnBinder.g(provider, h.bs());
                    Handler = CreateHandler(Resolver, h);
				}
			}
			catch(System.Exception)
			{
			}
			return base.ValidateQuery(h);
		}
		
		protected internal override bool IsExpressionAllowed(ExpressionBase i)
		{
			if(Handler == null)
			{
				return base.IsExpressionAllowed(i);
			}
			else
			{
				bool b_A;
                try
                {
                    // When TryMatch returns false or throws, the client-level rejections the
                    // handler collected are reported through RecordRejections.
                    b_A = Handler.TryMatch(i);
                }
                catch (System.Exception)
                {
                    b_A = false;
                }
				if(!b_A)
				{
					RecordRejections(ExecutionLevel.Client);
				}
				return b_A;
			}
		}
		
		protected internal override bool IsOrderByAllowed(OrderItem i)
		{
			if(Handler == null)
			{
				return base.IsOrderByAllowed(i);
			}
			else
			{
				try
				{
					// A sort item must pass both the base rule and the handler.
					if(base.IsOrderByAllowed(i))
					{
						return Handler.AcceptSort(i);
					}
				}
				catch(System.Exception)
				{
					return false;
				}
				return false;
			}
		}
		
		protected internal override bool IsAggregateAllowed(ColumnBase i_IC)
		{
			if(Handler == null)
			{
				return base.IsAggregateAllowed(i_IC);
			}
			else
			{
				try
				{
                    if (base.IsAggregateAllowed(i_IC))
                    {
                        return Handler.AcceptProjection(i_IC);
                    }
				}
				catch(System.Exception)
				{
					return false;
				}
				return false;
			}
		}
		
		/// <summary>
		/// Reports each rejection at level f. When the annotations map contains the rejected
		/// expression, that expression is swapped for its LeafExpression M() value before it is
		/// recorded, and the swap is written back into the RejectedFilter.
		/// </summary>
		private void RecordRejections(ExecutionLevel f)
		{
            Cursor2<RejectedFilter> v_SB = Handler.GetRejected().CreateEnumerator();
			try
			{
				while(v_SB.MoveNext())
				{
					RejectedFilter i_TB = v_SB.get_Current();
					if(i_TB.h == f)
					{
						if(GetAnnotations() != null && GetAnnotations().ContainsKey(i_TB.J))
						{
	                        i_TB.J = ((LeafExpression) i_TB.J).M();
						}
	                    RecordError(i_TB.J, f);
					}
				}
			}
			finally
			{
				((IDisposable)v_SB).Dispose();
			}
		}

		protected GuardedFilterHandler()
		{
		}
	}
}
