/*
 * Computes a CBC-MAC through the HashAlgorithm pipeline. Input is gathered into a buffer of P()/8
 * bytes, and each full buffer is run through a CBC encryptor, whose chaining carries the running
 * state from block to block. HashCore and AppendByte flush a full buffer only when more data
 * arrives, so the last block, even when full, is left for HashFinal. HashFinal then calls
 * Initialize, so the same instance can hash again.
 */
using System;
using System.Security.Cryptography;

namespace QueryEngine {
	internal sealed class CbcMac : HashAlgorithm {
		private BlockCipher m_SymAlgo;
		private ICryptoTransform m_encryptor;
		private byte[] m_key;
		private byte[] m_IV;
		private byte[] m_roundSizedBuffer;
		private int m_bufferLength;

		private CbcMac() {
		}

		/// <summary>
		/// By default the IV is a new 16-byte array, the hash size is P()/2 bits and padding is
		/// Zeros.
		/// </summary>
		public CbcMac(BlockCipher symAlgo, byte[] key) : this(symAlgo, key, new byte[16], symAlgo.P() / 2, PaddingMode.Zeros) {
		}

		public CbcMac(BlockCipher symAlgo, byte[] key, byte[] iv, int hashSize, PaddingMode paddingMode) {
			HashSizeValue = hashSize;
			m_SymAlgo = symAlgo;
			// These settings are written onto the caller's cipher object itself, not onto a copy.
			m_SymAlgo.Mode = CipherMode.CBC;
			m_SymAlgo.Padding = paddingMode;
			m_key = key;
			m_IV = iv;
			m_roundSizedBuffer = new byte[symAlgo.P() / 8];
			// Runs last because it reads the cipher, key, IV and buffer assigned above.
			Initialize();
		}

		public override void Initialize() {
			m_bufferLength = 0;
			for (int i = 0; i < m_roundSizedBuffer.Length; i++) {
				m_roundSizedBuffer[i] = 0;
			}
			// A reusable encryptor is kept between hashes; otherwise a new one is built from the
			// stored key and IV.
			if (m_encryptor == null || !m_encryptor.CanReuseTransform) {
				m_encryptor = m_SymAlgo.CreateEncryptor(m_key, m_IV);
			}
		}

		public void AppendByte(byte data) {
			// A full buffer is encrypted in place only when another byte arrives, so a full final
			// block stays buffered for HashFinal.
			if (m_bufferLength == m_roundSizedBuffer.Length) {
				try {
					m_encryptor.TransformBlock(m_roundSizedBuffer, 0, m_roundSizedBuffer.Length, m_roundSizedBuffer, 0);
				} catch (Exception ex) {
					throw new CryptographicException(ex.ToString());
				}
				m_bufferLength = 0;
			}
			byte[] buffer = m_roundSizedBuffer;
			int index = m_bufferLength;
			m_bufferLength = index + 1;
			buffer[index] = data;
		}

		protected override void HashCore(byte[] data, int offset, int count) {
			int blockSize = m_roundSizedBuffer.Length;
			int remainingFree = blockSize - m_bufferLength;
			Exception ex;
			// Example with 16-byte blocks: 10 bytes buffered and count 30 gives remainingFree 6.
			// Those 6 fill and flush the buffer, the loop encrypts 16 bytes straight from data,
			// and the last 8 bytes are buffered. If count equals remainingFree, the buffer ends up
			// full with no flush.
			if (count > remainingFree) {
				Array.Copy(data, offset, m_roundSizedBuffer, m_bufferLength, remainingFree);
				try {
					m_encryptor.TransformBlock(m_roundSizedBuffer, 0, blockSize, m_roundSizedBuffer, 0);
				} catch (Exception ex2) {
					ex = ex2;
					throw new CryptographicException(ex.ToString());
				}
				m_bufferLength = 0;
				count -= remainingFree;
				offset += remainingFree;
				// Strictly greater, so after the loop count is between 1 and blockSize and the
				// tail always goes to the buffer.
				while (count > blockSize) {
					try {
						m_encryptor.TransformBlock(data, offset, blockSize, m_roundSizedBuffer, 0);
					} catch (Exception ex3) {
						ex = ex3;
						throw new CryptographicException(ex.ToString());
					}
					count -= blockSize;
					offset += blockSize;
				}
			}
			Array.Copy(data, offset, m_roundSizedBuffer, m_bufferLength, count);
			m_bufferLength += count;
		}

		protected override byte[] HashFinal() {
			byte[] result;
			try {
				result = m_encryptor.TransformFinalBlock(m_roundSizedBuffer, 0, m_bufferLength);
			} catch (Exception ex) {
				throw new CryptographicException(ex.ToString());
			}
			// When the final input was a whole block, only the first P()/8 bytes of the
			// transform's output are kept, and any further bytes are dropped.
			if (m_bufferLength == m_SymAlgo.P() / 8) {
				byte[] toReturn = new byte[m_SymAlgo.P() / 8];
				Array.Copy(result, 0, toReturn, 0, toReturn.Length);
				result = toReturn;
			}
			Initialize();
			return result;
		}
	}
}
