namespace oto220r
{
	using System;

	/// <summary>
	/// Summary description for NormalizationUtilities.
	/// </summary>
	/// <remarks>
	/// Selecting just the relevant clauses from the where clause.
	/// </remarks>
	
	internal sealed class JHo
	{
		/// <summary>
		/// Joins two conditions with AND. When one is null the other is returned as it is, and when
		/// both are null the result is null.
		/// </summary>
		public static JoJ H(JoJ first, JoJ second)
		{
			JoJ result;

			if (first != null && second != null)
			{
				result = new JoY(first, JFE.AND_OPERATOR, second);
			}
			else if (first != null)
			{
				result = first;
			}
			else
			{
				result = second;
			}

			return result;
		}

		/// <summary>
		/// Walks the suffix chain to its end and attaches the new suffix there. Every level is
		/// rebuilt on the way back, so the input column is never changed in place.
		/// </summary>
		public static JCF g(JCF column, JCF suffixColumn, JiZ kind, bool firstOption, bool secondOption, Job condition)
		{
			JCF result = column;
			if (column.Q() != null)
			{
                // Recursive
				JFS suffix = column.Q();
				JCF combined = g(suffix.Q(), suffixColumn, kind, firstOption, secondOption, condition);

				JFS newSuffix = new JFS(suffix.H(), combined, suffix.I(), suffix.v(), suffix.y());

				result = new JCF(result.A(), result.j(), result.t(), result.e(), newSuffix, result.O(), result.l(), result.v(), result.y(), result.Z());
			}
			else
			{
				JFS suffix = new JFS(kind, suffixColumn, condition, secondOption, firstOption);
				result = new JCF(result.A(), result.j(), result.t(), result.e(), suffix, result.O(), result.l(), result.v(), result.y(), result.Z());
			}
			return result;
		}

		/// <summary>
		/// Replaces oldSuffix wherever it sits in the chain. When nothing matches, the same
		/// instance comes back, so callers can test for a change by reference.
		/// </summary>
		public static JCF Eh(JCF column, JFS oldSuffix, JFS newSuffix)
		{
			JCF result;
			if (null == column)
			{
				result = column;
			}
			else if (null == oldSuffix)
			{
				result = column;
			}
			else if (oldSuffix.Equals(column.Q()))
			{
				result = new JCF(column.A(), column.j(), column.t(), column.e(), newSuffix, column.O(), column.l(), column.v(), column.y(), column.Z());
			}
			else if (column.Q() != null)
			{
				JFS suffix = column.Q();
				JCF next = suffix.Q();
				JCF replaced = Eh(next, oldSuffix, newSuffix);
				if (replaced != next)
				{
					result = new JCF(column.A(), column.j(), column.t(), column.e(), new JFS(suffix.H(), replaced, suffix.I(), suffix.v(), suffix.y()), column.O(), column.l(), column.v(), column.y(), column.Z());
				}
				else
				{
					result = column;
				}
			}
			else
			{
				result = column;
			}

			return result;
		}

		/// <summary>
		/// Rewrites the parts of an expression that the visitor accepts
		/// and keeps everything else.
		/// </summary>
		/// <param name="expression"> the expression To reduce </param>
		/// <param name="parent"> the value to use </param>
		/// <param name="visitor"> The expression visitor </param>
		/// <returns> The reduced expression </returns>
		public static JoJ EY(JoJ expression, JoJ parent, JHJ visitor)
		{
			JoJ result;
			// An accepted node is handed to the visitor and its children are not visited.
			if (visitor.Vs(expression, parent))
			{
				result = visitor.VL(expression, parent);
			}
			else if (expression is JoY)
			{
				JoY junction = (JoY) expression;
				JoJ left = junction.f();
				JoJ right = junction.S();

				left = EY(left, expression, visitor);
				right = EY(right, expression, visitor);
				// Nodes are rebuilt only when a child changed, so an unchanged tree keeps its
				// identity.
				if (left != junction.f() || right != junction.S())
				{
					result = new JoY(left, junction.v(), right);
				}
				else
				{
					result = expression;
				}

			}
			else if (expression is Joi)
			{
				JoJ operand = ((Joi) expression).N();
				JoJ reduced = EY(operand, expression, visitor);
				if (reduced != operand)
				{
					result = new Joi(reduced, ((Joi) expression).x(), ((Joi) expression).H(), ((Joi) expression).y());
				}
				else
				{
					result = expression;
				}

			}
			else if (expression is JoN)
			{
				// This branch is reached only after the same check failed above, so it always
				// keeps the expression as it is.
				if (visitor.Vs(expression, parent))
				{
					result = visitor.VL(expression, parent);
				}
				else
				{
					result = expression;
				}
			}
			else if (expression is Joq)
			{
				Joq negation = (Joq) expression;
				JoJ operand = negation.r();

				JoJ reduced = EY(operand, expression, visitor);
				if (reduced != operand)
				{
					result = new Joq(reduced);
				}
				else
				{
					result = expression;
				}

			}
			else if (expression is JoE)
			{
				JoE comparison = (JoE) expression;
				JoJ left = comparison.N();
				JoJ right = comparison.l();

				left = EY(left, expression, visitor);
				right = EY(right, expression, visitor);
				if (left != comparison.N() || right != comparison.l())
				{
					result = new JoE(left, comparison.y(), comparison.H(), right, comparison.NX());
				}
				else
				{
					result = expression;
				}

			}
			else if (expression is Jog)
			{
				Jog function = (Jog) expression;
				Jqd<JoJ> arguments = new Jqd<JoJ>();
				bool changed = false;
				foreach (JoJ argument in function.A())
				{
					JoJ reduced = EY(argument, function, visitor);
					arguments.Add(reduced);
					if (reduced != argument)
					{
						changed = true;
					}
				}

				if (changed)
				{
					result = new Jog(function.f(), function.r(), arguments, function.t());
				}
				else
				{
					result = expression;
				}
			}
			else if (expression is JFX)
			{
				JFX wrapper = (JFX) expression;
				// The wrapped fragment is reduced with the wrapper as parent, while a bare JFg
				// below keeps the caller's parent.
				JoJ reduced = ReduceFragment((JFg) wrapper.RM(), expression, visitor);
				if (reduced != wrapper.RM())
				{
					result = new JFX(wrapper.r(), (JFg)reduced);
				}
				else
				{
					result = expression;
				}

			}
			else if (expression is JFg)
			{
				result = ReduceFragment((JFg) expression, parent, visitor);
			}
			else if (expression is JmL || expression is Joo || expression is JCq)
			{
                result = expression;
			}
			else
			{
                result = expression;
			}

			return result;


		}

		private static JoJ ReduceFragment(JFg fragment, JoJ parent, JHJ visitor)
		{
			JoJ first = fragment.w();
			JoJ second = fragment.O();

			JoJ reducedFirst = EY(first, fragment, visitor);
			JoJ reducedSecond = EY(second, fragment, visitor);
			JoJ result;
			if (reducedFirst != first || reducedSecond != second)
			{
				result = new JFg(fragment.N(), reducedFirst, reducedSecond);
			}
			else
			{
				result = fragment;
			}
			return result;
		}

		/// <summary>
		/// Finds out whether the where condition contained in the AND condition.
		/// </summary>
		/// <param name="condition"> the value to use </param>
		/// <param name="columns"> the value to use </param>
		/// <returns> true or false </returns>
		public static bool b(Job condition, Jqd<JCF> columns)
		{
			int i = 0;
			bool contained = true;
			// Columns are checked in adjacent pairs, (0,1), (1,2) and so on, and every pair must
			// be linked by the condition. With fewer than two columns this returns true.
			while (i + 1 < columns.H())
			{
				JCF current = columns.m(i);
				JCF next = columns.m(++i);
				contained = EW(condition, current, next);
				if (!contained)
				{
					break;
				}
			}
			return contained;
		}

		/// <summary>
		/// Finds out whether the where condition contained in the AND condition.
		/// </summary>
		/// <param name="condition"> the value to use </param>
		/// <param name="first"> the value to use </param>
		/// <param name="second"> the value to use </param>
		/// <returns> true or false </returns>
		public static bool EW(Job condition, JCF first, JCF second)
		{
			bool contained = false;
			if (condition is JoY)
			{
				JoY junction = (JoY) condition;
				if (junction.v() == JFE.AND_OPERATOR)
				{
					JoJ left = junction.f();
					JoJ right = junction.S();
					if (left is Job && t((Job) left))
					{
						contained = EW((Job) left, first, second);
					}

					// Either side of an AND may supply the link, so the right side is searched
					// only when the left side did not give one.
					if (!contained && right is Job && t((Job) right))
					{
						contained = EW((Job) right, first, second);
					}
				}
			}
			else if (condition is JoE && t(condition))
			{
				// When both columns pass JCd.v, the comparison must name both of them. When only
				// one passes, the other must satisfy An().
				if (JCd.v(first) && JCd.v(second))
				{
					contained = ED((JoE) condition, first.e(), second.e());
				}
				else if (JCd.v(first))
				{
					if (second.An())
					{
						contained = true;
					}
				}
				else if (JCd.v(second))
				{
					if (first.An())
					{
						contained = true;
					}
				}
				else if (first.An() && second.An())
				{
					contained = true;
				}
			}
			return contained;
		}

		/// <summary>
		/// Checks the where condition has correlated elements with the outer query
		/// </summary>
		/// <param name="comparison"> the value to use </param>
		/// <param name="firstName"> the value to use </param>
		/// <param name="secondName"> the value to use </param>
		/// <returns> true or false </returns>
		public static bool ED(JoE comparison, string firstName, string secondName)
		{
			bool correlated = false;
			// This cast throws when either side of the comparison is not a JoW, so callers first
			// check the shape with t().
			JoW left = (JoW) comparison.N();
			JoW right = (JoW) comparison.l();

			if (left.RV() != null && bo.NH(firstName, left.RV().e()) && right.RV() != null && bo.NH(secondName, right.RV().e()))
			{
				correlated = true;
			}
			else if (left.RV() != null && right.RV() != null && bo.NH(firstName, right.RV().e()) && bo.NH(secondName, left.RV().e()))
			{
				correlated = true;
			}

			return correlated;
		}

		/// <summary>
		/// Finds whether the where condition is structurally correct
		/// </summary>
		/// <param name="condition"> the value To find </param>
		/// <returns> true or false </returns>
		public static bool t(Job condition)
		{
			bool valid = true;

			if (condition is JoE)
			{
				JoE comparison = (JoE) condition;

				JoJ left = comparison.N();
				JoJ right = comparison.l();
				if (!(left is JoV) || !(right is JoV))
				{
					valid = false;
				}
			}
			else if (condition is JoY)
			{
				JoY junction = (JoY) condition;
				// OR junctions are accepted without checking their branches.
				if (JFE.OR_OPERATOR == junction.v())
				{
					valid = true;
				}
				else
				{
					// This cast assumes both sides of an AND are conditions; any other operand
					// fails the cast.
					valid = t((Job) junction.f());
					if (valid)
					{
						valid = t((Job) junction.S());
					}
				}
			}
			return valid;
		}

		public static void Ez(JoJ expression, Jqd<JoE> joins, Jqd<Job> others)
		{
			if (expression is JoY)
			{
				JoY junction = (JoY) expression;
				if (junction.v() == JFE.AND_OPERATOR)
				{
                    // Recursive all the way down to the leaf nodes.
					Ez(junction.f(), joins, others);
					Ez(junction.S(), joins, others);
				}
				else
				{
					// A non-AND junction goes whole to others, since its comparisons cannot serve as
					// joins alone.
					others.Add(junction);
				}
			}

			if (expression is JoE)
			{
				JoE comparison = (JoE) expression;

				// Only an equality between two column references that both have an RV() counts as
				// a join, for example a.x = b.y; every other comparison goes into others.
				if (comparison.y() == Jim.EQUAL && comparison.N() is JoV && ((JoV) comparison.N()).RV() != null && comparison.l() is JoV && ((JoV) comparison.l()).RV() != null)
				{
					joins.Add(comparison);
				}
				else
				{
					others.Add(comparison);
				}
			}
		}
	}
}
