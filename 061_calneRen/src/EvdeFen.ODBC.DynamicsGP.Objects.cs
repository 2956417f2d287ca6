/*
 * Carries out delete, insert, select and update requests by building or rewriting XML records and
 * passing them to handler objects. It also defines a provider whose FX returns a TBq. Each
 * operation starts in kY, which calls m(r) and then reads request values from cia, template values
 * from B and object names through r.Ck. It then passes a query object to GH or wb. GH is given the
 * operation itself, and kV collects the result rows or columns into a list that kY reads right
 * after GH returns. GPInsert and GPSelect are also handed to an EK as handlers: their i and Q
 * methods set and clear flags when a table name matches, and kC uses those flags and a shared path
 * string to decide where element text goes.
 */
using System;

namespace calneRen {
    /* Operations provider */
    internal sealed class GPOperationsProvider : rm {
        public override Br FX() {
            Br b = new TBq();
            return b;
        }
    }


    /* Delete */
    internal class GPDelete : TBL, UF, Wm {
        /// <summary>
        /// Takes one of two paths. For line tables it fetches the parent record, finds the line
        /// whose LineSequenceNumber equals delete_lineid, sets its DeleteOnUpdate and posts the
        /// whole record through TBB. Otherwise it loads the table's columns through UT, copies the
        /// key value into id (and subid when needed) and runs TBA.
        /// </summary>
        public void kY(TdN r) {
            this.m(r);
            String createobject = r.Ck("createobject");
            string gpobject = r.Ck("gpobject");
            // The flag defaults to false when the request value is not readable as a boolean by
            // TSm.E.
            Boolean issaleslines = TSm.E(cia.HN("issaleslines"), false);
            if (issaleslines) {
                // Get line element name
                String targetName = TNN.U(cic, 0, cic.Length-1);

                // Query from Template
                String lineskey = B.HN("delete_lineskey");
                // The template's lineid must match the LineSequenceNumber element text exactly,
                // since the search below is plain string matching.
                String lineid = B.HN("delete_lineid");

                // Get table
                String tableXML = f(lineskey, gpobject);

                // Find line item
                TNG elmList = new TNG();
                // startIndex moves forward after each element, so every pass of the loop looks at
                // the next line element.
                bool found = true;
                String elmLine = "";
                int startIndex = 0; 
                while(found)
                {
                    // The search is for the exact opening tag with the a: prefix; the loop ends
                    // when no further element is found.
                    int pIndex =  tableXML.IndexOf("<a:" + targetName + ">", startIndex);

                    if(pIndex != -1)
                    {
                        int pIndexEnd = tableXML.IndexOf("</a:" + targetName + ">", pIndex);
                        startIndex = pIndexEnd;
                        // Skips past the opening tag, so elmLine holds only the element's inner
                        // content and the first piece kept below ends with that opening tag.
                        int startIndexElm = pIndex + ("<a:" + targetName + ">").Length;

                        // save element
                        elmLine = TNN.U(tableXML, startIndexElm, pIndexEnd);

                        // A match rebuilds the whole record as three pieces: text up to the line's
                        // content, the changed line, and the rest from its closing tag on.
                        if (elmLine.IndexOf("<a:LineSequenceNumber>" + lineid + "</a:LineSequenceNumber>") != -1) 
                        {
                            // first half of elm
                            elmList.Hi(TNN.U(tableXML, 0, startIndexElm));
                            // mark as delete
                            elmList.Hi( elmLine.Replace("<a:DeleteOnUpdate i:nil=\"true\"/>", "<a:DeleteOnUpdate>true</a:DeleteOnUpdate>"));
                            // second half of elm
                            elmList.Hi(TNN.t(tableXML, pIndexEnd));
                            // Only the first matching line is marked.
                            break;
                        }
                    } else {
                        found = false;
                    }
                }

                // elmList is written to only on a match, so this is the case where no line had the
                // requested id.
                if (TSm.Pn(elmList.ToString())) 
                {
                    throw new TSG("Id " + lineid + " does not exist for the table " + cic + ".");
                }

                // With no createobject, the record's root element is named after gpobject.
                if (TSm.Pn(createobject))
                {
                    createobject = gpobject;
                }

                // populate the record
                p_gCols.Clear();
                // p_gCols is cleared first so the rows that the TBB call reports through kV start
                // from an empty list.
                cia.FL("record", String.Format(TBL.Q, createobject, elmList.ToString()));

                ((TdO)r).GH(new TBB(), cia, this);
            }else{
                // delete only
                TyG columnQuery = r.Nb();
                // This column query fills p_gCols through kV with one entry per column of table
                // cic.
                columnQuery.FL("connectionobject", TBr.E(r));
                columnQuery.FL("query:table", cic);
                ((TdO)r).GH(new UT(), columnQuery, this);

                //populate from columns
                for (int i = 0; i < p_gCols.g(); i++) {
                    TdB userCol = (TdB)p_gCols.K(i);

                    // A column counts as the record key only if IsKey is set and other:issubkey is
                    // not. Each such column overwrites id, so with several of them the last one in
                    // p_gCols order is sent.
                    Boolean ISKEY = TSm.E(userCol.U("IsKey"), false);
                    Boolean isSubDocId = TSm.E(userCol.U("other:issubkey"), false);

                    if (ISKEY && !isSubDocId) {
                        if (!TSm.Pn(cia.HN(userCol.U("columnname")))) {
                            cia.FL("id", cia.HN(userCol.U("columnname")));
                        } else {
                            throw new TSG("The Id must be specified to delete a record in Dynamics GP.");
                        }
                    }
                }

                // Check & Add Subdocument ID
                if (!TSm.Pn(r.Ck("subkey")))
                {

                    String subid =  B.HN("delete_subid");
                    if (TSm.Pn(subid)) {
                        throw new TSG("The column " + r.Ck("subkey") + " must be specified.");
                    }else{
                        cia.FL("subid", subid);
                    }
                }

                // Cleared so the TBA call's rows are not mixed with the column rows used above.
                p_gCols.Clear();
                ((TdO)r).GH(new TBA(), cia, this);
            }
        }
        /// <summary>
        /// Called back during GH; adds each reported row to p_gCols.
        /// </summary>
        public void kV(TyG oTable) {
            TdB column = ((TyH)oTable).x();

            p_gCols.Add(column);
        }
        /// <summary>
        /// No SQL text is produced; all work happens in kY.
        /// </summary>
        public String FL() {
            String sql = "";
            return sql;
        }

        private TcS p_gCols = new TcS();
    }


    /* insert */
    internal class GPInsert : TBL, UF, Wm, EH {
        private EK xch;
        private TyG hdr;
        /// <summary>
        /// For line tables it loads the parent record by insert_lineskey, cuts the body out of the
        /// first response row, adds the new line inside a:Lines and posts it through TBB. Otherwise
        /// it fills any &lt;LinesRecord/&gt; placeholder in insert_record from lines_inputxml and
        /// posts the record through TBO.
        /// </summary>
        public void kY(TdN r) {
            this.m(r);
            Boolean issaleslines = TSm.E(cia.HN("issaleslines"), false);
            String createobject = r.Ck("createobject");
            String gpobject = r.Ck("gpobject");

            if (issaleslines) {

                // Get lines key & Initial rec
                String incLinesKey = TNN.U(cic, 0, cic.Length-1);
                String incLinesKeyKey = B.HN("insert_lineskey");
                String incLinesKeyValue = B.HN("insert_linerecord");

                cia.FL("id", incLinesKeyKey);
                ((TdO)r).GH(new TBS(), cia, this);

                // Relies on the TBS call having reported at least one row through kV.
                TdB nRow = (TdB)rows.K(0);
                String nSOAP = nRow.U("gp:response");
                // With gpobject X, the body is the text between the '>' that ends the first
                // GetXByKeyResult opening tag and the matching </GetXByKeyResult>, so neither tag
                // is kept.
                int n_start = nSOAP.IndexOf("Get" + gpobject + "ByKeyResult");
                int n_pStartIndex = nSOAP.IndexOf(">", n_start) + 1;
                int n_pEndIndex = nSOAP.IndexOf("</Get" + gpobject + "ByKeyResult>");

                nSOAP = TNN.U(nSOAP, n_pStartIndex, n_pEndIndex);

                // Wraps the new line record in an a:-prefixed element named from cic, as
                // tplLinesKey defines.
                incLinesKeyValue = String.Format(tplLinesKey, incLinesKey, incLinesKeyValue);
                 
                // a:Lines may be written with content or as an empty self-closing tag; each form
                // gets the new line as its last child.
                if (nSOAP.IndexOf("</a:Lines>") != -1) {
                    nSOAP = nSOAP.Replace("</a:Lines>", incLinesKeyValue + "</a:Lines>");
                }
                else {
                    nSOAP = nSOAP.Replace("<a:Lines/>", "<a:Lines>" + incLinesKeyValue + "</a:Lines>");
                }

                if (TSm.Pn(createobject)) {
                    createobject = gpobject;
                }
                // xml gives the record a root element named createobject that declares the a: and
                // i: prefixes the body uses.
                cia.FL("record", String.Format(xml, createobject, nSOAP));

                ((TdO)r).GH(new TBB(), cia, this);
            }else{
                // Add regular non-line orders
                if (TSm.Pn(createobject)) {
                    createobject = gpobject;
                }

                String insert_record = B.HN("insert_record");

                // Lines are converted only when the template has the placeholder.
                if (insert_record.IndexOf("<LinesRecord/>") != -1) {
                    string linedata = B.HN("lines_inputxml");
                    // After x(linedata) returns, LinesRecord and failedmsg hold what i, kC and Q
                    // built, so the failure check and the replacement must come after it.
                    xch = new EK(this);
                    xch.g(false);
                    xch.x(linedata);

                    // And add  lines
                    if (!TSm.Pn(failedmsg)) {
                        // failedmsg may hold several joined error texts, because kC and Q append
                        // to it.
                        throw new TSG(failedmsg);
                    }
                    insert_record = insert_record.Replace("<LinesRecord/>",  LinesRecord.ToString());

                }

                rows.Clear();

                cia.FL("record", String.Format(xml, createobject, insert_record));

                ((TdO)r).GH(new TBO(), cia, this);
            }
        }

        public String FL() {
            String sql = "";
            return sql;
        }

        public void kV(TyG r) {
            TdB domRow = ((TyH)r).x();
            rows.Add(domRow);
        }


        /// <summary>
        /// Text is stored only inside a Row. It is kept in hdr under the current element name
        /// cnnType, and errors are added to failedmsg instead of thrown so kY can report them.
        /// </summary>
        public void kC(Byte[] b) {
            if (inLines) {
                try {
                    String v = TSm.PM(TSm.yo(b, "utf-8"));
                    hdr.FL(cnnType, v);
                } catch (Exception ex) {
                    failedmsg += TSm.wy(ex);
                }
            }
        }

        /// <summary>
        /// A Row element starts a fresh hdr. Any other element inside a Row sets cnnType, so a
        /// nested element replaces its parent's name.
        /// </summary>
        public void i(String path, String tableName, String n, Boolean isRootTable) {
            if (tableName.Equals("Row")) {
                inLines = true;
                hdr = W.Nb();
            }else if (inLines) {
                cnnType = tableName;
            }
        }

        /// <summary>
        /// At the end of a Row, hdr is sent through TBP for table cic + "Lines", and the "line"
        /// value of the first result is appended to LinesRecord. This gives one piece per Row, in
        /// input order.
        /// </summary>
        public void Q(String path, String tableName, String n, Boolean isRootTable) {
            if (tableName.Equals("Row")) {
                inLines = false;
                try {
                    hdr.FL("table", cic + "Lines");
                    TyG[] lineRows = ((TdO)W).wb(new TBP(), hdr);
                    LinesRecord.Hi(lineRows[0].HN("line").ToString());
                } catch (Exception ex) {
                    failedmsg += TSm.wy(ex);
                }
            }
        }

        /// <summary>
        /// These handler methods are required by the interface but have no role in insert.
        /// </summary>
        public void kH(String path) { }
        public void GZ(String path, String t) { }
        public void kL(String path) { }
        public void Ga(Int32 f, String t) { }
        public void GX(String path, String[] h) { }
        public void kp(String path) { }
        public void kd(String path) { }
        public void kM(String path) { }
        public void Go(String path, String t) { }

        private TcS rows = new TcS();
        /// <summary>
        /// Holds the converted line XML that replaces &lt;LinesRecord/&gt; in the insert template.
        /// </summary>
        private TNG LinesRecord = new TNG();
        private Boolean inLines = false;
        private String cnnType = "";
        private String failedmsg = "";

        /// <summary>
        /// {0} is the root element name and {1} the record body.
        /// </summary>
        private static string xml = "<{0} xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n{1}</{0}>";
        /// <summary>
        /// {0} is the element name and {1} its content.
        /// </summary>
        private static string tplLinesKey = "<a:{0}>{1}</a:{0}>";
    }


    /*Queries*/
    internal class GPSelect : TBL, UF, Wm, EH {
        private EK responseXch;
        private String rowname;
        /// <summary>
        /// Chooses one of three query shapes. Summaries use TBG with criteria picked by
        /// criteriaorder. Line tables use TBS and then parse the returned XML into line rows.
        /// Single records use TBS by id, with subid when there is one. Join, group by and order by
        /// are rejected before anything is queried.
        /// </summary>
        public void kY(TdN r) {
            this.m(r);
            Boolean summaryOnly = TSm.E(cia.HN("summaryOnly"), false);
            Boolean issummaries = TSm.E(cia.HN("issummaries"), false);

            // issummaries is cleared whenever !TSm.Pn holds for select_summary, or for
            // select_summary_subid once the request names a subkey, sending such requests down the
            // by-id paths.
            if (TSm.Pn(r.Ck("subkey"))) {
                if (issummaries && (!TSm.Pn(B.HN("select_summary")))) {
                    issummaries = false;
                }
            }else{
                if (!TSm.Pn(B.HN("select_summary_subid")))
                {
                    issummaries = false;
                }
            }

            Boolean issaleslines = TSm.E(cia.HN("issaleslines"), false);

            // Join or Aggregates are for warehouse queries
            Boolean isJoin = TSm.E(B.HN("isJoin"), false);
            Boolean isGroupBy = !TSm.Pn(B.HN("GroupBy"));
            Boolean isOrderBy = !TSm.Pn(B.HN("OrderBy"));
            if (isJoin || isGroupBy || isOrderBy) {
                throw new TSG("GROUP BY, ORDER BY, and JOIN are not supported for Dynamics GP.");
            }

            // Get table schema
            rows.Clear();
            // rows is cleared on both sides of the schema load, so the query below starts from an
            // empty list.
            TyG[] colDoms = getGPColumns(cic);
            // Fills reqHdrs with gp: item key to column name, and reqTypes with the same key to
            // gptype.
            getGPColumnKeysNodes(colDoms, reqHdrs, reqTypes);
            rows.Clear();

            if (issummaries || summaryOnly) {
                // Build Where clause
                String OtherCriteria = cia.HN("criteriaorder");
                // The criteria template is chosen by name; criteriaorder "2" reads
                // B.HN("criteria_2").
                cia.FL("criteria", B.HN("criteria_" + OtherCriteria));
                ((TdO)r).GH(new TBG(), cia, this);

                // Process Query
                writeRows();

            }else if (issaleslines) {

                // Get line element name
                rowname = TNN.U(cic, 0, cic.Length-1);

                String select_id = B.HN("select_id");
                if (TSm.Pn(select_id)) {
                    throw new TSG("The document Id must be supplied when querying line tables.");
                }

                if (!TSm.Pn(r.Ck("subkey"))) {
                    // subDocId is later compared with each row's sequence number in Q, which
                    // decides how the row is closed.
                    subDocId = B.HN("select_subid");
                }

                // Get table
                cia.FL("id", select_id);
                ((TdO)r).GH(new TBS(), cia, this);

                // rowname was set above, so the handlers start a row at each element with that
                // name.
                buildEquipmentLineRow();

            }else{
                cia.FL("id", B.HN("select_id"));

                if (!TSm.Pn(r.Ck("subkey")))
                {
                    subDocId = B.HN("select_subid");
                    if (TSm.Pn(subDocId)) {
                        throw new TSG("The column " + r.Ck("subkey") + " must be specified.");
                    }
                    cia.FL("subid", subDocId);
                }

                ((TdO)r).GH(new TBS(), cia, this);
                writeRows();
            }
        }

        /// <summary>
        /// Parses the first row's gp:response with this object as handler, then raises any error
        /// text the handlers collected.
        /// </summary>
        private void buildEquipmentLineRow()
        {
            TdB myRow = (TdB)rows.K(0);
            String gpRespVal = myRow.U("gp:response");

            if (TSm.Pn(gpRespVal)) {
                throw new TSG("The response of the table " + cic + " is empty or null.");
            }

            responseXch = new EK(this);
            responseXch.g(false);
            responseXch.x(gpRespVal);

            if (!TSm.Pn(failedmsg)) {
                throw new TSG(failedmsg);
            }
        }

        /// <summary>
        /// For each row, only gp: columns present in reqHdrs are written, under their mapped column
        /// names. Columns whose gptype is Lines are expanded through writeLines, and W.NV follows
        /// each row.
        /// </summary>
        private void writeRows() {
            for (int i = 0; i < rows.g(); i++ ) {
                TdB domRow = (TdB)rows.K(i);

                TcS inputCols = domRow.c("gp:*");

                for (int x = 0; x < inputCols.g(); x++)
                {
                    String gpcol = inputCols.K(x).ToString();

                    if (reqHdrs.ContainsKey(gpcol))
                    {
                        String v = domRow.U(gpcol);

                        String fr = reqHdrs.U(gpcol).ToString();

                        String gpItem = reqTypes.U(gpcol).ToString();
                        if (gpItem.Equals("Lines"))
                        {
                            writeLines(fr, v);
                        }else{
                            // For these two types, the special-amount marker is replaced by the
                            // amount from the matching _item column.
                            if (TNN.B(fr, "CreditLimitType") && v.Equals("CreditLimitSpecialAmount"))
                            {
                                v = domRow.U("gp:creditlimit_item");
                                W.wd(fr, v);
                            } else if (TNN.B(fr, "MaximumWriteoffType") && v.Equals("MaximumWriteoffSpecialAmount")) {
                                v = domRow.U("gp:maximumwriteoff_item");
                                W.wd(fr, v);
                            } else {
                                W.wd(fr, v);
                            }
                        }
                    }
                }

                W.NV();
            }
        }

        /// <summary>
        /// Switches the handlers to line mode: rows become elements named cic + "Line", and their
        /// fields are mapped through the line table's columns. For cic "Order" the rows are
        /// OrderLine elements inside an OrderLines wrapper, written as one column value.
        /// </summary>
        private void writeLines(String column, String linesXml) {
            String linesTable = cic + "Lines";
            rowname = cic + "Line";
            inLines = true;

            TyG[] lineCols = getGPColumns(linesTable);
            getGPColumnKeysNodes(lineCols, reqLineHdrs, reqLineTypes);

            // A new builder for each call keeps each Lines column's XML separate.
            p_gLinesRecord = new TNG();
            p_gLinesRecord.Hi("<").Hi(linesTable).Hi(">");
            responseXch = new EK(this);
            responseXch.g(false);
            responseXch.x(linesXml);
            p_gLinesRecord.Hi("</").Hi(linesTable).Hi(">");

            W.wd(column, p_gLinesRecord.ToString());
        }


        public String FL() {
            String sql = "";
            return sql;
        }

        public void kV(TyG r) {
            TdB domRow = ((TyH)r).x();
            rows.Add(domRow);
        }

        /// <summary>
        /// Maps the current path cnnType, lowercased with a gp: prefix, to a column. A path of
        /// Key_LineSequenceNumber is looked up as gp:key_linesequencenumber. In line mode the text
        /// is added as an element; otherwise it goes to W, and sequence-number paths are also kept
        /// for Q.
        /// </summary>
        public void kC(Byte[] b)
        {
            try
            {   
                if (inRow) {
                    // clean output line
                    string outLineName = TSm.PM(TSm.yo(b, "utf-8"));
                    string ncc = "gp:" + cnnType.ToLower();

                    if (inLines)
                    {
                        // in lines
                        if (reqLineHdrs.ContainsKey(ncc)) {
                            String gpLine = reqLineHdrs.U(ncc).ToString();
                            p_gLinesRecord.Hi("<").Hi(gpLine).Hi(">");
                            p_gLinesRecord.Hi(outLineName);
                            p_gLinesRecord.Hi("</").Hi(gpLine).Hi(">");
                        }
                    }else{
                        if (reqHdrs.ContainsKey(ncc)) {
                            if (ncc.EndsWith("sequencenumber")) {
                                lineSequence = outLineName;
                            }
                            // in regular
                            String fr = reqHdrs.U(ncc).ToString();
                            W.wd(fr, outLineName); 
                        }
                    }
                }
            } catch (Exception ex) {
                // Only the latest error text is kept here.
                failedmsg = TSm.wy(ex);
            }
        }

        /// <summary>
        /// Skips the root table. Entering rowname starts a row, and entering any other element
        /// inside a row adds "_" + tableName to cnnType. Each pair from responseXch.S and y is then
        /// mapped under the path plus that name.
        /// </summary>
        public void i(String path, String tableName, String n, Boolean isRootTable)
        {
            try
            {
                if (isRootTable)
                {
                    return;
                }

                if (tableName.Equals(rowname))
                {
                    inRow = true;
                    if (inLines)
                    {
                        p_gLinesRecord.Hi("<Row>");
                    }
                }else if (inRow) {

                    if (TSm.Pn(cnnType)) {
                        cnnType = tableName; 
                    }else{
                        cnnType = cnnType + "_" + tableName;
                    }

                    int cnt = responseXch.E();

                    for (int x=0; x< cnt; x++) {
                        String cnnLineName = responseXch.S(x);
                        String outLineName = responseXch.y(x);

                        // strip Item prefix
                        int item_index = outLineName.IndexOf(":");
                        // Text up to and including the first ':' is removed, so "x:Value" becomes
                        // "Value".
                        if (item_index != -1)
                        {
                            outLineName = TNN.t(outLineName, item_index+1);
                        }

                        String ncc = "gp:" + (cnnType + "_" + cnnLineName).ToLower();

                        if (inLines)
                        {
                            // in lines
                            if (reqLineHdrs.ContainsKey(ncc)) {
                                String gpLine = reqLineHdrs.U(ncc).ToString();
                                p_gLinesRecord.Hi("<").Hi(gpLine).Hi(">");
                                p_gLinesRecord.Hi(outLineName);
                                p_gLinesRecord.Hi("</").Hi(gpLine).Hi(">");
                            }
                        }else{
                            if (reqHdrs.ContainsKey(ncc)) {
                                // in regular
                                String fr = reqHdrs.U(ncc).ToString();
                                W.wd(fr, outLineName);
                            }
                        }
                    }
                }

            } catch (Exception ex) {
                failedmsg = TSm.wy(ex);
            }

        }

        /// <summary>
        /// Leaving rowname ends the row. In line mode it closes the Row element; otherwise the row
        /// is committed with W.NV only when there is no subDocId or it equals lineSequence, and
        /// other rows go to W.NM().HL("*"). Leaving any other element trims cnnType: "Key_Id"
        /// becomes "Key", and "Key" becomes "".
        /// </summary>
        public void Q(String path, String tableName, String n, Boolean isRootTable)
        {
            if (isRootTable) {
                return;
            }

            try
            {
                if (inRow) {
                    if(tableName.Equals(rowname)) {
                        inRow = false;

                        if (inLines)
                        {
                            p_gLinesRecord.Hi("</Row>");
                        }else {
                            if (TSm.Pn(subDocId)) {
                                W.NV();
                            }else if (subDocId.Equals(lineSequence)) {
                                W.NV();
                            }else {
                                W.NM().HL("*");
                            }
                        }

                    }else if (cnnType.Equals(tableName))
                    {
                        cnnType = "";
                    }else if (cnnType.EndsWith("_" + tableName, StringComparison.Ordinal)) {
                        // Removes the closing element from the end of the path.
                        cnnType = cnnType.Substring(0, cnnType.Length - tableName.Length - 1);
                    }
                }

            } catch (Exception ex) {
                failedmsg = TSm.wy(ex);
            }

        }


        // Map each gp column node to its column name and type for lookup later
        private void getGPColumnKeysNodes(TyG[] columns, Tcr inHdrs, Tcr inSubNodeHdrs) {
            // A column without other:gpitem uses its column name. The key is lowercased with a gp:
            // prefix to match the lowercased lookups in kC and i; gpitem CustomerName becomes
            // gp:customername.
            for (int i = 0; i < columns.Length; i++) {
                TdB dRow = ((TyH)columns[i]).x();

                String col = dRow.U("columnname");
                String gpItem = dRow.U("other:gpitem");
                String subItem = dRow.U("other:gptype");

                if (TSm.Pn(gpItem)) {
                    gpItem = col;
                }

                if (TSm.Pn(subItem)) {
                    subItem = "";
                }

                gpItem = gpItem.ToLower();

                inHdrs.t("gp:" + gpItem, col);
                inSubNodeHdrs.t("gp:" + gpItem, subItem);
            }
        }

        /// <summary>
        /// Runs a UT column query for tableName through W and returns the result rows directly.
        /// </summary>
        private TyG[] getGPColumns(String tableName) {
            TyG columnQuery = W.Nb();
            columnQuery.FL("connectionobject", TBr.E(W));
            columnQuery.FL("query:table", tableName);
            TyG[] colDoms = ((TdO)W).wb(new UT(), columnQuery);

            return colDoms;
        }


        public void kH(String path) { }
        public void GZ(String path, String t) { }
        public void kL(String path) { }
        public void Ga(Int32 f, String t) { }
        public void GX(String path, String[] h) { }
        public void kp(String path) { }
        public void kd(String path) { }
        public void kM(String path) { }
        public void Go(String path, String t) { }


        private TcS rows = new TcS();
        /// <summary>
        /// Maps gp: item keys to the column names written to W.
        /// </summary>
        private Tcr reqHdrs = new Tcr();
        /// <summary>
        /// Maps the same keys to gptype; the value Lines sends a column through writeLines.
        /// </summary>
        private Tcr reqTypes = new Tcr();
        private Tcr reqLineHdrs = new Tcr();
        private Tcr reqLineTypes = new Tcr();

        private TNG p_gLinesRecord = new TNG();
        private Boolean inLines = false;
        private String failedmsg = "";
        /// <summary>
        /// The element path inside the current row, joined with "_", such as
        /// Key_LineSequenceNumber.
        /// </summary>
        private String cnnType = "";
        private Boolean inRow = false;
        /// <summary>
        /// The requested sub-document id; it stays empty when the request names no subkey.
        /// </summary>
        private String subDocId = "";
        /// <summary>
        /// The last sequence-number text seen in the current row, compared with subDocId in Q.
        /// </summary>
        private String lineSequence = "";

    }


    /* Update */
    internal class GPUpdate : TBL, UF, Wm {
        public String FL() {
            String sql = "";
            return sql;
        }

        /// <summary>
        /// Fetches the current record by key and takes the XML of every child of the
        /// Get...ByKeyResult element. It reads the key column names from update_map and replaces
        /// matching elements with the values from the request template, so fields not in the
        /// request keep their fetched values. The result is posted through TBB. For line tables the
        /// replacement happens inside the one matching line, and a:Lines is rebuilt around it.
        /// </summary>
        public void kY(TdN r) {
            this.m(r);

            // Must run first: the GH callbacks fill m_columns, which GetIndex reads.
            loadColumns();

            Boolean issaleslines = TSm.E(cia.HN("issaleslines"), false);

            // Read Template
            String mapping_file = B.HN("update_map");

            String lineid  = "";
            String xmlKeyInfo = "";
            String subDocId = "";

            String gpobject = r.Ck("gpobject");
            // Build the PK
            if (issaleslines) {
                lineid = B.HN("update_lineid");
                xmlKeyInfo = B.HN("update_linerecord");
                cia.FL("id", B.HN("update_lineskey"));
            }else{
                // Read regular
                xmlKeyInfo = B.HN("update_record");
                cia.FL("id", B.HN("update_id"));

                if (!TSm.Pn(r.Ck("subkey"))) {
                    subDocId = B.HN("update_subid");

                    if (TSm.Pn(subDocId)) {
                       throw new TSG("The column " + r.Ck("subkey") + " must be specified.");
                    }
                    cia.FL("subid", subDocId);
                }
            }

            // Fetch IDX & Records to update
            cia.FL("responseonly", "true");
            TyG[] rows = ((TdO)r).wb(new TBS(), cia);
            String RetXML = rows[0].HN("gp:response");

            TcG<string> recKeys = new TcG<string>();
            TcG<string> inlines = new TcG<string>();


            EK xch = new EK();
            xch.g(true);
            xch.x(RetXML);

            // With gpobject X the path is /GetXByKeyResponse/GetXByKeyResult/.
            String schemaTable = "/Get" + gpobject + "ByKeyResponse"
                + "/Get" + gpobject + "ByKeyResult/" ;

            xch.v(schemaTable);

            // Each child name is added to the path to take its xch.z() text, and the path is then
            // reset so the loop stays at the result level.
            for (int i=0; i< xch.q(); i++) {
                String tn = xch.n(i);
                xch.v(schemaTable + tn);
                recKeys.Add(xch.z());
                xch.v(schemaTable);
            }

            // A one-element array lets findLine return the 1-based position of the line; -1 means
            // no line matched.
            int[] idFld = new int[] {-1};

            if (issaleslines) {
                // get the line's elements
                findLine(xch, schemaTable, lineid, idFld, inlines);
                if (inlines.K() == 0 || (idFld[0] == -1)) {
                    throw new TSG("The line item to update, " + lineid + ", could not be found.");
                }
            }

            // Read key artifacts
            TrW new_gpmap = new TrW(r);
            new_gpmap.g((Tcr)null, new TNF<string>(), true);
            new_gpmap.K(mapping_file);
            TNF<TyG> artifacts = new_gpmap.R();

            TcG<string> recKeyCols = new TcG<string>();
            if (artifacts.J() > 0) {
                string[] srcCols = artifacts.v(0).Co();
                foreach(string srcCol in srcCols)
                {
                    // The part of each name taken through TNN.W with "_" and index 0 is kept once,
                    // even when several names share it.
                    String scol = TNN.W(srcCol, "_")[0];
                    if (!recKeyCols.Contains(scol)) {
                        recKeyCols.Add(scol);
                    }
                }
            }

            TcG<string> usedCols = new TcG<string>();
            String nRecKeys;
            if (issaleslines) {
                // The {n} tokens left by buildRecordKeys are numbered in the order their elements
                // enter usedCols, which is the array passed to TSm.yi. For lines the result goes
                // with nKeyElm, whose only token is the {0} that inLinesString places at the
                // target line.
                nRecKeys = buildRecordKeys(inlines, recKeyCols, xmlKeyInfo, usedCols);
                nRecKeys = TSm.yi(nRecKeys, (string[])usedCols.ToArray(typeof(String)));
                String nKeyElm = inLinesString(xch, schemaTable, recKeys, idFld[0]);
                nRecKeys = TSm.yi(nKeyElm, new String[] { nRecKeys });
            }else{
                nRecKeys = buildRecordKeys(recKeys, recKeyCols, xmlKeyInfo, usedCols);
                nRecKeys = TSm.yi(nRecKeys, (string[])usedCols.ToArray(typeof(String)));
            }

            if (TSm.Pn(r.Ck("createobject")))
            {
                cia.FL("record", String.Format(TBL.Q, gpobject, nRecKeys));
            }else{
                cia.FL("record", String.Format(TBL.Q, r.Ck("createobject"), nRecKeys));
            }

            ((TdO)r).GH(new TBB(), cia, this);
        }

        /// <summary>
        /// Walks the a:Lines children by 1-based index and stops at the first whose
        /// LineSequenceNumber matches index under TNN.B. It then stores that index and adds each
        /// child element's xch.z() text to inLinesList. For the third line, idFldNab[0] becomes 3.
        /// </summary>
        private void findLine(EK xch, string upDir, string index, int[] idFldNab, TcG<string> inLinesList)
        {
            String cn = "a:" + cic;

            // When cic ends with Lines, the element name is cut with TNN.U to cn.Length-1.
            if (cn.EndsWith("Lines")) {
                cn = TNN.U(cn, 0, cn.Length-1);
            }

            xch.v(upDir + "a:Lines/");
            for (int i=0; i < xch.q(); i ++)
            {
                xch.v(upDir + "a:Lines/" + cn + "[" + (i+1) + "]/a:Key/a:LineSequenceNumber/");

                String lIndex = xch.Wk();
                xch.v(upDir + "a:Lines/");

                if (!TSm.Pn(lIndex))
                {
                    if (TNN.B(lIndex, index))
                    {

                        xch.v(upDir + "a:Lines/" + cn + "[" + (i+1) + "]/");
                        idFldNab[0] = i + 1;

                        for (int x=0; x<xch.q(); x++) {
                            xch.v(upDir + "a:Lines/" + cn + "[" + (i+1) + "]/" + xch.n(x) + "/");
                            inLinesList.E(xch.z());
                            xch.v(upDir + "a:Lines/" + cn + "[" + (i+1) + "]/");
                        }
                        return;
                    }
                }
            }
        }


        /// <summary>
        /// Rebuilds a:Lines with every line's xml unchanged except the one at indexDx, which gets a
        /// placeholder element with {0} as its content. The entry in inLineKeys that starts with
        /// &lt;a:Lines, in any case, is replaced by this rebuilt text; other non-empty entries are
        /// kept in order.
        /// </summary>
        private String inLinesString(EK xch, String upDir, TcG<string> inLineKeys, Int32 indexDx) {
            String cn = "a:" + cic;

            if (cn.EndsWith("Lines")) {
                cn = TNN.U(cn, 0, cn.Length-1);
            }

            TNG sb = new TNG();
            // read Lines keys
            xch.v(upDir + "a:Lines/");

            for (int i=0; i < xch.q(); i ++)
            {                   
                xch.v(upDir + "a:Lines/" + xch.n(i) + "[" + (i+1) + "]/");
                if (i + 1 == indexDx)
                {
                    sb.Hi("<" + cn + ">{0}</" + cn + ">");
                }else{
                    sb.Hi(xch.z());
                }
                xch.v(upDir + "a:Lines/");
            }

            TNG lineKeyStr = new TNG();

            foreach (String lineKey in  inLineKeys)
            {
                if (!TSm.Pn(lineKey))
                {
                    if (lineKey.ToLower().StartsWith("<a:Lines".ToLower()))
                    {
                        lineKeyStr.Hi("<a:Lines>" + sb.ToString() + "</a:Lines>");
                    }else{
                        lineKeyStr.Hi(lineKey);
                    }
                }
            }

            String rec_keys = lineKeyStr.ToString();
            return rec_keys;
        }

        private void loadColumns() {
            TyG columnQuery = W.Nb();
            columnQuery.FL("connectionobject", TBr.E(W));
            columnQuery.FL("query:table", cic);
            ((TdO)W).GH(new UT(), columnQuery, this);
        }

        /// <summary>
        /// For each key column, a fetched element whose text starts with &lt;a: plus that name,
        /// compared case-insensitively, is replaced in place by a {n} token. The request's element
        /// is added to usedCols. Example: if srcTable is ["&lt;a:Key&gt;..", "&lt;a:Name&gt;.."]
        /// and origRec has &lt;a:Name&gt;new&lt;/a:Name&gt;, the result is "&lt;a:Key&gt;..{0}" and
        /// usedCols holds that element.
        /// </summary>
        private String buildRecordKeys(TcG<string> srcTable, TcG<string> artifacts, String origRec, TcG<string> usedCols)
        {
            TNG newSrc = new TNG();

            TcL<string, string> genCols = new TcL<string, string>();

            int ind = -1;
            foreach (string srcCol in artifacts) {
                Boolean found = false;

                foreach (string destCol in srcTable)
                {
                    // The first element whose text starts this way is taken, even if its name only
                    // starts with the key name.
                    if (destCol.ToLower().StartsWith("<a:" + srcCol.ToLower()))
                    {
                        found = true;
                        String ns = findElements("a:" + srcCol.ToLower(), origRec);
                        if (!TSm.Pn(ns))
                        {
                            int indOfi = srcTable.IndexOf(destCol);
                            String gToken = "{" + (++ind) + "}";
                            genCols.W(gToken, srcCol);
                            srcTable.U(gToken, indOfi);
                            usedCols.E(ns);
                        }
                        break;
                    }
                }

                // A writable column that is absent from the fetched record is still sent. Its
                // token goes after the last element whose column comes earlier in m_columns, or at
                // the end if there is none.
                if (!found) {
                    // is a key that's needed for updates, but is missing from req
                    // get source node
                    int getIndex = GetIndex(srcCol);
                    String pushableElm = null;

                    if (getIndex >= 0)
                    {
                        foreach (String sourceColumn in srcTable) {
                            String tElmName;
                            if (sourceColumn.StartsWith("{"))
                            {
                                tElmName = genCols.A(TNN.U(sourceColumn, 0, sourceColumn.IndexOf("}") + 1));
                            }else{
                                tElmName = TNN.U(sourceColumn, 1, sourceColumn.IndexOf(">"));
                            }

                            int comp = GetIndex(tElmName);

                            if (comp != -1 && getIndex > comp)
                            {
                                pushableElm = sourceColumn;
                            }
                        }

                        String ns = findElements("a:" + srcCol.ToLower(), origRec);
                        if (!TSm.Pn(ns))
                        {
                            String gToken = "{" + (++ind) + "}";
                            genCols.W(gToken, srcCol);
                            if (TSm.Pn(pushableElm))
                            {
                                srcTable.E(gToken);
                                usedCols.E(ns);
                            }else{
                                // The token goes just after pushableElm.
                                srcTable.B(gToken, srcTable.IndexOf(pushableElm) + 1);
                                usedCols.E(ns);
                            }
                        }
                    }
                }
            }

            foreach(string s in srcTable) {
                newSrc.Hi(s);
            }

            String retKey = newSrc.ToString();

            return retKey;
        }

        /// <summary>
        /// Returns the position in m_columns of the column whose gpitem, or column name when gpitem
        /// is not set, equals the name or starts with the name plus "_". A read-only column gives
        /// -1, as does no match. For example, "name" matches "name_first".
        /// </summary>
        private int GetIndex(string columnName) {
            if (TSm.Pn(columnName)) {
                return -1;
            }else {

                if (columnName.StartsWith("a:")) {
                    columnName = columnName.Replace("a:", "");
                }

                columnName = columnName.ToLower();

                for (int h=0; h<m_columns.g(); h++) {
                    TyG gpCol = (TyG)m_columns.K(h);
                    String gp = gpCol.HN("other:gpitem");

                    if (TSm.Pn(gp)) {
                        gp = gpCol.HN("columnname");
                    }

                    gp = gp.ToLower();

                    if (TNN.B(gp, columnName) || gp.StartsWith(columnName + "_"))
                    {
                        if (TSm.E(gpCol.HN("isreadonly"), false)) {
                            return -1;
                        }
                        
                        return h;
                    }
                }

                return -1;
            }
        }
        
        /// <summary>
        /// Searches case-insensitively but returns the slice of the original s, from the opening
        /// tag through the closing tag. elm.Length + 3 is the length of "&lt;/", elm and "&gt;":
        /// "&lt;/a:name&gt;" is 6 + 3 = 9 characters. Returns an empty string when either tag is
        /// missing.
        /// </summary>
        private String findElements(String elm, String s) {
            String elmLow = s.ToLower();

            if (!elm.StartsWith("a:"))
            {
                elm = "a:" + elm;
            }

            elm = elm.ToLower();

            if (elmLow.IndexOf(elm) != -1)
            {
                int findStart = elmLow.IndexOf("<" + elm);
                int findEnd = elmLow.IndexOf("</" + elm + ">");
 
                if (findStart == -1 || findEnd == -1) {
                   return "";
                }else {
                    return TNN.U(s, findStart, findEnd + (elm.Length + 3));
                }
            }

            return "";
        }

        /// <summary>
        /// Collects the column rows that loadColumns' GH call reports.
        /// </summary>
        public void kV(TyG r)
        {
            m_columns.Add(r);
        }

        private TcS m_columns = new TcS();
    }
}
