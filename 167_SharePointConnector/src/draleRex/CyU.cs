/*
 * Uploads a local file into a SharePoint document library. An iyV component is built with this
 * object as handler, configured through Cyx.b and pointed at the library. The file input is then
 * checked. When no name is given, one is derived from the file through the file.service object.
 * The file, name and comment are then sent, and on success result is set to "true" with a message.
 * Failures while setting the library or uploading go through Cyx.t and are wrapped in LK.
 */
using System;
using System.Web;
using System.IO;
using rsb;
using rsbb;
using System.Management;
using beta;
using rsb0;
using rso2;
namespace draleRex
{
	internal class CyU : Rt, CyV
	{
		private RSM context;

		public void a(RSM context)
		{
			this.context = context;
			iyV component = new iyV(this);
			Cyx.b(context, component);
			// When LE.w() holds, the component is switched to the platform HTTP client before the
			// library is set.
			if (LE.w())
			{
				LE.Aw(context, null);
				component.kg("UsePlatformHTTPClient=true");
			}
			try
			{
				component.t(context.cQ("library"));
			}
			catch (Exception ex)
			{
				Cyx.t(context, component, ex);
				throw new LK(ex);
			}
			string file = context.cQ("file");
			string name = context.cQ("name");
			string comment = context.cQ("comment");
			// This check runs after the library is set but before any upload, and it fails with a
			// SharePoint Exception instead of reaching the component.
			if (LE.yp(file))
			{
				throw Cxt.d("SharePoint Exception", "The local filename is invalid.", new object[0]);
			}
			if (LE.yp(name))
			{
				// The missing name comes from cB applied to the file input. Only an IOException is
				// wrapped in LK here; other exceptions pass through unchanged.
				RDE fileService = (RDE)context.jL("file.service");
				try
				{
					name = fileService.cB(file);
				}
				catch (IOException ex)
				{
					throw new LK(ex);
				}
			}
			// Cyx.r is inside this try, so an exception from it also goes through Cyx.t before
			// being wrapped.
			try
			{
				component.r(file);
				component.N(name, comment);
				Cyx.r(context, component);
				context.KG("result", "true");
				context.KD("Successfully added the document to document library " + context.cQ("library"), null);
			}
			catch (Exception ex)
			{
				Cyx.t(context, component, ex);
				throw new LK(ex);
			}
		}

		public string y()
		{
			return "<rsb:info description='Adds a document to the specified document library.' >"
				+ Kn.k(Cyx.ctr)
				+ Cyx.O
				+ Cyx.E
				+ "<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=file           desc='The path of the file to be added.' req='true'/><input name=name           desc='The name assigned to the new file.' /><input name=comment           desc='The comment of the new file.' default=''/><output name=result        desc='Boolean value indicating whether the operation was successful.' /></rsb:info>";
		}

		public void yj(int code, string description)
		{
		}

		public void yM(int code, string description)
		{
		}

		public void B(string name, string url, string title, string created, string modified, string author, string version, bool flag)
		{
		}

		public void I(string name, string url, string contentType, long size, string created, string modified)
		{
		}

		public void DK(int direction)
		{
		}

		public void yU(int code, string description)
		{
		}

		/// <summary>
		/// Replaces accept[0] with the result of CP.T. Any exception leaves the incoming accept[0]
		/// value unchanged.
		/// </summary>
		public void P(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			try
			{
				accept[0] = CP.T(context, certEncoded, accept[0]);
			}
			catch (Exception)
			{
			}
		}

		public void Df(string message)
		{
		}

		public void Dy(int direction)
		{
		}

		public void Wj(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
		}

		public CyU()
		{
		}
	}
}
