namespace lko230y {
  /// <summary>
  /// Sealed; its only override hands out a new nUk bound to this factory.
  /// </summary>
  internal sealed class DatabricksFactory : nRx  {
    public DatabricksFactory(object context)
      : base(null, context) {
    }

    protected internal override xmD EiJ() {
      // Create a new object of the subfactory class
      xmD subFactory = new nUk(false, (nRx)this);
      return subFactory;
    }
  }
}
