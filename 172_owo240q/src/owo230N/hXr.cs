using owo230N;
namespace owo230N {
    /// <summary>
    ///  The command object to upload data to Snowflake.
    /// </summary>
    internal class hXr : hXe ,pp ,ggr ,hXg {
        /// <summary>
        ///  Add a query command results to pending query collection.
        /// </summary>
        /// <param name="result"> The data result set from query command.</param>
        public void pv(heX result) {
            pendingResults.Add(result);
        }

        /// <summary>
        ///  Get the data block size.
        /// </summary>
        /// <return> The data block size.</return>
        public string pY() {
            string size = null;
            return size;
        }

        /// <summary>
        ///  Fetch data block by block.
        /// </summary>
        /// <param name="transfer"> The transfer used to request one block of data.
        ///  The content of result set should be added to cache.</param>
        public void nC(rlK transfer) {
            vj(transfer);

            executeUpload();
        }
        /// <summary>
        /// Handle asynchronous read completion event. 
        /// </summary>
        /// <param name="result"> The connection asynchronous completion event argument.</param>
        public void vn(heX result) {
            int iteratorId = OK.Ax(result.kL("_uploaditeratorid"), -1);
            if (!OK.ip(result.kL("_uploadpendingerror"))) {
                lock(syncRoot) {
                    errors.Add(new IT("Upload", result.kL("_uploadpendingerror")));
                }
            }

            if (pendingUploads.ContainsKey(iteratorId)) {
                System.Threading.Interlocked.Increment(ref finishedCount);
                semaphore.Release();
            }
        }
        /// <summary>
        ///  Execute the bulk upload.
        /// </summary>
        private void executeUpload() {
            copyCommand = this.a.sk("sqltext");
            string folderPath = this.a.sk("uploadfolderpath");
            maxThreads = OK.Ax(this.a.sk("MaxThreads"), 1);
            semaphore = new System.Threading.Semaphore(maxThreads, maxThreads);
            uploadCallback = new hUf(this);
            string tableName = this.a.sk("_uploadtablename");

            try {
                pendingResults.Clear();
                string uploadfolderpath = createStage();
                pendingResults.Clear();
                uploadInfo = putFiles(folderPath, uploadfolderpath);
                pendingResults.Clear();
                if(OK.Ao(uploadInfo.i, "AZURE")) {
                    uploadToAzure(tableName);
                } else {
                    uploadToS3(tableName);
                }

                for(int index = 0; index < errors.S(); index++) {
                    IT error = errors.R(index);
                    if(this.g != null) {
                        this.g.r(1, Th.F.l("BulkInsert2"), ZS.K("Uploading the data from '{0}' failed. Exception: '{1}'", new object[] { OK.pz(error) }));
                    }
                }

                pendingResults.Clear();
                runCopy();
            } catch(System.Exception ex) {
                throw new IT("CoreException", OK.pz(ex), ex);
            }
        }
        /// <summary>
        ///  Create a temporary stage for the upload.
        /// </summary>
        /// <returns>The name of the created temporary stage.</returns>
        private string createStage() {
            heX parameters = gVq.K();
            OK.Of(E, parameters, false);
            string stageName = System.Guid.NewGuid().ToString();
            stageName = OK.KQ(stageName, "-", "_");
            stageName = "SYSTEM$BIND_" + stageName;
            string stagename = "CREATE TEMPORARY STAGE {0} file_format=( type=csv date_format='YYYY-MM-DD' time_format='HH24:MI:SS' timestamp_format='YYYY-MM-DD HH24:MI:SSTZH:TZM' field_optionally_enclosed_by='\\\"')";
            string sql = OK.pW(stagename, new object[] { stageName } );
            parameters.qr("sqltext", sql);
            ((rld)this.a).LY(new hXb(), parameters, (ggr)this);
            for(int index = 0; index < pendingResults.S(); index++) {
                heX row = pendingResults.R(index);
                if(OK.At(row.kL("@isschema"), false)) {
                    continue;
                }
                string status = row.kL("status");
                if(status.IndexOf("successfully created") < 0) {
                    throw new IT("CoreException", row.kL("message"));
                }
            }

            return stageName;
        }
        /// <summary>
        ///  Use PutCommand to put local file to blob storage or s3.
        /// </summary>
        /// <param name="folderPath"> The local folder path.</param>
        /// <param name="stageName"> The tmp folder path.</param>
        /// <returns> Upload info which will be used to upload to s3.</returns>
        private hXU putFiles(string folderPath, string stageName) {
            heX parameters = gVq.K();
            OK.Of(E, parameters, false);
            string fileId;
            {
                fileId = System.Guid.NewGuid().ToString();
            }

            string stagePath = "@" + stageName + "/" + fileId;
            string putCommand = "PUT 'file://{0}*' '{1}' overwrite=true auto_compress=false source_compression=gzip";
            string sql = OK.pW(putCommand, new object[] { folderPath, stagePath } );
            sql = OK.KQ(sql, "\\", "\\\\\\\\");
            parameters.qr("sqltext", sql);

            hhb requestUrl = new hhb();
            string url = E.kL("url");
            if(url[url.Length - 1] != '/') {
                url += "/";

            }
            requestUrl.kE(url).kE("queries/v1/query-request").kE("?").kE("requestId=").kE(System.Guid.NewGuid().ToString());
            hhJ request = vk(parameters);
            string body = hXe.vt(request);

            string response = this.O(requestUrl.ToString(), body, E.kL("_persist_sessiontoken"));

            hXU info = parseUploadInfo(response);
            info.x = stagePath;

            hXU result = info;
            return result;
        }
        /// <summary>
        ///  Run the copy command that loads the staged files.
        /// </summary>
        private void runCopy() {
            heX parameters = gVq.K();
            OK.Of(E, parameters, false);
            parameters.qr("sqltext", copyCommand);
            parameters.qr("stagepath", uploadInfo.x);
            ((rld)this.a).LY(new hXb(), parameters, (ggr)this);
            heX output = this.a.gI();
            for(int index = 0; index < pendingResults.S(); index++) {
                heX row = pendingResults.R(index);
                if(OK.At(row.kL("@isschema"), false)) {
                    continue;
                } else {
                    OK.Of(row, output, false);
                    break;
                }
            }

            this.a.gY();
        }

        /// <summary>
        ///  Parse the returned upload info.
        /// </summary>
        /// <param name="json"> The upload info xml.</param>
        /// <returns> The instance of UploadInfo.</returns>
        private hXU parseUploadInfo(string json) {
            rO parser = new rO();
            parser.v(json);
            parser.x(true);
            parser.i();
            parser.S("/json/success");
            if(OK.At(parser.J(), false)) {
                hXU info = new hXU();
                string key;
                string value;

                parser.S("/json/data/encryptionMaterial");
                for(int index = 0; index < parser.S(); index++) {
                    key = parser.i(index);
                    value = OK.ix(parser.E(index), true);
                    if(!OK.ip(key) && !OK.ip(value)) {
                        info.c.nk(key, value);
                    }
                }

                parser.S("/json/data/stageInfo/location");
                info.W = OK.ix(parser.J(), true);
                parser.S("/json/data/stageInfo/locationType");
                info.i = OK.ix(parser.J(), true);
                parser.S("/json/data/stageInfo/region");
                info.M = OK.ix(parser.J(), true);
                parser.S("/json/data/stageInfo/storageAccount");
                info.p = OK.ix(parser.J(), true);
                parser.S("/json/data/stageInfo/endPoint");
                info.q = OK.ix(parser.J(), true);
                parser.S("/json/data/stageInfo/creds");
                for(int index = 0; index < parser.S(); index++) {
                    key = parser.i(index);
                    value = OK.ix(parser.E(index), true);
                    if(!OK.ip(key) && !OK.ip(value)) {
                        info.f.nk(key, value);
                    }
                }


                string location = info.W;
                if(OK.Ao(info.i, "AZURE")) {
                    info.A = location;
                }
                else if(location.Contains("/"))
                {
                    info.A = hhC.B(location, location.IndexOf("/") + 1);
                    info.W = hhC.Lb(location, 0, location.IndexOf("/"));
                }
                else
                {
                    info.A = "";
                    info.W = location;
                }

                hXU result = info;
                return result;
            }

            parser.S("/json/message");
            throw new IT("CoreException", parser.J());
        }
        /// <summary>
        ///  Read all rows from the reader into the data block transfer.
        /// </summary>
        /// <param name="columnCount"> The number of parameter.</param>
        /// <param name="reader"> The data reader.</param>
        /// <param name="needInQuotes"> The description of needInQuotes.</param>
        /// <param name="columnTypes"> The description of ColumnType.</param>
        /// <param name="transfer"> The data block transfer.</param>
        private void readRows(int columnCount, Xd reader, bool[] needInQuotes, string[] columnTypes, hUq transfer) {
            while(reader.nF()) {
                formatRow(columnCount, reader, needInQuotes, columnTypes, transfer);
            }

            transfer.W();
        }
        /// <summary>
        ///  Upload the data blocks to blob storage.
        /// </summary>
        /// <param name="tableName"> The name of some temp table.</param>
        private void uploadToAzure(string tableName) {
            string memoryTableName = this.a.sk("_uploadmemorytablename");
            int columnCount = this.a.ss("_uploadcolumntype");
            string[] parameterColumnTypes = new string[columnCount];
            bool[] needinquotes = new bool[columnCount];
            for(int index = 0; index < columnCount; index++) {
                parameterColumnTypes[index] = this.a.aI("_uploadcolumntype", index);
                needinquotes[index] = vg(parameterColumnTypes[index]);
            }

            Af connection = (Af)this.a.sw("connection");
            int size = getPartSize(uploadInfo.i, connection);
            hUq transfer = new hUq(size, connection);
            XC statement = connection.XM();
            Xd reader = statement.B(new gAX(memoryTableName));
            readRows(columnCount, reader, needinquotes, parameterColumnTypes, transfer);

            int count = transfer.e();
            while(true) {
                if(!semaphore.WaitOne(20)) {
                    continue;
                }

                TV datablock1 = transfer.B();
                if(datablock1 == null) {
                    break;
                }
                else
                {
                    uploadAzurePart(tableName, datablock1);
                }
            }

            do {
                bool lockTaken = false;
                try {
                    System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                    System.Threading.Monitor.Wait(syncRoot, 20);
                }
                finally {
                    if(lockTaken)
                    {
                        System.Threading.Monitor.Exit(syncRoot);
                    }
                }
            } while(finishedCount < count) ;

            waitForUploads();
        }

        private void uploadToS3(string tableName) {
            string memoryTableName = this.a.sk("_uploadmemorytablename");
            int columnCount = this.a.ss("_uploadcolumntype");
            string[] parameterColumnTypes = new string[columnCount];
            bool[] needinquotes = new bool[columnCount];
            for(int index = 0; index < columnCount; index++) {
                parameterColumnTypes[index] = this.a.aI("_uploadcolumntype", index);
                needinquotes[index] = vg(parameterColumnTypes[index]);
            }

            Af connection = (Af)this.a.sw("connection");
            int size = getPartSize(uploadInfo.i, connection);
            hUq transfer = new hUq(size, connection);
            XC statement = connection.XM();
            Xd reader = statement.B(new gAX(memoryTableName));
            readRows(columnCount, reader, needinquotes, parameterColumnTypes, transfer);

            int count = transfer.e();
            while(true) {
                if(!semaphore.WaitOne(20)) {
                    continue;
                }

                TV datablock1 = transfer.B();
                if(datablock1 == null) {
                    break;
                }
                else
                {
                    uploadS3Part(tableName, datablock1);
                }
            }

            do {
                bool lockTaken = false;
                try {
                    System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                    System.Threading.Monitor.Wait(syncRoot, 20);
                }
                finally {
                    if(lockTaken)
                    {
                        System.Threading.Monitor.Exit(syncRoot);
                    }
                }
            } while(finishedCount < count) ;

            waitForUploads();
        }

        private int getPartSize(string locationType, Af connection) {
            int size = 0;
            if(OK.Ao(locationType, "s3")) {
                size = connection.hb("AWSPARTSLIMITATION", 10 * 1024 * 1024);
                if (size < 10485760)
                {
                    size = 10485760;
                }
            } else if(OK.Ao(locationType, "azure")) {
                size = connection.hb("AZUREPARTSLIMITATION", 20 * 1024 * 1024);
            }

            return size;
        }
        /// <summary>
        ///  Use s3upload to upload block to s3.
        /// </summary>
        /// <param name="tableName"> The name of temp table.</param>
        /// <param name="block"> The body part.</param>
        private void uploadS3Part(string tableName, TV block) {
            heX parameters = this.a.gt();
            OK.Of(E, parameters, false);
            parameters.qr("_s3uploadtablename", tableName);
            parameters.qr("_storagetype", "aws");
            parameters.qr("_uploaditeratorid", OK.Az(blockIndex));
            parameters.qr("_s3region", uploadInfo.M);
            parameters.qr("_s3resourcepath", uploadInfo.A);
            parameters.qr("_s3bucket", uploadInfo.W);
            parameters.qr("_s3accesskey", uploadInfo.f.V("AWS_ID"));
            parameters.qr("_s3secretkey", uploadInfo.f.V("AWS_SECRET_KEY"));
            parameters.qr("_s3securitytoken", uploadInfo.f.V("AWS_TOKEN"));
            parameters.qr("_querystagesmkid", uploadInfo.c.V(""));
            parameters.qr("_querystagequeryid", uploadInfo.c.V("queryId"));
            parameters.qr("_querytagemasterkey", uploadInfo.c.V("queryStageMasterKey"));

            hhN metadata = new hhN();
            hUb bodyPart = new hUb();
            bodyPart.x(block);

            hem command = hem.S((rld)this.a, bodyPart, parameters, metadata, uploadCallback, true);

            if(command != null) {
                pendingUploads.nk(blockIndex, command);
                blockIndex++;
            }
        }
        /// <summary>
        ///  Use azureupload to upload block to blob storage.
        /// </summary>
        /// <param name="tableName"> The name of temp table.</param>
        /// <param name="block"> The body part.</param>
        private void uploadAzurePart(string tableName, TV block) {
            heX parameters;
            {
                parameters = this.a.gt();
            }

            OK.Of(E, parameters, false);
            parameters.qr("_uploadtablename", tableName);
            parameters.qr("_storagetype", "azure");
            parameters.qr("_azureendpoint", uploadInfo.q);
            parameters.qr("_uploaditeratorid", OK.Az(blockIndex));
            parameters.qr("_querystagesmkid", uploadInfo.c.V(""));
            parameters.qr("_azurestorageaccount", uploadInfo.p);
            parameters.qr("_querystagequeryid", uploadInfo.c.V("queryId"));
            parameters.qr("_azureresourcepath", uploadInfo.W);
            parameters.qr("_azuresastoken", uploadInfo.f.V("AZURE_SAS_TOKEN"));
            parameters.qr("_querytagemasterkey", uploadInfo.c.V("queryStageMasterKey"));

            hhN metadata = new hhN();
            hUb bodyPart = new hUb();
            bodyPart.x(block);


            hem command = hem.S((rld)this.a, bodyPart, parameters, metadata, uploadCallback, true);

            if(command != null) {
                pendingUploads.nk(blockIndex, command);
                blockIndex++;
            }
        }

        /// <summary>
        ///  Wait for all commands to finish upload.
        /// </summary>
        private void waitForUploads() {
            hhg keys = pendingUploads.O();
            while(keys.vq()) {
                int id = (int)keys.va();
                hem command = pendingUploads.V(id);
                if(!command.J()) {
                    command.W(null);
                }
            }

            pendingUploads.Clear();
        }
        /// <summary>
        ///  Format each block data.
        /// </summary>
        /// <param name="columnCount"> Parameter count.</param>
        /// <param name="reader"> Data block content buffer.</param>
        /// <param name="needInQuotes"> Data to block.</param>
        /// <param name="columnTypes"> Corresponding column database type.</param>
        /// <param name="transfer"> Format data block.</param>
        private void formatRow(int columnCount, Xd reader, bool[] needInQuotes, string[] columnTypes, hUq transfer) {
            for(int column = 0; column < columnCount; column++) {
                string columnType = columnTypes[column];
                string blockdata;
                if(OK.Ao(columnType, "binary")) {
                    int sum = 0;
                    TV content = new TV();
                    byte[] buff = new byte[1024];
                    while(true) {
                        int count = reader.oa(column, buff, 0, buff.Length);
                        if(count <= 0) {
                            break;
                        }

                        sum += count;
                        content.A(buff, 0, count);
                    }

                    blockdata = OK.pp(OK.iY(content.D(0, sum), false), "ISO8859-1");
                } else {
                    blockdata = reader.na(column);
                    if(needInQuotes[column]) {
                        if(OK.ip(blockdata)) {
                            blockdata = null;
                        } else {
                            IK dateValue = IK.K(blockdata);
                            if(OK.Ao(columnTypes[column], "date")) {
                                blockdata = dateValue.hM("yyyy-MM-dd");
                            } else if(OK.Ao(columnTypes[column], "time")) {
                                blockdata = dateValue.hM("");
                            } else {
                                blockdata = dateValue.hM("");
                            }
                        }
                    }
                }

                transfer.K(OK.pg(quoteCsv(blockdata)), false);
                if(column + 1 < columnCount) {
                    transfer.K(fieldSeparator, false);
                }
            }

            transfer.K(rowSeparator, true);
        }
        /// <summary>
        /// Quote a value for the comma separated upload format.
        /// </summary>
        /// <param name="value"> The value to quote.</param>
        /// <returns> The quoted value.</returns>
        private string quoteCsv(string value) {
            if (value == null) return "";
            if (value.Length == 0)  return "\"\"";

            string blockdata;
            if (value.IndexOf('"') >= 0 || value.IndexOf('\n') >= 0 || value.IndexOf(',') >= 0 || value.IndexOf('\\') >= 0) {
                blockdata = '"' + value.Replace("\"", "\"\"") + '"';
            }
            else
            {
                blockdata = value;
            }
            return blockdata;
        }


        private static byte[] fieldSeparator = new byte[] { 44 };

        private static byte[] rowSeparator = new byte[] { 10 };
        /// <summary>
        ///  Callback for finished upload commands.
        /// </summary>
        private hUf uploadCallback;
        /// <summary>
        ///  dstLocation structure info.
        /// </summary>
        private hXU uploadInfo = null;
        /// <summary>
        ///  Copy command.
        /// </summary>
        private string copyCommand = "";
        /// <summary>
        ///  The pending query result collection.
        /// </summary>
        private hrl<heX> pendingResults = new hrl<heX>();
        /// <summary>
        ///  Max thread in thread pool to process Upload command.
        /// </summary>
        private int maxThreads = 0;
        /// <summary>
        ///  Use this semaphore to indicate thread is can process Upload command.
        /// </summary>
        private System.Threading.Semaphore semaphore = null;
        /// <summary>
        ///  Lock parameter to make thread access sequently.
        /// </summary>
        private object syncRoot = new object();
        /// <summary>
        ///  Block number.
        /// </summary>
        private int blockIndex = 1;
        /// <summary>
        ///  Pending upload command collection.
        /// </summary>
        private rVp<int, hem> pendingUploads = new rVp<int, hem>();
        /// <summary>
        ///  Count of finished request.
        /// </summary>
        private int finishedCount = 0;
        /// <summary>
        ///  The error collection.
        /// </summary>
        private hrl<IT> errors = new hrl<IT>();
    }
}
