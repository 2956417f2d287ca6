using System;
using System.Text;
using System.Security.Cryptography;

namespace rjo150g {

 /// <summary>
 /// Returns the Base64 text of the MD5 hash of the UTF-8 bytes of the attribute value.
 /// </summary>
 internal class Xuu : Xon, jr {
  
  /**
   * melmetro function metadata.
   */
  public string xM() {
   string info = "<rsb:info title='[rss:attr | md5hash()]'"
   + " desc='Computes the MD5 hash of the attribute value.'>"

   + "<ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc />"

   + "<output desc='The base 64 encoded MD5 hash.'/>"

   + "</rsb:info>";
   return info;
  }

  /**
   * Formatter method.
   *
   * @param attrValue original value which needs to be formatted
   * @param paramValue an array of all the passed in parameters
   * @return formatted value
   */
  public override string Lh(string attrValue, string[] paramValue) {
   // Let's just compute an MD5 hash of the attribute value.
   string input = attrValue;

   // A new provider is made on every call, so no hashing state is shared between calls.
   HashAlgorithm hashAlgorithm  = new MD5CryptoServiceProvider();

   // We need to convert the attribute value to bytes.
   Byte[] bytes = hashAlgorithm.ComputeHash(UTF8Encoding.UTF8.GetBytes(input));

   // Let's Base64 encode the hash.
   string hash = Convert.ToBase64String(bytes);
   // MD5 gives 16 bytes, so the result is always 24 Base64 characters, ending in "==".
   return hash;
  }
 }
}
