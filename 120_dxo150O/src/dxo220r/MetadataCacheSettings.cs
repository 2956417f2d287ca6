namespace dxo220r {
  
  /// <summary>
  /// Flags telling which kinds of metadata are cached
  /// </summary>
  internal class MetadataCacheSettings {
    /// <summary>
    /// Catalogs are cached when G is set.
    /// </summary>
    public bool G;

    /// <summary>
    /// Schemas are cached when m is set.
    /// </summary>
    public bool m;

    public bool f;

    public bool U;

    public bool P;

    public bool c;

    public bool k;

    public bool Y;

    public bool D;
  }
}
