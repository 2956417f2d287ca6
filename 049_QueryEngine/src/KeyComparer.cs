/*
 * Wraps an initially empty collection of index definitions in which every pair compares equal (0)
 * and every item's name is null.
 */
using System;

namespace QueryEngine
{
  internal class KeyComparer : ColumnCollection<IndexDefinition>
  {
    public KeyComparer()
      : base(new IndexDefinition[] { })
    {
    }

    public IndexDefinition[] ToArray()
    {
      IndexDefinition[] items = Items.ToArray();
      return items;
    }

    public override int CompareItems(IndexDefinition right, IndexDefinition left)
    {
        int result = 0;
        return result;
    }

    protected internal override string GetName(IndexDefinition item)
    {
      string name = null;
      return name;
    }
  }
}
