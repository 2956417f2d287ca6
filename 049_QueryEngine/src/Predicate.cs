/*
 * A filter term made of SQL text and a three-valued state: null for unknown, true or false. And
 * and Or combine the states by three-valued logic and join the SQL, and And may also intersect the
 * two terms' value domains into new SQL. Not rewrites the term in place.
 */
using System;

namespace QueryEngine
{
	internal class Predicate
	{
		public Predicate(bool simple, string sql, bool? state, bool locked, Disjunction domain)
		{
			this.simple = simple;
			this.sql = sql;
			// Empty SQL becomes 1=1. Combine also uses 1=1 for any operand that is not simple.
			if (IdentifierComparer.IsNullOrEmpty(this.sql))
			{
				this.sql = "1=1";
			}
			this.state = state;
			this.locked = locked;
			this.domain = domain;
		}

		private static string Combine(Predicate left, Predicate right, string op)
		{
			return string.Concat(new string[]
			{
				"(",
				left.IsSimple() ? left.GetSql() : "1=1",
				op,
				right.IsSimple() ? right.GetSql() : "1=1",
				")"
			});
		}

		public bool? GetTristate()
		{
			return this.state;
		}

		public string GetSql()
		{
			return this.sql;
		}

		public bool IsSimple()
		{
			return this.simple;
		}

		public bool IsUnknown()
		{
			return !this.state.HasValue;
		}

		public bool IsFalse()
		{
			return this.state.HasValue && this.state.Equals(false);
		}

		public bool IsTrue()
		{
			return this.state.HasValue && this.state.Equals(true);
		}

		public Predicate And(Predicate other, ComparerSource comparer)
		{
			bool? flag = null;
			// True AND x gives x, returning other itself when it is unknown. False on either side
			// gives false, and two unknown sides stay unknown; for example, unknown AND false
			// gives false.
			if (this.IsTrue())
			{
				if (other.IsUnknown())
				{
					return other;
				}
				flag = other.state;
			}
			else if (other.IsTrue())
			{
				if (this.IsUnknown())
				{
					return this;
				}
				flag = this.state;
			}
			else if (this.IsFalse() || other.IsFalse())
			{
				flag = new bool?(false);
			}
			bool flag2 = this.IsSimple() && other.IsSimple();
			bool flag3 = this.locked || other.locked;
			Disjunction merged = null;
			// Domains are merged only while the result is still unknown, both terms are simple,
			// and SameDomain holds for the two domains.
			if (!flag.HasValue && flag2 && this.domain != null && other.domain != null && this.domain.SameDomain(other.domain))
			{
				merged = this.domain.Disjoin(other.domain, MergeMode.Intersect, comparer.eH(), comparer);
			}
			string text = null;
			if (merged != null)
			{
				if (merged.IsTautology())
				{
					// A merged domain that reports IsTautology marks the result false, and the
					// text then comes from Combine.
					flag = new bool?(false);
					if (ExecModel.TraceEnabled)
					{
						ExecModel.TraceMessage("!!! WHERE optimization got empty filter !!!");
					}
				}
				else
				{
					text = "(" + merged.CreateEnumerator() + ")";
					if (ExecModel.TraceEnabled && text != null)
					{
						string left = this.GetSql();
						string right = other.GetSql();
						// The trace fires only when the merged text differs from a plain AND of
						// the two SQL strings, in either order.
						if (!IdentifierComparer.NamesEqual(text, string.Concat(new string[]
						{
							"((",
							left,
							") AND (",
							right,
							"))"
						})) && !IdentifierComparer.NamesEqual(text, string.Concat(new string[]
						{
							"((",
							right,
							") AND (",
							left,
							"))"
						})))
						{
							ExecModel.TraceMessage("!!! WHERE optimization created new filter '" + text + "' !!!");
						}
					}
				}
			}
			if (text == null)
			{
				text = Predicate.Combine(this, other, " AND ");
			}
			return new Predicate(flag2, text, flag, flag3, merged);
		}

		public Predicate Or(Predicate other, bool force)
		{
			// Unless forced, a locked term refuses to be ORed and null is returned, which
			// FilterSet.Union relies on. The result is never locked and carries no domain.
			if (!force && (this.locked || other.locked))
			{
				return null;
			}
			bool? flag = null;
			if (this.IsFalse())
			{
				if (other.IsUnknown())
				{
					return other;
				}
				flag = other.GetTristate();
			}
			else if (other.IsFalse())
			{
				if (this.IsUnknown())
				{
					return this;
				}
				flag = this.GetTristate();
			}
			else if (this.IsTrue() || other.IsTrue())
			{
				flag = new bool?(true);
			}
			bool flag2 = this.IsSimple() && other.IsSimple();
			string text = Predicate.Combine(this, other, " OR ");
			return new Predicate(flag2, text, flag, false, null);
		}

		public Predicate Not()
		{
			// This changes the object itself and wraps its SQL in NOT (...). A term that is not
			// simple becomes true whatever it was. A simple term swaps true and false and stays
			// unknown if it was unknown.
			this.sql = ((this.sql != null) ? ("NOT (" + this.sql + ")") : null);
			if (!this.IsSimple())
			{
				this.state = new bool?(true);
				return this;
			}
			if (this.IsTrue())
			{
				this.state = new bool?(false);
			}
			else if (this.IsFalse())
			{
				this.state = new bool?(true);
			}
			return this;
		}

		private string sql;

		private bool? state;

		private bool simple;

		private bool locked;

		private Disjunction domain;
	}
}
