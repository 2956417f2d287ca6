/*
 * Sends an S3 DELETE for one item, signed through Caw. The URL is the host from Caw.E, a slash and
 * the key from Cax.k. The body is empty, and its hash goes in x-amz-content-sha256. Every header
 * is set before Caw.m because the signature covers only the headers present at that moment. The
 * Authorization value is added afterwards.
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
	internal sealed class CaO : Cab
	{
		private CaH credentials;
		private CaM item;
		public override CaN vP()
		{
			return this.item;
		}
		public CaO(CaM a, CaH c, PH d) : base(d)
		{
			this.item = a;
			this.credentials = c;
		}
		public override void vK()
		{
			GrP connectionProps = TQG.Q();
			SE.I(connectionProps, this.b);
			string host = Caw.E(this.credentials.i, this.credentials.d);
			string key = Cax.k(this.item.Q(), this.item.j());
			GiQ url = new GiQ();
			url.Yu("").Yu(host).Yu("/").Yu(key);
			byte[] emptyBody = new byte[0];
			string payloadHash = kN.xr(kN.XF(SE.uk("SHA256", emptyBody), false));
			string[] timestamps = Caw.a();
			CN request = new CN(connectionProps);
			request.jM(url.ToString());
			request.x("x-amz-s3-version", "2009-02-01");
			// When present, g is signed along with the other headers because Caw.m runs later.
			bool noToken = kN.YB(this.credentials.g);
			if (!noToken)
			{
				request.x("x-amz-security-token", this.credentials.g);
			}
			Cax.N(request, this.item.s());
			request.x("x-amz-content-sha256", payloadHash);
			request.x("x-amz-date", timestamps[0]);
			request.x("Date", timestamps[1]);
			string authorization = Caw.m("DELETE", key, Caw.k(this.credentials.o), this.credentials.V, this.credentials.x, payloadHash, timestamps, request);
			request.z(authorization);
			request.dl("application/octet-stream");
			GY body = new GY(request, true);
			body.V(emptyBody);
			Cv client = new Cv();
			// A dO passes through unchanged. Any other failure is rebuilt by Caw.k from
			// client.y(), and body.j() runs on every path.
			try
			{
				client.V(body, "DELETE");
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
