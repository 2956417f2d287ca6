/*
 * Subclass of Wnq whose constructor passes 7 to P instead of the 5 that Wnq's constructor passes;
 * everything else is inherited.
 */
using System.Data.SqlTypes;
using System.Security.Permissions;
using System.IO.Compression;
using System.Net.Mail;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Security.Cryptography;

namespace dds240O {
	internal sealed class Wne : Wnq {
		public Wne()
		{
			this.P(7);
		}
	}
}
