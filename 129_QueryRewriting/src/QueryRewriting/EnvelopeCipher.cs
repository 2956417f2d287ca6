/*
 * Envelope encryption: Seal encrypts the data under a session key from RandomBytes(32), then
 * encrypts that session key under the caller's key with a random keyIv, and returns keyIv,
 * encrypted key and encrypted data concatenated. Open slices the same layout back apart and
 * decrypts in reverse order. Both layers use CreateCipher, so Seal and Open share one cipher
 * setup.
 */
using System;
using System.Security.Cryptography;

namespace QueryRewriting {
internal class EnvelopeCipher {
public byte[] Seal(byte[] key, byte[] data) {
byte[] iv = new byte[16];
byte[] sessionKey = RandomBytes(32);
byte[] keyIv = RandomBytes(16);
byte[] encryptedData = this.Encrypt(sessionKey, iv, data);
byte[] encryptedKey = this.Encrypt(key, keyIv, sessionKey);
byte[] result = Concat(keyIv, encryptedKey, encryptedData);
return result;
}
public byte[] Open(byte[] key, byte[] sealedData) {
byte[] iv = new byte[16];
byte[] keyIv = this.Slice(sealedData, 0, 16);
// Open expects the encrypted session key to take exactly 32 bytes at offset 16; everything from
// offset 48 is data, so a 100-byte input gives 52 data bytes.
byte[] encryptedKey = this.Slice(sealedData, 16, 32);
byte[] encryptedData = this.Slice(sealedData, 48, sealedData.Length - 16 - 32);
byte[] sessionKey = this.Decrypt(key, keyIv, encryptedKey);
byte[] data = this.Decrypt(sessionKey, iv, encryptedData);
byte[] result = data;
return result;
}
private byte[] RandomBytes(int length) {
SecureRandom random = new SecureRandom();
random.d(length);
random.d();
byte[] bytes = random.c();
return bytes;
}
private byte[] Concat(byte[] first, byte[] second, byte[] third) {
byte[] buffer = new byte[first.Length + second.Length + third.Length];
BufferCopy.d((System.Array)first, 0, (System.Array)buffer, 0, first.Length);
BufferCopy.d((System.Array)second, 0, (System.Array)buffer, first.Length, second.Length);
BufferCopy.d((System.Array)third, 0, (System.Array)buffer, first.Length + second.Length, third.Length);
byte[] result = buffer;
return result;
}
private byte[] Slice(byte[] source, int offset, int length) {
byte[] buffer = new byte[length];
BufferCopy.d((System.Array)source, offset, (System.Array)buffer, 0, length);
byte[] result = buffer;
return result;
}
private byte[] Encrypt(byte[] key, byte[] iv, byte[] data) {
SymmetricTransform cipher;
byte[] result;
// Null or empty input yields an empty array without touching the cipher; Decrypt repeats these
// steps and differs only in calling d() instead of n().
if (data == null || data.Length <= 0) {
result = new byte[0];
} else {
cipher = this.CreateCipher();
cipher.A(key);
cipher.x(iv);
cipher.L(data);
cipher.n();
result = cipher.c();
}
return result;
}
private byte[] Decrypt(byte[] key, byte[] iv, byte[] data) {
SymmetricTransform cipher;
byte[] result;
if (data == null || data.Length <= 0) {
result = new byte[0];
} else {
cipher = this.CreateCipher();
cipher.A(key);
cipher.x(iv);
cipher.L(data);
cipher.d();
result = cipher.c();
}
return result;
}
private SymmetricTransform CreateCipher() {
SymmetricTransform transform = new SymmetricTransform();
transform.O(2);
transform.k(3);
SymmetricTransform result = transform;
return result;
}
}
}
