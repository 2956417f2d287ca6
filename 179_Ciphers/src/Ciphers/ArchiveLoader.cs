/*
 * Reads BER-encoded private key structures into the RsaCodecBase state. Initialize reads the
 * version, puts the private value into Exponent, then reads optional context-tagged parameters and
 * a public key, and ends with LoadKey. ParseHeader turns an explicit parameter sequence into a
 * FileLocator, and the other loaders here call it when parameters arrive as a sequence rather than
 * an object identifier. A name passed in as e is used when the structure carries no parameters of
 * its own.
 */
using System;
using System.Security;

namespace Ciphers
{
	internal class ArchiveLoader : RsaCodecBase
	{
		internal sealed class WordBuffer
		{
			internal uint[] words;

			internal WordBuffer()
			{
			}
		}

		/// <summary>
		/// Runs once, before the type is first used.
		/// </summary>
		[SecuritySafeCritical]
		static ArchiveLoader()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		protected internal ArchiveLoader()
		{
		}

		public ArchiveLoader(byte[] b, string c)
		{
			Initialize(b, c, null);
		}

		protected internal static FileLocator ParseHeader(byte[] b)
		{
			BerStream reader = new BerStream(b);
			reader.ReadInt();
			BerStream field = new BerStream(reader.ReadContentBytes());
			field.DecodeOidComponents();
			BigNumber prime = new BigNumber(1, field.ReadContentBytes());
			ControlWrapper fieldInfo = new ControlWrapper(prime);
			BerStream curve = new BerStream(reader.ReadContentBytes());
			BigNumber first = new BigNumber(1, curve.ReadContentBytes());
			BigNumber second = new BigNumber(1, curve.ReadContentBytes());
			byte[] seed = null;
			if (!curve.IsContentTruncated())
			{
				seed = curve.ReadBitString();
			}
			CacheKey curveKey = new CacheKey(fieldInfo, first, second, seed);
			byte[] point = reader.ReadContentBytes();
			// The point's leading byte is left out and the rest is split evenly, so a 65-byte
			// point gives two 32-byte coordinates.
			int half = (point.Length - 1) / 2;
			byte[] x = new byte[half];
			byte[] y = new byte[half];
			CngRsaCipher.Ⴐ(point, ref x, ref y);
			KeyPair basePoint = new KeyPair(new BigNumber(1, x), new BigNumber(1, y));
			BigNumber order = new BigNumber(1, reader.ReadContentBytes());
			// The cofactor is optional in the encoding and stays 1 when the sequence ends after
			// the order.
			int cofactor = 1;
			if (!reader.IsContentTruncated())
			{
				cofactor = reader.ReadInt();
			}
			return new FileLocator(curveKey, basePoint, order, cofactor);
		}

		protected internal void Initialize(byte[] b, string c, string e)
		{
			BerStream reader = new BerStream(b);
			try
			{
				reader.ResetToContent();
				reader.ReadInt();
			}
			catch (Exception)
			{
				throw new TextCodecException(280, Program.DecryptString(620697898, typeof(TextHelpers), 8, null));
			}
			try
			{
				base.Exponent = new BigNumber(1, reader.ReadContentBytes());
			}
			catch (Exception)
			{
				throw new TextCodecException(280, Program.DecryptString(620697888, typeof(InteropHelpers), 2, null));
			}
			byte[] element = null;
			if (!reader.IsContentTruncated())
			{
				element = reader.ReadContentBytes();
			}
			// The element is taken only if it is constructed (0x20) with tag number 0. The 0x10
			// bit of its inner first byte then chooses explicit parameters or a named identifier.
			if (element != null && (reader.GetCurrentTag() & 0x20) == 32 && (reader.GetCurrentTag() & 0xF) == 0)
			{
				BerStream parameters = new BerStream(element);
				if ((parameters.PeekByte() & 0x10) == 16)
				{
					Record = ParseHeader(parameters.ReadContentBytes());
					e = CngRsaCipher.ႣႰ(RsaCodecBase.WriteRecord(Record));
				}
				else
				{
					e = parameters.ReadObjectIdentifier();
					Record = RsaCodecBase.ParseKeyRecord(e);
				}
				// Cleared and reread so the tag-1 check below sees the next element, not the
				// parameters just consumed.
				element = null;
				if (!reader.IsContentTruncated())
				{
					element = reader.ReadContentBytes();
				}
			}
			if (element != null && (reader.GetCurrentTag() & 0x20) == 32 && (reader.GetCurrentTag() & 0xF) == 1)
			{
				BerStream publicKey = new BerStream(element);
				Parts = RsaCodecBase.ParseKeyParts(publicKey.ReadBitString(), e);
			}
			LoadKey(c);
		}
	}
}
