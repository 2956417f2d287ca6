/*
 * Holds connection credentials for a host and user, with helpers for hex decoding and password
 * hashing. The accessors l, f and D return host, user and password, giving an empty string for
 * null, and ToString builds a display name from them. The static l turns hex text into bytes; the
 * static i produces a starred uppercase hex digest.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace rno150J
{
	internal sealed class pWC
	{
		private string host;

		private string user;

		private string password;

		private string extra;

		private XFb properties;

		public pWC(string host, string user, string password) : this(host, user, password, null)
		{
		}

		public pWC(string host, string user, string password, string extra)
		{
			this.host = host;
			this.user = user;
			this.password = password;
			this.properties = new XFb();
			this.extra = extra;
		}

		/// <summary>
		/// Returns null for null or empty input. The loop starts at index 1 and steps by two; a
		/// slice that fails to parse is skipped silently instead of aborting the decode.
		/// </summary>
		public static byte[] l(string hex)
		{
			byte[] result;
			if (hex != null && hex.Length > 0)
			{
				XOX buffer = new XOX();
				for (int i = 1; i < hex.Length; i += 2)
				{
					try
					{
						string text = XFY.E(hex, i, i + 2);
						byte b = byte.Parse(text, System.Globalization.NumberStyles.AllowHexSpecifier);
						byte[] array = new byte[1];
						array[0] = b;
						buffer.BF(array);
					}
					catch (System.Exception)
					{
					}
				}
				result = buffer.m();
			}
			else
			{
				result = null;
			}
			return result;
		}

		public static string i(string secret)
		{
			string result;
			try
			{
				if (secret != null)
				{
					// The digest is the platform's default hash applied twice, written as '*'
					// followed by two uppercase hex digits per byte, e.g. a byte 0x0A adds "0A".
					HashAlgorithm hashAlgorithm = HashAlgorithm.Create();
					byte[] hash = hashAlgorithm.ComputeHash(hashAlgorithm.ComputeHash(XTK.oR(secret, "ASCII")));
					if (hash != null)
					{
						XOW builder = new XOW();
						builder.CB("*");
						for (int i = 0; i < hash.Length; i++)
						{
							string value = hash[i].ToString("X2");
							builder.CB(value);
						}
						result = builder.ToString();
						return result;
					}
					result = null;
					return result;
				}
			}
			catch (System.Exception)
			{
			}
			// Reached for a null secret, which returns null, or when hashing throws, which returns
			// the secret unchanged.
			result = secret;
			return result;
		}

		public string l()
		{
			string result = (this.host == null) ? "" : this.host;
			return result;
		}

		public string f()
		{
			string result = (this.user == null) ? "" : this.user;
			return result;
		}

		public string D()
		{
			string result = (this.password == null) ? "" : this.password;
			return result;
		}

		public override string ToString()
		{
			string host = this.l();
			string result;
			// A host equal to pWp.cln shows only the user; any other host gives user@host.
			if (host.Equals(pWp.cln))
			{
				result = this.f();
			}
			else
			{
				result = this.f() + "@" + this.l();
			}
			return result;
		}
	}
}
