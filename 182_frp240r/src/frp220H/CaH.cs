/*
 * Plain settings holder; the S3 requests here use d as the bucket, o as the region name, x as the
 * access key, V as the secret key and g as the session token.
 */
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
	internal class CaH
	{
		public string d;
		public string o;
		public string x;
		public string V;
		public string g;
		/// <summary>
		/// When true, which is the default, Caw.E builds a virtual-hosted host name.
		/// </summary>
		public bool i = true;
	}
}
