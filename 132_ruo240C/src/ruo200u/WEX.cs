/*
 * Resolves a table's catalog and schema, falling back to the settings' catalog Q and to "dbo" when
 * the table returns null.
 */
namespace ruo200u
{
internal sealed class WEX
	{
		public readonly string T;
		public readonly string Y;
		private WEX(string catalog, string schema) {
			this.T = catalog;
			this.Y = schema;
		}
		internal static WEX i(uiO table, WYY settings) {
			string catalog = table.K() != null ? table.K() : settings.Q;
			string schema = table.u() != null ? table.u() : "dbo";
			WEX result = new WEX(catalog, schema);
			return result;
		}
	}
}
