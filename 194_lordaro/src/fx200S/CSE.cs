/*
 * Builds the table list for Excel workbooks. QQ gathers workbook rows, either straight from the
 * comma-separated WorkBookID property or by paging a search for .xlsx items, and on a second pass
 * from the shared-with-me listing. It then requests each workbook's worksheets and turns every
 * worksheet into a WorksheetInfo. GetAllTable writes the DefineTables entries first and then one
 * table per worksheet, and each row goes out through SetBufer. Paging state lives in BasepathCur,
 * Basepath, has_nextlink and RESULTINT: uA fills them and RetrieveWorkbooks drains them.
 */
using System;

namespace fx200S
{
    /// <summary>
    /// Executes getting TABLES.
    /// </summary>
    internal class CSE : CSd, EF, FS
    {
        /// <summary>
        /// Next-page link captured by uA. RetrieveWorkbooks uses it as the URL of the next request.
        /// </summary>
        private string BasepathCur;
        private string Baseon;
        private string Schema;
        /// <summary>
        /// Rows received through uA across every page of one RetrieveWorkbooks call. That call
        /// replaces this list at its start, so the owned pass and the shared pass each start from
        /// an empty list.
        /// </summary>
        private dKw<djC> RESULTINT = new dKw<djC>();
        private dKb tableNames = new dKb();
        /// <summary>
        /// Link of the page most recently requested. It is compared with BasepathCur so that the
        /// same page is never requested twice in a row.
        /// </summary>
        private string Basepath = "";
        /// <summary>
        /// Lets uA record only the first nextLink it sees. RetrieveWorkbooks sets it back to true
        /// before each further page.
        /// </summary>
        private bool has_nextlink = true;

        public string Ql()
        {
            string link = null;
            return link;
        }

        public void QQ(dmn connection)
        {
            // When bS.Xr rejects the connection, nothing is requested and no table rows are
            // produced.
            if (bS.Xr(connection))
            {
                c(connection);
                Baseon = csz.md();
                Schema = csz.mp();
                e.dy("requesttype", "GET");
                // Name of the field that holds a workbook's item id. It changes to "remoteItem_id"
                // for shared rows that carry a remote drive id.
                string ff = "id";
                // The first workbook pass searches for .xlsx items under the ctc root. This URL is
                // used only when GetWorkbooks has to page the service.
                e.dy("url", CSX.O + ctc + "/root/search(q='.xlsx')");
                e.dy("repeatElementXPath", "/json/value");

                //Check property.
                bool UseSimpleName = lQ.e(csz.mQ("UseSimpleNames"), false);

                //Create Files.
                dXE<string, TableDefinition> defines = GetReDefineTables();
                dKw<djC> wsmeta = new dKw<djC>();
                GetWorkbooks(wsmeta, false);
                // The shared pass runs only when ctk is true and WorkBookID passes lQ.my. That is
                // the same test under which GetWorkbooks took the RetrieveWorkbooks branch, so IDs
                // listed in WorkBookID are never added twice.
                if (ctk && lQ.my(csz.mQ("WorkBookID")))
                {
                    e.dy("url", CSX.O + "me/drive/sharedWithMe");
                    GetWorkbooks(wsmeta, true);
                }

                dKw<WorksheetInfo> schemaResult = new dKw<WorksheetInfo>();
                CSZ jron = new CSZ();
                foreach (djC row in wsmeta)
                {
                    e.dy("repeatElementXPath", "/json/value");
                    string driveid = null;
                    //We have to set shared root itelmid.
                    if (ctk)
                    {
                        // For shared rows with a remote drive id, the worksheets request goes to
                        // that drive through b(driveid) and uses remoteItem_id. Other rows keep a
                        // null drive id and use "id".
                        if (row.KJ("remoteItem_parentReference_driveId") != null)
                        {
                            driveid = row.KJ("remoteItem_parentReference_driveId");
                            ff = "remoteItem_id";
                        }
                        else
                        {
                            ff = "id";
                        }

                    }

                    // Example: item id ABC gives b(driveid) + "/items/ABC/workbook/worksheets".
                    e.dy("url", b(driveid) + "/items/" + row.KJ(ff) + "/workbook/worksheets");
                    djC[] results;
                    try
                    {
                        results = csx.uZ(jron, e);
                    }
                    catch (Exception ex)
                    {
                        string msg = lQ.WO(ex);
                        // A failing workbook is skipped only when jron.cqn is set and one of two
                        // cases holds. Either cqn.a() is 501 and lQ.FJ matches
                        // "NotSupportedFileFormat", or lQ.FJ matches "workbook cannot be opened",
                        // "gateway timeout" or "service unavailable". Any other failure raises wG
                        // with code 500, and the message gets the row's "id" value appended.
                        if (jron.cqn != null && ((jron.cqn.a() == 501 && lQ.FJ(msg, "NotSupportedFileFormat", true)) ||
                            lQ.FJ(msg, "workbook cannot be opened", true) || lQ.FJ(msg, "gateway timeout", true) || lQ.FJ(msg, "service unavailable", true)))
                        {
                            continue;
                        }
                        throw new wG("500", msg + " WorksheetId:" + row.KJ("id"));

                    }
                    foreach (djC result in results)
                    {
                        //Schema Files
                        WorksheetInfo schema = new WorksheetInfo();
                        schema.RowKey = row.KJ(ff);
                        schema.FileName = lQ.Fh(row.KJ("name"), ".xlsx", "");
                        schema.WorksheetName = result.KJ("name");
                        // Braces in the worksheet id are percent-encoded so the id can sit in a
                        // URL path. For example, "{A1}" becomes "%7BA1%7D".
                        schema.WorksheetId = result.KJ("id").Replace("{", "%7B").Replace("}", "%7D");
                        schema.DriveId = driveid;
                        schemaResult.Add(schema);
                    }
                }
                // UseSimpleName is passed through as has_def and reaches G in SetBufer with every
                // table name.
                GetAllTable(UseSimpleName, schemaResult, defines);

            }
        }

        /// <summary>
        /// Checking Workbook option.
        /// </summary>
        /// <param name="wsmeta"></param>
        /// <param name="shared"></param>
        private void GetWorkbooks(dKw<djC> wsmeta, bool shared)
        {
            // When WorkBookID fails the lQ.my test, each value from splitting it on "," becomes a
            // row whose id and name are both that value, and no request is sent.
            if (!lQ.my(csz.mQ("WorkBookID")))
            {
                string[] names = lQ.xB(csz.mQ("WorkBookID"), ",");
                foreach (string name in names)
                {
                    //Set the logical name/id to wbook list
                    djC wbook = csx.wd();
                    wbook.dy("id", name);
                    wbook.dy("name", name);
                    wsmeta.Add(wbook);
                }
            }
            else
            {
                foreach (djC wbook in RetrieveWorkbooks(shared))
                {
                    wsmeta.Add(wbook);
                }
            }
        }

        private dKw<djC> RetrieveWorkbooks(bool shared)
        {
            string defineWorkbook = csz.mQ("Workbook");
            // Cleared here so that each call returns only the rows of its own pass.
            RESULTINT = new dKw<djC>();
            //Paging Logic.
            csx.mN(new CSZ(), e, this);
            // BasepathCur is never reset to null here, so the last page leaves it holding the link
            // just requested. The lQ.xj test against Basepath is what ends the loop. Basepath is
            // updated before each request so that this comparison has a link to compare against.
            while (this.BasepathCur != null && !lQ.xj(Basepath, BasepathCur))
            {
                e.dy("url", this.BasepathCur);
                this.Basepath = BasepathCur;
                this.has_nextlink = true;
                csx.mN(new CSZ(), e, this);
            }
            dKw<djC> wbooks = new dKw<djC>();
            // When the Workbook property is set, only rows whose name or item id matches one of
            // its comma-separated entries are kept. The item id comes from remoteItem_id on the
            // shared pass. Kept rows are stored under their item id and then copied out by walking
            // the keys.
            if (!lQ.my(defineWorkbook))
            {
                dKb wbook = new dKb();
                string[] names = lQ.xB(defineWorkbook, ",");
                foreach (djC row in RESULTINT)
                {
                    string filename = row.KJ("name");
                    string itemid = row.KJ(shared ? "remoteItem_id" : "id");
                    foreach (string name in names)
                    {
                        if (lQ.xj(name, filename) || lQ.xj(name, itemid))
                        {
                            wbook.o(itemid, row);
                        }
                    }

                }
                dKG iter = wbook.j();
                while (iter.HF())
                {
                    wbooks.Add((djC)wbook.I(iter.HB()));
                }
            }
            else
            {
                wbooks = RESULTINT;
            }
            P(wbooks, shared);
            return wbooks;
        }

        /// <summary>
        /// Getting a worksheet names of Workbooks.
        /// </summary>
        /// <param name="has_def"></param>
        /// <param name="meta"></param>
        /// <param name="defines"></param>
        protected internal void GetAllTable(bool has_def, dKw<WorksheetInfo> meta, dXE<string, TableDefinition> defines)
        {
            // Each DefineTables entry is emitted under its own key. When def.TableName matches a
            // worksheet as FileName_WorksheetName or as RowKey_WorksheetName, the first such
            // worksheet supplies the ids and def.Range, and the row is marked user-defined.
            if (defines.D() > 0)
            {
                dKG iter = defines.r();
                while (iter.HF())
                {
                    bool REDEF = false;
                    string file = (string)iter.HB();
                    TableDefinition def = defines.j(file);

                    foreach (WorksheetInfo worksheet in meta)
                    {
                        if (def != null && (lQ.xj(def.TableName, worksheet.FileName + "_" + worksheet.WorksheetName) || lQ.xj(def.TableName, worksheet.RowKey + "_" + worksheet.WorksheetName)))
                        {
                            REDEF = true;
                            WorksheetInfo row = new WorksheetInfo(file, worksheet.RowKey, worksheet.FileName, worksheet.WorksheetName, worksheet.WorksheetId, def.Range, true);
                            row.DriveId = worksheet.DriveId;
                            SetBufer(has_def, row);
                            break;
                        }
                    }
                    // Entries with no matching worksheet are still emitted, carrying only the
                    // name. This includes null definitions from malformed DefineTables parts.
                    if (!REDEF)
                    {
                        SetBufer(has_def, new WorksheetInfo(file));
                    }
                }
            }

            //Table name formats of DefineTable.
            foreach (WorksheetInfo worksheet in meta)
            {
                // Every worksheet is also listed under FileName_WorksheetName, even when a
                // definition matched it. For example, file Book1 with sheet Sheet1 gives
                // Book1_Sheet1, so a definition adds a table instead of replacing one.
                worksheet.TableName = worksheet.FileName + "_" + worksheet.WorksheetName;
                SetBufer(has_def, worksheet);
            }
        }

        //Get DefineTable
        private dXE<string, TableDefinition> GetReDefineTables()
        {
            dXE<string, TableDefinition> defines = new dXE<string, TableDefinition>();
            string table_def = csz.mQ("DefineTables");
            if (!lQ.my(table_def))
            {
                // Each comma-separated part is split on "=" into a table key and a target. A part
                // that does not give two values passing lQ.my is still added, with a null
                // definition.
                string[] splitdef = lQ.O(table_def, true, ",", true);
                if (splitdef.Length > 0)
                {
                    foreach (string TableDatarange in splitdef)
                    {
                        string[] tablerange = lQ.O(TableDatarange, false, "=", true);
                        TableDefinition row = null;
                        if ((tablerange.Length == 2) && !lQ.my(tablerange[0]) && !lQ.my(tablerange[1]))
                        {
                            // The range follows the last "!", or the last "#" when there is no
                            // "!". For example, "Book1_Sheet1!A1:C10" gives table "Book1_Sheet1"
                            // and range "A1:C10". A target without either separator keeps an empty
                            // range.
                            if (tablerange[1].Contains("!") || tablerange[1].Contains("#"))
                            {
                                try
                                {
                                    string spl = "!";
                                    if (!tablerange[1].Contains("!"))
                                    {
                                        spl = "#";
                                    }
                                    string number = tablerange[1].Substring(tablerange[1].LastIndexOf(spl) + 1);
                                    row = new TableDefinition(tablerange[1].Substring(0, tablerange[1].LastIndexOf(spl)), number);
                                }
                                catch (Exception)
                                {
                                    row = new TableDefinition(tablerange[1], "");
                                }
                            }
                            else
                            {
                                row = new TableDefinition(tablerange[1], "");
                            }
                        }
                        defines.a(tablerange[0], row);
                    }
                }
            }
            return defines;
        }


        /// <summary>
        /// Set the row to the Input  buffer.
        /// </summary>
        /// <param name="has_def"></param>
        /// <param name="row"></param>
        protected internal void SetBufer(bool has_def, WorksheetInfo row)
        {
            // Writes one table row column by column, then closes it with csx.wp.
            csx.uS("TableName", G(row.TableName, tableNames, has_def));
            csx.uS("BaseCatalogName", Baseon);
            csx.uS("BaseSchemaName", Schema);
            csx.uS("other:SheetName", row.WorksheetName);
            csx.uS("other:SheetId", row.WorksheetId);
            csx.uS("other:WorkbookId", row.RowKey);
            csx.uS("other:Range", row.Range);
            csx.uS("other:IsUserDefine", lQ.mB(row.IsUserDefined));
            csx.uS("other:DriveId", row.DriveId);
            // "True" or "False", the string form of the negated lQ.my test on DriveId.
            csx.uS("other:SharedDocument", !lQ.my(row.DriveId) + "");
            csx.uS("TableType", "TABLE");
            csx.wp();
        }


        //Retrieve paging objects for the Workbook names and WorksheetIds.
        public void uA(djC datareader)
        {
            // Only the first nextLink seen since has_nextlink was set true is kept. Every row is
            // appended to RESULTINT whether or not it carries a link.
            if (has_nextlink && !lQ.my(datareader.KJ("nextLink")))
            {
                BasepathCur = datareader.KJ("nextlink");
                has_nextlink = false;
            }
            RESULTINT.Add(datareader);
        }

        /// <summary>
        /// A DefineTables target. TableName is the workbook_sheet name to match, and Range is the
        /// text after the separator, possibly empty.
        /// </summary>
        public sealed class TableDefinition
        {
            public string TableName;
            public string Range;

            public TableDefinition(string tableName, string range)
            {
                TableName = tableName;
                this.Range = range;
            }
        }

        /// <summary>
        /// A worksheet found in a workbook. RowKey is the workbook item id used in requests, and
        /// TableName is filled in by GetAllTable or taken from a definition key.
        /// </summary>
        public sealed class WorksheetInfo
        {
            public string RowKey;
            public string FileName;
            public string WorksheetName;
            public string WorksheetId;
            public string TableName;
            public string Range;
            public bool IsUserDefined;
            public string DriveId;

            public WorksheetInfo()
            {
            }

            public WorksheetInfo(string tableName)
            {
                TableName = tableName;
            }

            public WorksheetInfo(string tableName, string rowKey, string fileName, string worksheetName, string worksheetId, string range, bool isUserDefined)
            {
                TableName = tableName;
                RowKey = rowKey;
                FileName = fileName;
                WorksheetName = worksheetName;
                WorksheetId = worksheetId;
                Range = range;
                this.IsUserDefined = isUserDefined;
            }
        }

    }
}
