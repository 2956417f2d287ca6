/*
 * Derives byte strings from a stored byte block, a password and a named hash algorithm, and
 * expands an input into a hash stream of any requested length. KeyDeriver's three public
 * derivation methods each fill a 64-byte block with a different byte value and pass it to
 * DeriveBytes. DeriveBytes hashes that block with the padded key bytes and password bytes, repeats
 * the hash, and folds each result back into its working buffer before the next round. Set the
 * algorithm name, password and key bytes first, since DeriveBytes reads them from fields at call
 * time. HashTransform builds its output by hashing the input followed by a rising four-byte
 * counter.
 */
using nsoftware.Sys.Internal.Public;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace Codec
{
	internal sealed class KeyDeriver
	{
		/// <summary>
		/// Runs once, before the first instance's field initializers call the string-decoding
		/// helpers.
		/// </summary>
		static KeyDeriver()
		{
			PacketCodec.RegisterResourceResolver();
		}

		public KeyDeriver()
		{
			// An empty block makes DeriveBytes fall back to SettingsStore.emptyBytes for this
			// input.
			this.state.br = new byte[0];
		}

		public void SetSalt(string b)
		{
			// The string stored here is the algorithm name that HashAlgorithm.Create resolves in
			// DeriveBytes.
			this.hashAlgorithmName = b;
		}

		public void SetPassword(string b)
		{
			this.password = b;
		}

		public void SetKeyBytes(byte[] b)
		{
			this.state.br = b;
		}

		/// <summary>
		/// The methods differ only in the fill byte (1, 2 or 3), so equal inputs still give
		/// unrelated outputs per method; b is the hash repeat count and c the output length.
		/// </summary>
		public byte[] DeriveKey(int b, int c)
		{
			byte[] array = new byte[64];
			for (int i = 0; i < 64; i++)
			{
				array[i] = 1;
			}
			return this.DeriveBytes(b, array, c);
		}

		public byte[] BuildKeyBlock(int b, int c)
		{
			byte[] array = new byte[64];
			for (int i = 0; i < 64; i++)
			{
				array[i] = 2;
			}
			return this.DeriveBytes(b, array, c);
		}

		public byte[] GenerateMask(int b, int c)
		{
			byte[] array = new byte[64];
			for (int i = 0; i < 64; i++)
			{
				array[i] = 3;
			}
			return this.DeriveBytes(b, array, c);
		}

		private byte[] DeriveBytes(int b, byte[] c, int e)
		{
			int num = HashAlgorithm.Create(this.hashAlgorithmName).HashSize / 8;
			byte[] array;
			if (this.state.br != null && this.state.br.Length != 0)
			{
				// Repeats the bytes up to the next multiple of 64, e.g. 8 bytes become 64 (eight
				// copies) and 65 bytes become 128.
				array = new byte[64 * (int)Math.Ceiling((double)this.state.br.Length / 64.0)];
				for (int i = 0; i < array.Length; i++)
				{
					array[i] = this.state.br[i % this.state.br.Length];
				}
			}
			else
			{
				array = SettingsStore.emptyBytes;
			}
			byte[] array2;
			byte[] array3 = this.GetPasswordBytes();
			if (array3 != null && array3.Length != 0)
			{
				array2 = new byte[64 * (int)Math.Ceiling((double)array3.Length / 64.0)];
				for (int i = 0; i < array2.Length; i++)
				{
					array2[i] = array3[i % array3.Length];
				}
			}
			else
			{
				array2 = SettingsStore.emptyBytes;
			}
			ByteAccumulator byteAccumulator = new ByteAccumulator();
			byteAccumulator.AppendBytes(array);
			byteAccumulator.AppendBytes(array2);
			byte[] array4 = byteAccumulator.ToArray();
			// Rounds needed to cover e bytes, e.g. a 32-byte hash and e = 40 give 2 rounds, 64
			// bytes, of which 40 are returned.
			int num2 = (int)Math.Ceiling((double)e / (double)num);
			byte[] array5 = SettingsStore.emptyBytes;
			for (int i = 0; i < num2; i++)
			{
				HashAlgorithm hashAlgorithm = HashAlgorithm.Create(this.hashAlgorithmName);
				hashAlgorithm.TransformBlock(c, 0, c.Length, c, 0);
				hashAlgorithm.TransformFinalBlock(array4, 0, array4.Length);
				byte[] array6 = hashAlgorithm.Hash;
				// With b of 1 or less, the single hash above is used unchanged.
				for (int j = 2; j <= b; j++)
				{
					array6 = HashAlgorithm.Create(this.hashAlgorithmName).ComputeHash(array6);
				}
				byte[] array7 = new byte[64];
				for (int j = 0; j < array7.Length; j++)
				{
					array7[j] = array6[j % array6.Length];
				}
				// Adds the spread hash plus one to each 64-byte block as a big-endian number,
				// dropping the final carry, so each block changes before the next round.
				for (int j = 0; j < array4.Length / 64; j++)
				{
					int num3 = 1;
					for (int k = 63; k >= 0; k--)
					{
						// For example, 0xFF + 0x00 + the initial 1 stores 0x00 and carries 1 into
						// the next byte to the left.
						num3 += (array4[64 * j + k] & 255) + (array7[k] & 255);
						array4[64 * j + k] = (byte)num3;
						num3 >>= 8;
					}
				}
				// Appends this round's hash after the bytes gathered so far.
				byte[] array8 = DataConverter.CopyBytes(array5);
				byte[] array9 = new byte[array8.Length + array6.Length];
				Buffer.BlockCopy(array8, 0, array9, 0, array8.Length);
				Buffer.BlockCopy(array6, 0, array9, array8.Length, array6.Length);
				array5 = array9;
			}
			ByteAccumulator result = new ByteAccumulator();
			result.AppendBytes(array5);
			return result.Extract(0, e);
		}

		private byte[] GetPasswordBytes()
		{
			byte[] array;
			if (this.password.Length != 0)
			{
				// Two bytes per character plus two more; bytes that GetBytes does not write,
				// including the last two, stay zero.
				array = new byte[2 * (this.password.Length + 1)];
				ManagedStreamCodec.GetEncoding(232, 162).GetBytes(this.password, 0, this.password.Length, array, 0);
			}
			else
			{
				array = SettingsStore.emptyBytes;
			}
			return array;
		}

		private KeyStateHolder state = new KeyStateHolder();

		private string hashAlgorithmName = NumberHelper.Ⴅ(8, 0, 1108396497);

		private string password = StringResolver.Decode(3, typeof(InitializeLayout), 2007796683, null);
	}

	internal sealed class HashTransform : ByteTransformerBase
	{
		static HashTransform()
		{
			PacketCodec.RegisterResourceResolver();
		}

		public HashTransform()
		{
			this.text = MelmeTro.core.ConfigSetting.Ⴅ(6, 233231656, typeof(IEntryProvider));
		}

		public void SetConfigValue(string b)
		{
			if (b == null)
			{
				throw new ArgumentNullException(AssemblyLoader.DecodeString(127056766, 4, null));
			}
			this.text = b;
		}

		public override byte[] Transform(byte[] b, int c)
		{
			if (b == null)
			{
				throw new ArgumentNullException(ConstantLookup.Ⴍ(6, 824810883, 1));
			}
			if (c < 0)
			{
				throw new Exception(ErrorFormatter.Ⴈ(0, 1143086002, null, 1));
			}
			// Fills c bytes with hash(b followed by a big-endian counter from 0); with a 32-byte
			// hash and c = 50 the second block supplies only 18 bytes, and c = 0 returns an empty
			// array.
			byte[] array = new byte[c];
			HashAlgorithm hashAlgorithm = HashAlgorithm.Create(this.text);
			byte[] array3 = new byte[4];
			int num = hashAlgorithm.HashSize / 8;
			int num2 = 0;
			int num3 = 0;
			while (num3 < c)
			{
				array3[0] = (byte)(num2 >> 24);
				array3[1] = (byte)(num2 >> 16);
				array3[2] = (byte)(num2 >> 8);
				array3[3] = (byte)num2;
				byte[] array4 = new byte[b.Length];
				hashAlgorithm.TransformBlock(b, 0, b.Length, array4, 0);
				hashAlgorithm.TransformFinalBlock(array3, 0, 4);
				byte[] hash = hashAlgorithm.Hash;
				if (num > c - num3)
				{
					Buffer.BlockCopy(hash, 0, array, num3, c - num3);
				}
				else
				{
					Buffer.BlockCopy(hash, 0, array, num3, num);
				}
				// Resets the algorithm so the next block starts a fresh hash.
				hashAlgorithm.Initialize();
				num2++;
				num3 += num;
			}
			return array;
		}

		internal static int CountChains(nint b, short c, char e)
		{
			// Returns 14 unless e XOR c equals 89, e.g. c = 0 and e = 'Y'.
			if ((e ^ c) - 89 != 0)
			{
				return 14;
			}
			return CertMgrLib.GetChainCount(b);
		}

		internal static string GetSerialNumber<T0>(T0 b, int c, int e) where T0 : X509Certificate2
		{
			IEnumerable<char> result = null;
			// Only when e XOR c equals 94 is the serial number read; otherwise null is returned.
			if ((e ^ c) - 94 == 0)
			{
				result = b.SerialNumber;
			}
			return (string)result;
		}

		internal sealed class HashState
		{
			internal uint[] Words;

			internal uint[] Counts;
		}

		internal sealed class SettingsForm
		{
			internal CertificateStore Owner;

			internal bool IsBusy;

			internal Button BrowseButton;

			internal Button SaveButton;

			internal TabPage GeneralTab;

			internal TabPage AdvancedTab;

			internal GroupBox ServerGroup;

			internal ListView ServerList;

			internal ColumnHeader ServerNameColumn;

			internal ColumnHeader ServerPortColumn;

			internal GroupBox LoggingGroup;

			internal ListView LoggingList;

			internal GroupBox ProtocolGroup;

			internal ComboBox ProtocolCombo;

			internal GroupBox ProxyGroup;

			internal ColumnHeader ProxyNameColumn;

			internal ColumnHeader ProxyPortColumn;

			internal GroupBox AuthGroup;

			internal TextBox AuthUserText;

			internal TextBox AuthPasswordText;

			internal TextBox CertPathText;

			internal Button CertBrowseButton;

			internal TextBox KeyPathText;

			internal OpenFileDialog KeyFileDialog;

			internal TextBox LogPathText;

			internal Label LogPathLabel;

			internal TextBox LogLevelText;

			internal Label LogLevelLabel;

			internal GroupBox CertGroup;

			internal Label CertLabel;

			internal TextBox HostText;

			internal Label HostLabel;

			internal GroupBox HostGroup;

			internal Button TestButton;
		}

		[StructLayout(LayoutKind.Auto)]
		internal struct NativeHandle
		{
			internal nint Value;
		}
	}
}
