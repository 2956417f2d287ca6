using EvdeFen.Sql;

namespace mivavik170B {
	/// <summary>
	/// Provides functionality to execute "find" type of mongodb shell commands containing
	/// a JSON query and projection.
	/// </summary>
	internal sealed class gDs : gwC {
		protected internal gDs(gHw connection, string tableName, gDM command) : base(connection, tableName) {
		}
		/// <summary>
		/// Not supported; returns no columns.
		/// </summary>
		protected internal override ColumnInfo[] fI(string tableName, string collectionName){
			ColumnInfo[] columns = new ColumnInfo[0];
			return columns;
		}
		/// <summary>
		/// Returns the metadata of a result set obtained through a find shell command query.
		/// </summary>
		protected internal override ColumnInfo[] fp(string tableName, object command){
			gDI findCommand;
			gwC manager;

			bool flag = command is gDI;
			ColumnInfo[] columns;
			if (!flag){
				columns = new ColumnInfo[0];
			} else{
				findCommand = (gDI)command;

				// More than one collection part chooses gLw instead of gwJ.
				flag = findCommand.y().C() <= 1;
				if (!flag){
					manager = new gLw(G, bpk);
				} else{
					manager = new gwJ(G, bpk);
				}

				flag = j == null;
				if (!flag){
					manager.T(j);
				}

				// The collection parts are joined with g.bpw.
				string collectionName = VD.vF(g.bpw, findCommand.y().J(typeof (string)));

				columns = manager.fI(tableName, collectionName);
			}

			return columns;
		}
	}
}
