/*
 * Derives key bytes by repeated hashing from three stored values: the name set by SetPassword
 * picks the hash, the string from SetSalt is the password and the bytes from SetIV are the salt.
 * The instance DeriveKeyBytes sizes one request to fill both caller arrays and splits the result.
 * The static overload hands off to KeyDerivation when the name contains a resolved string, and
 * otherwise chains hash blocks.
 */
namespace Ciphers;

using System.Security;
using System.Security.Cryptography;

internal sealed class SignedPayload2
{
	/// <summary>
	/// Shared zero-length array that stands in for a missing password, a missing salt and the first
	/// chained block.
	/// </summary>
	private static byte[]? Empty;

	private ResourceDecryptor.ResourceInfo info;

	[SecuritySafeCritical]
	static SignedPayload2()
	{
		ResourceProvider.RegisterResourceResolver();
		Empty = new byte[0];
	}

	public void SetPassword(string? b)
	{
		info.AssemblyName = b;
	}

	public void SetSalt(string? b)
	{
		info.ResourceName = b;
	}

	public void SetIV(byte[]? b)
	{
		info.Data = b;
	}

	public void DeriveKeyBytes(int b, byte[]? c, byte[]? e, bool h)
	{
		int length = 0;
		if (c != null)
		{
			length += c.Length;
		}
		if (e != null)
		{
			length += e.Length;
		}
		// For a 16-byte c and an 8-byte e this asks for 24 bytes; bytes 0-15 go to c and 16-23 to
		// e, and a null array is skipped.
		byte[] derived = DeriveKeyBytes(b, info.AssemblyName, info.ResourceName, info.Data, length, h);
		int offset = 0;
		if (c != null)
		{
			GeneralHelpers.CopyArray(derived, offset, c, 0, c.Length);
			offset += c.Length;
		}
		if (e != null)
		{
			GeneralHelpers.CopyArray(derived, offset, e, 0, e.Length);
		}
	}

	public static byte[] DeriveKeyBytes(int b, string? c, string? e, byte[]? h, int i, bool p)
	{
		if (XteaCryptoTransform.IndexOfText<string, string>(CipherHelpers.NormalizeName<string>(c, 410, 437), CertificateSlot.ResolveString(4L, 1, 417225567), 862, '\u0344') >= 0)
		{
			KeyDerivation derivation = new KeyDerivation();
			derivation.ႳႤ(c);
			derivation.ႳႥ(i * 8);
			derivation.ႳႳ(ByteConverter.EncodeDefault(e));
			derivation.ႳႠ(b);
			derivation.ႳႣ(h);
			return (byte[])derivation.ႤႳ();
		}

		HashAlgorithm hash = CryptoHelper2.CreateHashAlgorithm(c);
		byte[] passwordBytes = Empty;
		if (e != null && LengthHelper.Ⴐ<string>(e, 40, 1) > 0)
		{
			passwordBytes = ByteConverter.EncodeDefault(e);
		}
		if (h == null)
		{
			h = Empty;
		}
		byte[] output = new byte[i];
		byte[] block = Empty;
		int outputOffset = 0;
		while (outputOffset < i)
		{
			Sha224Core.InitializeHash<HashAlgorithm>(hash, '\u0227', 577);
			// p decides whether the previous block is hashed before or after the password; on the
			// first pass that block is empty either way.
			if (!p)
			{
				ChecksumProcessor2.HashBlock<HashAlgorithm>(hash, block, 0, block.Length, block, 0, 391, '\u01F6');
			}
			ChecksumProcessor2.HashBlock<HashAlgorithm>(hash, passwordBytes, 0, passwordBytes.Length, passwordBytes, 0, 988, '\u03AD');
			if (p)
			{
				ChecksumProcessor2.HashBlock<HashAlgorithm>(hash, block, 0, block.Length, block, 0, 715, '\u02BA');
			}
			DecryptTransform.ComputeFinalBlock<HashAlgorithm>(hash, h, 0, h.Length, 809, 873);
			block = CryptoHelper2.GetHashValue(hash);
			// b counts total hash rounds, so a b of 1 or less adds no rehash.
			for (int round = 1; round < b; round++)
			{
				Sha224Core.InitializeHash<HashAlgorithm>(hash, '\u020F', 617);
				block = BlowfishEncryptor.ComputeHashBytes<HashAlgorithm>(hash, block, 917, 966);
			}
			int blockOffset = 0;
			// With a 20-byte hash and i = 24, the first pass fills 20 bytes, and the second pass,
			// chained on the first block, supplies the last 4.
			while (blockOffset < block.Length && outputOffset < i)
			{
				output[outputOffset++] = block[blockOffset++];
			}
		}
		return output;
	}

	public SignedPayload2()
	{
		info = new ResourceDecryptor.ResourceInfo
		{
			AssemblyName = StringTable.DecodeString(1115148171, 3, null) as string,
			ResourceName = StringTable.DecodeString(1115147802, 8, null) as string,
			Data = new byte[0]
		};
	}
}
