/*
 * Pulls changed or deleted rows of an SAP table out of its change documents and feeds them onward
 * through the visitor callback. ExtractChanges runs staged queries: TCDOB gives the change objects
 * for the table, CDHDR is paged for change numbers within the date bounds, and CDPOS is read in
 * chunks for table keys. Visit treats each returned row according to the current stage field.
 * Delete requests pass each CDPOS key to WriteKeyFields. Other requests collect the keys in a
 * CacheHolder, save it in the state store under "tabkey", and then read the table in key batches.
 * A later call that finds that holder skips the change-document queries.
 */
namespace QueryRewriting {
using System;

internal class ChangeRecordExtractor
        : TablePageReader, IKeyProvider2, IReportVisitor {

    #region Public change extraction methods
    /// <summary>
    /// The cached holder decides the path. When it is absent, TCDOB, CDHDR and CDPOS are queried
    /// and the keys stored. When it is present, only the table read runs, and with deletesOnly true
    /// nothing further happens.
    /// </summary>
    public void ExtractChanges(RequestContext context, bool deletesOnly) {
        this.deletesOnly = deletesOnly;
        Command = context;
        Initialize(context);
        StateStore stateStore = (StateStore) context.Bn("statestore");
        // A non-null holder under "tabkey" holds keys that an earlier call stored and has not yet
        // fully read.
        CacheHolder cached = (CacheHolder) (object) stateStore.LC("tabkey");
        // filter is reused for the object list, each change-number chunk and each key batch, and
        // each reuse begins after filter.k(0).
        TextBuilder filter = new TextBuilder();
        ICommandText query = (ICommandText) context.Bn("query");
        ColumnList<System.String> processedKeys = new ColumnList<System.String>();
        System.String timeZone = Connection.GetSettingString("ServerTimeZone");

        if (cached == null) {
            // The table name comes from a different part of the query depending on deletesOnly,
            // and the same choice is repeated wherever key fields are resolved.
            TableInfo table = ColumnMapRewriter.X(Connection, (System.String) null, (System.String) null, this.deletesOnly ? query.Sn().W() : ((QueryNode) query.l()).W());
            RequestContext.sf("Cols", "OBJECT");
            RequestContext.sf("Query", "TABNAME = '" + table.E() + "'");
            RequestContext.sf("Table", "TCDOB");
            ResultRow[] objectRows = context.rz(new SapTableRowReader(), RequestContext);
            foreach (ResultRow objectRow in objectRows) {
                // The first object opens with "( '" and later ones with ", '", so two objects give
                // the form ( 'A', 'B' ) once the closing " )" is added.
                filter.Md(filter.D() == 0 ? "( '" : ", '").Md(objectRow.Br("object")).Md("'");
            }

            filter.Md(" )");

            // Only a PageSize setting for which StringUtil2.CZ is false replaces the default page
            // size of 50000.
            if (!StringUtil2.CZ(Connection.GetSettingString("PageSize"))) { this.pageSize = ValueParser.ParseInt(Connection.GetSettingString("PageSize")); }
            this.changeNumbers = new PropertyDictionary<System.String, System.String>();

            // CDHDR requires multiple queries because the Change Docs can span days if there are a lot of changes
            this.stage = "CDHDR";
            TextBuilder dateFilter = new TextBuilder();
            // The date bounds come from the query's condition through AppendDateFilter. With no
            // usable bound, the header query is just the object-class filter.
            AppendDateFilter(this.deletesOnly ? query.Sn().Tf() : query.l().Tf(), dateFilter, timeZone);
            System.String headerQuery = (dateFilter.D() > 0 ? dateFilter.ToString() + " AND " : "") + "OBJECTCLAS IN " + filter.ToString();
            RequestContext.sf("Cols", "CHANGENR");
            RequestContext.sf("Query", headerQuery);
            RequestContext.sf("Table", "CDHDR");
            // Paging relies on Visit. morePages is cleared before each request and set again only
            // when a page returns exactly pageSize rows, which also advances rowIndex. With
            // pageSize 50000 and 120000 headers, requests start at 0, 50000 and 100000, and the
            // third one, returning 20000 rows, ends the loop.
            while (this.morePages) {
                this.morePages = false;
                this.rowsInPage = 0;
                RequestContext.sf("RowIndex", this.rowIndex.ToString());
                RequestContext.sf("RowCount", this.pageSize.ToString());
                context.oM(new SapTableRowReader(), RequestContext, this);
            }

            // The CDPOS reads go out with RowIndex 0 and RowCount 50000, replacing the paging
            // values left by the header loop.
            RequestContext.sf("RowIndex", "0");
            RequestContext.sf("RowCount", "50000");

            this.stage = "CDPOS";
            cached = new CacheHolder();
            // tableKeys and cached.cache are the same dictionary, so keys that Visit records
            // during CDPOS land in the holder that is stored afterwards.
            this.tableKeys = (cached.cache = new PropertyDictionary<System.String, System.String>());
            filter.k(0);

            // Delete requests look only at deletion items (D), and other requests take inserts and
            // updates (I, U).
            System.String itemQuery = "TABNAME = '" + table.E() + "' AND " + (deletesOnly ? "CHNGIND = 'D'" : "( CHNGIND = 'I' OR CHNGIND = 'U' )");

            // Key fields are needed before the CDPOS reads only for deletes, because Visit then
            // splits each key during those reads.
            if (this.deletesOnly) {
                this.keyFields = GetKeyFields(ColumnMapRewriter.S((IConnectionHost) Connection, this.deletesOnly ? query.Sn().W() : ((QueryNode) query.l()).W()));
            }

            // This is necessary so that we do not exceed the maximum allowed filter in SAP.
            while (this.changeNumbers.Y() != 0) {
                filter.k(0);
                Cursor pending = this.changeNumbers.G();

                while (pending.xi()) {
                    System.String changeNumber = (System.String) pending.xC();
                    filter.Md(filter.D() > 0 ? "', '" : "( '").Md(changeNumber);
                    processedKeys.Add(changeNumber);
                    // The size check comes after a number is added, so a chunk can end just over
                    // the limits, for example with 2001 numbers once processedKeys.U() passes
                    // 2000.
                    if (filter.D() > 50000 || processedKeys.U() > 2000) {
                        break;
                    }
                }

                filter.Md("' )");
                // Each number placed in this chunk is handed to changeNumbers.W before the next
                // pass, and the outer loop ends only when changeNumbers.Y() reaches zero.
                foreach (System.String processed in processedKeys) {
                    this.changeNumbers.W(processed);
                }

                processedKeys.Clear();

                RequestContext.sf("Cols", "TABKEY");
                RequestContext.sf("Table", "CDPOS");
                // CDPOS rows go to Visit, which either passes each key to WriteKeyFields or
                // records it in tableKeys.
                RequestContext.sf("Query", itemQuery + " AND CHANGENR IN " + filter.ToString());
                context.oM(new SapTableRowReader(), RequestContext, this);
            }

            // Clearing tableKeys leaves the collected keys only in the holder, which the state
            // store keeps for later calls.
            this.tableKeys = null;
            stateStore.oz("tabkey", cached);
        }

        if (!deletesOnly) {
            this.stage = "RFCGETTABLE";
            filter.k(0);
            TextBuilder keyFilter = new TextBuilder();
            RequestContext.BT("Cols");
            RequestContext.BT("Query");
            RequestContext.BT("Table");

            // Visit sets done on the first row that ReadTable returns. The loop therefore ends
            // after the first batch that returns any row, or when the cache is found empty. Keys
            // never handed to W stay in the stored holder for the next call.
            while (!this.done) {

                if (cached.cache.Y() == 0) {
                    break;
                }

                // Key fields may already be set from the delete path; otherwise they are resolved
                // once here and reused for every batch.
                if (this.keyFields == null) {
                    this.keyFields = GetKeyFields(ColumnMapRewriter.S((IConnectionHost) Connection, this.deletesOnly ? query.Sn().W() : ((QueryNode) query.l()).W()));
                }

                Cursor pending = cached.cache.G();

                // Add WHERE filters from key values
                while (pending.xi()) {
                    System.String tableKey = (System.String) pending.xC();
                    // Unlike the change-number loop, the limit is checked before a key is taken,
                    // so the key that meets the limit is not handed to W and stays in the cache.
                    if (filter.D() > 50000 || processedKeys.U() > 2000) {
                        break;
                    }

                    AppendKeyFilter(tableKey, this.keyFields, keyFilter);
                    // Each key becomes a parenthesised AND group, and the groups are joined with
                    // OR. Two keys give ( ( A = '1' AND B = '2' ) OR ( A = '3' AND B = '4' ) ).
                    if (keyFilter.D() > 0) { filter.Md((filter.D() > 0 ? " OR " : "( ")).Md(keyFilter); }

                    keyFilter.k(0);
                    processedKeys.Add(tableKey);
                }

                filter.Md(" )");
                foreach (System.String processed in processedKeys) {
                    cached.cache.W(processed);
                }

                processedKeys.Clear();

                this.ReadTable(context, filter.ToString());
                filter.k(0);
            }
        }
    }

    /// <summary>
    /// Slices a key into consecutive pieces, one per key field in order, using field.Index as the
    /// width, and passes each piece with the field's Key to context.rw. For a 9-character key with
    /// widths 3 and 6, the fields get characters 0 to 2 and 3 to 8. A field that would run past the
    /// end takes StringHelper.N from its offset, and fields starting after the end are not written.
    /// </summary>
    private static void WriteKeyFields(RequestContext context, System.String tableKey, ResultList<PageInfo> fields) {
        System.Int32 offset = 0;
        RowEnumerator<PageInfo> cursor = fields.c();
        try {
            while (cursor.MoveNext()) {
                PageInfo field = cursor.get_Current();
                if (offset > tableKey.Length) { break; }
                if (offset + field.Index > tableKey.Length) {
                    context.rw(field.Key, StringHelper.N(tableKey, offset));
                } else {
                    context.rw(field.Key, StringHelper.Y(tableKey, offset, offset + field.Index));
                }

                offset = offset + field.Index;
            }
        } finally {
            if (cursor != null) { ((System.IDisposable) cursor).Dispose(); }
        }
    }

    /// <summary>
    /// Builds one parenthesised AND condition from a key, using the same fixed-width slicing as
    /// WriteKeyFields. Fields whose IsFirst is false add no condition but still consume their
    /// width.
    /// </summary>
    private static void AppendKeyFilter(System.String tableKey, ResultList<PageInfo> fields, TextBuilder keyFilter) {
        System.Int32 offset = 0;
        RowEnumerator<PageInfo> cursor = fields.c();
        try {
            while (cursor.MoveNext()) {
                PageInfo field = cursor.get_Current();
                if (offset <= tableKey.Length && field.IsFirst) {
                    if (offset + field.Index > tableKey.Length) {
                        keyFilter.Md((keyFilter.D() == 0 ? "( " : " AND ")).Md(field.Key).Md(" = '").Md(StringHelper.N(tableKey, offset)).Md("'");
                    } else {
                        keyFilter.Md((keyFilter.D() == 0 ? "( " : " AND ")).Md(field.Key).Md(" = '").yy(tableKey, offset, offset + field.Index).Md("'");
                    }
                }

                offset = offset + field.Index;
            }
        } finally {
            if (cursor != null) { ((System.IDisposable) cursor).Dispose(); }
        }

        keyFilter.Md(" )");
    }

    /// <summary>
    /// Builds one PageInfo per column for which column.SS() holds, in column order. Each is built
    /// from the column's J() value, the number read from "other:leng", and a flag that is false
    /// when "other:datatype" matches CLNT. The slicing helpers depend on this order.
    /// </summary>
    private static ResultList<PageInfo> GetKeyFields(ColumnInfo2[] columns) {
        ResultList<PageInfo> keyFields = new ResultList<PageInfo>();
        foreach (ColumnInfo2 column in columns) {
            if (column.SS()) {
                System.Boolean notClientField = !StringUtil2.uQ(column.ResolveText("other:datatype"), "CLNT");
                System.Int32 length = StringUtil2.uB(column.ResolveText("other:leng"), -1);
                keyFields.Add(new PageInfo(column.J(), length, notClientField));
            }
        }

        return keyFields;
    }

    /// <summary>
    /// Turns bounds on ReplicateDateTimeColumn into conditions on UDATE and UTIME. Only And nodes
    /// are followed, so other logical nodes add nothing. A comparison adds text only when one side
    /// is that column and the other side a variable.
    /// </summary>
    private static void AppendDateFilter(Expression expression, TextBuilder filter, System.String timeZone) {
        if (expression is LogicalCondition) {
            LogicalCondition condition = (LogicalCondition) (object) expression;
            if (condition.GetKind() == LogicalOperator.And) {
                AppendDateFilter(condition.GetLeft(), filter, timeZone);
                AppendDateFilter(condition.GetRight(), filter, timeZone);
            }

        } else {
            if (expression is BinaryExpression) {
                BinaryExpression comparison = (BinaryExpression) (object) expression;
                DateValue value = null;
                ConditionOperator op = ConditionOperator.Equal;
                if (comparison.N() is ColumnReference && comparison.U() is VariableExpression && StringUtil2.uQ(((ColumnReference) (object) comparison.N()).F(), "ReplicateDateTimeColumn")) {
                    try {
                        value = comparison.U().Ta().b((DateValue) null);
                    } catch (System.Exception ex) {
                        throw ExceptionConverter.ConvertToBase(ex);
                    }

                    op = comparison.G();
                    // The column is on the right, so the operator is mirrored here. The else
                    // branch, where the column is on the left, keeps the operator as is, so both
                    // paths share the mapping below.
                    if (op == ConditionOperator.GreaterThan) {
                        op = ConditionOperator.LessThan;
                    } else {
                        if (op == ConditionOperator.GreaterThanOrEqual) {
                            op = ConditionOperator.LessThanOrEqual;
                        } else {
                            if (op == ConditionOperator.LessThan) {
                                op = ConditionOperator.GreaterThan;
                            } else {
                                if (op == ConditionOperator.LessThanOrEqual) {
                                    op = ConditionOperator.GreaterThanOrEqual;
                                }
                            }
                        }
                    }

                } else {
                    if (comparison.U() is ColumnReference && comparison.N() is VariableExpression && StringUtil2.uQ(((ColumnReference) (object) comparison.U()).F(), "ReplicateDateTimeColumn")) {
                        try {
                            value = comparison.N().Ta().b((DateValue) null);
                        } catch (System.Exception ex) {
                            throw ExceptionConverter.ConvertToBase(ex);
                        }

                        op = comparison.G();
                    }
                }

                // A bound is split into a date and a time in the configured server time zone. With
                // date D, time T and operator >=, the text is ( UDATE > 'D' OR ( UDATE = 'D' AND
                // UTIME >= 'T' ) ). Any operator outside the four listed, Equal included, takes
                // the >= form.
                if (value != null) {
                    System.String date = value.I("yyyyMMdd", false, (System.Globalization.CultureInfo) null, timeZone);
                    System.String time = value.I("HHmmss", false, (System.Globalization.CultureInfo) null, timeZone);
                    System.String timeOperator = "";
                    if (op == ConditionOperator.LessThan) {
                        timeOperator = "<";
                    } else {
                        if (op == ConditionOperator.LessThanOrEqual) {
                            timeOperator = "<=";
                        } else {
                            if (op == ConditionOperator.GreaterThan) {
                                timeOperator = ">";
                            } else {
                                timeOperator = ">=";
                            }
                        }
                    }

                    // Successive bounds are joined with AND, so a lower and an upper bound give a
                    // range.
                    filter.Md((filter.D() > 0 ? " AND " : "")).Md("( UDATE ").Md(op == ConditionOperator.LessThan || op == ConditionOperator.LessThanOrEqual ? "< '" : "> '").Md(date).Md("' OR ( UDATE = '").Md(date).Md("' AND UTIME ").Md(timeOperator).Md(" '").Md(time).Md("' ) )");
                }

            }

        }

    }
    #endregion

    /// <summary>
    /// Routes each returned row by stage. CDHDR rows are counted for paging and their change
    /// numbers kept, CDPOS rows supply table keys, and any other stage sets done and hands the row
    /// to the base reader.
    /// </summary>
    public void Visit(ResultRow row) {
        if (this.stage.Equals("CDHDR")) {
            this.rowsInPage++;
            if (this.rowsInPage == this.pageSize) {
                this.morePages = true;
                this.rowIndex += this.pageSize;
            }

            if (!StringUtil2.CZ(row.Br("changenr"))) {
                this.changeNumbers.W(row.Br("changenr"), "");
            }
        } else {
            if (this.stage.Equals("CDPOS")) {
                if (!StringUtil2.CZ(row.Br("tabkey"))) {
                    if (this.deletesOnly) {
                        WriteKeyFields(Command, row.Br("tabkey"), this.keyFields);
                        Command.ew();
                    } else {
                        // The ContainsKey check keeps a key that appears in several change items
                        // to one entry.
                        if (!this.tableKeys.ContainsKey(row.Br("tabkey"))) {
                            this.tableKeys.W(row.Br("tabkey"), "");
                        }
                    }
                }
            } else {
                this.done = true;
                base.Visit(row);
            }
        }
    }

    private System.Boolean deletesOnly = false;
    /// <summary>
    /// Starts true so that the header loop sends its first request.
    /// </summary>
    private System.Boolean morePages = true;
    private System.Boolean done = false;

    private System.Int32 pageSize = 50000;
    private System.Int32 rowsInPage = 0;
    private System.Int32 rowIndex = 0;

    /// <summary>
    /// Holds "CDHDR", "CDPOS" or "RFCGETTABLE" and selects how Visit treats a row.
    /// </summary>
    private System.String stage = null;
    /// <summary>
    /// Change numbers gathered from CDHDR, drained chunk by chunk by the CDPOS loop.
    /// </summary>
    private PropertyDictionary<System.String, System.String> changeNumbers = null;
    private PropertyDictionary<System.String, System.String> tableKeys = null;
    /// <summary>
    /// The key-field layout, resolved once and shared by both slicing helpers.
    /// </summary>
    private ResultList<PageInfo> keyFields = null;

}
}
