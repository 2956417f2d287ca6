/*
 * Builds a new workbook, or uses the existing file when overwrite is allowed, and writes a header
 * row into one sheet. Settings come from SkS.b with k forced to true before SZn.G creates the
 * workbook. Column names and optional column formats arrive as comma-separated context values and
 * are written across row 0, then the workbook is passed to Y(false). The finally block releases
 * the workbook unless SZn.U recognises the handle in settings.F, so a handle-backed workbook stays
 * open for later calls.
 */
using System;
using evdefen.core;
using evdefen.util;


namespace rxo220u {
/// <summary>
/// Supports the functionality for the method Create in Excel.
/// </summary>
internal class SkA : SkS, fV {
  public string yg() {
    string result = "";
    return result;
  }

  public void HQ(cef context) {
    if (!SkS.m(context)) {
      throw Skh.Y("CreateException", "This Excel file version is not supported.", new object[0]);
    }
    string file = context.kc("file");
    // Overwrite falls back to false, so an existing file is rejected unless the caller sets
    // overwrite explicitly.
    bool overwrite = pO.QH(context.kc("overwrite"), false);
    Skn settings = SkS.b(context);
    settings.k = true;

    SZh workbook = null;
    try {
      workbook = SZn.G(settings, false);

      if (pO.h(file)) {
        if (!overwrite) {
          throw Skh.Y("CreateException", "File exists and overwrite was set to false.", new object[0]);
        }
        // The existing file is loaded before the sheet is requested, so p works on the file's
        // current contents rather than an empty workbook.
        workbook.m();
      }
      SkM.b("sheet", context);
      SZX sheet = workbook.p(context.kc("sheet"));
      Skk writer = sheet.j();
      String columnNames = context.kc("columnnames");
      string[] names = new string[0];
      if (!pO.YF(columnNames)) {
        names = pO.bE(columnNames, ",");
      }
      String columnFormats = context.kc("columnformats");
      string[] formats = new string[0];
      if (!pO.YF(columnFormats)) {
        formats = pO.bE(columnFormats, ",");
      }

      // Each name goes to row 0 at its own column index. A format is applied only when formats has
      // an entry at that index, so names "A,B,C" with formats "x" format only column 0.
      for(int column = 0; column < names.Length; column++) {
        writer.Bc(column);
        writer.BB(0);
        writer.Bt(names[column]);
        if (formats.Length > column && formats[column] != null) {
          writer.Bg(formats[column]);
        }
      }
      workbook.Y(false);
    } finally {
      // Release rule shared with the other operations: a workbook opened under a handle that SZn.U
      // accepts is kept open.
      if (workbook != null && !SZn.U(settings.F)) {
        workbook.n();
      }
    }
  }
}
}
