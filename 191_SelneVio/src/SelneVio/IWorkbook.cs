/*
 * Workbook wrapper that hands out its underlying Excel interop COM object.
 */
using Excel = Microsoft.Office.Interop.Excel;

namespace SelneVio {
  internal interface IWorkbook {
    Excel._Workbook GetCOMObj();
  }
}
