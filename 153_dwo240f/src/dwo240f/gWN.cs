/*
 * Produces sys_options, one Name/Value row for each DDP member whose VLO.dsz.c value is a string,
 * bool, int or string array. Arrays are joined with commas. Members whose value is null or of any
 * other type yield no row. JE then applies the same single-comparison filter used for sys_sqlinfo
 * and wraps filter failures in RSBException.
 */
namespace dwo240f {
    using System;
    using MelmeTro;

    internal sealed class gWN : gVI {
        public static readonly int M = 0;
        public static readonly int Q = 1;
		
        public gWN()
		:base("sys_options")
        {
        }

        public override void Lg() {
            this.O = new DDW[2];
            this.O[M] = G(M, "Name", 255);
            this.O[Q] = G(Q, "Value", 2000);
            base.Lg();
        }

        public override gEA<MelmeTro.RSBItem> JE(MD d, gZf f, DJu g) {
            gEA<MelmeTro.RSBItem> rows = this.CreateOptionRows();
            gXT criteria = f.uB();
            bool filterable = criteria is gXY;
            if (filterable) {
                gXY comparison = (gXY)(criteria);
                // Only a gXY whose H is a ghM, with non-null G and b, is filtered. Every other
                // criteria returns all option rows.
                filterable = comparison.H() is ghM && comparison.G() != null && comparison.b() != null;
                if (filterable) {
                    try {
                        return FilterRows(comparison.c(), comparison.G(), comparison.b().uP().e(null), rows);
                    } catch (System.Exception ex) {
                        throw new MelmeTro.RSBException("", JED.d(ex), ex);
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// A row lacking the named column never matches, and only LIKE and an exact "=" can match
        /// at all.
        /// </summary>
        private static gEA<MelmeTro.RSBItem> FilterRows(string column, string comparison, string value, gEA<MelmeTro.RSBItem> rows) {
            gEA<MelmeTro.RSBItem> matches = new gEA<MelmeTro.RSBItem>();
            using (JAf<MelmeTro.RSBItem> enumerator = rows.H()) {
                while (enumerator.MoveNext()) {
                    MelmeTro.RSBItem row = enumerator.get_Current();
                    string actual = row.GetAttr(column);
                    if (actual != null) {
                        bool matched = false;
                        if (JqD.t(comparison, "LIKE")) {
                            matched = Ls.e(actual, LA.jc(value));
                        } else {
                            if (comparison.Equals("=")) {
                                matched = JqD.t(actual, value);
                            }
                        }
                        if (matched) {
                            matches.Add(row);
                        }
                    }
                }
            }
            return matches;
        }

        private MelmeTro.RSBItem CreateRow(JAC table, string name, string value) {
            var values = new JAL(table.Q());
            // y gets the column count from table.Q() before Name and Value are written by
            // position.
            values.y(table.Q());
            values.o(M, name);
            values.o(Q, value);
            MelmeTro.RSBItem row = new JWL(new JJY("", new JWq(false, table, values, null)), true);
            return row;
        }

        private gEA<MelmeTro.RSBItem> CreateOptionRows() {
            var rows = new gEA<MelmeTro.RSBItem>();
            var columns = this.U(this.O, null);
            JAC table = b(columns);
            // Rows follow the order of Enum.GetValues, which sorts members by their underlying
            // value; the name comes from Enum.GetName.
            System.Array properties = System.Enum.GetValues(typeof(DDP));
            if (properties != null) {
                for (int index = 0; index < properties.Length; ++index) {
                    DDP property = (DDP)properties.GetValue(index);
                    object value = VLO.dsz.c(property);
                    if (value != null) {
                        // ToString renders bool as True or False and int in decimal, for example
                        // 20.
                        if (value is string || value is bool || value is int) {
                            rows.Add(CreateRow(table, System.Enum.GetName(typeof(DDP), property), value.ToString()));
                        } else {
                            // For example, {"a","b"} becomes a,b. An empty array still produces a
                            // row, with an empty value.
                            if (value is string[]) {
                                var joined = new JqO();
                                var items = (string[])value;
                                for (int item = 0; item < items.Length; ++item) {
                                    if (item != 0) {
                                        joined.Pu(",");
                                    }
                                    joined.Pu(items[item]);
                                }
                                rows.Add(CreateRow(table, System.Enum.GetName(typeof(DDP), property), joined.ToString()));
                            }
                        }
                    }
                }
            }
            return rows;
        }
    }
}
