/*
 * Sends a set of user entries together with a role through a qFi client. qn fills the client slot
 * by slot from the parallel loginname, name, email and notes lists, calls bw with the role, and
 * then writes slot 0's values back as outputs. The callbacks are empty except Ps, which needs the
 * stored context.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace rso200w {
	internal class tyF : vq, tyh {
		private qFi client;
		private ipA context;
		public void qn(ipA input) {
			context = input;
			client = new qFi(this);
			tst.U(input, client);
			if (BW.U()) {
				BW.KF(input, null);
				client.bf("UsePlatformHTTPClient=true");
			}
			tst.AG("loginname", input);
			tst.AS("role", input);
			try {
				int index;
				// There is one pass per loginname entry, and shorter lists fill only their leading
				// slots, so 3 login names with 2 emails leave slot 2 without an email.
				for (index = 0; index < input.hM("loginname"); index++) {
					client.B();
					if (input.hM("loginname") > index) {
						client.T(index, input.Ay("loginname", index));
					}
					if (input.hM("name") > index) {
						client.G(index, input.Ay("name", index));
					}
					if (input.hM("email") > index) {
						client.S(index, input.Ay("email", index));
					}
					if (input.hM("notes") > index) {
						client.MJ(index, input.Ay("notes", index));
					}
				}
				client.bw(input.hy("role"));
			} catch (qFA ex) {
				tst.U(input, client, ex);
				tst.AQ(input, ex);
			}
			// These outputs follow the try, so they also run after a caught qFA unless tst.AQ
			// throws; only slot 0 is reported, and a null email or notes value is written as
			// empty.
			input.AF("name", client.bd(0));
			input.AF("loginname", client.bv(0));
			input.AF("email", client.hZ(0) ?? "");
			input.AF("notes", client.bX(0) ?? "");
			input.AF("role", input.hy("role") ?? "");
			input.AF("Result", "True");
			input.Wz();
			tst.H(input, client);
		}
		public string IE() {
			string result = "";
			return result;
		}
		public void Vj(int code, string description) {
		}
		public void PA(string name, string title, string id, string type, string value) {
		}
		public void W(string name, bool flag, string id, string description, long mask, string owner) {
		}
		public void Ps(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			try {
				accept[0] = tq.G(context, certEncoded, accept[0]);
			} catch (Exception) {
			}
		}
		public void DD(string message) {
		}
		public void P(string name, string loginName, bool isAdmin, bool isDomainGroup, string email, string notes, string id, string sid) {
		}
	}
}
