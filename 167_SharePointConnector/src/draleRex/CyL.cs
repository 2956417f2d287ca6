/*
 * Adds an attachment to a SharePoint list item and reports the attachment URL. An iyU component is
 * created with this object as its handler and is configured through Cyx.H. The list, item id and
 * file are then sent. The SOAP response is read at the AddAttachmentResult path and joined to the
 * siteurl input. Failures in either stage go through Cyx.g before being rethrown. Of the handler
 * methods, only the certificate callback has a body.
 */
using System;
using System.Web;
using rsb;
using rsbb;
using System.Management;
using beta;
using rsb0;
using rso2;
namespace draleRex
{
	internal class CyL : Rt, CyK
	{
		private RSM context;

		public void a(RSM context)
		{
			this.context = context;
			iyU component = new iyU(this);
			Cyx.H(context, component);
			// When LE.w() holds, the component is also told to use the platform HTTP client.
			if (LE.w())
			{
				LE.Aw(context, null);
				component.HL("UsePlatformHTTPClient=true");
			}
			// The HttpCookies value read from the component is written back as a "name=value"
			// setting, depending on the LE.yp check.
			string cookies = component.HL("HttpCookies");
			if (!LE.yp(cookies))
			{
				component.HL("HttpCookies=" + cookies);
			}
			// Missing inputs become empty strings rather than null. In file, backslashes become
			// forward slashes, so a\b.txt is sent as a/b.txt.
			string list = context.cQ("list") == null ? "" : context.cQ("list");
			string itemId = context.cQ("itemid") == null ? "" : context.cQ("itemid");
			string file = context.cQ("file") == null ? "" : context.cQ("file").Replace("\\", "/");
			try
			{
				component.r(list);
				component.J(itemId, file);
			}
			catch (iyK ex)
			{
				Cyx.g(context, component, ex);
				throw new LK(ex);
			}
			// Reached only after both r and J complete without throwing.
			Cyx.X(context, component);
			try
			{
				iyS parser = new iyS();
				parser.C(component.HL("SOAPResponse"));
				parser.u("/soap:Envelope/soap:Body/AddAttachmentResponse/AddAttachmentResult/");
				string siteUrl = context.cQ("siteurl");
				if (LE.yp(siteUrl))
				{
					throw Cxt.d("SharePoint Exception", "URL is null or empty.", new object[0]);
				}
				// A trailing slash is added when absent, so "/sites/a" plus a result of "Lists/x"
				// gives "/sites/a/Lists/x".
				siteUrl = siteUrl.EndsWith("/") ? siteUrl : siteUrl + "/";
				this.context.KG("url", siteUrl + parser.PS());
				this.context.KG("success", "True");
				this.context.ja();
			}
			catch (Exception ex)
			{
				Cyx.g(context, component, ex);
				throw Cxt.d("SharePoint Exception", "The new attachment URL could not be retrieved: {0}", new object[] { ex.Message });
			}
		}

		public string y()
		{
			return l();
		}

		protected internal virtual string l()
		{
			return "<rsb:info desc='Add an attachment to a SharePoint list item.'>"
				+ Kn.k(Cyx.ctr)
				+ Cyx.O
				+ Cyx.N
				+ "<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=file          desc='The path of the local file to be added.'/><input name=itemid        desc='The id of the item in the list to list attachments for.' required='true' /><output name=url          desc='The url of the attachment.'/><output name=result       desc='Whether or not the request succeeded.'/></rsb:info>";
		}

		protected internal virtual string Y()
		{
			return "";
		}

		public void DO(string message)
		{
		}

		public void yc(int code, string description)
		{
		}

		public void Wc(int code, string name, string value, string detail)
		{
		}

		/// <summary>
		/// Replaces accept[0] with the result of CP.T. If CP.T throws, accept[0] keeps the value it
		/// came in with.
		/// </summary>
		public void a(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			try
			{
				accept[0] = CP.T(context, certEncoded, accept[0]);
			}
			catch (Exception)
			{
			}
		}

		public void DL(string message)
		{
		}

		public CyL()
		{
		}
	}
}
