/*
 * Creates a new bbU bound to this OFS subclass on each jMi call.
 */
#pragma warning disable


namespace calleVik {
  internal sealed class DefaultHandlerFactory : OFS {
    /// <summary>
    /// The base constructor gets null as its first argument and h as its second.
    /// </summary>
    public DefaultHandlerFactory(object h) : base(null, h) {}

    protected internal override OQp jMi() {
      OQp h = new bbU(false, (OFS)this);
      return h;
    }
  }
}
