using System;
using System.Collections;

namespace DataProvider
{
  internal sealed class ColumnCollection : ICloneable, IEnumerable
  {
    IEnumerator enumerator;
    ArrayList items;
    int count;
    DescriptorHandle descriptor;

    public ColumnCollection(DescriptorHandle f)
    {
      Initialize();
      descriptor = f;
    }

    public ColumnDescriptor GetOrCreate(int f, bool z)
    {
      if (f >= items.Count)
      {
        // Pads with nulls so index f exists. Example: 3 slots, f 5 adds 3 slots. Starting from
        // an empty list, f 0 pads by 1.
        items.AddRange(new object[f - items.Count + 1]);
        InvalidateEnumerator();
      }
      
      ColumnDescriptor v = items[f] as ColumnDescriptor;
      if (v == null && z)
      {
        var p = new ColumnDescriptor(descriptor, f);
        items[f] = p;
        v = p as ColumnDescriptor;
        InvalidateEnumerator();
      }

      if (f > count)
      {
        count = f;
      }

      return v;
    }

    public void RemoveAt(int f)
    {
      if (f > 0 && f < items.Count)
      {
        items[f] = null;
        
        int z = items.Count - 1;
        while (z > 0)
        {
          if (items[z] != null)
            break;
          z--;
        }
        InvalidateEnumerator();
        // The last non-null index becomes the count. Index 0 is never cleared here, so the scan
        // stops at 1 at the latest.
        count = z;
        if (count < 1)
        {
          count = 0;
        }
      }
    }

    public int GetCount()
    {
      return count;
    }

    public void SetCount(int value)
    {
      count = value;
      int f = value + 1;
      // Clears from index value + 1 up, so only slots above the new count are dropped. Slots are
      // nulled, not removed, so the list length stays the same.
      while (f < items.Count)
      {
        items[f] = null;
        f++;
      }
      InvalidateEnumerator();
    }

    public void Reset()
    {
      Initialize();
    }

    public object Clone()
    {
      ColumnCollection f = new ColumnCollection(descriptor);
      f.count = count;
      f.items = new ArrayList();

      // Descriptors get their own copies, but nulls and other objects are added as they are.
      for (int z = 0; z < items.Count; z++)
      {
        object v = items[z];
        if (v is ColumnDescriptor)
        {
          f.items.Add((v as ColumnDescriptor).Clone() as ColumnDescriptor);
        }
        else
        {
          f.items.Add(v);
        }
      }

      f.InvalidateEnumerator();
      return f;
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      // Each call returns its own enumerator, so two loops over the list at once keep separate
      // positions.
      return items.GetEnumerator();
    }

    private void InvalidateEnumerator()
    {
      enumerator = null;
    }

    /// <summary>
    /// After this, count is -1, meaning no entry has been touched yet.
    /// </summary>
    private void Initialize()
    {
      if (items == null)
      {
        items = new ArrayList();
      }

      items.Clear();
      InvalidateEnumerator();
      count = -1;
    }
  }
}
