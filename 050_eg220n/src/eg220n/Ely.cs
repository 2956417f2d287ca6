/*
 * Holds static helpers over conditions and over chains of ERZ tables and Eoo joins. B combines two
 * conditions with AND. X and i rebuild a join chain to append a join or to swap one. t walks an
 * expression tree and rebuilds only the nodes that a rewriter changes. M, B, K, U and V test or
 * split conditions to decide whether they link adjacent tables. The rebuilds construct new nodes
 * rather than setting fields on the existing ones.
 */
using System;
namespace eg220n
{
	internal sealed class Ely
	{
		/// <summary>
		/// A null on either side returns the other side, so null acts as "no condition". If both
		/// are null, the result is null.
		/// </summary>
		public static EID B(EID left, EID right)
		{
			EID result;
			if (left != null && right != null)
			{
				result = new EIl(left, Eou.And, right);
			}
			else if (left != null)
			{
				result = left;
			}
			else
			{
				result = right;
			}
			return result;
		}
		/// <summary>
		/// Appends joinedTable at the tail of the join chain. It recurses through each L().R() and
		/// rebuilds every table and join on the way back. For example, for A join B, X(A, C)
		/// returns a new A whose join holds a new B joined to C.
		/// </summary>
		public static ERZ X(ERZ table, ERZ joinedTable, EnS joinType, bool firstFlag, bool secondFlag, EIq condition)
		{
			ERZ result = table;
			if (table.L() != null)
			{
				Eoo join = table.L();
				ERZ nested = Ely.X(join.R(), joinedTable, joinType, firstFlag, secondFlag, condition);
				Eoo rebuilt = new Eoo(join.g(), nested, join.s(), join.x(), join.U());
				result = new ERZ(result.e(), result.V(), result.x(), result.i(), rebuilt, result.j(), result.t(), result.O(), result.f(), result.Y());
			}
			else
			{
				// The two flags are stored in swapped order, so a caller that passes (U(), x()) of
				// an existing join gets them back in the same Eoo positions.
				Eoo added = new Eoo(joinType, joinedTable, condition, secondFlag, firstFlag);
				result = new ERZ(result.e(), result.V(), result.x(), result.i(), added, result.j(), result.t(), result.O(), result.f(), result.Y());
			}
			return result;
		}
		/// <summary>
		/// Replaces the join that equals target, searching down the chain. When no join matches,
		/// the same table instance is returned, and the recursion relies on this: the enclosing
		/// table is rebuilt only when the call below returns a different reference. A null table or
		/// null target also returns the table unchanged.
		/// </summary>
		public static ERZ i(ERZ table, Eoo target, Eoo replacement)
		{
			ERZ result = table;
			if (!(null == table) && !(null == target))
			{
				if (target.Equals(table.L()))
				{
					result = new ERZ(table.e(), table.V(), table.x(), table.i(), replacement, table.j(), table.t(), table.O(), table.f(), table.Y());
				}
				else if (table.L() != null)
				{
					Eoo join = table.L();
					ERZ inner = join.R();
					ERZ replaced = Ely.i(inner, target, replacement);
					if (replaced != inner)
					{
						result = new ERZ(table.e(), table.V(), table.x(), table.i(), new Eoo(join.g(), replaced, join.s(), join.x(), join.U()), table.j(), table.t(), table.O(), table.f(), table.Y());
					}
				}
			}
			return result;
		}
		/// <summary>
		/// The rewriter is first offered each node together with its parent. If lq accepts the
		/// node, the result of lo replaces the whole subtree and there is no further descent.
		/// Otherwise the children are rewritten, and a node is rebuilt only when some child comes
		/// back as a different instance, so an untouched tree returns the same object.
		/// </summary>
		public static EID t(EID expression, EID parent, ElS rewriter)
		{
			EID result;
			if (rewriter.lq(expression, parent))
			{
				result = rewriter.lo(expression, parent);
			}
			else if (expression is EIl)
			{
				EIl logical = (EIl)expression;
				EID left = logical.N();
				EID right = logical.Y();
				left = Ely.t(left, expression, rewriter);
				right = Ely.t(right, expression, rewriter);
				if (left != logical.N() || right != logical.Y())
				{
					result = new EIl(left, logical.c(), right);
				}
				else
				{
					result = expression;
				}
			}
			else if (expression is EIV)
			{
				EID inner = ((EIu)((EIV)expression)).e();
				EID rewritten = Ely.t(inner, expression, rewriter);
				if (rewritten != inner)
				{
					result = new EIV(rewritten, ((EIV)expression).e(), ((EIV)expression).D(), ((EIV)expression).j());
				}
				else
				{
					result = expression;
				}
			}
			else if (expression is EIm)
			{
				if (rewriter.lq(expression, parent))
				{
					result = rewriter.lo(expression, parent);
				}
				else
				{
					result = expression;
				}
			}
			else if (expression is EIy)
			{
				EIy negation = (EIy)expression;
				EID operand = negation.V();
				EID rewritten = Ely.t(operand, expression, rewriter);
				if (rewritten != operand)
				{
					result = new EIy(rewritten);
				}
				else
				{
					result = expression;
				}
			}
			else if (expression is EIu)
			{
				EIu comparison = (EIu)expression;
				EID left = Ely.t(comparison.e(), expression, rewriter);
				EID right = Ely.t(comparison.s(), expression, rewriter);
				if (left != comparison.e() || right != comparison.s())
				{
					result = new EIu(left, comparison.j(), comparison.g(), right, comparison.x());
				}
				else
				{
					result = expression;
				}
			}
			else if (expression is EoX)
			{
				EoX call = (EoX)expression;
				EIT<EID> arguments = new EIT<EID>();
				bool changed = false;
				// The enumerator is disposed in the finally block, so it is released even if a
				// nested rewrite throws.
				EIS<EID> enumerator = call.Y().Q();
				try
				{
					while (enumerator.MoveNext())
					{
						EID argument = enumerator.Current;
						EID rewritten = Ely.t(argument, call, rewriter);
						arguments.Add(rewritten);
						if (rewritten != argument)
						{
							changed = true;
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
				if (changed)
				{
					result = new EoX(((EIJ)call).K(), call.V(), arguments, call.K());
				}
				else
				{
					result = expression;
				}
			}
			else if (expression is ERf)
			{
				ERf wrapper = (ERf)expression;
				// Only the operands of the wrapped ERX are offered to the rewriter. The ERX node
				// itself is not offered.
				EID rewritten = Ely.RewriteOperation((ERX)wrapper.Pm(), expression, rewriter);
				if (rewritten != wrapper.Pm())
				{
					result = new ERf(wrapper.V(), (ERX)rewritten);
				}
				else
				{
					result = expression;
				}
			}
			else if (expression is ERX)
			{
				result = Ely.RewriteOperation((ERX)expression, parent, rewriter);
			}
			else
			{
				result = expression;
			}
			return result;
		}
		private static EID RewriteOperation(ERX operation, EID parent, ElS rewriter)
		{
			EID left = operation.x();
			EID right = operation.U();
			EID newLeft = Ely.t(left, operation, rewriter);
			EID newRight = Ely.t(right, operation, rewriter);
			EID result;
			if (newLeft != left || newRight != right)
			{
				result = new ERX(operation.K(), newLeft, newRight);
			}
			else
			{
				result = operation;
			}
			return result;
		}
		/// <summary>
		/// Tests each adjacent pair (0,1), (1,2) and so on, and stops at the first pair that the
		/// condition does not link. With fewer than two tables the loop never runs and the result
		/// is true.
		/// </summary>
		public static bool M(EIq condition, EIT<ERZ> tables)
		{
			int index = 0;
			bool joined = true;
			while (index + 1 < tables.M())
			{
				ERZ left = tables.w(index);
				// The index advances inside the argument, so right is the next table and the next
				// pass starts from that table.
				ERZ right = tables.w(index = index + 1);
				joined = Ely.B(condition, left, right);
				if (!joined)
				{
					break;
				}
			}
			return joined;
		}
		/// <summary>
		/// For an AND, each operand that U accepts is tried in turn, and the first match wins. An
		/// OR never links. For a single comparison, K must match both names when both tables pass
		/// EqT.V. If only one passes, the other must satisfy a(). If neither passes, both must
		/// satisfy a().
		/// </summary>
		public static bool B(EIq condition, ERZ left, ERZ right)
		{
			bool joined = false;
			if (condition is EIl)
			{
				EIl logical = (EIl)condition;
				if (logical.c() == Eou.And)
				{
					EID first = logical.N();
					EID second = logical.Y();
					if (first is EIq && Ely.U((EIq)first))
					{
						joined = Ely.B((EIq)first, left, right);
					}
					if (!joined && second is EIq && Ely.U((EIq)second))
					{
						joined = Ely.B((EIq)second, left, right);
					}
				}
			}
			else if (condition is EIu && Ely.U(condition))
			{
				if (EqT.V(left) && EqT.V(right))
				{
					joined = Ely.K((EIu)condition, left.i(), right.i());
				}
				else if (EqT.V(left))
				{
					if (right.a())
					{
						joined = true;
					}
				}
				else if (EqT.V(right))
				{
					if (left.a())
					{
						joined = true;
					}
				}
				else if (left.a() && right.a())
				{
					joined = true;
				}
			}
			return joined;
		}
		/// <summary>
		/// Returns true when the left column's PC().i() matches leftName and the right column's
		/// matches rightName, or when the same holds with the sides swapped. A side whose PC() is
		/// null never matches. Both sides are cast to EIJ, and B calls this only after U has
		/// accepted the comparison.
		/// </summary>
		public static bool K(EIu comparison, string leftName, string rightName)
		{
			bool matches = false;
			EIJ left = (EIJ)comparison.e();
			EIJ right = (EIJ)comparison.s();
			if (!(left.PC() == null || !cwn.iM(leftName, left.PC().i()) || right.PC() == null || !cwn.iM(rightName, right.PC().i())))
			{
				matches = true;
			}
			else if (!(left.PC() == null || right.PC() == null || !cwn.iM(leftName, right.PC().i()) || !cwn.iM(rightName, left.PC().i())))
			{
				matches = true;
			}
			return matches;
		}
		/// <summary>
		/// An OR counts as acceptable, and so does any condition that is neither a comparison nor a
		/// logical node. A comparison needs Eow on both sides, and an AND needs both of its
		/// operands to be accepted. The AND operands are cast to EIq.
		/// </summary>
		public static bool U(EIq condition)
		{
			bool result = true;
			if (condition is EIu)
			{
				EIu comparison = (EIu)condition;
				EID left = comparison.e();
				EID right = comparison.s();
				if (!(left is Eow && right is Eow))
				{
					result = false;
				}
			}
			else if (condition is EIl)
			{
				EIl logical = (EIl)condition;
				if (Eou.Or == logical.c())
				{
					result = true;
				}
				else
				{
					result = Ely.U((EIq)logical.N());
					if (result)
					{
						result = Ely.U((EIq)logical.Y());
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Splits an AND tree into equality joins between two qualified columns and all other
		/// comparisons and OR nodes.
		/// </summary>
		public static void V(EID condition, EIT<EIu> joinConditions, EIT<EIq> otherConditions)
		{
			if (condition is EIl)
			{
				EIl logical = (EIl)condition;
				if (logical.c() == Eou.And)
				{
					Ely.V(logical.N(), joinConditions, otherConditions);
					Ely.V(logical.Y(), joinConditions, otherConditions);
				}
				else
				{
					// An OR goes whole to the other list, since its comparisons cannot serve as
					// join conditions alone.
					otherConditions.Add(logical);
				}
			}
			// A condition that is neither an EIl nor an EIu is added to neither list.
			if (condition is EIu)
			{
				EIu comparison = (EIu)condition;
				// For example, a.x = b.y with PC() set on both sides goes to joinConditions. A
				// comparison with an unqualified side, or with any operator other than Equal, goes
				// to otherConditions.
				if (comparison.j() == Enc.Equal && comparison.e() is Eow && ((Eow)comparison.e()).PC() != null && comparison.s() is Eow && ((Eow)comparison.s()).PC() != null)
				{
					joinConditions.Add((EIu)condition);
				}
				else
				{
					otherConditions.Add((EIu)condition);
				}
			}
		}
	}
}
