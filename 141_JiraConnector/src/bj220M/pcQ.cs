/*
 * Cipher settings with 128-bit blocks and 128, 192 or 256-bit keys, defaulting to a 256-bit key,
 * CBC and no padding. Mode value 7 gets the pcR transform, built from the key and an encrypt flag
 * only. Every other mode gets pce to encrypt or pcF to decrypt, each built with the current mode,
 * padding and feedback size.
 */
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace bj220M {
	internal class pcQ : pci {
		public pcQ() {
			KeySizes[] sizes = new KeySizes[1];
			// Minimum 128, maximum 256, step 64, so 128, 192 and 256 bits are the legal key sizes.
			sizes[0] = new KeySizes(128, 256, 64);
			LegalKeySizesValue = sizes;
			sizes = new KeySizes[1];
			sizes[0] = new KeySizes(128, 128, 0);
			LegalBlockSizesValue = sizes;
			BlockSizeValue = 128;
			FeedbackSizeValue = 128;
			KeySizeValue = 256;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;
		}

		public override void GenerateKey() {
			// Requests KeySizeValue / 8 bytes, for example 32 for the default 256-bit key; the IV
			// below gets BlockSizeValue / 8 = 16 bytes.
			@or(pge.Yc(KeySizeValue / 8));
		}

		public override void GenerateIV() {
			ox(pge.Yc(BlockSizeValue / 8));
		}

		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV) {
			ICryptoTransform transform;
			if (ModeValue == (CipherMode)7) {
				transform = new pcR(rgbKey, false);
			} else {
				transform = new pcF(rgbKey, rgbIV, ModeValue, PaddingValue, FeedbackSizeValue);
			}
			return transform;
		}

		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV) {
			ICryptoTransform transform;
			if (ModeValue == (CipherMode)7) {
				transform = new pcR(rgbKey, true);
			} else {
				transform = new pce(rgbKey, rgbIV, ModeValue, PaddingValue, FeedbackSizeValue);
			}
			return transform;
		}
	}
}
