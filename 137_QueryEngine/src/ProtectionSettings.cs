/*
 * Holds whether protection is on, plus two keys. PrimaryKey is 32 bytes from
 * DbUtilities.GetRandomBytes for each instance. SecondaryKey is decoded from keySource, or when no
 * key is decoded it comes from SymmetricCipher.j, and stays null if that call throws.
 */
using System;

namespace QueryEngine
{
	internal class ProtectionSettings : Disposable
	{
		public ProtectionSettings(string keySource, bool isProtected)
		{
			this.IsProtected = isProtected;
			if (!this.IsProtected)
			{
				this.PrimaryKey = null;
				this.SecondaryKey = null;
				return;
			}
			this.PrimaryKey = DbUtilities.GetRandomBytes(32);
			byte[] array = null;
			if (!StringUtil.wF(keySource))
			{
				try
				{
					array = StringUtil.jj(keySource);
				}
				catch (Exception e)
				{
					// A keySource that fails to decode raises ArgumentException, with the decoding
					// error as its inner exception.
					throw new ArgumentException("The encryption key could not be decoded.", nameof(keySource), e);
				}
			}
			if (array == null)
			{
				byte[] array2 = new byte[] { 0, 0, 0, 0, 0, 0, 0 };
				byte[] array3 = null;
				try
				{
					array3 = SymmetricCipher.j(StringUtil.jU(array2), "ENCRYPTED_KEY_PLACEHOLDER");
				}
				catch (Exception)
				{
				}
				this.SecondaryKey = array3;
				return;
			}
			if (array.Length == 32)
			{
				this.SecondaryKey = array;
				return;
			}
			// Other lengths are fitted to 32 bytes: a 16-byte key fills the first 16 and leaves
			// the rest zero, and a 40-byte key keeps only its first 32.
			this.SecondaryKey = new byte[32];
			ByteCopy.x(array, 0, this.SecondaryKey, 0, Math.Min(array.Length, 32));
		}

		public void Clear()
		{
		}

		public readonly bool IsProtected;
		public readonly byte[] PrimaryKey;
		public readonly byte[] SecondaryKey;

		public static ProtectionSettings Default = new ProtectionSettings(null, false);
	}
}
