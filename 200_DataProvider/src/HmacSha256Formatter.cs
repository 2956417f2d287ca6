/*
 * Fixes the shared HMAC routine to SHA-256. Apply passes HmacAlgorithm.Sha256 to ComputeHmac,
 * which reads the key, the toBase64 flag and the isBase64Encoded flag from args. GetRootName
 * returns the markup for the hmacsha256 formatter.
 */
using System;
using System.Security.Cryptography;

namespace DataProvider
{
	class HmacSha256Formatter : HmacFormatter, IPathResolver {
		
         public string GetRootName() 
        {
            string info = "<rsb:info title='[rss:attr | hmacsha256([key], [toBase64, isBase64Encoded])]' desc='Encrypt a string with the passed-in key and HmacSHA256 algorithm.'>" +
           "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" + 
           "<input name='key' desc='The string as a secret key used for encryption.' required='true' />"+
           "<input name='toBase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' required='false' />"+
           "<input name='isBase64Encoded' desc='The optional boolean value that specifies whether the input is base 64 encoded. Default is false.' required='false' />"+
           "<output desc='The encrypted result.'/>" +
            "</rsb:info>";


             return info;
        }

	    public override string Apply(string value/*the given value */, string[] args/* any additional arguments*/) 
		{
			// Example: args {"secret"} gives a 32-byte HMAC-SHA256 digest, which is 44 Base64
			// characters; a missing key throws DetailedException.
			string result = ComputeHmac(value, args, HmacAlgorithm.Sha256);
			return result;
		}
	}
}
