/*
 * Symmetric cipher that Initialize sets up once with key, IV, mode and padding, then takes data
 * slices whose isFinal flag marks the last one.
 */
using System.Security.Cryptography;

namespace BigQueryConnector
{
    internal interface ICipherTransform
    {
        void Initialize(string algorithm, byte[] key, byte[] iv, bool encrypt, CipherMode mode, PaddingMode padding, string options);
        byte[] Encrypt(byte[] data, int offset, int count, bool isFinal);
        byte[] Decrypt(byte[] data, int offset, int count, bool isFinal);
        /// <summary>
        /// Transform writes into a caller-supplied output array instead of returning a new one.
        /// </summary>
        void Transform(byte[] input, int offset, byte[] output, bool isFinal);
        byte[] EncryptBlock(byte[] data, int offset, int count, bool isFinal);
        byte[] DecryptBlock(byte[] data, int offset, int count, bool isFinal);
    }
}
