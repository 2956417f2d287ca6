/*
 * The SHA-256 form of the SCRAM client: it supplies the hash and the HMAC through lz helpers, and
 * the mechanism name that YdA.d matches.
 */
using System.Security.Cryptography;

namespace frp240r {
	sealed class YdX : YdA
	{
		// Constructors
		protected internal YdX(string charset) : base(charset)
		{
		}
		
		// Methods
		protected internal override byte[] vl(byte[] valueParam)
		{
			byte[] ret = lz.z("SHA256", valueParam);
			return ret;
		}

		protected internal override byte[] br(byte[] key, byte[] data)
		{
			byte[] ret = lz.O("HMACSHA256", key, data);
			return ret;
		}

		public override string eX()
		{
			string ret = "SCRAM-SHA-256";
			return ret;
		}

	};
} // namespace
