namespace App.Networking
{
  #pragma warning disable 1591

  internal partial class Callbacks
  {
    /// <summary>
    /// Passing the result by ref lets the handler write its outcome into the caller's variable,
    /// alongside the int it returns.
    /// </summary>
    public delegate int ResolveHandler(Callbacks.RequestContext request, ref Callbacks.ResultState result);
    public delegate int ExecuteBatch(Callbacks.BatchContext context, int count, Callbacks.ItemState[] items, long offset);
    public delegate int ComputeIndex(int value);
    public delegate void NotifyListener(object sender);
    /// <summary>
    /// By ref, so the callee can swap in a different array that the caller then sees.
    /// </summary>
    public delegate void ResizeBuffer(ref int[] buffer);
    public delegate byte[] ReadBlock(int size);
    public delegate int HashValue(object value);
    public delegate void OnItemAdded(Callbacks.Item item);
    /// <summary>
    /// Strings are immutable, so the ref parameter is how a parser hands back different text.
    /// </summary>
    public delegate int ParseEntry(Callbacks.Reader reader, ref string text, Callbacks.Options options);
    public delegate void OnItemRemoved(Callbacks.Item item);
    public delegate void OnCompleted();
    public delegate int MeasureItem(Callbacks.Item item);
    public delegate void UpdateState(ref Callbacks.ItemState state);
    public delegate Callbacks.Item CreateItem(int id);
    public delegate void TrimBuffer(ref byte[] buffer);
    public delegate bool MatchItem(Callbacks.Item item);
    public delegate void OnItemUpdated(Callbacks.Item item);
    public delegate bool ValidateItem(Callbacks.Item item);
    public delegate int GetCount();
    public delegate int[] SplitRanges(int count);
    public delegate Callbacks.ItemState TransformState(Callbacks.ItemState state);
    public delegate int ChecksumBytes(byte[] data);
    public delegate byte[] EncodeBlock(byte[] data, int length);
    public delegate int GetVersion();
    public delegate int CompareValues(object value);
  }
}
