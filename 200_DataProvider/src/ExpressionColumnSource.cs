/*
 * Describes a column computed from an expression. It yields no value and no alias, and builds a
 * column with id -1 whose two names come from the node.
 */
namespace DataProvider {
  internal sealed class ExpressionColumnSource:ColumnInfo {
    private SqlNode node;
    public ExpressionColumnSource(SqlNode node2) {
      node=node2;
    }

    public bool CanReset() {
      return true;
    }

    public object GetValueFrom(ResultSet amIn,int intFr) {
      return (null);
    }

    public string GetAlias(ResultSet amIn) {
      return (null);
    }

    public ConnectionSettings5 CreateColumn() {
      ConnectionSettings5 cd = new ExtendedSettings(-1,"","","","",node.q(),node.l(),16,0,2000,0,0,false,false,false,true,true,false,false,null,null,null);
      return (cd);
    }
  }
}
