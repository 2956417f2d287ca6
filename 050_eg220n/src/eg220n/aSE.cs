using System;
using cah = EvdeFen.Raldebex.GoogleCalendar.cGr;
using cTm = EvdeFen.Raldebex.GoogleCalendar.cbX;
using cay = eb102w.cay;
using EBv = eb102w.EBv;
using cPh = MelmeTro.cPh;
using EvdeFen.Raldebex.GoogleCalendar;

namespace eg220n {
	/// <summary>
	/// Lists table columns by running a SELECT and turning its rows into output rows.
	/// </summary>
	internal class aSE : awu {
		private awu selectHandler = null;
		
		public string Tz() {
			String tsString = "";
			return tsString;
		}

		// This method is called to prepare the CALL stored procedure for processing.
		public void Tn(bmV a) {
			D(a);	
			S.Jz(_GFT4 , MelmeTro.TableInfo.QUERY_TABLES);
			S.Jz(_pJan , S.rm(_ZNSu+_tgfC));
			this.selectHandler = new aSP();
			this.selectHandler.Tn(a);
		} 

		// This method is called to process the results of the discover call. We will
		// simply iterate over the results and build a ResultSet
		// of all the tables.
		public void Tr(byX a)
		{
		  byX row;
			// The inner select fills the result before its rows are read here.
			this.selectHandler.Tr(a);

			try{
				// Paired with cBw.a() in finally so the locale is restored on failure too.
				cBw.n(); // JSON needs explicit locale
				lRxl("tables", a.Wr());
				while(!a.SM()) {
					row = a.SJ();
					ProcessRow(a, row);
				}
				X.EG().SG();
			}catch(Exception e){
				throw new cXD(e);
			}finally{
				cBw.a();
			}
		}

		// This method processes the row
		private void ProcessRow(byX a, byX row) {
			a9Yy column = new a9Yy(row);
			string name = column.D("name");
			// Names starting with "_" are skipped and give no output row.
			if (name[0] != '_')
			{
				var output = X.EG();
				output.rT(column);
				output.rh(name);
				output.rh("");
				output.rh("");

				X.EG().rP(null);
			}
		}
		
	}
}
