/*
 * Collapses the chain of joined tables under the FROM part of the parsed query into one nested
 * join expression, stopping at the first link that has to stay in place. Ob walks the chain from
 * the root table and checks each join definition and condition against the nodes returned by
 * pConf.w((tCD)3). SplitCondition pulls removable parts out of a condition. The movable links are
 * rebuilt innermost first through g and wrapped in a generated table. Parts pulled out of
 * conditions are merged into the result's WR/Uj condition.
 */
using System;

namespace rho230R
{
	/// <summary>
	/// Класс, производный от <see cref="tHO"/>.
	/// класс содержит реализацию методов для преобразования синтаксического дерева,
	/// полученного при разборе команд, в более общее синтаксическое дерево.
	/// </summary>
    /// <version>$Date$ $Revision$</version>
    /// <module>c_odbc</module>
    internal class tHH : tHO
	{

		public tHH(tHM conf)
			: base(conf)
		{
		}

		public override bool kl()
		{
			bool res = true;
			return res;
		}

		/// <summary>
        /// Схлопывает объединение таблиц в цепь соединений.
        /// </summary>
		protected override LGK Ob(tHM pConf, tOt pTS)
		{
			LOA mFrom = pConf.J();

			if (!(mFrom is LGy))
			{
				return null;
			}
			// May be null; then no link is pinned and the whole chain is collapsed.
			LAQ<object> nestedExpandExcluded = pConf.w((tCD)3);
			
			LGB rootLink = mFrom.Wk();
			if (rootLink == null)
			{
				return null;
			}
			LGy mainJT = (LGy)mFrom.Wl();
			LOj<LHr> combinedExpressions = null;
			LAQ<LBr> combinedJoinConditions = null;
			LBr unmovableConditions = null;
			LGB matchingRoot = null;
			LiE type = (LiE)9;
			LBr nullJoinCondition = null;
			while (rootLink != null && rootLink.V() != null)
			{
				LHr definition = rootLink.V();
				LGB whereJoin = rootLink.A();
				rootLink = definition.B();
				bool movable = true;
				LBr condition = definition.P();
				if (nestedExpandExcluded != null)
				{
					WWW<object> iter = nestedExpandExcluded.P();
					using (iter as IDisposable)
					{
						while (iter.MoveNext())
						{
							object excludedNode = iter.get_Current();
							if (excludedNode == null)
							{
								continue;
							}
							if (excludedNode == (object)definition || excludedNode == (object)condition)
							{
								movable = false;
								break;
							}
							if (whereJoin != null && (excludedNode == (object)whereJoin || excludedNode == (object)whereJoin.V()))
							{
								movable = false;
								break;
							}
							// A listed node that is the definition, its condition, or the join
							// reached through A() pins the link at once. A node nested deeper
							// (tHM.K returns 1) is split out only for join type 3; any other type,
							// or a split that fails, also pins it.
							if (tHM.K((LBL)condition, excludedNode) != (tHM.ir)1)
							{
								continue;
							}
							if (definition.f() != (LiE)3)
							{
								movable = false;
								break;
							}
							LBr[] o = SplitCondition(condition, excludedNode);
							if (o == null)
							{
								movable = false;
								break;
							}
							// Split-off parts pile up under operator 1 and end up in the result's
							// condition. The remaining condition is still checked against the rest
							// of the listed nodes.
							unmovableConditions = unmovableConditions == null ? o[0] : new LBK(unmovableConditions, (LHA)1, o[0]);
							condition = o[1];
						}
					}
				}
				if (!movable)
				{
					// rootLink already points past this link, so the unmoved tail starts at the
					// next table and keeps this link's type and leftover condition.
					matchingRoot = rootLink;
					nullJoinCondition = condition;
					type = definition.f();
					break;
				}
				if (combinedExpressions == null)
				{
					combinedExpressions = new LOj<LHr>();
				}
				if (combinedJoinConditions == null)
				{
					combinedJoinConditions = new LAQ<LBr>();
				}
				combinedExpressions.Add(definition);
				combinedJoinConditions.Add(condition);
			}
			if (combinedExpressions == null)
			{
				return null;
			}
			LHr expr = null;
			// Built from the last link backwards, so each table carries the expression of the
			// links after it. Example with links L0 and L1: first expr = (f1, copy of L1's table,
			// c1), then expr = (f0, copy of L0's table holding that expr, c0).
			for (var i = combinedExpressions.x() - 1; i >= 0; --i)
			{

				LGB a = g(combinedExpressions.L(i).B(), expr);
				LBr b = combinedJoinConditions.UO(i);
				LiE c = combinedExpressions.L(i).f();
				expr = new LHr(c, a, b);
			}
			LGB d = g(mainJT.Wk(), expr);
			LHr e = matchingRoot == null ? null : new LHr(type, matchingRoot, nullJoinCondition);
			string nimi = tHi.K("mj1234567890");
			// The new table gets the generated name twice, the unmoved tail as its definition, and
			// the collapsed chain in the slot that g fills from A().
			LGB q = new LGB((string)null, (string)null, nimi, nimi, e, d, (LGK)null, (LGG)null);
			mainJT.Un(q);
            LBr l = mainJT.WR();
			if (unmovableConditions != null)
			{
				if (l != null)
				{
					mainJT.Uj(new LBK(l, (LHA)1, unmovableConditions));
				}
				else
				{
					mainJT.Uj(unmovableConditions);
				}
			}
			return mainJT;
		}

		/// <summary>
		/// Copies every property of curTable through the ten-argument constructor, except the
		/// definition, which is replaced by the given one.
		/// </summary>
		public static LGB g(LGB curTable, LHr definition)
		{
			LGB q = new LGB(curTable.N(), curTable.K(), curTable.r(), curTable.u(), definition, curTable.A(), curTable.w(), curTable.D(), curTable.H(), curTable.Z());
			return q;
		}
		/// <summary>
		/// Accepts only an operator-1 node whose operands are both LBr, and returns [part equal to
		/// ons, rest]. When ons lies deeper, it recurses into the side where tHM.K returns 1 and
		/// joins the rest with the other side. Example: ((A op B) op C) with ons = B gives [B, (A
		/// op C)]. Null means no split.
		/// </summary>
		private LBr[] SplitCondition(LBr main, object ons)
		{
			if (main is LBK)
			{
				LBK specific = (LBK)main;
				if (specific.y() != (LHA)1)
				{
					return null;
				}
				LBL zt = specific.g();
				if (!(zt is LBr))
				{
					return null;
				}
				LBr tr1 = (LBr)zt;
				LBL hgkj = specific.J();
				if (!(hgkj is LBr))
				{
					return null;
				}
				LBr tr2 = (LBr)hgkj;
				if ((object)tr1 == ons)
				{
					LBr[] z = new LBr[2];
					z[0] = tr1;
					z[1] = tr2;
					return z;
				}

				if ((object)tr2 == ons)
				{
					LBr[] z = new LBr[2];
					z[0] = tr2;
					z[1] = tr1;
					return z;
				}
				if (tHM.K((LBL)tr1, ons) == (tHM.ir)1)
				{
					LBr[] c = SplitCondition(tr1, ons);
					if (c == null)
					{
						return null;
					}
					LBr[] z = new LBr[2];
					z[0] = c[0];
					z[1] = new LBK(c[1], (LHA)1, tr2);
					return z;
				}
				if (tHM.K((LBL)tr2, ons) == (tHM.ir)1)
				{
					LBr[] c = SplitCondition(tr2, ons);
					if (c == null)
					{
						return null;
					}
					LBr[] z = new LBr[2];
					z[0] = c[0];
					z[1] = new LBK(c[1], (LHA)1, tr1);
					return z;
				}
			}
			return null;
		}
	}

}
