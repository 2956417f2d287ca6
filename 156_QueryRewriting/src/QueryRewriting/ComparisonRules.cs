/*
 * Decides whether two comparisons can both be true, and Compare returns true when they cannot.
 * Classify first settles pairs that involve Is, IsNot or the distinctness operators on a value
 * whose Ta().S() holds. IN/NOT IN lists then go to CompareList, and the remaining pairs go to the
 * inherited CompareOperands, whose result Conflicts looks up in the ConflictsOrdered table.
 * Incomparable values and unsupported operators count as no conflict. DuplicateExpressionRewriter
 * calls IsNullComparable, HasEqualNames and the inherited CompareDefault on one shared instance.
 */
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
	sealed partial class ComparisonRules : CriteriaComparer
	{
		public ComparisonRules() : base()
		{
			CompareBooleans = true;
			this.CompareComparables = true;
			this.CompareObjects = true;
		}
		/// <summary>
		/// Accepts a VariableExpression N() side that passes Tw() and, under a null-sensitive
		/// operator, also fails Ta().S(). An In/NotIn list qualifies only if it is non-empty and
		/// every X() item is such a VariableExpression that fails S(). A null or empty list, or any
		/// other operand, gives false.
		/// </summary>
		public bool IsNullComparable(BinaryExpression right)
		{
			Expression j = right.N();
			if (j is VariableExpression)
			{
				if (!j.Tw())
				{
					return false;
				}
				if (this.IsNullSensitive(right.G()))
				{
					return !j.Ta().S();
				}
				return true;
			}
			if (j is ArgumentHolder)
			{
				ConditionOperator k = right.G();
				if (k == ConditionOperator.In || k == ConditionOperator.NotIn)
				{
					Expression[] js = ((ArgumentHolder)j).X();
					if (js != null && js.Length > 0)
					{
						foreach (Expression ab in js)
						{
							if (!(ab is VariableExpression) || !ab.Tw() || ab.Ta().S())
							{
								return false;
							}
						}
						return true;
					}
				}
			}
			return false;
		}
		public sealed override bool Compare(BinaryExpression left, BinaryExpression right, int ateBe, LogicalOperator oper)
		{
			ConditionOperator d = left.G();
			ConditionOperator rt = right.G();
			Expression j = left.N();
			Expression rj = right.N();
			// Undecided means neither side was a settled null test, so the checks below compare
			// the values.
			MatchOutcome hj = this.Classify(d, j, rt, rj);
			if (hj == MatchOutcome.Conflict)
			{
				return true;
			}
			if (hj == MatchOutcome.NoConflict)
			{
				return false;
			}
			// Once past Classify, any operator outside the twelve that IsUnsupported accepts, Like
			// for example, gives false.
			if (this.IsUnsupported(d) || this.IsUnsupported(rt))
			{
				return false;
			}
			// A list on the right is passed first together with its own operator, so CompareList
			// always receives the list as funLeft.
			if (j is ArgumentHolder)
			{
				return this.CompareList(d, (ArgumentHolder)j, rt, rj);
			}
			if (rj is ArgumentHolder)
			{
				return this.CompareList(rt, (ArgumentHolder)rj, d, j);
			}
			ComparisonResult ik = this.CompareOperands(j, rj, -99);
			if (ik == ComparisonResult.Incomparable)
			{
				return false;
			}
			return this.Conflicts(d, rt, ik);
		}
		private bool IsUnsupported(ConditionOperator type)
		{
			switch(type)
			{
			case ConditionOperator.Equal:
			case ConditionOperator.LessThanOrEqual:
			case ConditionOperator.LessThan:
			case ConditionOperator.GreaterThanOrEqual:
			case ConditionOperator.GreaterThan:
			case ConditionOperator.NotEqual:
			case ConditionOperator.IsNot:
			case ConditionOperator.Is:
			case ConditionOperator.In:
			case ConditionOperator.NotIn:
			case ConditionOperator.IsDistinctFrom:
			case ConditionOperator.IsNotDistinctFrom:
				return false;
			default:
				return true;
			}
		}
		/// <summary>
		/// Returns -99 when either c() is ValueKind.Null or the two kinds differ, so only same-kind
		/// pairs reach the base class.
		/// </summary>
		public sealed override int CommonKind(SqlValue lu, SqlValue ru)
		{
			ValueKind lutd = lu.c();
			if (lutd == ValueKind.Null)
			{
				return -99;
			}
			ValueKind rutd = ru.c();
			if (rutd == ValueKind.Null)
			{
				return -99;
			}
			if (lutd != rutd)
			{
				return -99;
			}
			return base.CommonKind(lu, ru);
		}
		/// <summary>
		/// True only for an IsDistinctFrom predicate whose U() and N() are both ColumnReferences
		/// and whose m() strings satisfy uQ. DuplicateExpressionRewriter replaces such a predicate
		/// with BinaryExpression.M.
		/// </summary>
		public bool HasEqualNames(BinaryExpression qb)
		{
			bool re = qb.G() == ConditionOperator.IsDistinctFrom;
			bool ir;
			if (!re)
			{
				ir = false;
			}
			else
			{
				Expression b = qb.U();
				re = b is ColumnReference;
				if (!re)
				{
					ir = false;
				}
				else
				{
					Expression ir0 = qb.N();
					re = ir0 is ColumnReference;
					if (!re)
					{
						ir = false;
					}
					else
					{
						string i = ((ColumnReference)b).m();
						string j = ((ColumnReference)ir0).m();
						ir = StringUtil2.uQ(i, j);
					}
				}
			}
			return ir;
		}
		/// <summary>
		/// Tries each predicate in turn as the null test. The first decisive answer wins, and the
		/// pair stays Undecided only if neither side settles it.
		/// </summary>
		private MatchOutcome Classify(ConditionOperator ft, Expression frn, ConditionOperator rtp, Expression ren)
		{
			MatchOutcome ir = this.ClassifyOneSide(ft, frn, rtp, ren);
			if (ir == MatchOutcome.Conflict || ir == MatchOutcome.NoConflict)
			{
				return ir;
			}
			MatchOutcome rl = this.ClassifyOneSide(rtp, ren, ft, frn);
			if (rl == MatchOutcome.Conflict || rl == MatchOutcome.NoConflict)
			{
				return rl;
			}
			return MatchOutcome.Undecided;
		}
		/// <summary>
		/// With ft Is-style on an S() value, a VariableExpression S() partner conflicts only under
		/// an IsNot-style operator. Any other partner conflicts under a null-sensitive or Is-style
		/// operator, so Is on S() against Equal on a non-S() value is a Conflict. With ft
		/// IsNot-style, only an Is-style test on an S() value conflicts.
		/// </summary>
		private MatchOutcome ClassifyOneSide(ConditionOperator ft, Expression frn, ConditionOperator rtp, Expression ren)
		{
			if (ft == ConditionOperator.Is || ft == ConditionOperator.IsNotDistinctFrom)
			{
				if (frn.Ta().S())
				{
					if (ren is VariableExpression && ren.Ta().S())
					{
						if (rtp == ConditionOperator.IsNot || rtp == ConditionOperator.IsDistinctFrom)
						{
							return MatchOutcome.Conflict;
						}
						return MatchOutcome.NoConflict;
					}
					if (this.IsNullSensitive(rtp) || rtp == ConditionOperator.Is || rtp == ConditionOperator.IsNotDistinctFrom)
					{
						return MatchOutcome.Conflict;
					}
					return MatchOutcome.NoConflict;
				}
			}
			else if (ft == ConditionOperator.IsNot || ft == ConditionOperator.IsDistinctFrom)
			{
				if (frn.Ta().S())
				{
					if ((rtp == ConditionOperator.Is || rtp == ConditionOperator.IsNotDistinctFrom) && ren.Ta().S())
					{
						return MatchOutcome.Conflict;
					}
					return MatchOutcome.NoConflict;
				}
			}
			return MatchOutcome.Undecided;
		}
		/// <summary>
		/// Ten operators count as null-sensitive. IsNot, Never, Always and all other operators
		/// return false.
		/// </summary>
		private bool IsNullSensitive(ConditionOperator type)
		{
			switch(type)
			{
			case ConditionOperator.Equal:
			case ConditionOperator.LessThanOrEqual:
			case ConditionOperator.LessThan:
			case ConditionOperator.GreaterThanOrEqual:
			case ConditionOperator.GreaterThan:
			case ConditionOperator.NotEqual:
			case ConditionOperator.Like:
			case ConditionOperator.In:
			case ConditionOperator.NotIn:
			case ConditionOperator.NotLike:
				return true;
			case ConditionOperator.IsNot:
			case ConditionOperator.Never:
			case ConditionOperator.Always:
			default:
				return false;
			}
		}
		/// <summary>
		/// Against another list, IN vs IN conflicts when the lists share no value, and IN vs NOT IN
		/// conflicts when the NOT IN list holds every IN value. Two lists where neither side is IN
		/// give false. Against a single value, IN needs every item to conflict under Equal, while
		/// NOT IN needs only one item to conflict under NotEqual.
		/// </summary>
		private bool CompareList(ConditionOperator left, ArgumentHolder funLeft, ConditionOperator right, Expression funRight)
		{
			if (funRight is ArgumentHolder)
			{
				ArgumentHolder rfr = (ArgumentHolder)funRight;
				if (left == ConditionOperator.In)
				{
					if (right == ConditionOperator.In)
					{
						return this.AreDisjoint(funLeft, rfr);
					}
					return this.ContainsAll(rfr, funLeft);
				}
				if (right == ConditionOperator.In)
				{
					return this.ContainsAll(funLeft, rfr);
				}
			}
			else
			{
				if (left == ConditionOperator.In)
				{
					return this.CompareListWithValue(true, funLeft, ConditionOperator.Equal, (VariableExpression)funRight, right);
				}
				return this.CompareListWithValue(false, funLeft, ConditionOperator.NotEqual, (VariableExpression)funRight, right);
			}
			return false;
		}
		private SqlValue[] GetValues(ArgumentHolder fr)
		{
			Expression[] js = fr.X();
			SqlValue[] jsatp = new SqlValue[js.Length];
			for (int a = 0; a < js.Length; a++)
			{
				jsatp[a] = js[a].Ta();
			}
			return jsatp;
		}
		/// <summary>
		/// Any pair that compares Equal, or that cannot be compared, counts as overlap. If either
		/// list is empty the loops never run, and the result is true.
		/// </summary>
		private bool AreDisjoint(ArgumentHolder fl, ArgumentHolder fr)
		{
			SqlValue[] ap = this.GetValues(fl);
			SqlValue[] aprp = this.GetValues(fr);
			foreach (SqlValue rp in ap)
			{
				foreach (SqlValue rs in aprp)
				{
					ComparisonResult m = this.CompareValues(rp, rs, -99);
					if (m == ComparisonResult.Equal || m == ComparisonResult.Incomparable)
					{
						return false;
					}
				}
			}
			return true;
		}
		/// <summary>
		/// True when every value of fr equals some value of fl, and an empty fr gives true. For IN
		/// (1, 2) against NOT IN (1, 2, 3), both 1 and 2 are found, so the pair conflicts.
		/// </summary>
		private bool ContainsAll(ArgumentHolder fl, ArgumentHolder fr)
		{
			SqlValue[] ap = this.GetValues(fl);
			SqlValue[] a = this.GetValues(fr);
			foreach (SqlValue ab in a)
			{
				bool re = false;
				foreach (SqlValue rp in ap)
				{
					ComparisonResult o = this.CompareValues(rp, ab, -99);
					if (o == ComparisonResult.Equal)
					{
						re = true;
						break;
					}
				}
				if (!re)
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// When rv is true, every item must conflict, so an incomparable or non-conflicting item
		/// returns false at once. When rv is false, one conflicting item is enough and incomparable
		/// items are skipped. An empty list returns rv itself. For x IN (1, 2) against x = 3, each
		/// item compares unequal to 3, Equal against Equal conflicts each time, and the result is
		/// true.
		/// </summary>
		private bool CompareListWithValue(bool rv, ArgumentHolder fl, ConditionOperator lt, VariableExpression c, ConditionOperator rt)
		{
			SqlValue[] js = this.GetValues(fl);
			SqlValue it = c.GetScope();
			foreach (SqlValue pk in js)
			{
				ComparisonResult mt = this.CompareValues(pk, it, -99);
				if (mt == ComparisonResult.Incomparable)
				{
					if (rv)
					{
						return false;
					}
				}
				else
				{
					bool ir = this.Conflicts(lt, rt, mt);
					if (rv)
					{
						if (!ir)
						{
							return false;
						}
					}
					else if (ir)
					{
						return true;
					}
				}
			}
			return rv;
		}
		/// <summary>
		/// ConflictsOrdered only has rows led by an equality or less-than operator, so the pair is
		/// retried swapped with Less and Greater exchanged. For x &gt; 5 against x &lt; 3, 5
		/// compares Greater and GreaterThan leads no row; swapped, LessThan against GreaterThan
		/// with Less gives true.
		/// </summary>
		private bool Conflicts(ConditionOperator ft, ConditionOperator rtp, ComparisonResult tk)
		{
			if (this.ConflictsOrdered(ft, rtp, tk))
			{
				return true;
			}
			if (tk == ComparisonResult.Less)
			{
				tk = ComparisonResult.Greater;
			}
			else if (tk == ComparisonResult.Greater)
			{
				tk = ComparisonResult.Less;
			}
			return this.ConflictsOrdered(rtp, ft, tk);
		}
		/// <summary>
		/// tp compares the first predicate's value with the second's, so Equal 5 against LessThan 5
		/// has tp Equal and conflicts. A leading GreaterThan or NotEqual falls through to false
		/// here.
		/// </summary>
		private bool ConflictsOrdered(ConditionOperator ft, ConditionOperator rtp, ComparisonResult tp)
		{
			switch(ft)
			{
			case ConditionOperator.Equal:
			case ConditionOperator.Is:
			case ConditionOperator.IsNotDistinctFrom:
				switch(rtp)
				{
				case ConditionOperator.Equal:
				case ConditionOperator.Is:
				case ConditionOperator.IsNotDistinctFrom:
					return tp != ComparisonResult.Equal;
				case ConditionOperator.NotEqual:
				case ConditionOperator.IsNot:
				case ConditionOperator.IsDistinctFrom:
					return tp == ComparisonResult.Equal;
				case ConditionOperator.LessThan:
					return tp == ComparisonResult.Greater || tp == ComparisonResult.Equal;
				case ConditionOperator.LessThanOrEqual:
					return tp == ComparisonResult.Greater;
				case ConditionOperator.GreaterThan:
					return tp == ComparisonResult.Less || tp == ComparisonResult.Equal;
				case ConditionOperator.GreaterThanOrEqual:
					return tp == ComparisonResult.Less;
				default:
					break;
				}
				break;
			case ConditionOperator.LessThan:
				switch(rtp)
				{
				case ConditionOperator.GreaterThanOrEqual:
				case ConditionOperator.GreaterThan:
					return tp == ComparisonResult.Less || tp == ComparisonResult.Equal;
				default:
					break;
				}
				break;
			case ConditionOperator.LessThanOrEqual:
				switch(rtp)
				{
				case ConditionOperator.GreaterThan:
					return tp == ComparisonResult.Less || tp == ComparisonResult.Equal;
				case ConditionOperator.GreaterThanOrEqual:
					return tp == ComparisonResult.Less;
				default:
					break;
				}
				break;
			}
			return false;
		}
	}
}
