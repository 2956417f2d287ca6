/*
 * Hashes the UTF-8 bytes of the attribute value with SHA-1 and by default returns the 20-byte
 * digest as base64, which is 28 characters.
 */
using System;
using System.Data;
using System.Text;
using System.Security.Cryptography;

namespace dorvaTor {
  class UFy : Unr, Al {
    public string YB() {
      return @"<rsb:info title='[rss:attr | sha1hash([converttobase64])]' desc='Computes the SHA-1 hash of the attribute value.'><input name='encodetobase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' values='true, false' def='true' /><ns prefix=Miscellaneous    name=http://formatters.example/misc /><output desc='The base 64 encoded SHA1 hash.'/></rsb:info>";
    }
    
    public override string Ge(string input, string[] parameters) {
      string ret = input;
      HashAlgorithm encoder = new SHA1CryptoServiceProvider();
      byte[] hash = encoder.ComputeHash(Encoding.UTF8.GetBytes(ret));
      // Only a first parameter for which Uni.l(parameters[0], true) is false switches to the
      // Uni.xD and Uni.lu path; a missing parameter keeps base64.
      if ((parameters.Length > 0) && !Uni.l(parameters[0], true)) {
        return Uni.lu(Uni.xD(hash, true));
      } else {
        return Convert.ToBase64String(hash);
      }
    }
  }
}
