/*
 * Command helper over a pKm connection whose ms creates each DbParameter as a SQLiteParameter with
 * the given name and DbType.
 */
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
namespace nortedex {
	internal sealed class pKj : pKl {
		public pKj(pKm c) : base (c) {
		}
		protected override DbParameter ms(string name, System.Data.DbType dbType) {
			DbParameter parameter = new SQLiteParameter(name, dbType);
			return parameter;
		}
	}
}
