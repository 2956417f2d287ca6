/*
 * Defines a table whose every column is a pseudo column. GetAction reads a column's value from a
 * row attribute, using the fixed attribute count for the COUNT table and the lower-cased column
 * name for any other table.
 */
using System;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace cos160A {
  sealed class MSProject_Tables : Table {

    private String tableName;
    
    public override String GetAction(Record row, ColumnInfo column, String[] values, String[] types){ 
      String result = null;
      // For COUNT, the value is row attribute count; for another table, a column named Status
      // reads attribute status.
      if (tableName.Equals("COUNT")){
        result = row.GetAttr("count");
      } else {
        result = row.GetAttr(column.Name.ToLower());
      }
      return result;
    }
    
    public override bool IsPseudoColumn() {
      bool result = true;
      return result;
    }

    public MSProject_Tables(String tableName, String type, int index, int required)
        :base(tableName, type, index, required)
    {
      this.tableName = tableName;
    }
  
  }

  
}
