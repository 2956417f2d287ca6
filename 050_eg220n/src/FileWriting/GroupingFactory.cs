/*
 * Groups tuple values by key: the cursor gives a row a fresh comparer-backed index when the
 * requested position is at or past the table's count, and each merged tuple's second item is
 * appended to the bucket keyed by its first item.
 */
using System;
using System.Data.Common;
using System.Timers;

namespace FileWriting {
  internal sealed class GroupingFactory : GroupingBase {
    public GroupingFactory(Context d, EntryOptions f) : base(d, f) { }

    protected override GroupingBase.Cursor CreateCursor(Source d, ColumnSource f) {
      GroupingBase.Cursor h = new GroupingFactory.GroupingCursor(d.CreateReader(-1, 1), f); return h;
    }

    private sealed class GroupingCursor : GroupingBase.Cursor {
      public GroupingCursor(Reader d, ColumnSource h) : base(d, h) { }

      public override Row ReadRow(Table d, int h, bool l) {
        Row o = base.ReadRow(d, h, l);
        Index r;
        // A new index is attached only in this case.
        if (d.Count <= h) {
          r = new Index(GetComparer());
          o.SetState(r);
        }
        return o;
      }

      public override Value MergeEntry(Row d, Value h) {
        Tuple l = (Tuple)(object)h;
        Value o = l.GetItem(0), r = l.GetItem(1);
        IndexKey v = KeyHelper.CreateKey(o);
        Index x = (Index)d.GetState();
        Bucket y; 
        // The first tuple with an unseen key creates its bucket.
        if (!x.ContainsKey(v)) {
          y = new BucketEntry(0, true, v);
          x.Add(v, y);
        }
        else {
          y = x.Get(v);
        }
        y.Append(r);
        return d;
      }
    }
  }
}
