/*
 * Collects tables into a caller-owned ABy<Apq>, steered by an Nz policy. bo decides whether a
 * table is added, bl builds the copy that is added, and bu decides whether to descend into nested
 * tables. Usage (ApC)1 marks p() tables, 0 marks J() tables, and 2 marks other tables and their
 * AMp items. Nested collection fails with a Ge labelled "TableCollector" that wraps the inner
 * error. Query and column visits do nothing.
 */
using System;
using Web.Standard;

namespace rso200w
{
    /// <summary>
    ///  Посетитель дерева обработки запроса. Собирает информацию об используемых таблицах.
    /// </summary>
    internal sealed class ApF : AGL
    {
        public ApF(ABy<Apq> tables, Nz policy)
        {
            this.tables = tables; this.policy = policy;
        }

        public void Vl(Apq table)
        {
            if (table.p())
            {
                if (this.policy.bo(table, (ApC)1))
                {
                    this.tables.Add(this.policy.bl(table, (ApC)1));
                }

                if (this.policy.bu(table, (ApC)1))
                {
                    // A fresh collector with its own list gathers the nested tables, which are
                    // appended with e only after the visit succeeds; if it throws, none of them
                    // are added.
                    ArF subquery = table.Q(); ABy<Apq> nestedTables = new ABy<Apq>(); ApF collector = new ApF(nestedTables, this.policy);
                    try
                    {
                        subquery.Vc(collector);
                    }
                    catch (System.Exception ex)
                    {
                        throw new Ge("TableCollector", BW.Px(ex));
                    }

                    this.tables.e(nestedTables);
                }
            }
            else if (table.J())
            {
                if (this.policy.bo(table, (ApC)0))
                {
                    this.tables.Add(this.policy.bl(table, (ApC)0));
                }

                if (this.policy.bu(table, (ApC)0))
                {
                    Apq innerTable = table.L(); ABy<Apq> nestedTables = new ABy<Apq>(); ApF collector = new ApF(nestedTables, this.policy);
                    try
                    {
                        innerTable.Vc(collector);
                    }
                    catch (System.Exception ex)
                    {
                        throw new Ge("TableCollector", BW.Px(ex));
                    }

                    this.tables.e(nestedTables);
                }
            }
            else
            {
                if (this.policy.bo(table, (ApC)2))
                {
                    this.tables.Add(this.policy.bl(table, (ApC)2));
                }

                // Each item in the chain linked by N() adds its f() table under usage 2, but the
                // collector does not descend into it.
                for (AMp item = table.d(); item != null; item = item.N())
                {
                    Apq itemTable = item.f();
                    if (this.policy.bo(itemTable, (ApC)2))
                    {
                        this.tables.Add(this.policy.bl(itemTable, (ApC)2));
                    }
                }
            }

            // The joined table is handled by calling Vl again, so a join chain is walked one table
            // at a time.
            if (table.AB())
            {
                BRARETEC join = table.k(); Apq joinedTable = join.S(); this.Vl(joinedTable);
            }
        }

        public void Vl(ABM query)
        {
        }

        public void Vl(ABj column)
        {
        }

        /// <summary>
        /// Only AMi and AMq conditions are followed; any other condition adds nothing.
        /// </summary>
        public void Vl(AMd condition)
        {
            ArF subquery;
            if (condition is AMi)
            {
                subquery = ((AMi)condition).O();
                // A temporary Apq with a null alias wraps the subquery only so the policy can be
                // asked with usage 1. Unlike Vl(Apq), this visits with the same collector, so
                // found tables go straight into this.tables.
                if (this.policy.bu(new Apq(subquery, (string)null), (ApC)1))
                {
                    try
                    {
                        subquery.Vc(this);
                    }
                    catch (System.Exception ex)
                    {
                        throw new Ge("TableCollector", BW.Px(ex));
                    }
                }
            }
            else if (condition is AMq)
            {
                subquery = ((AMq)condition).H();
                if (this.policy.bu(new Apq(subquery, (string)null), (ApC)1))
                {
                    try
                    {
                        subquery.Vc(this);
                    }
                    catch (System.Exception ex)
                    {
                        throw new Ge("TableCollector", BW.Px(ex));
                    }
                }
            }
        }

        /// <summary>
        /// The list is filled in place and belongs to the caller that passed it in.
        /// </summary>
        private readonly ABy<Apq> tables;
        private readonly Nz policy;
    }
}
