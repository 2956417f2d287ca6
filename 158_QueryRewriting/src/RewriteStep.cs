/*
 * Base class for chained rewrite steps. Run calls Process and, if a list was given, adds any
 * exception to Errors instead of rethrowing it. It then runs the parent step on the same
 * arguments, unless ErrorPolicy.t is true for the caught exception (or for null when none was
 * caught).
 */
using System;

namespace QueryRewriting
{
	internal abstract class RewriteStep : Qaj
	{
		protected internal readonly RewriteStep Parent;

		protected internal readonly ValueList<Exception> Errors;

		protected internal RewriteStep(RewriteStep a, ValueList<Exception> b)
			: base()
		{
			this.Parent = a;
			this.Errors = b;
		}

		public void Run(DbObject a, QueryContext b, RewriteContext d)
		{
			Exception h = null;
			bool l;
			try
			{
				this.Process(a, b, d);
			}
			catch (Exception ex)
			{
				h = ex;
				l = this.Errors == null;
				if (!l)
				{
					this.Errors.Add(ex);
				}
			}
			finally
			{
				l = this.Parent == null || ErrorPolicy.t(h);
				if (!l)
				{
					this.Parent.Run(a, b, d);
				}
			}
		}

		public abstract void Process(DbObject a, QueryContext b, RewriteContext d);
	}
}
