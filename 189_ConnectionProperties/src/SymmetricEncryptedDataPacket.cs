/*
 * Implements a symmetrically encrypted data packet. Encrypt enciphers a prefix requested from
 * CryptoUtil.X for blockSize+2 bytes, whose last two bytes repeat the two before them, under a
 * zero IV, and then rebuilds the cipher from that enciphered prefix. Decrypt reads two blocks,
 * checks the repeated bytes to reject a wrong key, and rebuilds the cipher the same way. Body
 * bytes then flow through ProcessInput, which stages input in IVBuf and writes whole blocks into
 * the shared n/jff buffer, then FlushBuffer, then FinalizeStream for the remainder. Encrypt or
 * Decrypt must run first, because they set blockSize, m_cipherR and the encrypt flag that these
 * methods use.
 */
using System;
using System.Xml.Serialization;
using System.Security.Cryptography;

using ConnectionProperties;

namespace ConnectionProperties
{
	/// <summary>
	/// CFB mode with an IV of all 0's, resynchronized after the random prefix.
	/// </summary>
	internal sealed class SymmetricEncryptedDataPacket : EncryptedPacket
	{
		#region	Private Fields

		/// <summary>
		/// Cipher block size in bytes, CryptoUtil.t(algorithm)/8. It stays zero until Encrypt or
		/// Decrypt runs, and ProcessInput and FlushBuffer divide by it.
		/// </summary>
		private int blockSize;
		/// <summary>
		/// Chooses between m_cipherR.p (true, set by Decrypt) and m_cipherR.G (false, set by
		/// Encrypt) in every streaming method.
		/// </summary>
		private bool encrypt;
		private RsaCipher m_cipherR;
		private TextBuilder plainDataBuf = new TextBuilder();
		/// <summary>
		/// Body written by ReadOutput. Encrypt stores the enciphered prefix here, and the
		/// five-parameter Encrypt then passes the enciphered plaintext to C.
		/// </summary>
		private TextBuilder dataBufner = new TextBuilder();
		/// <summary>
		/// Streaming stage: ProcessInput appends each read here and processes it in whole blocks.
		/// Decrypt seeds it with the bytes read past the prefix.
		/// </summary>
		private TextBuilder IVBuf = new TextBuilder();
		#endregion

		#region	Public Methods

		public SymmetricEncryptedDataPacket()
		{
			V(9);
		}
		#region Overrides
		public override int GetFormatVersion()
		{
			#region Codes
			int len = 0;

			return len;
			#endregion
		}
		#endregion
		#region Public extended Encryption/Decryption/Verify/Sign
		public void Decrypt(byte[] key, int keyOffset, int algorithm)
		{
			#region Codes
			TextBuilder ivBuf;
			byte[] tmpB;


			try
			{
				this.encrypt = true;
				// For example, 128 from CryptoUtil.t gives blockSize 16, remainDataSize 18 and
				// buflen 32.
				this.blockSize = CryptoUtil.t(algorithm) / 8;
				this.m_cipherR = CryptoUtil.G(algorithm, key, new byte[this.blockSize], true,
						CipherMode.CFB, PaddingMode.None);

				// remainDataSize is the prefix length. buflen covers two blocks, so one cipher
				// call sees the whole prefix plus the start of the body.
				int remainDataSize = this.blockSize + 2;
				int buflen = this.blockSize * 2;
				byte[] dataBuf = new byte[buflen];

				// For streamed input, reads repeat until buflen bytes are collected or a read
				// returns zero or less, with pos tracking the fill level.
				if (this.i())
				{
					int pos = 0;
					pos = o(dataBuf, buflen);
					if ((pos < buflen) && this.N())
					{
						int readLen = pos;
						byte[] moreB = new byte[buflen];
						while ((pos < buflen) && (this.N() && (readLen > 0)))
						{
							readLen = o(moreB, buflen - pos);
							if (readLen <= 0)
							{
								break;
							}
							CryptoUtil.k(moreB, 0, dataBuf, pos, readLen);
							pos += readLen;
						}
					}
					// Caps buflen at what was actually read, so a source that ends early fails the
					// length check below.
					buflen = CryptoUtil.eV(buflen, pos);
				}
				else
				{
					// Otherwise buflen is capped by this.e(), and dataBuf is filled from this.l().
					buflen = CryptoUtil.eV(buflen, this.e());
					CryptoUtil.k(this.l(), 0, dataBuf, 0, buflen);
				}

				// Fewer than blockSize+2 bytes cannot hold the prefix; for example, 17 bytes with
				// blockSize 16 is rejected.
				if (buflen < remainDataSize)
				{
					throw new EdiException(130, "Not enough data.");
				}

				ivBuf = new TextBuilder();
				tmpB = this.m_cipherR.p(dataBuf, 0, buflen, false);

				ivBuf.i(tmpB);

				// With blockSize 16, byte 15 must equal byte 17 and byte 14 must equal byte 16,
				// the pair Encrypt duplicated. A mismatch is reported as an invalid key.
				if ((ivBuf.GK(remainDataSize - 3) != ivBuf.GK(remainDataSize - 1))
						|| (ivBuf.GK(remainDataSize - 4) != ivBuf.GK(remainDataSize - 2)))
				{
					throw new EdiException(130, "The key is invalid.");
				}

				// Rebuilds the cipher from the same key, with an IV from StringUtil.V over dataBuf
				// at offset 2 for blockSize bytes. This matches the rebuild in Encrypt, so both
				// sides continue from the same state.
				this.m_cipherR = CryptoUtil.G(algorithm, key,
						StringUtil.V(dataBuf, 2, this.blockSize), true, CipherMode.CFB, PaddingMode.None);

				this.plainDataBuf.N(dataBuf, buflen);
				this.plainDataBuf.Gi(remainDataSize);


				// In streaming mode, bytes already read past the prefix go to IVBuf so that
				// ProcessInput handles them before new input.
				if (this.i())
				{
					IVBuf.Gr(this.plainDataBuf);
					this.plainDataBuf.a();
				}
			}
			catch (Exception ex)
			{
				// The two checks above also throw code 130; they are caught here and rewrapped
				// with that same code.
				throw new EdiException(ex, 130, CryptoUtil.NO(130));
			}
			#endregion
		}

		public void Decrypt(byte[] key, int keyOffset, int algorithm, TextBuilder plainData)
		{
			#region Codes

			try
			{
				Decrypt(key, keyOffset, algorithm);
				// The body starts after the blockSize+2 prefix. For example, e() of 100 with
				// blockSize 16 passes 82 bytes from offset 18 with the final flag set.
				plainData.i(this.m_cipherR.p(this.l(), this.blockSize + 2,
						this.e() - this.blockSize - 2, true));
			}
			catch (Exception ex)
			{
				throw new EdiException(ex, 130, CryptoUtil.NO(130));
			}
			#endregion
		}

		public void Encrypt(byte[] key, int keyOffset, int algorithm)
		{
			#region Codes
			TextBuilder tmpP = new TextBuilder();

			try
			{
				this.encrypt = false;
				this.blockSize = CryptoUtil.t(algorithm) / 8;

				// The prefix is blockSize+2 long, so the two check bytes sit after one full block.
				CryptoUtil.X(tmpP, this.blockSize + 2);
				// Repeat the last two prefix bytes as the check value.
				tmpP.r(tmpP.H() - 1, tmpP.GK(tmpP.H() - 3));
				tmpP.r(tmpP.H() - 2, tmpP.GK(tmpP.H() - 4));
				this.plainDataBuf.Gr(tmpP);

				this.m_cipherR = CryptoUtil.G(algorithm, key,
						new byte[this.blockSize], false, CipherMode.CFB, PaddingMode.None);

				this.dataBufner.i(this.m_cipherR.G(this.plainDataBuf.m(), 0,
						this.plainDataBuf.H(), true));

				// Same rebuild as in Decrypt: the new IV comes from the enciphered prefix at
				// offset 2.
				this.m_cipherR = CryptoUtil.G(algorithm, key,
						StringUtil.V(this.dataBufner.m(), 2, this.blockSize), false,
						CipherMode.CFB, PaddingMode.None);
			}
			catch (Exception ex)
			{
				throw new EdiException(ex, 130, CryptoUtil.NO(130));
			}
			#endregion
		}

		public void Encrypt(byte[] key, int keyOffset, int algorithm, byte[] plainData, int plainDataLen)
		{
			#region Codes
			try
			{
				Encrypt(key, keyOffset, algorithm);
				// Only the body is added here, because the prefix is already in dataBufner from
				// the Encrypt call above.
				this.dataBufner.C(this.m_cipherR.G(plainData, 0, plainDataLen,
						true));
			}
			catch (Exception ex)
			{
				throw new EdiException(ex, 130, CryptoUtil.NO(130));
			}
			#endregion
		}
		#endregion
		#endregion

		#region Protected methods
		protected internal override void ProcessInput()
		{
			#region Codes
			this.x = 0; // Clear the pending buffer.
			this.jff = 0; // Clear the ret buffer.

			byte[] buf = new byte[131072];
			bool readEOF = !this.N();
			int readLen = 0;

			readLen = o(buf, 131072);

			// A zero from k() also counts as end of input, so the final-flag branch below can run.
			if ((!readEOF) && (this.k() == 0))
			{
				readEOF = true;
			}
			if (readLen > 0)
			{
				this.IVBuf.H(buf, readLen);
			}
			if (this.IVBuf.H() > 0)
			{
				try
				{
					// Whole blocks only: 37 staged bytes with blockSize 16 give a readBlockLen of
					// 32.
					int readBlockLen = (this.IVBuf.H() / this.blockSize)
							* this.blockSize;
					TextBuilder calcBuf = new TextBuilder();

					// At end of input, and only while readBlockLen plus jff stays under 131072,
					// everything staged, including a partial block, goes through the cipher with
					// the final flag set.
					if (readEOF
							&& (readBlockLen + this.jff < 131072))
					{
						if (this.encrypt)
						{
							calcBuf.i(this.m_cipherR.p(this.IVBuf.m(), 0,
									this.IVBuf.H(), true));
						}
						else
						{
							calcBuf.i(this.m_cipherR.G(
									this.IVBuf.m(), 0, this.IVBuf.H(),
									true));
						}

						this.IVBuf.a();

						CryptoUtil.k(calcBuf.m(), 0, this.n, this.jff, calcBuf
								.H());
						this.jff += calcBuf.H();
					}
					else
					{
						// Otherwise only readBlockLen bytes are processed with the final flag
						// false, and the rest is left in IVBuf for the next call.
						if (this.encrypt)
						{
							calcBuf.i(this.m_cipherR.p(
									this.IVBuf.m(), 0, readBlockLen, false));
						}
						else
						{
							calcBuf.i(this.m_cipherR.G(
									this.IVBuf.m(), 0, readBlockLen, false));
						}

						this.IVBuf.Gi(readBlockLen);

						CryptoUtil.k(calcBuf.m(), 0, this.n, this.jff, calcBuf
								.H());
						this.jff += readBlockLen;
					}

				}
				catch (Exception ex)
				{
					throw new EdiException(ex, 130, CryptoUtil.NO(130));
				}
			}
			#endregion
		}

		protected internal override void FlushBuffer()
		{
			#region Codes
			int flushLen;
			byte[] tmpBuf;

			if (plainDataBuf.H() > 0)
			{
				plainDataBuf.a();
			}

			// Rounds jff down to whole blocks; for example, jff 37 with blockSize 16 flushes 32.
			flushLen = this.jff / this.blockSize * this.blockSize;
			if (flushLen > 0)
			{
				try
				{
					if (this.encrypt)
					{
						tmpBuf = this.m_cipherR.p(this.n, 0, flushLen, false);
					}
					else
					{
						tmpBuf = this.m_cipherR.G(this.n, 0, flushLen, false);
					}
				}
				catch (Exception ex)
				{
					throw new EdiException(ex, 123, CryptoUtil.NO(123));
				}

				Q(tmpBuf, flushLen);
			}

			// The unflushed tail (5 bytes in that example) moves to the front of n, so later input
			// is appended after it.
			this.jff -= flushLen;
			CryptoUtil.k(this.n, flushLen, this.n, 0, this.jff);
			#endregion
		}

		protected internal override void FinalizeStream()
		{
			#region Codes
			TextBuilder outD = new TextBuilder();
			try
			{
				TextBuilder inD = new TextBuilder();

				// With jff at 0, the final cipher call gets an empty input.
				if (this.jff > 0)
				{
					inD.H(this.n, this.jff);
				}

				if (this.encrypt)
				{
					outD.i(this.m_cipherR.p(inD.m(), 0, inD.H(), true));
				}
				else
				{
					outD.i(this.m_cipherR.G(inD.m(), 0, inD.H(), true));
				}
			}
			catch (Exception ex)
			{
				throw new EdiException(ex, 123, CryptoUtil.NO(123));
			}
			Q(outD.m(), outD.H());
			#endregion
		}

		protected internal override void ReadOutput(TextBuilder des)
		{
			#region Codes

			// An empty body is an error unless B() returns true.
			if ((!this.B()) && (this.dataBufner.H() <= 0))
			{
				throw new EdiException(113, CryptoUtil.NO(113));
			}

			des.H(this.dataBufner.m(), this.dataBufner.H());
			#endregion
		}

		protected internal override void ReadHeader()
		{
			#region Codes
			this.dataBufner.a();
			// length = -1
			S(this.dataBufner, -1);
			#endregion
		}
		#endregion

		#region Overrides

		public override string ToString()
		{
			#region Codes
			base.ToString();

			jfb.G("\r\n\tEncrypted Data: ");
			// Packets where i() or B() is true show a placeholder, plus k() when i() is true.
			// Others pass l() and e() to CryptoUtil.S.
			if (this.i() || this.B())
			{
				jfb.G("[Dynamic Data]");
				if (this.i())
				{
					jfb.G(", len = ");
					jfb.l(this.k());
				}
			}
			else
			{
				CryptoUtil.S(this.l(), this.e(), jfb);
			}

			return jfb.w();
			#endregion
		}
		#endregion
	}
}
