/*
 * Turns the rows of a query's temporary table into Salesforce writes, using either SOAP operations
 * in small chunks or Bulk API jobs split into large batches. Initialize must run first: it binds
 * the engine and builds the shared input attribute set that every dispatched operation receives.
 * Before sending, both write paths call GetColumnInfo to describe the target table, so date,
 * datetime and double values can be normalised. Results from each dispatch are collected in the
 * shared results list, which is cleared before each new request and read after the call returns.
 * WriteLastResultInfo later copies a result list into the LastResultInfo temporary table.
 */
using rsbagent;
using System;
using System.Globalization;

namespace rfo150J {
    class SalesforceActivityBase
    {
        /// <summary>
        /// Shared by every dispatch in this class. GetColumnInfo reads every entry it holds after
        /// the describe call, and the bulk path reads the job id and batch ids from it, so it is
        /// cleared before each request whose output is read.
        /// </summary>
        protected internal quj results = new quj();
        /// <summary>
        /// Null until Initialize runs, and every other method dereferences it, so Initialize is a
        /// precondition for all instance calls.
        /// </summary>
        protected internal qrv engine = null;
        /// <summary>
        /// One attribute set reused for every operation this instance dispatches. Attributes from
        /// earlier chunks or calls stay on it unless they are cleared explicitly, as the new:* and
        /// id#* attributes are at the start of each SOAP chunk.
        /// </summary>
        protected internal qod input = null;

        /// <summary>
        /// Upper bound and default for Bulk API batch size. A connection batchsize replaces it only
        /// when it is between 1 and BulkBatchSize - 1, so 200 gives 200, while 0 or 9000 keeps
        /// 5000.
        /// </summary>
        public static int BulkBatchSize = 5000;

        public static string DateFormat = "yyyy-MM-dd";
        public static string DateTimeFormat = "yyyy-MM-dd'T'HH:mm:sszzz";

        /// <summary>
        /// Must be called before any other instance method. SalesforceConnectionSettings.Apply
        /// copies credentials and session data into the new input set, and may log in and cache a
        /// session on the connection as part of that.
        /// </summary>
        protected internal void Initialize(qrv context)
        {
            engine = context;
            input = context.SQ();
            SalesforceConnectionSettings.Apply(context, input);
        }

        /// <summary>
        /// Maps an operation name to a new operation instance. Names are compared with
        /// case-sensitive string.Equals, so "SalesforceQuery" does not match. Each call creates a
        /// fresh object, so the SOAP path gets a new instance for every chunk it sends. A null name
        /// throws NullReferenceException from the first Equals call.
        /// </summary>
        public static hB CreateOperation(string operationName)
        {
            hB operation = null;
            if (operationName.Equals("salesforceQuery"))
            {
                operation = new qZr();
            }
            else
            {
                if (operationName.Equals("salesforceQueryMore"))
                {
                    operation = new qZm();
                }
                else
                {
                    if (operationName.Equals("salesforceUpdateRow"))
                    {
                        operation = new qZC();
                    }
                    else
                    {
                        if (operationName.Equals("salesforceDeleteRow"))
                        {
                            operation = new qld();
                        }
                        else
                        {
                            if (operationName.Equals("salesforceAddRow"))
                            {
                                operation = new qlS();
                            }
                            else
                            {
                                if (operationName.Equals("salesforceUpsertRow"))
                                {
                                    operation = new qZv();
                                }
                                else
                                {
                                    if (operationName.Equals("salesforceGetCustomReport"))
                                    {
                                        operation = new qle();
                                    }
                                    else
                                    {
                                        if (operationName.Equals("salesforceGetUserInfo"))
                                        {
                                            operation = new qZA();
                                        }
                                        else
                                        {
                                            if (operationName.Equals("salesforceAuth"))
                                            {
                                                operation = new qlC();
                                            }
                                            else
                                            {
                                                if (operationName.Equals("salesforceAbortJob"))
                                                {
                                                    operation = new qlN();
                                                }
                                                else
                                                {
                                                    if (operationName.Equals("salesforceCloseJob"))
                                                    {
                                                        operation = new qlv();
                                                    }
                                                    else
                                                    {
                                                        if (operationName.Equals("salesforceCreateBatch"))
                                                        {
                                                            operation = new qlP();
                                                        }
                                                        else
                                                        {
                                                            if (operationName.Equals("salesforceCreateJob"))
                                                            {
                                                                operation = new qlj();
                                                            }
                                                            else
                                                            {
                                                                if (operationName.Equals("salesforceGetBatch"))
                                                                {
                                                                    operation = new qlh();
                                                                }
                                                                else
                                                                {
                                                                    if (operationName.Equals("salesforceGetBatchResults"))
                                                                    {
                                                                        operation = new qlk();
                                                                    }
                                                                    else
                                                                    {
                                                                        if (operationName.Equals("salesforceGetJob"))
                                                                        {
                                                                            operation = new qZt();
                                                                        }
                                                                        else
                                                                        {
                                                                            if (operationName.Equals("salesforceGetUserAuthorizationURL"))
                                                                            {
                                                                                operation = new qZq();
                                                                            }
                                                                            else
                                                                            {
                                                                                if (operationName.Equals("salesforceRefreshSession"))
                                                                                {
                                                                                    operation = new qZo();
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (operationName.Equals("salesforceadoDownloadAttachment"))
                                                                                    {
                                                                                        operation = new qeu();
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        if (operationName.Equals("salesforceDescribeObject"))
                                                                                        {
                                                                                            operation = new qlF();
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // Any name without a mapping ends here with a qrd
                                                                                            // error, so callers never receive a null operation
                                                                                            // from this method.
                                                                                            throw new qrd("operation", "The operation [" + operationName + "] has not been mapped.");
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
                }
            }

            return operation;
        }

        /// <summary>
        /// Returns false and does nothing when the query's DW type is DW.a or when TempSelectTable
        /// fails the qvd.WJ check. The caller can then handle the statement some other way.
        /// Otherwise it always returns true once ExecuteSoapBatch finishes without throwing.
        /// </summary>
        public bool TryExecuteSoapBatch(string operationName, kk handler)
        {
            bool handled = false;
            qGo languageService = (qGo)engine.Sl("language.service");
            qod query = languageService.Sh("_query");
            Zr.DW operationType = Zr.u(query);
            string tempTable = query.GetAttr("TempSelectTable");
            if (operationType != Zr.DW.a && !qvd.WJ(tempTable))
            {
                handled = true;
                if (operationType == Zr.DW.b)
                {
                    string insertSelect = query.GetAttr("InsertSelect");
                    // An insert whose InsertSelect mentions [externalidcolumn] in any letter case
                    // is sent as an upsert instead. Both the operation name and the DW type are
                    // switched, so ExecuteSoapBatch treats the row's externalidcolumn value as the
                    // upsert key.
                    if (insertSelect.ToLower().Contains("[externalidcolumn]"))
                    {
                        operationName = "salesforceUpsertRow";
                        operationType = Zr.DW.d;
                    }
                }

                ExecuteSoapBatch(tempTable, operationType, operationName, handler);
            }

            return handled;
        }

        /// <summary>
        /// Sends the temp table's rows in chunks of at most batchSize. For each chunk, row values
        /// are written as indexed attributes on the shared input, and one operation is dispatched
        /// through engine.ty. The action string comes only from the DW type. It is used in the
        /// AllOrNone error text and in the check that every row has an Id.
        /// </summary>
        public void ExecuteSoapBatch(String tempTable, Zr.DW operationType, string operationName, kk handler)
        {
            // Stays empty for any DW value other than b, c, d or e. In that case the Id check
            // below never fires.
            string action = "";

            if (operationType == Zr.DW.b)
            {
                action = "insert";
            }
            else
            {
                if (operationType == Zr.DW.c)
                {
                    action = "update";
                }
                else
                {
                    if (operationType == Zr.DW.d)
                    {
                        action = "upsert";
                    }
                    else
                    {
                        if (operationType == Zr.DW.e)
                        {
                            action = "delete";
                        }
                    }
                }
            }

            qGo languageService = (qGo)engine.Sl("language.service");
            qod query = languageService.Sh("_query");
            qod connection = languageService.Sh("_connection");
            // Runs before results.Clear, so the describe rows that GetColumnInfo reads do not
            // remain in results for the write operations.
            quZ columns = GetColumnInfo(query.GetAttr("table"), handler);
            results.Clear();
            Zr tempTables = new Zr(engine);
            qod[] rows = tempTables.m(tempTable);
            bool allOrNone = false;

            if (!qvd.WJ(connection.GetAttr("allornone")))
            {
                allOrNone = qvd.J(connection.GetAttr("allornone"), false);
            }

            // SOAP chunks default to 200 rows. A connection batchsize can only shrink this: 50
            // gives 50, but 0, 200 or 500 all leave 200.
            int batchSize = 200;

            if (!qvd.WJ(connection.GetAttr("batchsize")))
            {
                int requestedSize = qvd.Wq(connection.GetAttr("batchsize"));
                if (requestedSize > 0 && requestedSize < 200)
                {
                    batchSize = requestedSize;
                }
            }

            int pending = 0;
            // The bool is lowercased after string concatenation, so throwsoaperrors is set to
            // "true" or "false".
            input.SetAttr("throwsoaperrors", (allOrNone + "").ToLower());
            results.Clear();

            // Checked before anything is sent, so an AllOrNone request with 201 or more rows fails
            // without writing any row.
            if (allOrNone && rows.Length > 200)
            {
                throw new qvv("The AllOrNone connection property cannot be used when " + action + "ing more than 200 records at a time. Please set AllOrNone to false.");
            }

            if (rows.Length > 0)
            {
                for (int rowIndex = 0; rowIndex < rows.Length; rowIndex++)
                {
                    qod row = rows[rowIndex];
                    // The column list comes from BulkOperationColumns and is rebuilt for every
                    // row. Only names wrapped in both [ and ] are passed to qNS.hQ with the bounds
                    // 1 and Length - 1. All other names are used as written.
                    string[] bulkColumns = qvd.r(query.GetAttr("BulkOperationColumns"), false, ",");
                    string[] columnNames = new string[bulkColumns.Length];

                    for (int i = 0; i < bulkColumns.Length; i++)
                    {
                        string bulkColumn = bulkColumns[i];

                        if (bulkColumn.StartsWith("[") && bulkColumn.EndsWith("]"))
                        {
                            columnNames[i] = qNS.hQ(bulkColumn, 1, bulkColumn.Length - 1);
                        }
                        else
                        {
                            columnNames[i] = bulkColumn;
                        }
                    }

                    qud<string> setColumns = new qud<string>();

                    // At the start of each chunk, the new:* and id#* attributes from the previous
                    // chunk are cleared, so values with the same index do not carry over.
                    if (pending == 0)
                    {
                        input.ClearAttrs("new:*");
                        input.ClearAttrs("id#*");
                    }

                    for (int i = 0; i < columnNames.Length; i++)
                    {
                        // Lowercased because GetColumnInfo keys its map by lowercased column name,
                        // and because row attributes are read under that name.
                        string column = columnNames[i].ToLower();
                        string value = row.GetAttr(column);

                        if (!qvd.WJ(value))
                        {
                            qer columnInfo = (qer)columns.r(column);

                            // Values are converted only when they pass the qvd.WJ check. Datetime
                            // values go through qvS.Gh(""), and date values through qvS.Gh with
                            // yyyy-MM-dd.
                            if (columnInfo.m.Equals("datetime"))
                            {
                                qvS date = qvS.q(value, false, true);
                                value = date.Gh("");
                            }
                            else
                            {
                                if (columnInfo.m.Equals("date"))
                                {
                                    qvS date = qvS.q(value, false, true);
                                    value = date.Gh("yyyy-MM-dd");
                                }
                                else
                                {
                                    // Doubles are parsed with the engine's culture setting, or
                                    // with the current culture when none is set, and written in
                                    // invariant form. For example, with culture de-DE, "1.234,5"
                                    // parses to 1234.5 and is sent as "1234.5".
                                    if (columnInfo.m.Equals("double"))
                                    {
                                        string culture = engine.SA("culture");

                                        if (!qvd.WJ(culture))
                                        {
                                            double number = double.Parse(value, CultureInfo.GetCultureInfo(culture));
                                            value = number.ToString(CultureInfo.InvariantCulture);
                                        }
                                        else
                                        {
                                            double number = double.Parse(value, CultureInfo.CurrentCulture);
                                            value = number.ToString(CultureInfo.InvariantCulture);
                                        }
                                    }
                                }
                            }
                        }

                        if (value != null)
                        {
                            // For DW.c and DW.e, the id column is stored as the indexed "id"
                            // attribute and is not sent as a new: value. The GetAttrCount("id")
                            // check later relies on this.
                            if ((operationType == Zr.DW.c || operationType == Zr.DW.e) && column.Equals("id"))
                            {
                                input.SetAttr("id", value, pending);
                                setColumns.Add("id");
                            }
                            else
                            {
                                // The upsert key is written without an index, so each row
                                // overwrites it and the last row of the chunk decides the value
                                // sent.
                                if (operationType == Zr.DW.d && column.Equals("externalidcolumn"))
                                {
                                    input.SetAttr("externalidcolumn", value);
                                }
                                else
                                {
                                    // Each field is stored as new:<column> at the row's index
                                    // within the chunk. An empty string is also flagged
                                    // null:<column>, so an empty value can clear a field.
                                    input.SetAttr("new:" + column, value, pending);
                                    setColumns.Add(column);

                                    if (value.Equals(""))
                                    {
                                        input.SetAttr("null:" + column, "true", pending);
                                    }
                                }
                            }
                        }
                    }

                    // Every listed name that setColumns does not contain, compared exactly as
                    // written in BulkOperationColumns, is flagged null:<name> for this row index.
                    for (int i = 0; i < columnNames.Length; i++)
                    {
                        string column = columnNames[i];

                        if (!setColumns.Contains(column))
                        {
                            input.SetAttr("null:" + column, "true", pending);
                        }
                    }

                    // Counts the rows in the current chunk. It is also the index that the next
                    // row's attributes are written under.
                    pending++;

                    // A full chunk is dispatched at once. For example, 450 rows with batchSize 200
                    // are sent as 200 and 200 here, and the last 50 are sent by the trailing block
                    // below.
                    if (pending == batchSize)
                    {
                        input.SetAttr("connectionobject", SalesforceConnectionSettings.GetConnectionObject(engine));

                        // For an update or delete, every row in the chunk must have set an id
                        // attribute. For example, 200 pending rows with only 199 ids throws
                        // IdNotFound, and that chunk is not sent.
                        if ((action.Equals("update") || action.Equals("delete")) && input.GetAttrCount("id") != pending)
                        {
                            throw new qrd("IdNotFound", "The Id column was not specified for all the rows to be updated or deleted.");
                        }

                        ((qrY)engine).ty(CreateOperation(operationName), input, handler);
                        pending = 0;
                    }
                }

                // Sends the last partial chunk. It has the same connection object and Id check as
                // a full one.
                if (pending > 0)
                {
                    input.SetAttr("connectionobject", SalesforceConnectionSettings.GetConnectionObject(engine));

                    if ((action.Equals("update") || action.Equals("delete")) && input.GetAttrCount("id") != pending)
                    {
                        throw new qrd("IdNotFound", "The Id column was not specified for all the rows to be updated or deleted.");
                    }

                    ((qrY)engine).ty(CreateOperation(operationName), input, handler);
                    pending = 0;
                }
            }

            // Reached only when no chunk threw. After an IdNotFound or AllOrNone error, this call
            // on the temp table does not run.
            tempTables.T(tempTable);
        }

        /// <summary>
        /// Writes one LastResultInfo row per entry in resultList. Columns are located by name in
        /// the array that tempTables.J returns for the Id column definition. Each of Success,
        /// ErrorStatusCode, ErrorMessage, ErrorDescription and Id is filled only when that name is
        /// found there.
        /// </summary>
        public void WriteLastResultInfo(quj resultList)
        {
            qGo languageService = (qGo)engine.Sl("language.service");
            qod connection = languageService.Sh("_connection");
            Zr tempTables = new Zr(engine);
            ei[] idColumns = new ei[]
            {
                new ei("Id", "VARCHAR", 30)
            };

            tempTables.T("LastResultInfo");
            ei[] resultColumns = tempTables.J(idColumns);
            // -1 marks a column name that was not found. Its value is then never written, and that
            // slot in each row stays null.
            int successIndex = -1;
            int statusCodeIndex = -1;
            int messageIndex = -1;
            int descriptionIndex = -1;
            int idIndex = -1;
            for (int i = 0; i < resultColumns.Length; i++)
            {
                if (resultColumns[i].W().Equals("Success"))
                {
                    successIndex = i;
                }
                else
                {
                    if (resultColumns[i].W().Equals("ErrorStatusCode"))
                    {
                        statusCodeIndex = i;
                    }
                    else
                    {
                        if (resultColumns[i].W().Equals("ErrorMessage"))
                        {
                            messageIndex = i;
                        }
                        else
                        {
                            if (resultColumns[i].W().Equals("ErrorDescription"))
                            {
                                descriptionIndex = i;
                            }
                            else
                            {
                                if (resultColumns[i].W().Equals("Id"))
                                {
                                    idIndex = i;
                                }
                            }
                        }
                    }
                }
            }

            for (int i = 0; i < resultList.b(); i++)
            {
                string[] values = new string[resultColumns.Length];
                qmt result = (qmt)resultList.T(i);
                string statusCode = result.r("errors_statuscode");
                string id = result.r("id");
                // A missing or unparseable success flag counts as failure because of the false
                // default.
                bool success = qvd.J(result.r("success"), false);

                if (successIndex != -1)
                {
                    values[successIndex] = success ? "True" : "False";
                }

                if (statusCodeIndex != -1)
                {
                    // An empty status code becomes the text "NULL". This happens only when the
                    // ErrorStatusCode column exists, and the replaced value also feeds the
                    // description below.
                    if (qvd.WJ(statusCode))
                    {
                        statusCode = "NULL";
                    }

                    values[statusCodeIndex] = statusCode;
                }

                if (messageIndex != -1)
                {
                    values[messageIndex] = result.r("errors_message");
                }

                if (descriptionIndex != -1)
                {
                    // Successful rows are described as CREATED unless the created flag parses as
                    // false, which gives UPDATED. A missing flag defaults to true. Failed rows use
                    // the status code as their description.
                    if (success)
                    {
                        values[descriptionIndex] = (qvd.J(result.r("created"), true) ? "CREATED" : "UPDATED");
                    }
                    else
                    {
                        values[descriptionIndex] = statusCode;
                    }
                }
                
                if (idIndex != -1)
                {
                    values[idIndex] = id;
                }

                // One row is written per result. Any columns located in neither of the steps above
                // are passed as null.
                tempTables.r("LastResultInfo", resultColumns, values);
            }
        }

        /// <summary>
        /// Bulk API counterpart of TryExecuteSoapBatch, with the same DW.a and TempSelectTable test
        /// deciding the return value. It maps the DW type to a job action and renders the rows as
        /// XML or CSV payloads of at most batchSize rows each. It then creates a job with qlj,
        /// posts each payload with qlP against the job id, and records the job and batch ids in the
        /// Info#TEMP table.
        /// </summary>
        protected internal bool TryExecuteBulkJob(string operationName, kk handler)
        {
            bool handled = false;
            qGo languageService = (qGo)engine.Sl("language.service");
            qod query = languageService.Sh("_query");
            string insertSelect = "";
            string action = "";
            Zr.DW operationType = Zr.u(query);
            string tempTable = query.GetAttr("TempSelectTable");
            if (operationType != Zr.DW.a && !qvd.WJ(tempTable))
            {
                if (operationType == Zr.DW.b)
                {
                    action = "insert";
                    insertSelect = query.GetAttr("InsertSelect");

                    // As on the SOAP path, an insert that mentions [externalidcolumn] becomes an
                    // upsert. An explicit DW.d is also an upsert, and other types leave action
                    // empty.
                    if (insertSelect.ToLower().Contains("[externalidcolumn]"))
                    {
                        action = "upsert";
                    }
                }
                else
                {
                    if (operationType == Zr.DW.c)
                    {
                        action = "update";
                    }
                    else
                    {
                        if (operationType == Zr.DW.e)
                        {
                            action = "delete";
                        }
                        else
                        {
                            if (operationType == Zr.DW.d)
                            {
                                action = "upsert";
                            }
                        }
                    }
                }

                qod connection = languageService.Sh("_connection");
                Zr tempTables = new Zr(engine);
                int batchSize = BulkBatchSize;

                if (!qvd.WJ(connection.GetAttr("batchsize")))
                {
                    int requestedSize = qvd.Wq(connection.GetAttr("batchsize"));
                    if (requestedSize > 0 && requestedSize < BulkBatchSize)
                    {
                        batchSize = requestedSize;
                    }
                }

                handled = true;
                string table = query.GetAttr("table");
                string externalIdColumn = "";

                // Upserts start with "id" as the external id field. Any row value in an
                // externalidcolumn column replaces it, and the last row processed wins.
                if (action.Equals("upsert"))
                {
                    externalIdColumn = "id";
                }

                qNP batch = new qNP();
                quj batches = new quj();
                quZ columns = GetColumnInfo(table, handler);
                qod[] rows = tempTables.m(tempTable);
                // TempTableColumns and BulkOperationColumns are paired by position: the i-th temp
                // column's value is written under the i-th bulk column name. Their lengths must
                // match, which is checked below.
                string[] tempColumns = qvd.aM(query.GetAttr("TempTableColumns"));
                string[] bulkColumns = qvd.aM(query.GetAttr("BulkOperationColumns"));
                string contentType = "XML";
                string format = "XML";

                // Unrecognised values keep XML. contentType is what the job and batches declare,
                // and format decides how the payload text is built. For example, zip_csv gives
                // ZIP_CSV content built as CSV.
                if (!qvd.WJ(connection.GetAttr("BulkAPIContentType")))
                {
                    if (connection.GetAttr("BulkAPIContentType").ToLower().Equals("xml"))
                    {
                        contentType = "XML";
                        format = "XML";
                    }
                    else
                    {
                        if (connection.GetAttr("BulkAPIContentType").ToLower().Equals("zip_xml"))
                        {
                            contentType = "ZIP_XML";
                            format = "XML";
                        }
                        else
                        {
                            if (connection.GetAttr("BulkAPIContentType").ToLower().Equals("csv"))
                            {
                                contentType = "CSV";
                                format = "CSV";
                            }
                            else
                            {
                                if (connection.GetAttr("BulkAPIContentType").ToLower().Equals("zip_csv"))
                                {
                                    contentType = "ZIP_CSV";
                                    format = "CSV";
                                }
                            }
                        }
                    }
                }

                if (tempColumns.Length != bulkColumns.Length)
                {
                    throw new qrd("SalesforceException", "The number of columns used for the batch query does not match the number of columns requested from the temporary table. Please check the batch query.");
                }

                qNP header = new qNP();

                // The CSV header is the comma-joined bulk column names. It is built once, reused
                // at the start of each later chunk, and followed by CRLF only in the first chunk.
                if (format.Equals("CSV"))
                {
                    for (int i = 0; i < bulkColumns.Length; i++)
                    {
                        if (i > 0)
                        {
                            header.dE(",");
                        }

                        header.dE(bulkColumns[i]);
                    }

                    batch.dE(header);
                    batch.dE("\r\n");
                }

                // Cleared after GetColumnInfo, so describe rows are not mistaken for job results.
                results.Clear();

                if (rows.Length > 0)
                {
                    int rowsInBatch = 0;

                    if (format.Equals("XML"))
                    {
                        // Each XML payload is a root element named after the table, holding one
                        // Row element per row and one child element per bulk column.
                        batch.dE("<" + table + ">");
                    }

                    for (int rowIndex = 0; rowIndex < rows.Length; rowIndex++)
                    {
                        rowsInBatch++;

                        for (int columnIndex = 0; columnIndex < tempColumns.Length; columnIndex++)
                        {
                            string tempColumn = tempColumns[columnIndex];
                            string bulkColumn = bulkColumns[columnIndex];

                            // XML opens a Row before the first column of each row. CSV puts a
                            // comma before every column except the first.
                            if (columnIndex == 0 && format.Equals("XML"))
                            {
                                batch.dE("<Row>");
                            }
                            else
                            {
                                if (columnIndex > 0 && format.Equals("CSV"))
                                {
                                    batch.dE(",");
                                }
                            }

                            string value = rows[rowIndex].GetAttr(tempColumn);
                            // The lookup is by lowercased name. When it returns null, the value is
                            // sent unconverted. The conversions match the SOAP path: date,
                            // datetime, and doubles rewritten in invariant culture.
                            qer columnInfo = (qer)columns.r(bulkColumn.ToLower());

                            if (!qvd.WJ(value))
                            {
                                if (columnInfo != null)
                                {
                                    if (columnInfo.m.Equals("datetime"))
                                    {
                                        qvS date = qvS.q(value, false, true);
                                        value = date.Gh("");
                                    }
                                    else
                                    {
                                        if (columnInfo.m.Equals("date"))
                                        {
                                            qvS date = qvS.q(value, false, true);
                                            value = date.Gh("yyyy-MM-dd");
                                        }
                                        else
                                        {
                                            if (columnInfo.m.Equals("double"))
                                            {
                                                string culture = engine.SA("culture");

                                                if (!qvd.WJ(culture))
                                                {
                                                    value = double.Parse(value, CultureInfo.GetCultureInfo(culture)).ToString(CultureInfo.InvariantCulture);
                                                }
                                                else
                                                {
                                                    value = double.Parse(value, CultureInfo.CurrentCulture)
                                                        .ToString(CultureInfo.InvariantCulture);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            if (bulkColumn.ToLower().Equals("externalidcolumn"))
                            {
                                externalIdColumn = value;
                            }

                            // In XML, a null value leaves its element out, and other values are
                            // passed through qvd.WS. CSV writes every column, including nulls,
                            // through qlx.u, so the field count stays the same on every row.
                            if (value != null && format.Equals("XML"))
                            {
                                batch.dE("<" + bulkColumn + ">" + qvd.WS(value) + "</" + bulkColumn + ">");
                            }
                            else
                            {
                                if (format.Equals("CSV"))
                                {
                                    batch.dE(qlx.u(value));
                                }
                            }
                        }

                        if (format.Equals("XML"))
                        {
                            batch.dE("</Row>");
                        }

                        // A full chunk is closed and stored. The builder is then given Y(0), and
                        // the root tag or CSV header is written again. For example, 12000 rows at
                        // 5000 give chunks of 5000, 5000 and 2000.
                        if (rowsInBatch == batchSize)
                        {
                            if (format.Equals("XML"))
                            {
                                batch.dE("</" + table + ">");
                            }

                            batches.Add(batch.ToString());
                            batch.Y(0);

                            if (format.Equals("XML"))
                            {
                                batch.dE("<" + table + ">");
                            }
                            else
                            {
                                if (format.Equals("CSV"))
                                {
                                    batch.dE(header);
                                }
                            }

                            rowsInBatch = 0;
                        }
                    }

                    // XML adds a last chunk only when the builder holds more than the opening root
                    // tag. For example, exactly 10000 rows at 5000 produce no third payload. CSV
                    // always appends whatever the builder holds.
                    if (format.Equals("XML") && !batch.ToString().Equals("<" + table + ">"))
                    {
                        batch.dE("</" + table + ">");
                        batches.Add(batch.ToString());
                    }
                    else
                    {
                        if (format.Equals("CSV"))
                        {
                            batches.Add(batch.ToString());
                        }
                    }
                }

                // Parallel unless BulkAPIConcurrencyMode is serial in any letter case.
                string concurrencyMode = "Parallel";

                if (!qvd.WJ(connection.GetAttr("BulkAPIConcurrencyMode")) && "serial".Equals(connection.GetAttr("BulkAPIConcurrencyMode").ToLower()))
                {
                    concurrencyMode = "Serial";
                }

                input.SetAttr("ObjectName", table);
                input.SetAttr("Action", action);
                input.SetAttr("ConcurrencyMode", concurrencyMode);
                input.SetAttr("ContentType", contentType);
                input.SetAttr("ExternalIdColumn", externalIdColumn);
                results.Clear();
                ((qrY)engine).ty(new qlj(), input, handler);

                // The job id is read from the first result of the qlj dispatch. No result means no
                // job exists to attach batches to.
                if (results.b() == 0)
                {
                    throw new qvv("Unable to create a job for the batch!");
                }

                string jobId = ((qmt)results.W(0)).r("id");

                if (batches.b() > 0)
                {
                    results.Clear();
                    quj batchIds = new quj();
                    // Each payload is sent against the same jobId in the aggregate attribute. The
                    // id read from results after each call is collected into batchIds.
                    for (int i = 0; i < batches.b(); i++)
                    {
                        input.SetAttr("id", jobId);
                        input.SetAttr("aggregate", (string)batches.W(i));
                        input.SetAttr("contenttype", contentType);
                        input.SetAttr("temporarydirectory", connection.GetAttr("temporarydirectory"));
                        ((qrY)engine).ty(new qlP(), input, handler);
                        batchIds.Add(((qmt)results.W(0)).r("id"));
                    }

                    // jobid and batchid are left on the shared input after the batches are posted.
                    input.SetAttr("jobid", jobId);
                    input.SetAttr("batchid", ((qmt)results.W(0)).r("id"));
                    // Info#TEMP gets one row of BatchId, JobId and TableName per collected batch
                    // id. It is written only when at least one payload exists.
                    string infoTable = "Info#TEMP";
                    tempTables.T(infoTable);
                    ei[] infoColumns = new ei[]
                    {
                        new ei("BatchId", "VARCHAR", 30),
                        new ei("JobId", "VARCHAR", 30),
                        new ei("TableName", "VARCHAR", 255)
                    };
                    tempTables.Y(infoTable, infoColumns);

                    for (int i = 0; i < batchIds.b(); i++)
                    {
                        string batchId = (string)batchIds.W(i);
                        string[] infoValues = new string[]
                        {
                            batchId,
                            jobId,
                            table
                        };
                        tempTables.r(infoTable, infoColumns, infoValues);
                    }
                }

                tempTables.T(tempTable);
            }

            return handled;
        }

        /// <summary>
        /// Describes a table by running hG on a new attribute set, separate from the shared input.
        /// Every entry in results after the call becomes a column entry, keyed by lowercased name:
        /// "AccountId" is stored under "accountid", which matches the lowercased lookups in both
        /// write paths. Entries already in results are included too, and both callers clear results
        /// after this returns.
        /// </summary>
        protected internal quZ GetColumnInfo(string table, kk handler)
        {
            quZ columns = new quZ();
            qGo languageService = (qGo)engine.Sl("language.service");
            qod connection = languageService.Sh("_connection");
            qod describeInput = engine.SQ();
            describeInput.SetAttr("query:table", table);
            describeInput.SetAttr("sysresults", "TRUE");
            describeInput.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
            ((qrY)engine).ty(new hG(), describeInput, handler);

            for (int i = 0; i < results.b(); i++)
            {
                qmt column = (qmt)results.W(i);
                qer columnInfo = new qer();
                columnInfo.Y = column.r("columnname");
                columnInfo.m = column.r("systemdatatype");
                // Missing or unparseable iskey and isreadonly values default to false.
                columnInfo.L = qvd.J(column.r("iskey"), false);
                columnInfo.G = qvd.J(column.r("isreadonly"), false);
                columns.L(columnInfo.Y.ToLower(), columnInfo);
            }

            return columns;
        }
    }

}
