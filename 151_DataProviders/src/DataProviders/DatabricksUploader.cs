/*
 * Builds HTTPS requests to the Databricks 2.0 REST endpoints on the host in settings.d, with a
 * Bearer value from settings.j. It uses them to create, delete and inspect DBFS paths, upload a
 * local file, and submit and poll job runs. An instance tracks one file: OpenFile sets the local
 * and remote paths and opens the stream, WriteText and Close fill it, UploadFileContents sends it,
 * and DeleteLocalFile and DeleteRemoteFile remove the copies. UploadCsvTableScript uses a second
 * instance to write a PySpark script that loads a CSV into a table, uploads it, runs it on the
 * cluster named by HTTPPath and waits while the run is reported as running.
 */
using System;
using System.Text;

using EvdeFen.Thrift;

using EvdeFen.Sql;
using EvdeFen.ODBCm;

#nullable enable

namespace DataProviders {
	internal sealed class DatabricksUploader {

		// ======================================== DFS API ========================================
		public static int PathNotFound = 0;
		/// <summary>
		/// Codes returned by GetPathType.
		/// </summary>
		public static int PathFile = 1;
		public static int PathDirectory = 2;

		/// <summary>
		/// GetJobRunState returns JobSucceeded or JobRunning from these and throws for failed runs.
		/// </summary>
		public static int JobPending = 0;
		public static int JobSucceeded = 1;
		public static int JobRunning = 2;

		private ConnectionProperties properties;
		/// <summary>
		/// Filled by GetClusterId, which keeps it for later calls.
		/// </summary>
		private string? clusterId;
		private ConnectionSettingsOptions settings;
		private string? fileName;
		private string? localPath;
		private string? remotePath;
		private HtW? fileStream;
		/// <summary>
		/// Starts at fileStream.Y() in OpenFile and grows by each WriteText's byte count; Reset
		/// sets it to -1.
		/// </summary>
		private long bytesWritten = 0;

		internal DatabricksUploader(ConnectionProperties properties, ConnectionSettingsOptions settings) {
			this.properties = properties;
			this.settings = settings;
		}

		/// <summary>
		/// Posts a JSON body holding the path to dbfs/mkdirs; any failure is rethrown as a new
		/// Exception built from KeywordValidator.hJ of the cause.
		/// </summary>
		public static void CreateDirectory(ConnectionSettingsOptions settings, ConnectionProperties properties, string path) {
			HttpRequestTemplate template = RequestFactory.W();
			RequestPopulator.of(template, properties);

			HttpRequestWrapper request = new HttpRequestWrapper(template, properties.Ly());

			request.Wj("DatabricksClusterApi");
			request.fc(string.Concat("https://", settings.d, "/api/2.0/dbfs/mkdirs"));
			request.WR(string.Concat("Bearer ", settings.j));
			request.WQ("application/json");
			PendingRequest pending = new PendingRequest(request, true);

			try {
				pending.X(string.Concat("{\"path\":\"", path, "\"}"));
				pending.B();
			} catch (System.Exception ex) {
				throw new System.Exception(KeywordValidator.Em("Failed to call the mkdirs api, error message: {0}", KeywordValidator.hJ(ex)));
			}
		}

		/// <summary>
		/// The SQL is placed inside a double-quoted spark.sql("...") call ending in a semicolon and
		/// newline, after KeywordValidator.Ld is applied first with backslash arguments and then
		/// with double-quote arguments.
		/// </summary>
		public static string ToSparkSqlCall(string sql) {
			string call = string.Concat(new string[] {
				"spark.sql(\"",
				KeywordValidator.Ld(KeywordValidator.Ld(sql, "\\", "\\\\"), "\"", "\\\""),
				"\");\n"
			});
			return call;
		}

		/// <summary>
		/// Backslashes are escaped before quotes so that the backslashes added for quotes are not
		/// doubled again. For example, O'Neil becomes O\'Neil, and null becomes an empty string.
		/// </summary>
		private static string EscapePythonString(string? value) {
			if(value == null) {
				return "";
			}

			return value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("'", "\\'");
		}

		/// <summary>
		/// Posts the path and a literal true or false recursive flag to dbfs/delete; failures are
		/// rethrown wrapped in a new Exception.
		/// </summary>
		public static void DeletePath(ConnectionSettingsOptions settings, ConnectionProperties properties, string path, bool recursive) {
			HttpRequestTemplate template = RequestFactory.W();
			RequestPopulator.of(template, properties);

			HttpRequestWrapper request = new HttpRequestWrapper(template, properties.Ly());

			request.Wj("DatabricksClusterApi");
			request.fc(string.Concat("https://", settings.d, "/api/2.0/dbfs/delete"));
			request.WR(string.Concat("Bearer ", settings.j));
			request.WQ("application/json");
			PendingRequest pending = new PendingRequest(request, true);

			try {
				PendingRequest target = pending;

				string[] body = new string[5];
				body[0] = "{\"path\": \"";
				body[1] = path;
				body[2] = "\", \"recursive\": ";
				body[3] = recursive ? "true" : "false";
				body[4] = "}";
				target.X(string.Concat(body));
				pending.B();
			} catch (System.Exception ex) {
				throw new System.Exception(KeywordValidator.Em("Failed to delete remote path, error: {0}", KeywordValidator.hJ(ex)));
			}
		}

		public static bool IsDirectory(ConnectionSettingsOptions settings, ConnectionProperties properties, string path) {
			int type = GetPathType(settings, properties, path);
			bool isDirectory = type == DatabricksUploader.PathDirectory;

			return isDirectory;
		}

		/// <summary>
		/// Queries dbfs/get-status. A parsed response gives PathDirectory or PathFile, depending on
		/// the first item's is_dir. On an exception the error body is read instead: a
		/// RESOURCE_DOES_NOT_EXIST error_code gives PathNotFound, and any other code throws with
		/// the path, message and raw response.
		/// </summary>
		public static int GetPathType(ConnectionSettingsOptions settings, ConnectionProperties properties, string path) {
			int type = DatabricksUploader.PathNotFound;
			HttpRequestTemplate template = RequestFactory.W();
			RequestPopulator.of(template, properties);

			HttpRequestWrapper request = new HttpRequestWrapper(template, properties.Ly());

			request.Wj("DatabricksClusterApi");
			request.fc(string.Concat("https://", settings.d, "/api/2.0/dbfs/get-status?path=", path));
			request.WR(string.Concat("Bearer ", settings.j));
			PendingRequest pending = new PendingRequest(request, true);
			FormBodyEncoder encoder = new FormBodyEncoder();

			bool isDir = false;
			string? response = null;

			try {
				response = encoder.G(pending);
				JsonResponseReader reader = new JsonResponseReader(new HttpClientFactory().N());
				reader.h(response, "/json");
				ItemList<HttpRequestTemplate> items = reader.X();

				// Only the first item is read; with no items, isDir stays false and the result is
				// PathFile.
				for(int index = 0; index < items.CountItems(); index++) {
					isDir = KeywordValidator.QG(items.GetItemAt(index).bV("is_dir"), false);
					break;
				}

				type = isDir ? DatabricksUploader.PathDirectory : DatabricksUploader.PathFile;
			} catch (System.Exception ex) {
				// The error body comes from encoder.Y(); if parsing it throws, that exception
				// escapes in place of the original one.
				response = encoder.Y();
				JsonResponseReader reader = new JsonResponseReader(new HttpClientFactory().N());
				reader.h(response, "/json");
				ItemList<HttpRequestTemplate> items = reader.X();

				string errorCode = "";

				for(int index = 0; index < items.CountItems(); index++) {
					errorCode = items.GetItemAt(index).bV("error_code");
					break;
				}

				bool otherError = !KeywordValidator.QO(errorCode, "RESOURCE_DOES_NOT_EXIST");

				if(!otherError) {
					type = DatabricksUploader.PathNotFound;
				} else {
					string format = "Failed to check the remove path, path: '{0}', error message: {1}, raw response: {2}";

					string[] args = new string[3];
					args[0] = path;
					args[1] = KeywordValidator.hJ(ex);
					args[2] = response;
					throw new System.Exception(KeywordValidator.YZ(format, args));
				}
			}

			return type;
		}

		/// <summary>
		/// Builds /FileStore/shared_uploads/{user}/{name}; user u and name s.py give
		/// /FileStore/shared_uploads/u/s.py.
		/// </summary>
		public static string GetSharedUploadPath(string user, string name) {
			string path = string.Concat(new string[] {
				"/FileStore/shared_uploads/",
				user,
				"/",
				name
			});
			return path;
		}

		/// <summary>
		/// Points the instance at another file without opening it. fileStream becomes null, so
		/// WriteText and Close need OpenFile to run first.
		/// </summary>
		public void Reset(string name, string local, string remote) {
			this.fileName = name;
			this.localPath = local;
			this.remotePath = remote;
			this.fileStream = null;
			this.bytesWritten = -1;
		}

		/// <summary>
		/// The local path comes from KeywordValidator.F over KeywordValidator.m() and the name. The
		/// remote path is the shared-upload path for settings.X. The file is then opened with mode
		/// "rw".
		/// </summary>
		public void OpenFile(string name) {
			this.fileName = name;
			this.localPath = KeywordValidator.F(KeywordValidator.m(), this.fileName);
			this.remotePath = DatabricksUploader.GetSharedUploadPath(this.settings.X, this.fileName);
			this.fileStream = new HtW(this.localPath, "rw");
			this.bytesWritten = this.fileStream.Y();
		}

		public void WriteText(string text) {
			byte[]? bytes = KeywordValidator.hk(text);
			// The count grows by the byte length returned by hk, which can differ from the
			// character count of text.
			this.bytesWritten += bytes.Length;

			this.fileStream.i(bytes);
		}

		public void Close() {
			this.fileStream.i();
		}

		/// <summary>
		/// Posts remotePath and the file at localPath to dbfs/put and retries when the failure is,
		/// or wraps, a StorageException. The delay comes from ConfigHelper.X and the limit from
		/// ConfigHelper.j. With a limit of 3, attempts 1 to 3 are retried and a fourth failure
		/// throws that StorageException. Other exceptions escape without a retry, so a normal
		/// return always yields true.
		/// </summary>
		public bool UploadFileContents(bool withOption) {
			HttpRequestTemplate template = RequestFactory.W();
			RequestPopulator.of(template, this.properties);
			HttpRequestWrapper request = new HttpRequestWrapper(template, this.properties.Ly());

			request.Wj("DatabricksClusterApi");

			if(withOption) {
				request.fO("2");
			}

			request.fc(string.Concat("https://", this.settings.d, "/api/2.0/dbfs/put"));
			request.WR(string.Concat("Bearer ", this.settings.j));
			request.v("*/*");
			request.e("Accept-Encoding", "gzip, deflate, br");
			request.e("Connection", "keepalive");


			PendingRequest pending = new PendingRequest(request, true);
			pending.G("path", this.remotePath);
			pending.h("contents", this.localPath);

			System.Exception? error = null;

			int delay = ConfigHelper.X(this.properties);
			int maxRetries = ConfigHelper.j(this.properties);
			int attempt = 0;

			while(true) {
				try {
					attempt++;
					pending.e();

					error = null;
				} catch(NotSupportedException2 ex) {
					StorageException? storageError = null;

					// A direct StorageException is used as is. Otherwise, when KeywordValidator.Ea
					// returns true, the InnerException chain is walked and the first
					// StorageException in it is used.
					if(ex is StorageException) {
						storageError = (StorageException)ex;
					} else if(KeywordValidator.Ea(ex, typeof(StorageException))) {
						System.Exception? inner = ex.InnerException;

						while(inner != null) {
							if(inner is StorageException) {
								storageError = (StorageException)inner;

								break;
							}

							inner = inner.InnerException;
						}
					}

					if(storageError == null) {
						/** not expected exception */
						throw;
					}

					if(attempt > maxRetries) {
						error = (System.Exception)storageError;

						break;
					}

					// A positive Y() replaces the delay, and the new value also holds for every
					// later retry.
					if(storageError.Y() > 0) {
						delay = storageError.Y();
					}

					this.Log(1, Formatter.r("Retrying the request attempt number [{0}] after finding error: {1}", new object[] {attempt, KeywordValidator.hJ((System.Exception)storageError)}));
					System.Threading.Thread.Sleep(delay);

					continue;
				} catch(System.Exception other) {
					error = other;
				}

				break;
			}

			if(error != null) {
				throw error;
			}

			bool succeeded = error == null;
			return succeeded;
		}

		/// <summary>
		/// Failures from DeletePath are logged at level 3 instead of being thrown.
		/// </summary>
		public void DeleteRemoteFile() {
			try {
				DatabricksUploader.DeletePath(this.settings, this.properties, this.remotePath, true);
			} catch(System.Exception ex) {
				this.Log(3, KeywordValidator.hJ(ex));
			}
		}

		public void DeleteLocalFile() {
			KeywordValidator.wR(this.localPath);
		}

		/// <summary>
		/// Writes a PySpark script that defines a StructType from schema.StructFields, reads
		/// csvPath as CSV with header, multiline and backtick quoting, casts each binary column to
		/// Binary and appends the result to tableName in delta or hive format. The upload runs
		/// before the try, so an upload failure leaves the files in place; once submission starts,
		/// both copies are deleted even if the run fails.
		/// </summary>
		public void UploadCsvTableScript(DatabricksDataContext.TableInfo table, string csvPath, string scriptName, DatabricksDataContext.SchemaDefinition schema, bool useDelta) {
			string tableName = table.GetQualifiedName();

			DatabricksUploader script = new DatabricksUploader(this.properties, this.settings);
			script.OpenFile(scriptName);

			string format = useDelta ? "delta" : "hive";

			script.WriteText("from pyspark.sql.types import ByteType, ShortType, IntegerType, LongType, FloatType, DoubleType, DecimalType, StringType, BinaryType, BooleanType, TimestampType, DateType, ArrayType, MapType, StructType, StructField\n");

			script.WriteText("custom_schema = StructType([\n");

			TextEnumerator<string> fields = schema.StructFields.Y();

			try {
				while(fields.MoveNext()) {
					string field = fields.Current;
					script.WriteText(string.Concat(new string[] {
						"  ",
						field,
						",\n"
					}));
				}
			} finally {
				if(fields != null) {
					((System.IDisposable)fields).Dispose();
				}
			}

			script.WriteText("])\n");
			script.WriteText(string.Concat(new string[] {
				"df = spark.read.format(\"csv\").schema(custom_schema).option(\"multiline\", True).option(\"header\", True).option(\"quote\", \"`\").load('",
				DatabricksUploader.EscapePythonString(csvPath),
				"')\n"
			}));
			// The frame expression starts with df, gains one withColumn per binary column and ends
			// with the write call, so it all forms a single Python statement.
			script.WriteText("df");

			TextEnumerator<string> binaryColumns = schema.BinaryColumnNames.Y();

			try {
				while(binaryColumns.MoveNext()) {
					string column = DatabricksUploader.EscapePythonString(binaryColumns.Current);
					script.WriteText(KeywordValidator.YZ(".withColumn(\"{0}\", df[\"{1}\"].cast(\"Binary\"))", new string[] {
						column,
						column
					}));
				}
			} finally {
				if(binaryColumns != null) {
					((System.IDisposable)binaryColumns).Dispose();
				}
			}

			script.WriteText(string.Concat(new string[] {
				".write.mode(\"append\").format(\"",
				format,
				"\").saveAsTable(\"",
				DatabricksUploader.EscapePythonString(tableName),
				"\")\n"
			}));

			script.Close();

			// The cluster id comes from the script instance, which reads HTTPPath itself rather
			// than using this instance's cached value.
			string cluster = script.GetClusterId();

			this.Log(3, string.Concat("Begin to upload python scripts, file name: ", script.GetFileName()));
			script.UploadFileContents(false);
			this.Log(3, "Upload completed");

			try {
				string runId = script.SubmitJobRun(cluster, null);

				int state;

				// Polls once per second while the state is JobRunning; a failed or timed-out run
				// ends the loop through the exception thrown by GetJobRunState.
				do {
					System.Threading.Thread.Sleep(1000);
					state = script.GetJobRunState(runId);
				} while(state == DatabricksUploader.JobRunning);
			} finally {
				script.DeleteLocalFile();
				script.DeleteRemoteFile();
			}
		}

		/// <summary>
		/// Same submit-and-poll cycle for a script already on DBFS, with no upload or cleanup.
		/// </summary>
		public void RunJobAndWait(string scriptPath) {
			string cluster = this.GetClusterId();
			string runId = this.SubmitJobRun(cluster, scriptPath);

			int state;

			do {
				System.Threading.Thread.Sleep(1000);
				state = this.GetJobRunState(runId);
			} while(state == DatabricksUploader.JobRunning);
		}

		/// <summary>
		/// The id is the last element returned by SqlFormatter.Q for HTTPPath and "/". It is stored
		/// in clusterId so later calls skip the lookup, and the check below throws with HTTPPath in
		/// the message.
		/// </summary>
		public string GetClusterId() {
			string? httpPath;

			if(KeywordValidator.uh(this.clusterId)) {
				httpPath = this.properties.LL("HTTPPath");

				string[] parts = SqlFormatter.Q(httpPath, "/");
				this.clusterId = parts[parts.Length - 1];

				if(KeywordValidator.uh(this.clusterId)) {
					throw new System.Exception(string.Concat("Failed to get cluster id, HttpPath: ", httpPath));
				}
			}

			string result = this.clusterId;

			return result;
		}

		/// <summary>
		/// Submits a spark_python_task on the existing cluster, with the file prefixed by dbfs:,
		/// using remotePath when KeywordValidator.uh(scriptPath) holds. The run_id comes from the
		/// first response item. A missing id is thrown inside the try, so it is also wrapped with
		/// the raw response, which is null if the request itself failed.
		/// </summary>
		public string SubmitJobRun(string cluster, string? scriptPath) {
			HttpRequestTemplate template = RequestFactory.W();
			RequestPopulator.of(template, this.properties);
			HttpRequestWrapper request = new HttpRequestWrapper(template, this.properties.Ly());

			request.Wj("DatabricksClusterApi");
			request.fc(string.Concat("https://", this.settings.d, "/api/2.0/jobs/runs/submit"));
			request.WR(string.Concat("Bearer ", this.settings.j));
			request.WQ("application/json");
			PendingRequest pending = new PendingRequest(request, true);

			string pythonFile = KeywordValidator.uh(scriptPath) ? this.remotePath : scriptPath;

			string[] body = new string[5];
			body[0] = "{\"run_name\":\"EvdeFen Databricks Batch Job\",\"existing_cluster_id\":\"";
			body[1] = cluster;
			body[2] = "\",\"spark_python_task\":{\"python_file\":\"dbfs:";
			body[3] = pythonFile;
			body[4] = "\"}}";

			pending.X(string.Concat(body));
			FormBodyEncoder encoder = new FormBodyEncoder();

			string? response = null;

			try {
				response = encoder.h(pending);
				JsonResponseReader reader = new JsonResponseReader(new HttpClientFactory().N());
				reader.h(response, "/json");
				ItemList<HttpRequestTemplate> items = reader.X();
				string? runId = null;

				for(int index = 0; index < items.CountItems(); index++) {
					runId = items.GetItemAt(index).bV("run_id");
					break;
				}

				if(KeywordValidator.uh(runId)) {
					throw new System.Exception(string.Concat("Cannot get job id from response message, cluster id: ", cluster));
				}

				string result = runId;

				return result;
			} catch (System.Exception ex) {
				string[] args = new string[2];
				args[0] = KeywordValidator.hJ(ex);
				args[1] = response;

				throw new System.Exception(KeywordValidator.YZ("Failed to run job, error message: {0}, raw response: {1}", args));
			}
		}

		/// <summary>
		/// Reads the first item's life-cycle state, result state and message. TERMINATED with
		/// SUCCESS returns JobSucceeded, and TIMEDOUT throws a StorageException. Other TERMINATED
		/// results, SKIPPED and INTERNAL_ERROR throw with the message and raw response. Every other
		/// life-cycle state, such as PENDING, returns JobRunning.
		/// </summary>
		public int GetJobRunState(string runId) {
			HttpRequestTemplate template = RequestFactory.W();
			RequestPopulator.of(template, this.properties);
			HttpRequestWrapper request = new HttpRequestWrapper(template, this.properties.Ly());

			request.Wj("DatabricksClusterApi");
			request.fc(string.Concat("https://", this.settings.d, "/api/2.0/jobs/runs/get?run_id=", runId));
			request.WR(string.Concat("Bearer ", this.settings.j));
			request.WQ("application/json");
			PendingRequest pending = new PendingRequest(request, true);
			FormBodyEncoder encoder = new FormBodyEncoder();

			this.Log(3, "Begin to check job state, run id: " + runId);
			string response = encoder.G(pending);
			JsonResponseReader reader = new JsonResponseReader(new HttpClientFactory().N());
			reader.h(response, "/json");
			ItemList<HttpRequestTemplate> items = reader.X();

			string? lifeCycleState = null;
			string? resultState = null;
			string? stateMessage = null;

			for(int index = 0; index < items.CountItems(); index++) {
				lifeCycleState = items.GetItemAt(index).bV("state_life_cycle_state");
				resultState = items.GetItemAt(index).bV("state_result_state");
				stateMessage = items.GetItemAt(index).bV("state_state_message");
				break;
			}

			if(KeywordValidator.uh(lifeCycleState)) {
				throw new System.Exception(string.Concat("Cannot get life cycle state from response, job id: ", runId));
			}

			bool failed = false;

			if(KeywordValidator.QO(lifeCycleState, "TERMINATED")) {
				if(KeywordValidator.QO(resultState, "SUCCESS")) {
					return DatabricksUploader.JobSucceeded;
				} else if(KeywordValidator.QO(resultState, "TIMEDOUT")) {
					throw new StorageException("[DatabricksApiUtils]", "The run was stopped after reaching the timeout.");
				} else {
					failed = true;
				}
			} else if(!KeywordValidator.QO(lifeCycleState, "SKIPPED") && !KeywordValidator.QO(lifeCycleState, "INTERNAL_ERROR")) {
				return DatabricksUploader.JobRunning;
			} else {
				failed = true;
			}

			if(failed) {
				if(KeywordValidator.uh(stateMessage)) {
					// An empty message is replaced with directions to the driver logs before the
					// exception is built.
					stateMessage = "The state message is empty, please login to Databricks and go to [Side bar] -> [Compute] -> [your_cluster] -> [Driver Logs] to view the error details.";
				}

				string[] args = new string[3];
				args[0] = runId;
				args[1] = stateMessage;
				args[2] = response;

				throw new System.Exception(KeywordValidator.YZ("Failed to run job, job id: {0}, error message: {1}, raw response: {2}", args));
			}

			return DatabricksUploader.JobSucceeded;
		}

		/// <summary>
		/// Writes only when properties.Ly() returns a logger; the calls in this class use levels 1
		/// and 3.
		/// </summary>
		private void Log(int level, string message) {
			bool noLogger = this.properties.Ly() == null;

			if(!noLogger) {
				this.properties.Ly().a(level, LogLevel.rS, message, new object[0]);
			}
		}

		public string GetLocalPath() {
			string? result = this.localPath;
			return result;
		}

		public string GetFileName() {
			string? result = this.fileName;
			return result;
		}

		public string GetRemotePath() {
			string? result = this.remotePath;
			return result;
		}

		public long GetBytesWritten() {
			long result = this.bytesWritten;
			return result;
		}
	}
}
