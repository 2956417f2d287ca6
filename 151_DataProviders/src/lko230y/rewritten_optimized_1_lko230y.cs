/*
 * Runs data-loading work on a Databricks cluster, reads typed cells from a columnar result batch,
 * and models Spark SQL CREATE TABLE and CREATE VIEW statements. DatabricksApiUtils writes a
 * generated PySpark script to a local file, uploads it to DBFS, submits it as a one-off run on an
 * existing cluster, polls once per second until the run stops reporting the running state, then
 * removes the local and remote copies. Each REST call builds a new request that uses host
 * settings.s and a bearer token from settings.X. BinaryHiveResultSet returns a cell's raw value
 * when the column's declared type equals the requested one and otherwise converts it from text.
 * CreateTableCommand and CreateViewCommand parse a statement, keep its original SQL and trailing
 * text, and rebuild statement text on request; their clones copy every parsed field.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

namespace lko230y
{
    /// <summary>
    /// Holds per-upload state. OpenFile sets the file name, both paths and the open handle, and
    /// Write, Close, UploadFile, DeleteLocalFile, DeleteRemoteFile and SubmitJob with a null script
    /// path all read those fields, so OpenFile has to run first. clusterId is filled on first use
    /// by GetClusterId and then reused.
    /// </summary>
    internal sealed class DatabricksApiUtils
    {
        private wJ connection;
        /// <summary>
        /// Set by GetClusterId the first time it is called and returned as-is afterwards.
        /// </summary>
        private string clusterId;
        private Jmx settings;
        private string fileName;
        private string localPath;
        /// <summary>
        /// Set by OpenFile. UploadFile writes to this path, DeleteRemoteFile removes it, and
        /// SubmitJob runs it when it is given no script path.
        /// </summary>
        private string remotePath;
        private JJQ localFile;
        /// <summary>
        /// Starts from localFile.I() when the file is opened and grows by the byte count of each
        /// Write. Only GetFileLength reads it.
        /// </summary>
        private long fileLength;

        internal DatabricksApiUtils(wJ connection, Jmx settings)
        {
            this.connection = connection;
            this.settings = settings;
            fileLength = 0L;
        }

        /// <summary>
        /// Calls the DBFS mkdirs endpoint for the folder
        /// /FileStore/shared_uploads/&lt;settings.f&gt;, which is the same folder OpenFile builds
        /// remote paths under. Any failure is rethrown as a plain Exception that carries only the
        /// formatted text from aE.Ji(ex), so callers cannot catch it by its original type.
        /// </summary>
        public static void CreateUploadDirectory(Jmx settings, wJ connection)
        {
            JRG config = FUx.R();
            iG.X(config, connection);
            JD request = new JD(config, connection.OH());
            request.FY("DatabricksClusterApi");
            request.adg("https://" + settings.s + "/api/2.0/dbfs/mkdirs");
            request.FR("Bearer " + settings.X);
            request.Fa("application/json");
            JJ client = new JJ(request, true);
            try
            {
                client.v(@"{""path"":""/FileStore/shared_uploads/" + settings.f + @"""}");
                client.o();
            }
            catch (System.Exception ex)
            {
                throw new System.Exception(aE.JR("Failed to call the mkdirs api, error message: {0}", aE.Ji(ex)));
            }
        }

        /// <summary>
        /// Wraps SQL text in a single PySpark statement line that ends with a newline. aE.FV
        /// receives the double quote and a backslash-plus-quote pair, so quotes inside the SQL do
        /// not end the Python string literal early.
        /// </summary>
        public static string BuildSparkSql(string sql)
        {
            string script = "spark.sql(\"" + aE.FV(sql, "\"", "\\\"") + "\");\n";
            return script;
        }

        /// <summary>
        /// Asks the DBFS get-status endpoint about path and returns the is_dir field of the first
        /// parsed JSON result, or false if there is no result. A failed call does not always throw.
        /// The error body is parsed for error_code, and RESOURCE_DOES_NOT_EXIST is treated as "not
        /// a directory". Any other code throws an exception that includes the path and the raw
        /// response. The path is appended to the query string exactly as given.
        /// </summary>
        public static bool IsDirectory(Jmx settings, wJ connection, string path)
        {
            JRG config = FUx.R();
            iG.X(config, connection);
            JD request = new JD(config, connection.OH());
            request.FY("DatabricksClusterApi");
            request.adg("https://" + settings.s + "/api/2.0/dbfs/get-status?path=" + path);
            request.FR("Bearer " + settings.X);
            JJ client = new JJ(request, true);
            JQ reader = new JQ();
            bool isDir = false;
            string response = null;
            try
            {
                response = reader.k(client);
                var parser = new nJ(new JGa().I());
                parser.G(response, "/json");
                var results = parser.e();
                if (results.YV() > 0)
                {
                    isDir = aE.FO(results.Lx(0).uV("is_dir"), false);
                }
            }
            catch (System.Exception ex)
            {
                // In the error path the response text is taken from reader.S() instead of the
                // value of the failed reader.k call, and it is then parsed the same way to find
                // error_code.
                response = reader.S();
                var parser = new nJ(new JGa().I());
                parser.G(response, "/json");
                var results = parser.e();
                string errorCode = "";
                if (results.YV() > 0)
                {
                    errorCode = results.Lx(0).uV("error_code");
                }
                if (aE.Fh(errorCode, "RESOURCE_DOES_NOT_EXIST"))
                {
                    isDir = false;
                }
                else
                {
                    string message = "Failed to check the dir status, path: {0}, error message: {1}, raw response: {2}";
                    throw new System.Exception(aE.BZ(message, new string[] { path, aE.Ji(ex), response }));
                }
            }
            bool result = isDir;
            return result;
        }

        /// <summary>
        /// The local path is built from aE.R() and the name. The remote path has the form
        /// /FileStore/shared_uploads/&lt;settings.f&gt;/&lt;name&gt;, so a name of job.py with
        /// settings.f of u gives /FileStore/shared_uploads/u/job.py. The file is opened in "rw"
        /// mode, and fileLength is initialized from it.
        /// </summary>
        public void OpenFile(string name)
        {
            fileName = name;
            localPath = aE.U(aE.R(), fileName);
            remotePath = "/FileStore/shared_uploads/" + settings.f + "/" + fileName;
            localFile = new JJQ(localPath, "rw");
            fileLength = localFile.I();
        }

        /// <summary>
        /// fileLength grows by the length of the byte array from aE.Jc, not by text.Length, so the
        /// two differ for any character that encodes to more than one byte.
        /// </summary>
        public void Write(string text)
        {
            byte[] bytes = aE.Jc(text);
            fileLength += bytes.Length;
            localFile.F(bytes);
        }

        /// <summary>
        /// LoadCsvIntoTable calls this after the last Write and before UploadFile and
        /// DeleteLocalFile.
        /// </summary>
        public void Close()
        {
            localFile.U();
        }

        /// <summary>
        /// Posts the local file as the multipart field "contents", with the form field "path" set
        /// to remotePath. When useHttp2 is set, the request is given "2" through Jl. The method
        /// returns true on success and never returns false, because every failure is thrown. Up to
        /// maxRetries + 1 sends happen. For example, with maxRetries 3, failures on attempts 1 to 3
        /// each sleep and retry, and a failure on attempt 4 is thrown.
        /// </summary>
        public bool UploadFile(bool useHttp2)
        {
            JRG config = FUx.R();
            iG.X(config, connection);
            JD request = new JD(config, connection.OH());
            request.FY("DatabricksClusterApi");
            if (useHttp2)
            {
                request.Jl("2");
            }
            request.adg("https://" + settings.s + "/api/2.0/dbfs/put");
            request.FR("Bearer " + settings.X);
            request.Fa("multipart/form-data");
            request.c("*/*");
            request.B("Accept-Encoding", "gzip, deflate, br");
            request.B("Connection", "keepalive");
            JJ client = new JJ(request, true);
            client.U("path", remotePath);
            client.m("contents", localPath);
            System.Exception error = null;
            // This value is passed to Thread.Sleep, so it is read as milliseconds.
            int retryInterval = FGw.n(connection);
            int maxRetries = FGw.m(connection);
            int attempt = 0;
            while (true)
            {
                try
                {
                    attempt++;
                    client.n();
                    error = null;
                    break;
                }
                catch (YO ex)
                {
                    Om retryable = null;
                    // The retryable Om is either the caught YO itself or, when aE.JV(ex,
                    // typeof(Om)) reports one, the first Om found by walking the InnerException
                    // chain.
                    if (ex is Om omError)
                    {
                        retryable = omError;
                    }
                    else if (aE.JV(ex, typeof(Om)))
                    {
                        var inner = ex.InnerException;
                        while (inner != null && !(inner is Om))
                        {
                            inner = inner.InnerException;
                        }
                        if (inner is Om innerOm)
                        {
                            retryable = innerOm;
                        }
                    }
                    if (retryable == null)
                    {
                        // A YO that neither is nor wraps an Om is rethrown at once with its
                        // original stack, and no retry happens.
                        throw;
                    }
                    if (attempt > maxRetries)
                    {
                        error = retryable;
                        break;
                    }
                    // A positive h() from the error replaces the interval for this wait and for
                    // every later wait, because retryInterval is never reset.
                    if (retryable.h() > 0)
                    {
                        retryInterval = retryable.h();
                    }
                    Log(1, Zx.A("Retrying the request attempt number [{0}] after finding error: {1}", new object[] { attempt, aE.Ji(retryable) }));
                    System.Threading.Thread.Sleep(retryInterval);
                }
                catch (System.Exception ex)
                {
                    // Any exception that is not a YO stops the loop after the first failure and is
                    // thrown after the loop.
                    error = ex;
                    break;
                }
            }
            if (error != null)
            {
                throw error;
            }
            bool success = error == null;
            return success;
        }

        /// <summary>
        /// Removes remotePath recursively. Failures are only logged at level 3 and never thrown, so
        /// when this runs in LoadCsvIntoTable's finally block, its errors do not replace the
        /// exception from the job.
        /// </summary>
        public void DeleteRemoteFile()
        {
            try
            {
                JRG config = FUx.R();
                iG.X(config, connection);
                JD request = new JD(config, connection.OH());
                request.FY("DatabricksClusterApi");
                request.adg("https://" + settings.s + "/api/2.0/dbfs/delete");
                request.FR("Bearer " + settings.X);
                request.Fa("application/json");
                request.c("*/*");
                request.B("Accept-Encoding", "gzip, deflate, br");
                JJ client = new JJ(request, true);
                client.v(@"{""path"":""" + remotePath + @""",""recursive"":true}");
                client.o();
            }
            catch (System.Exception ex)
            {
                Log(3, aE.JR("Failed to delete upload file, error message: {0}", aE.Ji(ex)));
            }
        }

        public void DeleteLocalFile()
        {
            // Deletes the localPath set by OpenFile. LoadCsvIntoTable calls it before
            // DeleteRemoteFile.
            aE.Fn(localPath);
        }

        /// <summary>
        /// Generates a PySpark script that reads the CSV at csvPath with an explicit schema, a
        /// header row, multiline records and a backtick as the quote character. The script casts
        /// each column in schema.F to Binary and appends the rows to tableName in delta or hive
        /// format. A separate DatabricksApiUtils instance does the file work, so this object's own
        /// path fields and cached cluster id are neither changed nor used. The finally block
        /// deletes both script copies whether submitting or polling succeeds or throws.
        /// </summary>
        public void LoadCsvIntoTable(xFn.yO table, string csvPath, string scriptName, xFn.yZ schema, bool useDelta)
        {
            string tableName = table.l();
            var uploader = new DatabricksApiUtils(connection, settings);
            uploader.OpenFile(scriptName);
            string format = useDelta ? "delta" : "hive";
            uploader.Write("from pyspark.sql.types import ByteType, ShortType, IntegerType, LongType, FloatType, DoubleType, DecimalType, StringType, BinaryType, BooleanType, TimestampType, DateType, ArrayType, MapType, StructType, StructField\n");
            uploader.Write("custom_schema = StructType([\n");
            string field, column;
            using (var fieldIter = schema.R.y())
            {
                while (fieldIter.MoveNext())
                {
                    field = fieldIter.get_Current();
                    // Each item from schema.R is written unchanged on its own line inside
                    // StructType([...]), so it must already be a valid Python expression. The
                    // comma left after the last item is still valid in a Python list.
                    uploader.Write("  " + field + ",\n");
                }
            }
            uploader.Write("])\n");
            // csvPath is placed inside single quotes in the generated Python line, which is
            // followed by a newline.
            uploader.Write("df = spark.read.format(\"csv\").schema(custom_schema).option(\"multiline\", True).option(\"header\", True).option(\"quote\", \"`\").load('" + csvPath + "')\n");
            // The df expression, its withColumn calls and the write call are written without
            // newlines, so they form one Python statement. With columns a and b the result is
            // df.withColumn("a", df["a"].cast("Binary")).withColumn("b",
            // df["b"].cast("Binary")).write...
            uploader.Write("df");
            using (var columnIter = schema.F.y())
            {
                while (columnIter.MoveNext())
                {
                    column = columnIter.get_Current();
                    // In the template, {0} and {1} both receive the same column name, so each
                    // column is replaced by its own value cast to Binary.
                    uploader.Write(aE.BZ(".withColumn(\"{0}\", df[\"{1}\"].cast(\"Binary\"))", new string[] { column, column }));
                }
            }
            // Append mode adds the loaded rows to the table without replacing its existing rows.
            uploader.Write(".write.mode(\"append\").format(\"" + format + "\").saveAsTable(\"" + tableName + "\")\n");
            uploader.Close();
            string cluster = uploader.GetClusterId();
            Log(3, "Begin to upload python scripts, file name: " + uploader.GetFileName());
            // The upload always uses the default protocol here, because useHttp2 is false.
            uploader.UploadFile(false);
            Log(3, "Upload completed");
            try
            {
                // A null script path makes SubmitJob run the script that was just uploaded to the
                // uploader's remotePath.
                string runId = uploader.SubmitJob(cluster, null);
                int state;
                // The loop sleeps before each check, so the first state request is made one second
                // after submission. GetJobState throws on failure, so the loop only ends normally
                // when it gets JobStateFinished.
                do
                {
                    System.Threading.Thread.Sleep(1000);
                    state = uploader.GetJobState(runId);
                } while (state == JobStateRunning);
            }
            finally
            {
                uploader.DeleteLocalFile();
                uploader.DeleteRemoteFile();
            }
        }

        /// <summary>
        /// Runs a script that is already at scriptPath, with no upload and no cleanup, and polls
        /// the same way LoadCsvIntoTable does. SubmitJob adds the "dbfs:" prefix to the path. If
        /// scriptPath fails SubmitJob's aE.BF check, remotePath is used instead, and that needs
        /// OpenFile to have run.
        /// </summary>
        public void RunScript(string scriptPath)
        {
            string cluster = GetClusterId();
            string runId = SubmitJob(cluster, scriptPath);
            int state;
            bool running;
            do
            {
                System.Threading.Thread.Sleep(1000);
                state = GetJobState(runId);
                running = state == JobStateRunning;
            } while (running);
        }

        /// <summary>
        /// Takes the last element of JJs.F(httpPath, "/") from the connection's HTTPPath setting
        /// and caches it. Later changes to HTTPPath have no effect on this instance. If that
        /// element also fails the aE.BF check, an exception containing the HTTPPath value is thrown
        /// and nothing is cached.
        /// </summary>
        public string GetClusterId()
        {
            string httpPath;
            string[] parts;
            string result;
            bool missing = aE.BF(clusterId);
            if (missing)
            {
                httpPath = connection.OM("HTTPPath");
                parts = JJs.F(httpPath, "/");
                clusterId = parts[parts.Length - 1];
                missing = aE.BF(clusterId);
                if (missing)
                {
                    throw new System.Exception("Failed to get cluster id, HttpPath: " + httpPath);
                }
            }
            result = clusterId;
            return result;
        }

        /// <summary>
        /// Submits a one-time run with a spark_python_task on the existing cluster and returns
        /// run_id from the first parsed result. The script path gets a "dbfs:" prefix, so
        /// remotePath /FileStore/shared_uploads/u/job.py becomes
        /// dbfs:/FileStore/shared_uploads/u/job.py. The "Cannot get job id" exception is thrown
        /// inside the try block, so the catch wraps it again together with the raw response.
        /// </summary>
        public string SubmitJob(string cluster, string scriptPath)
        {
            JRG config = FUx.R();
            iG.X(config, connection);
            JD request = new JD(config, connection.OH());
            request.FY("DatabricksClusterApi");
            request.adg("https://" + settings.s + "/api/2.0/jobs/runs/submit");
            request.FR("Bearer " + settings.X);
            request.Fa("application/json");
            JJ client = new JJ(request, true);
            string pythonFile = aE.BF(scriptPath) ? remotePath : scriptPath;
            string body = "{\"run_name\":\"EvdeFen Databricks Batch Job\",\"existing_cluster_id\":\"" + cluster + "\",\"spark_python_task\":{\"python_file\":\"dbfs:" + pythonFile + "\"}}";
            client.v(body);
            var reader = new JQ();
            string response = null;
            string result;
            try
            {
                response = reader.X(client);
                var parser = new nJ(new JGa().I());
                parser.G(response, "/json");
                var results = parser.e();
                string runId = null;
                if (results.YV() > 0)
                {
                    runId = results.Lx(0).uV("run_id");
                }
                if (aE.BF(runId))
                {
                    throw new System.Exception("Cannot get job id from response message, cluster id: " + cluster);
                }
                result = runId;
            }
            catch (System.Exception ex)
            {
                string message = @"Failed to run job, error message: {0}, raw response: {1}";
                throw new System.Exception(aE.BZ(message, new string[] { aE.Ji(ex), response }));
            }
            return result;
        }

        /// <summary>
        /// Maps the run state to a result. TERMINATED with SUCCESS returns JobStateFinished.
        /// TERMINATED with TIMEDOUT throws Om. Any other TERMINATED result, and the SKIPPED and
        /// INTERNAL_ERROR states, throw with the state message or a fallback hint plus the raw
        /// response. Every other life-cycle value, such as PENDING or RUNNING, returns
        /// JobStateRunning, so the callers keep polling.
        /// </summary>
        public int GetJobState(string runId)
        {
            JRG config = FUx.R();
            iG.X(config, connection);
            JD request = new JD(config, connection.OH());
            request.FY("DatabricksClusterApi");
            request.adg("https://" + settings.s + "/api/2.0/jobs/runs/get?run_id=" + runId);
            request.FR("Bearer " + settings.X);
            request.Fa("application/json");
            JJ client = new JJ(request, true);
            JQ reader = new JQ();
            Log(3, "Begin to check job state, run id: " + runId);
            string response = reader.k(client);
            var parser = new nJ(new JGa().I());
            parser.G(response, "/json");
            var results = parser.e();
            string lifeCycleState = null;
            string resultState = null;
            string stateMessage = null;
            if (results.YV() > 0)
            {
                lifeCycleState = results.Lx(0).uV("state_life_cycle_state");
                resultState = results.Lx(0).uV("state_result_state");
                stateMessage = results.Lx(0).uV("state_state_message");
            }
            // A response with no life-cycle state is treated as an error, not as a running job, so
            // polling stops instead of looping forever.
            if (aE.BF(lifeCycleState))
            {
                throw new System.Exception("Cannot get life cycle state from response, job id: " + runId);
            }
            bool failed = false;
            if (aE.Fh(lifeCycleState, "TERMINATED"))
            {
                if (aE.Fh(resultState, "SUCCESS"))
                {
                    return JobStateFinished;
                }
                if (aE.Fh(resultState, "TIMEDOUT"))
                {
                    throw new Om("[DatabricksApiUtils]", "The run was stopped after reaching the timeout.");
                }
                failed = true;
            }
            else if (aE.Fh(lifeCycleState, "SKIPPED") || aE.Fh(lifeCycleState, "INTERNAL_ERROR"))
            {
                failed = true;
            }
            else
            {
                return JobStateRunning;
            }
            if (failed)
            {
                if (aE.BF(stateMessage))
                {
                    stateMessage = "The state message is empty, please login to Databricks and go to [Side bar] -> [Compute] -> [your_cluster] -> [Driver Logs] to view the error details.";
                }
                string message = @"Failed to run job, job id: {0}, error message: {1}, raw response: {2}";
                throw new System.Exception(aE.BZ(message, new string[] { runId, stateMessage, response }));
            }
            return JobStateFinished;
        }

        private void Log(int level, string message)
        {
            // Logging is skipped when connection.OH() returns null. The same object is passed to
            // every request constructor in this class.
            bool hasLogger = connection.OH() != null;
            if (hasLogger)
            {
                connection.OH().EJ(level, "[DatabricksApiUtils] ", message);
            }
        }

        public string GetLocalPath()
        {
            string result = localPath;
            return result;
        }

        public string GetFileName()
        {
            string result = fileName;
            return result;
        }

        public string GetRemotePath()
        {
            string result = remotePath;
            return result;
        }

        public long GetFileLength()
        {
            long result = fileLength;
            return result;
        }

        /// <summary>
        /// GetJobState only ever returns JobStateFinished or JobStateRunning. No method here
        /// produces JobStateNone.
        /// </summary>
        public static int JobStateNone = 0;
        public static int JobStateFinished = 1;
        public static int JobStateRunning = 2;
    }

    /// <summary>
    /// Serves cell values for the current row index erh from the column batch that erl.l() returns,
    /// using the per-column descriptors in erg for type checks.
    /// </summary>
    internal class BinaryHiveResultSet : JlU
    {
        public BinaryHiveResultSet(FDR b, TTableSchema d, TOperationHandle e, JlZ f, int g, int j, JTF l, Ds n)
            : base(b, d, e, f, g, j, l, n)
        {
        }

        /// <summary>
        /// The value kinds are tested in a fixed order, and the first one whose isset flag is true
        /// is used. For every kind, JlU.w(erh, ...) is checked first and can return null. After
        /// that, if the descriptor's k() equals sqlType, the element is returned unchanged, such as
        /// a byte[] for binary columns. Otherwise the value goes through ToString and erk.F. String
        /// columns always take the conversion path.
        /// </summary>
        public override object su(int columnIndex, int sqlType)
        {
            TColumn column = erl.l()[columnIndex];
            object value;
            if (column.__isset.stringVal)
            {
                if (JlU.w(erh, column.n().F()))
                {
                    return null;
                }
                value = column.n().R()[erh];
            }
            else if (column.__isset.binaryVal)
            {
                if (JlU.w(erh, column.c().F()))
                {
                    return null;
                }
                if (erg[columnIndex].k() == sqlType)
                {
                    return column.c().R()[erh];
                }
                value = Encoding.UTF8.GetString(column.c().R()[erh]);
            }
            else if (column.__isset.boolVal)
            {
                if (JlU.w(erh, column.A().F()))
                {
                    return null;
                }
                if (erg[columnIndex].k() == sqlType)
                {
                    return column.A().R()[erh];
                }
                value = column.A().R()[erh];
            }
            else if (column.__isset.byteVal)
            {
                if (JlU.w(erh, column.j().I()))
                {
                    return null;
                }
                if (erg[columnIndex].k() == sqlType)
                {
                    return column.j().U()[erh];
                }
                value = column.j().U()[erh];
            }
            else if (column.__isset.doubleVal)
            {
                if (JlU.w(erh, column.R().F()))
                {
                    return null;
                }
                // Doubles are returned raw only when the descriptor type is 8 and sqlType is also
                // 8. A descriptor type of 6 with a requested type of 6 still goes through text
                // conversion.
                if (erg[columnIndex].k() == 8 && erg[columnIndex].k() == sqlType)
                {
                    return column.R().R()[erh];
                }
                value = column.R().R()[erh];
            }
            else if (column.__isset.i16Val)
            {
                if (JlU.w(erh, column.h().F()))
                {
                    return null;
                }
                if (erg[columnIndex].k() == sqlType)
                {
                    return column.h().R()[erh];
                }
                value = column.h().R()[erh];
            }
            else if (column.__isset.i32Val)
            {
                if (JlU.w(erh, column.S().F()))
                {
                    return null;
                }
                if (erg[columnIndex].k() == sqlType)
                {
                    return column.S().R()[erh];
                }
                value = column.S().R()[erh];
            }
            else if (column.__isset.i64Val)
            {
                if (JlU.w(erh, column.w().F()))
                {
                    return null;
                }
                if (erg[columnIndex].k() == sqlType)
                {
                    return column.w().R()[erh];
                }
                value = column.w().R()[erh];
            }
            else
            {
                // The error reports the descriptor's type code. Because it is a YO, callers that
                // catch YO also receive it.
                throw new YO("ResultSet", "It doesn't support the data type [" + erg[columnIndex].k() + "].");
            }
            // A binary value reaches this point only when the types differ, already decoded as
            // UTF-8 text.
            object result = erk.F(value.ToString(), this.h(sqlType, columnIndex), erg[columnIndex].v());
            return result;
        }
    }

    /// <summary>
    /// Parses a CREATE TABLE statement into the clone, LIKE or definition form and rebuilds its
    /// SQL. For the clone and LIKE forms, GetSql returns the original statement unchanged.
    /// Otherwise it regenerates the header and column list from the parsed fields and then appends
    /// the trailing text.
    /// </summary>
    internal class CreateTableCommand : FQU
    {
        private bool orReplace;
        private bool external;
        /// <summary>
        /// 4 means SHALLOW, DEEP or plain CLONE; 3 means LIKE; 1 means USING or OR REPLACE; 2 means
        /// external; 0 means a plain create. GetSql chooses the statement prefix from this value.
        /// </summary>
        private int createMode;
        /// <summary>
        /// 0 means the structured column list in columns is used, 1 means the bracketed text in
        /// rawColumnDefinitions is used unchanged, and 2 means GetSql writes no column list.
        /// </summary>
        private int columnMode;
        private string rawColumnDefinitions;
        private string columnDefinitions;
        private string location;
        private string sql;
        private bool ifNotExists = false;
        /// <summary>
        /// Holds the statement text after the parsed header, with trailing spaces and semicolons
        /// removed. GetSql appends it as-is.
        /// </summary>
        private string tail = "";
        private FcD<FcZ> columns = new FcD<FcZ>();
        /// <summary>
        /// Stays DELTA unless a USING clause supplies another format. GetSql writes it only when
        /// createMode is 1.
        /// </summary>
        private string tableFormat = "DELTA";

        /// <summary>
        /// Used by YH to create an empty instance, which Nb then fills.
        /// </summary>
        public CreateTableCommand(cF context) : base(context)
        {
        }

        /// <summary>
        /// The first token is tested for IF NOT EXISTS, and the table name follows. The original
        /// SQL from parser.h() is stored so that positions from parser.G() can be used as offsets
        /// into it.
        /// </summary>
        public CreateTableCommand(FDQ parser, cF context, bool orReplace, bool external) : base(context)
        {
            sql = parser.h();
            this.orReplace = orReplace;
            this.external = external;
            this.ifNotExists = ParseIfNotExists(parser);
            cmf = ParseTableName(parser, context);
            cme = cmf.m();
            FDc token = parser.k();
            // SHALLOW and DEEP are followed by a parser.I call with CLONE. All clone forms set
            // mode 4 and skip the remaining parsing, so location and tail keep their defaults.
            if (token.F("SHALLOW") || token.F("DEEP"))
            {
                parser.e();
                parser.I("CLONE");
                createMode = 4;
            }
            else if (token.F("CLONE"))
            {
                parser.e();
                createMode = 4;
            }
            else if (token.F("LIKE"))
            {
                parser.e();
                createMode = 3;
            }
            else
            {
                // First tries FmJ.X to fill columns from a structured column list. If that throws,
                // the position saved before the attempt is restored and the bracket scan runs. For
                // example, in "(a INT, b DECIMAL(10,2)) USING delta", depth rises to 2 at the
                // DECIMAL bracket, drops back to 1, and reaches 0 at the last ")", which becomes
                // end.
                if (token.Equals(FDc.m))
                {
                    int start = parser.G();
                    try
                    {
                        FmJ.X(parser, columns, cmc);
                        columnMode = 0;
                    }
                    catch (System.Exception)
                    {
                        parser.y(start);
                        parser.e();
                        start = parser.G();
                        {
                            // Positions from the parser are used as character offsets into the
                            // SQL, the same offsets that JJs.R takes.
                            // Depth starts at 1 because the opening bracket has already been
                            // consumed. The scan stops at the bracket that closes it, and brackets
                            // inside quotes are counted too.
                            int depth = 1;
                            int end = -1;
                            int i = start;
                            while (i < sql.Length)
                            {
                                char current = sql[i];
                                if (current == '(')
                                    depth++;
                                else if (current == ')')
                                    depth--;
                                if (depth == 0)
                                {
                                    end = i;
                                    break;
                                }
                                i++;
                            }
                            if (end > 0)
                            {
                                rawColumnDefinitions = JJs.R(sql, start, end);
                                columnMode = 1;
                                // Moves the parser to the character right after the closing
                                // bracket, so the USING check that follows sees the text after the
                                // column list.
                                parser.y(end + 1);
                            }
                            else
                            {
                                // No closing bracket was found, so no column text is kept and
                                // GetSql writes no column list.
                                columnMode = 2;
                            }
                        }
                    }
                }
                // OR REPLACE without USING still gets mode 1, so "CREATE OR REPLACE TABLE t (a
                // INT)" is rebuilt with " USING DELTA" added. EXTERNAL gets mode 2, and a plain
                // create gets mode 0 with no USING clause.
                token = parser.k();
                if (token.F("USING"))
                {
                    parser.e();
                    createMode = 1;
                    this.tableFormat = parser.e().cqe;
                }
                else if (orReplace)
                {
                    createMode = 1;
                }
                else if (external)
                {
                    createMode = 2;
                }
                else
                {
                    createMode = 0;
                }
                // Only spaces and semicolons are stripped from the end. For example,
                // "TBLPROPERTIES ('a'='1'); ; " becomes "TBLPROPERTIES ('a'='1')". Leading
                // whitespace, tabs and newlines are kept.
                string remainder = JJs.I(sql, parser.G());
                int length = remainder.Length;
                while (length > 0)
                {
                    char last = remainder[length - 1];
                    if (last == ' ' || last == ';')
                    {
                        length--;
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
                tail = JJs.R(remainder, 0, length);
                // Walks the remaining tokens only to find the first LOCATION value. Later LOCATION
                // tokens are ignored, and the clause also stays inside tail, so GetSql writes it
                // again exactly as it appeared.
                while (!parser.X())
                {
                    token = parser.e();
                    if (location == null && token.F("LOCATION"))
                    {
                        location = parser.e().cqe;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only after an IF token has been followed by parser.I calls for NOT and then
        /// EXISTS. CreateViewCommand shares this method.
        /// </summary>
        public static bool ParseIfNotExists(FDQ parser)
        {
            FDc token = parser.k();
            bool result;
            if (token.F("IF"))
            {
                parser.e();
                parser.I("NOT");
                parser.I("EXISTS");
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Throws a parser error when the next token reports that the statement has ended.
        /// Otherwise it builds a new FDU from the parts of the name FmJ.z returns.
        /// </summary>
        public static FDU ParseTableName(FDQ parser, cF context)
        {
            FDc token = parser.k();
            if (token.R())
            {
                throw parser.B(FTB.q("Expected table name but statement ended prematurely.", new object[0]));
            }
            FDU name = FmJ.z(parser, context);
            FDU result = new FDU(name.d(), name.U(), name.m(), name.m());
            return result;
        }

        public string GetLocation()
        {
            string result = location;
            return result;
        }

        public FcD<FcZ> GetColumns()
        {
            FcD<FcZ> result = columns;
            return result;
        }

        /// <summary>
        /// GetSql builds the column text when it is called, so columns replaced here after parsing
        /// still affect the generated SQL in column mode 0.
        /// </summary>
        public void SetColumns(FcD<FcZ> value)
        {
            columns = value;
        }

        /// <summary>
        /// Joins the columns with ", ". Each column becomes a backticked name, then column.J, then
        /// "(" column.F ")" when F is not empty, then NOT NULL, DEFAULT and UNIQUE as flagged.
        /// Column.B is inserted as ", B" only for FLOAT, DOUBLE or DECIMAL. For example, J=DECIMAL,
        /// F=10, B=2 gives "`price` DECIMAL(10, 2)". With an empty list, the earlier
        /// columnDefinitions value is kept.
        /// </summary>
        private void BuildColumnDefinitions(bool includePrimaryKey)
        {
            FcD<FcZ> list = columns;
            JJE primaryKeys = new JJE();
            if (list.h() > 0)
            {
                JJE definitions = new JJE();
                using (Fck<FcZ> iter = list.y())
                {
                    while (iter.MoveNext())
                    {
                        FcZ column = iter.get_Current();
                        if (definitions.P() > 0)
                        {
                            definitions.CM(", ");
                        }
                        definitions.CM("`").CM(column.cng).CM("`");
                        if (!aE.BF(column.J))
                        {
                            definitions.CM(" ").CM(column.J);
                        }
                        if (column.F.Length > 0)
                        {
                            definitions.CM("(").CM(column.F);
                            if (!aE.BF(column.B))
                            {
                                if (aE.Fh("FLOAT", column.J) || aE.Fh("DOUBLE", column.J) || aE.Fh("DECIMAL", column.J))
                                {
                                    definitions.CM(", ").CM(column.B);
                                }
                            }
                            definitions.CM(")");
                        }
                        if (includePrimaryKey && column.cni)
                        {
                            if (primaryKeys.P() > 0)
                            {
                                primaryKeys.CM(", ");
                            }
                            primaryKeys.CM("`").CM(column.cng).CM("`");
                        }
                        if (!column.cnh)
                        {
                            definitions.CM(" NOT NULL");
                        }
                        if (!column.x.Equals(""))
                        {
                            definitions.CM(" DEFAULT ").CM(column.x);
                        }
                        if (column.cnj)
                        {
                            definitions.CM(" UNIQUE");
                        }
                    }
                }
                // The PRIMARY KEY clause is added only when includePrimaryKey is set and at least
                // one column has cni set. It lists those columns in their original order.
                if (includePrimaryKey && primaryKeys.P() > 0)
                {
                    definitions.CM(", PRIMARY KEY (").CM(primaryKeys.ToString()).CM(")");
                }
                columnDefinitions = definitions.ToString();
            }
        }

        public override void NJ(Fwi b)
        {
        }

        /// <summary>
        /// The copy gets its own clone of columns through columns.YH(). Other reference fields,
        /// such as cmf, are shared with the source.
        /// </summary>
        public override object YH()
        {
            CreateTableCommand copy = new CreateTableCommand(null);
            copy.Nb(this);
            object result = copy;
            return result;
        }

        /// <summary>
        /// The source is cast to CreateTableCommand, so passing another FcE type throws
        /// InvalidCastException.
        /// </summary>
        protected override void Nb(FcE source)
        {
            base.Nb(source);
            CreateTableCommand other = (CreateTableCommand)source;
            orReplace = other.orReplace;
            external = other.external;
            this.ifNotExists = other.ifNotExists;
            cmf = other.cmf;
            cme = other.cme;
            createMode = other.createMode;
            tail = other.tail;
            columnMode = other.columnMode;
            columns = other.columns == null ? null : (FcD<FcZ>)other.columns.YH();
            rawColumnDefinitions = other.rawColumnDefinitions;
            columnDefinitions = other.columnDefinitions;
            this.tableFormat = other.tableFormat;
            location = other.location;
            sql = other.sql;
        }

        /// <summary>
        /// Returns the SQL exactly as it was parsed, not the output of GetSql.
        /// </summary>
        public override string ToString()
        {
            string result = sql;
            return result;
        }

        /// <summary>
        /// Calling this also overwrites columnDefinitions when columnMode is 0. OR REPLACE drops IF
        /// NOT EXISTS in mode 1. For example, "CREATE OR REPLACE TABLE t (a INT)" becomes "CREATE
        /// OR REPLACE TABLE " followed by cmf.y('`'), then " (`a` INT) USING DELTA", then the tail.
        /// The tail is appended without a separator, so it keeps whatever leading space it had.
        /// </summary>
        public string GetSql(bool includePrimaryKey)
        {
            JJE builder;
            string result;
            if (createMode == 4 || createMode == 3)
            {
                result = sql;
            }
            else
            {
                builder = new JJE();
                if (createMode == 1)
                {
                    if (orReplace)
                    {
                        builder.CM("CREATE OR REPLACE TABLE ");
                    }
                    else
                    {
                        builder.CM("CREATE TABLE ");
                        if (this.ifNotExists)
                        {
                            builder.CM("IF NOT EXISTS ");
                        }
                    }
                }
                else if (createMode == 2)
                {
                    builder.CM("CREATE ");
                    if (external)
                    {
                        builder.CM("EXTERNAL ");
                    }
                    builder.CM("TABLE  ");
                    if (this.ifNotExists)
                    {
                        builder.CM("IF NOT EXISTS ");
                    }
                }
                else if (createMode == 0)
                {
                    builder.CM("CREATE TABLE ");
                    if (this.ifNotExists)
                    {
                        builder.CM("IF NOT EXISTS ");
                    }
                }
                builder.CM(cmf.y('`'));

                if (columnMode == 0)
                {
                    this.BuildColumnDefinitions(includePrimaryKey);
                    if (!aE.BF(columnDefinitions))
                    {
                        builder.CM(" (").CM(columnDefinitions).CM(")");
                    }
                }
                else if (columnMode == 1)
                {
                    if (!aE.BF(rawColumnDefinitions))
                    {
                        builder.CM(" (").CM(rawColumnDefinitions).CM(")");
                    }
                }

                if (createMode == 1)
                {
                    builder.CM(" USING ").CM(this.tableFormat);
                }

                builder.CM(tail);
                result = builder.ToString();
            }
            return result;
        }
    }

    /// <summary>
    /// Parses CREATE VIEW the same way as tables up to the name. Everything after the name is kept
    /// as tail without trimming, and GetSql rebuilds the statement header from the flags.
    /// </summary>
    internal class CreateViewCommand : FQh
    {
        private bool orReplace;
        private bool temporary;
        private bool global;
        private string sql;
        private bool ifNotExists = false;
        private string tail = "";

        public CreateViewCommand(cF context) : base(context)
        {
        }

        public CreateViewCommand(FDQ parser, cF context, bool orReplace, bool temporary, bool global) : base(context)
        {
            sql = parser.h();
            this.orReplace = orReplace;
            this.temporary = temporary;
            this.global = global;
            ifNotExists = CreateTableCommand.ParseIfNotExists(parser);
            cmf = CreateTableCommand.ParseTableName(parser, context);
            cme = cmf.m();
            // The tail starts at the parser position after the name and includes the AS query. The
            // loop that follows only consumes tokens.
            tail = JJs.I(sql, parser.G());
            while (!parser.X())
            {
                parser.e();
            }
        }

        public override void NJ(Fwi b)
        {
        }

        public override object YH()
        {
            CreateViewCommand copy = new CreateViewCommand(null);
            copy.Nb(this);
            object result = copy;
            return result;
        }

        /// <summary>
        /// The source is cast to CreateViewCommand, so passing another FcE type throws
        /// InvalidCastException.
        /// </summary>
        protected override void Nb(FcE source)
        {
            base.Nb(source);
            CreateViewCommand other = (CreateViewCommand)source;
            orReplace = other.orReplace;
            temporary = other.temporary;
            global = other.global;
            ifNotExists = other.ifNotExists;
            cmf = other.cmf;
            cme = other.cme;
            tail = other.tail;
            sql = other.sql;
        }

        public override string ToString()
        {
            string result = sql;
            return result;
        }

        /// <summary>
        /// GLOBAL is written only together with TEMPORARY. For example, with orReplace, temporary
        /// and global all set, the output is "CREATE OR REPLACE GLOBAL TEMPORARY VIEW " followed by
        /// cmf.y('`') and then the tail.
        /// </summary>
        public string GetSql()
        {
            JJE builder = new JJE();
            builder.CM("CREATE ");
            if (orReplace)
            {
                builder.CM("OR REPLACE ");
            }
            if (temporary)
            {
                if (global)
                {
                    builder.CM("GLOBAL ");
                }
                builder.CM("TEMPORARY ");
            }
            builder.CM("VIEW ");
            if (ifNotExists)
            {
                builder.CM("IF NOT EXISTS ");
            }
            builder.CM(cmf.y('`'));
            builder.CM(tail);
            string result = builder.ToString();
            return result;
        }
    }
}
