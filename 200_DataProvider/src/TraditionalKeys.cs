/*
 * Holds three 32-bit keys that Initialize sets to fixed starting values and then mixes with every
 * password byte. UpdateKeys advances the keys one byte at a time; NextKeyByte derives a byte from
 * key2 without changing any state. The parameterless constructor leaves all keys 0 until
 * Initialize is called.
 */
namespace DataProvider
{
    internal sealed class TraditionalKeys
    {
        private uint key0 = 0u;
        private uint key1 = 0u;
        private uint key2 = 0u;
        public TraditionalKeys() {
        }
        public TraditionalKeys(byte[] password) {
            Initialize(password);
        }
        public void Initialize(byte[] password) {
            key0 = 305419896u;
            key1 = 591751049u;
            key2 = 878082192u;
            UpdateKeysFromBuffer(password);
        }
        public byte NextKeyByte() {
            // Takes the low 16 bits of key2 with bit 1 forced on. If those bits are 0, num is 2,
            // and 2 * 3 = 6 shifted right by 8 gives byte 0.
            uint num = (key2 & 65535u) | 2u;
            byte result = (byte)(num * (num ^ 1u) >> 8);
            return result;
        }
        public void UpdateKeys(byte value) {
            key0 = Crc32.d(key0, value);
            key1 += (key0 & 255u);
            // uint arithmetic wraps modulo 2^32 here, since the code runs unchecked by default.
            key1 = key1 * 134775813u + 1u;
            key2 = Crc32.d(key2, (byte)(key1 >> 24));
        }
        public void UpdateKeysFromBuffer(byte[] data) {
            int num = 0;
            while (num < data.Length) {
                UpdateKeys(data[num]);
                num++;
            }
        }
    }
}
