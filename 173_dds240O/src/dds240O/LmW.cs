/*
 * Kind 10 step: gives duplicate output columns of a select distinct names by appending a count,
 * recording any exception in the shared list.
 */
using System;
namespace dds240O
{
    internal sealed class LmW : LRy
    {
        public LmW(yX context, LCd<System.Exception> errors) : base((LAC)10, context, errors) {
        }

        protected internal override void jK(LAn statement) {
            try {
                LmW.RenameDuplicates((LzU)(object)statement);
            }
            catch (System.Exception ex) {
                this.O.Add(ex);
            }
        }

        protected internal override bool jr(LAn statement) {
            bool applies = LRy.i(statement);
            return applies;
        }

        /// <summary>
        /// Only an Lzs is processed: its Sj() list is renamed in place and stored back with jI.
        /// Other LzU kinds, such as an Lzy combination, are returned untouched, and their parts are
        /// not visited.
        /// </summary>
        private static LzU RenameDuplicates(LzU query) {
            Lzs select;
            Lyk<LAP> columns;
            LzU result;
            bool skip = !((object)query is Lzs);
            if (skip) {
                result = query;
            }
            else {
                select = (Lzs)(object)query;
                columns = select.Sj();
                LmW.RenameDuplicates(columns, select.Sr());
                select.jI(columns);
                result = select;
            }

            return result;
        }

        private static void RenameDuplicates(Lyk<LAP> columns, gtt table) {
            LAP column;
            string name;
            int duplicates;
            LAP candidate;
            bool matches;
            string left, right, alias;
            // A null column list means there is nothing to rename.
            if (columns == null) {
                return;
            }

            // Walks from last to first, and each renamed column is written back before earlier
            // ones are checked, so they compare against the new name. Example: three columns named
            // X with no SA(), assuming OFI.v treats X, X1 and X2 as different. Index 2 finds two
            // matches and becomes X2, index 1 finds one (index 0) and becomes X1, and index 0
            // finds none and stays X.
            for (int index = columns.a() - 1; index >= 0; index = index - 1) {
                column = columns.d(index);
                // Only LPF columns that are not gtR, and LAz columns, are renamed. Other kinds are
                // skipped, but they still count as duplicates for the columns that are processed.
                bool skip = (!((object)column is LPF) || (object)column is gtR) && !((object)column is LAz);
                if (skip) {
                    continue;
                }

                name = column.Q();
                duplicates = 0;
                // A column with a null Q() is never renamed, and candidates with a null Q() are
                // never counted.
                if (name != null) {
                    for (int other = 0; other < columns.a(); other = other + 1) {
                        candidate = columns.d(other);
                        if (other == index || candidate.Q() == null) {
                            continue;
                        }

                        matches = false;
                        // Names are compared with OFI.v. Two same-named columns match when both
                        // have SA() and their o() strings are equal under OFI.v. When only one has
                        // SA(), its o() is compared with the source table's o(). When neither has
                        // SA(), they match outright.
                        if (OFI.v(name, candidate.Q())) {
                            if (candidate.SA() != null && column.SA() != null) {
                                left = candidate.SA().o();
                                right = column.SA().o();
                                if (OFI.v(left, right)) {
                                    matches = true;
                                }
                            }
                            else if (candidate.SA() != null) {
                                left = candidate.SA().o();
                                right = table.o();
                                if (OFI.v(left, right)) {
                                    matches = true;
                                }
                            }
                            else if (column.SA() != null) {
                                left = column.SA().o();
                                right = table.o();
                                if (OFI.v(left, right)) {
                                    matches = true;
                                }
                            }
                            else {
                                matches = true;
                            }
                        }

                        if (matches) {
                            duplicates = duplicates + 1;
                        }
                    }
                }

                if (duplicates > 0) {
                    // The alias is the name followed by the count; for example, the name amount
                    // with one match gives amount1.
                    alias = string.Concat(name, (object)duplicates);
                    // The replacement keeps the column's other parts and only swaps in the alias;
                    // for LPF that means SA(), P() and Sq().
                    if ((object)column is LPF) {
                        column = new LPF(column.SA(), column.P(), alias, column.Sq());
                    }
                    else if ((object)column is Lyt) {
                        column = new Lyt(column.P(), alias, ((Lyt)(object)column).F(), true, ((Lyt)(object)column).a(), ((Lyt)(object)column).Y());
                    }
                    else if ((object)column is LAz) {
                        column = new LAz(column.P(), alias, ((LAz)(object)column).F(), ((LAz)(object)column).a());
                    }

                    // Replaces the entry at the same index, which later iterations read back.
                    columns.a(index, column);
                }
            }
        }
    }
}
