/*
 * Answers a query on a table whose 'isversionview' entry passes Kq, producing output rows from
 * what per-item operations feed back. Process scans the selected columns and checks the table
 * through a ClientSession. It then takes either the single 'id' in Row or a page of IDs that
 * ItemPageCollector gathers from ListItemsOperation; that page also supplies nextMarker. For each
 * ID, LoadVersions clears Rows, runs OnlineItemsOperation or VersionedItemsOperation with this as
 * the IFeedCallback, and calls EmitRows. ReceiveRow fills Rows, and EmitRows turns its entries
 * into output rows, putting nextMarker into the last row of each batch.
 */
using System;

namespace SharePointConnector {
    internal class ListItemQueryHandler : BulkOperationBase, IOperation, IFeedCallback
    {
        public void Process(RequestContext context)
        {
            Initialize(context);
            QueryDefinition definition = Query.p().XF();
            ColumnSet<ColumnInfo> columns = Query.p().Xb();
            ValueList<string> documentColumns = new ValueList<string>();
            // Becomes includeAllFields in LoadVersions. A single FolderNode column among the
            // selected ones gives every table column a 'fieldName#' entry, not just those named by
            // DocumentNode columns.
            bool hasFolder = false;
            using (ColumnEnumerator<ColumnInfo> enumerator = columns.p())
            {
                while (enumerator.MoveNext())
                {
                    ColumnInfo column = enumerator.Current;
                    if ((object) column is FolderNode)
                    {
                        hasFolder = true;
                    }
                    else if ((object) column is DocumentNode)
                    {
                        // Stored as Pf returns them. LoadVersions tests them against
                        // column.k().ToLower(), so an entry counts only if it equals that
                        // lowercased form.
                        documentColumns.Add((object) StringHelper.Pf(column.H()));
                    }
                }
            }
            string tableName = definition.x();
            ClientSession session = Connection.x(definition.S(), definition.p(), tableName, true);
            // The throw below is reached when session.C rejects the table or Kq does not accept
            // its 'isversionview' value. Both checks must pass to continue.
            bool flag = !session.C(tableName) || !StringHelper.Kq(session.Oc(tableName, "isversionview"), false);
            if (!flag)
            {
                // These entries must be in Row before CollectItemIds runs, because it copies
                // 'originaltablename' into 'list'.
                Row.bl("originaltablename", session.Oc(tableName, "originaltablename"));
                Row.bl("listid", session.Oc(tableName, "other:listID"));
                string itemId = Row.vR("id");
                ValueList<string> itemIds;
                // When hY flags Row's 'id', a page of IDs is collected and nextMarker is replaced.
                // Otherwise only that one id is processed and nextMarker keeps its previous value,
                // which is '' on a fresh instance.
                flag = !StringHelper.hY(itemId);
                if (!flag)
                {
                    ItemPageCollector collector = CollectItemIds();
                    itemIds = collector.GetIds();
                    nextMarker = collector.GetMarker();
                }
                else
                {
                    itemIds = new ValueList<string>();
                    itemIds.Add((object) itemId);
                }
                LoadVersions(context, definition, itemIds, documentColumns, hasFolder);
            }
            else
            {
                throw ErrorFactory.x("SharePoint Exception", "The '{0}' table is not supported in REST API.", tableName);
            }
        }

        public string GetSourceName()
        {
            string name = "";
            return name;
        }

        private void LoadVersions(RequestContext context, QueryDefinition definition, ValueList<string> itemIds, ValueList<string> documentColumns, bool includeAllFields)
        {
            string versionFieldName = "";
            global::PropertyBag columnIndexes = new global::PropertyBag();
            global::PropertyBag columnNames = new global::PropertyBag();
            bool[] calculated = null;
            string edition = Row.vR("edition");
            // Ordinal, case-sensitive comparisons, so 'SharePointOnline' takes the versioned path
            // rather than the online one.
            bool isOnline = edition.Equals("sharepointonline") || edition.Equals("online");
            try
            {
                int index = 0;
                ColumnDefinition[] columns = Capabilities.n((IDataContext) Connection, definition.S(), definition.p(), definition.x());
                calculated = new bool[columns.Length];
                int position = 0;
                while (position < columns.Length)
                {
                    ColumnDefinition column = columns[position];
                    // KI chooses between the 'internalcolumnname' setting and the display name
                    // k(). Its result drives both the '_uiversionstring' test and the internalName
                    // key.
                    string fieldName = StringHelper.KI(column.jm("internalcolumnname"), column.k());
                    string internalName = StringHelper.Pf(fieldName);
                    bool flag = !StringHelper.Ko(fieldName, "_uiversionstring");
                    if (!flag)
                    {
                        // If several columns match, the last one wins. If none match,
                        // versionFieldName stays '' and that is what 'versionfieldname' receives
                        // on the versioned path.
                        versionFieldName = column.k();
                    }
                    // A repeated internalName gets '_id' appended once, with no further check. Two
                    // 'title' keys become 'title' and 'title_id', but a third occurrence produces
                    // 'title_id' again.
                    flag = !columnNames.ContainsKey((object) internalName);
                    if (!flag)
                    {
                        internalName = internalName + "_id";
                    }
                    columnNames.S((object) internalName, (object) column.k());
                    // index and position advance together, so each display name maps to its array
                    // position. The calculated array is indexed by that same slot.
                    columnIndexes.S((object) column.k(), (object) index);
                    calculated[index] = StringHelper.Pu(column.jm("other:dataSourceDataType"), "Calculate", true);
                    Row.bl("internalname#", internalName);
                    flag = !includeAllFields;
                    if (flag)
                    {
                        // Without a FolderNode column, only columns whose lowercased display name
                        // is in documentColumns get 'fieldName#'. Every column still gets
                        // 'internalname#' above.
                        flag = !documentColumns.Contains((object) column.k().ToLower());
                    }
                    if (!flag)
                    {
                        Row.bl("fieldName#", fieldName);
                    }
                    index++;
                    position++;
                }
                // The marker slot sits one past the last column: with 5 columns the indices run 0
                // to 4 and 'rows@next' gets 5.
                columnIndexes.S((object) "rows@next", (object) index);
            }
            catch (Exception ex)
            {
                // Only failures while building the column maps are rethrown this way. The per-item
                // loop below is outside the try.
                throw ErrorFactory.x("SharePoint Exception", ExceptionFormatter.k(ex));
            }
            int itemIndex = 0;
            while (itemIndex < itemIds.C())
            {
                Row.bl("itemid", itemIds.t(itemIndex));
                // Cleared for each item so that EmitRows sees only entries added after this point
                // for the current itemid.
                this.Rows.Clear();
                bool notOnline = !isOnline;
                if (!notOnline)
                {
                    ((IOperationRunner) (object) context).Re((IOperation) new OnlineItemsOperation(), Row, (IFeedCallback) this);
                }
                else
                {
                    // Only the versioned path receives the version column name.
                    Row.bl("versionfieldname", versionFieldName);
                    ((IOperationRunner) (object) context).Re((IOperation) new VersionedItemsOperation(), Row, (IFeedCallback) this);
                }
                EmitRows(columnIndexes, columnNames, calculated);
                itemIndex++;
            }
        }

        private void EmitRows(global::PropertyBag columnIndexes, global::PropertyBag columnNames, bool[] calculated)
        {
            int i = 0;
            while (i < this.Rows.S())
            {
                ItemList row = new ItemList();
                row.H(columnIndexes.H());
                Request.hR().vD(columnIndexes);
                // Entries come from ReceiveRow as IItemResult.H() results. Anything other than a
                // ListItemRow there makes this cast throw InvalidCastException.
                ListItemRow item = (ListItemRow) this.Rows.p(i);
                ItemList names = item.S("*");
                int j = 0;
                while (j < names.S())
                {
                    string name = (string) names.L(j);
                    // Names from item.S("*") that are not among the internal names LoadVersions
                    // collected are skipped. So are null values and display names missing from
                    // columnIndexes.
                    bool flag = !columnNames.ContainsKey((object) name);
                    if (!flag)
                    {
                        string column = (string) columnNames.S((object) name);
                        string value = item.k(name);
                        flag = value == null || !columnIndexes.ContainsKey((object) column);
                        if (!flag)
                        {
                            int index = (int) columnIndexes.S((object) column);
                            flag = !calculated[index];
                            if (!flag)
                            {
                                // Only calculated columns whose value contains ";#" have
                                // everything up to and including the separator dropped. Other
                                // values are stored unchanged.
                                flag = value.IndexOf(";#") < 0;
                                if (!flag)
                                {
                                    // For '3;#Done', IndexOf returns 1, so the index passed to G
                                    // is 1 + 2 = 3.
                                    value = StringUtil.G(value, value.IndexOf(";#") + ";#".Length);
                                }
                            }
                            row.f((int) columnIndexes.S((object) column), (object) value);
                        }
                    }
                    j++;
                }
                // The marker is written only into the last row of each item's batch, before the
                // row is handed to vj.
                bool isLastRow = i < this.Rows.S() - 1;
                if (!isLastRow)
                {
                    row.f((int) columnIndexes.S((object) "rows@next"), (object) nextMarker);
                }
                // Each row goes to vj and is followed by Request.hs() before the next row is
                // built.
                Request.hR().vj(row);
                Request.hs();
                i++;
            }
        }

        public void ReceiveRow(BatchPart row)
        {
            // Stored untyped; EmitRows later casts each entry to ListItemRow.
            this.Rows.Add((object) ((IItemResult) (object) row).H());
        }

        private ItemPageCollector CollectItemIds()
        {
            // Depends on Process having already written 'originaltablename' into Row.
            Row.bl("list", Row.vR("originaltablename"));
            Row.bl("fields", "ID");
            Row.wO("internalname", "ID", 0);
            // When hY does not flag 'rows@next', that value is passed on as 'itemmarker' so the ID
            // listing continues from an earlier page.
            bool flag = StringHelper.hY(Row.vR("rows@next"));
            if (!flag)
            {
                Row.bl("itemmarker", Row.vR("rows@next"));
            }
            ItemPageCollector collector = new ItemPageCollector();
            ((IOperationRunner) (object) Request).Re((IOperation) new ListItemsOperation(), Row, (IFeedCallback) collector);
            return collector;
        }

        /// <summary>
        /// Shared by every item in one Process call, and written into the last row of each item's
        /// batch.
        /// </summary>
        private string nextMarker = "";

        private sealed class ItemPageCollector : IFeedCallback
        {
            public void ReceiveRow(BatchPart row)
            {
                ids.Add((object) row.vR("id"));
                string itemMarker = row.vR("itemmarker");
                // marker changes only when hY does not flag itemMarker, and either hY flags the
                // current marker or Ko does not match the two.
                bool flag = StringHelper.hY(itemMarker) || !StringHelper.hY(marker) && StringHelper.Ko(marker, itemMarker);
                if (!flag)
                {
                    marker = itemMarker;
                }
            }

            public ValueList<string> GetIds()
            {
                return ids;
            }

            public string GetMarker()
            {
                return marker;
            }

            /// <summary>
            /// Holds IDs in arrival order, with duplicates kept.
            /// </summary>
            private ValueList<string> ids = new ValueList<string>();
            private string marker = "";
        }
    }
}
