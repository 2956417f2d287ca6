/*
 * Wraps SortedDictionary with an upsert done as remove-then-add, a key lookup that throws on a
 * missing key, and a key count.
 */
using System.Collections.Generic;
namespace ks230A
{
  internal class SortedMap<TKey,TValue> : SortedDictionary<TKey,TValue>
  {
    public SortedMap()
    {
    }
    public SortedMap(IComparer<TKey> comparer) : base(comparer)
    {
    }
    public void Mf(TKey key,TValue value)
    {
      Remove(key);
      Add(key,value);
    }
    public TValue TQ(TKey key)
    {
      return this[key];
    }
    public int W()
    {
      return this.Keys.Count;
    }
  }
}
