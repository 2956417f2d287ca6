/*
 * Base class shared by the connector's commands. It holds the context E, the request item l and
 * the result list L, which handlers fill through their jN callback. It maps operation names to
 * operation objects and fetches column metadata through U. It offers two multi-row paths: V sends
 * rows from a temp table in indexed groups of at most 200 per call, and o builds bulk-job
 * payloads, creates one job with its batches and records their ids in Info#TEMP. w writes a result
 * list into the LastResultInfo temp table. Subclasses call d before anything else, and each step
 * clears L before reading fresh results.
 */
using System;
using System.Data.Common;
using System.Globalization;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using rcb.db;
using rcb.json;
using rcb.melmetro;
using rcb.sql;
using rcb.util;
using rfo150e;
using rcb.util.ext;

namespace rfo150e {
    internal class kyT {

		/// <summary>
		/// Stores the context in E and a new input item from it in l, then passes both to kyp.y.
		/// Every other member depends on E and l being set here.
		/// </summary>
		protected internal void d(kfZ context)
		{
			kyp.y(this.E = context, this.l = context.OY());
		}

        /// <summary>
        /// Returns a new operation object for the name. Matching is exact and case-sensitive, and
        /// any unmapped name throws knh.
        /// </summary>
        public static aT c(string operationName)
        {
            if ("salesforceQuery".Equals(operationName))
            {
                return new kgd();
            }
            else if ("salesforceQueryMore".Equals(operationName))
            {
                return new kgR();
            }
            else if ("salesforceUpdateRow".Equals(operationName))
            {
                return new kgg();
            }
            else if ("salesforceDeleteRow".Equals(operationName))
            {
                return new kgh();
            }
            else if ("salesforceAddRow".Equals(operationName))
            {
                return new kuu();
            }
            else if ("salesforceUpsertRow".Equals(operationName))
            {
                return new kgZ();
            }
            else if ("salesforceGetCustomReport".Equals(operationName))
            {
                return new kgn();
            }
            else if ("salesforceGetUserInfo".Equals(operationName))
            {
                return new kgM();
            }
            else if ("salesforceAuth".Equals(operationName))
            {
                return new kug();
            }
            else if ("salesforceAbortJob".Equals(operationName))
            {
                return new kuy();
            }
            else if ("salesforceCloseJob".Equals(operationName))
            {
                return new kuZ();
            }
            else if ("salesforceCreateBatch".Equals(operationName))
            {
                return new kgk();
            }
            else if ("salesforceCreateJob".Equals(operationName))
            {
                return new kgC();
            }
            else if ("salesforceGetBatch".Equals(operationName))
            {
                return new kgW();
            }
            else if ("salesforceGetBatchResults".Equals(operationName))
            {
                return new kgf();
            }
            else if ("salesforceGetJob".Equals(operationName))
            {
                return new kgo();
            }
            else if ("salesforceGetUserAuthorizationURL".Equals(operationName))
            {
                return new kgl();
            }
            else if ("salesforceRefreshSession".Equals(operationName))
            {
                return new kgS();
            }
            else if ("salesforceadoDownloadAttachment".Equals(operationName))
            {
                return new kyb();
            }
            else if ("salesforceDescribeObject".Equals(operationName))
            {
                return new kgJ();
            }
            else
            {
                throw new knh("operation", "The operation [" + operationName + "] has not been mapped.");
            }
        }

		/// <summary>
		/// Does nothing and returns false unless the query carries a batch type and a temp select
		/// table. An insert whose InsertSelect mentions [externalidcolumn] is switched to an upsert
		/// before the rows are sent.
		/// </summary>
		public bool V(string operationName, yf handler)
		{
			bool handled = false;
			kWS languageService = (kWS)this.E.OE("language.service");
			kVh query = languageService.OC("_query");
			gd.rd batchType = gd.w(query);
			string tempSelectTable = query.GetAttr("TempSelectTable");
			if (batchType != gd.rd.None && !kIh.ap(tempSelectTable))
			{
				handled = true;
				if (batchType == gd.rd.Insert)
				{
					string insertSelect = query.GetAttr("InsertSelect");
					if (insertSelect.ToLower().Contains("[externalidcolumn]"))
					{
						operationName = "salesforceUpsertRow";
						batchType = gd.rd.Upsert;
					}
				}
				this.V(tempSelectTable, batchType, operationName, handler);
			}
			return handled;
		}

        public void V(string tempTable, gd.rd batchType, string operationName, yf handler)
		{
			// action names the batch type for the AllOrNone message and selects the Id check; it
			// stays empty for any other type.
			string action = "";
			if (batchType == gd.rd.Insert)
			{
				action = "insert";
			}
			else if (batchType == gd.rd.Update)
			{
				action = "update";
			}
			else if (batchType == gd.rd.Upsert)
			{
				action = "upsert";
			}
			else if (batchType == gd.rd.Delete)
			{
				action = "delete";
			}
			kWS languageService = (kWS)this.E.OE("language.service");
			kVh query = languageService.OC("_query");
			kVh connection = languageService.OC("_connection");
			// U runs the describe operation, whose records land in L, so L is cleared right after;
			// columns keeps the metadata keyed by lowercase name.
			klV columns = this.U(query.GetAttr("table"), handler);
			this.L.Clear();
			gd tempTables = new gd(this.E);
			kVh[] rows = tempTables.i(tempTable);
			bool allOrNone = false;
			if (!kIh.ap(connection.GetAttr("allornone")))
			{
				allOrNone = kIh.Z(connection.GetAttr("allornone"), false);
			}
			// Rows per call default to 200. A configured batchsize applies only from 1 to 199, so
			// 50 gives 50, while 0 or 500 keep 200.
			int batchSize = 200;
			if (!kIh.ap(connection.GetAttr("batchsize")))
			{
				int configuredSize = kIh.am(connection.GetAttr("batchsize"));
				if (configuredSize > 0 && configuredSize < 200)
				{
					batchSize = configuredSize;
				}
			}
			int batchCount = 0;
            // The AllOrNone setting is passed on as "true" or "false" in throwsoaperrors.
            this.l.SetAttr("throwsoaperrors", allOrNone.ToString().ToLower());
			this.L.Clear();
			// The check comes before any call, so an oversized set with AllOrNone sends nothing.
			if (allOrNone && rows.Length > 200)
			{
				throw new kTZ("The AllOrNone connection property cannot be used when " + action + "ing more than 200 records at a time. Please set AllOrNone to false.");
			}
			if (rows.Length > 0)
			{
				for (int rowIndex = 0; rowIndex < rows.Length; rowIndex++)
				{
					kVh row = rows[rowIndex];
					// Bracketed names lose their brackets; for example, "[Name]" becomes Name.
					string[] bulkColumns = kIh.q(query.GetAttr("BulkOperationColumns"), false, ",");
					string[] columnNames = new string[bulkColumns.Length];
					for (int nameIndex = 0; nameIndex < columnNames.Length; nameIndex++)
					{
						string column = bulkColumns[nameIndex];
						if (column.StartsWith("[") && column.EndsWith("]"))
						{
							columnNames[nameIndex] = klu.S(column, 1, column.Length - 1);
						}
						else
						{
							columnNames[nameIndex] = column;
						}
					}
					klh<string> setColumns = new klh<string>();
					// At the start of each batch, the previous batch's "new:" and "id#" attributes
					// are removed, since rows only overwrite values at their own index.
					if (batchCount == 0)
					{
						this.l.ClearAttrs("new:*");
						this.l.ClearAttrs("id#*");
					}
					for (int columnIndex = 0; columnIndex < columnNames.Length; columnIndex++)
					{
						string column = columnNames[columnIndex].ToLower();
						string value = row.GetAttr(column);
						// Only non-empty values are converted. A datetime uses kTu's default
						// format and a date uses yyyy-MM-dd. A double is parsed in the context's
						// culture (or the current culture) and rewritten invariantly, so "1,5"
						// under de-DE becomes "1.5".
						if (!kIh.ap(value))
						{
							kyd columnInfo = (kyd)columns.w(column);
							if (columnInfo.T.Equals("datetime"))
							{
								value = kTu.M(value, false, true).d("");
							}
							else
							{
								if (columnInfo.T.Equals("date"))
								{
									value = kTu.M(value, false, true).d("yyyy-MM-dd");
								}
								else
								{
									if (columnInfo.T.Equals("double"))
									{
										string culture = this.E.Oa("culture");
										if (!kIh.ap(culture))
										{
											value = double.Parse(value, CultureInfo.GetCultureInfo(culture)).ToString(CultureInfo.InvariantCulture);
										}
										else
										{
											value = double.Parse(value, CultureInfo.CurrentCulture).ToString(CultureInfo.InvariantCulture);
										}
									}
								}
							}
						}
						if (value != null)
						{
							// For update and delete, id goes to the row's own index. An upsert's
							// externalidcolumn is a single value, so the last row that supplies
							// one wins.
							if ((batchType == gd.rd.Update || batchType == gd.rd.Delete) && column.Equals("id"))
							{
								this.l.SetAttr("id", value, batchCount);
								setColumns.Add("id");
							}
							else if (batchType == gd.rd.Upsert && column.Equals("externalidcolumn"))
							{
								this.l.SetAttr("externalidcolumn", value);
							}
							else
							{
								this.l.SetAttr("new:" + column, value, batchCount);
								setColumns.Add(column);
								// An empty value is sent and also flagged with a "null:" marker at
								// this row's index.
								if (value.Equals(""))
								{
									this.l.SetAttr("null:" + column, "true", batchCount);
								}
							}
						}
					}
					// Columns that gave no value at all (null from the row) are flagged null at
					// this row's index.
					foreach (string column in columnNames)
					{
						if (!setColumns.Contains(column))
						{
							this.l.SetAttr("null:" + column, "true", batchCount);
						}
					}
					batchCount++;
					// A full batch is sent at once and indexing restarts at 0. For example, 450
					// rows with size 200 give calls of 200 and 200, and the final 50 go out below.
					if (batchCount == batchSize)
					{
						this.l.SetAttr("connectionobject", kyp.V(this.E));
						// For update and delete, the number of id values must equal the rows in
						// the batch, or IdNotFound is thrown before the call.
						if ((action.Equals("update") || action.Equals("delete")) && this.l.GetAttrCount("id") != batchCount)
						{
							throw new knh("IdNotFound", "The Id column was not specified for all the rows to be updated or deleted.");
						}
						((knx)this.E).fW(c(operationName), this.l, handler);
						batchCount = 0;
					}
				}
				if (batchCount > 0)
				{
					this.l.SetAttr("connectionobject", kyp.V(this.E));
					if ((action.Equals("update") || action.Equals("delete")) && this.l.GetAttrCount("id") != batchCount)
					{
						throw new knh("IdNotFound", "The Id column was not specified for all the rows to be updated or deleted.");
					}
					((knx)this.E).fW(c(operationName), this.l, handler);
					batchCount = 0;
				}
			}
			// S is applied to the temp table once all batches are sent, as it is to LastResultInfo
			// and Info#TEMP before they are refilled.
			tempTables.S(tempTable);
		}

		/// <summary>
		/// S clears LastResultInfo, and r with an Id key column gives the result columns. Each
		/// known column is matched by exact name to an index, which stays -1 when absent so that
		/// field is skipped. One row is then inserted per result, in list order.
		/// </summary>
		public void w(klC results)
		{
			kWS languageService = (kWS)this.E.OE("language.service");
			kVh connection = languageService.OC("_connection");
			gd tempTables = new gd(this.E);
			ya[] keyColumns = new ya[1];
			keyColumns[0] = new ya("Id", "VARCHAR", 30);
			tempTables.S("LastResultInfo");
			ya[] resultColumns = tempTables.r(keyColumns);
			int successIndex = -1;
			int statusCodeIndex = -1;
			int messageIndex = -1;
			int descriptionIndex = -1;
			int idIndex = -1;
			for (int i = 0; i < resultColumns.Length; i++)
			{
				if (resultColumns[i].B().Equals("Success"))
				{
					successIndex = i;
				}
				else
				{
					if (resultColumns[i].B().Equals("ErrorStatusCode"))
					{
						statusCodeIndex = i;
					}
					else
					{
						if (resultColumns[i].B().Equals("ErrorMessage"))
						{
							messageIndex = i;
						}
						else
						{
							if (resultColumns[i].B().Equals("ErrorDescription"))
							{
								descriptionIndex = i;
							}
							else
							{
								if (resultColumns[i].B().Equals("Id"))
								{
									idIndex = i;
								}
							}
						}
					}
				}
			}
			for (int j = 0; j < results.M(); j++)
			{
				string[] values = new string[resultColumns.Length];
				kno result = (kno)results.y(j);
				string statusCode = result.B("errors_statuscode");
				string id = result.B("id");
				bool success = kIh.Z(result.B("success"), false);
				if (successIndex != -1)
				{
					values[successIndex] = (success ? "True" : "False");
				}
				if (statusCodeIndex != -1)
				{
					// An empty status code is stored as the text NULL, and that same value feeds
					// the description of failed rows.
					if (kIh.ap(statusCode))
					{
						statusCode = "NULL";
					}
					values[statusCodeIndex] = statusCode;
				}
				if (messageIndex != -1)
				{
					values[messageIndex] = result.B("errors_message");
				}
				if (descriptionIndex != -1)
				{
					// A success reads CREATED unless created is explicitly false, in which case it
					// reads UPDATED; a missing created flag counts as true. A failure repeats the
					// status code.
					if (success)
					{
						values[descriptionIndex] = (kIh.Z(result.B("created"), true) ? "CREATED" : "UPDATED");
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
				tempTables.i("LastResultInfo", resultColumns, values);
			}
		}

		/// <summary>
		/// Bulk-job path. It returns false unless the query has a batch type and a temp select
		/// table. Otherwise it builds every payload first, then creates one job, submits each
		/// payload as a batch under it and records the batch ids.
		/// </summary>
		protected internal bool o(string operationName, yf handler)
		{
			bool handled = false;
			kWS languageService = (kWS)this.E.OE("language.service");
			kVh query = languageService.OC("_query");
			string insertSelect = "";
			string action = "";
			gd.rd batchType = gd.w(query);
			string tempSelectTable = query.GetAttr("TempSelectTable");
			if (batchType != gd.rd.None && !kIh.ap(tempSelectTable))
			{
				if (batchType == gd.rd.Insert)
				{
					action = "insert";
					insertSelect = query.GetAttr("InsertSelect");
					if (insertSelect.ToLower().Contains("[externalidcolumn]"))
					{
						action = "upsert";
					}
				}
				else if (batchType == gd.rd.Update)
				{
					action = "update";
				}
				else if (batchType == gd.rd.Delete)
				{
					action = "delete";
				}
				else if (batchType == gd.rd.Upsert)
				{
					action = "upsert";
				}
				kVh connection = languageService.OC("_connection");
				gd tempTables = new gd(this.E);
				// The default batch size is cho (5000); a configured batchsize applies only from 1
				// to cho - 1.
				int batchSize = kyT.cho;
				if (!kIh.ap(connection.GetAttr("batchsize")))
				{
					int configuredSize = kIh.am(connection.GetAttr("batchsize"));
					if (configuredSize > 0 && configuredSize < kyT.cho)
					{
						batchSize = configuredSize;
					}
				}
				handled = true;
				string table = query.GetAttr("table");
				string externalIdColumn = "";
				// Upserts start keyed on id, but any bulk column named externalidcolumn overwrites
				// this with its value, and the last row read wins.
				if (action.Equals("upsert"))
				{
					externalIdColumn = "id";
				}
				kMk content = new kMk();
				klC batches = new klC();
				klV columns = this.U(table, handler);
				kVh[] rows = tempTables.i(tempSelectTable);
				string[] tempColumns = kIh.hE(query.GetAttr("TempTableColumns"));
				string[] bulkColumns = kIh.hE(query.GetAttr("BulkOperationColumns"));
				string contentType = "XML";
				string format = "XML";
				// Unknown content types keep XML. ZIP_XML builds XML payloads and ZIP_CSV builds
				// CSV payloads; only ContentType tells them apart.
				if (!kIh.ap(connection.GetAttr("BulkAPIContentType")))
				{
					if (connection.GetAttr("BulkAPIContentType").ToLower().Equals("xml"))
					{
						contentType = "XML";
						format = "XML";
					}
					else if (connection.GetAttr("BulkAPIContentType").ToLower().Equals("zip_xml"))
					{
						contentType = "ZIP_XML";
						format = "XML";
					}
					else if (connection.GetAttr("BulkAPIContentType").ToLower().Equals("csv"))
					{
						contentType = "CSV";
						format = "CSV";
					}
					else if (connection.GetAttr("BulkAPIContentType").ToLower().Equals("zip_csv"))
					{
						contentType = "ZIP_CSV";
						format = "CSV";
					}
				}
				// The two lists pair by position: tempColumns[i] is read from each row and written
				// under bulkColumns[i].
				if (tempColumns.Length != bulkColumns.Length)
				{
					throw new knh("SalesforceException", "The number of columns used for the batch query does not match the number of columns requested from the temporary table. Please check the batch query.");
				}
				kMk header = new kMk();
				// In CSV the payload starts with the bulk column names joined by commas.
				if (format.Equals("CSV"))
				{
					for (int j = 0; j < bulkColumns.Length; j++)
					{
						if (j > 0)
						{
							header.sm(",");
						}
						header.sm(bulkColumns[j]);
					}
					content.sm(header);
					content.sm("\r\n");
				}
				this.L.Clear();
				if (rows.Length > 0)
				{
					int rowsInBatch = 0;
					// An XML payload wraps its rows in <table>, each row in <Row>, with one
					// element per bulk column holding the kIh.an-passed value.
					if (format.Equals("XML"))
					{
						content.sm("<" + table + ">");
					}
					for (int j = 0; j < rows.Length; j++)
					{
						rowsInBatch++;
						for (int columnIndex = 0; columnIndex < tempColumns.Length; columnIndex++)
						{
							string tempColumn = tempColumns[columnIndex];
							string bulkColumn = bulkColumns[columnIndex];
							if (columnIndex == 0 && format.Equals("XML"))
							{
								content.sm("<Row>");
							}
							else if (columnIndex > 0 && format.Equals("CSV"))
							{
								content.sm(",");
							}
							string value = rows[j].GetAttr(tempColumn);
							kyd columnInfo = (kyd)columns.w(bulkColumn.ToLower());
							if (!kIh.ap(value))
							{
								if (columnInfo != null)
								{
									if (columnInfo.T.Equals("datetime"))
									{
										value = kTu.M(value, false, true).d("");
									}
									else if (columnInfo.T.Equals("date"))
									{
										value = kTu.M(value, false, true).d("yyyy-MM-dd");
									}
									else if (columnInfo.T.Equals("double"))
									{
										string culture = this.E.Oa("culture");
										if (!kIh.ap(culture))
										{
											value = double.Parse(value, CultureInfo.GetCultureInfo(culture)).ToString(CultureInfo.InvariantCulture);
										}
										else
										{
											value = double.Parse(value, CultureInfo.CurrentCulture).ToString(CultureInfo.InvariantCulture);
										}
									}
								}
							}
							if (bulkColumn.ToLower().Equals("externalidcolumn"))
							{
								externalIdColumn = value;
							}
							// Null values are left out of XML rows; in CSV, every value, null
							// included, goes through kuq.c.
							if (value != null && format.Equals("XML"))
							{
								content.sm("<" + bulkColumn + ">" + kIh.an(value) + "</" + bulkColumn + ">");
							}
							else if (format.Equals("CSV"))
							{
								content.sm(kuq.c(value));
							}
						}
						if (format.Equals("XML"))
						{
							content.sm("</Row>");
						}
						// When a batch fills, its payload is closed and stored, emptied with i(0)
						// and reopened. For example, 12000 rows at 5000 per batch give payloads of
						// 5000, 5000 and 2000.
						if (rowsInBatch == batchSize)
						{
							if (format.Equals("XML"))
							{
								content.sm("</" + table + ">");
							}
							batches.Add(content.ToString());
							content.i(0);
							if (format.Equals("XML"))
							{
								content.sm("<" + table + ">");
							}
							else if (format.Equals("CSV"))
							{
								content.sm(header);
							}
							rowsInBatch = 0;
						}
					}
					// A trailing XML payload is kept only if it holds a row beyond the opening
					// tag, while the CSV one is always kept.
					if (format.Equals("XML") && !content.ToString().Equals("<" + table + ">"))
					{
						content.sm("</" + table + ">");
						batches.Add(content.ToString());
					}
					else if (format.Equals("CSV"))
					{
						batches.Add(content.ToString());
					}
				}
				// Only "serial" in any letter case selects Serial.
				string concurrencyMode = "Parallel";
				if (!kIh.ap(connection.GetAttr("BulkAPIConcurrencyMode")) && "serial".Equals(connection.GetAttr("BulkAPIConcurrencyMode").ToLower()))
				{
					concurrencyMode = "Serial";
				}
				this.l.SetAttr("ObjectName", table);
				this.l.SetAttr("Action", action);
				this.l.SetAttr("ConcurrencyMode", concurrencyMode);
				this.l.SetAttr("ContentType", contentType);
				this.l.SetAttr("ExternalIdColumn", externalIdColumn);
				// The job is created first; the first result's id becomes the job id, and no
				// result at all throws.
				this.L.Clear();
				((knx)this.E).fW(new kgC(), this.l, handler);
				if (this.L.M() == 0)
				{
					throw new kTZ("Unable to create a job for the batch!");
				}
				string jobId = ((kno)this.L.g(0)).B("id");
				// Each payload goes to kgk with the job id, content type and the connection's
				// temporary directory.
				if (batches.M() > 0)
				{
					this.L.Clear();
					klC batchIds = new klC();
					for (int j = 0; j < batches.M(); j++)
					{
						this.l.SetAttr("id", jobId);
						this.l.SetAttr("aggregate", (string)batches.g(j));
						this.l.SetAttr("contenttype", contentType);
						this.l.SetAttr("temporarydirectory", connection.GetAttr("temporarydirectory"));
						((knx)this.E).fW(new kgk(), this.l, handler);
						batchIds.Add(((kno)this.L.g(0)).B("id"));
					}
					this.l.SetAttr("jobid", jobId);
					this.l.SetAttr("batchid", ((kno)this.L.g(0)).B("id"));
					// Info#TEMP is reset and recreated with BatchId, JobId and TableName, then
					// gets one row per collected batch id.
					string infoTable = "Info#TEMP";
					tempTables.S(infoTable);
					ya[] infoColumns = new ya[3];
					infoColumns[0] = new ya("BatchId", "VARCHAR", 30);
					infoColumns[1] = new ya("JobId", "VARCHAR", 30);
					infoColumns[2] = new ya("TableName", "VARCHAR", 255);
					tempTables.CG(infoTable, infoColumns);
					for (int j = 0; j < batchIds.M(); j++)
					{
						string batchId = (string)batchIds.g(j);
						string[] infoValues = new string[]
						{
							batchId,
							jobId,
							table
						};
						tempTables.i(infoTable, infoColumns, infoValues);
					}
				}
				tempTables.S(tempSelectTable);
			}
			return handled;
		}

		/// <summary>
		/// Runs the describe operation for table with sysresults on, and the records reach L
		/// through the handler. Each becomes a kyd keyed by lowercase column name (AccountId
		/// becomes accountid), so V and o lowercase names before looking them up. All of L is read,
		/// so L should be empty before the call.
		/// </summary>
		protected internal klV U(string table, yf handler)
		{
			klV columns = new klV();
			kWS languageService = (kWS)this.E.OE("language.service");
			kVh connection = languageService.OC("_connection");
			kVh input = this.E.OY();
			input.SetAttr("query:table", table);
			input.SetAttr("sysresults", "TRUE");
			input.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
			((knx)this.E).fW(new ap(), input, handler);
			for (int i = 0; i < this.L.M(); i++)
			{
				kno record = (kno)this.L.g(i);
				kyd columnInfo = new kyd();
				columnInfo.U = record.B("columnname");
				columnInfo.T = record.B("systemdatatype");
				columnInfo.J = kIh.Z(record.B("iskey"), false);
				columnInfo.a = kIh.Z(record.B("isreadonly"), false);
				columns.K(columnInfo.U.ToLower(), columnInfo);
			}
			return columns;
		}

        /// <summary>
        /// Results gathered by the handlers' jN; each step clears it before a call whose results it
        /// reads.
        /// </summary>
        protected internal klC L = new klC();

        protected internal kfZ E = null;

        protected internal kVh l = null;

        public kyT()
        {
        }

		/// <summary>
		/// Default and upper bound for bulk batch size in o.
		/// </summary>
		public static int cho = 5000;

        public static string M = "yyyy-MM-dd";

        /// <summary>
        /// Datetime format with a time-zone offset, used by kyI.
        /// </summary>
        public static string q = "yyyy-MM-dd'T'HH:mm:sszzz";
    }
}
