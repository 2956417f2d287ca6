/*
 * Worksheet with a read-only name and its Excel interop COM object.
 */
using Excel = Microsoft.Office.Interop.Excel;

namespace SelneVio {
  internal interface IWorksheet {
    string Name { get; }

    Excel._Worksheet GetCOMObj();
  }
}
