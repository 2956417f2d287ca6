/*
 * Holds the key material for one encryption setting. When disabled, both keys are null. When
 * enabled, randomKey comes from ColumnBinder.xP(32), and derivedKey comes from the decoded key
 * text or, when no text is decoded, from a built-in fallback.
 */
using System;

namespace QueryEngine
{
    internal class EncryptionSettings : CacheEntry2
    {
        /// <summary>
        /// Shared disabled instance whose two keys are null.
        /// </summary>
        internal static EncryptionSettings Default = new EncryptionSettings(null, false);

        public readonly byte[] randomKey;
        public readonly byte[] derivedKey;
        public readonly bool useEncryption;

        public EncryptionSettings(string keyText, bool enabled)
        {
            this.useEncryption = enabled;

            if (!this.useEncryption)
            {
                randomKey = derivedKey = null;
            }
            else
            {
                randomKey = ColumnBinder.xP(32);

                byte[] array = null;
                if (!StringUtil.yv(keyText))
                {
                    // A decoding failure is rethrown as ArgumentException naming keyText, with the
                    // original exception kept as the inner exception.
                    try { array = StringUtil.GJ(keyText); } catch (Exception e) { throw new ArgumentException("The encryption key could not be decoded.", nameof(keyText), e); }
                }

                // Reached when decoding was skipped or returned null. If Cipher2.B throws,
                // derivedKey stays null.
                if (array == null)
                {
                    byte[] pad = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
                    byte[] decpad = null;

                    try
                    {
                        decpad = Cipher2.B(StringUtil.vr(pad), "ENCRYPTED_DEFAULT_KEY_PLACEHOLDER");
                    }
                    catch (Exception)
                    {
                    }

                    derivedKey = decpad;
                }
                else if (array.Length == 32)
                {
                    derivedKey = array;
                }
                else
                {
                    // Any other length gets a new 32-byte buffer, and the count passed to Clock.Y
                    // is capped at 32. Example: a 40-byte key passes 32 and a 20-byte key passes
                    // 20.
                    derivedKey = new byte[32];
                    Clock.Y(array, 0, derivedKey, 0, Math.Min(array.Length, 32));
                }
            }
        }

        public void oc()
        {
        }
    }
}
