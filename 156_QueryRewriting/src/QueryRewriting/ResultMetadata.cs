namespace QueryRewriting {
  /// <summary>
  /// Holds the columns and parameters of a result.
  /// </summary>
  internal class ResultMetadata
  {
    private readonly ColumnInfo3[] _cols;
    private readonly RecordLayout[] _params;

    /// <summary>
    /// Both arrays are kept by reference, not copied.
    /// </summary>
    public ResultMetadata(ColumnInfo3[] cols, RecordLayout[] params0) {
      _cols = cols;
      _params = params0;
    }

    /// <summary>
    /// Virtual so derived metadata can supply columns lazily.
    /// </summary>
    public virtual ColumnInfo3[] GetColumns() {
      return _cols;
    }

    public virtual RecordLayout[] GetParameters() {
      return _params;
    }
  }
}
