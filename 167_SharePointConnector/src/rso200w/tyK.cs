/*
 * Adds a named folder to a document library, per its success message. qn builds a qFt client,
 * checks library and name through tst.AS, opens the library with C and passes the name to EL. Any
 * exception goes to tst.T and then tst.AQ. tst.w, the result output and the message follow the
 * try, so they also run after a caught failure unless tst.AQ throws.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace rso200w {
	internal class tyK : vq, tye {
		private ipA context;
		public void qn(ipA input) {
			context = input;
			qFt client = new qFt(this);

			tst.L(input, client);
			tst.AS("library", input);
			tst.AS("name", input);
			if (BW.U()) {
				BW.KF(input, null);
				client.Ci("UsePlatformHTTPClient=true");
			}
			try {
				client.C(input.hy("library"));
				string folderName = input.hy("name");
				client.EL(folderName);
			} catch (Exception ex) {
				tst.T(input, client, ex);
				tst.AQ(input, ex);
			}
			tst.w(input, client);
			input.AF("result", "true");
			input.At("Successfully added the folder to document library " +
				input.hy("library"), null);
		}
		public string IE() {
			string result = "";
			return result;
		}
		public void Vt(int code, string description) {
		}
		public void VD(int code, string description) {
		}
		public void g(string name, string title, string id, string author, string created, string modified, string type, bool flag) {
		}
		public void h(string name, string url, string id, long size, string modified, string author) {
		}
		public void DM(int count) {
		}
		public void VE(int code, string description) {
		}
		public void PP(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			try {
				accept[0] = tq.G(context, certEncoded, accept[0]);
			} catch (Exception) {
			}
		}
		public void Dy(string message) {
		}
		public void DF(int count) {
		}
		public void Pt(int direction, long bytesTransferred, int percentDone, byte[] text) {
		}
	}
}
