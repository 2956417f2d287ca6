/*
 * Configures an AES-style symmetric algorithm and hands out encryption and decryption transforms
 * built from its current settings. The constructor fixes the legal sizes and the defaults.
 * CreateEncryptor and CreateDecryptor read ModeValue, PaddingValue and FeedbackSizeValue at call
 * time, so mode or padding has to be changed before a transform is created.
 */
using System.Data.SqlTypes;
using System.Data.Common;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml.Serialization;
using System.Management;
using System.Transactions;
using System.Runtime.CompilerServices;
namespace App.Connector.Metadata
{
using System.Security.Cryptography;

internal class AesCipher : SymmetricCipherBase
{
	public AesCipher()
	{
		// A single range from 128 to 256 bits in steps of 64 allows 128, 192 and 256-bit keys.
		this.LegalKeySizesValue = new KeySizes[]
		{
			new KeySizes(128, 256, 64)
		};
		this.LegalBlockSizesValue = new KeySizes[]
		{
			new KeySizes(128, 128, 0)
		};
		this.BlockSizeValue = 128;
		this.FeedbackSizeValue = 128;
		this.KeySizeValue = 256;
		this.ModeValue = CipherMode.CBC;
		// With no padding, a final CBC chunk whose length is not a multiple of 16 bytes makes the
		// transform's TransformFinalBlock throw.
		this.PaddingValue = PaddingMode.None;
	}

	public override void GenerateKey()
	{
		// The byte count comes from the key size in bits, e.g. 256 / 8 = 32.
		this.SetKey(CryptoRandom.mH(this.KeySizeValue / 8));
	}

	public override void GenerateIV()
	{
		this.SetIV(CryptoRandom.mH(this.BlockSizeValue / 8));
	}

	public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
	{
		ICryptoTransform result = new AesDecryptor(rgbKey, rgbIV, this.ModeValue, this.PaddingValue, this.FeedbackSizeValue);
		return result;
	}

	public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
	{
		ICryptoTransform result = new AesEncryptor(rgbKey, rgbIV, this.ModeValue, this.PaddingValue, this.FeedbackSizeValue);
		return result;
	}
}
}
