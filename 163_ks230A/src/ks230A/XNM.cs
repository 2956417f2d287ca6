/*
 * Rewrites a Pdu statement so that its leading joins become a derived table under a generated
 * alias. Gx walks the join chain from the statement's table and moves joins until one is pinned by
 * an item from query.j((Pzg)3). A pinned item inside a join condition may instead be lifted into
 * WHERE by ExtractConjunct. The moved joins are rebuilt in order with a and wrapped in the derived
 * table, and the first unmoved join, with its tail, is attached after it. Gx returns null when the
 * statement is not a Pdu, has no table, or has no join that can move.
 */
using System;

namespace ks230A
{
	internal class XNM : XNH
	{
		public XNM(XNy b) : base(b)
		{
		}

		public override bool fD()
		{
			return true;
		}

		protected override PdC Gx(XNy query, Xbt options)
		{
			PoS statement = query.F();
			bool flag = statement is Pdu;
			PdC result = null;
			PjN<object> pinned;
			PdM tableSpec;
			Pdu rewritten;
			PoN<PNl> joins;
			PjN<PQl> conditions;
			PQl whereCondition;
			PdM remainingTable;
			Pbw remainingJoinType;
			PQl remainingCondition;
			PNl join;
			PdM next;
			bool movable;
			PQl condition;
			object item;
			PQl[] parts;
			PNl chain;
			PdM joinedTable;
			Pbw joinType;
			PdM derivedSource;
			PNl remainingJoin;
			string alias;
			PdM derivedTable;
			PQl existingWhere;
			if (!flag)
			{
				return result;
			}
			// A join is not moved if its own node or condition is listed in pinned, or if its
			// table's E() or that E() table's U() join is listed.
			pinned = query.j((Pzg)3);
			tableSpec = statement.Af();
			if (tableSpec == null)
			{
				return result;
			}
			// All edits go to rewritten, the AD() result; statement itself is only read.
			rewritten = (Pdu)statement.AD();
			joins = null;
			conditions = null;
			whereCondition = null;
			remainingTable = null;
			remainingJoinType = (Pbw)9;
			remainingCondition = null;
			// Each step takes the current table's join and moves on to that join's table.
			while (tableSpec != null && tableSpec.U() != null)
			{
				join = tableSpec.U();
				next = tableSpec.E();
				tableSpec = join.a();
				movable = true;
				condition = join.i();
				if (pinned != null)
				{
					lXr<object> enumerator = pinned.n();
					try
					{
						while (enumerator.MoveNext())
						{
							item = enumerator.Current;
							flag = item == null;
							if (flag)
							{
								continue;
							}
							flag = item == (object)join || item == (object)condition;
							if (flag)
							{
								movable = false;
								break;
							}
							flag = next != null && (item == (object)next || item == (object)next.U());
							if (flag)
							{
								movable = false;
								break;
							}
							// A pinned item nested in the condition is allowed only for join type
							// (Pbw)3, and only when ExtractConjunct can split it off. The split
							// part joins whereCondition through (PNy)1 and the join keeps the
							// rest, so several pinned items in one condition are peeled off one
							// after another.
							flag = XNy.U((Pot)condition, item) == (XNy.fP)1;
							if (!flag)
							{
								continue;
							}
							flag = join.W() == (Pbw)3;
							if (!flag)
							{
								movable = false;
								break;
							}
							parts = this.ExtractConjunct(condition, item);
							flag = parts == null;
							if (flag)
							{
								movable = false;
								break;
							}
							whereCondition = whereCondition == null ? parts[0] : new PQC(whereCondition, (PNy)1, parts[0]);
							condition = parts[1];
						}
					}
					finally
					{
						if (enumerator != null)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
				}
				// At the first join that cannot move, its table (with any joins after it), its
				// reduced condition and its type are saved, and the walk stops. Conjuncts already
				// moved into whereCondition stay there.
				flag = !movable;
				if (flag)
				{
					remainingTable = tableSpec;
					remainingCondition = condition;
					remainingJoinType = join.W();
					break;
				}
				flag = joins == null;
				if (flag)
				{
					joins = new PoN<PNl>();
				}
				flag = conditions == null;
				if (flag)
				{
					conditions = new PjN<PQl>();
				}
				joins.Add(join);
				conditions.Add(condition);
			}
			flag = joins == null;
			if (flag)
			{
				return null;
			}
			chain = null;
			// The joins are rebuilt from last to first so each copied table carries the chain
			// after it. Example: for T0 J1 T1 J2 T2, index 1 gives J2 over a copy of T2, and index
			// 0 gives J1 over a copy of T1 carrying J2. derivedSource is then a copy of T0
			// carrying J1.
			for (int index = joins.y() - 1; index >= 0; index--)
			{
				joinedTable = XNM.a(joins.v(index).a(), chain);
				condition = conditions.Jw(index);
				joinType = joins.v(index).W();
				chain = new PNl(joinType, joinedTable, condition);
			}
			derivedSource = XNM.a(rewritten.Af(), chain);
			remainingJoin = remainingTable == null ? null : new PNl(remainingJoinType, remainingTable, remainingCondition);
			// The derived table is built from the generated alias, remainingJoin and
			// derivedSource, and replaces the statement's table through Ix.
			alias = XNS.t("mj1234567890");
			derivedTable = new PdM((string)null, (string)null, alias, alias, remainingJoin, derivedSource, (PdC)null, (Pda)null);
			rewritten.Ix(derivedTable);
			existingWhere = rewritten.AY();
			flag = whereCondition != null;
			if (flag)
			{
				flag = existingWhere != null;
				if (flag)
				{
					// Conditions lifted out of joins are combined with any existing WHERE through
					// (PNy)1.
					rewritten.Ic(new PQC(existingWhere, (PNy)1, whereCondition));
				}
				else
				{
					rewritten.Ic(whereCondition);
				}
			}
			result = rewritten;
			return result;
		}

		/// <summary>
		/// Returns a new PdM built from table's getters, with join in place of its own join.
		/// </summary>
		public static PdM a(PdM table, PNl join)
		{
			PdM result = new PdM(table.X(), table.k(), table.y(), table.g(), join, table.E(), table.b(), table.d(), table.z(), table.AX());
			return result;
		}

		/// <summary>
		/// Splits target off a tree of (PNy)1 PQC nodes with PQl operands and returns {target,
		/// remainder}, or null if any node on the path has another shape. Example: for (A op B) op
		/// C with target B, the inner call yields {B, A} and the result is {B, A op C}.
		/// </summary>
		private PQl[] ExtractConjunct(PQl condition, object target)
		{
			PQC binary;
			Pot leftOperand;
			PQl left;
			Pot rightOperand;
			PQl right;
			PQl[] inner;
			bool flag = condition is PQC;
			if (!flag)
			{
				return null;
			}
			binary = (PQC)condition;
			flag = binary.C() != (PNy)1;
			if (flag)
			{
				return null;
			}
			leftOperand = binary.v();
			flag = !(leftOperand is PQl);
			if (flag)
			{
				return null;
			}
			left = (PQl)leftOperand;
			rightOperand = binary.q();
			flag = !(rightOperand is PQl);
			if (flag)
			{
				return null;
			}
			right = (PQl)rightOperand;
			flag = (object)left == target;
			if (flag)
			{
				PQl[] parts = new PQl[2];
				parts[0] = left;
				parts[1] = right;
				return parts;
			}
			flag = (object)right == target;
			if (flag)
			{
				PQl[] parts = new PQl[2];
				parts[0] = right;
				parts[1] = left;
				return parts;
			}
			// The left side is searched before the right.
			flag = XNy.U((Pot)left, target) == (XNy.fP)1;
			if (flag)
			{
				inner = this.ExtractConjunct(left, target);
				flag = inner == null;
				if (flag)
				{
					return null;
				}
				PQl[] parts = new PQl[2];
				parts[0] = inner[0];
				parts[1] = new PQC(inner[1], (PNy)1, right);
				return parts;
			}
			flag = XNy.U((Pot)right, target) == (XNy.fP)1;
			if (!flag)
			{
				return null;
			}
			inner = this.ExtractConjunct(right, target);
			flag = inner == null;
			if (flag)
			{
				return null;
			}
			{
				PQl[] parts = new PQl[2];
				parts[0] = inner[0];
				parts[1] = new PQC(inner[1], (PNy)1, left);
				return parts;
			}
		}
	}
}
