/*
 * Passes a fixed table of per-ColumnKind values to a ColumnSink, leaving out any kinds the caller
 * excludes; the static constructor registers one value, for eEntity.
 */
namespace Compression
{
	internal class ColumnTypeOverrides
	{
		private static LookupTable<ColumnKind, object> defaults;

		static ColumnTypeOverrides()
		{
			defaults = new LookupTable<ColumnKind, object>();
			defaults.T(ColumnKind.eEntity, new string[] { "ColumnType=other:odatacolumntype" });
		}

		private static void Apply(ColumnSink sink, LookupTable<ColumnKind, object> values)
		{
			KeyEnumerator keys = StringUtil.Hu<ColumnKind, object>(values);
			while (keys.SO())
			{
				ColumnKind kind = (ColumnKind)keys.MZ();
				sink.a(kind, values.X(kind));
			}
		}

		public static void ApplyOverrides(ColumnSink sink, ColumnKind[] excluded)
		{
			// Exclusions act on what Clone returns rather than on defaults itself; Apply then
			// walks that table.
			LookupTable<ColumnKind, object> values = (LookupTable<ColumnKind, object>)defaults.Clone();
			foreach (ColumnKind kind in excluded)
			{
				if (values.ContainsKey(kind))
				{
					values.P(kind);
				}
			}
			Apply(sink, values);
		}
	}
}
