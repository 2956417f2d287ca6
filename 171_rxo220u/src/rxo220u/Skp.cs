/*
 * Creates or loads a workbook with cross-sheet loading forced on, calling m only when the file
 * already exists. It then passes the sheet name, defaulting to sheet1, to the workbook's l method
 * and calls Y(false). The workbook is released in finally unless SZn.U recognises the handle in
 * settings.F.
 */
using System;
using evdefen.core;
using evdefen.util;

namespace rxo220u
{
/// <summary>
/// Supports the functionality for the method Ping in Excel.
/// </summary>
	internal class Skp : SkS, fV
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
				throw Skh.Y("CreateException", "This Excel file version is not supported.", new object[0]);
			}
			string file = context.kc("file");
			Skn settings = SkS.b(context);
			settings.k = true;

			SZh workbook = null;
			try
			{
				workbook = SZn.G(settings, false);

				if (pO.h(file))
				{
					workbook.m();
				}
				SkM.V("sheet", context.JQ());
				workbook.l(SkS.m(context, "sheet", "sheet1"));
				workbook.Y(false);
			}
			finally
			{
				if (workbook != null && !SZn.U(settings.F))
				{
					workbook.n();
				}
			}
		}
	}
}
