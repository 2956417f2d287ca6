/*
 * Loads a public key from a BER structure made of an algorithm sequence followed by a bit string
 * holding the key. The first identifier in the algorithm sequence must match a fixed value.
 * Parameters are read as in the other loaders, either explicit or named.
 */
using System;
using System.Security;

namespace Ciphers
{
	internal sealed class TimeStampChecker : RsaCodecBase
	{
		internal sealed class ProbeState
		{
			internal BigNumber first;

			internal BigNumber second;

			internal bool[] flags;

			internal ProbeState()
			{
			}
		}

		[SecuritySafeCritical]
		static TimeStampChecker()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		public TimeStampChecker(byte[] b, string c)
		{
			BerStream reader = new BerStream(b);
			try
			{
				reader.ResetToContent();
			}
			catch (Exception)
			{
				throw new TextCodecException(280, Program.DecryptString(620697889, typeof(Sha256Algorithm), 3, c));
			}
			BerStream algorithm = reader.OpenContent() as BerStream;
			// Any other algorithm identifier is rejected with the same 280 error code used for
			// malformed input.
			if (!PrimeSieve.StringEquals<string, string>(EncodedRecord.DecodeString(null, 2130590883, 3, 7), algorithm.ReadObjectIdentifier(), 663, 'ʝ'))
			{
				throw new TextCodecException(280, SecureBlobLoader.DecodeString(3, 1889560184, '/'));
			}
			string text = null;
			if ((algorithm.PeekByte() & 0x10) == 16)
			{
				Record = ArchiveLoader.ParseHeader(algorithm.ReadContentBytes());
				text = CngRsaCipher.ႣႰ(RsaCodecBase.WriteRecord(Record));
			}
			else
			{
				text = algorithm.ReadObjectIdentifier();
				Record = RsaCodecBase.ParseKeyRecord(text);
			}
			// The bit string is read from the outer reader, after the algorithm sequence.
			Parts = RsaCodecBase.ParseKeyParts(reader.ReadBitString(), text);
			LoadKey(c);
		}

		[SecuritySafeCritical]
		internal static int ComputeMinuteKey(ref DateTime b, char c, char e)
		{
			// Returns the minute only when c XOR e is 105; otherwise it returns 5.
			if ((c ^ e) == 105)
			{
				return b.Minute;
			}
			return 5;
		}
	}
}
