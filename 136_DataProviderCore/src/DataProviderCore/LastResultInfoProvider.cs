/*
 * Reports the current command of the connection as a table: its columns come from that command,
 * and its rows from the current link's last result info. Both methods cast b down to a provider
 * connection core, so any other kind of argument throws on the cast.
 */
namespace DataProviderCore {
	internal sealed class LastResultInfoProvider : ResourceProviderBase {
		/// <summary>
		/// Constructor.
		/// </summary>
		public LastResultInfoProvider() : base("sys_lastresultinfo") {
		}

		public override void InitializeColumns() {
		}

		public override ColumnInfo[] GetColumns(ConnectionWarning b) {
			ProviderConnectionCore core = (ProviderConnectionCore)((ExcelServicesConnection)b).GetCore();
			ItemList<ColumnInfo> cols = core.GetCurrentCommand().GetColumns();
			return cols.ToArray();
		}

		public override ItemList<XmlNodeBuilder> LoadLastResult(ConnectionWarning b, QueryDescriptor d, ParameterSet g) {
			ProviderConnectionCore core = (ProviderConnectionCore)((ExcelServicesConnection)b).GetCore();
			ExecutingLink ec = core.GetCurrentLink();
			ItemList<XmlNodeBuilder> resultRows = ec.GetLastResultInfo();
			ItemList<XmlNodeBuilder> rows;
			// A null result becomes an empty list, so callers never receive null.
			if (resultRows == null) {
				rows = new ItemList<XmlNodeBuilder>();
			} else {
				rows = resultRows;
			}
			return rows;
		}
	}
}
