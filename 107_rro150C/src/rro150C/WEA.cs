/*
 * Computes a SHA-1 hash of the attribute value's UTF-8 bytes and returns it as Base64 by default.
 * When a first argument is given and WIS.T rejects it, the raw hash goes through WIS.IK and then
 * WIS.ds instead. jD returns the fixed descriptor markup for this formatter.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;

namespace rro150C {
  internal class WEA : WIN, Yx {
    public String jD() {
      string info = "<rsb:info title='[rss:attr | sha1hash([converttobase64])]' desc='Computes the SHA-1 hash of the attribute value.'><input name='encodetobase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' values='true, false' def='true' /><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><output desc='The base 64 encoded SHA1 hash.'/></rsb:info>";
      return info;
    }

    public override String OB(String value, String[] args) {
      String text = value;

      HashAlgorithm sha1 = new SHA1CryptoServiceProvider();
      byte[] hash = sha1.ComputeHash(System.Text.Encoding.UTF8.GetBytes(text));
      // An empty argument list takes the Base64 branch, where the 20-byte SHA-1 digest becomes a
      // 28-character string.
      if (args.Length <= 0 || WIS.T(args[0], true)) {
        return Convert.ToBase64String(hash);
      } else {
        return WIS.ds(WIS.IK(hash, true));
      }
    }
  }
}
