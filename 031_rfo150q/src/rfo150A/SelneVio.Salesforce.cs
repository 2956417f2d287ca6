/*
 * Handlers for data operations against Salesforce: listing columns and tables, building and paging
 * SOQL SELECT queries, updating rows, uploading attachments and testing a connection. Most
 * handlers take a row in hF, read the "_connection" and "_query" objects from the
 * "language.service" entry, store named inputs with S.iC, and pass control to an aRI call (D, tW,
 * gD or gL), giving themselves as the cU callback whose kS handles returned items. Instance fields
 * such as resultRow, tableName and the P list carry state from hF into kS, so hF has to run before
 * those callbacks. aJQ's static constructor maps operation names to these handler types and
 * registers SOQL functions as aJD instances. aJx supplies the localized description text used by
 * aJy.
 */
namespace rfo150A {
    using System;
    using System.Xml.Serialization;
    using System.Web;
    using System.Windows.Forms;
    using System.Management;
    /// <summary>
    /// Lists the columns of one table. hF prepares the request and may add two pseudo-column rows;
    /// kS turns one field description into one column row, writing to resultRow and reading
    /// tableName and connection, which only hF sets.
    /// </summary>
    internal class aJy : acZ, va, cU {
        public aJy() {
        }
        /// <summary>
        /// Returns an empty info text, unlike aJI and aJN, which build an rsb:info block.
        /// </summary>
        public string iF() {
            string info = "";
            return info;
        }
        /// <summary>
        /// Stores the row in resultRow before anything else so that kS writes its column rows to
        /// the same row. It also keeps the "_connection" object for the later columnsize and
        /// pseudocolumns lookups.
        /// </summary>
        public void hF(aRy row) {
            resultRow = row;
            aHf language = (aHf)row.ue("language.service");
            this.connection = language.up("_connection");
            this.x(row);
            this.tableName = row.uN("tableName");
            // Lowercasing makes the "site" comparison in kS independent of the caller's casing, so
            // "Site" and "SITE" both match. A null name is left null.
            this.tableName = (this.tableName!=null)?this.tableName.ToLower():this.tableName;
            string columnName = row.uN("ColumnName");
            // The requested table and column names are stored under objectname and fieldname
            // before the D call, which receives a new aMB, these inputs and this handler as
            // callback.
            S.iC("objectname", this.tableName);
            S.iC("fieldname", columnName);
            ((aRI)row).D(((va)(new aMB())), S, ((cU)(this)), row.ug());
            // Pseudo columns are added only when the setting is exactly "*=*". Null, an empty
            // value, or any other text such as "SOQL" sets skipPseudoColumns to true and skips
            // both blocks.
            string pseudoColumns = this.connection.vS("pseudocolumns");
            bool skipPseudoColumns = ((pseudoColumns==null) || (!pseudoColumns.Equals("*=*")));
            if (!skipPseudoColumns) {
                // Each pseudo column is described by a run of gN calls followed by gJ. This is the
                // same pattern kS uses for real fields, so the second block's gN calls replace the
                // first block's values before the second gJ.
                row.gN("ColumnName", "SOQL");
                row.gN("IsKey", "false");
                row.gN("IsNullable", "false");
                row.gN("ColumnSize", "2000");
                row.gN("NumericScale", "0");
                row.gN("SystemDataType", "String");
                row.gN("IsPseudoColumn", "true");
                row.gN("IsReadOnly", "false");
                row.gN("Description", "Specifies the SOQL query to execute against the Salesforce servers. If this pseudo column is set from the WHERE clause it will take precedence over the original query.");
                row.gJ("SOQL", "SQOL");
                row.gN("ColumnName", "ExternalIdColumn");
                row.gN("IsKey", "false");
                row.gN("IsNullable", "false");
                row.gN("ColumnSize", "2000");
                row.gN("NumericScale", "0");
                row.gN("SystemDataType", "String");
                row.gN("IsPseudoColumn", "true");
                row.gN("IsReadOnly", "false");
                row.gN("Description", "Specifies the external Id column to use if performing an insert. If this value is specified, upsert will be used when the INSERT command is called.");
                row.gJ("ExternalIdColumn", "ExternalIdColumn");
            }
        }
        
        /// <summary>
        /// The row handed to hF. kS writes every column attribute into it.
        /// </summary>
        private aRy resultRow;
        
        /// <summary>
        /// Table name lowercased by hF. It starts as "" so that it holds a string before hF runs.
        /// </summary>
        private string tableName = "";
        
        /// <summary>
        /// Connection object taken from "language.service" in hF. kS reads its columnsize override.
        /// </summary>
        private aso connection = null;
        
        /// <summary>
        /// Builds one column row from one field's metadata. The call order is vg(null), then gN for
        /// each attribute, then a single gJ(name, name) at the end. Fields of type "address" skip
        /// everything after relationshipName, including gJ, so they produce no column.
        /// </summary>
        public void kS(aso field) {
            resultRow.ut().vg(null);
            // Relationship Names
            resultRow.gN("relationshipnames", field.vS("relationshipnames"));
            resultRow.gN("childtableRelatedFields", field.vS("childtableRelatedFields"));
            resultRow.gN("childtables", field.vS("childtables"));
            // Column name
            string name = field.vS("name");
            // condition is the negation of the axt.f comparison with "ID". The false branch is
            // therefore the match, and only that field is marked as a key.
            bool condition = (!axt.f(name, "ID"));
            if ((condition == false)) {
                resultRow.gN("iskey", "true");
            }
            else {
                resultRow.gN("iskey", "false");
            }
            resultRow.gN("columnname", name);
            // The referenceto values are joined with commas. For example, targets Account and
            // Contact give "Account,Contact", and zero targets give "".
            int referenceCount = field.vt("referenceto");
            string references = "";
            for (int index = 0; (index < referenceCount); index = (index + 1)) {
                condition = (index > 0);
                if ((condition == true)) {
                    references = (references + ",");
                }
                references = (references + field.iQ("referenceto", index));
            }
            resultRow.gN("referenceto", references);
            // The references column is filled only when there is exactly one target. "Account"
            // becomes "Account.Id", while "Account,Contact" or an empty list gives "".
            condition = (((references.Length > 0) 
                        && (references.IndexOf(",") == -1)));
            if ((condition == true)) {
                references = (references + ".Id");
                resultRow.gN("references", references);
            }
            else {
                resultRow.gN("references", "");
            }
            // A missing relationship name is stored as "" rather than null.
            string relationshipName = field.vS("relationshipname");
            condition = (relationshipName == null);
            if ((condition == true)) {
                relationshipName = "";
            }
            resultRow.gN("relationshipName", relationshipName);
            // DataType of Column
            string soapType = field.vS("soaptype");
            string type = field.vS("type");
            // Address-typed fields take the empty branch. They get no datatype, size or gJ call,
            // so they are left out of the listing.
            condition = (!axt.f(type, "address"));
            if ((condition == false)) {
            }
            else {
                // The raw soap type is stored as int_DSType. aJN later reads it back as
                // int_dstype, lowercases it and compares it with "xsd:date" and "xsd:datetime".
                resultRow.gN("int_DSType", soapType);
                resultRow.gN("numericscale", "0");
                // defaultedOnCreate is parsed as a bool with false as the default, then turned
                // into text, so the stored value is the bool's string form, such as "True" or
                // "False".
                resultRow.gN("isdbgenerated", (String.Concat(aBo.P(field.vS("defaultedOnCreate"), false))));
                // Set Picklist values if Any
                int picklistCount = field.vt("picklistvalues_value");
                for (int index = 0; (index < picklistCount); index = (index + 1)) {
                    resultRow.tb("picklist_isactive", field.iQ("picklistvalues_active", index), index);
                    resultRow.tb("picklist_isdefault", field.iQ("picklistvalues_defaultvalue", index), index);
                    resultRow.tb("picklist_label", field.iQ("picklistvalues_label", index), index);
                    resultRow.tb("picklist_value", field.iQ("picklistvalues_value", index), index);
                }
                // A non-empty connection-level columnsize replaces the field's length for every
                // column. The double and int branches below still overwrite columnsize with
                // precision or digits.
                string columnSize = this.connection.vS("columnsize");
                condition = (((columnSize == null) 
                            || columnSize.Equals("")));
                if ((condition == false)) {
                    resultRow.gN("columnsize", (columnSize ?? ""));
                }
                else {
                    resultRow.gN("columnsize", field.vS("length"));
                }
                // Soap types map as follows: xsd:double to double, xsd:boolean to boolean, xsd:int
                // to int, xsd:date to system type datetime with datatype date, and xsd:datetime to
                // datetime. Any other type falls through to string.
                condition = (!axt.f(soapType, "xsd:double"));
                if ((condition == false)) {
                    resultRow.gN("systemdatatype", "double");
                    resultRow.gN("datatype", "double");
                    resultRow.gN("columnsize", field.vS("precision"));
                    resultRow.gN("numericscale", field.vS("scale"));
                }
                else {
                    condition = (!axt.f(soapType, "xsd:boolean"));
                    if ((condition == false)) {
                        resultRow.gN("systemdatatype", "boolean");
                        resultRow.gN("datatype", "boolean");
                    }
                    else {
                        condition = (!axt.f(soapType, "xsd:int"));
                        if ((condition == false)) {
                            resultRow.gN("systemdatatype", "int");
                            resultRow.gN("datatype", "int");
                            resultRow.gN("columnsize", field.vS("digits"));
                            resultRow.gN("numericscale", field.vS("scale"));
                        }
                        else {
                            condition = (!axt.f(soapType, "xsd:date"));
                            if ((condition == false)) {
                                resultRow.gN("systemdatatype", "datetime");
                                resultRow.gN("datatype", "date");
                            }
                            else {
                                condition = (!axt.f(soapType, "xsd:datetime"));
                                if ((condition == false)) {
                                    resultRow.gN("systemdatatype", "datetime");
                                    resultRow.gN("datatype", "datetime");
                                }
                                else {
                                    resultRow.gN("systemdatatype", "string");
                                    resultRow.gN("datatype", "string");
                                }
                            }
                        }
                    }
                }
                string updatable = field.vS("updatable");
                string nillable = field.vS("nillable");
                string createable = field.vS("createable");
                // A column is read-only only when neither updatable nor createable compares equal
                // to "true". A field that is createable but not updatable is still writable.
                condition = (((updatable != null) 
                            && axt.f(updatable, "true")));
                if ((condition == true)) {
                    resultRow.gN("isreadonly", "false");
                }
                else {
                    condition = (((createable != null) 
                                && axt.f(createable, "true")));
                    if ((condition == true)) {
                        resultRow.gN("isreadonly", "false");
                    }
                    else {
                        resultRow.gN("isreadonly", "true");
                    }
                }
                // A null or absent nillable value gives isnullable "false".
                condition = (((nillable != null) 
                            && axt.f(nillable, "true")));
                if ((condition == true)) {
                    resultRow.gN("isnullable", "true");
                }
                else {
                    resultRow.gN("isnullable", "false");
                }
                // The English template must match the key stored in aJx's constructor exactly for
                // the localized form to be used. The label value is passed as the {0} argument.
                string description = aJx.B("Label {0} corresponds to this field.", new object[] {
                            field.vS("label")});
                resultRow.gN("description", description);
                // On the site table, two usage fields are forced to double with size 10 and scale
                // 2, whatever their soap type. tableName was lowercased in hF, and the field name
                // is lowercased here, so casing does not affect the match.
                condition = this.tableName.Equals("site");
                if ((condition == true)) {
                    condition = ((name.ToLower().Equals("dailybandwidthused") 
                                || name.ToLower().Equals("dailyrequesttimeused")));
                    if ((condition == true)) {
                        resultRow.gN("systemdatatype", "double");
                        resultRow.gN("datatype", "double");
                        resultRow.gN("columnsize", "10");
                        resultRow.gN("numericscale", "2");
                    }
                }
                // Runs only for non-address fields, after every attribute has been set.
                resultRow.gJ(name, name);
            }
        }
    }
    /// <summary>
    /// Lists tables. hF stores inputs and the connection object, then runs an aMM request through
    /// tW with this handler as callback. kS emits a row with coo.ui() only for tables marked
    /// queryable.
    /// </summary>
    internal class aJI : acZ, va, cU {
        public void hF(aRy row) {
            this.x(row);
            // The values from row.uS() are passed to aBo.lf before connectionobject is stored, so
            // the connectionobject taken from aJa.U(row) is set last.
            aBo.lf(row.uS(), S, false);
            S.iC("connectionobject", aJa.U(row));
            P.Clear();
            ((aRI)(row)).tW(((va)(new aMM())), S, ((cU)(this)));
        }
        /// <summary>
        /// Builds an rsb:info descriptor line by line with axx.vo and returns its text.
        /// </summary>
        public string iF() {
            axx info = new axx();
            info.vo("<rsb:info                     desc=\'Lists the tables available in Salesforce.\'>");
            info.vo("<input name=\'*\'               desc=\'Inputs may vary for various operations.\' />");
            info.vo("<output name=\'id\'             desc=\'Id of the returned entity.\' />");
            info.vo("<output name=\'*\'              desc=\'Entities may be returned with many values.\' />");
            info.vo("</rsb:info>");
            string result = info.ToString();
            return result;
        }
        public void kS(aso table) {
            // queryable is lowercased before the comparison, so "True" also counts. Any value
            // other than "true" leaves notQueryable true and the table is skipped.
            bool notQueryable = (!table.vS("queryable").ToLower().Equals("true"));
            if ((notQueryable == false)) {
                coo.ui();
            }
        }
    }
    /// <summary>
    /// Localization helper. B formats text through aBs.l using the shared instance H. pr swaps in a
    /// stored translation only for the single locale aBs.G.
    /// </summary>
    internal class aJx : Js {
        public static string B(string text, params object[] args) {
            string localized = aBs.l(H, text, args);
            return localized;
        }
        /// <summary>
        /// Maps the exact English source text to its translated template. The constructor fills in
        /// one entry.
        /// </summary>
        private aIv<string, string> translations = null;
        protected internal aJx() {
            this.translations = new aIv<string, string>();
            this.translations.U("Label {0} corresponds to this field.", "\'{0}\' ラベルはこのフィールドに一致します。");
        }
        /// <summary>
        /// Returns the translation only when the locale equals aBs.G and the dictionary lookup is
        /// non-null. For example, that locale with "Label {0} corresponds to this field." gives the
        /// stored template, and any other locale or unknown text is returned unchanged.
        /// </summary>
        public string pr(string locale, string text) {
            string result = text;
            bool matches = (locale.Equals(aBs.G));
            if ((matches == true)) {
                string translated = this.translations.d(text);
                matches = (translated != null);
                if ((matches == true)) {
                    result = translated;
                }
            }
            return result;
        }
        /// <summary>
        /// The shared instance that B passes to aBs.l. It is built once by the static initializer.
        /// </summary>
        public static aJx H = new aJx();
    }
    /// <summary>
    /// Delegates both ho and pa unchanged to an aJp instance that the constructor creates, so the
    /// two methods always answer from that one inner object.
    /// </summary>
    internal class aJk : Jc {
        public aJk() {
            this.inner = new aJp();
        }
        private aJp inner = null;
        public override aIZ<string> ho() {
            aIZ<string> result = this.inner.ho();
            return result;
        }
        public override string pa(string name, cG context) {
            string result = this.inner.pa(name, context);
            return result;
        }
    }
    /// <summary>
    /// Runs a SELECT. hF builds a SOQL string from the parsed "_query" object, expands "*" through
    /// a schema lookup, sets join flags, and calls gL with either salesforceQuery or
    /// salesforceQueryMore.
    /// </summary>
    internal class aJo : acZ, va {
        public string iF() {
            string info = "";
            return info;
        }
        public void hF(aRy row) {
            aHf language = (aHf)row.ue("language.service");
            // queryInfo is stored in a field but is only read within this call.
            queryInfo = language.up("_query");
            aso connection = language.up("_connection");
            this.x(row);
            string columns = queryInfo.vS("SelectColumns");
            string table = queryInfo.vS("table");
            // A non-empty SOQL pseudo-column value replaces the WHERE, GROUP BY, ORDER BY, LIMIT
            // and OFFSET clauses further down.
            string soql = row.uN("SOQL");
            bool condition;
            // The two inner-join flags are read only for joins. Otherwise they keep their current
            // field values, which start as false.
            this.isJoin = leB.l(queryInfo.vS("isJoin"));
            condition = (this.isJoin == true);
            if ((condition == true)) {
                this.p2cInnerJoin = aBo.P(queryInfo.vS("P2CInnerJoin"), false);
                this.c2pInnerJoin = aBo.P(queryInfo.vS("C2PInnerJoin"), false);
            }
            S.iC("aliasmapping", queryInfo.vS("SFAliasMap"));
            // "*" is expanded to the table's real column list. For joins this throws, because
            // explicit columns are required.
            condition = (columns.Equals("*") == true);
            if ((condition == true)) {
                condition = (this.isJoin == true);
                if ((condition == true)) {
                    throw new aRo("salesforceadops.select:invalid_join", "Invalid join query: You must explicitly specify the columns for a join query.");
                }
                columns = "";
                aso schemaInput = row.ug();
                aBo.lf(connection, schemaInput, false);
                schemaInput.iC("query:table", table);
                schemaInput.iC("connectionobject", connection.vS("connectionobject"));
                // The column list comes from a vG schema request for the same table and
                // connection, the same request aJN uses to find updatable columns.
                aso[] schemaColumns = ((aRI)(row)).gD(((va)(new vG())), schemaInput);
                bool pseudoColumnsEnabled = "*=*".Equals(connection.vS("pseudocolumns"));
                for (int index = 0; (index < schemaColumns.Length); index = (index + 1)) {
                    aso column = schemaColumns[index];
                    string columnName = column.vS("columnName");
                    // With "*=*" set, pseudo columns such as SOQL are left out. For example, Id,
                    // Name and SOQL give "Id, Name". Without "*=*", every returned column is kept.
                    condition = ((pseudoColumnsEnabled 
                                && leB.l(column.vS("IsPseudoColumn"))));
                    if ((condition == false)) {
                        condition = (columns.Length > 0);
                        if ((condition == true)) {
                            columns = (columns + ", ");
                        }
                        columns = (columns + columnName);
                    }
                }
            }
            else {
                // Explicit column lists come from SFFields, not from SelectColumns.
                columns = queryInfo.vS("SFFields");
            }
            condition = (this.isJoin == true);
            if ((condition == true)) {
                S.iC("IsJoin", "true");
                S.iC("IsP2cInnerJoin", (string.Concat(this.p2cInnerJoin)));
                S.iC("IsC2pInnerJoin", (string.Concat(this.c2pInnerJoin)));
                S.iC("JoinTables", queryInfo.vS("SFJoinTables"));
            }
            else {
                S.iC("IsJoin", "false");
            }
            // For example, columns "Id, Name", table "Account", SFCriteria "Name = 'x'" and Limit
            // "10" give "SELECT Id, Name FROM Account WHERE Name = 'x' LIMIT 10". Clauses are
            // always appended in the fixed order WHERE, GROUP BY, ORDER BY, LIMIT, OFFSET.
            string query = ((("SELECT " + columns) 
                        + (" FROM " + table)));
            condition = (((soql != null) 
                        && (soql.Equals("") == false)));
            // The SOQL text is appended as given after the FROM clause. For example, "WHERE Id =
            // 'a'" gives "SELECT ... FROM Account WHERE Id = 'a'".
            if ((condition == true)) {
                query = (query + (" " + soql));
            }
            else {
                string criteria = queryInfo.vS("SFCriteria");
                string orderBy = queryInfo.vS("SFOrderBy");
                string groupBy = queryInfo.vS("GroupBy");
                string limit = queryInfo.vS("Limit");
                string offset = queryInfo.vS("Offset");
                condition = (((criteria != null) 
                            && (criteria.Equals("") == false)));
                if ((condition == true)) {
                    query = (query + (" WHERE " + criteria));
                }
                condition = (((groupBy != null) 
                            && (groupBy.Equals("") == false)));
                if ((condition == true)) {
                    query = (query + (" GROUP BY " + groupBy));
                }
                condition = (((orderBy != null) 
                            && (orderBy.Equals("") == false)));
                if ((condition == true)) {
                    query = (query + (" ORDER BY " + orderBy));
                }
                condition = (((limit != null) 
                            && (limit.Equals("") == false)));
                if ((condition == true)) {
                    query = (query + (" LIMIT " + limit));
                }
                condition = (((offset != null) 
                            && (offset.Equals("") == false)));
                if ((condition == true)) {
                    query = (query + (" OFFSET " + offset));
                }
            }
            // The batch size is fixed at 2000 and is not taken from the connection settings.
            S.iC("batchsize", "2000");
            S.iC("query", query);
            string operation = "salesforceQuery";
            // When the row carries rows@next, that value is sent as querylocator and the operation
            // becomes salesforceQueryMore. The query string is still set as well.
            condition = (row.uN("rows@next") != null);
            if ((condition == true)) {
                S.iC("querylocator", row.uN("rows@next"));
                operation = "salesforceQueryMore";
            }
            ((aRI)(row)).gL(acZ.d(operation), S);
        }
        
        /// <summary>
        /// Set from isJoin on the "_query" object. It decides whether join inputs are sent and
        /// whether "*" is rejected.
        /// </summary>
        private bool isJoin = false;
        
        /// <summary>
        /// Values of P2CInnerJoin and C2PInnerJoin, parsed with a false default and sent as text
        /// only for joins.
        /// </summary>
        private bool p2cInnerJoin = false;
        
        private bool c2pInnerJoin = false;
        
        /// <summary>
        /// The "_query" object from "language.service", holding the columns, table, criteria and
        /// paging values.
        /// </summary>
        private aso queryInfo = null;
    }
    /// <summary>
    /// Connection test. hF runs the same aMM request as aJI through tW, but kS discards every item
    /// and no row is emitted, so the caller can only observe whether tW completes or throws.
    /// </summary>
    internal class aJB : acZ, va, cU {
        public void hF(aRy row) {
            this.x(row);
            P.Clear();
            ((aRI)(row)).tW(((va)(new aMM())), S, ((cU)(this)));
        }
        public string iF() {
            string info = "";
            return info;
        }
        public void kS(aso result) {
        }
    }
    /// <summary>
    /// Updates rows. When usebulkapi is set, hF tries the bulk path T, otherwise the batch path w.
    /// If neither reports that it handled the row, hF builds new: and null: inputs for every
    /// writable column and runs aZs through tW. Results collected by kS are then returned through K
    /// for batches, or through ReturnFirstResult.
    /// </summary>
    internal class aJN : acZ, va, cU {
        public void hF(aRy row) {
            this.x(row);
            aHf language = (aHf)coo.ue("language.service");
            aso connection = language.up("_connection");
            aso query = language.up("_query");
            S.iC("objectname", query.vS("table"));
            bool bulkHandled = false;
            bool batchHandled = false;
            // usebulkapi is parsed with a false default. Exactly one of T or w is called, so at
            // most one of the two flags can become true.
            bool useBulkApi = aBo.P(connection.vS("usebulkapi"), false);
            if ((useBulkApi == true)) {
                bulkHandled = this.T("salesforceUpdateRow", this);
            }
            else {
                batchHandled = this.w("salesforceUpdateRow", this);
            }
            // The per-row path runs only when neither T nor w returned true.
            if ((((bulkHandled == false) 
                        && (batchHandled == false)))) {
                aso schemaInput = row.ug();
                aBo.lf(connection, schemaInput, false);
                schemaInput.iC("query:table", query.vS("table"));
                schemaInput.iC("connectionobject", connection.vS("connectionobject"));
                string nullUpdates = query.vS("NullUpdates");
                // NullUpdates is lowercased so that it compares against the lowercased column
                // names below.
                nullUpdates = nullUpdates.ToLower();
                aso[] schemaColumns = ((aRI)(row)).gD(((va)(new vG())), schemaInput);
                for (int index = 0; (index < schemaColumns.Length); index = (index + 1)) {
                    aso column = schemaColumns[index];
                    // Pseudo columns and read-only columns are never written.
                    bool writable = (((aBo.P(column.vS("IsPseudoColumn"), false) 
                                || aBo.P(column.vS("IsReadOnly"), false)) 
                                == false));
                    if ((writable == true)) {
                        string columnName = column.vS("columnName").ToLower();
                        string dataType = column.vS("int_dstype").ToLower();
                        // A column with a value gets new:<name> holding the formatted value. A
                        // column without a value is written only when NullUpdates names it: for
                        // example "Phone, Fax" becomes "phone, fax", which splits and trims to a
                        // match on phone and sends new:phone "" plus null:phone "true".
                        writable = (coo.uN(columnName) != null);
                        if ((writable == true)) {
                            string value = this.FormatValue(dataType, coo.uN(columnName));
                            S.iC(("new:" + columnName), value);
                        }
                        else {
                            // Each comma-separated name is matched whole, so "name" does not
                            // match a NullUpdates value such as "accountname".
                            writable = System.Array.Exists(nullUpdates.Split(','), n => n.Trim().Equals(columnName));
                            if ((writable == true)) {
                                S.iC(("new:" + columnName), "");
                                S.iC(("null:" + columnName), "true");
                            }
                        }
                    }
                }
                // The record id comes from the row's id value. Only columns that pass the checks
                // above are sent along with it.
                S.iC("id", coo.uN("id"));
                S.iC("connectionobject", aJa.U(row));
                ((aRI)(row)).tW(((va)(new aZs())), S, ((cU)(this)));
            }
            // Batch results are handed to K in full. The bulk and per-row paths report only the
            // first collected result.
            bool returnBatch = (batchHandled == true);
            if ((returnBatch == true)) {
                this.K(P);
            }
            else {
                this.ReturnFirstResult(P);
            }
        }
        /// <summary>
        /// Reformats only non-empty values whose type is exactly xsd:date or xsd:datetime. The
        /// value is parsed with aBt.P and written with acZ.con for datetime or acZ.W for date;
        /// every other value is returned unchanged. The caller lowercases the type, so metadata
        /// such as "xsd:dateTime" still matches.
        /// </summary>
        private string FormatValue(string dataType, string value) {
            string result = value;
            bool skip = ((aBo.iU(value) 
                        || ((dataType.Equals("xsd:date") == false) 
                            && (dataType.Equals("xsd:datetime") == false))));
            if ((skip == false)) {
                aBt date = aBt.P(value, false, true);
                skip = dataType.EndsWith("xsd:datetime");
                if ((skip == true)) {
                    result = date.R(acZ.con);
                }
                else {
                    skip = dataType.EndsWith("xsd:date");
                    if ((skip == true)) {
                        result = date.R(acZ.W);
                    }
                }
            }
            return result;
        }
        public string iF() {
            axx info = new axx();
            info.vo("<rsb:info                     desc=\'Updates an entity or set of entities on a given table.\'>");
            info.vo("<input name=\'*\'               desc=\'Inputs may vary for various operations.\' />");
            info.vo("<output name=\'id\'             desc=\'Id of the updated entity.\' />");
            info.vo("<output name=\'*\'              desc=\'Entities may be returned with additional values.\' />");
            info.vo("</rsb:info>");
            string result = info.ToString();
            return result;
        }
        /// <summary>
        /// Each returned item becomes an aRv through asB.R and is appended to P, which
        /// ReturnFirstResult and K read after the tW call.
        /// </summary>
        public void kS(aso item) {
            aRv result = (((asB)(item)).R());
            this.P.Add(result);
        }
        /// <summary>
        /// Only the first result is used. Its id and sf:success value are written back to the row
        /// and emitted with ui. With no results, nothing is emitted.
        /// </summary>
        private void ReturnFirstResult(aIk results) {
            bool hasResults = (results.l() > 0);
            if ((hasResults == true)) {
                aRv first = (aRv)results.H(0);
                this.coo.gN("id", first.G("id"));
                this.coo.gN("successs", first.G("sf:success"));
                this.coo.ui();
            }
        }
    }
    /// <summary>
    /// Uploads a file as an Attachment record. The body and file name come either straight from
    /// base64data and filename, or from reading fullpath. The content type is chosen from the file
    /// extension, the record is inserted through aMt, and the new sf:id is returned as the row's
    /// id.
    /// </summary>
    internal class aJU : acZ, va, cU {
        public void hF(aRy row) {
            this.x(row);
            // The direct inputs are used only when both base64data and filename are non-empty. If
            // either is missing, fullpath is required and must point to an existing file.
            bool matched = (aBo.iU(row.uN("base64data")) 
                        || aBo.iU(row.uN("filename")));
            string body;
            string fileName;
            if ((matched == false)) {
                body = row.uN("base64data");
                fileName = row.uN("filename");
            }
            else {
                matched = aBo.iU(row.uN("fullpath"));
                if ((matched == true)) {
                    throw new aBy("You must specify either the Base64Data and the FileName or the FullPath to the file.");
                }
                string fullPath = row.uN("fullpath");
                aIx file = new aIx(fullPath);
                matched = file.R();
                if ((matched == false)) {
                    throw new aBy("Could not locate the file specified in the FullPath.");
                }
                matched = aBo.iU(row.uN("filename"));
                if ((matched == true)) {
                    // Without an explicit file name, the name is taken from the text after the
                    // last backslash. "C:\docs\report.pdf" gives "report.pdf", and a path with no
                    // backslash gives an index of -1 + 1 = 0, so the whole path is used.
                    fileName = axt.m(fullPath, (fullPath.LastIndexOf('\\') + 1), fullPath.Length);
                }
                else {
                    fileName = row.uN("filename");
                }
                // The file's bytes are read through aBo.U and encoded by aBo.LE into the same body
                // input that base64data supplies directly.
                byte[] bytes = aBo.U(row, fullPath);
                body = aBo.LE(bytes);
            }
            // The extension is the text after the last dot, lowercased. A name with no dot, such
            // as "README", yields "readme" and falls through to text/plain.
            string extension = axt.m(fileName, (fileName.LastIndexOf('.') + 1), fileName.Length).ToLower();
            // Known extensions map to their MIME types. An empty or unrecognized extension leaves
            // text/plain.
            string contentType = "text/plain";
            matched = aBo.iU(extension);
            if ((matched == false)) {
                matched = extension.ToLower().Equals("xls");
                if ((matched == true)) {
                    contentType = "application/vnd.ms-excel";
                }
                else {
                    matched = extension.ToLower().Equals("xlsx");
                    if ((matched == true)) {
                        contentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                    }
                    else {
                        matched = extension.ToLower().Equals("txt");
                        if ((matched == true)) {
                            contentType = "text/plain";
                        }
                        else {
                            matched = extension.ToLower().Equals("doc");
                            if ((matched == true)) {
                                contentType = "application/msword";
                            }
                            else {
                                matched = extension.ToLower().Equals("docx");
                                if ((matched == true)) {
                                    contentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                                }
                                else {
                                    matched = extension.ToLower().Equals("htm");
                                    if ((matched == true)) {
                                        contentType = "text/html";
                                    }
                                    else {
                                        matched = (extension.ToLower().Equals("html") == true);
                                        if ((matched == true)) {
                                            contentType = "text/html";
                                        }
                                        else {
                                            matched = extension.ToLower().Equals("pdf");
                                            if ((matched == true)) {
                                                contentType = "application/pdf";
                                            }
                                            else {
                                                matched = (extension.ToLower().Equals("ppt") == true);
                                                if ((matched == true)) {
                                                    contentType = "application/vnd.ms-powerpoint";
                                                }
                                                else {
                                                    matched = (extension.ToLower().Equals("pps") == true);
                                                    if ((matched == true)) {
                                                        contentType = "application/vnd.ms-powerpoint";
                                                    }
                                                    else {
                                                        matched = extension.ToLower().Equals("odt");
                                                        if ((matched == true)) {
                                                            contentType = "application/vnd.oasis.opendocument.text";
                                                        }
                                                        else {
                                                            matched = extension.ToLower().Equals("ods");
                                                            if ((matched == true)) {
                                                                contentType = "application/vnd.oasis.opendocument.spreadsheet";
                                                            }
                                                            else {
                                                                matched = extension.ToLower().Equals("rtf");
                                                                if ((matched == true)) {
                                                                    contentType = "application/rtf";
                                                                }
                                                                else {
                                                                    matched = extension.ToLower().Equals("csv");
                                                                    if ((matched == true)) {
                                                                        contentType = "text/csv";
                                                                    }
                                                                    else {
                                                                        matched = extension.ToLower().Equals("tsv");
                                                                        if ((matched == true)) {
                                                                            contentType = "text/tab-separated-values";
                                                                        }
                                                                        else {
                                                                            matched = (extension.ToLower().Equals("tab") == true);
                                                                            if ((matched == true)) {
                                                                                contentType = "text/tab-separated-values";
                                                                            }
                                                                            else {
                                                                                matched = extension.ToLower().Equals("sxw");
                                                                                if ((matched == true)) {
                                                                                    contentType = "application/vnd.sun.xml.writer";
                                                                                }
                                                                                else {
                                                                                    contentType = "text/plain";
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else {
                contentType = "text/plain";
            }
            // After getting all the variables we need, we first insert the attachment record
            S.iC("objectname", "Attachment");
            // The attachment is linked to the record named by objectid. Every new: value is paired
            // with a datatype: entry of String.
            S.iC("new:parentid", row.uN("objectid"));
            S.iC("datatype:parentid", "String");
            S.iC("new:name", fileName);
            S.iC("datatype:name", "String");
            S.iC("new:body", body);
            S.iC("datatype:body", "String");
            S.iC("new:contenttype", contentType);
            S.iC("datatype:contenttype", "String");
            ((aRI)(row)).tW(((va)(new aMt())), S, ((cU)(this)));
            // The first collected result supplies the new record's sf:id. P is cleared afterwards
            // so that later calls on this instance start with an empty list.
            aRv inserted = ((aRv)(this.P.K(0)));
            row.gN("id", inserted.G("sf:id"));
            row.ui();
            this.P.Clear();
        }
        /// <summary>
        /// Collects each insert result into P as an aRv so that hF can read the first one after tW
        /// returns.
        /// </summary>
        public void kS(aso item) {
            aRv result = (((asB)(item)).R());
            P.Add(result);
        }
        /// <summary>
        /// Builds an rsb:info descriptor with axx.vo in the same shape as aJI and returns its text.
        /// </summary>
        public string iF() {
            axx info = new axx();
            info.vo("<rsb:info                     desc=\'Perform a TwitterOps operation.\'>");
            info.vo("<input name=\'*\'               desc=\'Inputs may vary for various operations.\' />");
            info.vo("<output name=\'id\'             desc=\'Id of the returned entity.\' />");
            info.vo("<output name=\'*\'              desc=\'Entities may be returned with many values.\' />");
            info.vo("</rsb:info>");
            string result = info.ToString();
            return result;
        }
    }
    /// <summary>
    /// Static tables used by the handlers. The static constructor runs once before any static
    /// member is first used. It fills T and S, maps operation keys to handler types in Q, adds
    /// settings lines to cos, and registers aJv and the SOQL functions.
    /// </summary>
    internal class aJQ {
        static aJQ() {
            b = false;
            c = true;
            // Aggregate function names. Each one is also registered below as an aJD whose
            // useExpressionName is true.
            T = new string[] {
                    "SUM",
                    "COUNT",
                    "AVG",
                    "MIN",
                    "MAX",
                    "COUNT_DISTINCT"};
            S = new string[] {
                    "CreateReportSchema.RSB"};
            Q = new aIv<string, System.Type>();
            cor = null;
            cos = new JH();
            cos.E("IsJoinSupport=true");
            cos.E("IsBulkModeSupport=true");
            cos.E("UndocumentedProperties=AccessToken");
            cos.E("PseudoColumns=SOQL,ExternalIdColumn,Type,SFRealtionshipType");
            cos.E("UseOAuth=*");
            cos.E("XAuthProperties=User,Password");
            cos.E("UseOAuthForSchemaQuery=true");
            // Each cos.E call adds one Key=Value line. ReplicationMinFunction names MINDATE, which
            // is registered below as an aJD returning datetime.
            cos.E("ReplicationTimeCheckColumn=SystemModstamp,LastModifiedDate,CreatedDate,LoginTime");
            cos.E("ReplicationSupportDeleted=true");
            cos.E("ReplicationSkipGetDeleted=CaseStatus,ChatterActivity,CollaborationGroup,CollaborationGroupMember,Community,ContentDocument,ContentVersion,ContractStatus,Dashboard,LeadStatus,NewsFeed,OpportunityStage,PartnerRole,ProcessInstance,ProcessInstanceStep,ProcessInstanceWorkitem,SolutionStatus,TaskPriority,TaskStatus,UserLicense");
            cos.E("ReplicationMinFunction=MINDATE");
            MD.G(new aJv());
            // Keys are full upper-case operation names, each mapped to the handler type that
            // serves it. The last entry uses a different key prefix and maps to aZc.
            Q.U("MELMETRO.SALESFORCEADOOPS.EXECUTEOPERATION", typeof(aJt));
            Q.U("MELMETRO.SALESFORCEADOOPS.CREATESCHEMA", typeof(aJf));
            Q.U("MELMETRO.SALESFORCEADOOPS.LISTCOLUMNS", typeof(aJy));
            Q.U("MELMETRO.SALESFORCEADOOPS.TESTCONNECTION", typeof(aJB));
            Q.U("MELMETRO.SALESFORCEADOOPS.SELECT", typeof(aJo));
            Q.U("MELMETRO.SALESFORCEADOOPS.ADD", typeof(aJe));
            Q.U("MELMETRO.SALESFORCEADOOPS.UPDATE", typeof(aJN));
            Q.U("MELMETRO.SALESFORCEADOOPS.GETDELETED", typeof(aJs));
            Q.U("MELMETRO.SALESFORCEADOOPS.DELETE", typeof(aJW));
            Q.U("MELMETRO.SALESFORCEADOOPS.LISTTABLES", typeof(aJI));
            Q.U("MELMETRO.SALESFORCEADOOPS.UPLOADATTACHMENT", typeof(aJU));
            Q.U("MELMETRO.SALESFORCEADOOPS.CREATEREPORTSCHEMA", typeof(aJG));
            Q.U("MELMETRO.SALESFORCEOPS.CLOSEHTTPCONNECTION", typeof(aZc));
            // The aJD arguments are the name, the return type, a minimum and maximum argument
            // count of 1, and useExpressionName. CONVERTCURRENCY is the only function registered
            // with false.
            JN.s(new aJD("CONVERTCURRENCY", "double", 1, 1, false));
            JN.s(new aJD("CALENDAR_MONTH", "int", 1, 1, true));
            JN.s(new aJD("CALENDAR_QUARTER", "int", 1, 1, true));
            JN.s(new aJD("CALENDAR_YEAR", "int", 1, 1, true));
            JN.s(new aJD("DAY_IN_MONTH", "int", 1, 1, true));
            JN.s(new aJD("DAY_IN_WEEK", "int", 1, 1, true));
            JN.s(new aJD("DAY_IN_YEAR", "int", 1, 1, true));
            JN.s(new aJD("DAY_ONLY", "int", 1, 1, true));
            JN.s(new aJD("FISCAL_MONTH", "int", 1, 1, true));
            JN.s(new aJD("FISCAL_QUARTER", "int", 1, 1, true));
            JN.s(new aJD("FISCAL_YEAR", "int", 1, 1, true));
            JN.s(new aJD("HOUR_IN_DAY", "int", 1, 1, true));
            JN.s(new aJD("WEEK_IN_MONTH", "int", 1, 1, true));
            JN.s(new aJD("WEEK_IN_YEAR", "int", 1, 1, true));
            JN.s(new aJD("SUM", "double", 1, 1, true));
            JN.s(new aJD("AVG", "double", 1, 1, true));
            JN.s(new aJD("MIN", "double", 1, 1, true));
            JN.s(new aJD("MINDATE", "datetime", 1, 1, true));
            JN.s(new aJD("MAX", "double", 1, 1, true));
            JN.s(new aJD("COUNT", "int", 1, 1, true));
            JN.s(new aJD("COUNT_DISTINCT", "int", 1, 1, true));
        }
        public static bool b;
        
        public static bool c;
        
        public static string[] T;
        
        public static string[] S;
        
        public static aIv<string, System.Type> Q;
        
        /// <summary>
        /// Set to null by the static constructor, while Q is given an empty map.
        /// </summary>
        public static aIv<string, System.Type> cor;
        
        public static JH cos;
    }
    /// <summary>
    /// A SOQL function descriptor whose N reads the function's result from a returned row. hQ
    /// always returns true, and hC reports useExpressionName.
    /// </summary>
    sealed internal class aJD : JU {
        public aJD(string name, string returnType, int minArgs, int maxArgs, bool useExpressionName) : 
                base(name, returnType, minArgs, maxArgs) {
            this.useExpressionName = useExpressionName;
            this.functionName = name;
        }
        private bool useExpressionName;
        
        private string functionName;
        
        /// <summary>
        /// The key is chosen by case. With useExpressionName set, it is cf.R(function) lowercased.
        /// For CONVERTCURRENCY, it is the lowercased N of the first argument's P, so the value is
        /// read under the wrapped column's name. Otherwise it is function.C lowercased.
        /// </summary>
        public override string N(aso row, ZM function, string[] columns, string[] aliases) {
            string key;
            string value;
            bool condition = this.useExpressionName;
            if ((condition == true)) {
                key = cf.R(function).ToLower();
                value = row.vS(key);
            }
            else {
                condition = this.functionName.Equals("CONVERTCURRENCY");
                if ((condition == true)) {
                    value = row.vS(((Zk)(function.D.H(0))).P.N.ToLower());
                }
                else {
                    value = row.vS(function.C.ToLower());
                }
            }
            return value;
        }
        public override bool hQ() {
            bool result = true;
            return result;
        }
        public override bool hC() {
            bool result = this.useExpressionName;
            return result;
        }
    }
}
