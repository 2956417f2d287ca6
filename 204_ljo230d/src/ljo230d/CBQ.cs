/*
 * Replaces each CoW projection of a CoI statement with one Ctt per column it stands for, then
 * installs the new list with kE. A CoW with an Xf() is expanded from the projections of that
 * table's subquery. When expandFromMetadata is set and a context is present, it is instead
 * expanded from the columns that context.pj reports; otherwise it is kept. A CoW without Xf() is
 * expanded once per table that CoQ.B finds with aliasVisitor, or kept when there are none. Nested
 * queries are reached through the CBt passed to kp.
 */
using System;
using System.Collections.Generic;

namespace ljo230d
{
    internal sealed class CBQ : CHJ
    {
        private readonly bool expandFromMetadata;
        /// <summary>
        /// This is a shared static CBH built with false, so its CS always returns false and the
        /// first test in Ch never holds.
        /// </summary>
        private static Hr aliasVisitor = new CBH(false);

        public CBQ(CHJ parent, IList<Exception> errors) : this(parent, errors, false)
        {
        }

        public CBQ(CHJ parent, IList<Exception> errors, bool expandFromMetadata) : base(parent, errors)
        {
            this.expandFromMetadata = expandFromMetadata;
        }

        private void ExpandStar(CoW star, CQa<CQx> result, zI context, CQa<Col> tables)
        {
            if (star.Xf() == null)
            {
                return;
            }

            if (star.Xf().ey() && !star.Xf().B().P())
            {
                CQa<CQx> projections = star.Xf().B().WD();
                CQa<CQx> duplicates = new CQa<CQx>();
                // DuplicateNameFilter yields 0 for a projection whose N() was already seen. If
                // anything lands in duplicates, expansion fails with the first duplicate's name
                // instead of producing two equal column names.
                CoQ.P<CQx>(projections, duplicates, new DuplicateNameFilter<CQx>());

                if (duplicates.B() > 0)
                {
                    string name = "Column Ambiguous Exception";

                    string message = "Column '{0}' is ambiguous.";
                    object[] arguments = new object[1];

                    arguments[0] = duplicates.Q(0).N();

                    throw CWK.P(name, message, arguments);
                }

                for (int index = 0; index < projections.B(); index++)
                {
                    c_Add(result, star, projections.Q(index).N());
                }
            }
            else if (star.Xf().eJ() && context != null && this.expandFromMetadata)
            {
                Col table = star.Xf();
                // The CoW's Xf() is swapped for the entry in tables with the same J(), so pj
                // receives that entry's e(), g() and U(). When tables is null, as in the per-table
                // call from tv, the Xf() is used as is.
                for (int index = 0; tables != null && index < tables.B(); index++)
                {
                    Col candidate = tables.Q(index);
                    if (vE.pb(table.J(), candidate.J()))
                    {
                        table = candidate;
                        break;
                    }
                }

                uNu[] columns = context.pj(table.e(), table.g(), table.U());
                for (int index = 0; index < columns.Length; index++)
                {
                    // Columns are skipped when vE.pl on kb("IsPseudoColumn") with false returns
                    // true.
                    if (vE.pl(columns[index].kb("IsPseudoColumn"), false))
                    {
                        continue;
                    }

                    c_Add(result, star, columns[index].c());
                }
            }
            else
            {
                result.Add(star);
            }
        }

        private static void c_Add(CQa<CQx> result, CoW star, string columnName)
        {
            result.Add(new Ctt(star.Xf(), columnName));
        }

        public override void tv(CQS query, zI context)
        {
            if (query is CoS)
            {
                // Row constructors.
                this.tv(((CoS)query).K(), context);
                this.tv(((CoS)query).e(), context);
                return;
            }

            query.kp(new CBt(this, cpf, context));
            CoI statement = (CoI)query;

            if (query.Wn() != null && query.Wn().ee() != null)
            {
                return;
            }

            if (!statement.P())
            {
                return;
            }

            CQa<Col> tables = null;
            if (this.expandFromMetadata)
            {
                tables = CoQ.B(query, aliasVisitor);
            }

            CQa<CQx> projections = query.WD();
            int count = projections.B();
            CQa<CQx> expanded = new CQa<CQx>();

            for (int index = 0; index < count; index++)
            {
                CQx projection = projections.Q(index);
                if (!(projection is CoW))
                {
                    expanded.Add(projection);
                    continue;
                }

                if (projection.Xf() != null)
                {
                    ExpandStar((CoW)projection, expanded, context, tables);
                    continue;
                }

                // tables is looked up at most once per call, even when there are several CoW
                // projections.
                if (tables == null)
                {
                    tables = CoQ.B(query, aliasVisitor);
                }

                if (tables.B() == 0)
                {
                    expanded.Add(projection);
                }

                for (int tableIndex = 0; tableIndex < tables.B(); tableIndex++)
                {
                    ExpandStar(new CoW(tables.Q(tableIndex)), expanded, context, null);
                }
            }

            statement.kE(expanded);
        }

        internal sealed class DuplicateNameFilter<T> : CmN<T> where T : CQx
        {
            private uav<string, string> seen = new uav<string, string>();

            /// <summary>
            /// State lives in the seen map of one filter instance. For names a, b, a the results
            /// are -1, -1, 0, and a null item or a null N() gives -1.
            /// </summary>
            public int qy(T item)
            {
                if (item == null || item.N() == null)
                {
                    return -1;
                }

                if (seen.ContainsKey(item.N()))
                {
                    return 0;
                }

                seen.K(item.N(), item.N());
                return -1;
            }
        }
    }
}
