/*
 * Parses, writes and decrypts a version 1 AEAD-encrypted data packet. nEC reads the header
 * (cipher, AEAD algorithm, chunk size octet, nonce) and naK writes it back. T must be called with
 * the session key before decryption, because it allocates the chunk buffer that ProcessChunks
 * fills. Ciphertext arrives in blocks through nEH and as a remainder through nEL. ProcessChunks
 * splits it into chunks of 2^(octet+6) bytes plus a tag, each decrypted with a nonce and
 * associated data built from chunkIndex, and finally checks a closing tag over the total plaintext
 * length.
 */
using System;

namespace rys250J
{
	internal sealed class XQS : XBn
	{
		private byte cipherAlgorithm;

		private byte aeadAlgorithm;

		/// <summary>
		/// Chunk size is 1 &lt;&lt; (value + 6) bytes; nEC accepts 0 to 16.
		/// </summary>
		private int chunkSizeOctet;

		private byte[] iv;

		private byte[] encryptedData;

		private bool keyInitialized;

		private int pendingLength;

		/// <summary>
		/// Holds one chunk of ciphertext plus its tag; the final tag may also sit partly in its
		/// tail.
		/// </summary>
		private byte[] chunkBuffer;

		private int chunkLength;

		/// <summary>
		/// Sum of decrypted bytes, bound into the final tag's associated data.
		/// </summary>
		private long totalPlainLength;

		/// <summary>
		/// Counts decrypted chunks; it is XORed into the nonce and written into the associated
		/// data.
		/// </summary>
		private long chunkIndex;

		private byte[] sessionKey;

		private edS cipher;

		private byte[] pendingBuffer = new byte[262144];

		public XQS()
			: base()
		{
			l(20);
			cipherAlgorithm = 9;
			aeadAlgorithm = 2;
			chunkSizeOctet = 6;
			chunkIndex = 0L;
			pendingLength = 0;
			chunkLength = 0;
			totalPlainLength = 0L;
		}

		/// <summary>
		/// Resets all chunk state and copies the key. For the default octet 6 the buffer is (1
		/// &lt;&lt; 12) = 4096 bytes plus the tag length.
		/// </summary>
		public void T(byte[] key, int keyLength)
		{
			l();
			keyInitialized = true;
			int chunkSize = 1 << chunkSizeOctet + 6;
			chunkBuffer = new byte[chunkSize + Xih.Vc(aeadAlgorithm)];
			chunkLength = 0;
			totalPlainLength = 0L;
			sessionKey = XYn.q(key, 0, keyLength);
		}

		protected internal override void naK(hXc output)
		{
			// Writing needs a nonce and either data held in memory or s() being true.
			bool ready = iv != null && (this.s() || encryptedData != null);
			if (!ready)
			{
				throw new htc(113, Xih.VG(113));
			}
			XBk.k(output, 1, 1);
			XBk.k(output, (int) cipherAlgorithm, 1);
			XBk.k(output, (int) aeadAlgorithm, 1);
			XBk.k(output, chunkSizeOctet, 1);
			output.k(iv, iv.Length);
			ready = encryptedData == null;
			if (!ready)
			{
				output.k(encryptedData, encryptedData.Length);
			}
		}

		protected internal override void nEC()
		{
			int version = s(1);
			int nonceLength;
			string message;
			bool supported = version == 1;
			if (!supported)
			{
				throw new htc(108, String.Concat(@"Do not support version ", version, @" AEAD Encrypted Data Packet."));
			}
			cipherAlgorithm = (byte) s(1);
			aeadAlgorithm = (byte) s(1);
			// The nonce length is computed before the algorithm check, so only the 15-byte case is
			// ever used.
			nonceLength = GetNonceLength(aeadAlgorithm);
			supported = aeadAlgorithm == 2;
			if (!supported)
			{
				message = String.Concat(@"Do not support AEAD Algorithm ID ", aeadAlgorithm);
				throw new htc(108, message);
			}
			chunkSizeOctet = s(1);
			supported = chunkSizeOctet >= 0 && chunkSizeOctet <= 16;
			if (!supported)
			{
				message = String.Concat(@"Do not support AEAD chunk size octet ", chunkSizeOctet);
				throw new htc(108, message);
			}
			// When j() is true, the nonce is read into a fixed array and the data is left null;
			// otherwise both are read through y.
			supported = !this.j();
			if (!supported)
			{
				iv = new byte[nonceLength];
				P(iv, nonceLength);
				encryptedData = null;
			}

			else
			{
				iv = y(nonceLength);
				encryptedData = y(-1);
			}
		}

		public override string ToString()
		{
			l();
			base.ToString();
			U.G("\r\n\tVersion: 1");
			U.G("\r\n\tCipher Algorithm: ");
			U.G(Xih.rG(cipherAlgorithm));
			U.G("\r\n\tAEAD Algorithm: ");
			U.G(Xih.rc(aeadAlgorithm));
			U.G("\r\n\tChunk Size: ");
			U.i(chunkSizeOctet);
			U.G("\r\n\tIV: ");
			string result;
			bool flag = iv == null;
			if (!flag)
			{
				Xih.HH(iv, iv.Length, U);
			}
			U.G("\r\n\tEncrypted Data: ");
			flag = !this.j() && !this.s();
			if (!flag)
			{
				U.G("[Dynamic Data]");
				flag = !this.j();
				if (!flag)
				{
					U.G(@", len = ");
					U.i(h());
				}
			}
			result = U.V();
			return result;
		}

		public override int nEm()
		{
			int kind = 4;
			return kind;
		}

		/// <summary>
		/// Reads up to 128 KiB at a time into pendingBuffer and decrypts it at once, growing kug to
		/// exactly the needed size. finished becomes true once h() reaches 0, which makes
		/// ProcessChunks treat the end of input as the final tag.
		/// </summary>
		protected internal override void nEH()
		{
			K = 0;
			kuh = 0;
			byte[] readBuffer = new byte[131072];
			bool finished = !k();
			int read = 0;
			byte[] decrypted, grown;
			bool flag;
			do
			{
				read = P(readBuffer, 131072);
				flag = finished || h() != 0;
				if (!flag)
				{
					finished = true;
				}
				flag = read <= 0;
				if (!flag)
				{
					Xih.j(readBuffer, 0, pendingBuffer, pendingLength, read);
					pendingLength += read;
				}
				flag = pendingLength <= 0;
				if (!flag)
				{
					try
					{
						decrypted = ProcessChunks(pendingBuffer, 0, pendingLength, finished);
						pendingLength = 0;
						flag = decrypted == null || !(decrypted.Length > 0);
						if (!flag)
						{
							flag = decrypted.Length + kuh <= kug.Length;
							if (!flag)
							{
								grown = new byte[decrypted.Length + kuh];
								XWP.h(kug, 0, grown, 0, kuh);
								kug = grown;
							}
							XWP.h(decrypted, 0, kug, kuh, decrypted.Length);
							kuh += decrypted.Length;
							break;
						}
					}
					catch (System.Exception ex)
					{
						throw new htc(ex, 130, Xih.VG(130));
					}
				}
				flag = !finished && read > 0;
			} while (flag);
		}

		protected internal override void nEg()
		{
			throw new htc(123, Xih.VG(112));
		}

		/// <summary>
		/// Decrypts whatever is left in kug as the final input; without T, eBg.elh is passed on
		/// unchanged.
		/// </summary>
		protected internal override void nEL()
		{
			try
			{
				byte[] data = eBg.elh;
				bool flag = !keyInitialized;
				if (!flag)
				{
					data = ProcessChunks(kug, 0, kuh, true);
				}
				b(data, data.Length);
				kuh = 0;
			}
			catch (System.Exception ex)
			{
				throw new htc(ex, 130, Xih.VG(130));
			}
		}

		/// <summary>
		/// 13 bytes: N() with the top two bits set, version 1, cipher, AEAD algorithm, chunk octet,
		/// then the 8-byte chunkIndex at offsets 5-12.
		/// </summary>
		private byte[] BuildAssociatedData()
		{
			byte[] data = new byte[13];
			data[0] = (byte) (((XBk)this).N() | 192);
			data[1] = 1;
			data[2] = cipherAlgorithm;
			data[3] = aeadAlgorithm;
			data[4] = (byte) chunkSizeOctet;
			XYn.O(chunkIndex, data, 5, 8);
			byte[] result = data;
			return result;
		}

		/// <summary>
		/// Decryption state survives between calls: a partially filled chunkBuffer is completed on
		/// the next call. A new cipher is created whenever a chunk starts empty.
		/// </summary>
		private byte[] ProcessChunks(byte[] data, int offset, int length, bool isFinal)
		{
			XYc output = new XYc();
			int total = length;
			int chunkCapacity = chunkBuffer.Length;
			int tagLength = Xih.Vc(aeadAlgorithm);
			int processed = 0;
			byte[] result;
			while (processed < total)
			{
				byte[] associatedData, nonce;
				int remaining, space, count;
				bool lastChunk;
				byte[] tag;
				int tagPart;
				byte[] plain, expected;
				bool flag = !(chunkLength == 0);
				if (!flag)
				{
					associatedData = BuildAssociatedData();
					nonce = new byte[iv.Length];
					ComputeNonce(nonce);
					cipher = Xih.S(cipherAlgorithm, aeadAlgorithm, sessionKey, nonce, associatedData, tagLength, true);
				}
				remaining = total - processed;
				flag = chunkLength >= chunkCapacity;
				if (!flag)
				{
					space = chunkCapacity - chunkLength;
					count = space <= remaining ? space : remaining;
					XWP.h(data, offset + processed, chunkBuffer, chunkLength, count);
					chunkLength += count;
					processed += count;
					remaining -= count;
				}
				// On final input, fewer than tagLength bytes left means the input ends in the
				// closing tag rather than another chunk.
				lastChunk = isFinal && chunkLength <= chunkCapacity && remaining < tagLength;
				flag = chunkLength != chunkCapacity && !lastChunk;
				if (!flag)
				{
					tag = new byte[tagLength];
					flag = !lastChunk;
					if (!flag)
					{
						// The tag's head is taken from the chunk tail and its rest from the input:
						// with a 16-byte tag and 0 bytes remaining, all 16 come from the chunk,
						// leaving chunkLength - 16 bytes to decrypt.
						tagPart = tagLength - remaining;
						chunkLength -= tagPart;
						XWP.h(chunkBuffer, chunkLength, tag, 0, tagPart);
						XWP.h(data, offset + processed, tag, tagPart, remaining);
					}
					flag = chunkLength <= 0;
					if (!flag)
					{
						plain = cipher.V(chunkBuffer, 0, chunkLength, true);
						totalPlainLength += plain.Length;
						output.W(plain);
						chunkLength = 0;
						chunkIndex++;
					}
					flag = !lastChunk;
					if (!flag)
					{
						// The closing tag is checked after the last chunk has advanced chunkIndex;
						// a mismatch throws code 130.
						expected = ComputeFinalTag();
						flag = XYn.z(expected, tag);
						if (!flag)
						{
							throw new htc(130, @"Invalid final AEAD authentication tag.");
						}
						break;
					}
				}
			}
			result = output.s();
			return result;
		}

		/// <summary>
		/// The associated data is the 13-byte header plus the total plaintext length at offset 13,
		/// and the tag is produced over empty input.
		/// </summary>
		private byte[] ComputeFinalTag()
		{
			int tagLength = Xih.Vc(aeadAlgorithm);
			byte[] header = BuildAssociatedData();
			byte[] associatedData = new byte[21];
			XWP.h(header, 0, associatedData, 0, header.Length);
			XYn.O(totalPlainLength, associatedData, 13, 8);
			byte[] nonce = new byte[iv.Length];
			ComputeNonce(nonce);
			cipher = Xih.S(cipherAlgorithm, aeadAlgorithm, sessionKey, nonce, associatedData, tagLength, false);
			byte[] tag = cipher.d(eBg.elh, 0, 0, true);
			return tag;
		}

		private int GetNonceLength(int algorithm)
		{
			int length;
			bool other = !(algorithm == 2);
			if (!other)
			{
				length = 15;
			}

			else
			{
				length = 16;
			}
			return length;
		}

		/// <summary>
		/// Copies the nonce and XORs its last 8 bytes with chunkIndex; for a 15-byte nonce that is
		/// bytes 7-14.
		/// </summary>
		private void ComputeNonce(byte[] nonce)
		{
			Xih.j(iv, 0, nonce, 0, nonce.Length);
			int position = nonce.Length - 8;
			long value = XYn.wq(nonce, position, 8) ^ chunkIndex;
			XYn.O(value, nonce, position, 8);
		}
	}

}
