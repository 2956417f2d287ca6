/*
 * Holds a sheet range's column and row bounds as four read-only integers. RangeReference.Parse
 * stores -1 for an open end, and RangeSheetReader treats an EndRow of -1 as no row limit.
 */
using System;
using System.Net.Sockets;
using System.IO.Compression;
using EvdeFen.ODBCm.Json;
using EvdeFen.ODBCm.Json.Extensions;
using EvdeFen.ODBCm.ADO;

namespace rxo220u {
  internal sealed class CellRange {
    public readonly System.Int32 StartColumn;
    public readonly System.Int32 EndColumn;
    public readonly System.Int32 StartRow;
    public readonly System.Int32 EndRow;
    public CellRange(System.Int32 startColumn, System.Int32 endColumn, System.Int32 startRow, System.Int32 endRow) {
      this.StartColumn = startColumn;
      this.EndColumn = endColumn;
      this.StartRow = startRow;
      this.EndRow = endRow;
    }
  }
}
