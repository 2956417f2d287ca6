/*
 * Rewrites a PAe statement whose select items carry a non-null F() (the OVER clauses named in the
 * exception) into a copy that takes each such column from its own derived table joined back to the
 * query. Sk returns null whenever the rewrite cannot apply, and throws if the statement has a
 * GROUP BY. Each derived table is a further pT() copy of the statement whose item list starts with
 * the column under its alias, with K given the partition expressions and bb an empty list. Its
 * join condition ANDs equalities between each partition expression and the same-named column of
 * that table.
 */
using System;

namespace cao220w
{
	sealed class gVZ : gVJ
	{
		internal static char[] q;
		public gVZ(YWV plan, Yxs settings) : base(plan, settings) { }
		protected override PAf Sk(YWV plan)
        {
            PAf statement = plan.Rf().r().m();
            if (statement is PAe)
            {
                // windowColumns stays null until the first column with a non-null F(), so a null
                // list later means there is nothing to rewrite.
                Peg<Pei> selectItems = ((PAe)statement).pZ(); PfU<PVP> windowColumns = null; foreach (Pei item in selectItems)
                    if (item is PVP)
                    {
                        PVP column = (PVP)item;
                        PAU window = column.F();
                        if (window == null) { continue; }
                        if (windowColumns == null) { windowColumns = new PfU<PVP>(); }
                        // A single column whose r() fails gVi.W abandons the whole rewrite.
                        if (gVi.W(column.r()) == false) return null;
                        windowColumns.Add(column);
                    }
                if (windowColumns == null) return null;
                Peg<PeD> groupBy = ((PAe)statement).JI();
                if (groupBy != null && groupBy.V() > 0)
                    throw new Exception("Cannot use GROUP BY in a query containing OVER clause.");
                // Edits go to rewritten and its item list, while selectItems is still read from
                // the original statement to find each column's position.
                PAe rewritten = (PAe)((PAe)statement).pT();
                Peg<Pei> rewrittenItems = rewritten.pZ();
                PfU<PAx> partitionTables = new PfU<PAx>();
                PfU<Peh> joinConditions = new PfU<Peh>();
                foreach (PVP column in windowColumns)
                {
                    PAU window = column.F();
                    Peg<PeD> partitionBy = window.F();
                    Peg<PAl> windowOrder = window.n();
                    // Windows with ordering or a frame are not handled; returning here also drops
                    // the derived tables already built for earlier columns.
                    if (windowOrder != null && windowOrder.V() > 0) {
                        return null;
                    }
                    PVg frame = window.m();
                    if (frame != null) {
                        return null;
                    }
                    string alias = column.t();
                    string tableAlias = geM.F(column.r()) + "_partition";
                    PVP partitionColumn = new PVP(column.r(), alias, column.n());
                    Peg<Pei> partitionItems = new Peg<Pei>();
                    partitionItems.Add(partitionColumn);
                    PAe partitionQuery = (PAe)((PAe)statement).pT();
                    partitionQuery.bY(partitionItems);
                    partitionQuery.K(partitionBy, false);
                    partitionQuery.bb(new Peg<PAl>());
                    PAx partitionTable = new PAx(partitionQuery, tableAlias, tableAlias);
                    // The column is matched by reference in the original items, and the same index
                    // is replaced in rewrittenItems, which relies on both lists having the same
                    // order.
                    for (int i = 0; i < selectItems.V(); i++)
                        if (selectItems.j(i) == column)
                        {
                            Pei replacement = new PVl(partitionTable, alias);
                            rewrittenItems.RemoveAt(i);
                            rewrittenItems.O(i, replacement);
                            break;
                        }
                    PfU<PeV> conditions = new PfU<PeV>();
                    foreach (PeD expression in partitionBy)
                    {
                        if (!(expression is Pei))
                        {
                            return null;
                        }
                        Pei left = (Pei)expression.pT();
                        Pei copy = (Pei)expression.pT();
                        partitionItems.Add(copy);
                        // For partition expressions a and b this yields a = T.a and b = T.b, where
                        // T is the derived table and each column name comes from the left copy's
                        // t().
                        conditions.Add(new PeV((PeD)left, PhC.Equal, new PVl(partitionTable, left.t())));
                    }
                    Peh condition = null;
                    // With no partition expressions the condition stays null, and that null is
                    // still stored for the table.
                    if (conditions.pS() > 0)
                    {
                        condition = conditions.DM(0);
                        for (int i = 1; i < conditions.pS(); i++)
                            condition = new PeW(condition, PVV.AND, conditions.DM(i));
                    }
                    partitionTables.Add(partitionTable);
                    joinConditions.Add(condition); 
                }
                PVR join = null;
                // Walking backwards passes the chain built so far into geD.E, so join finally
                // wraps the first derived table.
                for (int i = partitionTables.pS()-1; i >= 0; i--)
                {
                    PAx table = geD.E(partitionTables.DM(i), join);
                    Peh condition = joinConditions.DM(i);
                    join = new PVR(PWM.Join, table, condition);
                }
                Peg<PAx> sources = rewritten.r();
                Boolean singleSource = sources.V() == 1;
                // Sources after the first are re-linked from the last back, each taking the join
                // kind n() and condition P() from q() of the source before it.
                for (int i = sources.V() - 1; i >= 1; i--)
                {
                    PAx table = geD.E(sources.j(i), join);
                    PVR previous = sources.j(i-1).q();
                    if (previous == null) return null;
                    join = new PVR(previous.n(), table, previous.P());
                }
                PAx root = geD.E(sources.j(0), join);
                rewritten.bY(rewrittenItems);
                rewritten.bu(root);
                // O is called on the root only when the statement had a single source.
                if (singleSource == true) O(root);
                return rewritten;
            }
            return null;
        }
	}
}
