/*
 * Runs an RC4 generator inside an 8-byte block transform: the constructor schedules the key once,
 * and each block in bu is XORed in place with bytes drawn from that same generator instance.
 */
using System;
using System.Globalization;
using System.Security;
using System.Security.Cryptography;

namespace Ciphers
{
	internal sealed class KeyedBlockDecryptor : BlockCipherTransform
	{
		/// <summary>
		/// Input and output block sizes are both 8 bytes.
		/// </summary>
		internal KeyedBlockDecryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 8, 8, mode, padding)
		{
			Tables = new Rc4Generator();
			Tables.KeySchedule(key);
			bz = true;
			bq = true;
			br = true;
		}

		protected override void TransformBlock2()
		{
			KeyStreamXor.XorWithKeyStream(bu, Tables);
		}

		[SecuritySafeCritical]
		static KeyedBlockDecryptor()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		[SecuritySafeCritical]
		internal static Type ResolveType<T0>(T0 value, char marker, short flags)
		{
			return ((object)value).GetType();
		}

		/// <summary>
		/// Parses text against the listed formats with DateTime.ParseExact, which throws
		/// FormatException if none of them match.
		/// </summary>
		[SecuritySafeCritical]
		internal static DateTime ParseDate<T0, T1>(T0 text, string[] formats, T1 provider, DateTimeStyles styles, short flags, char marker) where T0 : class where T1 : IFormatProvider
		{
			return DateTime.ParseExact((string)(object)text, formats, provider, styles);
		}

		/// <summary>
		/// Reads four bytes from offset in the machine's byte order, so offset must leave at least
		/// four bytes in data.
		/// </summary>
		[SecuritySafeCritical]
		internal static uint ReadUInt32(byte[] data, int offset, short flags, char marker)
		{
			return BitConverter.ToUInt32(data, offset);
		}
	}
}
