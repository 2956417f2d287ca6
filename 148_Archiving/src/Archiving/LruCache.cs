/*
 * Fixed-size least-recently-used cache kept in two parallel lists, newest at index 0 and oldest at
 * the end; every access locks keys, lookups scan with IndexOf, and Get or Put moves an entry to
 * the front.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Archiving
{
  internal class LruCache<TKey, TValue>
  {
    private int capacity;
    private List<TKey> keys;
    private List<TValue> values;

    public LruCache()
      : this(20)
    {
    }

    public LruCache(int capacity)
    {
      this.capacity = capacity;
      keys = new List<TKey>(capacity);
      values = new List<TValue>(capacity);
    }

    public bool ContainsKey(TKey key)
    {
      bool containsKey = false;
      lock (keys)
      {
        containsKey = keys.Contains(key);
      }
      return containsKey;
    }

    public TValue Get(TKey key)
    {
      int index;
      TValue value;
      lock (keys)
      {
        index = keys.IndexOf(key);
        if (index < 0)
          throw new LogException("LRUCache", "Invalid key.");
        value = values[index];
        // Removing at index and reinserting at 0 in both lists keeps keys and values aligned by
        // position.
        keys.RemoveAt(index);
        values.RemoveAt(index);
        keys.Insert(0, key);
        values.Insert(0, value); // Push it to the front
      }
      return value;
    }

    public void Put(TKey key, TValue value)
    {
      lock (keys)
      {
        int index = keys.IndexOf(key);
        if (index >= 0)
        {
          keys.RemoveAt(index);
          values.RemoveAt(index);
        }
        else if (keys.Count == capacity)
        {
          // Only a new key on a full cache evicts; with capacity 2, Put a, Put b, Get a, Put c
          // leaves c then a and drops b.
          keys.RemoveAt(keys.Count - 1);
          values.RemoveAt(values.Count - 1);
        }
        keys.Insert(0, key);
        values.Insert(0, value); // Push it to the front
      }
    }

    public bool TryGet(TKey key, TValue[] value)
    {
      bool success;
      if (value == null || value.Length < 1)
        throw new LogException("LRUCache", "No space to return value.");
      if (!ContainsKey(key))
      {
        return false;
      }
      lock (keys)
      {
        // Checked again under the lock because another thread may have evicted the key since the
        // first check; lock is reentrant, so ContainsKey and Get may lock keys again.
        if (!ContainsKey(key))
        {
          return false;
        }
        value[0] = Get(key);
        success = true;
      }
      return success;
    }
  }
}
