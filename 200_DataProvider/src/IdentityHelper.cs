/*
 * Builds an id string from the clock and hash codes, and completes a user value that lacks '@'
 * with text derived from a reply-to value.
 */
using System;
using DataProvider;

namespace DataProvider {
  internal sealed class IdentityHelper {
    public static string GenerateId(ByteConstants o, int key_length) {
      // Mixes the time in milliseconds with two hash codes, one from a fresh object, so ids made
      // in the same millisecond can still differ.
      long copy=IoUtil.UtcNowMillis() + o.GetHashCode() + new object().GetHashCode();
      byte[] saltedHashBytes=StringHelper.wr(o.GetHashCode().ToString() + copy);
      var hashHex = StringHelper.rG(StringHelper.q(8, StringHelper.q(key_length, saltedHashBytes)));
      return hashHex;
    }

    public static string NormalizeAddress(string userEmail, string replyTo) {
      string s;
      // Angle brackets are only looked at when '<' is not the first character of replyTo.
      if (replyTo.IndexOf("<", StringComparison.Ordinal)>0) {
        int b=replyTo.IndexOf("<", StringComparison.Ordinal)+1;
        if (b>0) {
          int e=replyTo.IndexOf(">", b, StringComparison.Ordinal);
				  if (e>b) {
					  replyTo=StringHelper.yN(replyTo, b, e);
				  }
				  else {
					  replyTo=StringHelper.ss(replyTo, b);
				  }
        }
      }
      
      if (userEmail.IndexOf("@", StringComparison.Ordinal)<0) {
        int at=replyTo.IndexOf("@", StringComparison.Ordinal);
        if (at>0) {
          replyTo=StringHelper.ss(replyTo, at);
        }
        else {
          // Example: user 'name' with reply-to 'host' (no '@') turns into '@host', which is
          // appended to give 'name@host'.
          replyTo="@" + replyTo;
        }
        if (userEmail.IndexOf(replyTo, StringComparison.Ordinal)<0) {
          userEmail+=replyTo;
        }
      }
      s=userEmail;
      return s;
    }
  }
}
