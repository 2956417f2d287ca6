/*
 * Base class for rewrite rules. Evaluate calls Apply only when Matches is true, passing a
 * RewriteContext built from the same object. Subclasses choose their targets in Matches and their
 * steps in Apply.
 */
using System;

namespace QueryRewriting
{
	internal abstract class RewriteRule
	{
		protected internal readonly RewriteKind Kind;

		protected internal readonly QueryContext Context;

		protected internal readonly ValueList<Exception> Errors;

		protected internal RewriteRule(RewriteKind a, QueryContext b, ValueList<Exception> d)
		{
			this.Kind = a;
			this.Context = b;
			this.Errors = d;
		}

		public void Evaluate(DbObject a)
		{
			bool b = this.Matches(a);
			if (!b)
			{
				return;
			}
			this.Apply(a, RewriteContext.B(a));
		}

		public abstract void Apply(DbObject a, RewriteContext b);

		protected internal abstract bool Matches(DbObject a);

		/// <summary>
		/// True for a SourceItem that has an identifier and whose definition columns' j() is
		/// nonzero.
		/// </summary>
		protected internal static bool IsPlainSelect(DbObject a)
		{
			bool b, d;

			bool h = a is SourceItem;
			if (!h)
			{
				d = false;
			}
			else
			{
				b = true;
				h = !(a.GetDefinitionColumns().j() == 0);
				if (!h)
				{
					b = false;
				}
				h = !(a.GetIdentifier() == null);
				if (!h)
				{
					b = false;
				}
				d = b;
			}
			return d;
		}

		/// <summary>
		/// Insert, query-block and delete statements with an identifier match. A delete statement
		/// skips the column test.
		/// </summary>
		protected internal static bool HasAliasedSource(DbObject a)
		{
			bool b;
			bool d = !(a is InsertStatement2) && !(a is QueryBlock) && !(a is DeleteStatement3);
			if (!d)
			{
				b = (a.GetDefinitionColumns().j() != 0 || a is DeleteStatement3) && a.GetIdentifier() != null;
			}
			else
			{
				b = false;
			}
			return b;
		}

		public RewriteKind GetKind()
		{
			RewriteKind a = this.Kind;
			return a;
		}
	}
}
