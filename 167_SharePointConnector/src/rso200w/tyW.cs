/*
 * Sends a new view for a list through a qFM client. list and name are required; fields, isdefault
 * (default false), query and type (default "HTML") are set before ML runs. After ML succeeds, the
 * outputs are read back from the client's getters. Errors from the setters fall outside the try,
 * so they bypass tst.m and tst.AQ.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace rso200w {
	internal class tyW : vq, tyC {
		private ipA context;
		public void qn(ipA input) {
			context = input;
			qFM client = new qFM(this);
			tst.m(input, client);
			if (BW.U()) {
				BW.KF(input, null);
				client.Ek("UsePlatformHTTPClient=true");
			}
			tst.AS("name", input);
			tst.AS("list", input);
			client.v(input.hy("list"));
			client.Ef(input.hy("name"));
			client.EG(input.hy("fields"));
			client.Ev(BW.FK(input.hy("isdefault"), false));
			client.Er(input.hy("query"));
			client.Ew(tst.H("type", input, "HTML"));
			try {
				client.ML();
				tst.AL(input, client);
				input.AF("result", "true");
				input.AF("viewid", client.J());
				input.AF("name", client.S());
				input.AF("list", client.U());
				input.AF("fields", client.T());
				// Concatenating with an empty string turns e's value into text for the output.
				input.AF("isdefault", client.e() + "");
				input.AF("query", client.r());
				input.AF("type", client.k());
				input.At("Successfully added the view to list " + input.hy("list"), null);
			} catch (Exception ex) {
				tst.m(input, client, ex);
				tst.AQ(input, ex);
			}
		}
		public string IE() {
			string result = "";
			return result;
		}
		public void Vx(int code, string description) {
		}
		public void PV(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			try {
				accept[0] = tq.G(context, certEncoded, accept[0]);
			} catch (Exception) {
			}
		}
		public void DE(string message) {
		}
		public void Pc(string id, string name, string fields, string query, bool isDefault) {
		}
	}
}
