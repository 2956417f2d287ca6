/*
 * Sends an S3 PUT for one item, signed through Caw, in the same steps as the DELETE in CaO. The
 * content bytes from kN.U(item.l()) are produced once in the constructor, so the hash in
 * x-amz-content-sha256 that Caw.m signs covers exactly the bytes written to the body.
 */
using frp220H;
using System;
using System.Net.Security;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Media;
using System.Management;

namespace frp220H
{
	internal sealed class CaY : CaP
	{
		private CaH credentials;
		private CaQ item;
		private byte[] content;
		public override CaN vP()
		{
			return this.item;
		}
		public CaY(CaQ a, CaH c, PH d) : base(d)
		{
			this.item = a;
			this.credentials = c;
			// Stored once, so every vD call hashes and sends the same bytes.
			this.content = kN.U(this.item.l());
		}
		protected internal override void vD()
		{
			GrP connectionProps = TQG.Q();
			SE.I(connectionProps, this.G);
			string host = Caw.E(this.credentials.i, this.credentials.d);
			string key = Cax.k(this.item.a(), this.item.t());
			GiQ url = new GiQ();
			url.Yu("").Yu(host).Yu("/").Yu(key);
			string payloadHash = kN.xr(kN.XF(SE.uk("SHA256", this.content), false));
			string[] timestamps = Caw.a();
			CN request = new CN(connectionProps);
			request.jM(url.ToString());
			request.x("x-amz-s3-version", "2009-02-01");
			bool noToken = kN.YB(this.credentials.g);
			if (!noToken)
			{
				request.x("x-amz-security-token", this.credentials.g);
			}
			Cax.N(request, this.item.k());
			request.x("x-amz-content-sha256", payloadHash);
			request.x("x-amz-date", timestamps[0]);
			request.x("Date", timestamps[1]);
			string authorization = Caw.m("PUT", key, Caw.k(this.credentials.o), this.credentials.V, this.credentials.x, payloadHash, timestamps, request);
			request.z(authorization);
			request.dl("application/octet-stream");
			// jd(true) and jj with status 500 are set only on this PUT, not on the DELETE in CaO.
			request.jd(true);
			request.jj(new int[]
			{
				500
			});
			GY body = new GY(request, true);
			body.V(this.content);
			Cv client = new Cv();
			// Error handling and cleanup match CaO: a dO is rethrown, other failures are rebuilt
			// by Caw.k, and body.j() always runs.
			try
			{
				client.V(body, "PUT");
			}
			catch (dO)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw Caw.k(client.y(), ex);
			}
			finally
			{
				body.j();
			}
		}
	}
}
