/*
 * Attaches a file to a list item through a qFq client, then builds the new attachment's URL from
 * the SOAP reply. qn writes the client's HttpCookies value back as an option when it is present.
 * It then passes the list, item id and file, with null inputs replaced by empty text. A caught qFA
 * goes to tst.L and tst.AQ. The URL and success flag go to context, which is the input object
 * itself.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace rso200w {
	internal class tyU : vq, typ {
		private ipA context;
		public void qn(ipA input) {
			context = input;
			qFq client = new qFq(this);
			tst.T(input, client);
			if (BW.U()) {
				BW.KF(input, null);
				client.gk("UsePlatformHTTPClient=true");
			}
			string cookies = client.gk("HttpCookies");
			if (!BW.wy(cookies)) {
				client.gk("HttpCookies=" + cookies);
			}
			string list = input.hy("list") == null ? "" : input.hy("list");
			string itemId = input.hy("itemid") == null ? "" : input.hy("itemid");
			// Backslashes become forward slashes, so "dir\a.txt" is sent as "dir/a.txt".
			String file = input.hy("file") == null ? "" : input.hy("file").Replace("\\", "/");
			try {
				client.a(list);
				client.C(itemId, file);
			} catch (qFA ex) {
				tst.L(input, client, ex);
				tst.AQ(input, ex);
			}
			tst.G(input, client);
			try {
				qFF parser = new qFF();
				parser.uL(client.gk("SOAPResponse"));
				parser.uB("/soap:Envelope/soap:Body/AddAttachmentResponse/AddAttachmentResult/");
				String siteUrl = input.hy("siteurl");
				if (BW.wy(siteUrl)) {
					throw tLG.H("SharePoint Exception", "URL is null or empty.");
				}
				siteUrl = siteUrl.EndsWith("/") ? siteUrl : siteUrl + "/";
				context.AF("url", siteUrl + parser.k());
				context.AF("success", "True");
				context.Wz();
			} catch (Exception ex) {
				tst.L(input, client, ex);
				throw tLG.H("SharePoint Exception", 
					"The new attachment URL could not be retrieved: {0}", ex.Message);
			}
		}
		public string IE() {
			string result = J();
			return result;
		}
		protected internal virtual string J() {
			string result = "";
			return result;
		}
		protected internal virtual string O() {
			string result = "";
			return result;
		}
		public void Dh(string message) {
		}
		public void VF(int code, string description) {
		}
		public void PF(int index, string name, string value, string url) {
		}
		public void Pg(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			try {
				accept[0] = tq.G(context, certEncoded, accept[0]);
			} catch (Exception) {
			}
		}
		public void DW(string message) {
		}
	}
}
