/*
 * Plan tree node holding a value, a column, node info and a list of child nodes, with index-based
 * child access and copying.
 */
namespace Archiving {
  internal partial class PlanNode2 {
    protected internal object value;

    private ColumnDefinition column;

    private PlanNode2.hJ nodeInfo;

    private ItemList2<PlanNode2> children;

    internal PlanNode2() {
    }

    public virtual int GetChildCount() {
      return children.GetLength();
    }

    public virtual PlanNode2 GetChild(int i) {
      return children.GetItem(i);
    }

    public virtual void AddChild(PlanNode2 node) {
      children.Add(node);
    }

    /// <summary>
    /// Clone copies the fields one by one through CopyFrom; the child nodes themselves are not
    /// cloned.
    /// </summary>
    public virtual PlanNode2 Clone() {
      PlanNode2 copy = new PlanNode2();
      copy.CopyFrom(this);
      return copy;
    }

    protected internal void CopyFrom(PlanNode2 from) {
      value = from.value;
      column = from.column;
      nodeInfo = from.nodeInfo;
      children = from.children;
    }
  }
}
