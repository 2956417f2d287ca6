/*
 * Reads a nested value from a result set using the wrapped column's id. It builds a new column
 * from the stored number and the wrapped column, reports no alias, and always allows a reset.
 */
namespace DataProvider {
  internal sealed class ColumnReferenceSource:ColumnInfo {
    private ConnectionSettings5 qqeDef;
    private int intRes;
    public ColumnReferenceSource(ConnectionSettings5 qqeIN,int intRes2) {
      qqeDef=qqeIN;
      this.intRes=intRes2;
    }

    public bool CanReset() {
      return true;
    }

    public object GetValueFrom(ResultSet amIn,int intObj) {
      object o = amIn.GetNestedValue(qqeDef.GetId(),intObj);
      return (o);
    }

    public string GetAlias(ResultSet amIn) {
      string str21 = (null);
      return (str21);
    }

    public ConnectionSettings5 CreateColumn() {
      ConnectionSettings5 cd = new ConnectionSettings5(intRes,qqeDef);
      return cd;
    }
  }
}
