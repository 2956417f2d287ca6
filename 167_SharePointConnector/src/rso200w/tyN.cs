/*
 * Sends a local file into a document library, per its success message. qn opens the library first,
 * and a failure there is wrapped in Be and thrown rather than reported through tst.AQ. The file
 * input is then required, and the name falls back to what file.service's ut derives from the local
 * path. After that, f and then L with the name and comment send the file.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.IO;

namespace rso200w {
	internal class tyN : vq, tye {
		private ipA context;
		public void qn(ipA input) {
			context=input;
			qFt client = new qFt(this);
			tst.L(input, client);
			tst.AS("library", input);
			if (BW.U()) {
				BW.KF(input, null);
				client.Ci("UsePlatformHTTPClient=true");
			}
			try {
				client.C(input.hy("library"));
			} catch (Exception ex) {
				tst.T(input, client, ex);
				throw new Be(ex);
			}
			string localFile = input.hy("file");
			string name = input.hy("name");
			string comment = tst.H("comment", input, "");
			if (BW.wy(localFile)) {
				throw tLG.H("SharePoint Exception", "The local filename is invalid.");
			}
			if (BW.wy(name)) {
				// Only an IOException from ut is wrapped in Be; other exceptions pass through
				// unchanged.
				iMG fileService = (iMG)input.hK("file.service");
				try {
					name = fileService.ut(localFile);
				} catch (IOException ioEx) {
					throw new Be(ioEx);
				}
			}
			try {
				client.f(localFile);
				client.L(name, comment);
				// tst.w and the outputs sit inside the try, so they are skipped when f or L
				// throws, and tst.T and tst.AQ run instead.
				tst.w(input, client);
				input.AF("result", "true");
				input.At("Successfully added the document to document library " +
					input.hy("library"), null);
			} catch (Exception ex) {
				tst.T(input, client, ex);
				tst.AQ(input, ex);
			}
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
