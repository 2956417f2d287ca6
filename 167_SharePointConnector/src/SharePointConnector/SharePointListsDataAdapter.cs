/*
 * Reads SharePoint list items page by page and writes them out as result rows. Execute resolves
 * the list's internal name and template from metadata and builds per-column key and data type
 * lists. It then sets the filter, fields, paging marker and page size on the request row, and
 * sends a ListItemsOperation with itself as handler so that AddResponse fills Rows. FillResultRows
 * turns each collected message into a positional row, decoding SharePoint value encodings and
 * copying a few system columns into extra slots. A RowCounter kept in the state store under
 * rowspushed carries the count of written rows across calls, and every limit check compares
 * against it.
 */
using System;

namespace SharePointConnector
{
    /// <summary>
    /// Executes a ListData Operations.
    /// </summary>
    internal class ListItemReader : BulkOperationBase, ICommand, IResponseHandler
    {
        /// <summary>
        /// Held in the state store rather than owned by this instance, so every call that finds the
        /// same state store adds to one count.
        /// </summary>
        internal IStateItem rowCounter;

        /// <summary>
        /// Performs the Execution for ListData Service Operations.
        /// </summary>
        /// <param name="stmt">The request to be executed.</param>
        public void Execute(IRequestContext stmt)
        {
            Initialize(stmt);
            QueryDefinition conn = Query.p().XF();
            string edition = ODataHelper.KI(Row.vR("edition"), "");

            string tblName = conn.x();

            ClientHeaders stateStore = (ClientHeaders)stmt.Yl("statestore");
            rowCounter = stateStore.bu("rowspushed");

            // The counter is created and registered only on the first call; later calls reuse the
            // stored one.
            if (rowCounter == null)
            {
                rowCounter = new RowCounter();
                stateStore.Rg("rowspushed", rowCounter);
            }

            // This is a snapshot taken before the page is fetched; FillResultRows reads the live
            // counter instead.
            int rowsPushed = ((RowCounter)rowCounter).GetCount();

            Row.bl("tablename", tblName);

            bool isExternalList = false;

            try
            {
                ClientSession si_MetaData = Connection.t(conn.S(), conn.p(), tblName);

                if (si_MetaData.C(tblName))
                {
                    Row.bl("list", si_MetaData.Oc(tblName, "internaltablename"));
                    Row.bl("query:table", si_MetaData.Oc(tblName, "internaltablename"));

                    string baseType = ODataHelper.KI(si_MetaData.Oc(tblName, "basetemplate"), "");

                    // Events lists request expanded recurrences, which also changes how
                    // FillResultRows ends a page.
                    if (baseType.Equals("Events"))
                    {
                        Row.bl("expandrecurrence", "True");
                        expandRecurrence = true;

                    }
                    else if (baseType.Equals("ExternalList"))
                    {
                        isExternalList = true;
                    }

                    // For example, a list on the online edition whose itemcount reads as 5000 uses
                    // the large-list query form, while one at 4949 does not. Other edition values
                    // never set it.
                    if ((edition.Equals("sharepointonline") || edition.Equals("online"))
                        && ODataHelper.KY(si_MetaData.Oc(tblName, "itemcount"), 0) >= 4950)
                    {
                        useLargeListQuery = true;
                    }
                }

            }
            catch (Exception e)
            {
                throw ErrorFactory.x("SharePoint Exception", ExceptionFormatter.k(e), new object[0]);
            }

            // When metadata did not name the list, the table name from the statement is used as it
            // stands.
            if (ODataHelper.hY(Row.vR("list")))
            {
                Row.bl("list", tblName);
                Row.bl("query:table", tblName);
            }

            if (!ODataHelper.hY(stmt.YY("id")))
            {
                Row.bl("rec:id", stmt.YY("id"));
            }

            // limit stays -1 unless Query.d().x() is non-null, and every check below treats -1 as
            // no limit.
            if (Query != null && Query.d().x() != null)
            {
                limit = Query.d().C();
            }

            // A continuation marker from the previous page takes precedence. An external list
            // without one starts with Paged=TRUE.
            if (!ODataHelper.hY(Row.vR("rows@next")))
            {

                Row.bl("itemmarker", Row.vR("rows@next"));
            }
            else if (isExternalList)
            {//External list is paged automatically

                Row.bl("itemmarker", "Paged=TRUE");

            }
            // Once earlier pages have reached the limit, no request is sent: with limit 100 and
            // 100 rows already pushed, the call returns here.
            if (limit > -1 && rowsPushed >= limit)
            {
                return;
            }

            try
            {//Each Statement is a CAML Query with a pager value.

                //Retrieve the keys, either the Attributes or Primary Key 
                ColumnDefinition[] infm = Capabilities.n((IDataContext)Connection, conn.S(), conn.p(), conn.x());
                // Several columns can resolve to the same lower-cased name, so each name maps to a
                // list of column keys and a parallel list of data source types that grow together.
                // Entry i in one list belongs to entry i in the other.
                foreach (ColumnDefinition ifm in infm)
                {
                    string columnName = ServerEditionResolver.x(ifm);
                    if (keyIndices.ContainsKey(columnName.ToLower()))
                    {

                        ItemList keyIndexRow = (ItemList)keyIndices.S(columnName.ToLower());
                        ItemList keyDataTypeRow = (ItemList)dataType.S(columnName.ToLower());

                        keyIndexRow.Add(ifm.k());
                        keyDataTypeRow.Add(ifm.jm("other:dataSourceDataType"));
                    }
                    else
                    {
                        ItemList keyIndexRow = new ItemList();
                        ItemList keyDataTypeRow = new ItemList();

                        keyIndexRow.Add(ifm.k());
                        keyDataTypeRow.Add(ifm.jm("other:dataSourceDataType"));

                        keyIndices.S(columnName.ToLower(), keyIndexRow);
                        dataType.S(columnName.ToLower(), keyDataTypeRow);
                    }
                    // Each column's resolved name is also added to the request row under
                    // internalname#, once per column, duplicates included.
                    Row.bl("internalname#", columnName);

                }
            }
            catch (Exception e)
            {
                throw ErrorFactory.x("SharePoint Exception", ExceptionFormatter.k(e), new object[0]);
            }

            bool includeLookupColumns = ODataHelper.Kq(Connection.wR("IncludeLookupColumns"), true);

            try
            {
                RowArray provider = new RowArray(Capabilities.n((IDataContext)Connection, conn.S(), conn.p(),
                    Query.p().k(conn.x())));
                bool useInternalName = true;

                string viewId = Row.vR("viewid");

                if (!ODataHelper.hY(viewId))
                {
                    // A view id makes the filter and field generators below receive
                    // useInternalName as false.
                    useInternalName = false;
                }

                // An explicit CAMLQuery on the request row replaces the generated filter, and
                // SPSelectColumns below likewise replaces the generated field list.
                if (!ODataHelper.hY(Row.vR("CAMLQuery")))
                {//Specify an overriding CAMLQuery

                    Row.bl("filter", Row.vR("CAMLQuery"));
                }
                else
                {
                    Row.bl("filter", ServerEditionResolver.N(
                        "CAMLQuery", Query.d(), provider, Row.vR("edition"),
                        useInternalName, useLargeListQuery, includeLookupColumns));
                }

                if (!ODataHelper.hY(stmt.YY("SPSelectColumns")))
                {//overriding SelectColumns
                    Row.bl("fields", stmt.YY("SPSelectColumns"));
                }
                else
                {
                    Row.bl("fields", ServerEditionResolver.N(
                        "SPSelectColumns", Query.d(), provider, Row.vR("edition"),
                        useInternalName, useLargeListQuery, includeLookupColumns));
                }
            }
            catch (Exception e)
            {
                throw ErrorFactory.x("SharePoint Exception", ExceptionFormatter.k(e), new object[0]);
            }

            if (!ODataHelper.hY(stmt.YY("QueryOptions")))
            {//Special hints to the Webservice query like ProjectProperty

                Row.bl("queryoptions", stmt.YY("QueryOptions"));
            }

            if (!ODataHelper.hY(Connection.wR("pagesize")))
            {//Size of the Paged Result.

                int pSize = ODataHelper.KY(Connection.wR("pagesize"), -1);
                // The page is trimmed so it cannot overshoot the limit: pagesize 50 with limit 100
                // and 80 rows pushed gives maxresults 20.
                if (limit > -1 && (rowsPushed + pSize) > limit)
                {
                    pSize = limit - rowsPushed;
                }
                Row.bl("maxresults", "" + pSize);
            }

            // Rows is emptied first so that messages from an earlier call are not written again by
            // FillResultRows.
            this.Rows.Clear();
            ((IQueryExecutor)stmt).Re(new ListItemsOperation(), Row, this);

            this.FillResultRows();
        }

        /// <summary>
        /// Pushes the blocking rows identified from a block iterator.
        /// </summary>
        public void FillResultRows()
        {
            // Used only for recurrence-expanded lists, where it is compared with the row position
            // to detect a full page.
            int blockingFactor = 1000;

            bool isTop = false;

            bool createIdColumns = ODataHelper.Kq(Connection.wR("createidcolumns"), true);

            if (!ODataHelper.hY(Connection.wR("pagesize")))
            {
                blockingFactor = ODataHelper.PL(Connection.wR("pagesize"));
            }

            // columnPositions maps each column key to its slot in the output row. Keys in
            // keyIndices order take 0, 1, 2 and so on, rows@next takes the next slot, and
            // ProcessUi then adds any missing system columns. For example, two names with one key
            // each give slots 0 and 1, and rows@next gets 2.
            global::PropertyBag columnPositions = new global::PropertyBag();
            int columnIndex = 0;
            PropertyEnumerator keys = keyIndices.G();
            while (keys.gu())
            {
                ItemList kovalue = (ItemList)keyIndices.S(keys.gA());

                for (int i = 0; i < kovalue.S(); i++)
                {
                    columnPositions.S(ODataHelper.Pf((string)kovalue.p(i)), columnIndex);

                    columnIndex++;
                }
            }
            int marker = columnIndex++;
            columnPositions.S("rows@next", marker);

            columnPositions = ProcessUi(columnPositions);

            // The loop also ends as soon as a row sets isTop, so later collected messages are not
            // written.
            for (int row = 0; row < this.Rows.S() && !isTop; row++)
            {
                ODataMessage phw = (ODataMessage)this.Rows.p(row);

                //get the data
                ItemList rowValues = phw.S("*");

                ItemList columnvals = new ItemList();
                columnvals.H(columnPositions.H());
                base.Request.hR().vD(columnPositions);

                for (int col = 0; col < rowValues.S(); col++)
                { // for each value in row......
                    string key = (string)rowValues.L(col);

                    // Only response fields whose key appears in keyIndices are written; all others
                    // are ignored.
                    if (keyIndices.ContainsKey(key))
                    {
                        ItemList keyIndexRow = (ItemList)keyIndices.S(key);
                        ItemList keyDataTypeRow = (ItemList)dataType.S(key);

                        string val = phw.k(key);

                        // When a field is present in the row but its value is null, nothing is
                        // written for it.
                        if (val == null)
                        {
                            continue;
                        }

                        // One response field can feed several output columns, each decoded
                        // according to its own data type.
                        for (int i = 0; i < keyDataTypeRow.S(); i++)
                        {
                            string indexVal = (string)keyIndexRow.p(i);
                            string dataTypeVal = (string)keyDataTypeRow.p(i);
                            dataTypeVal = dataTypeVal.ToLower();
                            string val2 = val;
                            if (dataTypeVal.StartsWith("calculated") || dataTypeVal.StartsWith("computed"))
                            {//Strip out the value encoding
                                val2 = val2.Replace("datetime;#", "");
                                val2 = val2.Replace("boolean;#", "");
                                val2 = val2.Replace("float;#", "");
                                val2 = val2.Replace("string;#", "");

                                // An error-encoded calculated value ends the loop over this
                                // field's columns, so it and any later columns sharing the field
                                // get nothing written.
                                if (val2.StartsWith("error;#"))
                                    break;

                            }
                            else if ((createIdColumns && dataTypeVal.Equals("lookupmulti")) || dataTypeVal.Equals("lookup") || dataTypeVal.Equals("user")
                                || dataTypeVal.Equals("taxonomyfieldtype"))
                            {//There maybe multiple value delimiteed by ;#
                                //e.g. 26;#xxxxx;#27;#yyyy;#28;#zzzz

                                if (val2.IndexOf(";#") > 0)
                                {
                                    // Ids sit at even positions and display values at odd ones, so
                                    // for pieces 26, A, 27, B the buffer collects A and B, each
                                    // followed by a comma, and the last comma is then cut off. By
                                    // operator precedence, createIdColumns gates only lookupmulti
                                    // here; lookup, user and taxonomyfieldtype enter this branch
                                    // regardless.
                                    string[] idVal = StringUtil.y(val2, ";#");
                                    TextBuffer id = new TextBuffer();
                                    for (int j = 0; j < idVal.Length; j++)
                                    {
                                        if ((j % 2) != 0)
                                        {//1 means the actaual data and 0 means is is the id, that we dont need

                                            id.vc(idVal[j]).vc(",");
                                        }
                                    }

                                    if (ODataHelper.PS(id.ToString(), ",", true))
                                    {//Last character is ","
                                        val2 = StringUtil.r(id, 0, id.y() - 1);
                                    }
                                }

                            }
                            else if (createIdColumns && (dataTypeVal.Equals("user_id") ||
                                dataTypeVal.Equals("lookup_id") || dataTypeVal.Equals("taxonomyfieldtype_id")
                                || dataTypeVal.Equals("lookupmulti_id"))
                                )
                            {
                                // The id column passes the range up to the first ;# to
                                // StringUtil.H and keeps the result only if YO accepts it. A value
                                // without ;# after its first character becomes null.
                                if (val2.IndexOf(";#") > 0)
                                {
                                    val2 = StringUtil.H(val2, 0, val2.IndexOf(";#"));
                                    if (!ODataHelper.YO(val2))
                                    {
                                        val2 = null;
                                    }
                                }
                                else
                                {
                                    val2 = null;
                                }

                            }
                            else if (ODataHelper.Ko("file", dataTypeVal))//Treatment for file(docicon) field
                            {
                                // File values are cut at the first ;# marker, with StringUtil.G
                                // given the position just past it.
                                if (val2.IndexOf(";#") > 0)
                                {
                                    val2 = StringUtil.G(val2, val2.IndexOf(";#") + 2);
                                }
                            }

                            // The decoded value goes into the slot of the mapped column key, and
                            // process then copies selected columns into their system slots.
                            columnvals.f((int)columnPositions.S(ODataHelper.Pf(indexVal)), val2);

                            //Special processing as per the SharePoint attribute.
                            columnvals = process(columnPositions, columnvals, indexVal, val2);
                        }

                    }
                }

                // Once this row brings the shared counter to LIMIT, the row is still written but no
                // next-page marker is set. The loop then stops after this row.
                if (limit > -1 && ((RowCounter)rowCounter).GetCount() + 1 >= limit)
                {
                    // For example, with limit 100 and 99 rows already counted, this row makes 100
                    // and is the last one written.
                    isTop = true;
                }
                if (!isTop)
                {
                    if (!expandRecurrence)
                    {//Other Lists

                        // Each non-final row stores its message's itemmarker in the rows@next
                        // slot. Execute looks for a next-page marker under that same name on the
                        // request row.
                        columnvals.f((int)columnPositions.S("rows@next"), phw.k("itemmarker"));
                    }
                    else if ((limit <= 0 || (row + 1) < limit) && blockingFactor == row + 1)
                    {//Special handling for Paged results from Events or other list with expanded recurrence for 'Paged=TRUE'
                        // Recurrence-expanded lists get no marker. Instead, reaching the page size
                        // fails the query: with the default blockingFactor and no limit, that
                        // happens at the 1000th row, after the earlier rows have already been
                        // handed on.
                        throw ErrorFactory.x("SharePoint Exception", "There may be additional results to return that were missed by the query. Specify a higher page size to get all results.", new object[0]);
                    }

                }

                ((RowCounter)rowCounter).Increment();

                base.Request.hR().vj(columnvals);

                base.Request.hs();
            }

        }

        /// <summary>
        /// Adds slots for modifiedby, createdby, version, absurl and moderationstatus unless a list
        /// column already claimed the name, numbering new slots upward from hashtable.H().
        /// </summary>
        private global::PropertyBag ProcessUi(global::PropertyBag hashtable)
        {
            int columnIndex = hashtable.H();

            if (!hashtable.ContainsKey("modifiedby"))
            {//appending elements
                hashtable.S("modifiedby", columnIndex++);
            }
            if (!hashtable.ContainsKey("createdby"))
            {
                hashtable.S("createdby", columnIndex++);
            }
            if (!hashtable.ContainsKey("version"))
            {
                hashtable.S("version", columnIndex++);
            }
            if (!hashtable.ContainsKey("absurl"))
            {
                hashtable.S("absurl", columnIndex++);
            }
            if (!hashtable.ContainsKey("moderationstatus"))
            {
                hashtable.S("moderationstatus", columnIndex++);
            }

            return hashtable;
        }

        /// <summary>
        /// Copies a few SharePoint system columns into the extra slots from ProcessUi. Editor goes
        /// to modifiedby and Author to createdby, both through NormalizeLookupValue. Version and
        /// absolute URL are copied as they are. Moderation codes 0, 1 and 2 become Approved,
        /// Rejected and Pending, and nothing is written for any other code.
        /// </summary>
        private ItemList process(global::PropertyBag indexes, ItemList columnValues, string columnName, string val)
        {
            string columnNameLower = columnName.ToLower();
            if (columnNameLower.Equals("editor"))
            {
                columnValues.V((int)indexes.S("modifiedby"), NormalizeLookupValue(val));
            }
            else if (columnNameLower.Equals("author"))
            {//Populate createdby too
                columnValues.V((int)indexes.S("createdby"), NormalizeLookupValue(val));
                // Author is also set as createdby directly on the request, besides its row slot.
                base.Request.bA("createdby", NormalizeLookupValue(val));
            }
            else if (columnNameLower.Equals("_uiversionstring"))
            {
                columnValues.V((int)indexes.S("version"), val);
            }
            else if (columnNameLower.Equals("encodedabsurl"))
            {
                columnValues.V((int)indexes.S("absurl"), val);
            }
            else if (columnNameLower.Equals("_moderationstatus"))
            {
                if (val.Equals("0"))
                {
                    columnValues.V((int)indexes.S("moderationstatus"), "Approved");
                }
                else if (val.Equals("1"))
                {
                    columnValues.V((int)indexes.S("moderationstatus"), "Rejected");
                }
                else if (val.Equals("2"))
                {
                    columnValues.V((int)indexes.S("moderationstatus"), "Pending");
                }
            }

            return columnValues;
        }

        /// <summary>
        /// No Special Update Processing
        /// </summary>
        /// <returns>Empty String.</returns>
        public string GetOperationName() {

            return "";
        }

        /// <summary>
        /// Pushes the Result Row Representation of the BlockIterator.
        /// </summary>
        /// <param name="row">The result row</param>
        public void AddResponse(PropertyBag row) {

            // Only the message taken from each response is kept; FillResultRows casts the Rows
            // entries back to ODataMessage.
            ODataMessage irowset = ((IItemResult)row).H();
            Rows.Add(irowset);
        }

        /// <summary>
        /// -1 means no limit; any other value is the statement's row limit, compared against the
        /// shared counter.
        /// </summary>
        private int limit = -1;
        /// <summary>
        /// Keyed by lower-cased resolved column name. Each value is an ItemList of column keys,
        /// parallel to the list under the same key in dataType.
        /// </summary>
        private global::PropertyBag keyIndices = new global::PropertyBag();
        private global::PropertyBag dataType = new global::PropertyBag();
        /// <summary>
        /// Set for Events lists; it switches FillResultRows from writing row markers to the
        /// page-size check.
        /// </summary>
        internal bool expandRecurrence = false;
        internal bool useLargeListQuery = false;

    }

    /// <summary>
    /// Counts rows written across calls while it sits in the state store; Reset leaves the count as
    /// it is.
    /// </summary>
    internal sealed class RowCounter : IStateItem
    {
        private int count;

        public RowCounter()
        {
            count = 0;
        }

        /// <summary>
        /// Get Rows Pushed
        /// </summary>
        /// <returns>The number of rows pushed.</returns>
        public int GetCount()
        {
            int rowsPushed = count;

            return rowsPushed;
        }

        public void Increment()
        {
            count++;
        }

        public void Reset()
        {
        }
    }
}
