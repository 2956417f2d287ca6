/*
 * Holds an OpenPGP string-to-key specifier, which ToString names as simple (0), salted (1),
 * iterated and salted (3), or GNU dummy (101). ReadFrom parses the layout: a type byte, a hash
 * byte, 8 salt bytes for types 1 and above, and one count byte for type 3. Type 101 ends with
 * "GNU" and 1 instead. WriteTo writes the same layout back. DeriveKey hashes the salt and
 * passphrase to produce the requested number of key bits. ExpandedCount decodes the one-byte
 * count. New instances start as type 3, hash 2 and count 96.
 */
using System;

namespace Compression
{
	internal sealed class S2kSpecifier : AmqpEndpoint
	{
		private int type;

		private int hashAlgorithm;

		private int count;

		private TextBuffer salt;

		private TextBuffer summary;

		public S2kSpecifier()
		{
			type = 3;
			hashAlgorithm = 2;
			count = 96;
			salt = new TextBuffer();
			summary = new TextBuffer();
			salt.D();
			ERR.f(salt, 8);
		}

		/// <summary>
		/// Returns the number of bytes consumed: 2 for type 0, 10 for type 1, 11 for type 3 and 6
		/// for type 101. Throws code 105 when data is null or offset is past its end.
		/// </summary>
		public int ReadFrom(byte[] data, int offset)
		{
			int consumed;
			if (data == null || (int)data.Length <= offset)
			{
				throw new PgpException(105, ERR.xQ(105));
			}
			int length = 1;
			type = data[offset++] & 255;
			if (type >= 0)
			{
				length++;
				hashAlgorithm = data[offset++] & 255;
			}
			if (type != 101)
			{
				if (type >= 1)
				{
					length = length + 8;
					salt.v(ArrayUtilities.Q(data, offset, 8), 8);
					offset = offset + 8;
				}
				if (type == 3)
				{
					length++;
					count = data[offset] & 255;
				}
				consumed = length;
			}
			else
			{
				// Accepts only the marker that WriteTo writes for type 101: "GNU" followed by the
				// byte 1.
				if (offset + 3 >= (int)data.Length || data[offset] != 71 || data[offset + 1] != 78 || data[offset + 2] != 85 || data[offset + 3] != 1)
				{
					throw new PgpException(112, "Unknown S2K Extension.");
				}
				consumed = length + 4;
			}
			return consumed;
		}

		public void WriteTo(TextBuffer output)
		{
			output.s((byte)(type & 255));
			if (type >= 0)
			{
				output.s((byte)(hashAlgorithm & 255));
			}
			if (type != 101)
			{
				if (type >= 1)
				{
					output.e(salt.w(), salt.a());
				}
				if (type == 3)
				{
					output.s((byte)(count & 255));
				}
				return;
			}
			output.w("GNU");
			output.s(1);
		}

		public void Initialize(int specifierType, int hash, int iterationCount, byte[] saltBytes, int saltLength)
		{
			type = specifierType;
			hashAlgorithm = hash;
			count = iterationCount;
			salt.v(saltBytes, saltLength);
		}

		public bool IsGnuDummy()
		{
			bool result = type == 101;
			return result;
		}

		public void DeriveKey(ByteBuffer2 output, string passphrase, int bits)
		{
			TextBuffer input = new TextBuffer();
			if (type >= 1)
			{
				input.gr(salt);
			}
			ERR.PP(input, passphrase);
			ByteBuffer2 digest = new ByteBuffer2();
			// Each round hashes round zero bytes, then the input, and adds its digest, until there
			// are enough bits. For example, if each round adds 20 bytes and bits is 256, round 0
			// gives 20 bytes and round 1 (one zero byte) gives 40. Since 320 >= 256, the loop
			// stops.
			for (int round = 0; digest.f() * 8 < bits; round++)
			{
				byte[] prefix = new byte[round];
				CfbCipher hash = ERR.B(hashAlgorithm);
				ERR.y(hash, prefix, round);
				ERR.y(hash, input.w(), input.a());
				if (type == 3)
				{
					int remaining = ExpandedCount();
					// The input has already been hashed once, so remaining starts at the expanded
					// count minus one copy. Each pass feeds min(input length, remaining). For
					// count 96 and an 18-byte input, 65518 more bytes are fed.
					for (remaining = remaining - input.a(); remaining > 0; remaining = remaining - (input.a() > remaining ? remaining : input.a()))
					{
						ERR.c(hash, input.w(), 0, (input.a() > remaining ? remaining : input.a()));
					}
				}
				ERR.i(hash, DefaultBytes.W, 0);
				ERR.e(hash, digest);
			}
			// Rounds bits up to whole bytes: 128 bits give 16 bytes and 100 give 13.
			output.e(digest.v(), (bits + 7) / 8);
		}

		private int ExpandedCount()
		{
			int result;
			if (count >= 256)
			{
				result = count;
			}
			else
			{
				// Count values up to 255 are an encoded byte: (16 + low 4 bits) shifted left by
				// (high 4 bits + 6). For 96 that is 16 << 12 = 65536, and for 255 it is 31 << 21.
				// Values of 256 or more, possible through Initialize, are used as they are.
				result = 16 + (count & 15) << ((count >> 4) + 6 & 31);
			}
			return result;
		}

		public override string ToString()
		{
			summary.D();
			summary.o("Type: ");
			string text;
			if (type == 0)
			{
				summary.w("Simple S2K");
			}
			else if (type == 1)
			{
				summary.w("Salted S2K");
			}
			else if (type != 3)
			{
				// Any type other than 0, 1, 3 or 101 returns "Unknown S2K" without touching
				// summary.
				if (type != 101)
				{
					text = "Unknown S2K";
					return text;
				}
				summary.w("GNU dummy S2K");
				text = summary.e();
				return text;
			}
			else
			{
				summary.w("Iterated and Salted S2K");
			}
			if (type >= 0)
			{
				summary.w(", Hash: ");
				summary.w(ERR.Ri(hashAlgorithm));
			}
			if (type >= 1)
			{
				summary.w(", Salt: ");
				ERR.e(salt.w(), salt.a(), summary);
			}
			if (type == 3)
			{
				summary.w(", Count: ");
				summary.B(count);
				summary.w(", real is: ");
				summary.B(ExpandedCount());
			}
			text = summary.e();
			return text;
		}

		public void CopyFrom(S2kSpecifier other)
		{
			type = other.type;
			hashAlgorithm = other.hashAlgorithm;
			count = other.count;
			salt.gr(other.salt);
			summary.gr(other.summary);
		}
	}
}
