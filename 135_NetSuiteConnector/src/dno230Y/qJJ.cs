/*
 * Assembles outgoing request data and dispatches it: FE fills the collection from req.yB() via
 * wn.NN, adds the stored key/value entries and the connection id, then passes it to qmf.L with the
 * configured callback, adapter, interceptor and limit. The setters only store values, so they must
 * run before FE to take effect.
 */
using System.Web;
using System.Security.Cryptography;
namespace dno230Y {
	internal class qJJ : Vc {
			#region Fields

			private Vc callback = null;
			private Aey adapter = null;
			private qJK interceptor = null;
			private string connectionId = "";
			private int limit = 5;
			private AXI<qJJ.Entry> entries = new AXI<qJJ.Entry>();

			#endregion Fields

			public void FE(hKf req) {
				// djv is static, so this lock serializes the wn.NN step across every qJJ instance;
				// the rest of FE runs unlocked.
				object thisLock = djv;
				qeR hc = req.yB();
				bool lockTaken = false;
				try {
					System.Threading.Monitor.Enter(thisLock, ref lockTaken);
					wn.NN(req.yP(), hc, true);
				} finally {
					if(lockTaken) {
						System.Threading.Monitor.Exit(thisLock);
					}
				}
				// Entries are applied in the order r added them; r never checks for duplicates, so
				// a repeated key reaches PQ twice.
				foreach(qJJ.Entry de in entries) {
					hc.PQ(de.Key, de.Value);
				}
				hc.PP("connectionid", this.connectionId);
				qmf.L(callback, req, hc, adapter, 0, false, this.interceptor, limit, (uo)req.jU("connection"));
			}

			public void X(string connectionId) {
				this.connectionId = connectionId;
			}

			public void I(Vc callback) {
				this.callback = callback;
			}
			public void g(Aey adapter) {
				this.adapter = adapter;
			}

			public void a(qJK interceptor) {
				this.interceptor = interceptor;
			}

			public void v(int limit) {
				this.limit = limit;
			}

			public void r(string key, string value) {
				entries.Add(new qJJ.Entry(key, value));
			}

			/// <summary>
			/// Always returns an empty string.
			/// </summary>
			public string GD() {
				string output = "";
				return output;
			}

			internal sealed class Entry {
				#region Fields

				public string Key;
				public string Value;

				#endregion Fields

				public Entry(string key, string value) {
					Key = key;
					Value = value;
				}

			}

			internal static object djv = new object();

	}

}
