/*
 * Connection for System.Data.SQLite: JE opens a SQLiteConnection on the string from l() with
 * ParseViaFramework on, then calls sE(1), and sG wraps this connection in a pKj.
 */
using System.Data.Common;
using System.Data.SQLite;
using MelmeTro;
namespace nortedex {
	internal sealed class pKI : pKq {
		public override pKy sG() {
			pKy connection = new pKj(this);
			return connection;
		}
		public override void JE() {
			this.B = new SQLiteConnection();
			((SQLiteConnection)this.B).ParseViaFramework = true;
			this.B.ConnectionString = this.l();
			this.B.Open();
			sE(1);
		}
	}
}
