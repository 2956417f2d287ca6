/*
 * Groups paired items by key: element 0 of each pair becomes the key and element 1 is added to
 * that key's group, kept in a table on the accumulator.
 */
using System;

namespace sx220t {
internal sealed class NFw : NBx {
    public NFw(arQ source, NBw factory)
      : base(source, factory) {
    }

    protected override NBx.ih TE(NBI input, NDK context) {
      NBx.ih state = new NFw.GroupState(input.TV(-1, 1), context);
      return state;
    }

    private sealed class GroupState : NBx.ih {
      public GroupState(Nts stream, NDK context)
          : base(stream, context) {
      }

      public override NLD dw(NBB items, int index, bool flag) {
        NLD result = base.dw(items, index, flag);
        // The table is attached only when index is at or past items.Count, e.g. Count 3 and index
        // 3.
        if (items.Count <= index) {
          NDt table = new NDt(this.M());
          result.OE(table);
        }
        return result;
      }

      public override NBu TP(NLD accumulator, NBu item) {
       NmN pair = (NmN)item;
	    NBu keyValue = pair.gT(0);
	    NBu itemValue = pair.gT(1);
	    Nma key = NFy.n(keyValue);
        // The cast relies on dw having attached that table.
        NDt groups = (NDt)accumulator.Qa();
	    NDa group;
	      if (!groups.ContainsKey(key)) {
	         group = new NDN(0, true, key);
	         groups.sU(key, group);
	      }
	      else {
	         group = groups.rm(key);
	      }
	      group.QX(itemValue);
	      // The same accumulator is returned, so groups build up across calls.
	      NBu output = accumulator;
	      return output;
      }
    }
  }
}
