/*
 * Fills a qFi client, created without a callback, after calling C. Each name entry gets a slot
 * with f; v takes the description and Q takes BW.wk of the permissions value, where those lists
 * reach that index. Then e sends them. A qFA goes to tst.U and tst.AQ, and tst.H runs last.
 */
using System.Security.Cryptography.X509Certificates;

namespace rso200w {
	internal class tyL : vq {
		private qFi client;
		private ipA context;
		public void qn(ipA input) {
			context = input;
			client = new qFi();
			tst.U(input, client);
			if (BW.U()) {
				BW.KF(input, null);
				client.bf("UsePlatformHTTPClient=true");
			}
			tst.AG("name", input);
			try {
				client.C();
				int index;
				for (index = 0; index < input.hM("name"); index++) {
					if (input.hM("name") > index) {
						client.f(index, input.Ay("name", index));
					}
					if (input.hM("description") > index) {
						client.v(index, input.Ay("description", index));
					}
					if (input.hM("permissions") > index) {
						client.Q(index, BW.wk(input.Ay("permissions", index)));
					}
				}
				client.e();
			} catch (qFA ex) {
				tst.U(input, client, ex);
				tst.AQ(input, ex);
			}
			tst.H(input, client);
		}
		public string IE() {
			string result = "";
			return result;
		}
	}
}
