/*
 * Symmetric algorithm that accepts 128- or 192-bit keys, defaulting to 128, and hands out the
 * compact transforms. Setting a key also runs QRA.V over each 8-byte part.
 */
using System.Security.Cryptography;

namespace djo160V
{
	internal class QPw : QRA
	{
		public QPw()
		{
			QPw base1 = this;
			KeySizes[] keySizes = new KeySizes[1];
			// Min 128, max 192 and step 64 allow exactly two sizes: 16 bytes, where K3 reuses K1,
			// and 24 bytes, with three separate keys.
			keySizes[0] = new KeySizes(128, 192, 64);
			base1.LegalKeySizesValue = keySizes;
			base1.KeySizeValue = 128;
		}
		
		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
		{
			DesTransformCompact cryptoTransform = new DesTransformCompact(rgbKey, rgbIV, this.ModeValue, this.PaddingValue);
			return cryptoTransform;
		}
		
		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
		{
			EncryptTransformCompact cryptoTransform = new EncryptTransformCompact(rgbKey, rgbIV, this.ModeValue, this.PaddingValue);
			return cryptoTransform;
		}
		
		public override void LO(byte[] key)
		{
			base.LO(key);
			QRA.V(this.KeyValue, 0);
			QRA.V(this.KeyValue, 8);
			// Offsets 0 and 8 are processed for every key; offset 16 exists only in a 24-byte key.
			bool hasThirdKey = ((int)this.KeyValue.Length == 24);
			if (hasThirdKey)
			{
				QRA.V(this.KeyValue, 16);
			}
		}
	}
}
