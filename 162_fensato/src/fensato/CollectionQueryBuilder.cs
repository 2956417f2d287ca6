/*
 * Rewrites a query on a collection table into a select on table.V() and records in a ColumnMapping
 * how each requested column is recovered from the fetched rows. Callers set statement and settings
 * through QueryBuilder, call Build, then read GetQuery and GetMapping. The mapping is what the
 * AddRows overrides of CollectionResultSet read.
 */
using fensato;
using System;

namespace fensato {
    internal sealed class CollectionQueryBuilder : QueryBuilder {
        private readonly ETV table;
        private readonly IO metadata;
        public CollectionQueryBuilder(IO metadata, ETV table) {
            this.table = table;
            this.metadata = metadata;
        }
        public override void Build() {
            VMQ select = new VMQ((TW)null);
            select.BJ(new VMP((string)null, table.V(), table.xE()));
            VTP writer = EUM.j(settings.x, settings.dgd);
            VTI<VTf> selected = new VTI<VTf>();
            // Column metadata for the table, used here to resolve requested names and passed to
            // the filter visitor.
            Vzb[] columns = metadata.WM(null, table.V(), table.g());
            AV lookup = new AV(columns);
            VTI<VTf> requested = statement.dy();
            int collectionIndex = -1;
            // One slot per requested column in request order; output column i is filled from slot
            // i.
            mapping = new ColumnMapping(requested.I());
            for (int index = 0; index < requested.I(); index++) {
                VTf column = requested.j(index);
                // The pseudo-column _index is computed rather than fetched: RowNumber marks it and
                // 9 is its data type.
                if ("_index".Equals(column.S())) {
                    mapping.SetColumn(index, ColumnMapping.RowNumber, 9);
                    continue;
                }
                Vzb info = lookup.I(column.S());
                // Columns passing Jm() are fetched directly under their source name, at the next
                // position in selected.
                if (info.Jm()) {
                    VTf source = new VdM(info.Bv(EId.dha));
                    mapping.SetColumn(index, selected.I(), int.Parse(info.Bv(EId.M)));
                    selected.Add(source);
                    continue;
                }
                VTf collection = null;
                // The collection column is selected at most once; its position is kept in
                // collectionIndex and the mapping so later columns reuse it.
                if (collectionIndex == -1) {
                    collection = new VdM(table.n());
                    collectionIndex = selected.I();
                    mapping.SetCollectionIndex(collectionIndex);
                }
                // The path step depends on the table kind: a null step for lists, the column name
                // for user-defined types, 0 for key and 1 for value in maps, and the name parsed
                // as an integer for tuples, so column 2 gives step 2. Map columns with other names
                // get no slot.
                if (table.L() == EIz.List) {
                    mapping.SetField(index, collectionIndex, null, int.Parse(info.Bv(EId.M)));
                } else if (table.L() == EIz.UserDefinedType) {
                    mapping.SetField(index, collectionIndex, column.S(), int.Parse(info.Bv(EId.M)));
                } else if (table.L() == EIz.Map) {
                    if ("key".Equals(column.S())) {
                        mapping.SetMapKey(index, collectionIndex, int.Parse(info.Bv(EId.M)));
                    } else if ("value".Equals(column.S())) {
                        mapping.SetMapValue(index, collectionIndex, int.Parse(info.Bv(EId.M)));
                    }
                } else if (table.L() == EIz.Tuple) {
                    mapping.SetTupleIndex(index, collectionIndex, column.S(), int.Parse(info.Bv(EId.M)));
                }
                // Added after the mapping call, but at the index captured above, since nothing
                // else enters selected in between.
                if (collection != null) {
                    selected.Add(collection);
                }
            }
            // When only direct or _index columns were requested, the collection column is still
            // appended last so AddRows can read it.
            if (collectionIndex == -1) {
                selected.Add(new VdM(table.n()));
                mapping.SetCollectionIndex(selected.I() - 1);
            }
            select.Bu(selected);
            // If no comparison qualifies, BuildCondition returns null and that null is what Bt
            // receives.
            if (statement.dq() != null) {
                CollectionFilterVisitor filter = new CollectionFilterVisitor(columns);
                statement.dq().Ap(filter);
                select.Bt(filter.BuildCondition());
            }
            query.Y(0);
            query.GC(writer.Se(select));
        }
    }
}
