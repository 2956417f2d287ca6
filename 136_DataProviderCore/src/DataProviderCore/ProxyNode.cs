namespace DataProviderCore {
  internal sealed class ProxyNode : ProxyBase {
    /// <summary>
    /// The base receives null as its first argument; only the state comes from the caller.
    /// </summary>
    public ProxyNode(object state)
      : base(null, state) {
    }

    protected internal override ProxyTarget CreateTarget() {
      // Each call returns a new adapter bound to this node.
      ProxyTarget target = new ProxyAdapter(false, this);
      return target;
    }
  }
}
