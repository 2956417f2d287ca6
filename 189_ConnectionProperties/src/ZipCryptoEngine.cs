/*
 * Keeps three 32-bit keys that InitializeKeys sets to fixed starting values and then stirs with
 * each byte of data. UpdateKeys advances the keys by one byte, and GetKeystreamByte derives one
 * output byte from key2 without changing the keys. The parameterless constructor leaves all three
 * keys at zero until InitializeKeys runs.
 */
namespace ConnectionProperties
{
    internal sealed class ZipCryptoEngine
    {
        private uint key0;
        private uint key1;
        private uint key2;

        public ZipCryptoEngine()
        {
        }
        public ZipCryptoEngine(byte[] data)
        {
            InitializeKeys(data);
        }
        public void InitializeKeys(byte[] data)
        {
            this.key0 = 305419896;
            this.key1 = 591751049;
            this.key2 = 878082192;
            this.UpdateKeysFromBuffer(data);
        }
        public byte GetKeystreamByte()
        {
            // Uses only the low 16 bits of key2 with bit 1 forced on; because the keys stay
            // unchanged here, callers must advance them with UpdateKeys.
            uint num = (this.key2 & 65535) | 2;
            byte result = (byte)(num * (num ^ 1) >> 8);
            return result;
        }
        public void UpdateKeys(byte value)
        {
            // The order matters: key1 uses the new key0, and key2 uses the top byte of the new
            // key1. The uint arithmetic wraps modulo 2^32.
            this.key0 = Crc32Calculator.r(this.key0, value);
            this.key1 += (this.key0 & 255u);
            this.key1 = this.key1 * 134775813u + 1u;
            this.key2 = Crc32Calculator.r(this.key2, (byte)(this.key1 >> 24));
        }
        public void UpdateKeysFromBuffer(byte[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                this.UpdateKeys(data[i]);
            }
        }
    }
}
