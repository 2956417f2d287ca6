/*
 * Deletes rows from a named sheet of a file-based workbook. With no RowId values it removes every
 * row in the writer's y range; otherwise it removes count rows starting at each RowId. Checks run
 * first: supported version, not a stream, sheet given, positive count and no negative RowId. After
 * that the workbook is loaded, edited, optionally recalculated and saved. The file, the sheet name
 * and a summary message are then written back to the context.
 */
using System;
using System.Collections.Generic;
using evdefen.util;
using evdefen.core;

namespace rxo220u
{
/// <summary>
/// Supports the functionality for the method Delete in Excel.
/// </summary>
	internal class SkB : SkS, fV
	{
            
    public string yg()
    {
      String result = "";
      return result;
    }
        
		public void HQ(cef context)
		{
			if (!SkS.m(context))
			{
				throw Skh.Y("DeleteRowException", "This Excel file version is not supported.", new object[0]);
			}
			string sheetName = context.kc("sheet");
			if (SkS.f(context))
			{
				throw Skh.Y("DeleteRowException", "The stream data could not be modified", new object[0]);
			}
			if (pO.YF(sheetName))
			{
				throw Skh.Y("DeleteRowException", "You must specify a sheet", new object[0]);
			}
			cup rowIds = new cup();
			SkM.b("count", context);
			// A missing count falls back to -1, so it fails the positive check below.
			int count = pO.Qw(context.kc("count"), -1);
			if (count <= 0)
			{
				throw Skh.Y("DeleteRowException", "The row count to delete from the document was not a positive integer.", new object[0]);
			}
			SkM.C("rowid", context.JQ());
			int rowIdCount = context.kF("rowid");
			if (rowIdCount != 0)
			{
				int rowId = -1;
				for (int i = 0; i < rowIdCount; i++)
				{
					// A RowId that cannot be read falls back to -1 and triggers the invalid-RowId
					// error.
					rowId = pO.Qw(context.ay("RowId", i), -1);
					if (rowId < 0)
					{
						throw Skh.Y("DeleteRowException", "The RowId [{0}] is invalid.", new object[] { rowId });
					}
					rowIds.Add(rowId);
				}
			}
			// Recalculation after deletion is on unless the caller turns it off.
			bool recalculate = pO.QH(context.kc("recalculate"), true);
			Skn settings = SkS.b(context);
			SZh workbook = null;
			try
			{
				workbook = SZn.G(settings, false);
				workbook.m();
				SZX sheet = SkS.S(workbook, sheetName);
				Skk writer = sheet.j();
				// With no ids the whole range from y.k to y.q inclusive goes, e.g. k=2 and q=9
				// removes 8 rows starting at 2. The count value is not used by this branch's
				// deletion.
				if (rowIdCount == 0)
				{
					sheet.G();
					writer.eX(writer.y.k, ((writer.y.q - writer.y.k) + 1));
				}
				else
				{
					// Each id removes "count" rows starting at its own position. Rows are removed
					// from the highest id down, so earlier deletions do not shift later ids.
					List<int> ordered = new List<int>();
					foreach(int rowId in rowIds)
					{
						ordered.Add(rowId);
						context.aa("RowId#", "" + rowId);
					}
					ordered.Sort();
					ordered.Reverse();
					foreach(int rowId in ordered)
					{
						// SkS.S subtracts one, so RowId 5 starts the deletion at index 4.
						// Processing ids in descending order keeps each index valid, because lower
						// rows are untouched by a deletion above them.
						int rowIndex = SkS.S(rowId);
						writer.eX(rowIndex, count);
					}
				}
				if (recalculate)
				{
					workbook.R();
				}
				string file = context.kc("file");
				// Here CloseFile falls back to false and selects Y(true) over f(true). SkS.b reads
				// the same key with a fallback of true into settings.G.
				bool closeFile = pO.QH(context.kc("CloseFile"), false);
				if (closeFile)
				{
					workbook.Y(true);
				}
				else
				{
					workbook.f(true);
				}
				context.aa("file", file);
				context.aa("sheet", sheet.f());
				context.aN("Updated workbook: " + file, count + " rows deleted from " + sheet.f());
			}
			finally
			{
				// A workbook opened under a handle recognised by SZn.U is left open. Otherwise it
				// is released even when deletion throws.
				if ((workbook != null && !SZn.U(settings.F)))
				{
					workbook.n();
				}
			}
		}
	}
}
