/*
 * Groups pairs by key: Hx wraps the source in an accumulator, rf stores an empty Oxk group
 * collection in the state when index is at or past rows.Count, and HO adds each pair's second
 * element to the group for its first element.
 */
namespace djo220Y {
internal sealed class OCd : OTb {
    public OCd(IFI a, Osd d) : base(a, d) {}
    protected override OTb.Xr Hx(OsZ source, Oxn options)
    {
        OTb.Xr accumulator = new OCd.GroupingAccumulator(source.HP(- 1, 1), options);
        return accumulator;
    }

    private sealed class GroupingAccumulator : OTb.Xr {
        public GroupingAccumulator(Obr source, Oxn options) : base(source, options) {  }
        public override OYq rf(OTO rows, int index, bool flag)
        {
            OYq state = base.rf(rows, index, flag);
            Oxk groups;
            // Only this case creates the collection, and HO casts NB's result to Oxk.
            if (!(rows.Count > index))
            {
                groups = new Oxk(n());
                state.KM(groups);
            }
            return state;
        }
        public override Osa HO(OYq state, Osa input)
        {
            OTC pair = (OTC)input;
            Osa keyValue = pair.sr(0);
            Osa itemValue = pair.sr(1);
            OTx key = OCW.i(keyValue);
            Oxk groups = (Oxk)state.NB();
            Oxx group;
            // A key's first pair creates its group, so later pairs with that key reuse it through
            // te.
            if (!groups.ContainsKey(key))
            {
                group = new OxC(0, true, key);
                groups.yy(key, group);
            } else {
                group = groups.te(key);
            }
            group.NW(itemValue);
            return state;
        }
    }

}
}
