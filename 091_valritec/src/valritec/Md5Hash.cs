/*
 * Hashes the UTF-8 bytes of the attribute value with MD5 and returns the 16-byte digest as Base64,
 * ignoring parameters. fz returns the rsb:info description.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace valritec
{
	class Md5Hash : Ank, gU
	{
		public string fz()
		{
			return "<rsb:info title='[rss:attr | md5hash()]' desc='Computes the MD5 hash of the attribute value.'><ns prefix=Miscellaneous    name=http://www.formatters.example/formatters/misc /><output desc='The base 64 encoded MD5 hash.'/></rsb:info>";
		}

		public override string Jh(string value, string[] parameters)
		{
			string to_hash = value;

			var hasher = new MD5CryptoServiceProvider();
			var hash = hasher.ComputeHash(Encoding.UTF8.GetBytes(to_hash));
			// Base64 turns the 16 digest bytes into 24 characters, and the last two are always
			// "==".
			string hashstr = Convert.ToBase64String(hash);
			return hashstr;
		}
	}
}
