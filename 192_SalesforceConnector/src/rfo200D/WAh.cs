/*
 * Emits one row with TableName, ColumnName and Formula for each calculated column. It covers the
 * table named in the query's TableName property, or every table in the connection's catalog when
 * that property is null.
 */
namespace rfo200D {
  internal class WAh : jM {
    
    public void HM(fRY context) {
      Xtz query = ((Xtz)(context.ek("query")));
      Yg connection = ((Yg)(context.ek("connection")));
      string tableName = vR.SK(query.s().kP(), "TableName");
      if ((tableName != null)) {
        AddFormulaColumns(connection, context, tableName);
      }
      else  {
        XgW catalog = connection.Q(connection.qb(), connection.qV(), null);
        XeS[] tables = catalog.h();
        for (int index = 0; (index < tables.Length); index ++) {
          XeS table = tables[index];
          AddFormulaColumns(connection, context, table.Y());
        }
      }
    }
    
    private static void AddFormulaColumns(Yg connection, fRY context, string tableName) {
      // _skipformulafields is set to "false" around the schema lookup, so a describe through WAi
      // keeps formula fields even when skipformulafields is on.
      try {
        connection.Ni("_skipformulafields", "false");
        jz schema = vR.U(context, tableName);
        WriteFormulas(context, schema);
      }
      finally {
        connection.Ni("_skipformulafields", "true");
      }
    }
    
    private static void WriteFormulas(fRY context, jz schema) {
      XjU[] columns = schema.F();
      for (int index = 0; (index < columns.Length); index ++) {
        XjU column = columns[index];
        // Columns without a true "calculated" attribute produce no row.
        if ((Dz.lh(column.ky("calculated"), false) == true)) {
          context.Mr("TableName", column.o());
          context.Mr("ColumnName", column.W());
          context.Mr("Formula", column.ky("calculatedformula"));
          context.dk();
        }
      }
    }
    
    public string HP() {
      string result = null;
      return result;
    }
  }
}
