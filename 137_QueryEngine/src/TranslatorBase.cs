/*
 * Generic mapper that sends a handler chain to one of two abstract translate steps and returns
 * what the subclass produces. Map2222 picks the expression step or the source step, and each step
 * rethrows any failure unchanged.
 */
using System;
using System.Data.Common;


namespace QueryEngine
{
	internal abstract class TranslatorBase<TResult, TContext> : IMapper<TResult, TContext>
	{
		public abstract TResult GetResult();

		protected abstract TResult TranslateSource(IHandlerSet<TContext> handlers, TContext context);

		protected abstract TResult TranslateExpr(SelectBuilderBase<TContext> builder, TContext context);

		protected abstract void Initialize(TContext context);

		/// <summary>
		/// Initialize runs here, inside the base constructor. A subclass's field initializers have
		/// already run at that point, but its constructor body has not, so nothing Initialize needs
		/// may come from that body.
		/// </summary>
		protected TranslatorBase(TContext context)
		{
			Setup(context);
		}

		private TResult TrySource(IHandlerSet<TContext> handlers, TContext context)
		{
			try
			{
				return TranslateSource(handlers, context);
			}
			catch (System.Exception)
			{
				throw;
			}
		}

		private TResult TryExpr(SelectBuilderBase<TContext> builder, TContext context)
		{
			try
			{
				return TranslateExpr(builder, context);
			}
			catch (System.Exception)
			{
				throw;
			}
		}

		public TResult Map2222(IHandlerSet<TContext> handlers, TContext context)
		{
			TResult result;
			// A handler with no successor is treated as a select builder and cast to it. Null
			// input returns default.
			if (handlers != null && handlers.GetNext() == null)
			{
				result = TryExpr((SelectBuilderBase<TContext>)handlers, context);
			}
			else if (handlers != null)
			{
				result = TrySource(handlers, context);
			}
			else
			{
				TResult empty = default(TResult);
				result = empty;
			}
			return result;
		}

		private void Setup(TContext context)
		{
			Initialize(context);
		}
	}
}
