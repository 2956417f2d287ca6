/*
 * Keeps only those base-filtered columns whose name satisfies StringHelper.bJ against "uniqid", in
 * their original order. DefaultColumnFilter adds nothing to this behaviour.
 */
namespace App.Buffers {
	internal class ColumnFilter : YXk {
		public override ResultList2<Record> FilterColumns(global::RequestContext request, ServiceContext context) {
			ResultList2<Record> columns = base.FilterColumns(request, context);
			ResultList2<Record> filtered = new ResultList2<Record>();
			using (RecordEnumerator<Record> items = columns.m()) {
				while (items.MoveNext()) {
					Record column = items.get_Current();
					if (StringHelper.bJ(column.m(), "uniqid", true)) {
						filtered.Add(column);
					}
				}
			}
			return filtered;
		}
	}

	internal class DefaultColumnFilter : ColumnFilter {
	}
}
