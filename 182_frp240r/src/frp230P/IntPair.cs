namespace frp230P {
  /// <summary>
  /// Mutable holder of two integers in public fields.
  /// </summary>
  sealed class IntPair {
    public int First;
    public int Second;
    /// <summary>
    /// Both fields start at zero.
    /// </summary>
    public IntPair() {
    }
  }
}
