namespace QueryEngine {
  // Identifies key columns within a query

  internal class FlagState : ResultList<INodeBase> {
    // flag set to true if the key contains a realizable portion
    private bool realizable;

    /// <summary>
    /// Holds the expressions for one key column. BoundedPool reads only the first of them.
    /// </summary>
    public FlagState(bool realizable) : base() {
      this.realizable = realizable;
    }

    public bool IsRealizable() {
      bool result = realizable;
      return result;
    }

    public void ClearRealizable() {
      realizable = false;
    }
  }
}//namespace
