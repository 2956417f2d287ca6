/*
 * Bulk-loads rows from an in-memory table. It creates a temporary CSV stage, gets the stage's
 * storage location and credentials through a PUT command, serializes the table into CSV chunks,
 * uploads them to S3 or Azure on parallel threads, and finally runs the caller's SQL against the
 * stage path. Steps sent through fY pass this object as the CB, so responses land in results via
 * PA, and results is cleared between steps. Completions are counted only in EE, which also records
 * errors and frees a semaphore slot; the upload methods wait for every chunk to be counted, then
 * stop leftover threads.
 */
using System;
using System.Threading;
using System.Transactions;

using System.Security.Cryptography;

namespace owo220a
{
	internal class Gos : Gom, mI, CB, GoW {

		private Gjd stageInfo = null;
		private GdN progress;
		private int maxThreads = 0;
		/// <summary>
		/// Limits chunk uploads to maxThreads at once: the upload loops take a slot before each
		/// chunk, and EE returns one for each registered iterator id.
		/// </summary>
		private Semaphore uploadSlots = null;
		private string sqlText = "";

		private Object syncRoot = new Object();
		/// <summary>
		/// Sent with each upload command and used as its uploadThreads key; it advances only when a
		/// thread was created.
		/// </summary>
		private int nextIteratorId = 1;
		private VBG<int, VWk> uploadThreads = new VBG<int, VWk>();
		/// <summary>
		/// Incremented with Interlocked in EE and polled by the wait loops in the upload methods.
		/// </summary>
		private int completedCount = 0;

		private VCh<VWX> results = new VCh<VWX>();

		private VCh<Ad> uploadErrors = new VCh<Ad>();

		private static byte[] fieldSeparator = new byte[] { 0x2c };
		private static byte[] rowSeparator = new byte[] { 0x0a };

		public void PA(VWX pageResult) {
			results.Add(pageResult);
		}

		public string PB() {
			return null;
		}

		public void cS(VTd parameters) {
			p(parameters);
			Upload();
		}

		public void EE(VWX parameters) {

			// The -1 default is never a key, so such calls only record an error without counting a
			// completion.
			int id = IF.z(parameters.HH("_uploaditeratorid"), -1);
			if (!IF.Uq(parameters.HH("_uploadpendingerror"))) {
				try {
					System.Threading.Monitor.Enter(syncRoot);
					uploadErrors.Add(new Ad("Upload", parameters.HH("_uploadpendingerror")));
				} finally {
					System.Threading.Monitor.Exit(syncRoot);
				}
			}

			if(uploadThreads.ContainsKey(id)) {
				Interlocked.Increment(ref completedCount);
				uploadSlots.Release();
			}
            
		}


		private void Upload() {

			sqlText = N.HY("sqltext");
			string uploadFolderPath = N.HY("uploadfolderpath");

			maxThreads = IF.z(N.HY("MaxThreads"), 1);
			// Initial and maximum counts are both maxThreads, so all slots start free; the default
			// of 1 makes uploads run one at a time.
			uploadSlots = new Semaphore(maxThreads, maxThreads);

			progress = new GdN(this);

			string tableName = N.HY("_uploadtablename");

			try {
				// Each step scans results from the start, so clearing before each step keeps
				// earlier responses out of its checks.
				results.Clear();
				string sessionId = CreateStage();
				results.Clear();

				stageInfo = PutFiles(uploadFolderPath, sessionId);
				results.Clear();

				if (IF.Uj(stageInfo.S, "AZURE")) {
					UploadToAzure(tableName);
				} else {
					UploadToS3(tableName);
				}

				// Upload failures are only logged; the copy below still runs.
				for (int index = 0; index < uploadErrors.h(); index++) {
					Ad errorInfo = uploadErrors.k(index);

					AE.F(cze).I(1, Ws.j("Uploading the data from '{0}' failed. Exception: '{1}'", tableName, IF.nW(errorInfo)));
                
			    }

		    	results.Clear();

				CopyFromStage();

			} catch (Exception ex) {
				throw new Ad("CoreException", IF.nW(ex), ex);
			}

		}

		private string CreateStage() {

			VWX uploadcommand = XBF.F();
			IF.Uq(czg, uploadcommand, false);
			// Hyphens become underscores so the name is a plain identifier, e.g. 1b4e28ba-2fa1-...
			// becomes SYSTEM$BIND_1b4e28ba_2fa1_...
			string stageName = System.Guid.NewGuid().ToString();
			stageName = IF.UY(stageName, "-", "_");
			stageName = "SYSTEM$BIND_" + stageName;
			// The stage's date format and optional double-quote enclosure match what WriteRow and
			// EscapeCsv write.
			string createstage_sql = IF.sf("CREATE TEMPORARY STAGE {0} file_format=( type=csv date_format='YYYY-MM-DD' time_format='HH24:MI:SS' timestamp_format='YYYY-MM-DD HH24:MI:SSTZH:TZM' field_optionally_enclosed_by='\\\"')", stageName);
			uploadcommand.nT("sqltext", createstage_sql);

			((VTF)N).fY(new GjL(), uploadcommand, this);

			for (int index = 0; index < results.h(); index++) {
				VWX response = results.k(index);

				// Schema records are skipped; any other response must report successful creation,
				// or its message is thrown.
				if(IF.Us(response.HH("@isschema"), false)) {
					continue;
				}

				string status = response.HH("status");
				if(status.IndexOf("successfully created") < 0) {
					throw new Ad("CoreException", response.HH("message"));
				}

			}

			return stageName;

		}

		private Gjd PutFiles(string _uploadfolderpath, string _sessionid) {

			VWX uploadcommand = XBF.F();
			IF.Uq(czg, uploadcommand, false);

			var gcd = Guid.NewGuid();
			string guidString = gcd.ToString();
			// source has the form @<stage>/<new guid>; it is saved in the stage info and later
			// passed to CopyFromStage as stagepath.
			string source = '@' + _sessionid + "/" + guidString;

			string uploadsql = IF.sf("PUT 'file://{0}*' '{1}' overwrite=true auto_compress=false source_compression=gzip", _uploadfolderpath, source);
            
			// Each backslash becomes four, so C:\tmp\ turns into C:\\\\tmp\\\\.
			uploadsql = IF.UY(uploadsql, "\\", "\\\\\\\\");

			uploadcommand.nT("sqltext", uploadsql);

			VCR tokenUrl = new VCR();
			string url = czg.HH("url");

			// Adds a trailing '/' when missing so the query-request path joins the base url
			// directly.
			if (url[url.Length - 1] != '/') {
				url += '/';
			}

			tokenUrl.AT(url).AT("queries/v1/query-request").AT("?")
						.AT("requestId=").AT(Guid.NewGuid().ToString());

            // This request goes to y with the session token, and the string y returns is read as
            // JSON by ParseStageInfo.
            VCL request = w(uploadcommand);
            string requestSql = Gom.q(request);
            string response = y(tokenUrl.ToString(), requestSql, czg.HH("_persist_sessiontoken"));
			Gjd stageinfo = ParseStageInfo(response);
			stageinfo.w = source;
			return stageinfo;

		}

		private void CopyFromStage() {

			VWX purgecommand = XBF.F();
			IF.Uq(czg, purgecommand, false);
			purgecommand.nT("sqltext", sqlText);
			purgecommand.nT("stagepath", stageInfo.w);

			((VTF)N).fY(new GjL(), purgecommand, this);

			// Copies the first non-schema result into a new record; if every result is a schema
			// record, N.Ef() still runs with the record left empty.
			VWX response = N.Em();
			for (int index = 0; index < results.h(); index++) {
				VWX result = results.k(index);
				if (IF.Us(result.HH("@isschema"), false)) {
					continue;
				}
				IF.Uq(result, response, false);
				break;
			}

			N.Ef();

		}

		private Gjd ParseStageInfo(string _responseData) {

			Vh jsonDocument = new Vh();
			jsonDocument.s(_responseData);
			jsonDocument.U(true);
			jsonDocument.l();

			jsonDocument.x("/json/success");
			// A success value other than true throws with the response's message.
			if (!IF.Us(jsonDocument.j(), false)) {
				jsonDocument.x("/json/message");
				throw new Ad("CoreException", jsonDocument.j());
			}

			Gjd stageinfo = new Gjd();


			// Entries with an empty key or value are skipped, here and for creds.
			jsonDocument.x("/json/data/encryptionMaterial");
			for (int index = 0; index < jsonDocument.D(); index++) {

				string key = jsonDocument.a(index);
				string value = IF.Uz(jsonDocument.j(index), true);

				if (IF.Uq(key) || IF.Uq(value)) {
					continue;
				}
				stageinfo.I.cu(key, value);
			}

			jsonDocument.x("/json/data/stageInfo/location");
			stageinfo.C = IF.Uz(jsonDocument.j(), true);

			jsonDocument.x("/json/data/stageInfo/locationType");
			stageinfo.S = IF.Uz(jsonDocument.j(), true);

			jsonDocument.x("/json/data/stageInfo/region");
			stageinfo.F = IF.Uz(jsonDocument.j(), true);

			jsonDocument.x("/json/data/stageInfo/storageAccount");
			stageinfo.K = IF.Uz(jsonDocument.j(), true);

			jsonDocument.x("/json/data/stageInfo/endPoint");
			stageinfo.a = IF.Uz(jsonDocument.j(), true);

			jsonDocument.x("/json/data/stageInfo/creds");
			for (int i = 0; i < jsonDocument.D(); i++) {

				string key = jsonDocument.a(i);
				string value = IF.Uz(jsonDocument.j(i), true);

				if (IF.Uq(key) || IF.Uq(value)) {
					continue;
				}
				stageinfo.h.cu(key, value);
			}

			string location = stageinfo.C;

			if (IF.Uj(stageinfo.S, "AZURE")) {
				stageinfo.t = location;
			} else {
				// Non-Azure locations are split at the first '/', so bucket/stage/dir/ gives C =
				// bucket and t = stage/dir/, and without a '/' t is empty. Azure keeps the whole
				// location in both C and t.
				if (location.Contains("/")) {
					stageinfo.t = VCm.t(location, location.IndexOf("/") + 1);
					stageinfo.C = VCm.t(location, 0, location.IndexOf("/"));
				} else {
					stageinfo.t = "";
					stageinfo.C = location;
				}
			}

			return stageinfo;

		}

		/// <summary>
		/// Serializes every row from the pipe into _dataPage before any upload starts, then calls
		/// _dataPage.p() once.
		/// </summary>
		private void WriteRows(int _columnCount, Fs _rowPipe, bool[] _isBinaryList, string[] _columnTypeList, GdU _dataPage) {

			while (_rowPipe.Pc()) {

				WriteRow(_columnCount, _rowPipe, _isBinaryList, _columnTypeList, _dataPage);

			}

			_dataPage.p();

		}

		private void UploadToAzure(string _tableName) {

			string memoryTableName = N.HY("_uploadmemorytablename");
			int columnCount = N.Hm("_uploadcolumntype");

			string[] columnTypeList = new string[columnCount];
			bool[] isBinaryList = new bool[columnCount];
			for (int index = 0; index < columnCount; index++) {
				columnTypeList[index] = N.TJ("_uploadcolumntype", index);
				isBinaryList[index] = L(columnTypeList[index]);
			}

			dG TK = (dG)N.Hn("connection");

			int chunkSizeLimit = GetChunkSizeLimit(stageInfo.S, TK);

			GdU _dataPage = new GdU(chunkSizeLimit, TK);

			FZ RY = TK.fK();
			Fs _rowPipe = RY.b(new Xjm(memoryTableName));

			WriteRows(columnCount, _rowPipe, isBinaryList, columnTypeList, _dataPage);

			// Read once before uploading; the wait loop below ends only when EE has counted this
			// many completions.
			int chunkCount = _dataPage.t();

			while (true) {

				// WaitOne gives up after 20 ms and the loop retries, so once all slots are taken
				// it waits until EE frees one. A slot is taken before U() is asked for a chunk,
				// and a null chunk ends the loop.
				if (!uploadSlots.WaitOne(20)) {
					continue;
				}

				Um chunkData = _dataPage.U();
				if (chunkData == null) {
					break;
				}

				StartAzureUpload(_tableName, chunkData);

			}

			do {

				try {
					System.Threading.Monitor.Enter(syncRoot);
					// The 20 ms timeout makes this a poll: completedCount is rechecked even if
					// nothing pulses syncRoot.
					System.Threading.Monitor.Wait(syncRoot, 20);
				} finally {
					System.Threading.Monitor.Exit(syncRoot);
				}

			} while (completedCount < chunkCount);

			StopUploadThreads();

		}

		/// <summary>
		/// Same sequence as UploadToAzure; only the per-chunk starter differs.
		/// </summary>
		private void UploadToS3(string _tableName) {

			string memoryTableName = N.HY("_uploadmemorytablename");
			int columnCount = N.Hm("_uploadcolumntype");

			string[] columnTypeList = new string[columnCount];
			bool[] isBinaryList = new bool[columnCount];
			for(int index = 0; index < columnCount; index++) {
				columnTypeList[index] = N.TJ("_uploadcolumntype", index);
				isBinaryList[index] = L(columnTypeList[index]);
			}

			dG TK = (dG)N.Hn("connection");

			int chunkSizeLimit = GetChunkSizeLimit(stageInfo.S, TK);

			GdU _dataPage = new GdU(chunkSizeLimit, TK);

			FZ RY = TK.fK();
			Fs _rowPipe = RY.b(new Xjm(memoryTableName));

			WriteRows(columnCount, _rowPipe, isBinaryList, columnTypeList, _dataPage);

			int chunkCount = _dataPage.t();

			while (true) {

				if (!uploadSlots.WaitOne(20)) {
					continue;
				}

				Um chunkData = _dataPage.U();
				if (chunkData == null) {
					break;
				}
							
				StartS3Upload(_tableName, chunkData);

			}

			do {

				try {
					System.Threading.Monitor.Enter(syncRoot);
					System.Threading.Monitor.Wait(syncRoot, 20);
				} finally {
					System.Threading.Monitor.Exit(syncRoot);
				}

			} while(completedCount < chunkCount);

			StopUploadThreads();

		}


		/// <summary>
		/// s3 reads AWSPARTSLIMITATION with a default of 10 * 1024 * 1024 = 10,485,760 and raises
		/// lower settings to that floor, so 5 MiB becomes 10 MiB. azure reads AZUREPARTSLIMITATION
		/// with a 20 MiB default and no floor. Any other type gives 0.
		/// </summary>
		private int GetChunkSizeLimit(string _locationtype, dG _connection) {
			int chunkSizeLimit = 0;
			if(IF.Uj(_locationtype, "s3")) {
				chunkSizeLimit = _connection.YY("AWSPARTSLIMITATION", 10 * 1024 * 1024);
				if(chunkSizeLimit < (10 * 1024 * 1024)) {
					chunkSizeLimit = 10 * 1024 * 1024;
				}
			} else if(IF.Uj(_locationtype, "azure")) {
				chunkSizeLimit = _connection.YY("AZUREPARTSLIMITATION", 20 * 1024 * 1024);
			}
			return chunkSizeLimit;
		}

		private void StartS3Upload(string _uploadTableName, Um _chunkData) {

			VWX uploaddata_command = N.EX();
			IF.Uq(czg, uploaddata_command, false);
			uploaddata_command.nT("_s3uploadtablename", _uploadTableName);

			uploaddata_command.nT("_storagetype", "aws");
			// The id written here is the key stored below, which EE matches against
			// _uploaditeratorid.
			uploaddata_command.nT("_uploaditeratorid", IF.UK(nextIteratorId));

			uploaddata_command.nT("_s3region", stageInfo.F);
			uploaddata_command.nT("_s3resourcepath", stageInfo.t);
			uploaddata_command.nT("_s3bucket", stageInfo.C);
			uploaddata_command.nT("_s3accesskey", stageInfo.h.C("AWS_ID"));
			uploaddata_command.nT("_s3secretkey", stageInfo.h.C("AWS_SECRET_KEY"));
			uploaddata_command.nT("_s3securitytoken", stageInfo.h.C("AWS_TOKEN"));
			uploaddata_command.nT("_querystagesmkid", stageInfo.I.C(""));
			uploaddata_command.nT("_querystagequeryid", stageInfo.I.C("queryId"));
			uploaddata_command.nT("_querytagemasterkey", stageInfo.I.C("queryStageMasterKey"));

			VCN _pageResult = new VCN();

			GdL ploadThread = new GdL();
			ploadThread.a(_chunkData);
			VWk thread = VWk.h((VTF)N, ploadThread, uploaddata_command, _pageResult, progress, true);
			// If VWk.h returns null, the chunk is not registered and its id is reused for the next
			// chunk.
			if(thread != null) {
				uploadThreads.cu(nextIteratorId, thread);
				nextIteratorId++;
			}
		}

		private void StartAzureUpload(string _uploadTableName, Um _chunkData) {

			VWX uploaddata_command = N.EX();
			IF.Uq(czg, uploaddata_command, false);

			uploaddata_command.nT("_uploadtablename", _uploadTableName);

			uploaddata_command.nT("_storagetype", "azure");
			uploaddata_command.nT("_azureendpoint", stageInfo.a);
			uploaddata_command.nT("_uploaditeratorid", IF.UK(nextIteratorId));

			uploaddata_command.nT("_querystagesmkid", stageInfo.I.C(""));
			uploaddata_command.nT("_azurestorageaccount", stageInfo.K);
			uploaddata_command.nT("_querystagequeryid", stageInfo.I.C("queryId"));
			// Azure passes the unsplit location C as the resource path, along with the SAS token
			// from creds.
			uploaddata_command.nT("_azureresourcepath", stageInfo.C);
			uploaddata_command.nT("_azuresastoken", stageInfo.h.C("AZURE_SAS_TOKEN"));
			uploaddata_command.nT("_querytagemasterkey", stageInfo.I.C("queryStageMasterKey"));

			VCN uploadResult = new VCN();

			GdL uploadThread = new GdL();
			uploadThread.a(_chunkData);

			VWk thread = VWk.h((VTF)N, uploadThread, uploaddata_command, uploadResult, progress, true);
			if(thread != null) {
				uploadThreads.cu(nextIteratorId, thread);
				nextIteratorId++;
			}

		}

		private void StopUploadThreads() {

			// Calls N(null) on each registered thread whose M() is false, then empties the map,
			// after which EE no longer counts their ids.
			VCI en = uploadThreads.D();

			while (en.EK()) {
				int id = (int) en.EB();
				VWk thread = uploadThreads.C(id);
				if(!thread.M()) {
					thread.N(null);
				}
			}

			uploadThreads.Clear();

		}

		private void WriteRow(int _columnCount, Fs _rowPipe, bool[] _isBinaryList, string[] _columnTypeList, GdU _dataPage) {
			for (int index = 0; index < _columnCount; index++) {
				string column;
				// Binary columns are read through Z in 1024-byte pieces until it returns 0 or
				// less; the collected bytes are then turned into text with IF.sj and IF.sp using
				// ISO8859-1.
				if(IF.Uj(_columnTypeList[index], "binary")) {
					int readCount = 0;
					Um binaryData = new Um();
					byte[] buffer = new byte[1024];
					while (true) {
						int count = _rowPipe.Z(index, buffer, 0, buffer.Length);
						if (count <= 0) {
							break;
						}
						readCount += count;
						binaryData.U(buffer, 0, count);
						buffer = new byte[buffer.Length];
					}
					column = IF.sp(IF.sj(binaryData.U(0, readCount), false), "ISO8859-1");
				} else {
					column = _rowPipe.cd(index);
					// For flagged columns, empty text becomes null and is written as an empty
					// field; other text is parsed with AT.L and reformatted with the date, time or
					// timestamp pattern.
					if(_isBinaryList[index]) {
						if(IF.Uq(column)) {
							column = null;
						} else {
							AT dt = AT.L(column);
							if(IF.Uj(_columnTypeList[index], "date")) {
								column = dt.mE("yyyy-MM-dd");
							} else if(IF.Uj(_columnTypeList[index], "time")) {
								column = dt.mE("01:$h:mm:ss.000");
							} else {
								column = dt.mE("yyyy-MM-dd HH:mm:ss.000");
							}
						}
					}
				}

				// Every value is escaped, fieldSeparator goes between columns, and rowSeparator
				// follows the last one; values a, x,y and null give a,"x,y", and then the row
				// separator.
				_dataPage.y(IF.nT(EscapeCsv(column)), false);

				if (index + 1 < _columnCount) {
					_dataPage.y(fieldSeparator, false);
				}
			}

			_dataPage.y(rowSeparator, true);
		}

		/// <summary>
		/// null gives an empty field while an empty string gives "", so the two stay distinct.
		/// Values containing a quote, newline, comma or backslash are quoted with inner quotes
		/// doubled, so say "hi" becomes "say ""hi""".
		/// </summary>
		private string EscapeCsv(string data) {
			if (data == null) {
				return "";
			}
			if (data.Length == 0) {
				return "\"\"";
			}
			if (data.IndexOf('"') >=0 || data.IndexOf('\n') >= 0 || data.IndexOf(',') >= 0 || data.IndexOf('\\') >= 0) {
				return '"' + data.Replace("\"", "\"\"") + '"';
			}
			return data;
		}




	}
}
