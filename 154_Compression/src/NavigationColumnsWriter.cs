/*
 * Writes one row per navigation column of the table named by the tablename property, giving its
 * internal column name and referenced table; Generate runs the base ConfigureRequest before this
 * hiding version.
 */
namespace Compression {

	internal class NavigationColumnsWriter : ODataRequestWriter, IRequestPart {
		public string GetSuffix() {
			string logId = "";
			return logId;
		}


		public void Generate(IRequestContext table) {
			base.ConfigureRequest(table);
			this.ConfigureRequest(table);
		}

		public new void ConfigureRequest(IRequestContext table) {
			ColumnInfo[] cols = UriFormatter.getColumns((ServiceContext)Connection, table.getProperty("tablename"));
			for (int i = 0; i < cols.Length; i++) {
				if (StringUtil.parseBool(cols[i].getOtherValue("other:isnavigation"), false)) {
					table.setValue("name", cols[i].getOtherValue("other:internalcolumnname"));
					table.setValue("associatedtable", cols[i].getOtherValue("other:navgationreftable"));
					table.endRow();
				}
			}
		}
	}
}
