/*
 * Represents one SQL condition as text, an optional known truth value, a positive flag, a
 * keep-separate flag and an optional filter context. And and Or build new predicates, folding
 * known true and false values so constants decide the result early. When both sides are positive
 * and unknown, And also tries to merge their filter contexts into one filter, and becomes known
 * false if the merged filter is empty. Negate changes the object it is called on instead of
 * returning a copy.
 */
using System;

namespace QueryEngine
{
	internal class Predicate
	{
		private string expression;

		/// <summary>
		/// Null means the value is unknown until evaluated; true or false mean the condition is
		/// constant.
		/// </summary>
		private System.Nullable<bool> knownValue;

		private bool positive;

		/// <summary>
		/// When set on either side, Or refuses to merge unless forced, and And passes the flag on
		/// to its result.
		/// </summary>
		private bool keepSeparate;

		private FilterContext filterContext;

		public Predicate(bool isPositive, string text, System.Nullable<bool> value, bool separate, FilterContext context)
		{
			positive = isPositive;
			expression = text;
			if (StringUtil2.IsEmpty(expression))
			{
				// Empty text is replaced by an always-true condition so that combined text stays
				// valid SQL.
				expression = "1=1";
			}
			knownValue = value;
			keepSeparate = separate;
			filterContext = context;
		}

		public System.Nullable<bool> GetKnownValue()
		{
			System.Nullable<bool> result = knownValue;
			return result;
		}

		public string GetExpression()
		{
			string result = expression;
			return result;
		}

		public bool IsPositive()
		{
			bool result = positive;
			return result;
		}

		public bool IsUnknown()
		{
			bool result = !knownValue.HasValue;
			return result;
		}

		public bool IsFalse()
		{
			bool result = knownValue.HasValue && knownValue.Equals((object)false);
			return result;
		}

		public bool IsTrue()
		{
			bool result = knownValue.HasValue && knownValue.Equals((object)true);
			return result;
		}

		public Predicate And(Predicate other, ExpressionContext context)
		{
			System.Nullable<bool> value = default(System.Nullable<bool>);
			// Example: true AND unknown returns other itself; true AND false takes false; unknown
			// AND unknown leaves value null.
			if (IsTrue())
			{
				if (other.IsUnknown())
				{
					return other;
				}
				value = other.knownValue;
			}
			else if (other.IsTrue())
			{
				if (IsUnknown())
				{
					return this;
				}
				value = knownValue;
			}
			else if (IsFalse() || other.IsFalse())
			{
				value = new System.Nullable<bool>(false);
			}
			bool bothPositive = IsPositive() && other.IsPositive();
			bool separate = keepSeparate || other.keepSeparate;
			FilterContext joined = null;
			// Contexts are merged only when the result is still unknown, both sides are positive,
			// and both contexts exist and can be combined.
			if (!value.HasValue && bothPositive && filterContext != null && other.filterContext != null && filterContext.CanCombine(other.filterContext))
			{
				joined = filterContext.Combine(other.filterContext, FilterOperator.And, context.GetMetadata());
			}
			string text = null;
			if (joined != null)
			{
				// An empty merged filter matches no row, so the predicate becomes known false.
				if (joined.IsEmpty())
				{
					value = new System.Nullable<bool>(false);
					if (ExecModel.tracingEnabled)
					{
						System.Console.Out.WriteLine("!!! WHERE optimization got empty filter !!!");
					}
				}
				else
				{
					text = "(" + joined.ToSql() + ")";
					if (ExecModel.tracingEnabled && text != null)
					{
						string left = GetExpression();
						string right = other.GetExpression();
						bool same;
						// The trace compares against the plain AND text in both orders and prints
						// only when the merge produced different text.
						if (!StringUtil2.AreEqual(text, "((" + left + ") AND (" + right + "))"))
						{
							same = StringUtil2.AreEqual(text, "((" + right + ") AND (" + left + "))");
						}
						else
						{
							same = true;
						}
						if (!same)
						{
							System.Console.Out.WriteLine("!!! WHERE optimization created new filter '" + text + "' !!!");
						}
					}
				}
			}
			if (text == null)
			{
				// Without a merged filter, the text is simply "(A AND B)" of both expressions.
				text = "(" + GetExpression() + " AND " + other.GetExpression() + ")";
			}
			return new Predicate(bothPositive, text, value, separate, joined);
		}

		public Predicate Or(Predicate other, bool force)
		{
			System.Nullable<bool> value = null;
			// Returning null tells PredicateSet.Or to keep both predicates apart.
			if (!force && (keepSeparate || other.keepSeparate))
			{
				return null;
			}
			// Example: false OR unknown returns other itself; any true side gives true; unknown OR
			// unknown stays unknown.
			if (IsFalse())
			{
				if (other.IsUnknown())
				{
					return other;
				}
				value = other.GetKnownValue();
			}
			else if (other.IsFalse())
			{
				if (IsUnknown())
				{
					return this;
				}
				value = GetKnownValue();
			}
			else if (IsTrue() || other.IsTrue())
			{
				value = new System.Nullable<bool>(true);
			}
			string left = GetExpression();
			string right = other.GetExpression();
			bool bothPositive = IsPositive() && other.IsPositive();
			// An OR result is never kept separate and carries no filter context.
			return new Predicate(bothPositive, "(" + left + " OR " + right + ")", value, false, null);
		}

		public Predicate Negate()
		{
			// Mutates this object. For example, known-true "x=1" becomes "NOT (x=1)" known false;
			// an unknown value stays unknown, and the positive flag is left unchanged.
			expression = ((expression != null) ? ("NOT (" + expression + ")") : null);
			if (IsTrue())
			{
				knownValue = new System.Nullable<bool>(false);
			}
			else if (IsFalse())
			{
				knownValue = new System.Nullable<bool>(true);
			}
			return this;
		}
	}
}
