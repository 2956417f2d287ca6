/*
 * Base for S3 operations: it keeps the connection for subclasses, runs Execute when xg is called,
 * and returns null from v.
 */
using System.Security.Cryptography;
namespace frp230P {
	internal abstract class S3Operation : TfW, TZ {
		protected internal Ha Connection;
		public abstract void Execute();
		protected internal S3Operation(Ha connection) {
			Connection = connection;
		}
		public string v() {
			string result;
			result = null;
			return result;
		}
		public void xg(xoT context) {
			this.Execute();
		}
	}
}
