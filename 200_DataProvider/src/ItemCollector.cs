/*
 * Passes both constructor arguments straight to ColumnSource and adds no members of its own.
 */
namespace DataProvider {
  /// <exclude/>
  internal class ItemCollector: ColumnSource {
    public ItemCollector(CollectorContext type,ItemList2<SqlNode> args):base(type,args) {
    }
  }
}
