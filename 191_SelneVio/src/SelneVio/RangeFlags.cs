/*
 * Bit flags that combine with |: IncludeValue | IncludeFormula is 5, and Nothing is 0.
 */
using System;

namespace SelneVio {
  [Flags]
  internal enum RangeFlags {
    IncludeValue = 1,
    IncludeIndexList = 2,
    IncludeFormula = 4,
    IncludeA1Style = 8,
    IncludeEntireValue = 16,
    IncludeBasicProperties = 32,
    Nothing = 0,
  }
}
