/*
 * Builds and unpacks an integrity-protected encrypted packet with ID 18. Its plaintext is a random
 * prefix whose last two bytes repeat the two before them, then the data, then a 22-byte trailer
 * that starts 0xD3 0x14 and carries a hash over everything before it. EncryptWithIntegrity and
 * DecryptInto handle whole buffers after calling InitEncryption or InitDecryption. For streams,
 * FillReadBuffer, FlushFullBlocks and FlushFinalBlock need a matching Init call first to set
 * cipher, blockSize, decrypting and integrityHash. The hash is fed in stream order: prefix first,
 * then data, then the trailer header. When decrypting, the last 22 plaintext bytes are always held
 * back in decryptedBuffer so that VerifyIntegrity can check them once input ends.
 */
using System;

#pragma warning disable

namespace Ado.Email
{
	internal sealed class IntegrityProtectedDataPacket : EncryptedPacketBase
	{
		/// <summary>
		/// ParseBody overwrites this with the byte read from the packet and accepts only 1.
		/// </summary>
		private int version = 1;
		                                                                  // Version
		private int blockSize = 0;
		                                                                  // Cipher block length
		private bool decrypting = false;
		                                                                  // Is for the decryption?
		private CipherTransform cipher = null;
		                                                                  // The cipher
		private int pendingLength = 0;
		                                                                  // Crytable data length
		internal CipherTransform integrityHash = null;
		
		                                                                  // The hash for the integrity check
		private ByteBuffer2 bodyBuffer = new ByteBuffer2();
		                                                                  // The encrypted data
		private ByteBuffer2 prefixBuffer = new ByteBuffer2();
		                                                                  // The random prefix and check bytes
		private ByteBuffer2 decryptedBuffer = new ByteBuffer2();
		                                                                  // The decrypted data
		private byte[] pendingData = new byte[262144];
		                                                                  // Temp data for decryption

		public IntegrityProtectedDataPacket()
		                                                    // Constructs
			: base()
		{
			this.K(18);
			                                                              // The package ID

			this.version = 1;
			                                                              // Version
			this.decrypting = false;
			                                                              // Is for the decryption?
			this.blockSize = 0;
			                                                              // Cipher block length
			this.pendingLength = 0;
			                                                              // Crytable data length
		}
		/// <summary>
		/// GetVersion always returns the constant 1, but this returns the field that ParseBody
		/// fills, after the d() call that every getter here makes.
		/// </summary>
		public int GetVersionNumber()
		                                                    // Gets the version
		{
			d();

			int Result = this.version;

			return Result;
		}
		public byte[] GetPlainBytes()
		                                                    // Gets the packet data
		{
			d();

			// Despite the method name, bodyBuffer holds the packet's encrypted body: ParseBody
			// fills it from the packet, and EncryptWithIntegrity stores ciphertext in it.
			byte[] Result = this.bodyBuffer.w();

			return Result;
		}
		public int GetPlainLength()
		                                                    // Gets the packet data length
		{
			d();

			int Result = this.bodyBuffer.m();

			return Result;
		}

		/// <summary>
		/// Always 1, whatever version was parsed.
		/// </summary>
		public override int GetVersion()
		                                                    // Gets the version
		{
			int Result = 1;

			return Result;
		}

		public void InitDecryption(byte[] key, int keyLength, int algorithm)
		                                                    // Derives the decrypting data
		{
			try
			{
				// This flag sends FillReadBuffer, FlushFullBlocks and FlushFinalBlock down the
				// decrypt path, and the cipher below is built for the same direction.
				this.decrypting = true;
				                                                              // For decryption
				this.blockSize = PgpCipherHelper.I(algorithm) / 8;
				                                                              // Cipher block length
				this.cipher = PgpCipherHelper.J(algorithm, key, new byte[this.blockSize], true,
				                                                              // Creates the cipher
					System.Security.Cryptography.CipherMode.CFB,
					System.Security.Cryptography.PaddingMode.None);

				ByteBuffer2 checkBytes = new ByteBuffer2();
				                                                              // Check data

				int checkLength = this.blockSize + 2;                                         // Block size (encrypt first)
				// Two blocks are gathered. The first blockSize+2 bytes are the check prefix and
				// the rest is the start of the data; a 16-byte block gives checkLength 18 and
				// length 32.
				int length = this.blockSize * 2;
				                                                              // Length
				byte[] prefix = new byte[length];
				                                                              // Temp data

				int readLength, totalLength;
				                                                              // Data lenth
				byte[] chunk, decrypted;
				                                                              // Temp data
				if (this.C())
				                                                              // For dynamic data
				{
					readLength = 0;
					                                                          // Initializes the data length stored

					readLength = this.P(prefix, length);
					                                                          // Reads data
                    if (readLength < length && this.F())
                    // Not enough data for MDC, need continue.
                    {
                        // A short first read is topped up. Each later piece lands in the reused
                        // chunk and is appended to prefix at totalLength.
                        totalLength = readLength;
						chunk = new byte[length];
                        
                        while(true)
                        {
                            // Short-circuit order matters. P is called again only when prefix is
                            // not yet full, F() still holds and the previous read returned bytes.
                            // Its result is stored in readLength and also ends the loop when it is
                            // zero or less.
                            if (totalLength >= length || !this.F() || readLength <= 0 ||
                                (readLength = this.P(chunk, length - totalLength)) <= 0)
                                break;

                            PgpCipherHelper.F(chunk, 0, prefix, totalLength, readLength);
                            totalLength += readLength;
                        }
                        
						readLength = totalLength;
                    }
					// length becomes the count that is actually decrypted and checked, derived by
					// Lb from the two-block size and the bytes obtained.
					length = PgpCipherHelper.Lb(length, readLength);
					                                                          // Gets the compare length
				}
				else
				                                                              // For static data
				{
					// Static packets take the prefix from the body already parsed into bodyBuffer
					// instead of reading it.
					length = PgpCipherHelper.Lb(length, this.GetPlainLength());
					                                                          // Gets the compare length
					PgpCipherHelper.F(GetPlainBytes(), 0, prefix, 0, length);
					                                                          // Gets the data
				}

				// Both check bytes must be visible, so at least blockSize+2 bytes are needed, for
				// example 18 for a 16-byte block.
				if (length < checkLength)
				                                                              // Not enough data
				{
					throw new PgpException(130, "Not enough data.");
				}

				// The same cipher instance goes on to decrypt the rest of the body, so these bytes
				// are consumed from its CFB run and must not be fed through it again.
				decrypted = this.cipher.H(prefix, 0, length, false);
				                                                              // Decrypts the test data
				checkBytes.S(decrypted);
				                                                              // Gets the decrypted test bytes
				if (checkBytes.wA(checkLength - 3) != checkBytes.wA(checkLength - 1) || checkBytes.wA(checkLength - 4) != checkBytes.wA(checkLength - 2))
				{
					// The last two prefix bytes must repeat the two before them. With checkLength
					// 18, byte 15 must equal byte 17 and byte 14 must equal byte 16; a mismatch
					// means the key is wrong. The catch below rewraps this, like every error here,
					// as code 130.
					throw new PgpException(130, "The key is invalid.");
				}

				// Creates the hash for the integrity check
				this.integrityHash = PgpCipherHelper.t(2);
				// The whole prefix, random bytes and check bytes alike, is the first input to the
				// integrity hash, which matches the order used by EncryptWithIntegrity and
				// FlushFullBlocks.
				PgpCipherHelper.y(this.integrityHash, checkBytes.w(), checkLength);

				// After the prefix is skipped, prefixBuffer keeps the decrypted bytes beyond it,
				// 32 - 18 = 14 bytes for a 16-byte block, and these are already plaintext data.
				this.prefixBuffer.Mb(checkBytes);
				                                                              // Stores the temp data
				this.prefixBuffer.wq(checkLength);
				                                                              // Skips the random data and check bytes
				if (this.C())
				                                                              // For dynamic data
				{
					// For streamed input, the leftover plaintext moves into decryptedBuffer, so
					// FillReadBuffer hands it out ahead of newly decrypted data.
					this.decryptedBuffer.Mb(this.prefixBuffer);
					                                                          // Stores the data in the writing data stream
					this.prefixBuffer.d();
					                                                          // Clears the received buffer
				}
			}
			catch (System.Exception ex)
			{
				throw new PgpException(ex, 130, PgpCipherHelper.HJ(130));
			}
		}
		public void DecryptInto(byte[] key, int keyLength, int algorithm, ByteBuffer2 output)
		                                                    // Decrpyts the data
		{
			try
			{
				// InitDecryption has consumed length bytes of the body. dataOffset recovers that
				// count as the leftover plus blockSize+2, for example 14 + 16 + 2 = 32, so
				// decryption resumes exactly where the cipher stopped.
				this.InitDecryption(key, keyLength, algorithm);
				                                                              // Gets the key

				int dataOffset = this.prefixBuffer.m() + this.blockSize + 2;
				                                                              // Sets the encrypted data offset

				output.Mb(this.prefixBuffer);
				                                                              // Gets the check data

				output.A(this.cipher.H(GetPlainBytes(), dataOffset, GetPlainLength() - dataOffset, true));
				                                                              // Decrypts the encrypted data
				PgpCipherHelper.y(this.integrityHash, output.w(), output.m() - 22);
				// The last 22 bytes are the trailer. Everything before it, leftover prefix data
				// included, is hashed, and the trailer goes to decryptedBuffer for
				// VerifyIntegrity, so changes are only detected if VerifyIntegrity is called
				// afterwards.
				this.decryptedBuffer.n(output.ww(output.m() - 22), 22);
				output.wn(output.m() - 22);
			}
			catch (System.Exception ex)
			{
				throw new PgpException(ex, 130, PgpCipherHelper.HJ(130));
			}
		}
		public void InitEncryption(byte[] key, int keyLength, int algorithm)
		                                                    // Creates the encrypter for encryption
		{
			// This and the cipher below select the encrypt path for the stream methods.
			this.decrypting = false;
			                                                          // For encryption
			this.blockSize = PgpCipherHelper.I(algorithm) / 8;
			                                                          // Cipher block length

			ByteBuffer2 checkBytes = new ByteBuffer2();
			
			// Check bytes with the trailer header
			PgpCipherHelper.g(checkBytes, this.blockSize + 2);
			                                                          // Creates the random data and check bytes
			checkBytes.o(checkBytes.m() - 1, checkBytes.wA(checkBytes.m() - 3));
			checkBytes.o(checkBytes.m() - 2, checkBytes.wA(checkBytes.m() - 4));
			// prefixBuffer now holds blockSize+2 random bytes whose last two are copies of the two
			// before them, for example bytes 16 and 17 copying 14 and 15 with a 16-byte block.
			// This is the pattern InitDecryption tests, and FlushFullBlocks or
			// EncryptWithIntegrity emits it ahead of the data.
			this.prefixBuffer.Mb(checkBytes);
			                                                          // Stores the cheeck bytes with trailer header

			this.cipher = PgpCipherHelper.J(algorithm, key, new byte[this.blockSize], false,
			                                                          // Creates the encrypter
				System.Security.Cryptography.CipherMode.CFB,
				System.Security.Cryptography.PaddingMode.None);

			// Unlike SymmetricEncryptedDataPacket, the cipher is not rebuilt from the encrypted
			// prefix, so prefix, data and trailer form one continuous CFB run from the zero IV.
			this.integrityHash = PgpCipherHelper.t(2);
			                                                          // Creates the hash for the integrity check
		}
		public void EncryptWithIntegrity(byte[] key, int keyLength, int algorithm, byte[] data, int length)
		                                                    // Encrypts the data
		{
			try
			{
				this.InitEncryption(key, keyLength, algorithm);
				                                                          // Gets the key

				PgpCipherHelper.y(this.integrityHash, this.prefixBuffer.w(), this.prefixBuffer.m());
				// Hash input order is prefix, then data, then the trailer header, which is the
				// same order the decrypting side follows.
				PgpCipherHelper.y(this.integrityHash, data, length);
				byte[] trailer = new byte[2];
				trailer[0] = 0xD3;
				trailer[1] = 0x14;
				PgpCipherHelper.w(this.integrityHash, trailer, 2);
				// plain gathers the bytes to encrypt in the same order the hash saw them.
				DigestBuffer plain = new DigestBuffer();
				plain.t(this.prefixBuffer.w(), this.prefixBuffer.m());
				plain.t(data, length);
				plain.t(trailer, 2);
				// The hash is finished into plain after the trailer header, so plain ends with the
				// 20 bytes that VerifyIntegrity compares after skipping the header.
				PgpCipherHelper.U(integrityHash, plain);
				// Prefix, data and the 22-byte trailer are encrypted in one final call, giving
				// blockSize+2 + length + 22 bytes, for example 18 + 100 + 22 = 140.
				// CopyDecryptedTo writes these bytes out.
				this.bodyBuffer.S(this.cipher.C(plain.U(), 0, plain.d(), true));
				                                                          // Encrypts the data
			}
			catch (System.Exception ex)
			{
				throw new PgpException(ex, 130, PgpCipherHelper.HJ(130));
			}
		}
		public void VerifyIntegrity()
		                                                    // Checks the MDC
		{
			// Starting as true makes a trailer of the wrong size or with the wrong header fail as
			// well.
			bool modified = true;

			// Exactly 22 bytes must remain: the 0xD3 0x14 header followed by 20 hash bytes.
			if (decryptedBuffer.m() == 22 && decryptedBuffer.wA(0) == 0xD3 && decryptedBuffer.wA(1) == 0x14)
			{
				try
				{
					// m() - 20 is 2 here, so only the two header bytes are hashed. That completes
					// the input that began with the prefix.
					PgpCipherHelper.w(this.integrityHash, decryptedBuffer.w(), decryptedBuffer.m() - 20);
				}
				catch (System.Exception ex)
				{
					throw new PgpException(ex, 130, PgpCipherHelper.HJ(130));
				}

				// Skipping the header leaves the 20 stored hash bytes to compare against the
				// freshly finished digest.
				decryptedBuffer.wq(2);


				DigestBuffer digest = new DigestBuffer();
				PgpCipherHelper.U(this.integrityHash, digest);
				modified = !digest.n(decryptedBuffer.w(), decryptedBuffer.m());
			}

			if (modified)
			{
				throw new PgpException(123, "The decrypted data was modified.");
			}

			// This is reached only on success; a failed check throws first and leaves the buffer
			// unchanged.
			decryptedBuffer.d();
			                                                          // Clears the processed buffer
		}

		protected internal override void CopyDecryptedTo(ByteBuffer2 output)
		                                                    // Packets the body
		{
			// A single version byte precedes the encrypted body on output.
			BcpgPacket.q(output, this.version, 1);
			                                                              // The version
			if ((!this.U()) && (this.bodyBuffer.m() <= 0))
			                                                              // Do not have data
			{
				// An empty body is refused with code 113 unless U() holds.
				throw new PgpException(113, PgpCipherHelper.HJ(113));
			}

			output.t(this.bodyBuffer.w(), this.bodyBuffer.m());
			                                                              // Puts the encrypted data
		}
		protected internal override void ParseBody()
		                                                    // Body is parsed
		{
			// One byte is read as the version, and only 1 is parsed further.
			this.version = ((BcpgPacket)(this)).H(1);
			                                                              // Gets the version

			if (this.version == 1)
			                                                              // Need parse
			{
				// The rest of the packet, whatever its length, becomes the encrypted body.
				this.bodyBuffer.d();
				                                                          // Clears the data
				this.g(this.bodyBuffer, -1);
				                                                          // Reads the body data
			}
			else
			                                                              // Need not parse
			{
				ByteBuffer2 Result = new ByteBuffer2();
				                                                          // Error message
				Result.H("Do not support version ");
				// The message names the unsupported version number read from the packet.
				Result.n(this.version);
				Result.w(" symmetrically encrypted integrity protected data packet.");
				throw new PgpException(108, Result.y());
				                                                          // Error
			}
		}
		protected internal override void FillReadBuffer()
		                                                    // Reads and decrypts available data
		{
			// s is reset here and afterwards counts the bytes placed at the start of jfl.
			q = 0;
			
			s = 0;
			                                                              // Gets all data
			byte[] readBytes = new byte[131072];
			                                                              // Gets read data
			bool lastBlock = !this.F();
			                                                              // Gets if this is the last block

			int readLength = 0;
			                                                              // Gets the read length

			do
			{
				// Each pass reads up to 131072 bytes. pendingData is twice that size, which is
				// enough for a full read plus the under-one-block remainder carried from the
				// previous pass.
				readLength = this.P(readBytes, 131072);
				
				// Once y() reports zero, the pending bytes are finished with a final cipher call.
				if (this.y() == 0)
				                                                          // Reading is finished
				{
					lastBlock = true;
					                                                      // For the last block
				}

				if (readLength > 0)
				                                                          // Gets the read data
				{
					PgpCipherHelper.F(readBytes, 0, this.pendingData, this.pendingLength, readLength);
					this.pendingLength += readLength;
				}

				if (this.pendingLength > 0)
				                                                          // Have the data
				{
					try
					{
						// Only whole blocks go through non-final calls. For example, 100 pending
						// bytes with an 8-byte block give 96, and 4 bytes are carried over.
						int alignedLength = this.pendingLength / this.blockSize * this.blockSize;
						                                                  // Gets the block aligned size
						if (lastBlock && ((alignedLength + s) < 131072))
						// Finished and all cache size is larger than input
						{
							// s is still zero inside the loop, so the test above depends on
							// alignedLength alone. At the end of input, everything pending,
							// partial block included, is finished in one call.
							if (this.decrypting)
							                                              // For the encrypted data
							{
								// Gets all decrypted data
								this.decryptedBuffer.A(this.cipher.H(this.pendingData, 0, this.pendingLength, true));
							}
							else
							                                              // For the plain data
							{
								this.decryptedBuffer.A(this.cipher.C(this.pendingData, 0, this.pendingLength, true));
								                                          // Gets all encrypted data
							}

							// Everything pending has been consumed by the final call.
							this.pendingLength = 0;
							                                              // Clears the processed buffer
						}
						else
						                                                  // Not finished or output is full
						{
							if (this.decrypting)
							                                              // For the encrypted data
							{
								// Gets the assigned length of decrypted data
								this.decryptedBuffer.A(this.cipher.H(this.pendingData, 0, alignedLength, false));
							}
							else
							                                              // For the plain data
							{
								this.decryptedBuffer.A(this.cipher.C(this.pendingData, 0, alignedLength, false));
								
								                                          // Gets the assigned length of encrypted data
							}

							// The unaligned tail is moved to the front of pendingData for the next
							// pass.
							if (alignedLength < this.pendingLength)
							                                              // If not aligned
							{
								// Skips the processed data
								PgpCipherHelper.F(pendingData, alignedLength, pendingData, 0, this.pendingLength - alignedLength);
								this.pendingLength -= alignedLength;
							}
							else
							{
								this.pendingLength = 0;
							}
						}
					}
					catch (System.Exception ex)
					{
						throw new PgpException(ex, 130, PgpCipherHelper.HJ(130));
					}
				}

			} while (!lastBlock && this.decryptedBuffer.m() <= 22 && readLength > 0);

			// The loop keeps reading until more than 22 bytes are decrypted, input ends or a read
			// returns nothing. The last 22 bytes may be the trailer, so only the bytes before them
			// are released.
			if (this.decryptedBuffer.m() > 22)
			{
				// For example, with 100 bytes buffered, 78 are copied into jfl at s and hashed,
				// and 22 stay behind for VerifyIntegrity or the next call.
				PgpCipherHelper.F(decryptedBuffer.w(), 0, jfl, s, decryptedBuffer.m() - 22);
				s += decryptedBuffer.m() - 22;
				try
				{
					PgpCipherHelper.y(this.integrityHash, decryptedBuffer.w(), decryptedBuffer.m() - 22);
				}
				catch (System.Security.Cryptography.CryptographicException ex)
				{
					throw new PgpException(ex, 130, PgpCipherHelper.HJ(130));
				}
				decryptedBuffer.wq(decryptedBuffer.m() - 22);
			}
		}
		protected internal override void FlushFullBlocks()
		                                                    // Outputs a block data
		{
			ByteBuffer2 combined = new ByteBuffer2();
			byte[] source = jfl;
			int length = s;

			// On the first call after InitEncryption, prefixBuffer holds the check prefix. It is
			// placed in front of the pending data so it is hashed and processed first, and it is
			// cleared so this happens only once.
			if (this.prefixBuffer.m() > 0)
			// the result of previous round
			{
				combined.t(prefixBuffer.w(), prefixBuffer.m());
				prefixBuffer.d();

				combined.t(jfl, s);

				source = combined.w();
				length = combined.m();
			}

			// For example, an 18-byte prefix plus 100 data bytes with 16-byte blocks gives 118
			// bytes; 112 are processed and 6 are carried over.
			int alignedLength = length / this.blockSize * this.blockSize;
			                                                              // Gets the block aligned data
			if (alignedLength > 0)
			                                                              // Is block aligned
			{
				byte[] output;
				try
				{
					// The hash takes the aligned bytes before they go through the cipher, so when
					// encrypting it covers plaintext in order.
					PgpCipherHelper.y(this.integrityHash, source, alignedLength);

					if (this.decrypting)
					                                                      // Decrypt.
					{ 
						output = this.cipher.H(source, 0, alignedLength, false);
						                                                  // Gets the block aligned data
					}
					else
					{ 							                          // Encrypt
						output = this.cipher.C(source, 0, alignedLength, false);
						                                                  // Gets the block aligned encrypted data
					}
				}
				catch (System.Exception ex)
				{
					// Failures during the flush are reported with code 123, not the 130 used by
					// the Init paths.
					throw new PgpException(ex, 123, PgpCipherHelper.HJ(123));
				}

				this.C(output, alignedLength);
				                                                              // Outputs the block aligned data
			}

			// The carried tail is copied to the front of jfl for the next call or FlushFinalBlock.
			s = length - alignedLength;
			                                                              // Gets the left data length
			PgpCipherHelper.F(source, alignedLength, jfl, 0, s);
			                                                              // Gets the no block aligned data
		}
		protected internal override void FlushFinalBlock()
		                                                    // Outputs the remainder data
		{
			ByteBuffer2 output = new ByteBuffer2();
			                                                              // Temp data

			try
			{
				// The remaining partial data, the trailer header and the finished hash are
				// encrypted in one final call. The output therefore ends with the 22-byte trailer
				// that VerifyIntegrity checks.
				DigestBuffer data = new DigestBuffer();
				                                                              // Temp data
				if (s > 0)
				                                                              // Have data
				{
					data.t(jfl, s);
					                                                          // Copy data
					PgpCipherHelper.y(this.integrityHash, jfl, s);
				}

				byte[] trailer = new byte[2];
				trailer[0] = 0xD3;
				trailer[1] = 0x14;
				PgpCipherHelper.w(this.integrityHash, trailer, 2);

				data.t(trailer, 2);
				// Finishing the hash here appends the 20 hash bytes after the trailer header in
				// data.
				PgpCipherHelper.U(this.integrityHash, data);

				if (this.decrypting)
				// For the encrypted data
				{
					// Gets the remainder data
					output.S(this.cipher.H(data.U(), 0, data.d(), true));
				}
				else
				// For the plain data
				{
					// Gets the remainder data and the MDC
					output.S(this.cipher.C(data.U(), 0, data.d(), true));
				}
			}
			catch (System.Exception ex)
			{
				throw new PgpException(ex, 123, PgpCipherHelper.HJ(123));
			}

			// Output happens after the catch, so nothing is written if the final cipher call
			// fails.
			this.C(output.w(), output.m());
			                                                              // Outputs the remainder data
		}

		public override string ToString()
		{
			// The return value of base.ToString() is discarded; the text is read from p after this
			// class appends its fields.
			base.ToString();

			this.p.w(Environment.NewLine + "\tVersion: ");
			this.p.n(this.GetVersionNumber());
			this.p.w(Environment.NewLine + "\tEncrypted Data: ");

			string Result;
			// Streamed packets have no stored body to show, so only a marker and, when C() holds,
			// the length from y() are printed.
			if (this.C() || this.U())
			{
				// Is dynamic data
				this.p.w("[Dynamic Data]");
				
				if (this.C())
				{
					// Is dynamic data
					this.p.w(", len = ");
					this.p.n(this.y());
					
					// Length
				}
			}
			else
			{
				// Is static data
				PgpCipherHelper.t(this.GetPlainBytes(), this.GetPlainLength(), this.p);
				
				// Encrypted data
			}

			// The full text accumulated in p is returned.
			Result = this.p.y();

			return Result;
		}
	}
}
