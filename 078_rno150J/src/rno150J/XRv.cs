/*
 * Downloads one attachment from QuickBooks into a local folder. ht queries Attachable by
 * AttachmentId with a JSON GET and lets XYM parse the reply, with this object registered through
 * yoQc.X. hV is what fills fileName and downloadUri, and the download after yoQc.c depends on
 * those fields already being set, since they otherwise stay empty. The bytes are written to
 * DownloadFolder plus the bare file name.
 */
using System;
using System.IO;
using EvdeFen.Remote.SDK;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.ServiceProcess;
using EvdeFen.Remote.SDK.Util;

namespace rno150J
{
	class XRv : XRU, vb, YU
	{
		private string fileName = "";
		private string downloadUri = "";

		public void ht(XqY J) {
			d = J;
			this.K(true);

			string text = "https://quickbooks.api.intuit.com";
			if ((!XUG.DB(d.Bg("usesandbox")) && XUG.Ce(d.Bg("usesandbox"), false)))
			{
				text = "https://sandbox-quickbooks.api.intuit.com";
			}
			string text2 = d.Bg("realmid");
			string arg = d.Bg("AttachmentId");
			string text3 = d.Bg("DownloadFolder");
			string baseURL = text + "/v3/company/" + text2;
			XCW be = d.Bn();
			XYH xYH = new XYH(be);
			// Single quotes in AttachmentId are prefixed with a backslash so they cannot end the
			// quoted literal; a null id becomes empty.
			string text4 = XUG.DJ("SELECT * FROM Attachable" + " WHERE Id = '" + (arg ?? "").Replace("'", "\\'") + "'");
			text4 = text4.Replace("*", "%2A");
			text4 = text4.Replace("%3d", "%3D");
			string text5 = baseURL + "/query?query=" + text4;
			string text6 = XYF.K(this.o, "GET", text5);
			xYH.u("Authorization", text6);
			xYH.T("application/json");
			string s = xYH.b(text5);
			XYM yoQc = new XYM(J);
			yoQc.X(this);
			yoQc.D(false);
			yoQc.cft = true;
			yoQc.S("json");
			yoQc.c(s, "/json/QueryResponse/Attachable");
			xYH = new XYH(be);
			xYH.b(this.downloadUri);
			string localName = Path.GetFileName(this.fileName ?? "");
			// The folder and file name are joined by plain concatenation, so DownloadFolder needs
			// its own trailing separator, e.g. C:\out\ plus a.pdf.
			XUG.b(d, xYH.N(), text3 + localName);
			d.nh("FileName", localName);
			J.BL();
		}

		public string ea()
		{
			string result = null;
			return result;
		}

		public void hV(XqY J)
		{
			XCW be = J.Be();
			this.fileName = be.LP("FileName");
			this.downloadUri = be.LP("TempDownloadUri");
		}
	}
}
