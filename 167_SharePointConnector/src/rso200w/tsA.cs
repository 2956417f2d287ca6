/*
 * Runs one library operation that its success message calls checking out a document. qn stores its
 * input in context, builds a qFt client that calls back into this object, splits siteURL, library
 * and remotefile through tst.G and hands the three parts to the client. Of the callbacks only PP
 * does work, and it reads context, so qn sets context before any client call.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace rso200w {
	internal class tsA : vq, tye {
		private ipA context;
		public void qn(ipA input) {
			context = input;
			qFt client = new qFt(this);
			tst.L(input, client);
			if (BW.U()) {
				BW.KF(input, null);
				client.Ci("UsePlatformHTTPClient=true");
			}
			tst.AS("library", input);
			tsq location = tst.G(input.hy("siteURL"), input.hy("library"),
				input.hy("remotefile"));
			// If EY, C or EU throws, the result output and success message are skipped and tst.AQ
			// receives the exception.
			try {
				client.EY(location.d);
				client.C(location.A);
				client.EU(location.i);
				input.AF("result", "true");
				input.At("Successfully check outs the document from document library " +
					input.hy("library"), null);
			} catch (Exception ex) {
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
