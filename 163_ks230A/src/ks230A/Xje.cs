using System.Collections.Generic;
namespace ks230A
{
  /// <summary>
  /// Alias of SortedMap with the same behavior.
  /// </summary>
  internal class Xje<TKey,TValue> : SortedMap<TKey,TValue>
  {
    public Xje()
    {
    }
    public Xje(IComparer<TKey> comparer) : base(comparer)
    {
    }
  }
}
