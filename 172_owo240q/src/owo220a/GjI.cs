/*
 * Reads a JSON query response and keeps the success flag, code, message and getResultUrl value as
 * each matching element closes. When the outermost element closes, a failed response becomes an
 * error stored in H, and only then does the base parser see the event. GjY reads the kept result
 * URL through e().
 */
using System;

using owo220p;

namespace owo220a {
	class GjI : GR {

		private string success = null;
		private string code = null;
		private string message = null;
		private string resultUrl = null;

		public GjI(VTd context) : base(context) { }

		public override void V(string name) {
			int errorCode = 0;
			string path = null;
			int depth;
			bool succeeded;

			if (!J.B()) {
				path = y.ToString();

				if (path.Equals("/json/success")) {
					success = C;

				} else if (path.Equals("/json/code")) {
					this.code = C;
					try {
						errorCode = IF.z(this.code, 0);
						// Code 2003 is stored as "404", so any error built later from this.code
						// carries "404" rather than the server's number.
						if (2003 == errorCode) {
							this.code = "404";
						}
					} catch (Ad) { }

				} else if (path.Equals("/json/message")) {
					message = C;

				} else if (path.Equals("/json/data/getResultUrl")) {
					this.resultUrl = C;
				}
			}

			// Depth 0 means the element just closed is the outermost one. A missing success value
			// defaults to true, so only an explicit false leads to an error.
			depth = ain.x() - 1;
			if (0 == depth) {
				succeeded = IF.UU(this.success, true);
				if (!succeeded) {
					if (!IF.Uq(this.code)) {
						try {
							errorCode = IF.z(this.code, 0);
						} catch (Ad) { }
					}
					// Authentication failures are reported as AW; all other failures reach the base
					// class as Ad.
					if ((errorCode == 390110) || (errorCode == 390111) || (errorCode == 390113) || (errorCode == 390114) || (errorCode == 390115) || (errorCode == 390112)) {
						this.H = new AW(this.code, this.message);
					} else {
						this.H = new Ad(IF.Uq(this.code) ? "CoreException" : this.code, IF.sf("[{0}] {1}", this.code, this.message));
					}
				}
			}

			base.V(name);
		}

		public string e() {
			string url = this.resultUrl;
			return url;
		}
	}
}
