/*
 * Wraps one child node, forwarding its name, resolvability and binding to it, and passes the
 * child's evaluate and lookup results through subclass hooks. The children list is built lazily
 * and cached.
 */
namespace DataProvider {
  abstract class ElementDecorator : BinaryNodeBase {
    private ChildNode child;
    private ItemList<ChildNode> children;
    protected ElementDecorator(string name, INode parent) : base(name, parent) { }
    /// <summary>
    /// Sets the child whatever oldNode is, and clears the cached list so GetChildren rebuilds it.
    /// </summary>
    public override void ReplaceNode(ChildNode oldNode, ChildNode newNode) {
      child = newNode;
      children = null;
    }

    /// <summary>
    /// Returns null while no child is set.
    /// </summary>
    public override ItemList<ChildNode> GetChildren() {
      if (children != null) return children;
      if (child != null) {
        children = new ItemList<ChildNode>();
        children.Add(child);
      }
      return children;
    }

    public override bool IsResolvable() { return child.IsResolvable(); }

    public override string GetName() { return child.GetName(); }

    public override void Bind(ITreeContext context) { child.Bind(context); }

    /// <summary>
    /// Evaluate results go through MapResult, while Lookup results go through MapItems.
    /// </summary>
    public override IListItem Evaluate(IChildList list) {
      IListItem result = MapResult(this.child.Evaluate(list));
      return result;
    }

    public override IListItem Lookup(IChildList list) {
      IListItem result = MapItems(this.child.Lookup(list));
      return result;
    }

    protected abstract IListItem MapResult(IListItem item);

    protected abstract IListItem MapItems(IListItem item);
  }
}
