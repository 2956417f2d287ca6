/*
 * Sets up a cipher with 128-bit blocks and keys of 128, 192 or 256 bits, defaulting to a 256-bit
 * key, CBC and no padding. GenerateKey and GenerateIV pass a byte count (256 / 8 = 32 for the key,
 * 16 for the IV) to TOW.Hg and store the result through pF and pE, which clone it.
 */
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;

namespace reo220Q
{
	internal class TKf : SymmetricCipherBase
	{
		public TKf()
		{
			base.LegalKeySizesValue = new KeySizes[]
			{
				new KeySizes(128, 256, 64)
			};
			base.LegalBlockSizesValue = new KeySizes[]
			{
				new KeySizes(128, 128, 0)
			};
			this.BlockSizeValue = 128;
			this.FeedbackSizeValue = 128;
			this.KeySizeValue = 256;
			this.ModeValue = CipherMode.CBC;
			this.PaddingValue = PaddingMode.None;
		}

		public override void GenerateKey()
		{
			this.pF(TOW.Hg(this.KeySizeValue / 8));
		}

		public override void GenerateIV()
		{
			this.pE(TOW.Hg(this.BlockSizeValue / 8));
		}

		/// <summary>
		/// ModeValue (CipherMode)7 selects TOS with the key alone; every other mode uses TKL, or
		/// TKW for encryption, with the IV, padding and feedback size.
		/// </summary>
		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
		{
			bool flag = this.ModeValue == (CipherMode)7;
			ICryptoTransform result;
			if (flag)
			{
				result = new TOS(rgbKey, false);
			}
			else
			{
				result = new TKL(rgbKey, rgbIV, this.ModeValue, this.PaddingValue, this.FeedbackSizeValue);
			}
			return result;
		}

		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
		{
			bool flag = this.ModeValue == (CipherMode)7;
			ICryptoTransform result;
			if (flag)
			{
				result = new TOS(rgbKey, true);
			}
			else
			{
				result = new TKW(rgbKey, rgbIV, this.ModeValue, this.PaddingValue, this.FeedbackSizeValue);
			}
			return result;
		}
	}
}
