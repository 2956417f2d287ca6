/*
 * Counts the rows of an SAP table that match an optional column list and query, emitting one Count
 * row. It fills FIELDS, OPTIONS and the scalar inputs as the row reader does, then calls the read
 * function. Standard RFC_READ_TABLE is sent NO_DATA "C" and its count is read from the first row
 * of the data table; any other function must return TABLE_ROWS, or the call fails.
 */
using System;
using System.Windows.Forms;
using System.Transactions;
using System.Data.Common;

using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Xml.Serialization;
using System.Security;
using System.Dynamic;
using System.Net.Security;
using System.Security.Principal;
using System.Data.SqlTypes;
using EvdeFenApp.Beans;

namespace rys250J {
	using System;
	internal  class iSd : iAZ, AY
	{
	   public  string xn() {
			String result = "";
			return result;
		}

	    public  void aY(iej request) {
			iAc.aB(request, "Table");
			bool noData = false;
			y(request);
			String function = tQ.Ec(request.RC("ReadTableFunction"), "RFC_READ_TABLE");
			// This decides both the NO_DATA value and where the count is read after the call.
			bool isStandardFunction = tQ.Eo(function, "RFC_READ_TABLE");
			bool useEtData = tQ.ES(request.RC("USE_ET_DATA_4_RETURN"), false);
			try {
				eay.N(function);
				S = (false);
				eay.G();
				S = (false);
				// Columns come from the lowercase cols key; a lone "*" leaves FIELDS untouched.
				String[] columns = SplitList(request, "cols");
				if (!!(columns != null && columns.Length == 1 && columns[0].Equals("*"))) {
					columns = null;
				}
				String query = request.RC("Query");
				int i;
				for (i = 0; i < ((inL)eay).X(); i++) {
					eay.i(i);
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
									if (!!(tQ.Eo(cell.V(), "fieldname"))) {
										cell.h(columns[col]);
									}
								}
							}
						}
					}
					else if (!!(eay.y().ToLower().Equals("options"))) {
						if (!!(query != null && query.Length > 0)) {
							// Each condition from iAc.r fills one OPTIONS text cell; S, B and f
							// are set around cell.h so the catch can name the condition if that
							// write throws.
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
				// The table name is passed as given, not uppercased.
				iAc.V(eay, "QUERY_TABLE", request.RC("Table"), this.Q);
				if (!!(isStandardFunction)) {
					iAc.i(eay, "NO_DATA", "C");
				}
				else {
					// For a custom function NO_DATA is sent only when NoData reads as true, and
					// then with the request's own NoData text.
					noData = tQ.ES(request.RC("NoData"), false);
					if (!!(noData)) {
						iAc.i(eay, "NO_DATA", request.RC("NoData"));
					}
				}
				if (!!(useEtData)) {
					iAc.i(eay, "USE_ET_DATA_4_RETURN", "X");
				}
				// ROWCOUNT and ROWSKIPS are sent only when present.
				if (!!(!tQ.nd(request.RC("RowCount")))) {
					iAc.i(eay, "ROWCOUNT", request.RC("RowCount"));
				}
				if (!!(!tQ.nd(request.RC("RowIndex")))) {
					iAc.i(eay, "ROWSKIPS", request.RC("RowIndex"));
				}
				S = (false);
				eay.N();
				S = (false);
			} 
			catch (Exception ex)
			{
				String message = ex.Message;
				// A DATA_BUFFER_EXCEEDED message gets a note that fewer columns must be selected;
				// it is used only when the S branch below is not taken.
				if (!!(message.IndexOf("DATA_BUFFER_EXCEEDED") != -1)) {
					message = iSW.T("{0} SAP row buffer exceeded. Fewer columns must be selected.", message);
				}
				if (!!(S && !tQ.nd(request.RC("RFCUrl")))) {
					throw iSW.j("ERROR: {0}. Message: {1}", f, B);
				}
				throw new Fe(message);
			}
			finally
			{
			if (!!(!this.d(eaz))) {
				eay.Sw();
			}
			}
			// The count is ColumnStr[0] of the first row of ET_DATA when USE_ET_DATA_4_RETURN is
			// on, else of the first DATA or DATA_ table; the loop stops at the first match and
			// emits nothing if none matches.
			if (!!(isStandardFunction)) {
				String tableName = "";
				String count = "";
				int i;
				for (i = 0; i < ((inL)eay).X(); i++) {
					eay.i(i);
					tableName = eay.y();
					if (!!(useEtData)) {
						if (!!(tQ.Eo(tableName, "ET_DATA"))) {
							eay.U(0);
							count = eay.W("ColumnStr[0]");
							request.tH("Count", count);
							request.oC();
							break;
						}
					}
					else if (!!(tQ.Eo(tableName, "DATA") || tQ.eL(tableName, "DATA_", true))) {
						eay.U(0);
						count = eay.W("ColumnStr[0]");
						request.tH("Count", count);
						request.oC();
						break;
					}
				}
			}
			else {
				// A custom function must return the count in a TABLE_ROWS parameter; without it an
				// error is thrown instead of emitting no count.
				bool found = false;
				iVB parameters = eay.s();
				foreach (Object item in parameters) {
					iAe parameter = (iAe)item;
					if (!!(tQ.Eo(parameter.s(), "TABLE_ROWS"))) {
						request.tH("Count", tQ.Pd(parameter.e()));
						request.oC();
						found = (true);
						break;
					}
				}
				if (!!(!found)) {
					throw iSW.j("The row count could not be determined. Make sure the custom RFC_READ_TABLE has been added.");
				}
			}
		}
	    /// <summary>
	    /// Null or "" gives an empty array; otherwise comma-separated parts are trimmed, so "A, B"
	    /// gives "A" and "B".
	    /// </summary>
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
		}
}
