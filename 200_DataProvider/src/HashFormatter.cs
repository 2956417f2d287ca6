/*
 * Hashes a string with an algorithm chosen by name and returns the digest as Base64, or in the
 * HexToBase32 form when the first argument turns Base64 off. GetRootName returns the markup that
 * describes the formatter and its inputs. Apply hands the value back unchanged, so a digest comes
 * only from ComputeHash.
 */
using System;
using System.Text;
using System.Security.Cryptography;


namespace DataProvider
{
    class HashFormatter : AttributeFormatterBase, IPathResolver 
    {
        public string GetRootName() 
        {
            string info = "<rsb:info title='[rss:attr | algorithm([converttobase64])]' desc='Computes the hash of the attribute value.'>"  
                  +"<input name='encodetobase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' values='true, false' def='true' />"  
                  +"<ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc />"  
                  +"<output desc='The base 64 encoded SHA1 hash.'/>"  
                  +"</rsb:info>";
            return info;
        }

        public override string Apply(string value/*the given value */, string[] args/* any additional arguments*/) 
        {
            string result = value;           
            return result;
        }

        /// <summary>
        /// The algorithm name is matched case-insensitively against SHA-1, MD5, SHA-256, SHA-384
        /// and SHA-512. A missing name, or any other name, throws DetailedException before any
        /// hashing. Example: "sha-256" selects the SHA-256 provider, whose 32-byte digest becomes
        /// 44 Base64 characters.
        /// </summary>
        public string ComputeHash(string input, string[] args, string algorithm)
        {
            HashAlgorithm hash;
            byte[] hashBytes;
            string result;

            if (!StringUtil.HasValue(algorithm))
            {
                throw new DetailedException(StringUtil.GetTypeName(this), "An algorithm must be provided ");
            }
            else if(StringUtil.EqualsIgnoreCase("SHA-1", algorithm))
            {
                hash = new SHA1CryptoServiceProvider();
            }
            else if(StringUtil.EqualsIgnoreCase("MD5", algorithm))
            {
                hash = new MD5CryptoServiceProvider();
            }
            else if (StringUtil.EqualsIgnoreCase("SHA-256", algorithm))
            {
                hash = new SHA256CryptoServiceProvider();
            }
            else if(StringUtil.EqualsIgnoreCase("SHA-384", algorithm))
            {
                hash = new SHA384CryptoServiceProvider();
            }
            else if(StringUtil.EqualsIgnoreCase("SHA-512", algorithm))
            {
                hash = new SHA512CryptoServiceProvider();
            }
            else
            {
                throw new DetailedException(StringUtil.GetTypeName(this), "The algorithm [" + algorithm + "] is not supported.");
            }

            // The input is hashed as its UTF-8 bytes, so a null input makes GetBytes throw
            // ArgumentNullException.
            hashBytes = hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input));

            // An empty args array keeps Base64, and so does a first argument that ToBool reads as
            // true (true is also the default passed to it). Only a first argument read as false
            // switches to the Base32 form.
            if (args.Length > 0 && !StringUtil.ToBool(args[0], true))
            {
                // The digest bytes go through ByteArrayToString and then HexToBase32 rather than
                // Convert.ToBase64String.
                result = StringUtil.HexToBase32(StringUtil.ByteArrayToString(hashBytes, true));
            }
            else
            {
                result = Convert.ToBase64String(hashBytes);
            }           
            
            return result;
        }
    }
}
