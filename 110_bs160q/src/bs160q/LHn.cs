/*
 * Returns the Base64 text of the MD5 digest of the attribute value's UTF-8 bytes; pc is ignored,
 * and the 16-byte digest always encodes to 24 characters.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace bs160q {
	internal class LHn : LBc, Ze {
		public string fx() {
			string tq = "<rsb:info title='[rss:attr | md5hash()]' desc='Computes the MD5 hash of the attribute value.'><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><output desc='The base 64 encoded MD5 hash.'/></rsb:info>";
			return tq;
		}
		public override string sQ(string val, string[] pc) {
			string tohash = val;
			HashAlgorithm la = new MD5CryptoServiceProvider();
			// Encoding.UTF8.GetBytes throws ArgumentNullException when val is null.
			byte[] dops = la.ComputeHash(Encoding.UTF8.GetBytes(tohash));
			string rtf = Convert.ToBase64String(dops);
			return rtf;
		}
	}
}
