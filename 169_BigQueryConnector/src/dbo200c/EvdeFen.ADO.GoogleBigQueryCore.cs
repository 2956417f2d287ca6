/*
 * Overrides table listing so that tables and views come back with a settled type and no
 * duplicates. O first asks the base for VIEW rows and sorts them by their other:isview flag. Then,
 * if tables were requested, it asks for TABLE rows and appends those not already seen.
 * WithTableType rebuilds a row only when its type differs. The constructor reads
 * SupportNativeDataType, defaulting to true.
 */
using System;
using System.Data.Odbc;
using System.Data.Common;

using EvdeFen.ADO;
using Microsoft.VisualBasic;

namespace dbo200c
{
    internal class TqY : vx
    {

        /// <summary>
        /// A shared empty result and one-element type filters, all set once in the static
        /// constructor.
        /// </summary>
        private static NeN[] EmptyTables;
        private static string[] TableTypes;
        private static string[] ViewTypes;
        private bool supportNativeDataType;

        public TqY(SJ props, PA next) : base(props, next)
        {
            try
            {
                // Defaults to true when the property is missing, and any exception from reading or
                // converting it also yields true.
                this.supportNativeDataType = DZ.th(props.DG("SupportNativeDataType"), true);
            }
            catch (System.Exception)
            {
                this.supportNativeDataType = true;
            }
        }

        /// <summary>
        /// Stops at the first entry that DZ.tn matches with VIEW; an empty array gives false.
        /// </summary>
        private bool ContainsView(string[] types)
        {
            string type;
            bool result;
            string[] list = types;
            int index = 0;
            while (index < list.Length)
            {
                type = list[index];
                bool notView = !DZ.tn(type, "VIEW");
                bool flag = !notView;
                if (flag)
                {
                    result = true;
                    return result;
                }
                index++;
            }
            result = false;
            return result;
        }

        private bool ContainsTable(string[] types)
        {
            string type;
            bool result;
            string[] list = types;
            int index = 0;
            while (index < list.Length)
            {
                type = list[index];
                bool notTable = !DZ.tn(type, "TABLE");
                bool flag = !notTable;
                if (flag)
                {
                    result = true;
                    return result;
                }
                index++;
            }
            result = false;
            return result;
        }

        /// <summary>
        /// Returns the same row when DZ.tn matches its x() with tableType. Otherwise it builds a
        /// new row through NeN.c from the row's other accessors, with tableType substituted.
        /// </summary>
        private NeN WithTableType(NeN table, string tableType)
        {
            NeN result;
            bool differs = !DZ.tn(table.x(), tableType);
            bool flag = !differs;
            if (flag)
            {
                result = table;
            }
            else
            {
                result = NeN.c(table, table.r(), table.T(), table.k(), tableType, table.S(), table.I(), table.u());
            }
            return result;
        }

        public override NeN[] O(string catalog, string schema, string tableName, string[] types)
        {
            bool includeTables = this.ContainsTable(types);
            bool includeViews = this.ContainsView(types);
            bool flag = includeTables || includeViews;
            NeN[] y;
            // When neither TABLE nor VIEW is requested, the shared empty array is returned and the
            // base is never queried.
            if (!flag)
            {
                y = TqY.EmptyTables;
            }
            else
            {
                fNL<string, NeN> seen = new fNL<string, NeN>();
                Nkw<NeN> result = new Nkw<NeN>();
                // Rows from the VIEW query are split on other:isview. Flagged rows are kept only
                // if views were requested, and retyped VIEW. Unflagged rows are kept only if
                // tables were requested, and retyped TABLE. For example, types {TABLE} keeps just
                // the unflagged rows here.
                NeN[] viewRows = base.O(catalog, schema, tableName, TqY.ViewTypes);
                int count = viewRows.Length;
                int index = 0;
                while (index < count)
                {
                    NeN row = viewRows[index];
                    bool isView = DZ.th(row.UQ("other:isview"), false);
                    flag = !isView || includeViews;
                    if (flag)
                    {
                        bool wanted = isView || includeTables;
                        if (wanted)
                        {
                            // The r|T|k key lets the first occurrence win. A row already taken in
                            // the view pass is not added again, with another type, by the table
                            // pass.
                            string key = row.r() + "|" + row.T() + "|" + row.k();
                            bool known = seen.ContainsKey(key);
                            if (!known)
                            {
                                seen.L(key, row);
                                result.Add(this.WithTableType(row, isView ? "VIEW" : "TABLE"));
                            }
                        }
                    }
                    index++;
                }
                // The TABLE query runs only when tables were requested, and after the view pass,
                // so that pass's typing takes precedence.
                bool flag4 = !includeTables;
                if (!flag4)
                {
                    NeN[] tableRows = base.O(catalog, schema, tableName, TqY.TableTypes);
                    int tableCount = tableRows.Length;
                    int tableIndex = 0;
                    while (tableIndex < tableCount)
                    {
                        NeN row = tableRows[tableIndex];
                        string key = row.r() + "|" + row.T() + "|" + row.k();
                        bool known = seen.ContainsKey(key);
                        if (!known)
                        {
                            seen.L(key, row);
                            result.Add(this.WithTableType(row, "TABLE"));
                        }
                        tableIndex++;
                    }
                }
                y = result.g();
            }
            return y;
        }
        static TqY()
        {
            TqY.EmptyTables = new NeN[0];
            TqY.TableTypes = new string[]
            {
                "TABLE"
            };
            TqY.ViewTypes = new string[]
            {
                "VIEW"
            };
        }
    }
}
