/*
 * Writes rows of cell values into a sheet of a workbook obtained from Wgg. Cells and values come
 * from request lists, and each value attribute (default "value") is written at the position of its
 * rowid. The workbook is then recalculated, saved or marked dirty, and each row's RowId# is
 * reported.
 */
using System.Data.Common;
using System.Windows.Forms;
using System.Resources;
//custom using

namespace rxo200P
{
	class WgX : Wqy, qL
	{
		public string Dx()
		{
			string result="";
			return result;
		}
		
		public void DD(iVj request)
		{
			if(!Wqy.c(request)) throw WqA.X("UpdateRowException", "This Excel file version is not supported.");			
			WqU.p("sheet", request);
			string sheet = request.Lu("sheet");
			bool formula = LF.Cf(request.Lu("allowformula"), true);

			WqR options = Wqy.r(request);
			Wgq ws = null;
			try{
				ws = Wgg.s(options, false);
				ws.W();

				WgP worksheet = Wqy.V(ws, sheet);
				Wgi cursor = worksheet.k();

				WqU.A("cell", request.Ky());
				int[] chCells = Wqy.m(worksheet, Wqy.J(request, "cell"));
				string[] dataType = Wqy.J(request, "dataType");
				
				if(chCells.Length == 0)
				{
					throw WqA.X("CoreException", "No cells specified");
				}

				string[] chValues = Wqy.J(request, "RowValueAttr");
				if (chValues.Length == 0) {
					chValues = new string[]{"value"};
					WqU.A("value", request.Ky());
				}
				for(int i=0;i<chValues.Length;i++)
				{
					string[] values = Wqy.J(request, chValues[i]);
					// Every value list needs exactly one entry per cell. Two cells with one value
					// throw.
					if(chCells.Length != values.Length)
					{
						throw WqA.X("CoreException", "The cells and values must match.");
					}

					int chRowId = LF.Ch(request.RO("rowid", i), -1);
					int rowPos = Wqy.l(chRowId);

					this.m(cursor, rowPos, chCells, values, dataType, formula);
					request.Rv("RowId#", chRowId + "");
				}
				bool recalc = LF.Cf(request.Lu("recalculate"), true);
				if (recalc) {
					ws.I();
				}

				bool CloseFile = LF.Cf(request.Lu("CloseFile"), false);
				if (CloseFile) {
					ws.B( true );
				}else{
					// The dirty flag makes a later Wgq.X save before it closes.
					ws.h( true );	//dirty flag
				}
				request.Rv("file", options.dic );
				request.Rv("sheet", worksheet.g() );
				request.Rv("range", worksheet.c() );
				request.Ru("Updated workbook: " + options.dic, "Cell updated in " + worksheet.g());
			}finally{
				// Only a workbook not registered in Wgg under options.r is closed here. A
				// registered handle stays open for later requests.
				if(ws != null && !Wgg.X(options.r))
				{
					ws.X();
				}
			}
		}
	}
}
