/*
 * Reads the version history of the list items behind a version view. Xv gathers the selected
 * columns and checks the table, then either takes a single "id" input or fetches item IDs through
 * a BwN run with an ItemIdCollector. ReadVersions maps every list field to an output column and
 * dispatches a version read per item. Rows are buffered in i by qu and turned into output rows by
 * WriteRows after each item. The item marker seen during ID fetching goes out in the last row of
 * each buffer so a later call can continue.
 */
namespace drarozo
{
    internal class BKG : BEu, yB, GGf
    {
        public void Xv(AyI context)
        {
            R(context);
            GuA table = this.K.o().au();
            GIf<GIM> columns = this.K.o().av();
            BBx<string> selectedColumns = new BBx<string>();
            bool selectAll = false;
            GIl<GIM> enumerator = columns.h();
            try
            {
                while (enumerator.MoveNext())
                {
                    GIM column = enumerator.Current;
                    // A GuE entry selects every column; GEv entries add their lT.tw form of the
                    // name to selectedColumns.
                    if (column is GuE)
                    {
                        selectAll = true;
                    }
                    else if (column is GEv)
                    {
                        selectedColumns.Add(lT.tw(column.T()));
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }

            string tableName = table.y();
            GpM tables = a.g(table.U(), table.o(), tableName, true);
            // Only tables flagged "isversionview" are handled; any other table, including one not
            // found, throws.
            if (tables.V(tableName) && lT.Ds(tables.HO(tableName, "isversionview"), false))
            {
                T.YY("originaltablename", tables.HO(tableName, "originaltablename"));
                T.YY("listid", tables.HO(tableName, "originaltableid"));
                BBx<string> itemIds;
                string itemId = T.jW("id");
                if (lT.ks(itemId))
                {
                    ItemIdCollector collector = FetchItemIds();
                    itemIds = collector.Ids();
                    // nextItemMarker is set only on this path. With an explicit id it keeps its
                    // previous value, "" at first.
                    nextItemMarker = collector.LastItemMarker();
                }
                else
                {
                    itemIds = new BBx<string>();
                    itemIds.Add(itemId);
                }

                ReadVersions(context, table, itemIds, selectedColumns, selectAll);
            }
            else
            {
                throw BOp.o("SharePoint Exception", "The '{0}' table is not supported in REST API.", new string[] { tableName });
            }
        }

        public string qf()
        {
            string result = "";
            return result;
        }

        private void ReadVersions(AyI context, GuA table, BBx<string> itemIds, BBx<string> selectedColumns, bool selectAll)
        {
            string versionFieldName = "";
            BBv columnIndexes = new BBv();
            BBv columnNames = new BBv();
            bool[] calculated;
            string edition = T.jW("edition");
            // Online editions use Bwp; others use Bwr together with the detected version field
            // name.
            bool isOnline = edition.Equals("sharepointonline") || edition.Equals("online");
            try
            {
                int index = 0;
                GZw[] fields = NB.A((rE)a, table.U(), table.o(), table.y());
                calculated = new bool[fields.Length];
                foreach (GZw field in fields)
                {
                    string fieldName = lT.Du(field.br("internalcolumnname"), field.F());
                    string internalName = lT.tw(fieldName);
                    if (lT.DW(fieldName, "_uiversionstring"))
                    {
                        versionFieldName = field.F();
                    }

                    // A second field whose internal name matches one already stored is registered
                    // under that name plus "_id".
                    if (columnNames.ContainsKey(internalName))
                    {
                        internalName += "_id";
                    }

                    columnNames.T(internalName, field.F());
                    columnIndexes.T(field.F(), index);
                    // calculated is indexed by field position, the same index stored in
                    // columnIndexes, so WriteRows can look it up by column index.
                    calculated[index] = lT.h(field.br("other:datasourcedatatype"), "Calculate", true);
                    T.YY("internalname#", internalName);
                    // Every field gets an "internalname#" entry, but "fieldName#" entries are
                    // added only for selected fields, compared using the field name lowercased.
                    if (selectAll)
                    {
                        T.YY("fieldName#", fieldName);
                    }
                    else if (selectedColumns.Contains(field.F().ToLower()))
                    {
                        T.YY("fieldName#", fieldName);
                    }

                    index++;
                }

                // An extra slot after the last field, index fields.Length, holds the continuation
                // marker.
                columnIndexes.T("rows@next", index);
            }
            catch (System.Exception ex)
            {
                throw BOp.o("SharePoint Exception", Bsu.x(ex), new object[0]);
            }

            for (int itemIndex = 0; itemIndex < itemIds.D(); itemIndex++)
            {
                T.YY("itemid", itemIds.F(itemIndex));
                // Cleared before each item so that WriteRows sees only that item's versions.
                i.Clear();
                if (isOnline)
                {
                    ((AyE)(object)context).Wf(new Bwp(), T, this);
                }
                else
                {
                    T.YY("versionfieldname", versionFieldName);
                    ((AyE)(object)context).Wf(new Bwr(), T, this);
                }

                WriteRows(columnIndexes, columnNames, calculated);
            }
        }

        private void WriteRows(BBv columnIndexes, BBv columnNames, bool[] calculated)
        {
            // Each buffered result becomes one row sized to every field plus the marker slot.
            // Fields the result lacks, or that hold null, stay unset.
            for (int rowIndex = 0; rowIndex < i.T(); rowIndex++)
            {
                BBs row = new BBs();
                row.D(columnIndexes.D());
                this.M.uq().jb(columnIndexes);
                AZp result = (AZp)i.F(rowIndex);
                BBs fieldNames = result.e("*");
                for (int fieldIndex = 0; fieldIndex < fieldNames.T(); fieldIndex++)
                {
                    string internalName = (string)fieldNames.B(fieldIndex);
                    if (!columnNames.ContainsKey(internalName))
                    {
                        continue;
                    }

                    string columnName = (string)columnNames.x(internalName);
                    string value = result.V(internalName);
                    if (value == null)
                    {
                        continue;
                    }

                    if (columnIndexes.ContainsKey(columnName))
                    {
                        int columnIndex = (int)columnIndexes.x(columnName);
                        // Calculated values arrive as "prefix;#value". Everything up to and
                        // including the first separator is dropped.
                        if (calculated[columnIndex] && value.IndexOf(";#") >= 0)
                        {
                            // For "float;#12.5" the first ";#" is at 5, so the value becomes
                            // "12.5".
                            value = BBN.L(value, value.IndexOf(";#") + ";#".Length);
                        }

                        row.m((int)columnIndexes.x(columnName), value);
                    }
                }

                // The marker is written only into the final row of the buffer, before ja is
                // called for that row.
                if (rowIndex >= i.T() - 1)
                {
                    row.m((int)columnIndexes.x("rows@next"), nextItemMarker);
                }

                this.M.uq().ja(row);

                this.M.ub();
            }
        }

        /// <summary>
        /// Only buffers the result; WriteRows turns the buffered results into rows.
        /// </summary>
        public void qu(BGA row)
        {
            AZp result = ((BGB)(object)row).U();
            i.Add(result);
        }

        /// <summary>
        /// Rewrites T to request only the ID field of the original list, through BwN, the class
        /// that "spsListItems" maps to. A non-empty "rows@next" input is forwarded as the item
        /// marker so the ID listing resumes where the previous call stopped. The dispatch goes
        /// through M, not the context passed to Xv.
        /// </summary>
        private ItemIdCollector FetchItemIds()
        {
            T.YY("list", T.jW("originaltablename"));
            T.YY("fields", "ID");
            T.WO("internalname", "ID", 0);
            if (!lT.ks(T.jW("rows@next")))
            {
                T.YY("itemmarker", T.jW("rows@next"));
            }

            ItemIdCollector collector = new ItemIdCollector();
            ((AyE)(object)this.M).Wf(new BwN(), T, collector);
            return collector;
        }

        private string nextItemMarker = "";

        internal sealed class ItemIdCollector : GGf
        {
            public void qu(BGA row)
            {
                ids.Add(row.jW("id"));
                string itemMarker = row.jW("itemmarker");
                // Keeps the latest non-empty marker, replacing the stored one only when lT.DW does
                // not match them.
                if (!lT.ks(itemMarker) && (lT.ks(lastItemMarker) || !lT.DW(lastItemMarker, itemMarker)))
                {
                    lastItemMarker = itemMarker;
                }
            }

            public BBx<string> Ids()
            {
                return ids;
            }

            public string LastItemMarker()
            {
                return lastItemMarker;
            }

            private BBx<string> ids = new BBx<string>();
            private string lastItemMarker = "";
        }
    }
}
