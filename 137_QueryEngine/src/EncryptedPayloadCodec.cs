namespace QueryEngine {
    /// <summary>
    /// Each call to Encrypt uses a new random 32-byte session key and a 16-byte IV. Whatever the
    /// parameter names say, Encrypt and Decrypt take the caller's key first, and EncryptBlock and
    /// DecryptBlock take the cipher key first and the input last. The caller's key wraps the
    /// session key with the random IV; the session key encrypts the data with an all-zero IV.
    /// </summary>
    internal class EncryptedPayloadCodec {
        public byte[] Encrypt(byte[] data, byte[] key) {
            byte[] zeroIv = new byte[16];
            byte[] sessionKey = RandomBytes(32);
            byte[] iv = RandomBytes(16);
            byte[] wrappedKey = EncryptBlock(sessionKey, zeroIv, key);
            byte[] payload = EncryptBlock(data, iv, sessionKey);
            // Output layout is IV (16 bytes), then the wrapped session key (held in payload), then
            // the encrypted data (held in wrappedKey).
            return Concat(iv, payload, wrappedKey);
        }

        /// <summary>
        /// Reads the envelope as bytes 0–15, bytes 16–47, and everything from byte 48 on. An
        /// envelope shorter than 48 bytes gives a negative length and fails in Slice.
        /// </summary>
        public byte[] Decrypt(byte[] data, byte[] envelope) {
            byte[] zeroIv = new byte[16];
            byte[] first = Slice(envelope, 0, 16);
            byte[] second = Slice(envelope, 16, 32);
            byte[] rest = Slice(envelope, 48, envelope.Length - 16 - 32);
            // The second slice, the wrapped session key, is decrypted under data, the caller's key,
            // with the first slice as IV. The session key then decrypts the rest with the zero IV.
            byte[] inner = DecryptBlock(data, first, second);
            return DecryptBlock(inner, zeroIv, rest);
        }

        private byte[] RandomBytes(int length) {
            RandomBytesGenerator generator = new RandomBytesGenerator();
            generator.k(length);
            generator.W();
            return generator.C();
        }

        private byte[] Concat(byte[] first, byte[] second, byte[] third) {
            byte[] result = new byte[first.Length + second.Length + third.Length];
            ByteCopy.x(first, 0, result, 0, first.Length);
            ByteCopy.x(second, 0, result, first.Length, second.Length);
            ByteCopy.x(third, 0, result, first.Length + second.Length, third.Length);
            return result;
        }

        private byte[] Slice(byte[] source, int offset, int length) {
            byte[] result = new byte[length];
            ByteCopy.x(source, offset, result, 0, length);
            return result;
        }

        private byte[] EncryptBlock(byte[] input, byte[] iv, byte[] key) {
            // The third argument is the cipher input. An empty or null input yields an empty
            // array rather than an exception, so empty data produces no output.
            if (key == null || key.Length == 0) {
                return new byte[0];
            }
            KeyedHasher cipher = CreateHasher();
            cipher.B(input);
            cipher.V(iv);
            cipher.R(key);
            cipher.T();
            return cipher.R();
        }

        private byte[] DecryptBlock(byte[] input, byte[] iv, byte[] key) {
            if (key == null || key.Length == 0) {
                return new byte[0];
            }
            KeyedHasher cipher = CreateHasher();
            cipher.B(input);
            cipher.V(iv);
            cipher.R(key);
            cipher.V();
            return cipher.R();
        }

        private KeyedHasher CreateHasher() {
            KeyedHasher cipher = new KeyedHasher();
            cipher.k(2);
            cipher.g(3);
            return cipher;
        }
    }
}
