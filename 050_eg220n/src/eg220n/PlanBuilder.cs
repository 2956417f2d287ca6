/*
 * Dispatches a bDG node to one of two abstract builders. A node whose dS() is null is cast to a
 * boh handle and goes to CreateFromSpecific, other nodes go to CreateFromGeneric, and a null node
 * yields the default TResult.
 */
using System;

namespace eg220n
{
	internal abstract class PlanBuilder<TResult, TContext> : bnP<TResult, TContext>
	{
		public TResult Cr(bDG<TContext> node, TContext context)
		{
			TResult result;
			if (node != null && node.dS() == null)
			{
				result = this.BuildSpecific((boh<TContext>)node, context);
			}
			else
			{
				bool flag = node != null;
				if (flag)
				{
					result = this.BuildGeneric(node, context);
				}
				else
				{
					result = default(TResult);
				}
			}
			return result;
		}

		/// <summary>
		/// Initialize runs inside this constructor, before a derived constructor's body. It
		/// therefore sees derived field initializers but not fields assigned in that body;
		/// JoinPlanBuilder, for example, sets factory and source only afterwards.
		/// </summary>
		protected PlanBuilder(TContext context)
		{
			this.InitializeCore(context);
		}

		private TResult BuildGeneric(bDG<TContext> node, TContext context)
		{
			TResult result;
			try
			{
				result = this.CreateFromGeneric(node, context);
			}
			catch (Exception)
			{
				throw;
			}
			return result;
		}

		private TResult BuildSpecific(boh<TContext> handle, TContext context)
		{
			TResult result;
			try
			{
				result = this.CreateFromSpecific(handle, context);
			}
			catch (Exception)
			{
				throw;
			}
			return result;
		}

		public abstract TResult ET();

		protected abstract TResult CreateFromGeneric(bDG<TContext> node, TContext context);

		protected abstract TResult CreateFromSpecific(boh<TContext> handle, TContext context);

		protected abstract void Initialize(TContext context);

		private void InitializeCore(TContext context)
		{
			this.Initialize(context);
		}
	}
}
