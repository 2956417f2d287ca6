/*
 * Checks whether the units and column references of a parsed query can be resolved, and returns
 * false from the visit hooks when they cannot. CanVisitTable records each ColumnSpec2 for which
 * hhh.A(d.e()) holds in auditedColumns. Otherwise it follows d.P() into a single unit or a pair of
 * units through CanVisitUnit and CanVisitPair, which check the unit's own table and its member
 * tables. CanVisitColumn later accepts a ColumnRef that has a VW() only if it matches a recorded
 * entry. Tables must therefore be visited by the same instance before the columns that refer to
 * them. Failures are reported through c(...) or O(...) before false is returned.
 */
using System;

namespace QueryRewriting
{
    internal sealed class ColumnReferenceChecker : Ahl
    {
        /// <summary>
        /// Each entry is added at most once. It is the only list CanVisitColumn searches, and it
        /// only grows for the life of the instance.
        /// </summary>
        ItemList<ColumnSpec2> auditedColumns = null;
        public ColumnReferenceChecker(IClusterContext conn)
        {
            // The connection goes into the inherited bvf field, and auditedColumns starts empty.
            bvf = conn;
            auditedColumns = new ItemList<ColumnSpec2>();
        }

        protected internal override bool CanVisitTerm(IItem item)
        {
            bool result;
            // Only the base result decides, and the branches below return it unchanged.
            bool headerResult = base.CanVisitTerm(item);

            if (!headerResult)
            {
                result = false;
            }
            else
            {
                result = true;
            }

            return result;
        }

        protected internal override bool CanVisitMember(AZN n)
        {
            //a column of the FROM unit, traverse
            ColumnSpec2 fsc = n.i();
            // A member is accepted exactly when its n.i() table passes CanVisitTable, which may
            // also record that table.
            return CanVisitTable(fsc);
        }

        protected internal override bool CanVisitPair(hbJ ut)
        {
            bool result;
            // g() is checked only when h() passes, so a failing left unit leaves the right unit's
            // tables unrecorded.
            if (!CanVisitUnit(ut.h()))
            {
                result = false;
            }
            else if (!CanVisitUnit(ut.g()))
            {
                result = false;
            }
            else
            {
                result = true;
            }
            return result;
        }

        protected internal override bool CanVisitTable(ColumnSpec2 d)
        {
            bool result;

            // When hhh.A(d.e()) is false, d is accepted only if d.re() holds and the target from
            // d.P() passes: as a pair through CanVisitPair, or as a single unit through
            // CanVisitUnit.
            if (!hhh.A(d.e()))
            {
                if (!d.re())
                {
                    return false;
                }
                else
                {
                    LiveTableTarget r = d.P();
                    if (r is hbJ)
                    {
                        return CanVisitPair((hbJ)r);
                    }
                    else
                    {
                        result = CanVisitUnit(r);
                    }
                }
            }
            else
            {
                // The Contains test keeps duplicates out, so visiting the same table twice leaves
                // a single entry.
                if (!auditedColumns.Contains(d))
                    auditedColumns.Add(d);
                result = true;
            }

            return result;
        }

        protected internal override bool CanVisitExpression(Condition scalar)
        {
            LiveTableTarget sourceTable;
            if (!base.CanVisitExpression(scalar))
            {
                return false;
            }
            else
            {
                // An ARI passes only when its b() unit passes; otherwise that unit is reported
                // with hNl.UnrecognizedUnit.
                if (scalar is ARI)
                {
                    sourceTable = ((ARI)scalar).b();
                    if (!CanVisitUnit(sourceTable))
                    {
                        this.c(sourceTable, hNl.UnrecognizedUnit);
                        return false;
                    }
                }
                else if (scalar is ComparisonCondition)
                {
                    ComparisonCondition op = (ComparisonCondition)scalar;
                    // Both operands must pass CanVisitColumn, and the right one is checked only if
                    // the left one passes.
                    if (!CanVisitColumn(op.S()))
                    {
                        return false;
                    }
                    if (!CanVisitColumn(op.P()))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        protected internal override bool CanVisitColumn(Condition exp)
        {
            if (!base.CanVisitColumn(exp))
            {
                return false;
            }
            else
            {
                if (exp is ColumnRef)
                {
                    ColumnRef a = (ColumnRef)exp;
                    // A reference without a VW() is accepted without any lookup.
                    if (a.VW() == null)
                        return true;
                    else
                    {
                        // the referenced column must have been visited already
                        bool columnMatched = false;
                        using (ItemEnumerator<ColumnSpec2> e = auditedColumns.m())
                        {
                            while (e.MoveNext())
                            {
                                ColumnSpec2 p = e.Current;
                                // A match needs ImportHelpers.Cr to hold for D(), Q() and e()
                                // together.
                                if (ImportHelpers.Cr(p.D(), a.VW().D()) &&
                                    ImportHelpers.Cr(p.Q(), a.VW().Q()) &&
                                    ImportHelpers.Cr(p.e(), a.VW().e()))
                                {
                                    columnMatched = true;
                                    break;
                                }
                            }
                        }
                        if (!columnMatched)
                        {
                            // The unmatched expression is handed to O before the visit is refused.
                            this.O(exp);
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        private bool CanVisitUnit(LiveTableTarget r)
        {
            ColumnSpec2 fsc = r.Vs();
            bool result = CanVisitTable(fsc);
            ItemList<AZN> f = r.af();
            AZN n;
            using (ItemEnumerator<AZN> e = f.n())
            {
                while (e.MoveNext())
                {
                    n = e.Current;
                    // The unit's own Vs() table is always checked first. Because of &&, once one
                    // check fails the remaining members are skipped, and their tables are not
                    // recorded.
                    result = result && CanVisitMember(n);
                }
            }

            return result;
        }


    }
}
