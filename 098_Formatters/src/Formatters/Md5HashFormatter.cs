/*
 * Hashes the UTF-8 bytes of the attribute value with MD5 and returns the 16-byte digest as Base64,
 * which is 24 characters including padding; parameters are ignored.
 */
namespace Formatters
{
	using System;
	
	using System.Security.Cryptography;
	using System.Text;

	internal class Md5HashFormatter : FormatterBase, IFormatter
	{
		public string GetDocumentation()
		{
			string r = "<rsb:info title='[rss:attr | md5hash()]' desc='Computes the MD5 hash of the attribute value.'" + ">" + "<ns prefix=Miscellaneous    name=http://www.vendor.example/formatters/misc /><output desc='The base 64 encoded MD5 hash.'/></rsb:info>";
			
			return r;
		}
		public override string Evaluate(string a, string[] b)
		{
			string source = a;

			HashAlgorithm algo = new MD5CryptoServiceProvider();
			
			byte[] k = algo.ComputeHash(Encoding.UTF8.GetBytes(source));
			
			string digest = Convert.ToBase64String(k);
			
			return digest;
		}
	}
}
