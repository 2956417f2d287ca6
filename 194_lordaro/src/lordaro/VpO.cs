/*
 * Reads a worksheet range and spreads each returned row's excel:_ values into named excel columns.
 * wn builds the Range url from an explicit range, which fixes start and end cells, or else from A1
 * or the given start row up to lastColumn, in which case detectRange lets Gn widen lastRow and
 * lastColumn from the data. Element maps carry the response's rowIndex, columnCount and rowCount
 * into range:__ fields, which Gn copies into rss: fields on every pushed row.
 */
namespace lordaro
{
	using System;
	using MelmeTroClr;
	
	using EvdeFenClr;
	
	internal class VpO : mH, zJ
	{
		private bool detectRange;

		private int lastRow;

		private int lastColumn;

		private int startRow;

		private int startColumn;

		private int rowNumber;

		private int columnCount;

		private int rowCount;

		private VAz context;

		public VpO()
		{
			detectRange = false;
			lastRow = -1;
			lastColumn = -1;
			startRow = 1;
			startColumn = 1;
			rowNumber = 0;
			columnCount = 0;
			rowCount = 0;
		}

		public void wn(VAz operationContext)
		{
			context = operationContext;
			VId request = operationContext.VX();
			dN.nZ(operationContext.VR(), request, false);
			string rangeText = operationContext.cE("range");
			string sheetName = operationContext.cE("sheetname");
			string url = operationContext.cE("url");
			string maxRow = operationContext.cE("maxrow");
			string lastColumnName = operationContext.cE("lastColumn");
			startRow = dN.Mr(operationContext.cE("other:startrownumber"), 0);
			if (!dN.mo(rangeText))
			{
				VpT range = new VpT(rangeText);
				startRow = range.N();
				lastRow = range.U();
				if (lastRow < 3)
				{
					lastRow = 3;
				}
				startColumn = range.W();
				lastColumn = range.e();
				sheetName = sheetName + "/" + range.d();
				url += sheetName;
			}
			else
			{
				detectRange = true;
				// Example: startRow 5 and lastColumn H give Range(address='A5:H5'), a single row;
				// startRow 0 with maxrow 100 gives 'A1:H100'.
				if (startRow > 0)
				{
					url = url + sheetName + "/Range(address='A" + startRow + ":" + lastColumnName + startRow + "')";
				}
				else
				{
					url = url + sheetName + "/Range(address='A1:" + lastColumnName + maxRow + "')";
				}
			}
			// Each path entry is followed by its name because Vpe.AJ pairs elementmap:path and
			// elementmap:name by index.
			request.JT("elementmap:path#", "json/rowIndex");
			request.JT("elementmap:name#", "range:__startrow");
			request.JT("elementmap:path#", "json/columnCount");
			request.JT("elementmap:name#", "range:__colcount");
			request.JT("elementmap:path#", "json/rowCount");
			request.JT("elementmap:name#", "range:__rowcount");
			request.JT("url", url);
			context.mD(new Vpe(), request, this);
		}

		public void Gn(VId row)
		{
			// Rows with no excel:_ values still advance rowNumber but are not pushed, so later
			// rows keep their positions.
			if (row.oL("excel:_") == 0)
			{
				rowNumber++;
				return;
			}
			int startRowIndex = dN.Mr(row.of("range:__startrow"), 0);
			// Example: __startrow 4 sets startRow to 5, and rss:rowindex is then written as 4.
			if (startRowIndex > 0)
			{
				startRow = startRowIndex + 1;
			}
			int columns = dN.Mr(row.of("range:__colcount"), 0);
			if (columns > 0)
			{
				columnCount = columns;
			}
			int rows = dN.Mr(row.of("range:__rowcount"), 0);
			if (rows > 0)
			{
				rowCount = rows;
			}
			int cellCount = row.oL("excel:_");
			for (int i = 0; i < cellCount; i++)
			{
				string rowText = dN.mE(startRow + rowNumber);
				string columnText = dN.mE(startColumn - 1 + i);
				if (detectRange)
				{
					int currentRow = dN.mR(rowText);
					int currentColumn = dN.mR(columnText);
					lastRow = Math.Max(currentRow, lastRow);
					lastColumn = Math.Max(currentColumn, lastColumn);
				}
				// The column index startColumn - 1 + i goes through dN.mE and dN.Mr, falling back
				// to i, and VpT.s turns it into the lowercased name placed after excel:.
				string columnName = VpT.s(dN.Mr(columnText, i)).ToLower();
				string value = row.Ju("excel:_", i);
				row.JT("excel:" + columnName, value);
			}
			row.JT("rss:rownumber", rowNumber + "");
			row.JT("rss:colcount", columnCount + "");
			row.JT("rss:rowcount", rowCount + "");
			row.JT("rss:rowindex", startRow - 1 + "");
			rowNumber++;
			context.Vw();
		}

		public string wm()
		{
			return null;
		}
	}
}
