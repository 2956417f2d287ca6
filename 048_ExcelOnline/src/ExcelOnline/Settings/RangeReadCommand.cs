/*
 * Reads the cells of one worksheet range through the Range endpoint and emits one output row per
 * returned row, naming each cell by its lower-case column letters. Execute builds the URL from an
 * explicit range, or from column A to lastColumn when no range is set. It also maps rowIndex,
 * columnCount and rowCount from the response into named values. HandleRow works through the
 * counters declared at the end of the class. It widens maxRow and maxColumn only when detectRange
 * is set.
 */
using ExcelOnline.Settings;

namespace ExcelOnline.Settings
{
	internal class RangeReadCommand : IExecutor, IResponseHandler
	{
		private ConnectorContext query;

		public virtual void Execute(ConnectorContext q)
		{
			query = q;

			RowData ie;
			ie = q.aY();
			ValueHelper.id(q.Ue(), ie, false);

			string sr;
			sr = q.lY("range");

			string sn;
			sn = q.lY("sheetname");

			string su;
			su = q.lY("url");

			string mr;
			mr = q.lY("maxrow");

			string lc;
			lc = q.lY("lastColumn");

			startRow = ValueHelper.IN(q.lY("OTHER:STARTROWNUMBER"), 0);

			if (!(ValueHelper.kV(sr)))
			{
                RangeAddress ran = new RangeAddress(sr);
				startRow = ran.GetStartRow();
				maxRow = ran.GetEndRow();
				// maxRow is raised to at least 3, so a range ending on row 1 or 2 still records 3.
				if (maxRow < 3)
				{
					maxRow = 3;
				}
				startColumn = ran.GetStartColumnIndex();
				maxColumn = ran.GetEndColumnIndex();
				sn = sn + "/" + ran.ToExcelRangeFormula();
				su = su + sn;
			}
			else
			{
				detectRange = true;

				// A start row above 0 limits the address to that single row, so start row 5 with
				// lastColumn F gives A5:F5. Otherwise the address runs from A1 to lastColumn on
				// row maxrow, for example A1:F100.
				if (startRow > 0)
				{
					su = su + sn + "/Range(address='A" + startRow + ":" + lc + startRow + "')";
				}
				else
				{
					su = su + sn + "/Range(address='A1:" + lc + mr + "')";
				}
			}
			// The three path/name pairs use keys ending in #. HandleRow reads the mapped names
			// __startrow, __colcount and __rowcount with the excel: prefix.
			ie.FT("elementmap:path#", "json/rowIndex");
			ie.FT("elementmap:name#", "__startrow");

			ie.FT("elementmap:path#", "json/columnCount");
			ie.FT("elementmap:name#", "__colcount");

			ie.FT("elementmap:path#", "json/rowCount");
			ie.FT("elementmap:name#", "__rowcount");

			ie.FT("url", su);

			q.Ks(new ODataRequestHandler(), ie, this);
		}

		public void HandleRow(RowData ie)
		{
			if (!(ie.lp("excel:_") == 0))
			{
				int startrow = ValueHelper.IN(ie.lB("excel:__startrow"), 0);
				if (startrow > 0)
				{
					// startRow becomes the returned index plus one, so rowIndex 4 gives 5, and
					// rss:rowindex later writes back startRow - 1.
					startRow = startrow + 1;
				}

				int ccount = ValueHelper.IN(ie.lB("excel:__colcount"), 0);
				if (ccount > 0)
				{
					columnCount = ccount;
				}

				int rcount = ValueHelper.IN(ie.lB("excel:__rowcount"), 0);
				if (rcount > 0)
				{
					rowCount = rcount;
				}

				int len = ie.lp("excel:_");
				for (int i = 0; i < len; i++)
				{
					string xAxis;
					string yAxis;


					// The row coordinate is startRow plus the rows seen so far. The column is
					// startColumn - 1 + i, so with startColumn 1 the first cell is 0, which
					// ColumnIndexToLetters turns into a.
					xAxis = ValueHelper.kQ(startRow + rowNumber);
					yAxis = ValueHelper.kQ(startColumn - 1 + i);
					if (detectRange)
					{
						int x = ValueHelper.kc(xAxis);
						int y = ValueHelper.kc(yAxis);
						maxRow = System.Math.Max(x, maxRow);
						maxColumn = System.Math.Max(y, maxColumn);
					}
					string columnName = RangeAddress.ColumnIndexToLetters(ValueHelper.IN(yAxis, i)).ToLower();
					string value = ie.DZ("excel:_", i);

					ie.FT("excel:" + columnName, value);
				}
				ie.FT("rss:rownumber", "" + rowNumber);
				ie.FT("rss:colcount", "" + columnCount);
				ie.FT("rss:rowcount", "" + rowCount);
				ie.FT("rss:rowindex", "" + (startRow - 1));
				// rowNumber advances in both branches, so a row that fails the check above still
				// shifts the coordinates of the rows that follow.
				rowNumber++;
				query.ag();
			}
			else
			{
				rowNumber++;
			}
		}

	    public string GetEmptyValue()
		{
			return null;
		}


		private bool detectRange = false;
		private int maxRow = -1;
		private int maxColumn = -1;
		private int startRow = 1;
		private int startColumn = 1;
		private int rowNumber = 0;
		private int columnCount = 0;
		private int rowCount = 0;
    }
}
