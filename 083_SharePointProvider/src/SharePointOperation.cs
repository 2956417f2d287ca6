using System;
using System.Collections.Generic;

namespace SharePointProvider
{
    /// <summary>
    /// <code>SharePointOperation</code> is a base class for batch operations.
    /// </summary>
    class SharePointOperation
    {
        protected internal ActivityContext Context = null;
        protected internal IRequestParams Request = null;
        /// <summary>
        /// The collection of rows.
        /// </summary>
        protected internal ObjectList Rows = new ObjectList();
        /// <summary>
        /// Temporary table helper.
        /// </summary>
        private TempTableStore tempStore = null;
        /// <summary>
        /// Used for mapping column names
        /// to positions in the results set XML.
        /// </summary>
        private KeyedStore<string, int> columnIndexes = null;

        /// <summary>
        /// Configures the object state based on
        /// the propertystore argument.
        /// </summary>
        /// <param name="ps">A <code>PropertyStore</code> with a state in which to
        /// configure the object.</param>
        protected internal void Initialize(ActivityContext ps)
        {
            this.Context = ps;
            this.Request = this.Context.CreateParams();
            PlatformHelper.CopyParams(ps.GetInput(), this.Request, false);
            RequestSetup.Apply(ps, this.Request);
        }

        /// <summary>
        /// Process the rows in this instance based on its configuration.
        /// </summary>
        /// <param name="operation">The operation for which to execute.</param>
        /// <param name="destination">The <code>OutputStore</code> in which to place the results.</param>
        /// <returns><code>true</code> if the batch operation is complete.</returns>
        protected internal bool ExecuteBatch(string operation, IMetadataProvider destination)
        {
            bool bret = false;

            ILanguageService lservice = (ILanguageService)Context.GetService("language.service");
            IRequestParams query = lservice.GetScope("_query");
            string selectString = "";

            // This operation will be the last one.
            // Find the correct column to check the
            // continue on error setting.
            string updated = "";
            if (operation.Equals("spsUpdate"))
            {
                updated = "update";
                if (!PlatformHelper.IsEmpty(((UpdateCommand)destination).Request.Get("continueonerror")))
                {
                    Request.Set("continueonerror", ((UpdateCommand)destination).Request.Get("continueonerror"));
                }
                selectString = query.Get("UPDATESELECT");
            }
            else if (operation.Equals("spsDelete"))
            {
                updated = "delete";
                if (!PlatformHelper.IsEmpty(((DeleteOperation)destination).Request.Get("continueonerror")))
                {
                    Request.Set("continueonerror", ((DeleteOperation)destination).Request.Get("continueonerror"));
                }
                selectString = query.Get("DELETESELECT");
            }
            else if (operation.Equals("spsInsert"))
            {
                updated = "insert";
                if (!PlatformHelper.IsEmpty(((InsertOperation)destination).Request.Get("continueonerror")))
                {
                    Request.Set("continueonerror", ((InsertOperation)destination).Request.Get("continueonerror"));
                }
                selectString = query.Get("INSERTSELECT");
            }
            if (selectString != null && selectString.Length > 0)
            {
                IRequestParams constate = lservice.GetScope("_connection");
                bret = true;

                // Get the temp table that was
                // created for performing the batch operations.
                string temptable = "";
                if (selectString.IndexOf(" FROM ") > 0)
                {
                    temptable = selectString.Substring(selectString.IndexOf(" FROM ") + 6);
                }

                if (temptable.Equals(""))
                {
                    throw new AddressException("Unable to determine the name of the temporary table used to perform the bulk operation!");
                }

                // Create a KPS for the current list.
                string listname = query.Get("table");
                ColumnMap map = BuildColumnMap(listname, destination);

                if (tempStore == null)
                {
                    tempStore = new TempTableStore(Context);
                }

                // Get all the results from the query to populate the table.
                IRequestParams[] scroll = tempStore.ReadTable(temptable);
                /* Perform the query to get the row that is to be updated
                * on the selected server. */
                RunSelect(selectString, destination);
                
                this.Request.Set("List", listname);
                this.Request.Set("ItemCount", "" + scroll.Length);
                for (int kk = 0; kk < scroll.Length; kk++)
                {
                    IRequestParams nRow = scroll[kk];
                    for (int zz = 0; zz < nRow.GetNames("*").Length; zz++)
                    {
                        ColumnInfo fieldObj = (ColumnInfo)map.Get(nRow.GetNames("*")[zz].ToString());
                        if (kk == 0)
                        {
                            Request.Set("fieldname#", fieldObj.InternalName);
                            Request.Set("format#", fieldObj.DataType);
                        }
                        string fieldName = fieldObj.InternalName.ToLower();
                        Request.Set(fieldName + "#", nRow.Get(fieldObj.InternalName));
                    }//for-zz
                }//for-kk
                Rows.Clear();

                if (updated.Equals("insert"))
                {
                    ((ICommandHost)Context).Execute(new InsertItemCall(), Request, destination);
                }
                else if (updated.Equals("update"))
                {
                    Request.Set("itemid", "placeholder");
                    ((ICommandHost)Context).Execute(new UpdateItemCall(), Request, destination);
                }
                else if (updated.Equals("delete"))
                {
                    Request.Set("itemid", "placeholder");
                    ((ICommandHost)Context).Execute(new DeleteListItemAction(), Request, destination);
                }
                if (Rows.Size() == 0)
                {
                    throw new AddressException("Unable to process the batch operation!");
                }
                tempStore.DropTable(temptable);
            }
            return bret;
        }

        /// <summary>
        /// Processes the result set for batch operations.
        /// </summary>
        /// <param name="obs">The rows holding the SOAP response.</param>
        protected internal void ProcessResponse(ObjectList obs)
        {
            if (this.tempStore == null)
            {
                this.tempStore = new TempTableStore(Context);
            }
            /* This is handling a batch update. This should be the
             * last operation called in any batch operation.
             * Create a table to store the contents in. */
            ColumnDefinition[] columns = { new ColumnDefinition("Id", "VARCHAR", 30) };
            try
            {
                tempStore.DropTable("LastResultInfo");
            }
            catch (Exception) { }
            ColumnDefinition[] cols = tempStore.CreateTable(columns);

            // Parse the results into strings.
            string sxml = ((IRow)obs.Get(0)).Get("soapresponse");
            Rows.Clear();

            if (this.tempStore == null)
            {
                this.tempStore = new TempTableStore(Context);
            }

            if (columnIndexes == null)
            {
                columnIndexes = new KeyedStore<string, int>();
                int success = -1;
                int errorStatusCode = -1;
                int errorMessage = -1;
                int errorDescription = -1;
                int id = -1;

                for (int r = 0; r < cols.Length; r++)
                {
                    if (cols[r].GetName().Equals("Success"))
                    {
                        success = r;
                    }
                    else if (cols[r].GetName().Equals("ErrorStatusCode"))
                    {
                        errorStatusCode = r;
                    }
                    else if (cols[r].GetName().Equals("ErrorMessage"))
                    {
                        errorMessage = r;
                    }
                    else if (cols[r].GetName().Equals("ErrorDescription"))
                    {
                        errorDescription = r;
                    }
                    else if (cols[r].GetName().Equals("Id"))
                    {
                        id = r;
                    }
                }
                columnIndexes.Put("Success", success);
                columnIndexes.Put("ErrorStatusCode", errorStatusCode);
                columnIndexes.Put("ErrorMessage", errorMessage);
                columnIndexes.Put("ErrorDescription", errorDescription);
                columnIndexes.Put("id", id);
            }

            ColumnMap xm = new ColumnMap();
            ResponseParser helper = new ResponseParser(Context);
            xm.Put("/Envelope/Body/UpdateListItemsResponse/UpdateListItemsResult/Results/Result@ID", "methodid");
            xm.Put("/Envelope/Body/UpdateListItemsResponse/UpdateListItemsResult/Results/Result/ErrorCode", "errorcode");
            xm.Put("/Envelope/Body/UpdateListItemsResponse/UpdateListItemsResult/Results/Result/ErrorText", "errortext");

            helper.Configure(xm, "/Envelope/Body/UpdateListItemsResponse/UpdateListItemsResult/Results/Result", false);
            helper.Load(sxml);
            helper.Parse();
            ItemList2<IRequestParams> qRows = helper.GetRows();
            for (int r = 0; r < qRows.Size(); r++)
            {
                // The two interesting columns.
                IRequestParams rr = qRows.Get(r);
                string methodId = rr.Get("methodid");
                string errorCode = rr.Get("errorcode");
                bool sres = errorCode.Equals("0x00000000");
                if (errorCode.IndexOf("0x") == 0)
                {
                    errorCode = errorCode.Substring(2);
                }
                int errorAsInt = (int)CertificateConverter.ParseHex(errorCode);
                // Get the text.
                string error = sres ? "Success!" : rr.Get("errortext");
                string[] row = new string[5];
                string description = error;
                string id = methodId.Substring(0, methodId.IndexOf(","));
                row[columnIndexes.Get("Success")] = "" + sres;
                row[columnIndexes.Get("ErrorStatusCode")] = "" + errorAsInt;
                row[columnIndexes.Get("ErrorMessage")] = error;
                row[columnIndexes.Get("ErrorDescription")] = description;
                row[columnIndexes.Get("id")] = id;
                tempStore.InsertRow("LastResultInfo", cols, row);
            }
        }

        /// <summary>
        /// Builds a map of the columns of the specified table.
        /// </summary>
        /// <param name="table">The name of the table to get the structure from.</param>
        /// <param name="destination">The OutputStore in which to obtain XML results.</param>
        /// <returns>A hashtable with the column name as the key.</returns>
        protected internal ColumnMap BuildColumnMap(string table, IMetadataProvider destination)
        {
            ColumnMap hret = new ColumnMap();
            ILanguageService ls = (ILanguageService)Context.GetService("language.service");
            IRequestParams qGlobal = ls.GetScope("_connection");

            IRequestParams constate = Context.CreateParams();
            constate.Set("query:table", table);
            constate.Set("sysresults", "TRUE");
            constate.Set("connectionobject", qGlobal.Get("connectionobject"));

            ((ICommandHost)Context).Execute(new ColumnListQuery(), constate, destination);

            for (int r = 0; r < this.Rows.Size(); r++)
            {
                IRow row = (IRow)this.Rows.ItemAt(r);
                string name = row.Get("ColumnName");
                string mappednameoffset = PlatformHelper.MapName(name);
                ColumnInfo dataTableInfo = new ColumnInfo(row.Get("internalcolumnname"), row.Get("systemdatatype"));

                hret.Put(name.ToLower(), dataTableInfo);
            }

            return hret;
        }

        /// <summary>
        /// Strips out properties from the name to
        /// decode the external ids.
        /// </summary>
        /// <param name="id">The id to decode.</param>
        /// <returns>The <code>String</code> of the stripped identifier.</returns>
        protected internal string NormalizeValue(string id)
        {
            string ret;
            if (PlatformHelper.IsEmpty(id))
            {
                ret = id;
            }
            else
            {
                int ix = id.IndexOf(";#");
                if (ix >= 0)
                {
                    id = id.Substring(0, ix + 2);
                }
                ret = id;
            }
            return ret;
        }

        /// <summary>
        /// Execute the query to get the row that is to be updated
        /// on the selected server.
        /// </summary>
        /// <param name="qc">The select statement.</param>
        /// <param name="go">The result store in which to place the query results.</param>
        private void RunSelect(string qc, IMetadataProvider go)
        {
            try
            {
                ActivityBase l = new QueryOperation();
                IRequestParams xlb = this.Context.CreateParams();
                xlb.Set("query", qc);
                xlb.Set("connection", "");
                Rows.Clear();
                ((ICommandHost)this.Context).ExecuteQuery(l, xlb, go, null);
            }
            catch (ErrorBase ex)
            {
                throw (ex);
            }
        }
    }//class SharePointOperation
}//namespace SharePointProvider
