/*
 * Rewrites the expression held by a, dropping UFj terms that IsRedundantTerm accepts and
 * rebuilding the surrounding And nodes of UFb without them. OM reads the expression through
 * a.ai(), simplifies it against a.aD() and writes it back through a.Lk only when a different
 * object comes out. Simplify recurses only through UFb nodes whose E() is Uss.And, so a dropped
 * term's sibling takes its parent's place.
 */
using System;
using System.Collections.Generic;

namespace eo230H
{
    internal sealed class Uvl : UXZ
    {
        public Uvl(UXZ a, IList<Exception> c)
            : base(a, c) { }

        public override void OM(UjT a, iT c)
        {
            UFn f = a.ai();
            UFn g = Simplify(f, a.aD());
            // Simplify returns the same instance when nothing was dropped, so a reference check
            // detects change; if every term was dropped, g is null and Lk receives null.
            bool h = (object)g == (object)f;
            if (!h)
            {
                a.Lk(g);
            }
        }

        private UFn Simplify(UFn expression, UTv table)
        {
            if (expression is UFb)
            {
                UFb binary = (UFb)expression;
                if (binary.E() == Uss.And)
                {
                    UFy left = binary.I();
                    UFy right = binary.H();
                    UFy newLeft = left;
                    UFy newRight = right;
                    if (left is UFn)
                    {
                        newLeft = Simplify((UFn)left, table);
                    }
                    if (right is UFn)
                    {
                        newRight = Simplify((UFn)right, table);
                    }
                    // Identity comparison, as in OM; for (x And t) where t is redundant, newRight
                    // is null and x alone replaces the node.
                    bool changed = (object)newLeft != (object)left || (object)newRight != (object)right;
                    if (changed)
                    {
                        // Both sides were dropped, so the whole And node disappears upward.
                        if (newLeft == null && newRight == null)
                        {
                            return null;
                        }
                        if (newLeft == null)
                        {
                            return (UFn)newRight;
                        }
                        if (newRight == null)
                        {
                            return (UFn)newLeft;
                        }
                        return new UFb(newLeft, binary.E(), newRight);
                    }
                }
            }
            else if (expression is UFj)
            {
                if (IsRedundantTerm((UFj)expression, table))
                {
                    return null;
                }
            }
            // Non-And UFb nodes, such as other operators, are returned untouched, so terms beneath
            // them are never examined.
            return expression;
        }

        private bool IsRedundantTerm(UFj term, UTv table)
        {
            if (term == null || term.f() != UpC.In)
            {
                return false;
            }
            if (!(term.H() is Usy) || !(term.b() is UTC))
            {
                return false;
            }
            Usy column = (Usy)term.H();
            UTC subquery = (UTC)term.b();
            UTb select = subquery.d();
            if (select.ai() != null)
            {
                return false;
            }
            // Rejects only when jL() exists and its o() is positive; a null or zero-count jL
            // passes.
            if (!(select.jL() == null || !(select.jL().o() > 0)))
            {
                return false;
            }
            if (!(select.l() <= 0))
            {
                return false;
            }
            if (!(select.E() <= 0))
            {
                return false;
            }
            UFq<UFG> columns = select.aB();
            // Exactly one entry is required so the single column can be compared below.
            if (!(columns != null && columns.o() == 1))
            {
                return false;
            }
            if (!Kv.sy(column.H(), columns.d(0).H()))
            {
                return false;
            }
            return IsSameTable(table, select.aD());
        }

        private bool IsSameTable(UTv first, UTv second)
        {
            // A null table on either side never counts as a match.
            return first != null && second != null
                && Kv.sy(first.K(), second.K())
                && Kv.sy(first.n(), second.n())
                && Kv.sy(first.H(), second.H());
        }
    }
}
