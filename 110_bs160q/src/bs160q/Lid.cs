/*
 * Hashes the UTF-8 bytes of the attribute value with SHA-1 and returns Base64 text by default. The
 * other branch is taken when a first parameter is present and LBL.z on it, with true as fallback,
 * gives false. In that case the digest goes through LBL.xC and LBL.BK instead.
 */
namespace bs160q 
{ 
  using System;
  using System.Data;
  using System.Security.Cryptography;
  internal class Lid : LBc, Ze
  {
    public String fx() {
      string val = "<rsb:info title='[rss:attr | sha1hash([converttobase64])]' desc='Computes the SHA-1 hash of the attribute value.'>" +
                   "<input name='encodetobase64' desc='The optional boolean value that specifies whether " +
                   "to convert the result into a base 64 encoded string. Default is true.' values='true, false' def='true' /><ns prefix=Miscellaneous    " +
                   "name=http://www.melmetro.com/formatters/misc />" +
                   "<output desc='The base 64 encoded SHA1 hash.'/></rsb:info>";
      return val;
    }

    public override String sQ(String attr, String[] parms)
    {
        String encoded = attr;

        HashAlgorithm algorithm = new SHA1CryptoServiceProvider();
        // SHA-1 gives 20 bytes, which Base64 encodes as 28 characters.
        Byte[] val = algorithm.ComputeHash(System.Text.UTF8Encoding.UTF8.GetBytes(encoded));

        String retVal;
        // With no parameter the Base64 branch is taken.
        if(parms.Length > 0 && !LBL.z(parms[0], true))
        {
          retVal = LBL.BK(LBL.xC(val, true)); 
        }
        else
        {
          retVal = Convert.ToBase64String(val);
        }
       
       return retVal;
    }
    
  }
}
