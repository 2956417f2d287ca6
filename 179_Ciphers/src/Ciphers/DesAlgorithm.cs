/*
 * Defines a cipher algorithm with a 64-bit block and a 64-bit key. It passes the key, IV, mode and
 * padding on to separate transform classes, which do the actual work. A key reaches base.SetKey
 * only through the override here. That override first compares all eight bytes against two fixed
 * tables and throws CryptographicException on a match. GenerateKey also goes through SetKey, so
 * random keys are checked the same way.
 */
namespace Ciphers {
	internal class DesAlgorithm : CipherBase {
		/// <summary>
		/// IsWeakKey compares these rows byte for byte. Each row has exactly eight bytes, which
		/// matches the inner loop bound of 8.
		/// </summary>
		private static byte [][] weakKeys = {
			new byte [] {   1,   1,   1,   1,   1,   1,   1,   1},
			new byte [] { 254, 254, 254, 254, 254, 254, 254, 254},
			new byte [] {  31,  31,  31,  31,  14,  14,  14,  14},
			new byte [] { 224, 224, 224, 224, 241, 241, 241, 241}
		};

		/// <summary>
		/// IsSemiWeakKey compares these rows in the same way that weakKeys is used.
		/// </summary>
		private static byte [][] semiWeakKeys = {
			new byte [] {   1, 254,   1, 254,   1, 254,   1, 254},
			new byte [] { 254,   1, 254,   1, 254,   1, 254,   1},
			new byte [] {  31, 224,  31, 224,  14, 241,  14, 241},
			new byte [] { 224,  31, 224,  31, 241,  14, 241,  14},
			new byte [] {   1, 224,   1, 224,   1, 241,   1, 241},
			new byte [] { 224,   1, 224,   1, 241,   1, 241,   1},
			new byte [] {  31, 254,  31, 254,  14, 254,  14, 254},
			new byte [] { 254,  31, 254,  31, 254,  14, 254,  14},
			new byte [] {   1,  31,   1,  31,   1,  14,   1,  14},
			new byte [] {  31,   1,  31,   1,  14,   1,  14,   1},
			new byte [] { 224, 254, 224, 254, 241, 254, 241, 254},
			new byte [] { 254, 224, 254, 224, 254, 241, 254, 241}
		};

		public DesAlgorithm () {
			// KeySizes(64, 64, 0) admits exactly one size, 64 bits, and the same applies to the
			// legal block sizes below.
			this.LegalKeySizesValue = new System.Security.Cryptography.KeySizes [] {
				new System.Security.Cryptography.KeySizes (64, 64, 0)
			};
			this.LegalBlockSizesValue = new System.Security.Cryptography.KeySizes [] {
				new System.Security.Cryptography.KeySizes (64, 64, 0)
			};
                        BlockSizeValue = 64;
                        FeedbackSizeValue = 64;
                        KeySizeValue = 64;
                        ModeValue = System.Security.Cryptography.CipherMode.CBC;
                        PaddingValue= System.Security.Cryptography.PaddingMode.None;
		}

		public override System.Security.Cryptography.ICryptoTransform CreateDecryptor (byte [] rgbKey, byte [] rgbIV)
		{
			// The mode and padding are passed as values at call time, so later changes to them do
			// not reach a transform that was already returned.
			System.Security.Cryptography.ICryptoTransform o;
                        o = new BlockCipherTransform3 (rgbKey, rgbIV, this.ModeValue, 
                            this.PaddingValue);
                        return o;
		}

		public override System.Security.Cryptography.ICryptoTransform CreateEncryptor (byte [] rgbKey, byte [] rgbIV)
		{
                        return new ResourceDecryptor (rgbKey, rgbIV, this.ModeValue, 
                            this.PaddingValue);
		}

		public override void GenerateKey ()
		{
                    // 64 / 8 gives an 8-byte key. Because it goes through SetKey, a generated key
                    // that matches either table throws instead of being stored.
                    SetKey (CryptoHelper2.GenerateRandomBytes (KeySizeValue / 8));
		}

		public override void GenerateIV ()
		{
                    // The IV length comes from the feedback size, 64 / 8 = 8 bytes, which equals
                    // the block size set in the constructor.
                    this.SetIV (CryptoHelper2.GenerateRandomBytes (this.FeedbackSizeValue
                        / 8));
		}
                
                public override void SetKey (byte []  value)
                {
                    ValidateKey (value, 0);
                    base.SetKey (value);
                }
                
                protected static void ValidateKey(byte [] key, int offset) {
                   // The weak table is checked first. A match in either table throws, so only a
                   // key that differs from all 16 rows passes.
                   if (IsWeakKey (key, 0) || IsSemiWeakKey (key, 0))
                   {
                       throw new System.Security.Cryptography.CryptographicException ("Wrong  key parity");
                   }
                }

                public static bool IsSemiWeakKey (byte [] key, int offset)
                {
                    // Each row is compared starting at key[offset]. The inner loop stops at the
                    // first byte that differs, so one stays true only when all eight bytes match.
                    // A key shorter than offset + 8 throws IndexOutOfRangeException only if its
                    // bytes keep matching a row up to its end.
                    for (int i = 0; (i < semiWeakKeys.Length) ; i++) {
                        bool one = true;
                        for (int j = 0; (j < 8); j++) {
                           one = (semiWeakKeys [i] [j] == key [j + offset]);
                           if (!one)
                              break;
                        }
                        if (one)
                            return true;
                     }
                     return false;
                }

                public static bool IsWeakKey (byte [] key, int offset)
                {
                    // This works the same way as IsSemiWeakKey, but against weakKeys. For example,
                    // eight bytes of 1 match the first row and return true.
                    for (int i = 0; (i < weakKeys.Length) ; i++) {
                        bool one = true;
                        for (int j = 0; (j < 8); j++) {
                           one = (weakKeys [i] [j] == key [j + offset]);
                           if (!one)
                              break;
                        }
                        if (one)
                            return true;
                     }
                     return false;
                }
	}
}
