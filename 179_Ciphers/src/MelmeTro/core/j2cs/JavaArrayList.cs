/*
 * Extends ArrayList with Size, Get and an index-first Add that forward to Count, the indexer and
 * Insert. It also adds an in-place insertion sort that is driven by a caller-supplied IComparer.
 */
using System;
using System.Collections;

namespace MelmeTro.core.j2cs
{
  public class JavaArrayList : ArrayList
  {
    public JavaArrayList() : base()
    {
    }

    public JavaArrayList(int capacity) : base(capacity)
    {
      
    }

    public int Size()
    {
      return this.Count;
    }

    public object Get(int i)
    {
      return this[i];
    }

    public void Add(int index, object obj)
    {
      this.Insert(index, obj);
    }

    public void InsertionSort(IComparer comparer)
    {
      // An empty list returns at once without checking the comparer, so a null comparer only
      // throws when there is something to sort.
      if (Count > 0)
      {
        if (comparer != null)
        {
          int n = this.Count;
          for (int j = 1; j < n; j++)
          {
            Object key = this[j];
            int i = j - 1;
            // Shifts only while the left element compares strictly greater, so equal elements keep
            // their order; e.g. [3,1,2] becomes [1,3,2] at j=1, then [1,2,3] at j=2.
            while ((i >= 0) && (comparer.Compare((this[i]), key) > 0))
            {
              this[i + 1] = this[i];
              i = i - 1;
            }
            this[i + 1] = key;
          }
        }
        else
        {
          // No Comparer
          throw new ArgumentNullException(ConfigurationServices.Instance.Translate(4108301));
        }
      }
    }
  }
}
