/*
 * Writes column metadata rows for one NetSuite table. FE first starts the metadata file. If an
 * internal rsd exists for the table, ReadKeys pages through a SELECT * query only to capture the
 * key set of the first returned row, and the rsd's column entries are then written through w,
 * filtered by that key set. Afterwards, depending on the custom field type found in the rsd, FE
 * writes standard columns, pages a SuiteQL customfield query, or reads the SOAP customization list
 * through u. GT receives every returned row, and the readingKeys and fromCustomizationList flags
 * decide whether the row supplies keys or describes a column; uniqueNames, tableName and
 * recordTypeToCheck are shared across these steps.
 */
namespace dno230Y
{
    using System;

    /// <summary>
    /// A connector version of IAGetSchemaData.
    /// </summary>
    internal class qLn : qmf, Vc, Aey, Ato
    {
        /// <summary>
        /// Are the custom fields read from the customization list?
        /// </summary>
        bool fromCustomizationList = false;
        /// <summary>
        /// Are the field names used instead of labels?
        /// </summary>
        bool useNames = true;
        /// <summary>
        /// Are the keys of the table being read?
        /// </summary>
        bool readingKeys = false;
        /// <summary>
        /// The columns present in the table.
        /// </summary>
        qqe keyindex = null;
        /// <summary>
        /// Used when labels are used to track unique names.
        /// </summary>
        hXJ<string, string> uniqueNames = new hXJ<string, string>();
        /// <summary>
        /// The record index.
        /// </summary>
        int offset = 0;

        /// <summary>
        /// Column under which c stores a custom field's scriptid, and only when columns are named
        /// by labels.
        /// </summary>
        public static string T = "other:internalid";

        /// <summary>
        /// NetSuite doesn't return metadata.
        /// </summary>
        public string GD()
        {
            string str = "";
            return str;
        }

        /// <summary>
        /// Get the schema results.
        /// </summary>
        protected override void TE(hKf query)
        {
        }

        /// <summary>
        /// Get schema data for tables, and create file when complete.
        /// </summary>
        public void FE(hKf query)
        {
            // initialize the metadata file
            J(query);

            string fieldtype = null;
            string recordtype = null;
            // Only a non-empty access token secret enables the customization list lookup for
            // ENTITY and EVENT field types further down.
            bool useauthtype = !wn.sT(this.N.oG("oauthaccesstokensecret"));
            bool getstandardfields = this.N.iA(qyP.dkx, true);
            KK lib;

            // By De Morgan this is true only when the qyP.aD option is false and LabelBypass is
            // true; in that one case columns are named by labels.
            if (!((base.N.iA(qyP.aD, true)) || !base.N.iA("LabelBypass", false)))
            {
                useNames = false;
            }

            // get the internal record information for the rsd file
            try
            {
                lib = new KK(base.N, null);
                object rsd = lib.l(query.wm("tablename") + "_internal.rsd");

                // A missing rsd skips both key reading and rsd columns, and fieldtype stays null
                // so the accessor branch below runs.
                if (rsd != null)
                {
                    // Must run before the entry loop, because the loop filters columns by the
                    // keyindex that ReadKeys fills.
                    ReadKeys(query);
                    AXI<qeR> res = lib.s(lib.l(query.wm("tablename") + "_internal.rsd"));
                    foreach (qeR entry in res)
                    {
                        // An entry with other:isinternal set describes the record rather than a
                        // column, and it supplies fieldtype, recordtype and tableName for the
                        // later steps.
                        if (!wn.sT(entry.jQ("other:isinternal")))
                        {
                            fieldtype = entry.jQ("other:customfieldtype");
                            recordtype = entry.jQ("other:recordtype");
                            tableName = entry.jQ("info:name");
                            // These three tables are matched through a different appliesto field
                            // in GT; for example calendarevent is checked as appliestoevent.
                            if (tableName.Equals("calendarevent"))
                            {
                                recordTypeToCheck = "event";
                            }
                            else if (tableName.Equals("supportcase"))
                            {
                                recordTypeToCheck = "case";
                            }
                            else if (tableName.Equals("searchcampaign"))
                            {
                                recordTypeToCheck = "campaign";
                            }
                            else
                            {
                                recordTypeToCheck = tableName;
                            }
                        }
                        else
                        {
                            // only columns with a datatype
                            if (!wn.sT(entry.jQ("info:datatype")))
                            {
                                string colname = entry.jQ("info:name");

                                // With no keyindex, for example when ReadKeys read no rows or
                                // failed, every typed column is kept; otherwise only columns whose
                                // lowercased name is a key of the first data row are kept.
                                if (keyindex == null || keyindex.ContainsKey(colname.ToLower()))
                                {
                                    // skip amount with tran lines
                                    if (this.N.im(qyP.aa, 1000) == 0 && wn.er(colname, "amountlinked") && wn.er(tableName, "transactionLine"))
                                    {
                                        // Applies only when the qyP.aa row option is 0, which also
                                        // leaves keyindex null.
                                        continue;
                                    }
                                    // rsd columns go through w, which takes scale, precision and
                                    // size straight from the rsd entry.
                                    this.w(tableName, entry.jQ("info:name"),
                                        entry.jQ("info:description"), entry.jQ("other:internaltype"), entry.jQ("info:datatype"),
                                        entry.jQ("info:scale"), entry.jQ("info:precision"), entry.jQ("info:columnsize"),
                                        wn.ee(entry.jQ("info:iskey"), false));
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }

            // should the standard fields be included
            string reqstring = "";
            bool getStandardFields = false;
            // An empty fieldtype means no record entry was read, so the table is resolved through
            // the accessor and custom fields are filtered by recordtype equal to the table's
            // internalid from the qLb.x column.
            if (wn.sT(fieldtype))
            {
                hem accessor = yX.O((cq)this.N, query.wm("tablename"), true);
                string indicator = accessor.hL(qLb.N);
                tableName = accessor.u();
                reqstring = "{\"q\":" + wn.Uf("SELECT fieldvaluetype, name, scriptid FROM customfield WHERE isstored='T' AND recordtype=" + accessor.hL(qLb.x)) + "}";

                // When wn.tN matches customlist against the scriptid in qLb.N, only the list
                // columns from v are written and no SuiteQL request is sent; any other table gets
                // the record columns from a followed by the customfield query.
                if (wn.tN(indicator, "customlist", true))
                {
                    v(tableName);
                    getStandardFields = true;
                }
                else
                {
                    a(tableName);
                }
            }
            else if (!getstandardfields)
            {
                // With standard fields turned off, a table that has a field type keeps only its
                // rsd columns.
                return;
            }
            else if (fieldtype.Equals("ENTITY") || fieldtype.Equals("EVENT"))
            {
                // ENTITY and EVENT fields come from the customization list instead of SuiteQL, and
                // without a token secret none are added.
                if (useauthtype)
                {
                    u(fieldtype);
                }
                return;
            }
            else
            {
                // recordtype is appended only when the rsd supplied one, and it is written without
                // quotes.
                reqstring = "{\"q\":" + wn.Uf("SELECT fieldvaluetype, name, scriptid FROM customfield WHERE isstored='T' AND fieldtype='" + fieldtype + "'" + (wn.sT(recordtype) ? "" : " AND recordtype=" + recordtype)) + "}";
            }

            // get the custom columns with the SuiteQL
            if (!getStandardFields)
            {
                qLX.Y(dhh, N, reqstring);
                // The page size is forced into 1 to 1000; for example 0 or 5000 both become 1000.
                pageSize = N.im(qyP.j, 1000);
                if (pageSize <= 0 || pageSize > 1000)
                {
                    pageSize = 1000;
                }
                int qoffset = 0;
                bool run = true;
                // The offset grows by one page per request, and the loop stops once qLw's W() is
                // false or its f() is not positive.
                while (run)
                {
                    dhh.PP("url", qLX.X(N.oG(qyP.T), pageSize, qoffset));
                    qLw q = new qLw();
                    // Passing this as the handler sends each customfield row to GT while
                    // readingKeys is false.
                    d(q, query, dhh, this);
                    if (q.W() && q.f() > 0)
                    {
                        qoffset += pageSize;
                    }
                    else
                    {
                        run = false;
                    }
                }
            }
        }

        /// <summary>
        /// Read the columns present in the table.
        /// </summary>
        void ReadKeys(hKf query)
        {
            cq test = (cq)query.jU("connection");
            // Asc is built with this instance, and each loop turn below calls its PK and then
            // counts its collected exceptions.
            this.nextProcessor = new Asc(test, this);

            // The row budget comes from qyP.aa, default 1000, and is capped at 100000.
            this.remainingRows = this.N.im(qyP.aa, 1000);
            this.pageProcessor = new qLw();
            if (this.remainingRows > 100000)
            {
                this.remainingRows = 100000;
            }

            string postString = null;
            postString = "{\"q\":" + wn.Uf("SELECT * FROM " + query.wm("tablename")) + " }";
            qLX.Y(dhh, this.N, postString);
            // The page size is the smaller of the option and the budget, then forced into 1 to
            // 1000; for example option 1000 with budget 250 gives 250.
            pageSize = this.N.im(qyP.j, 1000);
            if (pageSize > this.remainingRows)
            {
                pageSize = this.remainingRows;
            }
            if (pageSize <= 0 || pageSize > 1000)
            {
                pageSize = 1000;
            }
            try
            {
                dhh.PP("url", qLX.X(this.N.oG(qyP.T), 1000, 0));
                // While set, GT only captures the row's keys and writes no columns.
                this.readingKeys = true;
                while (this.remainingRows > 0)
                {
                    dhh.PP("url", qLX.X(this.N.oG(qyP.T), pageSize, this.offset));
                    if (this.keyindex != null)
                    {
                        // Once captured, keyindex is also handed to the query under the name
                        // keyindex.
                        query.Nj("keyindex", this.keyindex);
                    }

                    try
                    {
                        this.nextProcessor.PK();
                        AXI<GI> exceptions = this.nextProcessor.p();

                        // Reading stops when the exception count equals the qyP.af option, default
                        // 4.
                        if (exceptions.hw() == this.N.im(qyP.af, 4))
                        {
                            break;
                        }
                    }
                    catch (GI e)
                    {
                        throw new GJ(wn.gC(e));
                    }
                    catch (System.Exception e)
                    {
                        throw new GJ(e);
                    }
                }
            }
            catch (System.Exception)
            {
            }
            // Reset after every outcome, because the outer catch swallows errors and later GT rows
            // must be treated as column rows.
            this.readingKeys = false;
        }


        /// <summary>
        /// Add all the columns that represent the standard fields for a record.
        /// </summary>
        public void a(string h)
        {
            // Standard record columns; only id is marked as a key.
            c(h, "externalid", "The external id of the record.", "string", false, null);
            this.c(h, "id", "The id of the record.", "Integer Number", true, null);
            c(h, "name", "Name of the record.", "string", false, null);
            c(h, "created", "The created date.", "Date/Time", false, null);
            c(h, "lastmodified", "The last modified date.", "Date/Time", false, null);
            c(h, "isinactive", "Indicates if the record is inactive.", "Check Box", false, null);
            c(h, "owner", "The owner id of the record.", "Integer Number", false, null);
        }

        /// <summary>
        /// Add all the columns that represent the standard fields for a metadata type.
        /// </summary>
        public void v(string h)
        {
            // Custom list columns; both externalid and id are marked as keys.
            c(h, "externalid", "The external id of the record.", "string", true, null);
            c(h, "id", "The id of the record.", "Integer Number", true, null);
            c(h, "isinactive", "Indicates if the record is inactive.", "Check Box", false, null);
            c(h, "name", "Name of the record.", "string", false, null);
            c(h, "recordid", "The owner id of the record.", "Integer Number", false, null);
            c(h, "scriptid", "The script id of the record.", "string", false, null);
        }

        /// <summary>
        /// Add a column to the metadata file.
        /// </summary>
        public void c(string h, string i, string j, string o, bool r, string x)
        {
            // skip lists that aren't supported
            if (wn.er("Document", o) || wn.er("_document", o) ||
                wn.er("Help", o) || wn.er("_help", o) ||
                wn.er("Image", o) || wn.er("_image", o) ||
                wn.er("Inline HTML", o) || wn.er("_inlineHTML", o) ||
                wn.er("Long Text", o) || wn.er("_longText", o) ||
                wn.er("Password", o) || wn.er("_password", o) ||
                wn.er("Rich Text", o) || wn.er("_richText", o) ||
                wn.er("Time Of Day", o) || wn.er("_timeOfDay", o)
            )
            {
                // Skipped types write no row and reserve nothing in uniqueNames.
                return;
            }

            // possibly store label in a map
            if (!useNames && wn.sT(x))
            {
                // Without a scriptid, the name itself is reserved in lowercase so that later
                // labels avoid it.
                uniqueNames.H(i.ToLower(), "");
            }
            else if (!useNames)
            {
                // In label mode the label becomes the column name, made unique by qLX.g; for
                // example, after "name" is reserved, a field labelled "Name" becomes "Name2".
                i = qLX.g(uniqueNames, j);
            }

            // store the column
            string systemdatabtype = M(o);
            base.c.NB("BaseCatalogName", this.N.oc());
            base.c.NB("BaseSchemaName", this.N.oD());
            base.c.NB("IsKey", r ? "true" : "false");
            base.c.NB("TableName", h);
            base.c.NB("ColumnName", i);
            if (!useNames && !wn.sT(x))
            {
                base.c.NB(T, x);
            }
            base.c.NB("Description", j);
            base.c.NB("SystemDataType", systemdatabtype);
            // Currency gets 17 and 5, and Decimal Number gets 20 and 9; both map to decimal in M,
            // so the defaults below can replace these values.
            if (wn.er("Currency", o))
            {
                base.c.NB("NumericPrecision", "17");
                base.c.NB("NumericScale", "5");
            }
            else if (wn.er("Decimal Number", o))
            {
                base.c.NB("NumericPrecision", "20");
                base.c.NB("NumericScale", "9");
            }

            if (wn.er(systemdatabtype, "decimal"))
            {
                if (!wn.sT(this.N.oG("DefaultDecimalPrecision")))
                {
                    base.c.NB("NumericPrecision", this.N.oG("DefaultDecimalPrecision"));
                }
                if (!wn.sT(this.N.oG("DefaultDecimalScale")))
                {
                    base.c.NB("NumericScale", this.N.oG("DefaultDecimalScale"));
                }
            }

            // Called once for each written column, after all of its fields are set.
            base.c.yK();
        }

        /// <summary>
        /// Add a column to the metadata file.
        /// </summary>
        public void w(string h, string i, string j, string o, string r, string x, string z, string aa, bool ab)
        {
            // possibly store label in a map
            if (!useNames)
            {
                // rsd column names are reserved in lowercase so that custom field labels written
                // later through c cannot reuse them.
                uniqueNames.H(i.ToLower(), "");
            }

            // store the column
            base.c.NB("BaseCatalogName", base.N.oc());
            base.c.NB("BaseSchemaName", base.N.oD());
            base.c.NB("IsKey", ab ? "true" : "false");
            base.c.NB("TableName", h);
            base.c.NB("ColumnName", i);
            base.c.NB("Description", j);
            base.c.NB("SystemDataType", r);
            if (!wn.sT(x))
            {
                base.c.NB("NumericScale", x);
            }
            if (!wn.sT(z))
            {
                base.c.NB("NumericPrecision", z);
            }
            // The Decimal Number defaults apply only when the rsd gives no column size, and they
            // then overwrite any scale or precision set above.
            if (!wn.sT(aa))
            {
                base.c.NB("ColumnSize", aa);
            }
            else if (wn.er("Decimal Number", o))
            {
                base.c.NB("NumericPrecision", "20");
                base.c.NB("NumericScale", "9");
            }

            // An internal type of datetime replaces the SystemDataType taken from r.
            if (wn.er("datetime", o))
            {
                base.c.NB("SystemDataType", o);
            }

            if (wn.er(r, "decimal"))
            {
                if (!wn.sT(base.N.oG("DefaultDecimalPrecision")))
                {
                    base.c.NB("NumericPrecision", base.N.oG("DefaultDecimalPrecision"));
                }
                if (!wn.sT(base.N.oG("DefaultDecimalScale")))
                {
                    base.c.NB("NumericScale", base.N.oG("DefaultDecimalScale"));
                }
            }

            base.c.yK();
        }

        /// <summary>
        /// Process a record.
        /// </summary>
        public void GT(qeR qu)
        {
            if (this.readingKeys)
            {
                if (this.keyindex == null)
                {
                    // Only the first row's keys are kept, and later rows in key mode are ignored.
                    this.keyindex = (qqe)qu.yE();
                }
            }
            else
            {
                if (!this.fromCustomizationList)
                {
                    // For SuiteQL customfield rows, the lowercased scriptid is the column name,
                    // name is the label and fieldvaluetype is the type.
                    this.c(this.tableName, qu.jQ("scriptid").ToLower(), qu.jQ("name"), qu.jQ("fieldvaluetype"), false, qu.jQ("scriptid"));
                }
                else if (wn.ee(qu.jQ("appliesto" + this.recordTypeToCheck), false))
                {
                    if (wn.ee(qu.jQ("storevalue"), false))
                    {
                        this.c(this.tableName, qu.jQ("scriptid").ToLower(), qu.jQ("label"), qu.jQ("fieldtype"), false, qu.jQ("scriptid"));
                    }
                }
            }
        }

        /// <summary>
        /// Convert the NetSuite return datatype to a SQL Connect datatype.
        /// </summary>
        public string M(string h)
        {
            // Display names and underscore forms map alike, and any type not listed stays string.
            string datatype = "string";
            if (wn.er(h, "Check Box") || wn.er(h, "_checkBox"))
            {
                datatype = "boolean";
            }
            else if (wn.er(h, "Currency") || wn.er(h, "_currency") || wn.er(h, "Decimal Number") || wn.er(h, "_decimalNumber"))
            {
                datatype = "decimal";
            }
            else if (wn.er(h, "Date") || wn.er(h, "_date"))
            {
                datatype = "date";
            }
            else if (wn.er(h, "Integer Number") || wn.er(h, "_integerNumber") || wn.er(h, "List/Record") || wn.er(h, "_listRecord"))
            {
                datatype = "long";
            }
            else if (wn.er(h, "Percent") || wn.er(h, "_percent"))
            {
                datatype = "double";
            }
            else if (wn.er(h, "Date/Time") || wn.er(h, "_datetime"))
            {
                datatype = "datetime";
            }

            return datatype;
        }

        /// <summary>
        /// Handle entity and event.
        /// </summary>
        public void u(string h)
        {
            // Any type other than ENTITY, which in practice is EVENT, uses crmCustomField.
            if (h.Equals("ENTITY"))
            {
                h = "entityCustomField";
            }
            else
            {
                h = "crmCustomField";
            }
            string def = this.N.oG(qyP.T);
            if (!wn.sT(def))
            {
                // The account id is lowercased and its underscores become hyphens, as in qLX.X, to
                // form the host.
                def = def.ToLower().Replace('_', '-');
            }
            // Makes GT read the label and fieldtype fields of customization list rows.
            this.fromCustomizationList = true;
            dhh.PP("customizationtype", h);
            dhh.PP("includeinactives", "false");
            dhh.PP("webservicesurl", "https://" + def + ".suitetalk.api.netsuite.com");
            d((Vc)new quL(), base.c, dhh, this);
        }

        /// <summary>
        /// Prepare the next call to NetSuite.
        /// </summary>
        public void PK()
        {
            // Each call runs one page with this as the handler; a page with rows moves the offset
            // forward and reduces the budget by pageSize, for example 2500 becomes 1500, then 500,
            // then -500, which ends the loop.
            d((Vc)this.pageProcessor, base.c, dhh, (Aey)this);
            if (this.pageProcessor.W() && this.pageProcessor.f() > 0)
            {
                this.offset += pageSize;
                remainingRows -= pageSize;
            }
            else
            {
                // An empty or failed page ends ReadKeys' loop at once.
                this.remainingRows = 0;
            }
        }

        /// <summary>
        /// NextProcessor Export Method - NetSuite doesn't support labels.
        /// </summary>
        public AXI<qeR> Pc()
        {
            // Always returns null.
            AXI<qeR> res = null;
            return res;
        }

        /// <summary>
        /// The table the columns belong to.
        /// </summary>
        string tableName = null;
        /// <summary>
        /// The record type checked in the appliesto fields.
        /// </summary>
        string recordTypeToCheck = null;
        /// <summary>
        /// The rows left to read.
        /// </summary>
        int remainingRows;
        /// <summary>
        /// The rows read per request.
        /// </summary>
        int pageSize;
        /// <summary>
        /// Drives the paged requests.
        /// </summary>
        Asc nextProcessor;
        /// <summary>
        /// Handles a page of rows.
        /// </summary>
        qLw pageProcessor;
    }
}
