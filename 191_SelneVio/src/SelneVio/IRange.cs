/*
 * Range description: row and column position and counts, A1 address, formula, values, a row index
 * list and a RangeFlags set.
 */
using System.Collections.Generic;

namespace SelneVio {
  internal interface IRange {
    int RowsCount { get; set; }

    int Row { get; set; }

    int ColumnsCount { get; set; }

    int Column { get; set; }

    string A1Style { get; set; }

    object Formula { get; set; }

    object Value2 { get; set; }

    object EntireRowValue2 { get; set; }

    List<int> RowIndexList { get; set; }

    RangeFlags Flags { get; set; }
  }
}
