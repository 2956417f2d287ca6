/*
 * Reads a worksheet one page at a time. A call without rows@next only sets pageProvider to the
 * page size and start row J, then calls Wt. A call with rows@next takes the start row from it and
 * clamps the page to the last row that b() reports. It then requests the range
 * A{first}:{lastColumn}{last} through ODq. Yu emits each row and, after a full page, passes the
 * next start row to Wt.
 */
using System;
using EvdeFen;
using System.Data.SqlTypes;
using System.Data.Odbc;
using System.Text;
using EvdeFen.ODBCm;
namespace EvdeFen.ODBCm.ExcelOnline
{
	///<summary>
    ///Reads the rows of a worksheet page by page.  
	///</summary>
	class ODO : OWp, ry, iM {
		private HHv pageProvider;
		private string nextLink;
		private int columnStart;
		private int startRow = 0;
		private int foundRows = 0;
		public void Qm(Jgl command) {
			U(command); //do not remove
			HpO column = dcf.T(0);
	
			pageProvider = (HHv)g.hY("PageProvider");
			nextLink = dcc.hS("rows@next");
			dco = h.cc("PageSize", 20000);
			// A PageSize of -1 or above 20000 becomes 20000, and a positive limit from dcd.H().I()
			// lowers it further; for example, 50000 with a limit of 500 gives 500.
			if ((dco == -1) || ((dco > 20000))) {
				dco = 20000;
			}
			if (dcd.H().I() > 0) {
				dco = Math.Min(dco, dcd.H().I());
			}
	
			if (Ts.Jz(nextLink)) {
				startRow = J;
				((HJK)((Object)pageProvider)).a(dco);
				((HJK)((Object)pageProvider)).V(startRow);
				q(dcc, dce);
				pageProvider.Wt("foo");
				return;
			}
			int[] si = new int[1];
			startRow = HJK.s(nextLink , si);
			// The first row is never below dcd.H().e().
			int firstRow = Math.Max(startRow, dcd.H().e());
			int lastRow = (startRow + dco);
			D();
			
			string worksheetsUrl = q((string)null)+"/items/" + i+"/workbook/worksheets/";
			int maxRow = b(g , dcc , worksheetsUrl , dci);
			string lastColumn = column.ER("other:lastColumn");
			if (lastRow > maxRow) {
				lastRow = maxRow;
			}	
			// When the clamped page is empty, the method returns without a request and without
			// calling Wt.
			if (firstRow > lastRow) {
				return;
			}
	
			// The header index comes from the OTHER:HEADERINDEX value that ODA writes; it defaults
			// to 1.
			J = Ts.yL(column.ER("OTHER:HEADERINDEX"), 1);
			columnStart = w();
			JiX url=new JiX();
			url.uQ(worksheetsUrl).uQ(dci);
			string range = BuildRangeAddress(lastColumn, lastRow, firstRow);
			H(url, range, columnStart, lastColumn, String.Format("{0}", maxRow), column);
			dcc.NY("url",url.ToString());
			dcc.NY("elementmap:path#","json/rowIndex");
			dcc.NY("elementmap:name#","__startrow");
			
			
			q(dcc, dce);
				
			g.vc(new ODq(), dcc, this);
		}
		public void Yu(JrZ row) {
			// The position passed to U counts from the header row; for example, startRow 21 and J
			// 1 give 20 for the first row.
			bool added = U(row, foundRows + startRow - J, columnStart, J);
			if (added) {
				g.uZ();
			}
			foundRows++;
			// Wt is called only after exactly dco rows, with startRow + dco; for example, 1 +
			// 20000 gives 20001.
			if (foundRows == dco) {
				pageProvider.Wt("" + ((startRow+dco)));
			}
		}
		/// <summary>
		/// Always starts at column A; for example, lastColumn F, firstRow 2 and lastRow 20001 give
		/// A2:F20001. lastColumn passes through Ts.yW with "Z".
		/// </summary>
		protected internal string BuildRangeAddress(string lastColumn, int lastRow, int firstRow ) { 
			string address = new StringBuilder().Append("A").Append(firstRow).Append(":").Append(Ts.yW(lastColumn, "Z")).Append(lastRow).ToString();
			return address;
		}
		public string YA() {
			return null;
		}
	}
}
