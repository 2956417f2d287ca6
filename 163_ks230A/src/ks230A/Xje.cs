using System.Collections.Generic;
namespace ks230A
{
  /// <summary>
  /// Alias of XjN with the same behavior.
  /// </summary>
  internal class Xje<TKey,TValue> : XjN<TKey,TValue>
  {
    public Xje()
    {
    }
    public Xje(IComparer<TKey> comparer) : base(comparer)
    {
    }
  }
}
