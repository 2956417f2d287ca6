/*
 * Supplies NetSuite row handlers for deleted records, column metadata and table metadata, plus the
 * OAuth hooks for request signing. NodeGetDeletedRowHandler reads a continuation token from
 * 'rows@next' to decide between a first GetDeleted call, a later GetDeleted page, or a paged
 * Search request. Each of these paths writes its request settings into the shared cmp object,
 * sends one web request, and then passes the collected rows in cmn to UpdatePageTokens.
 * UpdatePageTokens emits each row and publishes the token for the next call through the page
 * provider. The two OAuth classes fill in the realm and signature method, and 3-legged support
 * keeps the initiation parameters so the later access-token hook can use them.
 */
using System;
using System.Text;

using CHR1;
using CHR3;
using evdefen.cst1;
using gen20;


namespace dno200d {
    /// <summary>
    /// Handles deleted records for one table. tableNode is set at the start of GetDocumentRows and
    /// read by every later step, so the private methods only work after GetDocumentRows has begun.
    /// </summary>
    internal class NodeGetDeletedRowHandler : NetSuitennode, LF,qj {
        private wvy tableNode;
        //
        //method: GetSchemaDescription
        //
        public string GetSchemaDescription() {
            string retval = "";
            return retval;
        }
        //
        //method: GetDocumentRows
        //
        public void GetDocumentRows(wvy parentnode) {
            // This is saved before anything else because BuildDeletedRecordsFilter and
            // UpdatePageTokens read tableNode rather than taking the node as a parameter.
            tableNode = parentnode;
            CopyConnection(parentnode);
            setUpWsSecurityHeader();
            
            // This server version controls two things: whether a page index is sent for GetDeleted
            // (2015 and later) and whether a scriptId filter is added for custom tables.
            double servinfoversion = NetSuitennode.T(cmp);

            xLP lvRstab = Uj.L((Bz)parentnode.Hs("connection"), null, null, E.Go().l(), true, true);
            bool supportsgetdeleted = Av.VB(lvRstab.dH("supportgetdeleted"), true);
            //If we have determined (at design time) that the table does not support GetDeleted
            //then leave now.
            if (!supportsgetdeleted) {
                // When the table is marked as unsupported, nothing is requested and no rows are
                // produced. The notice is written only when a log file is named and the verbosity
                // level is above 1.
                string lvLogFile = c.io("logfile");
                int lvLogLevel = Av.ky(c.io("verbosity")) ? 1 : Av.VW(c.io("verbosity"),1);
                if (!(Av.ky(lvLogFile) || lvLogLevel <= 1)) {
                    it.h(lvLogFile).u(lvLogLevel, "Unable to execute a GetDeleted query on the table " + lvRstab.q() + ". It is not supported by NetSuite.");
                }
            } else {
                string lvExtendedType = Av.VH(lvRstab.dH("other:listname"),"");
                // lvSt is loaded from the connection and the table, and the filter builders later
                // read date bounds and search criteria from it.
                eNq lvSt = new eNq();
                lvSt.D(c);
                lvSt.x(E.u());
                lvSt.e(E.Go().dv().a(), Uj.L(c, null, null, E.Go().l(), true, true));
                lvSt.W(E.Go().dv().a(), Uj.V(parentnode, E.Go().l()));

                // The token chooses the path. With no token this is the first GetDeleted page. A
                // token starting with "GetDeleted" is a later GetDeleted page. Any other token is
                // a search page number.
                string cont = parentnode.HN("rows@next");
                //Are we called from here for the first page of results?
                if (Av.ky(cont)) {
                    xim lvStateStore = (xim)parentnode.Hs("statestore");
                    // Runs before the first GetDeleted call, so that the search which may follow
                    // starts from a state with nothing stored under "pageobj".
                    lvStateStore.Xt("pageobj");
                    this.BuildDeletedRecordsFilter(lvSt, servinfoversion, lvRstab, lvExtendedType);
                    this.GetDeletedRecords(servinfoversion, "1", lvExtendedType);
                }
                //Are we called from here to retrieve subsequent pages of results?
                else if (cont.StartsWith("GetDeleted")) {
                    // Worked example: the token "GetDeleted|2|5|X" gives the parts GetDeleted, 2
                    // and 5. Because 2 < 5 and 3 < 5, NextToken becomes "GetDeleted|3|5|X". A
                    // token with only two parts, such as "GetDeleted|2", skips this check and
                    // requests that page directly.
                    string[] contInfo = Av.Aj(cont,true,'|');
                    this.BuildDeletedRecordsFilter(lvSt, servinfoversion, lvRstab, lvExtendedType);
                    if (contInfo.Length > 2) {
                        int curPage = Av.kP(contInfo[1]);
                        int totalPages = Av.kP(contInfo[2]);
                        if (curPage < totalPages) {
                            if (curPage + 1 < totalPages) {
                                NextToken = contInfo[0] + "|" + (curPage + 1) + "|" + contInfo[2] + cont.Substring(contInfo[0].Length + contInfo[1].Length + contInfo[2].Length + 2);
                            } else {
                                // On the last page, the token keeps only what followed the third
                                // part. The leading separator is stripped from that remainder.
                                NextToken = cont.Substring(contInfo[0].Length + contInfo[1].Length + contInfo[2].Length + 2);
                                if (NextToken.StartsWith("|")) {
                                    NextToken = NextToken.Substring(1);
                                }
                            }
                            this.GetDeletedRecords(servinfoversion, contInfo[1], lvExtendedType);
                        }
                    } else {
                        this.GetDeletedRecords(servinfoversion, contInfo[1], lvExtendedType);
                    }
                } else {
                    // Search path. The token is a page index, and the search id comes from the
                    // page object stored on the first search page.
                    string searchid = "";
                    string searchcont = cont;
                    xim lvStateStore = (xim)parentnode.Hs("statestore");
                    evL lvpageobject = (evL)lvStateStore.Xs("pageobj");
                    if (lvpageobject != null) {
                        searchid = lvpageobject.G;
                        // If a page object exists but holds no search id, there is no search to
                        // continue, so no request is made.
                        if (Av.ky(searchid)) {
                            return;
                        }
                    }
                    this.BuildDeletedRecordsFilter(lvSt, lvRstab, searchid, searchcont, lvExtendedType);
                }
            }
        }
        /// <summary>
        /// Sends a Search request. A full search query is built only when lvCont, the stored search
        /// id, is absent. Page "1" is sent through evq against tableNode, and any other page goes
        /// through evK against cmo.
        /// </summary>
        private void BuildDeletedRecordsFilter(eNq lvSt, xLP lvRtable, string lvCont, string lvNextCont, string lvExtendedType) {
            this.nodename = "Search";
            cmp.XP("bodyfieldsonly", "true");
            if (!Av.ky(c.io(evh.T))) {
                cmp.XP("pagesize", c.io(evh.T));
            } else {
                // 25 is the page size used when no value is configured under evh.T.
                cmp.XP("pagesize", 25 + "");
            }
            if (Av.ky(lvCont)) {
                string namespaceuri = Av.VH(lvRtable.dH("other:namespaceuri"), "");
                lvSt.j(E.u());
                string searchrecord = "";
                string lvSchemaver = SchemaVersionAccessor(c);
                string searchname = Av.VH(lvRtable.dH("other:searchname"), "");
                string searchCrits = lvSt.W();
                // Only the internalId column is asked for, because UpdatePageTokens needs only the
                // id of each row.
                string reccols = "<platformSearch:columns><platformSearch:basic><platformCommon:internalId/></platformSearch:basic></platformSearch:columns>";
                if (!Av.ky(searchname)) {
                    // The advanced transaction and item searches take their namespace from the
                    // schema version when a search type is present. For example, schema version V
                    // gives "urn:sales_V.transactions.webservices.netsuite.com".
                    if (searchname.Equals("TransactionSearchAdvanced") && !Av.ky(lvRtable.dH("other:searchtype"))) {
                        namespaceuri = "urn:sales_" + lvSchemaver + ".transactions.webservices.netsuite.com";
                    } else if (searchname.Equals("ItemSearchAdvanced") && !Av.ky(lvRtable.dH("other:searchtype"))) {
                        namespaceuri = "urn:accounting_" + lvSchemaver + ".lists.webservices.netsuite.com";
                    }
                }
                searchrecord = "<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n  <searchRecord xmlns:platformSearch=\"{1}\" xsi:type=\"platformSearch:{2}\">\r\n{3}{4}  </searchRecord>\r\n</search>";
                // The placeholders are filled in order: {0} schema version, {1} namespace, {2}
                // search name, {3} criteria taken from lvSt, {4} the internalId column block.
                searchrecord = string.Format(searchrecord , lvSchemaver, namespaceuri, searchname, searchCrits, reccols);
                cmp.XP("query", searchrecord);
            }
            cmp.XP("searchid", lvCont);
            cmp.XP("pageindex", lvNextCont);
            if (!Av.ky(lvCont)) {
                cmn.Clear();
            }
            // Page "1" is the first search page. This is also the page reached after an
            // extended-type GetDeleted run publishes "1" as its final token.
            if (lvNextCont.Equals("1")) {
                this.NxWebReq(new evq(), tableNode, cmp, this);
            } else {
                this.NxWebReq(new evK(), cmo, cmp, this);
            }
            this.UpdatePageTokens(lvExtendedType, lvNextCont);
        }
        /// <summary>
        /// Builds the getDeletedFilter XML and stores it under "filter" in cmp. The date bounds
        /// come from lvSt. A custom table whose search name is "GetList" raises an error instead of
        /// building a filter.
        /// </summary>
        private void BuildDeletedRecordsFilter(eNq lvSt, double lvSIver, xLP lvRtable, string lvExtendedType) {
            bool iscustomtable = Av.VB(lvRtable.dH("other:iscustomtable"), false);
            bool unsupportedCustomType = iscustomtable && "GetList".Equals(lvRtable.dH("other:searchname"));
            if (unsupportedCustomType) {
                throw evU.q("GetDeleted", "Unable to get deleted results for {0}.", tableNode.HN("tablename"));
            }
            string lvfr = lvSt.B(), lvto = lvSt.T();
            StringBuilder capsule = new StringBuilder();
            capsule.Append("      <getDeletedFilter>\r\n");
            // The date operator depends on which bounds are present. A from date alone gives
            // onOrAfter, both dates give within with searchValue2, and a to date alone gives
            // onOrBefore. With neither date, no deletedDate element is written.
            if (!Av.ky(lvfr)) {
                string op = "onOrAfter";
                if (!Av.ky(lvto)) op = "within";
                capsule.Append(string.Format("        <deletedDate operator=\"{0}\" xmlns=\"urn:core_{1}.platform.webservices.netsuite.com\">\r\n", op, SchemaVersionAccessor(c) ) );
                capsule.Append(string.Format("          <searchValue>{0}</searchValue>\r\n", lvfr));
                if (!Av.ky(lvto)) capsule.Append(string.Format("          <searchValue2>{0}</searchValue2>\r\n", lvto));
                capsule.Append("        </deletedDate>\r\n");
            } else {
                if (!Av.ky(lvto)) {
                    string op = "onOrBefore";
                    capsule.Append(string.Format("        <deletedDate platformCore:operator=\"{0}\" xmlns=\"urn:core_{1}.platform.webservices.netsuite.com\">\r\n", op, SchemaVersionAccessor(c) ) );
                    capsule.Append(string.Format("          <searchValue>{0}</searchValue>\r\n", lvto));
                    capsule.Append("        </deletedDate>\r\n");
                }
            }
            // Custom tables are filtered by the type customRecord. On server versions from 2015,
            // they are also filtered by the table's scriptid when one is recorded.
            if (iscustomtable) {
                capsule.Append(string.Format("        <type platformCore:operator=\"anyOf\" xmlns=\"urn:core_{0}.platform.webservices.netsuite.com\">\r\n           <searchValue>customRecord</searchValue>\r\n        </type>\r\n", SchemaVersionAccessor(c)));
				if (lvSIver >= 2015d && !Av.ky(lvRtable.dH("other:scriptid"))) capsule.Append(string.Format("        <scriptId platformCore:operator=\"is\" xmlns=\"urn:core_{0}.platform.webservices.netsuite.com\">{1}</scriptId>\r\n", SchemaVersionAccessor(c), lvRtable.dH("other:scriptid")));
            }
            else {
                // Standard tables use the table name as the record type. Any "_" + extended type
                // suffix is cut off and the first letter is lowered, so "Customer_Ext" with
                // extended type "Ext" becomes "customer".
                string pltype = lvRtable.q();
                if (!Av.ky(lvExtendedType) && pltype.IndexOf("_" + lvExtendedType) > -1) {
                    pltype = pltype.Substring(0, pltype.IndexOf("_" + lvExtendedType));
                }
                pltype = pltype.Substring(0, 1).ToLower() + pltype.Substring(1);
                capsule.Append(string.Format("        <type operator=\"anyOf\" xmlns=\"urn:core_{0}.platform.webservices.netsuite.com\">\r\n          <searchValue>{1}</searchValue>\r\n        </type>\r\n", SchemaVersionAccessor(c), pltype));
            }
            capsule.Append("      </getDeletedFilter>\r\n");
            cmp.XP("filter", capsule.ToString());
        }

        /// <summary>
        /// Sends one GetDeleted request. On server versions before 2015, no page index is written
        /// here.
        /// </summary>
        private void GetDeletedRecords(double servinfoversion, string lvCont, string lvExtendedType) {
            this.nodename = "GetDeleted";
            if (servinfoversion >= 2015) {
                if (Av.ky(lvCont)) {
                    cmp.XP("pageindex", "1");
                } else {
                    cmp.XP("pageindex", lvCont);
                }
            } 
            
            // Cleared before the request so that UpdatePageTokens sees only the rows from this
            // page. Rows reach cmn through ME.
            cmn.Clear();
            this.NxWebReq(new evd(), tableNode, cmp, this);
            this.UpdatePageTokens(lvExtendedType, lvCont);
        }

        /// <summary>
        /// Emits the rows collected in cmn onto tableNode and publishes the next continuation token
        /// through the page provider. The token scheme differs between GetDeleted and Search, and
        /// the first row of a page carries the total page count.
        /// </summary>
        private void UpdatePageTokens(string lvExtendedType, string lvCont) {
            bool isgetdeleted = this.nodename.Equals("GetDeleted");

            wym lvKeyIndex = (wym)tableNode.Hs("sharedkeyindex");
            oy lvpp = (oy)tableNode.Hs("pageprovider");
            // When GetDeleted returns no rows for a table with an extended type, the token "1" is
            // still published. The next call then goes down the search path and starts at page 1.
            if (cmn.r() == 0 && !Av.ky(lvExtendedType) && isgetdeleted) {
                    lvpp.Xo("1");
            }

            int curPage = Av.VW(lvCont, 0);
            for (int c = 0; c < cmn.r(); c++) {
                whK row = cmn.e(c);
                //Share a BlockingQueue of keys so that other request 
                //handlers can acquire the same key ordering.
                if (!tableNode.bg().bL() && lvKeyIndex != null) {
                    tableNode.bg().HJ(true);
                    tableNode.bg().Hv(lvKeyIndex);
                }

                // The id is taken from the first of three fields that has a value:
                // searchrow_internalid, then record_internalid, then
                // internalid_searchvalue_internalid. A row with none of them is still emitted, but
                // without the InternalId and deleteby values.
                string idstring = row.HL("searchrow_internalid");
                if (Av.ky(idstring)) {
                    idstring = row.HL("record_internalid");
                }
                if (Av.ky(idstring)) {
                    idstring = row.HL("internalid_searchvalue_internalid");
                }

                if (!Av.ky(idstring)) {
                    tableNode.MK("InternalId", idstring);
                    tableNode.MK("deleteby", "InternalId");
                }

                // Worked example for GetDeleted: with lvCont "1" and totalpages 3, the published
                // token is "GetDeleted|2". When totalpages does not exceed the current page, "1"
                // is published for extended-type tables and nothing is published otherwise.
                if (c == 0 && isgetdeleted) {
                    int totalpages = Av.VW(row.HL("totalpages"), 0);
                    if (!(totalpages > curPage)) {
                        if (!Av.ky(lvExtendedType)) lvpp.Xo("1");
                    } else {
                        lvpp.Xo("GetDeleted|" + (curPage + 1));
                    }
                } else if (c == 0) {
                    xim lvStateStore = (xim)tableNode.Hs("statestore");
                    evL lvpageobject = (evL)lvStateStore.Xs("pageobj");
                    // For searches the page object is stored once, from the first row of the first
                    // page; page 0 counts as page 1, so with 3 total pages the next token is "2".
                    // Later pages take the total from the stored page object.
                    if (lvpageobject == null) {
                        int totalpages = Av.VW(row.HL("totalpages"), 0);
                        lvpageobject = new evL();
                        lvpageobject.G = row.HL("searchid");
                        lvpageobject.m = totalpages;
                        lvStateStore.@is("pageobj", lvpageobject);
                        if (curPage == 0) curPage++;
                        if (totalpages > curPage) {
                            lvpp.Xo((curPage + 1) + "");
                        }
                    } else if (lvpageobject.m > curPage) {
                        lvpp.Xo((curPage + 1) + "");
                    }
                }
                // Called once for each row, after that row's values have been set on tableNode.
                tableNode.bt();
            }
        }
        /// <summary>
        /// Row callback. It only appends the row to cmn, and emitting happens later in
        /// UpdatePageTokens.
        /// </summary>
        public void ME(whK row) {
            cmn.Add((Object)row);
        }
        private string nodename = "", NextToken=null;
    }
    /// <summary>
    /// Lists column metadata for the table named in 'tablename'. Each column is written onto
    /// parentnode as one row, including the extra NetSuite-specific attributes.
    /// </summary>
    internal class NodeColumnHandler : NetSuitennode,LF {
        //
        //method: GetSchemaDescription
        //
        public string GetSchemaDescription() {
            string retval = "";
            return retval;
        }
        //
        //method: GetDocumentRows
        //
        public void GetDocumentRows(wvy parentnode) {
            CopyConnection(parentnode);
            string tablename = parentnode.HN("tablename");
            // A missing table name stops the call with a "500" error before any schema lookup.
            if (Av.ky(tablename)) {
                throw new io("500","A tablename must be specified to retrieve extra column information.");
            }
            xyv[] lvSchemaSrc=Uj.n(parentnode,tablename);
            // A null schema result yields no rows and raises no error.
            for (int c = 0; lvSchemaSrc != null && c < lvSchemaSrc.Length; c++) {
                parentnode.MK("catalogname", lvSchemaSrc[c].I());
                parentnode.MK("schemaname", lvSchemaSrc[c].r());
                parentnode.MK("tablename", lvSchemaSrc[c].V());
                parentnode.MK("columnname", lvSchemaSrc[c].n());
                parentnode.MK("datatypename", lvSchemaSrc[c].F());
                parentnode.MK("datatype", lvSchemaSrc[c].D() + "");
                parentnode.MK("length", lvSchemaSrc[c].h() + "");
                parentnode.MK("numericprecision", lvSchemaSrc[c].e() + "");
                parentnode.MK("numericscale", lvSchemaSrc[c].Y() + "");
                parentnode.MK("isnullable", lvSchemaSrc[c].Ir() + "");
                parentnode.MK("description", lvSchemaSrc[c].In());
                parentnode.MK("ordinal", lvSchemaSrc[c].m() + "");
                parentnode.MK("isautoincrement", lvSchemaSrc[c].IL() + "");
                parentnode.MK("isdbgenerated", lvSchemaSrc[c].B() + "");
                parentnode.MK("isreadonly", lvSchemaSrc[c].It() + "");
                parentnode.MK("iskey", lvSchemaSrc[c].IV() + "");
                parentnode.MK("ishidden", lvSchemaSrc[c].II() + "");

                //Extra supported schema cols
                parentnode.MK("internalcolumnname", lvSchemaSrc[c].dH("other:internalcolumnname"));
                parentnode.MK("internaltype", lvSchemaSrc[c].dH("other:internaltype"));
                parentnode.MK("customfieldlistname", lvSchemaSrc[c].dH("other:customfieldlistname"));
                parentnode.MK("searchcolumn", lvSchemaSrc[c].dH("other:searchcolumn"));
                parentnode.MK("selecttype", lvSchemaSrc[c].dH("other:selecttype"));
                parentnode.MK("internalid", lvSchemaSrc[c].dH("other:internalid"));
                parentnode.MK("scriptid", lvSchemaSrc[c].dH("other:scriptid"));
                parentnode.MK("criteriatype", lvSchemaSrc[c].dH("other:criteriatype"));
                parentnode.MK("values", lvSchemaSrc[c].dH("other:values"));
                // iscustom and islist are written as "false" when the schema gives no value, so
                // these fields always hold a value.
                if (!Av.ky(lvSchemaSrc[c].dH("other:iscustom"))) {
                    parentnode.MK("iscustom", lvSchemaSrc[c].dH("other:iscustom"));
                } else {
                    parentnode.MK("iscustom", "false");
                }
                parentnode.MK("criteriacolumnname", lvSchemaSrc[c].dH("other:criteriacolumnname"));
                parentnode.MK("maxoccurance", lvSchemaSrc[c].dH("other:maxoccurance"));
                if (!Av.ky(lvSchemaSrc[c].dH("other:islist"))) {
                    parentnode.MK("islist", lvSchemaSrc[c].dH("other:islist"));
                } else {
                    parentnode.MK("islist", "false");
                }
                parentnode.MK("childtable", lvSchemaSrc[c].dH("other:childtable"));
                // Called once for each column, after all of that column's values have been set.
                parentnode.bt();
            }
        }
    }	
    /// <summary>
    /// Lists every table returned by c.Qc with no filter arguments. Each table's metadata,
    /// including the NetSuite search and join details, is written as one row.
    /// </summary>
    internal class NodeTableHandler : NetSuitennode,LF {
        //
        //method: GetSchemaDescription
        //
        public string GetSchemaDescription() {
            string retval = "";
            return retval;
        }
        //
        //method: GetDocumentRows
        //
        public void GetDocumentRows(wvy parentnode) {
            CopyConnection(parentnode);
            xLP[] lvSchemaSrc = null;
            // Any failure while listing tables is passed on to the caller.
            try {
                lvSchemaSrc = c.Qc(null, null, null);
            } catch (Exception) {
                throw;
            }
            for (int c = 0; lvSchemaSrc != null && c < lvSchemaSrc.Length; c++) {
                cmo.MK("catalogname", lvSchemaSrc[c].V());
                cmo.MK("schemaname", lvSchemaSrc[c].W());
                cmo.MK("tablename", lvSchemaSrc[c].q());
                cmo.MK("tabletype", lvSchemaSrc[c].B());
                cmo.MK("description", lvSchemaSrc[c].m());
                cmo.MK("ishidden", "" + lvSchemaSrc[c].k());

                //Extra supported schema columns
                cmo.MK("internalid", lvSchemaSrc[c].dH("other:internalid"));
                cmo.MK("scriptid", lvSchemaSrc[c].dH("other:scriptid"));
                if (!Av.ky(lvSchemaSrc[c].dH("other:iscustomtable"))) {
                    cmo.MK("iscustomtable", lvSchemaSrc[c].dH("other:iscustomtable"));
                } else {
                    cmo.MK("iscustomtable", "false");
                }
                cmo.MK("schemafile", lvSchemaSrc[c].dH("other:schemafile"));
                cmo.MK("namespaceuri", lvSchemaSrc[c].dH("other:namespaceuri"));
                cmo.MK("searchtype", lvSchemaSrc[c].dH("other:searchtype"));
                cmo.MK("searchname", lvSchemaSrc[c].dH("other:searchname"));
                cmo.MK("listname", lvSchemaSrc[c].dH("other:listname"));
                cmo.MK("subtype", lvSchemaSrc[c].dH("other:subtype"));
                cmo.MK("costingmethod", lvSchemaSrc[c].dH("other:costingmethod"));
                cmo.MK("joincolumnnames", lvSchemaSrc[c].dH("other:joincolumnnames"));
                cmo.MK("joincolumntypes", lvSchemaSrc[c].dH("other:joincolumntypes"));
                cmo.MK("joincriterianames", lvSchemaSrc[c].dH("other:joincriterianames"));
                cmo.MK("joincriteriatypes", lvSchemaSrc[c].dH("other:joincriteriatypes"));
                // The schema entry 'supportgetdeleted' is published as 'supportsgetdeleted', with
                // "false" when it is absent. GetDocumentRows in the deleted-row handler reads the
                // same entry with true as its second argument.
                if (!Av.ky(lvSchemaSrc[c].dH("supportgetdeleted"))) {
                    cmo.MK("supportsgetdeleted", lvSchemaSrc[c].dH("supportgetdeleted"));
                } else {
                    cmo.MK("supportsgetdeleted", "false");
                }
                parentnode.bt();
            }
        }
    }

    /// <summary>
    /// Fills in the request-token parameters from the authentication node, and records the returned
    /// token secret.
    /// </summary>
    internal class OAuthServiceEvaluator : eiw {
        public override void OAuthRequestTokenRequestHook(wvy authNode, eFq requestParams) {
            // Sets the realm to the NetSuite account id and fixes the signature method to
            // HMAC-SHA256.
            requestParams.Dy().D("realm", authNode.HN("accountid"));
            requestParams.Ru("HMAC-SHA256");
            bool tmpVar = Av.ky(authNode.HN("authtoken"));
            if (!tmpVar) {
                requestParams.RD(authNode.HN("authtoken"));
            }
            // AuthKey takes precedence. AuthSecret is used only when AuthKey has no value, and if
            // neither has a value this setting is left unchanged.
            tmpVar = Av.ky(authNode.HN("AuthKey"));
            if (!tmpVar) {
                requestParams.Rm(authNode.HN("AuthKey"));
            } else {
                tmpVar = Av.ky(authNode.HN("AuthSecret"));
                if (!tmpVar) {
                    requestParams.Rm(authNode.HN("AuthSecret"));
                }
            }
        }
        public override void OAuthRequestTokenResponseHook(wvy authNode, eFq responseParams) {
            // The secret is stored under OAuthAccessTokenSecret before the base hook runs, so it
            // is already on the node at that point.
            authNode.MK("OAuthAccessTokenSecret", responseParams.DF());
            base.OAuthRequestTokenResponseHook(authNode, responseParams);
        }
    }
    /// <summary>
    /// Supports the 3-legged flow. The initiation hook must run before the access-token hook,
    /// because the access-token hook reads the parameters saved in oauthRequestParams; if it runs
    /// first, the field is still null.
    /// </summary>
    internal class OAuth3LeggedSupport : eie {
        public override void OAuthInitiationRequestTokenHook(wvy authNode, eFq requestParams) {
            requestParams.Dy().D("realm", authNode.HN("accountid"));
            requestParams.Ru("HMAC-SHA256");
            // The parameters are kept so that the token and secret can be copied onto the node
            // once the access token arrives.
            oauthRequestParams = requestParams;
        }
        public override void OAuthAccessTokenHook(wvy authNode, string accessToken) {
            // AuthToken, AuthSecret and AuthKey are written from the saved parameters before the
            // base hook runs.
            authNode.MK("AuthToken", oauthRequestParams.e());
            authNode.MK("AuthSecret", oauthRequestParams.DF());
            authNode.MK("AuthKey", oauthRequestParams.DF());
            base.OAuthAccessTokenHook(authNode, accessToken);
        }
        private eFq oauthRequestParams = null;
    }
}
