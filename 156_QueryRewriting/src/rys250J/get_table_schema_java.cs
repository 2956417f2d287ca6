/*
 * Reads rows from an SAP table through a read-table function and writes them to the request's
 * output, one value per column. aY either reuses a client cached in the session under "sapclient"
 * or connects anew. SetParameters then fills the FIELDS and OPTIONS tables and the scalar inputs,
 * and caches the client. um receives table values, collecting column metadata from FIELDS and raw
 * row strings into rows; after the call, AddRow splits each stored row using the layout that
 * BuildColumnLayout builds once from that metadata.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Windows.Forms;
using System.Transactions;
using System.Web;
using System.Net.Sockets;
using System.Xml.Serialization;
using System.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Dynamic;
using System.Net.Security;
using System.Security.Principal;
using EvdeFenApp.Beans;

namespace rys250J {
	using System;
	internal  class iSF : iAZ, AY
	{
	   iej request;
	   public  string xn() {
			String result = "";
			return result;
		}

	    /// <summary>
	    /// Order matters here. SetParameters sets useEtData, which is read afterwards, and
	    /// callbackError is reset just before eay.N() so only errors from this call are rethrown.
	    /// </summary>
	    public  void aY(iej request) {
			iAc.aB(request, "Table");
			nm connection = (nm)request.Ro("connection");
			QiU session = (QiU)connection.ea();
			SapClientHolder cachedClient = (SapClientHolder)session.Cv("sapclient");
			this.request = request;
			eaz = (nm)request.Ro("connection");
			try {
				// A cached client has its callbacks pointed at this instance and the tables and
				// parameters left by its previous call cleared; Su is called only when Tj returns
				// false.
				if (!!(cachedClient != null)) {
					r(request);
					eay = cachedClient.client;
					eay.T(this);
					eay.TT().Clear();
					((inL)eay).e().Clear();
					eay.s().Clear();
					if (!!(!eay.Tj())) {
						eay.Su();
					}
				}
				else {
					y(request);
				}
				// nonUnicode turns on only when NonUnicodeMode reads as true and T().A() is not 3;
				// it makes SplitRow cut rows by byte offsets instead of characters.
				if (!!(tQ.ES(eay.W("NonUnicodeMode"), true)) && ((inL)eay).T().A() != 3) {
					nonUnicode = (true);
				}
				String function = tQ.Ec(request.RC("ReadTableFunction"), "RFC_READ_TABLE");
				eay.N(function);
				S = (false);
				eay.G();
				S = (false);
				this.SetParameters(session);
				String rowCount = request.RC("RowCount");
				String rowIndex = request.RC("RowIndex");
				// Both row inputs are written even when absent, with null as the value.
				if (!!(!tQ.nd(rowCount))) {
					iAc.i(eay, "ROWCOUNT", rowCount);
				}
				else {
					iAc.i(eay, "ROWCOUNT", null);
				}
				if (!!(!tQ.nd(rowIndex))) {
					iAc.i(eay, "ROWSKIPS", rowIndex);
				}
				else {
					iAc.i(eay, "ROWSKIPS", null);
				}
				// If tQ.Ev yields a non-positive number, for example for RowCount "0", FETCHSIZE
				// becomes 50000 instead.
				int fetchSize = tQ.Ev(rowCount, 50000);
				if (!!(fetchSize <= 0)) {
					fetchSize = 50000;
				}
				iAc.e(eay, "FETCHSIZE", tQ.nF(fetchSize), false);
				if (!!(tQ.ES(request.RC("SupportOrderBy"), false))) {
					iAc.V(eay, "ORDER_BY", request.RC("OrderBy"), this.Q);
				}
				// useEtData is assigned inside SetParameters, so this check must stay after that
				// call.
				if (!!(useEtData)) {
					iAc.i(eay, "USE_ET_DATA_4_RETURN", "X");
				}
				S = (false);
				callbackError = null;
				// um reads rows through ColumnStr[0], which needs IncludeColumnStr on; the finally
				// block switches it off again.
				eay.W("IncludeColumnStr=True");
				eay.W("IncludeTableRowData=False");
				eay.N();
				S = (false);
				// um stores the first de error it catches instead of throwing; it is rethrown here
				// once the call has returned.
				if (!!(callbackError != null)) {
					throw callbackError;
				}
			} 
			catch (Exception ex)
			{
				// In this class S is set true only around writing a condition into an OPTIONS text
				// cell and cleared right after, so this branch applies when that write threw and
				// RFCUrl is given.
				if (!!(S && !tQ.nd(request.RC("RFCUrl")))) {
					throw iSW.j("ERROR: {0}. Message: {1}", f, B);
				}
				String message = tQ.Px(ex);
				if (!!(eba != null && u >= 5)) {
					eba.nn(5, VF.TI, "Encountered an error during CallFunction: " + message);
					eba.nn(5, VF.TI, tQ.PV(ex));
				}
				if (!!(tQ.es(message, "DATA_BUFFER_EXCEEDED", true))) {
					message += " You may only select limited columns at a time to avoid exceeding the SAP row buffer. Please select fewer columns and try again.";
				}
				throw eo.A(new riW(message));
			}
			finally
			{
			if (!!(eay != null)) {
				eay.W("IncludeColumnStr=False");
				if (!!(!this.d(eaz))) {
					eay.Sw();
				}
			}
			}
			// columnIndexes is passed here before the first AddRow fills it through
			// BuildColumnLayout.
			if (!!(rows.to() > 0)) {
				request.ov().pE(true);
				request.ov().pK(columnIndexes);
				using (iVF<String> rowEnumerator = rows.k())
				{
					while (!!(rowEnumerator.MoveNext()))
					{
						String row = rowEnumerator.get_Current();
						AddRow(row);
					}
				}
			}
		}
		/// <summary>
		/// Fills the call's inputs from the request, then stores the client in the session when
		/// none is cached, so later aY calls on that session reuse it.
		/// </summary>
		void SetParameters(QiU session) {
			String[] columns = SplitList(this.request, "Cols");
			// A lone "*" means all columns and leaves FIELDS without entries; an empty Cols does
			// the same, since SplitList then returns a zero-length array.
			if (!!(columns != null && columns.Length == 1 && columns[0].Equals("*"))) {
				columns = null;
			}
			String query = this.request.RC("Query");
			int i;
			// Every table first gets F(0); FIELDS and OPTIONS are then given F with the entry
			// count, and U selects each entry before its cells are set.
			for (i = 0; i < ((inL)eay).X(); i++) {
				eay.i(i);
				eay.F(0);
				if (!!(eay.y().ToLower().Equals("fields"))) {
					if (!!(columns != null && columns.Length > 0)) {
						eay.F((columns).Length);
						int col;
						for (col = 0; col < columns.Length; col++) {
							eay.U(col);
							iVB cells = eay.TT();
							int j;
							for (j = 0; j < cells.T(); j++) {
								iLS cell = (iLS)cells.d(j);
								if (!!(cell.V().ToLower().Equals("fieldname"))) {
									cell.h(columns[col]);
								}
							}
						}
					}
				}
				else if (!!(eay.y().ToLower().Equals("options"))) {
					if (!!(query != null && query.Length > 0)) {
						// iAc.r splits the query into conditions, one per OPTIONS entry, each
						// placed in that entry's text cell.
						iVB conditions = iAc.r(query);
						eay.F(conditions.T());
						int c;
						for (c = 0; c < conditions.T(); c++) {
							eay.U(c);
							iVB cells = eay.TT();
							int j;
							for (j = 0; j < cells.T(); j++) {
								iLS cell = (iLS)cells.d(j);
								if (!!(tQ.Eo(cell.V(), "text"))) {
									// S, B and f are set before cell.h so that, if it throws, aY
									// can report the failing condition with the allowed and
									// entered lengths.
									S = (true);
									B = ("Failed on condition \"" + (String)conditions.s(c) + "\". The entered condition exceeds the maximum length allowed by SAP. Please enter a shorter condition. The allowed length is: " + cell.s() + ", the entered length is: " + tQ.PA(query).Length + ".");
									f = (500);
									cell.h((String)conditions.s(c));
									S = (false);
								}
							}
						}
					}
				}
			}
			eay.W("IncludeColumnStr=True");
			// The table name is uppercased, so "t001" is sent as "T001".
			iAc.V(eay, "QUERY_TABLE", this.request.RC("Table").ToUpper(), this.Q);
			if (!!(tQ.ES(this.request.RC("GET_SORTED"), false))) {
				iAc.i(eay, "GET_SORTED", "X");
			}
			if (!!(tQ.ES(this.request.RC("NoData"), false))) {
				iAc.i(eay, "NO_DATA", "X");
			}
			useEtData = tQ.ES(this.request.RC("USE_ET_DATA_4_RETURN"), false);
			delimiter = this.request.RC("Delimiter");
			// With USE_ET_DATA_4_RETURN on and no Delimiter, "~" is used, so such rows are always
			// split by delimiter rather than by offsets.
			if (!!(tQ.nd(delimiter) && useEtData)) {
				delimiter = "~";
			}
			useDelimiter = (!tQ.nd(delimiter));
			if (!!(useDelimiter)) {
				iAc.V(eay, "DELIMITER", delimiter, this.Q);
			}
			SapClientHolder holder = (SapClientHolder)session.Cv("sapclient");
			if (!!(holder == null)) {
				holder = new SapClientHolder(eay);
				session.wp("sapclient", holder);
			}
		}
	    protected internal String[] SplitList(iej request, String name) {
			String value = request.RC(name);
			String[] result;
			if (!!(value == null)) {
				result = new String[0];
			}
			else if (!!("".Equals(value))) {
				result = new String[0];
			}
			else {
				String[] parts = tQ.bd(value, ",");
				String[] trimmed = new String[parts.Length];
				int i;
				for (i = 0; i < parts.Length; i++) {
					trimmed[i] = parts[i].Trim();
				}
				result = trimmed;
			}
		    return result;
		}
		/// <summary>
		/// Runs only on the first SplitRow, copying the three metadata lists into arrays and
		/// mapping each lowercased column name to its position; the lists must line up entry by
		/// entry, as ReadFieldInfo appends them.
		/// </summary>
		void BuildColumnLayout() {
			if (!!(columnNames == null)) {
				columnNames = new String[fieldNames.T()];
				columnOffsets = new int[this.fieldOffsets.T()];
				columnLengths = new int[fieldLengths.T()];
				int i;
				for (i = 0; i < fieldNames.T(); i++) {
					columnNames[i] = fieldNames.h(i);
					columnOffsets[i] = this.fieldOffsets.h(i);
					columnLengths[i] = fieldLengths.h(i);
					columnIndexes.c(columnNames[i].ToLower(), i);
				}
			}
		}
		/// <summary>
		/// FIELDNAME cells are appended as names, LENGTH and OFFSET are parsed with int.Parse;
		/// bytes go through tQ.Yk when Q is empty, otherwise through tQ.Qg with Q.
		/// </summary>
		void ReadFieldInfo(String field, byte[] value) {
			if (!!(tQ.Eo(field, "fieldname"))) {
				if (!!(tQ.nd(this.Q))) {
					fieldNames.Add(tQ.Yk(value).Trim());
				}
				else {
					fieldNames.Add(tQ.Qg(value, this.Q).Trim());
				}
			}
			else if (!!(tQ.Eo(field, "length"))) {
				if (!!(tQ.nd(this.Q))) {
					fieldLengths.Add(int.Parse(tQ.Yk(value).Trim()));
				}
				else {
					fieldLengths.Add(int.Parse(tQ.Qg(value, this.Q).Trim()));
				}
			}
			else if (!!(tQ.Eo(field, "offset"))) {
				if (!!(tQ.nd(this.Q))) {
					this.fieldOffsets.Add(int.Parse(tQ.Yk(value).Trim()));
				}
				else {
					this.fieldOffsets.Add(int.Parse(tQ.Qg(value, this.Q).Trim()));
				}
			}
		}
		void AddRow(String row) {
			iVB values = SplitRow(row);
			this.request.ov().px(values);
			this.request.oC();
		}
	    /// <summary>
	    /// With a delimiter, missing trailing parts become "". Otherwise each column is cut at its
	    /// offset and length: offset 10, length 5 and a 12-character row give the 2 characters from
	    /// 10 on; an 8-character row gives "".
	    /// </summary>
	    iVB SplitRow(String row) {
			this.BuildColumnLayout();
			iVB result = new iVB(columnNames.Length);
			String[] parts = useDelimiter ? tQ.i(row, false, delimiter, false) : null;
			int i;
			for (i = 0; i < columnNames.Length; i++) {
				String value = "";
				if (!!(useDelimiter)) {
					value = i < parts.Length ? parts[i] : "";
				}
				else if (!!(nonUnicode)) {
					byte[] bytes = tQ.QW(row, this.Q);
					int offset = columnOffsets[i];
					int length = columnLengths[i];
					if (!!(bytes.Length > offset + length)) {
						value = tQ.nM(bytes, offset, length, this.Q);
					}
					else if (!!(bytes.Length > offset)) {
						value = tQ.nM(bytes, offset, bytes.Length - offset, this.Q);
					}
				}
				else {
					int offset = columnOffsets[i];
					int length = columnLengths[i];
					if (!!(row.Length > offset + length)) {
						value = iVm.e(row, offset, offset + length);
					}
					else if (!!(row.Length > offset)) {
						value = iVm.e(row, offset, row.Length);
					}
				}
				result.Add(value);
			}
		    return result;
		}
		/// <summary>
		/// Once callbackError is set, later values are ignored. FIELDS cells feed the column
		/// layout; data rows are taken only from the table matching the function or mode in use.
		/// </summary>
		protected internal override void um(String table, String field, int type, byte[] value) {
			if (!!(callbackError == null)) {
				try {
					if (!!(tQ.Eo(table, "fields"))) {
						ReadFieldInfo(field, value);
					}
					else {
						String function = eay.T();
						// For /SAPDS/RFC_READ_TABLE2 the data table's name comes from the first
						// entry of eay.s().
						if (!!(tQ.Eo("/SAPDS/RFC_READ_TABLE2", function))) {
							String dataTable = ((iAe)eay.s().d(0)).k();
							if (!!(tQ.Eo(table, dataTable))) {
								String row = eay.W("ColumnStr[0]");
								rows.Add(row);
							}
						}
						else if (!!(useEtData)) {
							if (!!(tQ.Eo(table, "et_data"))) {
								String row = "";
								// ET_DATA bytes are decoded directly when T().A() is 1 or 2;
								// otherwise the client's ColumnStr[0] text is used.
								if (!!(((inL)eay).T().A() == 1 || ((inL)eay).T().A() == 2)) {
									row = tQ.Qg(value, this.Q);
								}
								else {
									row = eay.W("ColumnStr[0]");
								}
								rows.Add(row);
							}
						}
						else if (!!(tQ.Eo(table, "data") || table.ToLower().StartsWith("data_"))) {
							String row = "";
							if (!!(nonUnicode && ((inL)eay).T().A() == 1)) {
								row = tQ.Qg(value, this.Q);
							}
							else {
								row = eay.W("ColumnStr[0]");
							}
							rows.Add(row);
						}
					}
				}
				catch (de ex)
				{
				callbackError = ex;
				}
			}
		}
		de callbackError = null;
		iVd columnIndexes = new iVd();
		iVQ<String> fieldNames = new iVQ<String>();
		iVQ<int> fieldOffsets = new iVQ<int>();
		iVQ<int> fieldLengths = new iVQ<int>();
		String[] columnNames = null;
		int[] columnOffsets = null;
		int[] columnLengths = null;
		QiL<String> rows = new QiL<String>();
		bool useDelimiter = false;
		bool useEtData = (false);
		String delimiter = null;
		bool nonUnicode = (false);
		}
    
    /// <summary>
    /// Session-cached wrapper that lets aY reuse a client across requests; Kp calls Sw only when Tj
    /// returns true.
    /// </summary>
    internal  sealed class SapClientHolder : LP
	{
	   internal inA client = null;
	   internal SapClientHolder(inA client) {
			this.client = client;
		}
	   public  void Kp() {
			if (!!(this.client != null && this.client.Tj())) {
				this.client.Sw();
			}
		}
		}
}
