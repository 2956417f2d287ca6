/*
 * Reads rows from a table in pages and turns each returned row into a result item. ho gathers
 * paging, limit and formatting settings from the connection and query, loads column metadata,
 * builds the column list and filter, checks the per-row byte size and then issues the read call
 * with this instance. hL converts each row's raw cells by column type and appends a rows@next
 * marker when more pages remain. Both share the fields below, so ho must run first, since hL
 * relies on resultItem, columnDefs and the paging counters it sets. A static table pairs query
 * hashes with connection hashes while a read is open.
 */
using System;

namespace quatedor {
	internal class TmU : Tmx, wq, En {
		private TdV context;

		/// <summary>
		/// Returns a fixed description block; the '*' entries mark that other inputs and per-row
		/// values vary.
		/// </summary>
		public string IX() {
			TOE buffer = new TOE();
			buffer.Yb("<rsb:info                     desc='Reads rows using the RFC_READ_TABLES.'>");
			buffer.Yb("<input name='table'           desc='The name of the table.' />");
			buffer.Yb("<input name='*'               desc='Inputs may vary for various operations.' />");
			buffer.Yb("<output name='id'             desc='Id of the returned row.' />");
			buffer.Yb("<output name='*'              desc='Rows may be returned with many values.' />");
			buffer.Yb("</rsb:info>");
			string result = buffer.ToString();
			return result;
		}

		public void ho(TdV writer) {
			context = writer;
			Trm output = writer.GG();
			Tam.p(writer.GK(), output, false);
			TpF.l(writer, output);
			output.SetAttr("domain", writer.YF("table"));

			TYU language = (TYU)writer.Yh("language.service");
			Trm query = language.Gm("_query");
			connection = language.Gm("_connection");

			logFile = connection.GetAttr("logfile");
			// Verbosity stays 1 when unset; the date logging in hL only runs above 4.
			if (!Tam.QR(connection.GetAttr("verbosity")))
				verbosity = Tam.q(connection.GetAttr("verbosity"), 1);
			initialValueMode = connection.GetAttr("InitialValueMode");
			if (!Tam.QR(initialValueMode))
				initialValueMode = initialValueMode.ToLower();
			if (!Tam.QR(connection.GetAttr("LangCodeFormat"))) {
				langCodeFormat = connection.GetAttr("LangCodeFormat");
				langCodeFormat = langCodeFormat.ToUpper().Replace(" ", "");
			}
			// A positive Pagesize is used as given. A zero or negative one is kept only for the
			// default or rfc_read_table function, and other functions get 0, e.g. Pagesize "0"
			// with a custom function gives 0.
			if (!Tam.QR(connection.GetAttr("Pagesize"))) {
				int s = TjE.e(connection.GetAttr("Pagesize"));
				if (s > 0)
					pageSize = s;
				else if (Tam.QR(connection.GetAttr("ReadTableFunction")) || connection.GetAttr("ReadTableFunction").ToLower().Equals("rfc_read_table"))
					pageSize = s;
				else
					pageSize = 0;
			}
			// SOAP connections never page more than 5000 rows, whatever Pagesize said.
			if (!Tam.QR(connection.GetAttr("ConnectionType")) && connection.GetAttr("ConnectionType").ToLower().Equals("soap") && pageSize > 5000)
				pageSize = 5000;
			if (!Tam.QR(query.GetAttr("Offset"))) {
				offset = Tam.Qo(query.GetAttr("Offset"));
				rowIndex = offset;
			}
			// A rows@next value from the previous page overrides the start taken from Offset.
			if (!((writer.YF("rows@next") == null || writer.YF("rows@next").Equals(""))))
				rowIndex = TjE.e(writer.YF("rows@next"));
			output.SetAttr("RowIndex", "" + rowIndex);
			// With a value from TpF.V and no QueryCache, a positive value becomes the limit and
			// anything else means no limit (-1). With QueryCache set, the limit is always -1 here,
			// and an explicit query Limit overrides both.
			if (!Tam.QR(TpF.V(writer)) && Tam.QR(connection.GetAttr("QueryCache"))) {
				if (TjE.e(TpF.V(writer)) > 0)
					limit = TjE.e(TpF.V(writer));
				else
					limit = -1;
			} else if (!Tam.QR(connection.GetAttr("QueryCache")))
				limit = -1;
			if (!Tam.QR(query.GetAttr("Limit")))
				limit = TjE.e(query.GetAttr("Limit"));
			sapCount = Tam.T(query.GetAttr("SAPCount"), false);
			// Count mode reads a single row holding the count and reports RowCount -1.
			// RFC_READ_TABLE never uses it.
			if (sapCount && !TpF.N(writer).Equals("RFC_READ_TABLE")) {
				output.SetAttr("RowCount", "-1");
				rowIndex = 1;
				limit = 1;
			} else {
				sapCount = false;
				// Shrinks the page to the rows still allowed, e.g. limit 50, offset 10, rowIndex
				// 40, pageSize 100000: 60 < 100040, so pageSize = 50 - 30 = 20.
				if (limit > 0 && (limit + offset < rowIndex + pageSize || pageSize <= 0))
					pageSize = limit - (rowIndex - offset);
				output.SetAttr("RowCount", "" + pageSize);
			}

			string columns = query.GetAttr("SelectColumns");
			ObjectList includedColumnNames = new ObjectList();
			// Names are trimmed and uppercased. A "*" anywhere empties the list, which later means
			// all columns.
			string[] columnNames = columns.Split(',');
			for (int i = 0; i < columnNames.Length; i++) {
				columnNames[i] = columnNames[i].Trim();
				if (columnNames[i].Equals("*")) {
					includedColumnNames = new ObjectList();
					break;
				} else
					includedColumnNames.Add(columnNames[i].ToUpper());
			}

			Trm MetaQuery = writer.GG();
			MetaQuery.SetAttr(Ej.c, connection.GetAttr(Ej.c));
			MetaQuery.SetAttr("query:table", query.GetAttr("Table"));
			this.columnInfos = ((Tdw)writer).KP(new wk(), MetaQuery);
			rowValues = new ObjectList(this.columnInfos.Length + 1);
			ObjectList propertyColumns = new ObjectList();

			TOT columnsWithLengths = new TOT();

			int sapColumnLengths = 0;
			string selectColumns = "";

			for (int i = 0; i < this.columnInfos.Length; i++) {
				string columnName = this.columnInfos[i].GetAttr("ColumnName").ToUpper();
				// An empty list keeps every column; otherwise only listed names pass.
				if(includedColumnNames.x() > 0 && !includedColumnNames.Contains(columnName))
					continue;

				string type = this.columnInfos[i].GetAttr("DataType").ToUpper();
				string langType = this.columnInfos[i].GetAttr("other:datatype");
				if(!Tam.QR(langType))
					langType = langType.ToUpper();
				
				string properties = this.columnInfos[i].GetAttr("Properties");
				string selectOption = columnName;

				// A column with Properties is selected by that expression instead of its name and
				// is remembered for the rebuild below.
				if (!(properties == null || properties.Equals(""))) {
					propertyColumns.Add(this.columnInfos[i]);
					selectOption = properties; 
				}
				
				ColumnDef col = new ColumnDef();
				col.Name = columnName;
				col.Properties = properties;
				col.Type = type;
				if (!Tam.QR(langType))
					col.LangType = langType;

				string initValue = "";
				// Metadata with other:leng gives the length from other:leng for the default or
				// rfc_read_table function and from other:outputlen otherwise. Without it, the
				// comma-separated "other" attribute is parsed instead.
				if (!Tam.QR(this.columnInfos[i].GetAttr("other:leng")))
				{
					int len = Tam.Qo(this.columnInfos[i].GetAttr("other:outputlen"));
					if(Tam.QR(connection.GetAttr("ReadTableFunction")) || 
						connection.GetAttr("ReadTableFunction").ToLower().Equals("rfc_read_table"))
						col.Length = Tam.Qo(this.columnInfos[i].GetAttr("other:leng"));
					else
						col.Length = len;
					
					initValue = this.columnInfos[i].GetAttr("other:initialvalue");
				}
				else if (!Tam.QR(this.columnInfos[i].GetAttr("other")))
				{
					// The third token loses its first and last character; a result ending in "..."
					// is expanded, e.g. tokens[1] "4" and "'0...'" become "0000". The second token
					// gives the length.
					string[] tokens = Tam.iO(this.columnInfos[i].GetAttr("other"), ",");
					if(tokens.Length >= 3)
					{
						initValue = tokens[2];
						if(initValue.Length > 2) {
							initValue = initValue.Substring(1, initValue.Length-2); 
						}
						
						if(initValue.EndsWith("...")){
							char initChar = initValue[0];
							initValue = "";
							int len = int.Parse(tokens[1]);
							for(int k = 0; k < len;k++)
								initValue = initValue + initChar;
						}
					}
					col.Length = Tam.Qo(tokens[1]);
				}

				if(!(initValue == null || initValue.Equals("")))
					col.InitialValue = initValue;

				this.columnDefs.Add(col);

				if(selectColumns.Length > 0)
					selectColumns += ",";
				
				selectColumns += selectOption;

				// Lengths are summed so the row width can be checked against the 512-byte limit.
				columnsWithLengths.M(this.columnInfos[i].GetAttr("ColumnName"), col.Length);
				sapColumnLengths += col.Length;
			}
			
			// "*" takes the built list. A lone COUNT( expression selects "*". Otherwise the
			// requested names are rebuilt in request order with Properties substituted, and the
			// width is re-summed for just those columns.
			if(columns.Equals("*"))
				columns = selectColumns;
			else {
				if(columns.ToUpper().Contains("COUNT(") && columns.IndexOf(",") == -1)
					columns = "*";
				else {
					sapColumnLengths = 0;
					columns = "";
					for (int i = 0; i < includedColumnNames.x(); i++) {
						string temp = (string)includedColumnNames.T(i);
						string colName = temp.ToUpper();
						if(temp.StartsWith("COUNT("))
							continue;
						if(columnsWithLengths.ContainsKey(colName))
							sapColumnLengths += (int)columnsWithLengths.j(colName);
						for (int j = 0; j < propertyColumns.x(); j++) {
							Trm trm = (Trm)propertyColumns.T(j);
							string k = trm.GetAttr("ColumnName").ToUpper();
							if(k.Equals(colName))
								colName = trm.GetAttr("Properties").ToUpper();
						}
						if(columns.Length > 0)
							columns += ",";
						columns += colName;
					}
				}
			}
			
			// E.g. two columns of 300 and 250 bytes give 550, which fails for RFC_READ_TABLE;
			// other functions skip this check.
			if(sapColumnLengths > 512 && TpF.N(writer).Equals("RFC_READ_TABLE")) {
				throw Tpm.C("RFC Get Table", "You have selected to return {0} bytes worth of data per row. However, SAP only allows 512 bytes to be returned. Select fewer columns to avoid this error. If you need to select more than 512 bytes of data, you can install the Z_CUSTOM_READ_TABLE function to SAP and update the connection to refer to it.", new object[] { sapColumnLengths });
			}
				 
			output.SetAttr("Cols", columns);
			if (!Tam.QR(connection.GetAttr("UseRawFilter")) && Tam.T(connection.GetAttr("UseRawFilter"), false))
				output.SetAttr("Query", query.GetAttr("SAPRawFilter"));
			else
				output.SetAttr("Query", query.GetAttr("SAPCriteria"));

			// The entry is shared by all instances and is removed once the closing call runs.
			if (!connectionHashes.ContainsKey(query.GetAttr("_hashcode")))
				connectionHashes.M(query.GetAttr("_hashcode"), connection.GetAttr("_hashcode"));
			output.SetAttr("ConnectionGuid", query.GetAttr("_hashcode"));

			if (!sapCount) {
				// resultItem must exist before the read, because hL fills and reuses it for every
				// row.
				resultItem = context.GI();
				resultItem.UseVectorItem(true);
				((Tdw)writer).Xc(new TpE(), output, this);
				// Once a page comes back short or the rows reach limit + offset, the closing call
				// runs and the hash entry is dropped.
				if (rowNumber <= pageSize || rowIndex + rowNumber >= limit + offset) {
					((Tdw)writer).Xc(new Tpi(), output, this);
					connectionHashes.r(query.GetAttr("_hashcode"));
				}
			} else
				((Tdw)writer).Xc(new Tpw(), output, this);
		}

		public void hL(Trm row) {
			if (sapCount) {
				context.KL("count", row.GetAttr("Count"));
				context.GY();
			} else {
				TOE logBuffer = new TOE();
				ObjectList values = (ObjectList)row.GetValues();
				// The first two columns both still at index 0 means positions are not yet mapped.
				// The row's key index then assigns each column its position, reorders columnDefs
				// to match and drops columns the row lacks.
				if (columnDefs.a() > 1) {
					ColumnDef first = columnDefs.j(0);
					ColumnDef second = columnDefs.j(1);
					if (first.Index == 0 && second.Index == 0) {
						TypedList<ColumnDef> ordered = new TypedList<ColumnDef>();
						TOT keyIndex = new TOT();
						TOT rowKeyIndex = (TOT)row.GetKeyIndex();
						ListEnumerator keys = Tam.vf(rowKeyIndex);
						while(keys.GU()) {
							string name = (string)keys.Gn();
							bool hasSlash = name.IndexOf('/') != -1;
							int value = int.Parse("" + rowKeyIndex.j(name));
							
							for (int i = 0; i < columnDefs.a(); i++) {
								ColumnDef col = columnDefs.j(i);
								// Keys containing '/' are matched against Properties, other keys
								// against the column name.
								if((hasSlash || !name.Equals(col.Name)) && (!hasSlash || !name.Equals(col.Properties)))
									continue;

								col.Index = value;
								keyIndex.M(col.Name.ToLower(), ordered.a());
								ordered.Add(col);
								columnDefs.V(i);
								break;
							}
						}

						columnDefs = ordered;
						// rows@next takes the slot after the last column, matching the extra value
						// appended to every row.
						keyIndex.M("rows@next", ordered.a());
						resultItem.SetKeyIndex(keyIndex);
						columnDefs = ordered;
					}
				} else if (columnDefs.a() == 1 && resultItem.GetKeyIndex().Count != 2) {
					ColumnDef col = columnDefs.j(0);
					TOT keyIndex = new TOT();
					keyIndex.M(col.Name.ToLower(), 0);
					keyIndex.M("rows@next", 1);
					resultItem.SetKeyIndex(keyIndex);
				}

				rowValues = new ObjectList(rowValues.x());
				for (int i = 0; i < columnDefs.a(); i++) {
					ColumnDef col = columnDefs.j(i);
					string cellValue = "";
					cellValue = (string) values.S(col.Index);
					// With InitialValueMode empty or "null", a cell equal to the column's initial
					// value becomes null. Values containing spaces compare exactly, others against
					// the trimmed cell.
					if(col.InitialValue != null && connection != null && (Tam.QR(initialValueMode) || initialValueMode.Equals("null"))) {
						if(col.InitialValue.IndexOf(' ') > -1) {
							if (col.InitialValue.Equals(cellValue)) {
								rowValues.Add(null);
								continue;
							}
						} else if (col.InitialValue.Equals(cellValue.Trim())) {
							rowValues.Add(null);
							continue;
						}
					}
					cellValue = cellValue.Trim();
						
					if (col.Type.Equals("STRING")) {
						// With ISO639 formatting, a one-character language code is swapped for its
						// entry in Tmx.M at the same position as in Tmx.cuu.
						if (col.LangType.Equals("LANG"))
							if (langCodeFormat.Equals("ISO639") || langCodeFormat.Equals("ISO639-1"))
								if (!(Tam.QR(cellValue) || !(cellValue.Length == 1))) {
									char b = cellValue[0];
									for (int k = 0; k < Tmx.cuu.Length; k++)
										if (Tmx.cuu[k] == b) {
											cellValue = Tmx.M[k];
											break;
										}
								}
					} else if (col.Type.Equals("DOUBLE") ||
						col.Type.Equals("INTEGER") ||
						col.Type.Equals("INT") ||
						col.Type.Equals("DECIMAL")) {
						cellValue = this.w(cellValue);
					} else if (Tmx.l(cellValue)) {
						if (col.Type.Equals("DATE")) {
							if (cellValue.Length >= 8) {
								cellValue = this.r(cellValue, 0, 0);
								if (cellValue == null) {
									rowValues.Add(cellValue);
									continue;
								}

								// Converted dates are collected as name=value pairs and written at
								// level 5 after the row.
								if (!(Tam.QR(logFile) || verbosity <= 4) && logBuffer.x() > 0)
									logBuffer.Yb(",");
								if (!(Tam.QR(logFile) || verbosity <= 4))
									logBuffer.Yb(col.Name + "=" + cellValue);
							}
						} else if (col.Type.Equals("TIME")) {
							if (cellValue.Length >= 6) {
								cellValue = this.V(cellValue);
								if (cellValue == null) {
									rowValues.Add(null);
									continue;
								}
							}
						}
					}

					// Empty cells become null under the same InitialValueMode rule.
					if (cellValue.Equals("") && (Tam.QR(initialValueMode) || initialValueMode.Equals("null")))
						rowValues.Add(null);
					else {
						cellValue = cellValue.Trim();
						rowValues.Add(cellValue);
					}
				}

				string next = null;
				// Only the last row of a full page carries a next start, e.g. rowIndex 0, pageSize
				// 100, limit 1000, offset 0: row 100 gets "100". Rows at or past limit + offset
				// get null.
				if (rowNumber == pageSize)
					if (limit <= 0)
						next = "" + (rowIndex + rowNumber);
					else if (rowIndex + rowNumber < limit + offset)
						next = "" + (rowIndex + rowNumber);
				rowValues.Add(next);

				resultItem.SetValues(rowValues);
				// rowNumber counts rows from 1, so after k rows it is k + 1, which ho compares
				// with pageSize to detect a short page.
				rowNumber++;

				if (!(Tam.QR(logFile) || verbosity <= 4) && logBuffer.x() > 0)
					TUz.x(logFile).B(5, logBuffer.ToString());
				context.GY();
			}
		}

		private string initialValueMode = "";
		private string langCodeFormat = "SAP";
		private string logFile = "";
		private int verbosity = 1;
		/// <summary>
		/// Defaults apply when the connection and query give no limit or page size.
		/// </summary>
		private int limit = 1000;
		private int rowIndex = 0;
		private int offset = 0;
		private int pageSize = 100000;
		private int rowNumber = 1;
		private bool sapCount = false;
		private Trm[] columnInfos = null;
		private TypedList<ColumnDef> columnDefs = new TypedList<ColumnDef>();
		private ObjectList rowValues = new ObjectList();
		private Trm connection = null;
		private Trm resultItem = null;
		/// <summary>
		/// Static, so all instances share the pairing of query hash to connection hash.
		/// </summary>
		private static TOT connectionHashes = new TOT();
	}

	internal sealed class ColumnDef {
		public string Type = "STRING";
		public string Name = "";
		public string Properties = "";
		public string InitialValue = null;
		public string LangType = "";
		public int Length = 0;
		/// <summary>
		/// 0 also marks an unmapped column, which triggers the position mapping in hL.
		/// </summary>
		public int Index = 0;
	}
}
