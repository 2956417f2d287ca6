/*
 * Implements the integrity-protected variant. After the same prefix check as the plain packet,
 * processed bytes are also fed to a digest, and a 22-byte trailer of the marker pair 0xD3 0x14 and
 * a 20-byte value closes the data. Encrypt, or InitializeEncryption followed by FlushBuffer and
 * FinalizeStream, hashes the prefix, the data and the marker, then hands the digest to
 * CryptoUtil.H before enciphering. On decryption, ProcessInput stages input in mdcData and runs
 * whole blocks through the cipher into remainDataBufner. It passes all but the last 22 bytes to n
 * and the digest, and VerifyIntegrity checks those held bytes after all input. A version byte of 1
 * precedes the body.
 */
using System;
using System.Xml.Serialization;
using System.Security.Cryptography;

using ConnectionProperties;

namespace ConnectionProperties
{
	/// <summary>
	/// CFB mode with an IV of all 0's, protected by a modification detection code.
	/// </summary>
	internal sealed class SymmetricEncryptedIntegrityPacket : EncryptedPacket
	{
		#region Private Fields

		/// <summary>
		/// ReadHeader reads one byte into this and rejects anything but 1. ReadOutput writes it as
		/// the first body byte.
		/// </summary>
		private int version = 1;
		private int blockSize;
		private bool encrypt;
		private RsaCipher m_cipherR;
		/// <summary>
		/// Count of bytes staged in mdcData. ProcessInput keeps a partial-block remainder at the
		/// front between loop passes.
		/// </summary>
		private int mdcDataLen;
		// Contains the packet data
		private TextBuilder plainDataBuf = new TextBuilder();
		/// <summary>
		/// Holds the check-byte prefix until FlushBuffer prepends it to the first flushed run.
		/// During Decrypt it holds the bytes after the prefix.
		/// </summary>
		private TextBuilder remainEncBufCont = new TextBuilder();
		/// <summary>
		/// Cipher output not yet released. ProcessInput keeps the last 22 bytes here, so at end of
		/// input they are the trailer VerifyIntegrity examines.
		/// </summary>
		private TextBuilder remainDataBufner = new TextBuilder();
		/// <summary>
		/// Twice the 131072-byte read size used by ProcessInput.
		/// </summary>
		private byte[] mdcData = new byte[262144];
		/// <summary>
		/// Hash object from CryptoUtil.p(2). Decrypt and InitializeEncryption create it, and each
		/// later step feeds it in stream order, so the final value depends on that order.
		/// </summary>
		internal RsaCipher digest;
		#endregion

		#region Constructors

		public SymmetricEncryptedIntegrityPacket()
		{
			V(18);

			this.version = 1;
			this.encrypt = false;
			this.blockSize = 0;
			this.mdcDataLen = 0;
		}
		#endregion

		#region Public Methods

		public int GetVersion()
		{
			base.j();
			return this.version;
		}

		public byte[] GetOutput()
		{
			base.j();
			return this.plainDataBuf.m();
		}

		public int GetOutputLength()
		{
			base.j();
			return this.plainDataBuf.H();
		}
		#region Overrides

		public override int GetFormatVersion()
		{
			#region Codes
			int len = 1;

			return len;
			#endregion
		}
		#endregion
		#region Public extended Encryption/Decryption/Verify/Sign

		public void Decrypt(byte[] key, int keyOffset, int algorithm)
		{
			#region Codes

			try
			{
				this.encrypt = true;
				this.blockSize = CryptoUtil.t(algorithm) / 8;
				this.m_cipherR = CryptoUtil.G(algorithm, key, new byte[this.blockSize], true,
						CipherMode.CFB, PaddingMode.None);

				TextBuilder ivBuf = new TextBuilder();

				int remainDataSize = this.blockSize + 2;

				int buflen = this.blockSize * 2;
				byte[] dataBuf = new byte[buflen];
				int readLen;
				byte[] tmpB;
				int pos;

				// Same two-block read as the plain packet: collect up to buflen bytes, stopping
				// once a read returns zero or less.
				if (this.i())
				{
					readLen = 0;

					readLen = o(dataBuf, buflen);
					if ((readLen < buflen) && (this.N()))
					{
						pos = readLen;
						tmpB = new byte[buflen];

						while ((pos < buflen) && (this.N() && (readLen > 0)))
						{
							readLen = o(tmpB, buflen - pos);
							if (readLen <= 0)
							{
								break;
							}
							CryptoUtil.k(tmpB, 0, dataBuf, pos,
									readLen);
							pos += readLen;
						}

						readLen = pos;
					}

					buflen = CryptoUtil.eV(buflen, readLen);
				}
				else
				{// Byte array

					// Otherwise the source is the plainDataBuf contents, capped at two blocks.
					buflen = CryptoUtil.eV(buflen, this.GetOutputLength());
					CryptoUtil.k(this.GetOutput(), 0, dataBuf, 0, buflen);
				}

				if (buflen < remainDataSize)
				{
					throw new EdiException(130, "Not enough data.");
				}

				byte[] ivBufD = this.m_cipherR.p(dataBuf, 0, buflen, false);
				ivBuf.i(ivBufD);

				// For example, with blockSize 8, remainDataSize is 10, so bytes 7 and 9 and bytes
				// 6 and 8 must match, as InitializeEncryption wrote them.
				if ((ivBuf.GK(remainDataSize - 3) != ivBuf.GK(remainDataSize - 1))
						|| (ivBuf.GK(remainDataSize - 4) != ivBuf.GK(remainDataSize - 2)))
				{
					throw new EdiException(130, "The key is invalid.");
				}

				// The digest starts with the full blockSize+2 prefix, check bytes included, the
				// same bytes Encrypt hashes first.
				this.digest = CryptoUtil.p(2);

				CryptoUtil.w(this.digest, ivBuf.m(), remainDataSize);

				// The cipher is not rebuilt here, so later bytes continue with the same m_cipherR
				// object.
				this.remainEncBufCont.Gr(ivBuf);
				this.remainEncBufCont.Gi(remainDataSize);


				if (this.i())
				{
					this.remainDataBufner.Gr(this.remainEncBufCont);
					this.remainEncBufCont.a();
				}

			}
			catch (Exception ex)
			{
				throw new EdiException(ex, 130, CryptoUtil.NO(130));
			}
			#endregion
		}

		public void Decrypt(byte[] key, int keyOffset, int algorithm, TextBuilder plainData)
		{
			#region Codes
			try
			{
				this.Decrypt(key, keyOffset, algorithm);
				int offset = this.remainEncBufCont.H() + this.blockSize + 2;
				plainData.Gr(this.remainEncBufCont);
				plainData.C(this.m_cipherR.p(this.GetOutput(),
						offset, this.GetOutputLength()
								- offset, true));

				// The last 22 bytes are the trailer. The bytes before them go to the digest, the
				// trailer goes to remainDataBufner for VerifyIntegrity, and plainData is reduced
				// to the data; for example, 122 bytes leave 100.
				CryptoUtil.w(this.digest, plainData.m(), plainData.H() - 22);
				this.remainDataBufner.N(plainData.GP(plainData.H() - 22), 22);

				plainData.Gx(plainData.H() - 22);

			}
			catch (Exception ex)
			{
				throw new EdiException(ex, 130, CryptoUtil.NO(130));
			}
			#endregion
		}

		public void InitializeEncryption(byte[] key, int keyOffset, int algorithm)
		{
			#region Codes
			this.encrypt = false;
			this.blockSize = CryptoUtil.t(algorithm) / 8;

			TextBuilder tmpP = new TextBuilder();
			// Same prefix layout as the plain packet, but the cipher below keeps its zero IV with
			// no rebuild after the prefix.
			CryptoUtil.X(tmpP, this.blockSize + 2);
			// Repeat the last two prefix bytes as the check value.
			tmpP.r(tmpP.H() - 1, tmpP.GK(tmpP.H() - 3));
			tmpP.r(tmpP.H() - 2, tmpP.GK(tmpP.H() - 4));
			this.remainEncBufCont.Gr(tmpP);

			this.m_cipherR = CryptoUtil.G(algorithm, key,
					new byte[this.blockSize], false, CipherMode.CFB, PaddingMode.None);

			this.digest = CryptoUtil.p(2);
			#endregion
		}

		public void Encrypt(byte[] key, int keyOffset, int algorithm, byte[] plainData,
				int plainDataLen)
		{
			#region Codes
			try
			{
				this.InitializeEncryption(key, keyOffset, algorithm);
				// The hash order is prefix, data, then the two marker bytes. Decryption feeds the
				// digest in the same order, so the two values can match.
				CryptoUtil.w(this.digest, this.remainEncBufCont.m(),
						this.remainEncBufCont.H());
				CryptoUtil.w(this.digest, plainData, plainDataLen);

				byte[] mdcD = new byte[2];
				mdcD[0] = (byte)0xD3;
				mdcD[1] = (byte)0x14;
				CryptoUtil.m(this.digest, mdcD, 2);

				// t collects prefix, plaintext and marker, and is given to CryptoUtil.H with the
				// digest before all of t is enciphered in one final call.
				FileContent t = new FileContent();
				t.X(this.remainEncBufCont.m(), this.remainEncBufCont.H());
				t.X(plainData, plainDataLen);
				t.X(mdcD, 2);

				CryptoUtil.H(this.digest, t);

				this.plainDataBuf.i(this.m_cipherR.G(t.w(), 0, t.D(),
						true));
			}
			catch (Exception ex)
			{
				throw new EdiException(ex, 130, CryptoUtil.NO(130));
			}
			#endregion
		}

		public void VerifyIntegrity()
		{
			#region Codes
			bool modified = true;

			// Any trailer length other than 22 leaves modified true.
			if (remainDataBufner.H() == 22)
			{
				// 0xD3 indicates the MDC packet.
				if ((remainDataBufner.GK(0) == 0xD3) && (remainDataBufner.GK(1) == 0x14))
				{
					try
					{
						// H()-20 is 2 here, so only the marker bytes are hashed. This completes
						// the same input Encrypt hashed.
						CryptoUtil.m(this.digest, remainDataBufner.m(), remainDataBufner.H() - 20);
					}
					catch (Exception exc)
					{
						throw new EdiException(exc, 130, CryptoUtil.NO(130));
					}
					// With the two marker bytes dropped, the remaining 20 bytes are compared with
					// the finished digest.
					remainDataBufner.Gi(2);

					FileContent finalized = new FileContent();
					CryptoUtil.H(this.digest, finalized);

					modified = !finalized.w(remainDataBufner.m(),
							remainDataBufner.H());
				}
			}

			// A wrong length, a wrong marker or a digest mismatch all raise code 123 here.
			if (modified)
			{
				throw new EdiException(123, "The decrypted data was modified.");
			}
			remainDataBufner.a();
			#endregion
		}
		#endregion
		#endregion

		#region Protected methods
		protected internal override void ReadOutput(TextBuilder des)
		{
			#region Codes
			OpenPgpPacket.N(des, this.version, 1);

			if ((!this.B()) && (this.plainDataBuf.H() <= 0))
			{
				throw new EdiException(113, CryptoUtil.NO(113));
			}

			des.H(this.plainDataBuf.m(), this.plainDataBuf.H());
			#endregion
		}

		protected internal override void ReadHeader()
		{
			#region Codes
			this.version = this.Q(1);
			// Any version but 1 raises error 108 before the body is read.
			if (this.version != 1)
			{
				TextBuilder a = new TextBuilder();
				a.B("Do not support version ");
				a.l(this.version);
				a.G(" symmetrically encrypted integrity protected data packet.");

				throw new EdiException(108, a.w());
			}

			this.plainDataBuf.a();
			// length = -1
			S(this.plainDataBuf, -1);

			#endregion
		}

		protected internal override void ProcessInput()
		{
			#region Codes
			this.x = 0; // Clear the pending buffer.
			this.jff = 0; // Clear the ret buffer.

			byte[] buf = new byte[131072];
			bool readEOF = !this.N();
			int readLen = 0;

			// Keeps reading until end of input, a non-positive read, or more than 22 bytes in
			// remainDataBufner, so at least one byte can be released past the held-back trailer.
			do
			{
				readLen = o(buf, 131072);

				if ((!readEOF) && (base.k() == 0))
				{
					readEOF = true;
				}
				if (readLen > 0)
				{
					// Buffer the read data into small blocks
					CryptoUtil.k(buf, 0, this.mdcData, this.mdcDataLen, readLen);
					this.mdcDataLen += readLen;
				}

				if (this.mdcDataLen > 0)
				{// Left MDC buffer data something
					try
					{
						// For example, 37 staged bytes with blockSize 16 put 32 through the cipher
						// and move 5 to the front of mdcData.
						int readBlockLen = (this.mdcDataLen / this.blockSize)
								* this.blockSize;
						// At end of input, if the output still fits under 131072, the partial
						// block is processed too, with the final flag set.
						if (readEOF && (readBlockLen + this.jff < 131072))
						{
							if (this.encrypt)
							{
								remainDataBufner.C(this.m_cipherR.p(
										this.mdcData, 0, this.mdcDataLen, true));
							}
							else
							{
								remainDataBufner.C(this.m_cipherR.G(
										this.mdcData, 0, this.mdcDataLen, true));
							}

							this.mdcDataLen = 0;
						}
						else
						{
							if (this.encrypt)
							{
								remainDataBufner.C(this.m_cipherR.p(
										this.mdcData, 0, readBlockLen, false));
							}
							else
							{
								remainDataBufner.C(this.m_cipherR.G(
										this.mdcData, 0, readBlockLen, false));
							}

							if (readBlockLen < this.mdcDataLen)
							{
								CryptoUtil.k(this.mdcData, readBlockLen, this.mdcData, 0,
										this.mdcDataLen - readBlockLen);
								this.mdcDataLen -= readBlockLen;
							}
							else
							{
								this.mdcDataLen = 0;
							}
						}

					}
					catch (Exception ex)
					{
						throw new EdiException(ex, 130, CryptoUtil.NO(130));
					}

				}
			} while ((!readEOF) && (remainDataBufner.H() <= 22)
					&& (readLen > 0));

			// Releases all but the last 22 bytes. For example, holding 100 copies 78 into n,
			// hashes them and keeps 22.
			if (remainDataBufner.H() > 22)
			{
				CryptoUtil.k(this.remainDataBufner.m(), 0, this.n,
						this.jff, this.remainDataBufner.H()
								- 22);
				this.jff += this.remainDataBufner.H() - 22;
				try
				{
					CryptoUtil.w(this.digest, this.remainDataBufner.m(), this.remainDataBufner.H()
							- 22);
				}
				catch (CryptographicException ex)
				{
					throw new EdiException(ex, 130, CryptoUtil.NO(130));
				}

				this.remainDataBufner.Gi(this.remainDataBufner.H() - 22);
			}
			#endregion
		}

		protected internal override void FlushBuffer()
		{
			#region Codes
			TextBuilder outD = new TextBuilder();

			byte[] buf = this.n;
			int bufLen = this.jff;

			// The first flush puts the stored prefix ahead of the pending bytes in n, so it is
			// hashed and run through the cipher in the same stream.
			if (this.remainEncBufCont.H() > 0)
			{// Use pre-cached cipher parameter buffer
				outD.H(this.remainEncBufCont.m(), this.remainEncBufCont.H());
				this.remainEncBufCont.a();

				outD.H(this.n, this.jff);
				buf = outD.m();
				bufLen = outD.H();
			}

			int flushLen = bufLen / this.blockSize * this.blockSize;
			if (flushLen > 0)
			{
				byte[] tmpBuf;
				try
				{
					CryptoUtil.w(this.digest, buf, flushLen);
					if (this.encrypt)
					{
						tmpBuf = this.m_cipherR.p(buf, 0, flushLen, false);
					}
					else
					{
						tmpBuf = this.m_cipherR.G(buf, 0, flushLen, false);
					}
				}
				catch (Exception ex)
				{
					throw new EdiException(ex, 123, CryptoUtil.NO(123));
				}

				Q(tmpBuf, flushLen);
			}

			// For example, 37 bytes with blockSize 16 flush 32 and leave jff at 5, copied to the
			// front of n.
			this.jff = bufLen - flushLen;
			CryptoUtil.k(buf, flushLen, this.n, 0, this.jff);

			return;
			#endregion
		}

		protected internal override void FinalizeStream()
		{
			#region Codes
			TextBuilder output = new TextBuilder();

			try
			{
				FileContent tmpP = new FileContent();

				if (this.jff > 0)
				{// Use pre-cached data buffer
					tmpP.X(this.n, this.jff);
					CryptoUtil.w(this.digest, this.n, this.jff);
				}

				// Same trailer steps as Encrypt, so streamed output ends the way the one-shot form
				// does.
				byte[] mdcD = new byte[2];
				mdcD[0] = (byte)0xD3;
				mdcD[1] = (byte)0x14;
				CryptoUtil.m(this.digest, mdcD, 2);
				tmpP.X(mdcD, 2);
				CryptoUtil.H(digest, tmpP);

				if (this.encrypt)
				{
					output.i(this.m_cipherR.p(tmpP.w(), 0, tmpP.D(),
							true));
				}
				else
				{
					output.i(this.m_cipherR.G(tmpP.w(), 0, tmpP.D(),
							true));
				}
			}
			catch (Exception ex)
			{
				throw new EdiException(ex, 123, CryptoUtil.NO(123));
			}


			Q(output.m(), output.H());
			#endregion
		}
		#endregion

		#region Overrides

		public override string ToString()
		{
			#region Codes
			base.ToString();

			jfb.G("\r\n\tVersion: ");
			jfb.l(this.GetVersion());

			jfb.G("\r\n\tEncrypted Data: ");
			if (this.i() || this.B())
			{
				jfb.G("[Dynamic Data]");
				if (this.i())
				{
					jfb.G(", len = ");
					jfb.l(base.k());
				}
			}
			else
			{
				CryptoUtil.S(this.GetOutput(), GetOutputLength(), jfb);
			}

			return jfb.w();
			#endregion
		}
		#endregion
	}
}
