/*
 * Tracks a paged window over one attribute: ToRangeString names the current window, and Advance
 * moves it forward by PageSize.
 */
using System;

namespace QueryRewriting
{
  internal sealed class RangedAttribute
  {
    public readonly int Id;
    public readonly String Label;
    public readonly String AttributeName;
    public readonly int PageSize;
    public int Offset;

    internal RangedAttribute(int id, String label, String attributeName, int pageSize)
    {
      Id = id;
      Label = label;
      AttributeName = attributeName;
      PageSize = pageSize;
      Offset = 0;
    }

    public String ToRangeString()
    {
      // With PageSize 1000 and AttributeName member, the first window is member;range=0-999. After
      // one Advance it becomes member;range=1000-1999.
      return AttributeName + ";range=" + Offset + "-" + (Offset + PageSize - 1);
    }

    public void Advance()
    {
      Offset += PageSize;
    }
  }
}
