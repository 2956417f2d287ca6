/*
 * Describes one sheet column by index, name and a changeable data type code. Index 0 is always
 * named RowId with type 11. Other indexes take their name from WJS.j and start with type 16 until
 * SetDataType changes it.
 */
using System;
using System.Net.Sockets;
using System.IO.Compression;
using EvdeFen.ODBCm.Json;
using EvdeFen.ODBCm.Json.Extensions;
using EvdeFen.ODBCm.ADO;

namespace rxo220u {
  internal sealed class ColumnInfo {
    public readonly System.String Name;
    public readonly System.Int32 Index;
    public ColumnInfo(System.Int32 index) {
      bool check = !(index == 0);
      if (!check) {
        this.Name = "RowId";
        this.dataType = 11;
      }
      else {
        this.Name = WJS.j(index);
        this.dataType = 16;
      }

      this.Index = index;
    }

    private System.Int32 dataType = 0;
    public void SetDataType(System.Int32 type) {
      this.dataType = type;
    }

    public System.Int32 GetDataType() {
      System.Int32 type = this.dataType;
      return type;
    }
  }
}
