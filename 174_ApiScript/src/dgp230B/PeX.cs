/*
 * Collects result column descriptions one call at a time. KM settles each column's table and name,
 * drops hidden pseudo columns for PNs nodes, and appends the rest to an FH list that L() returns.
 * Errors from the pseudo-column check are stored for h() instead of thrown, and d raises a flag
 * for COLUMN_NOT_FOUND errors when enabled.
 */
using System;
using System.Collections.Generic;

namespace dgp230B
{
    internal sealed class PeX : Rb
    {
        private Exception lastError;

        private FH columns;

        private Puk filter;

        private bool markKeys = false;

        private bool enabled = false;

        public PeX(bool b)
        {
            columns = new FH();
            enabled = b;
        }
        public void a(bool b)
        {
            this.markKeys = b;
        }
        public void q(Puk b)
        {
            filter = b;
        }
        public void KM(Psj b, PcF f, PTG g, jWj i)
        {
            if (enabled)
            {
                string sourceName = f != null ? f.D() : "";
                string nodeName = g.U();
                // When enabled, a missing column description is replaced by a default built from
                // the source and node names.
                if (i == null)
                {
                    i = new jWj(-1, "", "", sourceName, nodeName, 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, (string)null, (string)null, (IList<string>)null);
                }
            }
            string tableName = i.L();
            string columnName = i.a();
            // A non-null source overrides the table name that the column description carries.
            if (f != null)
            {
                tableName = f.o();
            }
            bool hidden = false;
            if (g is PNs)
            {
                try
                {
                    bool isPseudo = Ga.uF(i.TQ("IsPseudoColumn"), false);
                    if (isPseudo && filter != null && !filter.E(tableName, columnName))
                    {
                        hidden = true;
                    }
                    else if (i.wp())
                    {
                        hidden = true;
                    }
                }
                catch (Exception ex)
                {
                    // A failure here leaves hidden false, so the column is still added, and only
                    // the latest exception is kept.
                    lastError = ex;
                }
            }
            else
            {
                columnName = g.X();
            }
            if (!hidden)
            {
                columns.i(CreateColumn(columns.G(), i, tableName, columnName));
            }
        }
        public void d(Psj b, PcF f, PTG g, yR i, bool[] j)
        {
            if (enabled && Ga.uQ(i.E(), "COLUMN_NOT_FOUND"))
            {
                // j is a one-element array used as an out flag. It is only ever set to true here
                // and never cleared.
                j[0] = true;
            }
        }
        public FH L()
        {
            return columns;
        }
        public Exception h()
        {
            return lastError;
        }
        private jWc CreateColumn(int ordinal, jWj column, string tableName, string columnName)
        {
            // With markKeys set, the sixteenth argument is forced to true and the eighteenth and
            // nineteenth to false, in place of wL, wR and wo; all other arguments match the plain
            // branch.
            if (markKeys)
            {
                return new jWc(ordinal, column.m(), column.p(), column.L(), tableName, columnName, columnName, column.R(), column.o(), column.D(), column.t(), column.h(), column.wE(), column.wm(), column.wp(), true, column.wa(), false, false, column.wD(), column.wt(), jWM.i(column));
            }
            return new jWc(ordinal, column.m(), column.p(), column.L(), tableName, columnName, columnName, column.R(), column.o(), column.D(), column.t(), column.h(), column.wE(), column.wm(), column.wp(), column.wL(), column.wa(), column.wR(), column.wo(), column.wD(), column.wt(), jWM.i(column));
        }
    }
}
