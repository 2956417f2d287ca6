/*
 * Wraps a 64-bit block cipher keyed with 16 or 24 bytes in a SymmetricAlgorithm-style class.
 * TeaAlgorithm declares the legal key sizes and builds an encryptor or a decryptor with its
 * current mode and padding. Each transform splits the key into 8-byte parts and expands each part
 * into a 32-word schedule through KeyExpander. It then passes the three schedules, with the shared
 * block buffer, to WordConverter for every 8-byte block. A 16-byte key has no third part, so the
 * first schedule is reused in its place.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace Codec
{
	internal class TeaAlgorithm : AlgorithmBase
	{
		public TeaAlgorithm()
		{
			// Allows only 128- and 192-bit keys (step 64), with 128 as the default.
			LegalKeySizesValue = new KeySizes[1]
			{
				new KeySizes(128, 192, 64)
			};
			KeySizeValue = 128;
		}

		public override ICryptoTransform CreateDecryptor(byte[] b, byte[] c)
		{
			return new WideKeyDecryptor(b, c, ModeValue, PaddingValue) as ICryptoTransform;
		}

		public override ICryptoTransform CreateEncryptor(byte[] b, byte[] c)
		{
			return new WideKeyEncryptor(b, c, ModeValue, PaddingValue) as ICryptoTransform;
		}

		public override void ExpandKey(byte[] b)
		{
			// Once the base has stored the key, each 8-byte part is adjusted in place; the part at
			// offset 16 exists only for a 24-byte key.
			base.ExpandKey(b);
			AlgorithmBase.AdjustKeyPart(KeyValue, 0);
			AlgorithmBase.AdjustKeyPart(KeyValue, 8);
			if (KeyValue.Length == 24)
			{
				AlgorithmBase.AdjustKeyPart(KeyValue, 16);
			}
		}

		static TeaAlgorithm()
		{
			PacketCodec.RegisterResourceResolver();
		}

		internal static void WaitAndPump(int b, short c)
		{
			// Pumps the message queue only when c XOR b equals 80; otherwise it does nothing.
			switch ((c ^ b) - 80)
			{
			case 0:
				Application.DoEvents();
				break;
			default:
				break;
			}
		}
	}

	internal sealed class WideKeyEncryptor : BlockModeBase
	{
		private uint[] firstKey;

		private RecordWriter.HashState state;

		internal WideKeyEncryptor(byte[] b, byte[] c, CipherMode e, PaddingMode h)
			: base(c, 8, 8, e, h)
		{
			state = new RecordWriter.HashState();
			firstKey = new uint[32];
			state.Words = new uint[32];
			state.Counters = new uint[32];
			// The schedules come from the 8-byte key parts at offsets 0, 8 and 16 of b.
			KeyExpander.Expand(b, 0, firstKey);
			KeyExpander.Expand(b, 8, state.Words);
			if (b.Length == 24)
			{
				KeyExpander.Expand(b, 16, state.Counters = new uint[32]);
			}
			else
			{
				// Reuses the same array rather than a copy, so with a 16-byte key both the first
				// and third positions use key bytes 0 to 7.
				state.Counters = firstKey;
			}
			reuseTransform = true;
			multipleBlocks = true;
		}

		protected override void ProcessBlock()
		{
			// Always runs the forward direction, whatever the mode.
			WordConverter.ProcessBlock(block, firstKey, state.Words, state.Counters);
		}

		static WideKeyEncryptor()
		{
			PacketCodec.RegisterResourceResolver();
		}

		internal static void SetTextLines<T0>(T0 b, string[] c, short e, int h) where T0 : TextBoxBase
		{
			// The lines are replaced only when h XOR e equals 2.
			switch ((h ^ e) - 2)
			{
			case 0:
				b.Lines = c;
				break;
			default:
				break;
			}
		}

		internal static void FillRandomBytes<T0>(T0 b, byte[] c, short e, int h) where T0 : Random
		{
			// c is filled only when h XOR e equals 118; otherwise it keeps its contents.
			switch ((h ^ e) - 118)
			{
			case 0:
				b.NextBytes(c);
				break;
			default:
				break;
			}
		}

		internal static System.Security.Cryptography.X509Certificates.PublicKey GetPublicKey<T0>(T0 b, char c, int e) where T0 : X509Certificate2
		{
			object obj = null;
			// Returns the certificate's PublicKey only when c XOR e equals 38, and null otherwise.
			switch ((c ^ e) - 38)
			{
			case 0:
				obj = b.PublicKey;
				break;
			default:
				obj = null;
				break;
			}
			return (System.Security.Cryptography.X509Certificates.PublicKey)obj;
		}
	}

	internal sealed class WideKeyDecryptor : BlockTransformBase
	{
		private ListViewHelper2.HashState state;

		internal WideKeyDecryptor(byte[] b, byte[] c, CipherMode e, PaddingMode h)
			: base(c, 8, 8, e, h)
		{
			state = new ListViewHelper2.HashState();
			state.Words = new uint[32];
			state.Schedule = new uint[32];
			state.Digest = new uint[32];
			KeyExpander.Expand(b, 0, state.Words);
			KeyExpander.Expand(b, 8, state.Schedule);
			// Uses the same key layout as the encryptor: for a 16-byte key, Digest is the same
			// array as Words.
			if (b.Length == 24)
			{
				KeyExpander.Expand(b, 16, state.Digest = new uint[32]);
			}
			else
			{
				state.Digest = state.Words;
			}
			reuseTransform = true;
			multipleBlocks = true;
		}

		protected override void ProcessBlocks()
		{
			// Feedback modes run the forward function even here, to match the encryptor; every
			// other mode runs ProcessBlockInverse with the same three schedules.
			if (mode == CipherMode.CFB || mode == CipherMode.OFB)
			{
				WordConverter.ProcessBlock(block, state.Words, state.Schedule, state.Digest);
			}
			else
			{
				WordConverter.ProcessBlockInverse(block, state.Words, state.Schedule, state.Digest);
			}
		}

		static WideKeyDecryptor()
		{
			PacketCodec.RegisterResourceResolver();
		}

		internal static byte[] FinalizeHash<T0>(T0 b, byte[] c, int e, int h, int i, int p) where T0 : HashAlgorithm
		{
			byte[] result;
			// The final block is hashed only when i XOR p equals 7, and the array that call
			// returns is passed back. Otherwise c itself is returned and nothing is hashed.
			switch ((i ^ p) - 7)
			{
			case 0:
				result = b.TransformFinalBlock(c, e, h);
				break;
			default:
				result = c;
				break;
			}
			return result;
		}
	}
}
