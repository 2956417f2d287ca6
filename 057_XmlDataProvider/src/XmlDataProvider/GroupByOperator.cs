/*
 * Collects key/value pairs into groups for each result row: a row gets a keyed group collection
 * when it is initialized, and each accumulated pair adds its value to the group for its converted
 * key.
 */
using System;
using System.Linq;


namespace XmlDataProvider {
    internal sealed class GroupByOperator : Bjh {
        public GroupByOperator(xdC source, ItemBase item)
            : base(source, item) {
        }
        protected override Bjh.tO CreateState(TreeItem item, BhO context) {
            return new GroupByNode(item.vs(-1, 1), context);
        }
        private sealed class GroupByNode : Bjh.tO {
            public GroupByNode(ColumnDefinition column, BhO context) : base(column, context) {
            }
            public override Bva InitializeRow(Query query, int index, bool flag) {
                Bva row = base.InitializeRow(query, index, flag);
                // The group collection is attached only when index is not below query.Count.
                if (query.Count <= index) {
                    Bhm groups = new Bhm(mf());
                    row.Ui(groups);
                }
                return row;
            }
            public override ResolvedNode Accumulate(Bva row, ResolvedNode value) {
                // A value that is not this pair type throws InvalidCastException.
                BEi pair = (BEi)(object)value;
                ResolvedNode keyNode = pair.fg(0);
                ResolvedNode valueNode = pair.fg(1);
                BEs key = BCE.w(keyNode);
                Bhm groups = (Bhm)row.kX();
                Bhs group;
                // A key's first occurrence creates and registers a group, and later pairs with
                // that key reuse it.
                if (!groups.ContainsKey(key)) {
                    group = new Bhi(0, true, key);
                    groups.rJ(key, group);
                } else {
                    group = groups.Al(key);
                }
                group.kQ(valueNode);
                return row;
            }
        }
    }
}
