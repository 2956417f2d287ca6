/*
 * Runs a NetSuite saved search identified by a search type and a saved search id, taken from the
 * request or, failing that, from the where clause. A first call builds a search XML request and
 * runs evq. A call that carries rows@next runs evK instead, with the search id and page index
 * stored in that value. ME collects rows in cmn, and WriteResults and WriteRow write them to the
 * stored request, renaming fields through columnNames and spreading custom field lists over
 * separate columns.
 */
namespace dno200d {

    internal class SavedSearchCommand : eAA, LF, qj {

        /// <summary>
        /// Kept so that WriteResults and WriteRow can write rows back to the request.
        /// </summary>
        wvy output = null;
        public string oJ()
        {
            string metadata = "";
            return metadata;
        }

        public void oo(wvy request)
        {
            this.output = request;
            this.e(request);

            // apiVersion feeds both the XML namespaces and the year check in WriteRow.
            this.apiVersion = eAA.SS(this.c);

            this.searchType = request.HN("searchtype");
            string savedSearchId = request.HN("savedsearchid");

            if (Av.ky(this.searchType)) {
                this.searchType = Uj.ch(E.I().dZ(), "searchtype");
            }

            if (Av.ky(savedSearchId)) {
                savedSearchId = Uj.ch(E.I().dZ(), "savedsearchid");
            }

            string searchRequest = "";

            // Checked after both fallbacks, so a value from either the request or the where clause
            // satisfies it.
            if (Av.ky(savedSearchId) || Av.ky(this.searchType)) {
                throw evU.q("ExecuteSavedSearch", "Both a SearchType and a SavedSearchId must be specified to execute a saved search.");
            }

            cmp.XP("limit", string.Empty + E.I().a());

            if (!Av.ky(this.c.io(evh.T))) {
                cmp.XP("pagesize", this.c.io(evh.T));
            }

            if (!Av.ky(request.HN("isjoin"))) {
                cmp.XP("isjoin", "true");
            }

            // columnNames maps a saved-search column name to the table's column name, and an entry
            // is stored only when the two differ. For example, a column Total whose
            // other:savedsearchcolumnname is amount gives amount → Total, which is used when
            // naming output columns.
            Lv columns = Uj.V(request, E.I().l());
            int columnCount = columns.G();

            for (int i = 0; i < columnCount; i++) {
                string columnName = columns.W(i);
                string searchColumnName = Av.VH(columns.Ac(i, "other:savedsearchcolumnname"), columnName);

                if (!searchColumnName.Equals(columnName)) {
                    this.columnNames.q(searchColumnName, columnName);
                }
            }

            // rows@next is the searchid and pageindex joined with '|' at the end of WriteRow. Its
            // parts [0] and [1] from Av.Pg go back to evK as searchid and pageindex, so "S1|2"
            // sends S1 and 2.
            if (!Av.ky(request.HN("rows@next"))) {
                string nextPage = request.HN("rows@next");
                string searchId = Av.Pg(nextPage, '|')[0];
                string pageIndex = Av.Pg(nextPage, '|')[1];
                cmp.XP("searchid", searchId);
                cmp.XP("pageindex", pageIndex);

                this.cmn.Clear();

                this.h(new evK(), request, cmp, this);
            } else {
                string namespaceUri = "";
                string savedSearchAttribute = "";
                string searchRecordType = "";

                // Each of the five named search types maps to a fixed namespace and search record
                // class. Any other value is looked up as a table, which supplies its
                // other:namespaceuri and other:searchname metadata.
                if (this.searchType.Equals("Entity")) {
                    namespaceUri = "urn:common_" + this.apiVersion + ".platform.webservices.netsuite.com";
                    searchRecordType = "EntitySearchBasic";
                } else if (this.searchType.Equals("GroupMember")) {
                    namespaceUri = "urn:common_" + this.apiVersion + ".platform.webservices.netsuite.com";
                    searchRecordType = "GroupMemberSearchBasic";
                } else if (this.searchType.Equals("Item")) {
                    namespaceUri = "urn:accounting_" + this.apiVersion + ".lists.webservices.netsuite.com";
                    searchRecordType = "ItemSearchAdvanced";
                } else if (this.searchType.Equals("Transaction")) {
                    namespaceUri = "urn:sales_" + this.apiVersion + ".transactions.webservices.netsuite.com";
                    searchRecordType = "TransactionSearchAdvanced";
                } else if (this.searchType.Equals("CustomRecord")) {
                    namespaceUri = "urn:customization_" + this.apiVersion + ".setup.webservices.netsuite.com";
                    searchRecordType = "CustomRecordSearchAdvanced";
                } else {
                    searchRecordType = this.searchType;

                    xLP table = Uj.L((Bz) request.Hs("connection"), null, null, this.searchType, true, true);
                    namespaceUri = Av.VH(table.dH("other:namespaceuri"), "");
                    searchRecordType = Av.VH(table.dH("other:searchname"), "");
                }

                this.cmn.Clear();

                cmp.XP("pageindex", "0");
                cmp.XP("searchid", savedSearchId);

                savedSearchAttribute = " platformSearch:savedSearchId=\"" + Av.eD(savedSearchId) + "\"";

                // Placeholders: {0} is the API version, {1} the record namespace, {2} the search
                // record type and {3} the savedSearchId attribute. For Item this gives an
                // ItemSearchAdvanced searchRecord in the urn:accounting_ namespace.
                searchRequest = "<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n" + "  <searchRecord xmlns:platformSearch=\"{1}\" xsi:type=\"platformSearch:{2}\"{3}>\r\n" + "  </searchRecord>\r\n" + "</search>";

                searchRequest = string.Format(searchRequest, this.apiVersion, namespaceUri, searchRecordType, savedSearchAttribute);
                cmp.XP("query", searchRequest);

                this.cmn.Clear();
                this.h(new evq(), request, cmp, this);
            }

            // Both paths end here, writing every row collected during this call.
            this.WriteResults(savedSearchId, this.searchType);
        }

        private void WriteResults(string savedSearchId, string searchType)
        {
            // Each output row holds the mapped fields from WriteRow plus the savedsearchid and
            // searchtype used for the call.
            for (int i = 0; i < this.cmn.r(); i++) {
                whK row = this.cmn.e(i);

                this.WriteRow(row);
                this.output.MK("savedsearchid", savedSearchId);
                this.output.MK("searchtype", searchType);
                this.output.bt();
            }
        }

        private void WriteRow(whK row)
        {
            // In 2014, many fields in the Search result were standardized and given _scriptid values
            // instead of _internalid values. Here we'll test to see if the API version being used is
            // from 2014 onwards and if so, we'll look for scriptid instead of internalid for custom
            // fields in the search results.
            int versionYear = 2013;
            // An apiVersion shorter than four characters keeps 2013 and so the internalid suffix;
            // a version starting with 2014 selects scriptid.
            if (this.apiVersion.Length >= 4) {
                versionYear = Av.kP(this.apiVersion.Substring(0, 4));
            }

            string customFieldIdSuffix = "customfieldlist_customfield_internalid";
            if (versionYear > 2013) {
                customFieldIdSuffix = "customfieldlist_customfield_scriptid";
            }

            wPo<string> customFieldIds = new wPo<string>();
            string[] fieldNames = row.Hw("*");

            for (int i = 0; i < fieldNames.Length; i++) {
                string fieldName = fieldNames[i];

                // Only single-valued fields are copied directly. A _searchvalue part is removed
                // before the columnNames lookup, so amount_searchvalue is written as amount, and
                // the custom-field suffix test below sees the shortened name.
                if (row.HP(fieldName) == 1) {
                    string value = row.HL(fieldName);

                    if (fieldName.Contains("_searchvalue")) {
                        fieldName = fieldName.Replace("_searchvalue", "");
                    }

                    string columnName = Av.VH(this.columnNames.O(fieldName), fieldName);
                    output.MK(columnName, value);
                }

                if (fieldName.EndsWith(customFieldIdSuffix)) {
                    customFieldIds.Add(fieldName);
                }
            }

            // searchRow_ is ten characters long, so Substring(10) leaves the bare name:
            // searchRow_total → total.
            fieldNames = row.Hw("searchRow_*");

            for (int i = 0; i < fieldNames.Length; i++) {
                string fieldName = fieldNames[i];
                string columnName = Av.VH(this.columnNames.O(fieldName.Substring(10)), fieldName.Substring(10));
                string value = row.HL(fieldName);

                output.MK(columnName, value);
            }

            foreach (string customFieldId in customFieldIds) {
                // The prefix is everything before customfieldlist, e.g. basic_ from
                // basic_customfieldlist_customfield_scriptid. Each id value yields a column named
                // prefix plus that id. Value, internalid, externalid and typeid each try the
                // _value field first and fall back to _searchvalue when that returns null;
                // customlabel has no fallback.
                string prefix = customFieldId.Substring(0, customFieldId.IndexOf("customfieldlist"));
                string namePrefix = prefix;

                for (int i = 0; i < row.HP(customFieldId); i++) {
                    string customFieldName = namePrefix + row.XL(customFieldId, i);

                    string value = row.XL(prefix + "customfieldlist_customfield_value", i);

                    if (value == null) {
                        value = row.XL(prefix + "customfieldlist_customfield_searchvalue", i);
                    }

                    string valueColumn = Av.VH(this.columnNames.O(customFieldName), customFieldName);
                    output.MK(valueColumn, value);

                    string internalId = row.XL(prefix + "customfieldlist_customfield_value_internalid", i);

                    if (internalId == null) {
                        internalId = row.XL(prefix + "customfieldlist_customfield_searchvalue_internalid", i);
                    }

                    string internalIdColumn = Av.VH(this.columnNames.O(customFieldName + "_internalid"), customFieldName + "_internalid");
                    output.MK(internalIdColumn, internalId);

                    string externalId = row.XL(prefix + "customfieldlist_customfield_value_externalid", i);

                    if (externalId == null) {
                        externalId = row.XL(prefix + "customfieldlist_customfield_searchvalue_externalid", i);
                    }

                    string externalIdColumn = Av.VH(this.columnNames.O(customFieldName + "_externalid"), customFieldName + "_externalid");
                    output.MK(externalIdColumn, externalId);

                    string typeId = row.XL(prefix + "customfieldlist_customfield_value_typeid", i);

                    if (typeId == null) {
                        typeId = row.XL(prefix + "customfieldlist_customfield_searchvalue_typeid", i);
                    }

                    string typeIdColumn = Av.VH(this.columnNames.O(customFieldName + "_typeid"), customFieldName + "_typeid");
                    output.MK(typeIdColumn, typeId);

                    string customLabel = row.XL(prefix + "customfieldlist_customfield_customlabel", i);
                    string customLabelColumn = Av.VH(this.columnNames.O(customFieldName + "_customlabel"), customFieldName + "_customlabel");
                    output.MK(customLabelColumn, customLabel);
                }
            }

            // Record ids come from the searchvalue_internalid fields and are written, under any
            // mapped name, only when present.
            if (!Av.ky(row.HL("internalid_searchvalue_internalid"))) {
                string columnName = Av.VH(this.columnNames.O("internalid"), "internalid");
                output.MK(columnName, row.HL("internalid_searchvalue_internalid"));
            }

            if (!Av.ky(row.HL("externalid_searchvalue_internalid"))) {
                string columnName = Av.VH(this.columnNames.O("externalid"), "externalid");
                output.MK(columnName, row.HL("externalid_searchvalue_internalid"));
            }

            // A continuation value is written only when the row carries both searchid and
            // pageindex; it is the value the next call splits.
            if (!Av.ky(row.HL("searchid")) && !Av.ky(row.HL("pageindex"))) {
                output.MK("rows@next", row.HL("searchid") + "|" + row.HL("pageindex"));
            }
        }

        public void ME(whK b)
        {
            this.cmn.Add(b);
        }

        private string searchType = "";
        private string apiVersion = "";
        /// <summary>
        /// WriteRow passes the original name as the fallback to Av.VH when looking names up here,
        /// so unmapped fields keep their own names.
        /// </summary>
        private wwF<string, string> columnNames = new wwF<string, string>();
    }
}
