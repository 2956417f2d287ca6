/*
 * Buffers the rows of one parameterized statement and runs them either as array bindings or as
 * delimited text chunks that are uploaded, returning the affected-row count. NBT takes each row
 * through b(row), then o() to execute, and S() to get any exception o() captured. The per-column
 * type arrays are filled from the first collected row and reused by every later conversion. When a
 * merge property matches the statement type, rows go into a local temporary table and a MERGE is
 * built from the original statement. NBv is registered with the metadata walker and records the
 * temp-table column definitions, a name-to-field map and the key fields that the merge builders
 * read.
 */
using System;
using System.Collections.Generic;

namespace owo240q
{
#pragma warning disable 1591

	/// <summary>
	/// Call order: construct, call b(row) once per row, then o() once; h() releases buffered upload
	/// data.
	/// </summary>
	sealed class NBT {

		private string statementSql;
		private ezh statement;
		/// <summary>
		/// Sum of row.R() over rows bound while under maxBindCount; the check runs before adding,
		/// so it can pass the threshold by up to one row's count.
		/// </summary>
		private int bindValueCount;
		private string[] astrColumnNames;
		/// <summary>
		/// Built once from the first row and assumed valid for every later row; null means each
		/// column is looked up by name.
		/// </summary>
		private msi<string, int> mapColNameToIndex;
		/// <summary>
		/// Rows held in bindingValueLists and not yet written as text; FlushBufferedRows resets it
		/// to 0.
		/// </summary>
		private int rowCount;
		private int maxBindCount;
		/// <summary>
		/// aintColumnTypes, strBindingTypes, bindingValueLists and astrJDBCTypeNames are parallel
		/// arrays indexed by position in astrColumnNames.
		/// </summary>
		private int[] aintColumnTypes;
		private string[] strBindingTypes;
		private string[] astrJDBCTypeNames;
		private Ruu[] bindingValueLists;
		/// <summary>
		/// Slot 0 holds the constructor argument and slot 1 the value passed to h(int); b() returns
		/// this array itself, not a copy.
		/// </summary>
		private int[] executeParams;
		private string batchMode;
		private aT recordContext;
		private NeY masterPoolSetting;
		private eYR parsedStatement;
		private RzT rowDataTable;
		private vc propertyBlock;
		private NBD handler;
		private byte[] stringDelimiterBytes;
		private byte[] stringNewRowBytes;
		private epa metadataWalker;
		/// <summary>
		/// True only when the statement type has its matching merge property set; it selects the
		/// temp-table MERGE paths in o() and lets Auto and Upload modes accept update and delete.
		/// </summary>
		private bool mergeIntoSuccess;
		/// <summary>
		/// Set by a failed binding execution in o() or taken from the uploader after an upload;
		/// read through S().
		/// </summary>
		private System.Exception exception;
		private NBh masterColCollector;
		private NBv uploadColumnCollector;
		private object occupationLock = new object();

		public NBT(int executeParam, ezh statement, NBD handler, vc properties) {
			this.statement = statement;
			this.handler = handler;
			// The handler's setting is reused when present; otherwise one is built and stored back
			// on the handler so later users of the same handler share it.
			this.masterPoolSetting = handler.J();
			if (this.masterPoolSetting == null) {
				this.masterPoolSetting = Nez.S(properties, statement);
				this.handler.E(this.masterPoolSetting);
			}

			this.propertyBlock = properties;
			this.parsedStatement = statement.S();
			// Default threshold is 65280 bind values before Auto mode switches to upload.
			this.maxBindCount = properties.IQ("_persist_client_binding_threshold", 65280);
			this.batchMode = JQ.AU(properties.dd("BatchMode"), "Auto");

			this.recordContext = new RYX();
			eYJ formatter = eYJ.E(this.recordContext);
			formatter.AE(RYu.V);
			// Column names are read from the formatter only after Af has formatted the statement,
			// and every per-column array is sized from that count.
			this.statementSql = formatter.Af(this.parsedStatement);
			astrColumnNames = formatter.S();
			aintColumnTypes = new int[astrColumnNames.Length];
			strBindingTypes = new string[astrColumnNames.Length];
			bindingValueLists = new Ruu[astrColumnNames.Length];
			astrJDBCTypeNames = new string[astrColumnNames.Length];

			meB statementType = statement.h();
			// Each statement type checks only its own property, so, for example, "mergeupdate" has
			// no effect on a delete; any other statement type never merges.
			if (statementType == meB.Update) {
				if (properties.IM("mergeupdate", false)) {
					mergeIntoSuccess = true;
				}
			} else if (statementType == meB.Delete) {
				if (properties.IM("mergedelete", false)) {
					mergeIntoSuccess = true;
				}
			} else {
				if (properties.IM("mergeinsert", false) && statementType == meB.Insert) {
					mergeIntoSuccess = true;
				}
			}

			executeParams = new int[2];
			executeParams[0] = executeParam;
			if (mergeIntoSuccess) {
				// Unless the check on propertyBlock.dd("") passes, EnsureTableExists runs and
				// throws when the target table is not found.
				if (!JQ.AO(propertyBlock.dd(""), false)) {
					EnsureTableExists(this.parsedStatement);
				}

				// Both collectors are registered before K() walks the statement, so NBv.QH has
				// filled its lists by the time the merge builders read them.
				this.metadataWalker = new epa((ii)properties, this.parsedStatement);
				this.metadataWalker.J((Yc)new YL(properties));
				this.masterColCollector = new NBh(recordContext);
				this.uploadColumnCollector = new NBv(recordContext);
				this.metadataWalker.f(masterColCollector);
				this.metadataWalker.P((hi)uploadColumnCollector);
				this.metadataWalker.K();
			}
		}

		#region Change Handler

		/// <summary>
		/// Releases any text buffer so no written rows are kept.
		/// </summary>
		public void h() {
			if (this.rowDataTable != null) {
				this.rowDataTable.P();
			}
		}

		public void h(int aperture) {
			executeParams[1] = aperture;
		}

		#endregion

		#region Data Convert and Collect

		public int[] b() {
			int[] intFieldFlag = executeParams;
			return intFieldFlag;
		}

		public ezh J() {
			return this.statement;
		}

		/// <summary>
		/// collect data for uploading
		/// </summary>
		public void b(mRD row) {
			// Auto mode binds rows until the bind count reaches maxBindCount. The row after that
			// flushes all buffered rows, itself included, into the text buffer, and later rows are
			// written directly. Example: with 10 columns and 65280, 6528 rows are bound; the
			// 6529th row flushes 6529 rows.
			if (JQ.IM(batchMode, "Auto")) {
				if (this.bindValueCount < maxBindCount) {
					rowCount++;
					CollectRow(row);
					this.bindValueCount += row.R();
				} else {
					// Once the text path starts, only inserts or enabled merges are accepted.
					bool pu = this.statement.h() != meB.Insert && !this.mergeIntoSuccess;
					if (pu) {
						throw new fL("Snowflake", JQ.WC("The Upload API does not support the Update or Delete statement '{0}'. Please set the connection property \"MergeUpdate\" or \"MergeDelete\" to 'true', or set the connection property \"BatchMode\" to 'Binding'.", this.statementSql));
					}

					if (rowCount > 0) {
						rowCount++;
						CollectRow(row);
						FlushBufferedRows();
					} else {
						// CollectRow still runs so the column types are set before WriteRow
						// converts values.
						CollectRow(row);
						WriteRow(row);
					}
				}
			} else if (JQ.IM(batchMode, "Binding")) {
				// Binding mode never falls back to upload; it throws once the threshold is
				// reached.
				if (bindValueCount < maxBindCount) {
					rowCount++;
					CollectRow(row);
					bindValueCount += row.R();
				} else {
					string j = "Snowflake";
					string pl = "The count of bind values exceeds the maximum count '{0}'. You can set the batchMode to 'Auto' or 'Upload'.";
					string[] jS = new string[1];
					jS[0] = string.Concat((object)maxBindCount);
					throw new fL(j, JQ.Wg(pl, jS));
				}
			} else if (JQ.IM(batchMode, "Upload")) {
				bool pt = this.statement.h() != meB.Insert && !this.mergeIntoSuccess;
				if (pt) {
					throw new fL("Snowflake", JQ.WC("The Upload API does not support the Update or Delete statement '{0}'. Please set the connection property \"MergeUpdate\" or \"MergeDelete\" to 'true', or set the connection property \"BatchMode\" to 'Binding'.", this.statementSql));
				}

				// Upload mode writes every row as text straight away.
				CollectRow(row);
				WriteRow(row);
			}
		}

		/// <summary>
		/// With no text buffer, rows still sit in the binding lists: merges use a temp table,
		/// inserts use one array-bound execution, and others run row by row. Binding failures are
		/// stored and return 0, while upload failures propagate.
		/// </summary>
		public int o() {
			int ret;
			if (this.rowDataTable == null) {
				try {
					if (this.mergeIntoSuccess) {
						ret = this.ExecuteMergeWithBinding();
					} else if (this.J().h() == meB.Insert) {
						ret = this.ExecuteBinding();
					} else {
						ret = this.ExecuteRowByRow();
					}
				} catch (System.Exception ex) {
					exception = ex;
					ret = 0;
				}
			} else {
				int affected = -1;
				if (this.mergeIntoSuccess) {
					affected = this.ExecuteMergeWithUpload();
				} else {
					affected = this.UploadData(this.statementSql);
				}

				rowDataTable.P();
				ret = affected;
			}

			return ret;
		}

		public System.Exception S() {
			System.Exception ret = exception;
			return ret;
		}

		#endregion

		#region Private

		/// <summary>
		/// Maps each column name to its position in the row, e.g. names {B, A} against row [A, B]
		/// give B→1, A→0; a differing column count yields null.
		/// </summary>
		private msi<string, int> BuildColumnIndexMap(mRD row) {
			msi<string, int> ret;
			if (this.astrColumnNames == null || this.astrColumnNames.Length != row.R()) {
				ret = null;
			} else {
				msi<string, int> map = new msi<string, int>();
				for (int i = 0; i < this.astrColumnNames.Length; i++) {
					mRs field = hk.P(row, this.astrColumnNames[i]);
					int index = row.IndexOf(field);
					map.P(this.astrColumnNames[i], index);
				}

				ret = map;
			}

			return ret;
		}

		/// <summary>
		/// Writes one text row: values are separated by the delimiter bytes and the row ends with
		/// the new-row bytes, the only write passed true. A field with a null value writes the
		/// configured null text unquoted; a missing field writes an empty string.
		/// </summary>
		private void WriteRow(mRD row) {
			if (this.rowDataTable == null) {
				this.rowDataTable = new RzT(this.GetPartSizeLimit(masterPoolSetting.s), propertyBlock);
			}

			if (!(stringDelimiterBytes != null && stringNewRowBytes != null)) {
				stringDelimiterBytes = ToBytes(masterPoolSetting.h.T);
				stringNewRowBytes = ToBytes(masterPoolSetting.h.J);
			}

			if (this.mapColNameToIndex == null) {
				this.mapColNameToIndex = this.BuildColumnIndexMap(row);
			}

			for (int index = 0; index < astrColumnNames.Length; index++) {
				mRs field = null;
				if (this.mapColNameToIndex != null) {
					field = row.J(mapColNameToIndex.i(astrColumnNames[index]));
				} else {
					field = hk.P(row, astrColumnNames[index]);
				}

				string value;
				if (field != null) {
					object raw = field.S();
					if (raw != null) {
						value = NBJ.j(strBindingTypes[index], aintColumnTypes[index], astrJDBCTypeNames[index], field, masterPoolSetting.h, propertyBlock.dH());
						rowDataTable.w(JQ.PS(mISNullValue(value)), false);
					} else {
						value = masterPoolSetting.h.d;
						rowDataTable.w(JQ.PS(value), false);
					}
				} else {
					value = null;
					rowDataTable.w(JQ.PS(mISNullValue(value)), false);
				}

				// if the column is not the last one
				if (index + 1 < astrColumnNames.Length) {
					rowDataTable.w(stringDelimiterBytes, false);
				}
			}

			rowDataTable.w(stringNewRowBytes, true);
		}

		/// <summary>
		/// Writes the first rowCount buffered rows in the same layout as WriteRow, then resets
		/// rowCount so Auto mode writes later rows directly.
		/// </summary>
		private void FlushBufferedRows() {
			if (this.rowDataTable == null) {
				this.rowDataTable = new RzT(this.GetPartSizeLimit(masterPoolSetting.s), propertyBlock);
			}

			if (!(stringDelimiterBytes != null && stringNewRowBytes != null)) {
				stringDelimiterBytes = ToBytes(masterPoolSetting.h.T);
				stringNewRowBytes = ToBytes(masterPoolSetting.h.J);
			}

			for (int rowIndex = 0; rowIndex < this.rowCount; rowIndex++) {
				for (int index = 0; index < astrColumnNames.Length; index++) {
					Ruu values = bindingValueLists[index];
					mRs field = (mRs)values.a(rowIndex);
					object raw = field.S();
					string value;
					if (raw != null) {
						value = NBJ.j(strBindingTypes[index], aintColumnTypes[index], astrJDBCTypeNames[index], field, masterPoolSetting.h, propertyBlock.dH());
						rowDataTable.w(JQ.PS(mISNullValue(value)), false);
					} else {
						value = masterPoolSetting.h.d;
						rowDataTable.w(JQ.PS(value), false);
					}

					// if the column is not the last one
					if (index + 1 < astrColumnNames.Length) {
						rowDataTable.w(stringDelimiterBytes, false);
					}
				}

				rowDataTable.w(stringNewRowBytes, true);
			}

			this.rowCount = 0;
		}

		/// <summary>
		/// All rows go in one execution, with each column bound as an array of values.
		/// </summary>
		private int ExecuteBinding() {
			int ret = NBJ.N(statementSql, propertyBlock, BuildBindings(), (Ruu)null, (string)null).Wp();
			return ret;
		}

		/// <summary>
		/// Runs one execution per buffered row, reusing one binding list that is cleared after
		/// each, and adds up the counts.
		/// </summary>
		private int ExecuteRowByRow() {
			int total = 0;
			Ruu binding = new Ruu();
			for (int rowIndex = 0; rowIndex < this.rowCount; rowIndex++) {
				AddRowBindings(binding, rowIndex);
				total += NBJ.N(statementSql, propertyBlock, binding, (Ruu)null, (string)null).Wp();
				binding.Clear();
			}

			return total;
		}

		/// <summary>
		/// Finds a free temp name, creates a local temp table, inserts all rows through array
		/// bindings, then runs a MERGE chosen by the statement's class. The finally block drops the
		/// temp table even when a later step fails.
		/// </summary>
		private int ExecuteMergeWithBinding() {
			mBp tempTable = null;
			int affected;
			try {
				tempTable = FindTempTableName(parsedStatement.kH());
				if (tempTable == null) {
					string[] args = new string[1];
					args[0] = parsedStatement.f();
					// A null name means all three attempts found the name taken, so nothing has
					// been created yet.
					throw new fL("CoreException", JQ.Wg("The temporary table '{0}' already exists.", args));
				}

				eYJ formatter = new RYk();
				eYR createTemp = BuildCreateTempTable(tempTable);
				NBJ.P(formatter.Af(createTemp), propertyBlock);
				eYR insertTemp = BuildInsertIntoTemp(tempTable);
				NBJ.m(formatter.Af(insertTemp), propertyBlock, BuildBindings(), null, null);

				ezp merge = null;
				if (parsedStatement is mBQ) {
					merge = BuildMergeUpdate(tempTable, (mBQ)parsedStatement);
				} else if (parsedStatement is eLk) {
					merge = BuildMergeDelete(tempTable, (eLk)parsedStatement);
				} else if (parsedStatement is eLv) {
					merge = BuildMergeUpsert(tempTable, (eLv)parsedStatement);
				}

				affected = NBJ.N(formatter.Af(merge), propertyBlock, (Ruu)null, (Ruu)null, (string)null).Wp();
			} finally {
				if (tempTable != null) {
					RYX dropContext = new RYX();
					eLX drop = new eLX((aT)dropContext);
					drop.nI(tempTable);
					eYJ dropFormatter = eYJ.E(dropContext);
					NBJ.P(dropFormatter.Af(drop), propertyBlock);
				}
			}

			return affected;
		}

		/// <summary>
		/// Same sequence as ExecuteMergeWithBinding, except the temp table is filled by uploading
		/// the text chunks; only the MERGE count is returned.
		/// </summary>
		private int ExecuteMergeWithUpload() {
			mBp tempTable = null;
			int affected;
			try {
				tempTable = FindTempTableName(parsedStatement.kH());
				if (tempTable == null) {
					string[] args = new string[1];
					args[0] = parsedStatement.f();
					throw new fL("CoreException", JQ.Wg("The temporary table '{0}' already exists.", args));
				}

				eYJ formatter = new RYk();
				eYR createTemp = BuildCreateTempTable(tempTable);
				NBJ.P(formatter.Af(createTemp), propertyBlock);
				eYR insertTemp = BuildInsertIntoTemp(tempTable);
				UploadData(formatter.Af(insertTemp));

				ezp merge = null;
				if (parsedStatement is mBQ) {
					merge = BuildMergeUpdate(tempTable, (mBQ)parsedStatement);
				} else if (parsedStatement is eLk) {
					merge = BuildMergeDelete(tempTable, (eLk)parsedStatement);
				} else if (parsedStatement is eLv) {
					merge = BuildMergeUpsert(tempTable, (eLv)parsedStatement);
				}

				affected = NBJ.N(formatter.Af(merge), propertyBlock, (Ruu)null, (Ruu)null, (string)null).Wp();
			} finally {
				if (tempTable != null) {
					RYX dropContext = new RYX();
					eLX drop = new eLX((aT)dropContext);
					drop.nI(tempTable);
					eYJ dropFormatter = eYJ.E(dropContext);
					NBJ.P(dropFormatter.Af(drop), propertyBlock);
				}
			}

			return affected;
		}

		private int UploadData(string sql) {
			// Called before the loop so J() returns chunks until it yields null.
			rowDataTable.K();
			int maxThreads = propertyBlock.IQ("MaxThreads", 5);
			Nez uploader = new NmB(maxThreads, masterPoolSetting, propertyBlock);
			string timestamp = JQ.Fg(Rfc.b());
			int chunkIndex = 0;
			string tableName = parsedStatement.f();
			while (true) {
				pa chunk = rowDataTable.J();
				if (chunk == null) {
					break;
				}

				// When the SaveUploadChunks check fails, each chunk is also written to a file such
				// as "prefix-timestamp-0.buf"; the prefix falls back to the table name plus the
				// SQL hash.
				string saveFolder = propertyBlock.dd("SaveUploadChunks");
				if (!JQ.Wx(saveFolder)) {
					RuL chunkFile = null;
					string prefix = masterPoolSetting.K;
					if (JQ.Wx(prefix)) {
						prefix = tableName + JQ.Fh(sql.GetHashCode());
					}

					object[] nameParts = new object[6];
					nameParts[0] = prefix;
					nameParts[1] = "-";
					nameParts[2] = timestamp;
					nameParts[3] = "-";
					nameParts[4] = chunkIndex;
					nameParts[5] = ".buf";
					string chunkPath = JQ.AW(saveFolder, string.Concat(nameParts));
					try {
						chunkFile = new RuL(chunkPath);
						chunkFile.J(chunk.E(), 0, chunk.D());
					} finally {
						if (chunkFile != null) {
							chunkFile.ed();
						}
					}
				}

				// Chunks are queued under the table name and chunk index, e.g. "ORDERS_0",
				// "ORDERS_1".
				string[] uploadName = new string[2];
				uploadName[0] = tableName;
				uploadName[1] = JQ.Fh(chunkIndex);
				uploader.Y(JQ.Wg("{0}_{1}", uploadName), chunk);
				chunkIndex++;
			}

			int affected = -1;
			try {
				affected = uploader.dt(sql, statement, astrColumnNames);
				exception = uploader.L();
			} catch (uN) {
				rowDataTable.m();
				throw;
			}

			return affected;
		}

		/// <summary>
		/// Parameters are numbered from 1 and only for columns with a binding type. Each entry is
		/// the number followed by the list ["type", t, "value", v], where v is a JSON array of all
		/// rows, e.g. ["a","b",null].
		/// </summary>
		private Ruu BuildBindings() {
			int i = 1;
			Ruu ret = new Ruu();
			for (int j = 0; j < strBindingTypes.Length; j++) {
				if (strBindingTypes[j] != null) {
					object l = null;
					Ruu values = this.bindingValueLists[j];
					if (values == null) {
						l = new JsonNull();
					} else {
						l = BuildValueArray(aintColumnTypes[j], values);
					}

					Ruu gQ = new Ruu();
					gQ.Add("type");
					gQ.Add(strBindingTypes[j]);
					gQ.Add("value");
					gQ.Add(l);
					ret.Add(JQ.Fh(i));
					ret.Add(gQ);
					i++;
				}
			}

			return ret;
		}

		/// <summary>
		/// Same layout as BuildBindings, but each value is a one-element JSON array holding only
		/// rowIndex's value.
		/// </summary>
		private void AddRowBindings(Ruu binding, int rowIndex) {
			int i = 1;
			for (int j = 0; j < this.strBindingTypes.Length; j++) {
				if (this.strBindingTypes[j] != null) {
					object l = null;
					Ruu values = this.bindingValueLists[j];
					if (values == null) {
						l = new JsonNull();
					} else {
						Ruv buffer = new Ruv();
						buffer.xe("[");
						this.AppendValue(aintColumnTypes[j], values, rowIndex, buffer);
						buffer.xe("]");
						l = new RawJsonValue(buffer.ToString());
					}

					Ruu gQ = new Ruu();
					gQ.Add("type");
					gQ.Add(strBindingTypes[j]);
					gQ.Add("value");
					gQ.Add(l);
					binding.Add(JQ.Fh(i));
					binding.Add(gQ);
					i++;
				}
			}
		}

		/// <summary>
		/// For each column it resolves the field, sets the type, binding type and JDBC name only
		/// once from the first row, and appends the row's value, or null when the field is missing.
		/// A missing field fixes the type at 16 and the binding type at "ANY".
		/// </summary>
		private void CollectRow(mRD row) {
			string timestampMapping = this.propertyBlock.dd("_persist_client_timestamp_mapping");
			string bindingType = this.propertyBlock.dd("BindingType");
			if (this.mapColNameToIndex == null) {
				this.mapColNameToIndex = this.BuildColumnIndexMap(row);
			}

			for (int i = 0; i < astrColumnNames.Length; i++) {
				string c = astrColumnNames[i];
				mRs fieldData = null;
				if (this.mapColNameToIndex != null) {
					fieldData = row.J(mapColNameToIndex.i(c));
				} else {
					fieldData = hk.P(row, c);
				}

				if (bindingValueLists[i] == null) {
					bindingValueLists[i] = new Ruu();
				}

				// 0 marks a column type that is not set yet.
				if (aintColumnTypes[i] == 0) {
					if (fieldData != null) {
						aintColumnTypes[i] = fieldData.b();
					} else {
						aintColumnTypes[i] = 16;
					}
				}

				if (strBindingTypes[i] == null) {
					if (fieldData != null) {
						strBindingTypes[i] = NBJ.D(fieldData.b(), timestampMapping, bindingType);
					} else {
						strBindingTypes[i] = "ANY";
					}
				}

				if (astrJDBCTypeNames[i] == null) {
					astrJDBCTypeNames[i] = GetJdbcTypeName(aintColumnTypes[i]);
				}

				Ruu values = bindingValueLists[i];
				if (fieldData == null) {
					values.Add(null);
				} else {
					values.Add(fieldData.u());
				}
			}
		}

		/// <summary>
		/// Converted text is wrapped in double quotes as it is; a null conversion writes the JSON
		/// literal null.
		/// </summary>
		private void AppendValue(int columnType, Ruu values, int rowIndex, Ruv buffer) {
			string convertStr = NBJ.h(columnType, (mRs)values.a(rowIndex), propertyBlock);
			if (convertStr != null) {
				buffer.xe("\"").xe(convertStr).xe("\"");
			} else {
				buffer.xe("null");
			}
		}

		/// <summary>
		/// Commas go only between elements, so an empty list gives "[]" and two rows give
		/// ["x","y"].
		/// </summary>
		private object BuildValueArray(int columnType, Ruu values) {
			Ruv finalBuilder = new Ruv();
			finalBuilder.xe("[");
			for (int rowIndex = 0; rowIndex < values.T(); rowIndex++) {
				AppendValue(columnType, values, rowIndex, finalBuilder);
				if (rowIndex + 1 < values.T()) {
					finalBuilder.xe(",");
				}
			}

			finalBuilder.xe("]");
			object ret = new RawJsonValue(finalBuilder.ToString());
			return ret;
		}

		/// <summary>
		/// Storage type 2 is raised to at least 5242880 bytes, e.g. a setting of 1000000 becomes
		/// 5242880; types 1 and 3 keep their setting, and any other type gives 0.
		/// </summary>
		private int GetPartSizeLimit(int storageType) {
			int limit = 0;
			if (storageType == 2) {
				limit = propertyBlock.IQ("AWSPARTSLIMITATION", 83820544);
				if (limit < 5242880) {
					limit = 5242880;
				}
			} else if (storageType == 1) {
				limit = propertyBlock.IQ("AZUREPARTSLIMITATION", 83820544);
			} else if (storageType == 3) {
				limit = propertyBlock.IQ("GCPPARTSLIMITATION", 83820544);
			}

			return limit;
		}

		/// <summary>
		/// Up to three tries. The name is the table name plus "_TMP_", with a GUID added only when
		/// both test-file properties pass the JQ.Wx check; without it every try uses the same name.
		/// A missing database or schema falls back to the session values. Returns null when no try
		/// finds the name free.
		/// </summary>
		private mBp FindTempTableName(mBp table) {
			int attempts = 3;
			mBp result = null;
			do {
				string tempName = table.v() + "_TMP_";
				if (JQ.Wx(propertyBlock.dd("HTTPTestFile")) && JQ.Wx(propertyBlock.dd("GenerateHTTPTestFile"))) {
					tempName += Guid.NewGuid().ToString();
				}

				string database = table.P();
				if (JQ.Wx(database)) {
					database = propertyBlock.dd("_persist_sessiondatabase");
				}

				string schema = table.i();
				if (JQ.Wx(schema)) {
					schema = propertyBlock.dd("_persist_sessionschema");
				}

				try {
					attempts--;
					// The name counts as free when the lookup returns no tables or no columns.
					if (JQ.Wx(database) || JQ.Wx(schema)) {
						mNB[] tables = propertyBlock.AH(database, schema, tempName);
						if (tables == null || tables.Length == 0) {
							result = mBp.q(database, schema, tempName).v();
							break;
						}
					} else {
						Ys columns = propertyBlock.z(database, schema, tempName);
						if (columns == null || columns.v() == 0) {
							result = mBp.q(database, schema, tempName).v();
							break;
						}
					}
				} catch (System.Exception ex) {
					// Uses the innermost exception; error code 2003 or 002003 from it also counts
					// the name as free, and any other error uses up the attempt.
					System.Exception inner = ex.InnerException ?? ex;
					string errorCode = "";
					while (inner.InnerException != null) {
						inner = inner.InnerException;
					}

					if (inner is fL) {
						errorCode = ((fL)inner).J();
					} else if (inner is RpW) {
						errorCode = string.Concat((object)((RpW)inner).q());
					}

					if (JQ.IM(errorCode, "2003") || JQ.IM(errorCode, "002003")) {
						result = mBp.q(database, schema, tempName).v();
						break;
					}
				}
			} while (attempts > 0);

			return result;
		}

		/// <summary>
		/// Columns come from both collectors. If neither found any, every column of the target
		/// table is copied from metadata, and the numeric precision and scale entries override the
		/// generic values.
		/// </summary>
		private eYR BuildCreateTempTable(mBp tempTable) {
			eYi<eYv> columns = new eYi<eYv>();
			columns.a((ICollection<eYv>)uploadColumnCollector.K);
			columns.a(masterColCollector.R.Bg());
			if (columns.R() == 0) {
				mBp table = parsedStatement.kH();
				Ys meta = propertyBlock.z(table.P(), table.i(), table.v());
				for (int k = 0; k < meta.v(); k++) {
					eYv column = new eYv();
					column.w = meta.f(k);
					column.coa = meta.wl(k);
					column.C = JQ.Fh(meta.S(k));
					column.y = JQ.Fh(meta.i(k));
					column.t = meta.IU(k, "sf_internaltype");
					if (meta.wm(k)) {
						column.g = meta.IU(k, "sf_autoincrement");
					}

					string precision = meta.IU(k, "sf_numeric_precision");
					string scale = meta.IU(k, "sf_numeric_scale");
					if (precision != null) {
						column.y = precision;
					}

					if (scale != null) {
						column.C = scale;
					}

					columns.Add(column);
				}
			}

			eLu create = new eLu(recordContext);
			create.u(columns);
			create.nI(tempTable);
			create.w("LOCAL TEMPORARY");
			return create;
		}

		/// <summary>
		/// Fields follow statement column order. The fallback pairs temp-table column g with
		/// astrColumnNames[g] by position.
		/// </summary>
		private eYR BuildInsertIntoTemp(mBp tempTable) {
			eYi<eYf> fields = new eYi<eYf>();
			for (int g = 0; g < astrColumnNames.Length; g++) {
				if (uploadColumnCollector.a.ContainsKey(astrColumnNames[g])) {
					fields.Add(uploadColumnCollector.a.i(astrColumnNames[g]));
				}

				if (masterColCollector.P.ContainsKey(astrColumnNames[g])) {
					fields.Add(masterColCollector.P.i(astrColumnNames[g]));
				}
			}

			if (fields.R() == 0) {
				Ys meta = propertyBlock.z(tempTable.P(), tempTable.i(), tempTable.v());
				for (int g = 0; g < meta.v(); g++) {
					eLs field = new eLs(tempTable, meta.f(g), (eYO)new mBc(astrColumnNames[g]));
					fields.Add(field);
				}
			}

			eLv insert = new eLv(recordContext);
			insert.nI(tempTable);
			insert.HZ(fields);
			return insert;
		}

		/// <summary>
		/// Target and Source are aliases for the real table and the temp table. NBc rewrites a copy
		/// of the update so its condition uses them, and each SET column becomes Target.col =
		/// Source.col by name.
		/// </summary>
		private ezp BuildMergeUpdate(mBp tempTable, mBQ update) {
			eYi<eYf> setFields = new eYi<eYf>();
			eYi<eYf> updateFields = update.kn();
			for (int k = 0; k < updateFields.R(); k++) {
				setFields.Add(updateFields.J(k));
			}

			mBp table = update.kH();
			mBp target = mBp.q(table.P(), table.i(), table.v()).v("Target").v();
			mBp source = mBp.q(tempTable.P(), tempTable.i(), tempTable.v()).v("Source").v();
			mBQ copy = (mBQ)update.kt();
			NBc rewriter = new NBc(target, source);
			rewriter.Wt(new ezh((eYR)copy));
			eYz condition = copy.kk();
			eYi<eYf> assignments = new eYi<eYf>();
			for (int k = 0; k < setFields.R(); k++) {
				eYf field = setFields.J(k);
				string name = field.T();
				eLs assignment = new eLs(target, name, (eYO)new eLs(source, field.T()));
				assignments.Add(assignment);
			}

			eYi<ezG> actions = new eYi<ezG>();
			actions.Add(new ezJ(assignments));
			ezp merge = new ezp((aT)new RYX());
			merge.w(source);
			merge.o(condition);
			merge.J(actions);
			merge.nI(target);
			return merge;
		}

		/// <summary>
		/// Every target row the rewritten condition matches against a temp row is deleted.
		/// </summary>
		private ezp BuildMergeDelete(mBp tempTable, eLk delete) {
			mBp table = delete.kH();
			mBp target = mBp.q(table.P(), table.i(), table.v()).v("Target").v();
			mBp source = mBp.q(tempTable.P(), tempTable.i(), tempTable.v()).v("Source").v();
			eLk copy = (eLk)delete.kt();
			NBc rewriter = new NBc(target, source);
			rewriter.Wt(new ezh((eYR)copy));
			eYz condition = copy.kk();
			eYi<ezG> actions = new eYi<ezG>();
			actions.Add(new ezO());
			ezp merge = new ezp((aT)new RYX());
			merge.w(source);
			merge.o(condition);
			merge.J(actions);
			merge.nI(target);
			return merge;
		}

		/// <summary>
		/// Keys come from NBv; when there are none and the insert lists no columns, they come from
		/// target metadata. Keys ID and REGION give Target.ID = Source.ID AND Target.REGION =
		/// Source.REGION.
		/// </summary>
		private ezp BuildMergeUpsert(mBp tempTable, eLv insert) {
			mBp table = insert.kH();
			mBp target = mBp.q(table.P(), table.i(), table.v()).v("Target").v();
			mBp source = mBp.q(tempTable.P(), tempTable.i(), tempTable.v()).v("Source").v();
			Ys meta = null;
			epX<eYf> keys = uploadColumnCollector.r;
			if (keys.HF() == 0 && insert.kn().R() == 0) {
				meta = propertyBlock.z(target.P(), target.i(), target.v());
				for (int r = 0; r < meta.v(); r++) {
					if (meta.wl(r)) {
						keys.Add(new eLs(target, meta.f(r), (eYO)new mBc(astrColumnNames[r])));
					}
				}
			}

			// Without a key no match condition can be built.
			if (keys.HF() == 0) {
				throw new fL("CoreException", "No upsert keys found.");
			}

			eLs key = (eLs)keys.tC(0);
			eYz condition = new eLm((eYO)new eLs(target, key.T()), ecO.Equal, (eYO)new eLs(source, key.T()));
			for (int x = 1; x < keys.HF(); x++) {
				key = (eLs)keys.tC(x);
				condition = new eLB(condition, ezR.And, new eLm((eYO)new eLs(target, key.T()), ecO.Equal, (eYO)new eLs(source, key.T())));
			}

			epk inspector = new epk(metadataWalker);
			eYi<eYf> updateFields = new eYi<eYf>();
			eYi<eYf> insertFields = new eYi<eYf>();
			eYi<eYf> columns = insert.kn();
			// Key columns go only into the insert list, so a matched row never has its key
			// changed; all other columns are inserted and updated.
			if (columns.R() == 0) {
				for (int r = 0; r < meta.v(); r++) {
					if (meta.wl(r)) {
						insertFields.Add(new eLs(target, meta.f(r), (eYO)new eLs(source, meta.f(r))));
					} else {
						updateFields.Add(new eLs(target, meta.f(r), (eYO)new eLs(source, meta.f(r))));
						insertFields.Add(new eLs(target, meta.f(r), (eYO)new eLs(source, meta.f(r))));
					}
				}
			} else {
				for (int r = 0; r < columns.R(); r++) {
					eYf field = columns.J(r);
					mRk info = inspector.w(field);
					if (info != null && info.bK()) {
						insertFields.Add(new eLs(target, field.T(), (eYO)new eLs(source, field.T())));
					} else {
						updateFields.Add(new eLs(target, field.T(), (eYO)new eLs(source, field.T())));
						insertFields.Add(new eLs(target, field.T(), (eYO)new eLs(source, field.T())));
					}
				}
			}

			// Insert action first, then update; both use the same match condition.
			eYi<ezG> actions = new eYi<ezG>();
			actions.Add(new ezf(insertFields));
			actions.Add(new ezJ(updateFields));
			ezp merge = new ezp(recordContext);
			merge.nI(target);
			merge.w(source);
			merge.o(condition);
			merge.J(actions);
			return merge;
		}

		/// <summary>
		/// null becomes an empty field, while "" becomes "\"\"" so the two stay distinct. A value
		/// holding a quote, newline, comma or backslash is quoted with inner quotes doubled, e.g.
		/// ab"c becomes "ab""c".
		/// </summary>
		private string mISNullValue(string value) {
			string ret;
			bool bv = value == null;
			if (bv) {
				ret = "";
			} else {
				bool dc = value.Length == 0;
				if (dc) {
					ret = "\"\"";
				} else {
					bool q = value.IndexOf('"') >= 0 || value.IndexOf('\n') >= 0 || value.IndexOf(',') >= 0 || value.IndexOf('\\') >= 0;
					if (q) {
						ret = String.Concat((object)'"', (object)value.Replace("\"", "\"\""), (object)'"');
					} else {
						ret = value;
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// Only types 5, 17, 6 and 1 have a name; any other type gives null.
		/// </summary>
		private string GetJdbcTypeName(int num) {
			string ret;
			if (num == 5) {
				ret = masterPoolSetting.h.Q;
			} else if (num == 17) {
				ret = masterPoolSetting.h.H;
			} else if (num == 6) {
				ret = masterPoolSetting.h.G;
			} else if (num == 1) {
				ret = masterPoolSetting.h.U;
			} else {
				ret = null;
			}

			return ret;
		}

		private byte[] ToBytes(string text) {
			char[] chars = text.ToCharArray();
			byte[] bs = JQ.PS(new string(chars));
			return bs;
		}

		/// <summary>
		/// Fills the database and schema from properties, uppercases them when ignorecase is set,
		/// and counts matching INFORMATION_SCHEMA rows. A count of 1 returns; anything else throws
		/// "No such table".
		/// </summary>
		private void EnsureTableExists(eYR statement) {
			mBp table = statement.kH();
			string database = table.P();
			if (database == null) {
				database = JQ.AU(propertyBlock.dd("database"), null);
			}

			string schema = table.i();
			if (schema == null) {
				schema = JQ.AU(propertyBlock.dd("schema"), null);
			}

			string tableName = table.v();
			if (propertyBlock.IM("ignorecase", false)) {
				database = database.ToUpper();
				schema = schema.ToUpper();
				tableName = tableName.ToUpper();
			}

			bool pn = JQ.Wx(database) || JQ.Wx(database);
			if (!pn) {
				// The database name is put straight into the SQL text, so its quotes are doubled;
				// the other three values are passed as parameters.
				string sql = "SELECT COUNT(*) FROM \"" + database.Replace("\"", "\"\"") + "\".INFORMATION_SCHEMA.TABLES WHERE TABLE_CATALOG = @p1 AND TABLE_SCHEMA = @p2 AND TABLE_NAME = @p3";
				ezh query = ezh.q(sql);
				Nev command = null;
				Xf reader = null;
				try {
					command = new Nev(propertyBlock, new mRL(query, 1));
					command.de(false);
					mRD parameters = new mRD();
					parameters.Add(new mRs("p1", 16, database));
					parameters.Add(new mRs("p2", 16, schema));
					parameters.Add(new mRs("p3", 16, tableName));
					reader = command.nQ(parameters, Nev.k);
					if (reader.WO()) {
						if (1 == (int)reader.Ay(0, 11)) {
							return;
						}
					}

					string nativeWordType = "CoreException";
					string stringValue = "No such table [{0}].";
					object[] dataName = new object[1];
					dataName[0] = table.c();
					throw Lv.o(nativeWordType, stringValue, dataName);
				} finally {
					if (reader != null) {
						try {
							reader.Wy();
						} catch (System.Exception) {
						}
					}

					if (command != null) {
						try {
							command.lr();
						} catch (System.Exception) {
						}
					}
				}
			}
		}

		#endregion
	}

	/// <summary>
	/// Callback for the metadata walker: QH runs once per column and adds a temp-table column
	/// definition, maps referenced names to fields, and collects key fields.
	/// </summary>
	sealed class NBv : hi {

		private mek converter;

		/// <summary>
		/// Column definitions read by BuildCreateTempTable.
		/// </summary>
		public epX<eYv> K = new epX<eYv>();

		/// <summary>
		/// Name-to-field map used by BuildInsertIntoTemp to keep statement column order.
		/// </summary>
		public msi<string, eYf> a = new msi<string, eYf>();

		/// <summary>
		/// Fields whose metadata bK() is true; BuildMergeUpsert uses them as match keys.
		/// </summary>
		public epX<eYf> r = new epX<eYf>();

		public NBv(aT context) {
			converter = new mek(eYJ.E(context));
			converter.lc(RYu.V);
		}

		public void QH(epk generator, mBp node, eYf field, mmk metadata) {
			eYv column = new eYv();
			column.coa = metadata.bK();
			column.C = string.Concat((object)metadata.i());
			column.w = metadata.w();
			column.y = string.Concat((object)metadata.f());
			column.t = metadata.nn("sf_internaltype");
			if (metadata.bj()) {
				column.g = metadata.nn("sf_autoincrement");
			}

			string precision = metadata.nn("sf_numeric_precision");
			string scale = metadata.nn("sf_numeric_scale");
			if (precision != null) {
				column.y = precision;
			}

			if (scale != null) {
				column.C = scale;
			}

			// When reference.kV() is true the column gets converted text; otherwise, when
			// reference.v() is true, the field is mapped by reference name.
			if (field.kx() != null) {
				mBc reference = (mBc)field.kx();
				if (reference.kV()) {
					column.o = converter.ml(reference);
				} else if (reference.v()) {
					a.P(reference.w(), field);
				}
			}

			if (metadata.bK()) {
				r.Add(field);
			}

			K.Add(column);
		}

		/// <summary>
		/// Errors reported by the walker are ignored here.
		/// </summary>
		public void V(epk generator, mBp node, eYf field, fL error, bool[] skip) {
		}
	}
}
