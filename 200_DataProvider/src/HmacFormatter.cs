/*
 * Shared HMAC routine for the keyed-hash formatters. Each subclass picks an algorithm in its Apply
 * and calls ComputeHmac. ComputeHmac reads the key and two optional flags from args, hashes the
 * UTF-8 value with the matching .NET HMAC class, and returns Base64 or a HexToBase32 string. The
 * base Apply returns the value unchanged, so a hash comes only through a subclass.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace DataProvider
{
	partial class HmacFormatter : AttributeFormatterBase, IPathResolver {		

        public string GetRootName() 
        {
            string info = "<rsb:info title='[rss:attr | algorithm([key], [toBase64])]' desc='Encrypt a string with the passed-in key and the selected algorithm.'>" +
           "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" + 
           "<input name='key' desc='The string as a secret key used for encryption.' required='true' />"+
           "<input name='toBase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' required='false' />"+
           "<input name='isBase64Encoded' desc='The optional boolean value that specifies whether the input is base 64 encoded. Default is false.' required='false' />"+
           "<output desc='The encrypted result.'/>" +
            "</rsb:info>";

             return info;
        }

	    /// <summary>
	    /// Returns the value untouched; the algorithm-specific subclasses override this to call
	    /// ComputeHmac.
	    /// </summary>
	    public override string Apply(string value/*the given value */, string[] args/* any additional arguments*/) 
		{
			string result = value;
			return result;
		}

        /// <summary>
        /// args[0] is the key, args[1] the toBase64 flag and args[2] the isBase64Encoded flag.
        /// Example: args {"k", "false"} uses the UTF-8 bytes of "k" as the key and returns the
        /// HexToBase32 form instead of Base64.
        /// </summary>
        public string ComputeHmac(string value, string[] args, HmacFormatter.HmacAlgorithm algorithm)
		    {
			    bool toBase64 = true;
			    bool isBase64Encoded = false; 
			    byte[] keyBytes, valueBytes, result;

                // The optional flags are read before the key check. isBase64Encoded defaults to
                // false and toBase64 to true.
                if (args.Length > 2)
                {
                    isBase64Encoded = StringUtil.ToBool(args[2], false);
                }

                if (args.Length > 1)
                {
                    toBase64 = StringUtil.ToBool(args[1], true);
                }

			    // Because this check comes before the empty-value shortcut, a missing key throws
			    // even when the value is empty.
			    if(args.Length < 1) 
			    {
                    throw new DetailedException(StringUtil.GetTypeName(this), "You must provide a secret key as the first parameter.");
			    }         

                // Once a key is present, a null or empty value is returned as it is, without
                // hashing.
                if (!StringUtil.HasValue(value))
                {
                    return value;
                }

                try
                {
                    // With isBase64Encoded set, the key string is turned into bytes by
                    // StringUtil.StringToByteArray instead of being read as UTF-8 text.
                    if(isBase64Encoded)
                    {
                        keyBytes = StringUtil.StringToByteArray(args[0]);
                    }
                    else
                    {
                        keyBytes = System.Text.Encoding.UTF8.GetBytes(args[0]);
                    }
				    valueBytes = System.Text.Encoding.UTF8.GetBytes(value);
				    result = null;

				    switch(algorithm)
				    {
                        case HmacFormatter.HmacAlgorithm.Md5:
                            result = new HMACMD5(keyBytes).ComputeHash(valueBytes);
                            break;
                        case HmacFormatter.HmacAlgorithm.Sha256:
                            result = new HMACSHA256(keyBytes).ComputeHash(valueBytes);
						    break;
				         case HmacFormatter.HmacAlgorithm.Sha512:
						    result = new HMACSHA512(keyBytes).ComputeHash(valueBytes);
						    break;
				        case HmacFormatter.HmacAlgorithm.Sha1:
						    result = new HMACSHA1(keyBytes).ComputeHash(valueBytes);
						    break;
				        // An enum value outside the four cases throws here, and the catch below
				        // wraps that exception again like any other failure.
				        default:
							throw new DetailedException(StringUtil.GetTypeName(this), "An algorithm must be provided to compute the hmac.");
                    }
                    

					if(!toBase64)
					{
						// The raw digest bytes pass through ByteArrayToString and then HexToBase32
						// when toBase64 is false.
						return StringUtil.HexToBase32(StringUtil.ByteArrayToString(result, true));
					}

                    return StringUtil.ByteArrayToBase64(result);

                }
                catch(Exception ex)
                {
                    // Every failure inside the try, including the unknown-algorithm case, is
                    // rethrown as a DetailedException. It carries the caught exception's full text
                    // and its inner exception.
                    throw new DetailedException(StringUtil.GetTypeName(this), ex.ToString(), ex.InnerException);
                }
                
		    }
	}
}
