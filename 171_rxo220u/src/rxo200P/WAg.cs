/*
 * Turns connection and query settings into parameter sets for spreadsheet calls and chooses how
 * those calls run. WAX.DD sets the shared field t, and WAg.r(iBq) then reads the connection and
 * query from it, resolves the file from a path, a Stream or a fetched URI, and passes optional and
 * derived settings to a.PN. Buffered or streamed setups reuse a handle kept under
 * _excelFileHandle. WAN picks a WAR variant, WAZ and WRF build worksheet create and drop requests,
 * and WRk reads column!RTF tokens.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace rxo200P
{
	internal class WAg
	{
		/// <summary>
		/// Returns true on the first entry from connection.HN(null, null, null) whose d() value
		/// matches tableName by LF.CY; a null array gives false, and any exception is rethrown
		/// inside an HB.
		/// </summary>
		public static bool J(Bg connection, string tableName)
		{
			try
			{
				kqV[] tables = connection.HN(null, null, null);
				if (tables != null)
				{
					for (int i = 0; i < tables.Length; i++)
					{
						if (LF.CY(tables[i].d(), tableName))
						{
							return true;
						}
					}
				}
			}
			catch (Exception ex)
			{
				throw new HB("TableExistException", "", ex);
			}
			return false;
		}

		/// <summary>
		/// Builds the parameter set a, so t must be assigned first: the connection and query come
		/// from it. The file resolves before anything else: a path passes as is, a Stream is cast
		/// to iyZ and stored back into t under both file keys, and otherwise the URI property is
		/// used. A file still null or flagged by LF.Sk afterwards ends the call.
		/// </summary>
		protected internal void r(iBq a)
		{
			this.U = new TF();
			this.Q = (Bg)this.t.bf("connection");
			this.dkp = (kyN)this.t.bf("query");
			this.L = new WAN(this.Q, this.dkp);
			object file = this.Q.B("ExcelFile");
			bool isStream = false;
			if (file is string && !LF.Sk((string)file))
			{
				a.PN("file", (string)file);
				a.PN("ExcelFile", (string)file);
			}
			else if (file is Stream)
			{
				Stream stream = (Stream)this.ToFileStream((Stream)file);
				this.t.Rj("file", stream);
				this.t.Rj("ExcelFile", stream);
				isStream = true;
			}
			else if ((file == null || file is string) && !LF.Sk(this.Q.yD("URI")))
			{
				file = this.Q.yD("URI");
				// WPA.A returns a code for the URI; 0 and 13 are refused, and any other code
				// fetches the file and uses the local path it returns.
				int scheme = WPA.A((string)file, this.Q);
				if (scheme != 0 && scheme != 13)
				{
					a.PN("URI", (string)file);
					file = this.DownloadFile(a);
					a.PN("file", (string)file);
					a.PN("ExcelFile", (string)file);
				}
				else
				{
					throw WqA.X("ExecuteOperationException", LF.De("The value \"{0}\" is not supported in the URI. Please use the ExcelFile property instead.", new string[] { (string)file }), new object[0]);
				}
			}
			if (file == null || (file is string && LF.Sk((string)file)))
			{
				throw WqA.X("ExecuteOperationException", "You must specify an Excel file: Set the ExcelFile property to an .xlsx file.", new object[0]);
			}
			string allowFormula = this.Q.yD("AllowFormula");
			if (!LF.Sk(allowFormula))
			{
				a.PN("AllowFormula", allowFormula);
			}
			string crossSheetReferences = this.Q.yD("HasCrossSheetReferences");
			if (!LF.Sk(crossSheetReferences))
			{
				a.PN("HasCrossSheetReferences", crossSheetReferences);
			}
			string logFile = this.Q.yD("LogFile");
			if (!LF.Sk(logFile))
			{
				a.PN("LogFile", logFile);
			}
			bool readOnly = LF.Cf(this.Q.yD("ReadOnly"), false);
			if (readOnly)
			{
				a.PN("ReadOnly", "true");
			}
			bool bufferChanges = LF.Cf(this.Q.yD("BufferChanges"), true);
			// Buffered or streamed access passes CloseFile false, and only an unbuffered path
			// passes true; BufferChanges is read with true as its default.
			if (!(!bufferChanges && !isStream))
			{
				a.PN("CloseFile", "false");
			}
			else
			{
				if (isStream)
				{
					throw WqA.X("ExcelException", "The \"BufferChanges\" property should be true if the ExcelFile property is set to a stream.", new object[0]);
				}
				a.PN("CloseFile", "true");
			}
			string userConnection = this.Q.yD("_userconnection");
			if (!LF.Sk(userConnection))
			{
				a.PN("ConnectionId", userConnection);
			}
			string pageSize = this.Q.yD("PageSize");
			if (!LF.Sk(pageSize))
			{
				a.PN("Count", pageSize);
			}
			string tempDb = this.Q.yD("TempDb");
			if (!LF.Sk(tempDb))
			{
				a.PN("TempDb", tempDb);
			}
			string emptyValueReadMode = this.Q.yD("EmptyValueReadMode");
			if (!LF.Sk(emptyValueReadMode))
			{
				a.PN("EmptyValueReadMode", emptyValueReadMode);
			}
			string nullValueReadMode = this.Q.yD("NullValueReadMode");
			if (!LF.Sk(nullValueReadMode))
			{
				a.PN("NullValueReadMode", nullValueReadMode);
			}
			bool showEmptyRows = LF.Cf(this.Q.yD("ShowEmptyRows"), false);
			if (showEmptyRows)
			{
				a.PN("showemptyrows", "true");
			}
			string nullValues = this.Q.yD("NullValues");
			if (!LF.Sk(nullValues))
			{
				a.PN("nullvalues", nullValues);
			}
			// DefineTables is a comma list of name=value pairs; a pair without exactly two parts
			// is skipped. Kept pairs go out under their position in the whole list, so
			// "a=X,bad,c=Y" uses indexes 0 and 2, and names are lowercased to match the table
			// lookup below.
			string defineTables = this.Q.yD("DefineTables");
			iii<string, string> definedTables = new iii<string, string>();
			if (!LF.Sk(defineTables))
			{
				string[] definitions = LF.q(defineTables, true, ",", true);
				for (int i = 0; i < definitions.Length; i++)
				{
					string[] pair = LF.q(definitions[i], false, "=", true);
					if (!(pair.Length != 2 || LF.Sk(pair[0]) || LF.Sk(pair[1])))
					{
						pair[1] = LF.Xf(pair[1], "!", "#");
						string name = pair[0].ToLower();
						definedTables.d(name, pair[1]);
						a.yi("DefineTableName", name, i);
						a.yi("DefineTableValue", pair[1], i);
					}
				}
			}
			string table = this.t.Lu("Table");
			if (LF.Sk(table))
			{
				table = this.t.Lu("TableName");
			}
			// Table falls back to TableName; a defined name swaps in its stored value, and with no
			// # in it the separator is -1, so iPV.V gets position 0.
			if (!LF.Sk(table))
			{
				string name = table.ToLower();
				if (definedTables.ContainsKey(name))
				{
					table = definedTables.F(name);
					int separator = table.IndexOf("#");
					a.PN("Dimension", iPV.V(table, separator + 1));
				}
				a.PN("sheet", table);
			}
			string enhancedSql = this.Q.yD("SupportEnhancedSQL");
			if (!LF.Sk(enhancedSql))
			{
				a.PN("SupportEnhancedSQL", enhancedSql);
			}
			string detectionScheme = this.Q.yD("TypeDetectionScheme");
			int scanDepth = LF.Ch(this.Q.yD("RowScanDepth"), 0);
			// A derived RowScanDepth follows TypeDetectionScheme: none gives 0, rowscan gives the
			// number read by LF.Ch with default 0, columnformat gives -1, and any other name
			// throws HB. The raw TypeDetectionScheme and RowScanDepth values are passed again
			// further down, after this one.
			if (LF.Sk(detectionScheme) || detectionScheme.ToLower().Equals("none"))
			{
				a.PN("RowScanDepth", "0");
			}
			else if (detectionScheme.ToLower().Equals("rowscan"))
			{
				a.PN("RowScanDepth", string.Concat(scanDepth));
			}
			else if (detectionScheme.ToLower().Equals("columnformat"))
			{
				a.PN("RowScanDepth", "-1");
			}
			else
			{
				throw new HB("Excel Exception", "Unknown TypeDetectionScheme [" + detectionScheme + "]");
			}
			string emptyTextMode = this.Q.yD("EmptyTextMode");
			if (!LF.Sk(emptyTextMode))
			{
				a.PN("EmptyTextMode", emptyTextMode);
			}
			// Recalculate and IgnoreCalcError are passed in every case, falling back to true and
			// false.
			string recalculate = this.Q.yD("Recalculate");
			if (!LF.Sk(recalculate))
			{
				a.PN("Recalculate", recalculate);
			}
			else
			{
				a.PN("Recalculate", "true");
			}
			string ignoreCalcError = this.Q.yD("IgnoreCalcError");
			if (!LF.Sk(ignoreCalcError))
			{
				a.PN("IgnoreCalcError", ignoreCalcError);
			}
			else
			{
				a.PN("IgnoreCalcError", "false");
			}
			string formulaExtension = this.Q.yD("FormulaExtension");
			if (!LF.Sk(formulaExtension))
			{
				a.PN("FormulaExtension", formulaExtension);
			}
			string typeDetectionScheme = this.Q.yD("TypeDetectionScheme");
			if (!LF.Sk(typeDetectionScheme))
			{
				a.PN("TypeDetectionScheme", typeDetectionScheme);
			}
			string rowScanDepth = this.Q.yD("RowScanDepth");
			if (!LF.Sk(rowScanDepth))
			{
				a.PN("RowScanDepth", rowScanDepth);
			}
			// Header falls back to false and Orientation to vertical. Keys from both parsed maps
			// are merged without repeats, header keys first, and each appends its LF.SS form, =,
			// its location and &, giving a shape such as A=Top&B=Left& with a trailing &.
			string header = this.Q.yD("Header");
			if (LF.Sk(header))
			{
				header = "false";
			}
			string orientation = this.Q.yD("Orientation");
			if (LF.Sk(orientation))
			{
				orientation = "vertical";
			}
			iii<string, string> headers = this.ParseProperty(header);
			iii<string, string> orientations = this.ParseProperty(orientation);
			ked<string> keys = new ked<string>();
			iTU iterator = headers.m();
			while (iterator.NH())
			{
				string key = (string)iterator.Nf();
				keys.Add(LF.oQ(key));
			}
			iterator = orientations.m();
			while (iterator.NH())
			{
				string key = (string)iterator.Nf();
				if (!keys.Contains(LF.oQ(key)))
				{
					keys.Add(LF.oQ(key));
				}
			}
			iPT locations = new iPT();
			for (int i = 0; i < keys.EL(); i++)
			{
				string key = keys.GD(i);
				string location = this.GetHeaderLocation(key, headers, orientations);
				locations.bz(LF.SS(key)).bz("=");
				locations.bz(location).bz("&");
			}
			a.PN("headerlocation", locations.ToString());
			// Criteria, OrderBy and limit are built by U only when the query has a V() value; an
			// exception while building criteria is caught, and the call goes on without criteria.
			if (!(this.dkp == null || this.dkp.V() == null))
			{
				string tableName = this.U.l(this.dkp.V());
				kVV source = this.dkp.V().Ev();
				string catalog = source.n();
				string schema = source.F();
				try
				{
					qj columns = new qj(Mc.V(this.Q, catalog, schema, tableName));
					string criteria = this.U.r(this.dkp.V(), columns, true);
					if (!LF.Sk(criteria))
					{
						a.PN("criteria", criteria);
					}
				}
				catch (Exception)
				{
				}
				string orderBy = this.U.r(this.dkp.V(), true);
				if (!LF.Sk(orderBy))
				{
					a.PN("OrderBy", orderBy);
				}
				string limit = this.U.r(this.dkp.V());
				if (!LF.Sk(limit))
				{
					a.PN("limit", limit);
				}
			}
			// A stored _excelFileHandle is reused; otherwise yM runs with a new WgB and a WAA
			// whose Rf sets w from the handle entry, and the result is kept through Q.Hu. An empty
			// w or a failure to keep it raises ExcelException.
			if (isStream || bufferChanges)
			{
				string handle = this.Q.yD("_excelFileHandle");
				if (LF.Sk(handle))
				{
					WAA opener = new WAA();
					((iVB)this.t).yM(new WgB(), a, opener);
					if (LF.Sk(opener.w))
					{
						throw WqA.X("ExcelException", "The open operation failed.", new object[0]);
					}
					a.PN("handle", opener.w);
					try
					{
						this.Q.Hu("_excelFileHandle", opener.w);
					}
					catch (Exception ex)
					{
						throw WqA.X("ExcelException", "The open operation failed.", new object[] { ex });
					}
				}
				else
				{
					a.PN("handle", handle);
				}
			}
		}

		/// <summary>
		/// Closes a Stream ExcelFile and any stream in the static openStreams under that Stream's
		/// hash code as text, so hash 12345 uses key "12345". The lock guards that map across
		/// instances, and close errors are ignored so cleanup continues.
		/// </summary>
		protected internal void r()
		{
			object file = this.Q.B("ExcelFile");
			if (file is Stream)
			{
				string key = string.Concat(((Stream)file).GetHashCode());
				lock (WAg.syncRoot)
				{
					if (WAg.openStreams.ContainsKey(key))
					{
						Stream stream = (Stream)WAg.openStreams.t(key);
						try
						{
							stream.Close();
						}
						catch (Exception)
						{
						}
						WAg.openStreams.Remove(key);
					}
					try
					{
						((Stream)file).Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		private iyZ ToFileStream(Stream stream) { iyZ fileStream = (iyZ)stream; return fileStream; }

		/// <summary>
		/// Each setting comes from the key's own entry, then the DefaultKey entry, then empty text.
		/// An orientation other than vertical counts as horizontal: a header accepted by LF.Cf with
		/// default true gives Top, or Left if horizontal; otherwise None, or NoneVertical if
		/// horizontal.
		/// </summary>
		private string GetHeaderLocation(string key, iii<string, string> headers, iii<string, string> orientations)
		{
			string header;
			if (headers.ContainsKey(key))
			{
				header = headers.F(key);
			}
			else
			{
				header = (headers.ContainsKey(WAg.DefaultKey) ? headers.F(WAg.DefaultKey) : "");
			}
			string orientation;
			if (orientations.ContainsKey(key))
			{
				orientation = orientations.F(key);
			}
			else
			{
				orientation = (orientations.ContainsKey(WAg.DefaultKey) ? orientations.F(WAg.DefaultKey) : "");
			}
			bool horizontal = !LF.Sk(orientation) && !LF.CY(orientation, "vertical");
			string result;
			if (LF.Cf(header, true))
			{
				result = horizontal ? "Left" : "Top";
			}
			else
			{
				result = horizontal ? "NoneVertical" : "None";
			}
			return result;
		}

		/// <summary>
		/// Splits on commas, then each entry on =: a bare entry goes under DefaultKey and a
		/// two-part entry under the LF.oQ form of its name, so "true,Sheet2=false" gives default
		/// true and false for Sheet2. Entries with more parts are dropped.
		/// </summary>
		private iii<string, string> ParseProperty(string value)
		{
			iii<string, string> values = new iii<string, string>();
			if (LF.Sk(value))
			{
				return values;
			}
			string[] entries = LF.u(value, true, ',', true, true);
			if (entries == null)
			{
				return values;
			}
			for (int i = 0; i < entries.Length; i++)
			{
				string[] pair = LF.u(entries[i], true, '=', true, true);
				if (pair != null)
				{
					if (pair.Length == 1)
					{
						values.d(WAg.DefaultKey, pair[0]);
					}
					else if (pair.Length == 2)
					{
						values.d(LF.oQ(pair[0]), pair[1]);
					}
				}
			}
			return values;
		}

		protected internal iVj t = null;

		protected internal Bg Q = null;

		public static string h = "RowId";

		/// <summary>
		/// Key for entries written without a name= part, and the fallback when a key has no entry
		/// of its own.
		/// </summary>
		private static string DefaultKey = "default_property_key_name";

		private static iPF openStreams = new iPF();

		private static object syncRoot = new object();

		protected internal TF U;

		protected internal kyN dkp;

		protected internal WAN L;

		/// <summary>
		/// A path already stored under TemporaryExcelFile is returned unchanged, so the URI is
		/// fetched once per t. Otherwise a request copied from a drives a WPX operation aimed at a
		/// new .xlsx path, and the path is stored so WAX.DD can pass it to LF.oT; any failure
		/// becomes ExecuteOperationException.
		/// </summary>
		private string DownloadFile(iBq a)
		{
			string path = null;
			try
			{
				path = (string)WVe.F(this.t, "TemporaryExcelFile");
				if (LF.Sk(path))
				{
					iBq request = this.t.KR();
					LF.XC(a, request, false);
					Mc.h(request, this.Q);
					WPR.r(this.t, request, this.Q);
					WPX operation = new WPX(this.t, request);
					path = LF.Q(LF.n(), LF.J() + ".xlsx");
					operation.c(new WMq(path, false));
					WMc client = WTs.r().OP(operation);
					WPB response = new WPB(operation.Y(), operation.V());
					client.iE(response);
					client.Ov();
					WVe.V(this.t, "TemporaryExcelFile", path);
				}
			}
			catch (Exception ex)
			{
				throw WqA.X("ExecuteOperationException", "Downloading the excel file failed. Error: {0}", new object[] { LF.jQ(ex) });
			}
			return path;
		}
	}
	internal class WAX : WAg, qL
	{
		/// <summary>
		/// t is set before r(parameters), which reads everything from it, and r() runs before RT
		/// with WqV; the finally block hands any TemporaryExcelFile path to LF.oT even when a step
		/// throws.
		/// </summary>
		public void DD(iVj a) { try { this.t = a; iBq parameters = keV.d(); this.r(parameters); this.r(); ((iVB)a).RT(new WqV(), parameters); } finally { string tempFile = (string)WVe.F(this.t, "TemporaryExcelFile"); if (!LF.Sk(tempFile)) { LF.oT(tempFile); } } }

		public string Dx() { string result = ""; return result; }
	}
	internal sealed class WAA : XU
	{
		public void Rf(iBq a) { this.w = a.bP("handle"); }

		public string w = "";
	}
	/// <summary>
	/// Each WAR variant pairs a vz operation with a uf operation; WAU and WAd share Wqc for vz and
	/// differ in uf.
	/// </summary>
	internal sealed class WAU : WAR
	{
		public qL vz() { qL operation = new Wqc(); return operation; }
		public qL uf() { qL operation = new WqN(); return operation; }
	}
	internal sealed class WAc : WAR
	{
		public qL vz() { qL operation = new WqZ(); return operation; }
		public qL uf() { qL operation = new WgF(); return operation; }
	}
	internal sealed class WAd : WAR
	{
		public qL vz() { qL operation = new Wqc(); return operation; }
		public qL uf() { qL operation = new WgT(); return operation; }
	}
	internal sealed class WAN
	{
		private readonly yP connection;
		private readonly kyN query;

		public WAN(yP a, kyN b)
		{
			connection = a;
			query = b;
		}

		/// <summary>
		/// A missing ExcelFile gives WAd. Otherwise an Orientation matching Horizontal or holding a
		/// comma, a comma in Header, or query columns flagged by JJ.r give WAc, and everything else
		/// gives WAU; so Header "true,Sheet2=false" picks WAc before the query is checked.
		/// </summary>
		public WAR r()
		{
			string file = connection.yD("ExcelFile");
			bool flag = LF.Sk(file);
			WAR result;
			if (flag)
			{
				result = new WAd();
			}
			else
			{
				string orientation = connection.yD("Orientation");
				flag = (LF.CY("Horizontal", orientation) || (orientation != null && orientation.IndexOf(",") != -1));
				if (flag)
				{
					result = new WAc();
				}
				else
				{
					string header = connection.yD("Header");
					flag = (header != null && header.IndexOf(",") != -1);
					if (flag)
					{
						result = new WAc();
					}
					else
					{
						flag = (query != null);
						if (flag)
						{
							kLU<ksF> columns = query.V().Eu();
							flag = WAN.JJ.r(columns);
							if (flag)
							{
								result = new WAc();
							}
							else
							{
								result = new WAU();
							}
						}
						else
						{
							result = new WAU();
						}
					}
				}
			}
			return result;
		}

		internal static class JJ
		{
			/// <summary>
			/// True at the first column that is a ksA or whose Y() name ends in !RTF, such as
			/// Notes!RTF; the enumerator is disposed in finally even after the early break.
			/// </summary>
			public static bool r(kLU<ksF> a)
			{
				bool result = false;
				kLd<ksF> enumerator = a.l();
				try
				{
					while (enumerator.MoveNext())
					{
						ksF column = enumerator.Current;
						bool flag = column is ksA;
						if (flag)
						{
							result = true;
							break;
						}
						string name = column.Y();
						flag = name.EndsWith(WAN.JJ.RtfSuffix);
						if (flag)
						{
							result = true;
							break;
						}
					}
				}
				finally
				{
					bool flag2 = enumerator != null;
					if (flag2)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				return result;
			}

			private static string RtfSuffix = "!RTF";
		}
	}
	internal class WAZ : qL
	{
		public string Dx() { string result = ""; return result; }
		/// <summary>
		/// With no k() on the query, the request context itself goes to RT with Wqj; otherwise a
		/// sheet request is built from k().
		/// </summary>
		public void DD(iVj a) { kyN query = (kyN)a.bf("query"); bool flag = (query.k() == null); if (flag) { this.Create(a); } else { this.Create(a, query.k()); } }

		private void Create(iVj a) { ((iVB)a).RT(new Wqj(), a.Ky()); }

		/// <summary>
		/// An existing sheet returns quietly when b.U() holds and throws otherwise. Columns join in
		/// order into parallel comma lists, so Id INTEGER and Born DATE give names Id,Born and
		/// formats #.######,m/d/yyyy h:mm.
		/// </summary>
		private void Create(iVj a, ksB b)
		{
			Bg connection = (Bg)a.bf("connection");
			iBq parameters = keV.d();
			string sheet = b.h();
			bool flag = LF.Sk(sheet);
			if (flag)
			{
				throw WqA.X("CreateWorksheetException", "Sheet is invalid: {0}", new object[] { sheet });
			}
			flag = WAg.J(connection, sheet);
			if (flag)
			{
				if (b.U())
				{
					return;
				}
				throw WqA.X("CreateWorksheetException", "The \"{0}\" sheet already exists.", new object[] { sheet });
			}
			parameters.PN("file", connection.yD("ExcelFile"));
			parameters.PN("sheet", sheet);
			iPT names = new iPT();
			iPT formats = new iPT();
			kLd<ksk> columns = b.s().l();
			try
			{
				while (columns.MoveNext())
				{
					ksk column = columns.Current;
					flag = (names.r() != 0);
					if (flag)
					{
						names.bz(",");
						formats.bz(",");
					}
					names.bz(column.K);
					formats.bz(this.GetColumnFormat(column.I));
				}
			}
			finally
			{
				flag = (columns != null);
				if (flag)
				{
					((IDisposable)columns).Dispose();
				}
			}
			parameters.PN("columnnames", names.ToString());
			parameters.PN("columnformats", formats.ToString());
			parameters.PN("overwrite", "true");
			((iVB)a).RT(new Wqj(), parameters);
		}

		/// <summary>
		/// Numeric SQL types map to #.######, date and time types to m/d/yyyy h:mm, and any other
		/// type to the text format @.
		/// </summary>
		private string GetColumnFormat(string type) { string result; bool numeric = LF.CY(type, "INTEGER") || LF.CY(type, "SMALLINT") || LF.CY(type, "BIGINT") || LF.CY(type, "BIT") || LF.CY(type, "DECIMAL") || LF.CY(type, "DOUBLE") || LF.CY(type, "FLOAT"); if (numeric) { result = "#.######"; } else { bool temporal = LF.CY(type, "TIMESTAMP") || LF.CY(type, "DATE") || LF.CY(type, "TIME"); if (temporal) { result = "m/d/yyyy h:mm"; } else { result = "@"; } } return result; }
	}
	internal class WRF : qL
	{
		public string Dx() { string result = ""; return result; }
		/// <summary>
		/// The sheet named by query.X().h() must exist according to WAg.J, else
		/// DropWorksheetException; file, sheet and overwrite then go to RT with WqM.
		/// </summary>
		public void DD(iVj a) { kyN query = (kyN)a.bf("query"); Bg connection = (Bg)a.bf("connection"); iBq parameters = keV.d(); string sheet = query.X().h(); bool flag = LF.Sk(sheet); if (flag) { throw WqA.X("DropWorksheetException", "Sheet is invalid: {0}", new object[] { sheet }); } flag = WAg.J(connection, sheet); if (!flag) { throw WqA.X("DropWorksheetException", "The \"{0}\" sheet does not exist", new object[] { sheet }); } parameters.PN("file", connection.yD("ExcelFile")); parameters.PN("sheet", sheet); parameters.PN("overwrite", "true"); ((iVB)a).RT(new WqM(), parameters); }
	}
	internal class WRk : VB
	{
		/// <summary>
		/// Only a token with K 0 and a ! in its text is taken; it is split at the first !, and an
		/// RTF suffix yields a ksA over the column part, so Notes!RTF gives column Notes. Other
		/// tokens yield null.
		/// </summary>
		public override kLZ yu(kVM a) { kVB token = a.l(); bool flag = token.K != 0 || !token.Q.Contains("!"); if (!flag) { a.V(); string value = token.Q; int separator = value.IndexOf('!'); string column = iPV.A(value, 0, separator); string suffix = iPV.V(value, separator + 1); flag = LF.CY(suffix, "RTF"); if (flag) { kLU<kLZ> arguments = new kLU<kLZ>(); arguments.Add(new ksU(column)); return new ksA(suffix, column, arguments); } } return null; }
	}
}
