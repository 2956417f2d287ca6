/*
 * Moves an encrypted packet body through a CFB cipher, one way or the other. s or G sets up
 * decryption or encryption around a prefix of blockSize+2 bytes, whose last two bytes repeat the
 * two bytes before them. It then rebuilds the cipher with an IV taken from the encrypted prefix. b
 * and c run the setup and then one pass over a whole buffer. nEH, nEg and nEL stream data through
 * pending and kug, where kuh is the fill count of kug. The decrypting flag set during setup
 * decides whether every later step calls X or h, so setup must run first.
 */
using System;
using System.Security.Cryptography;
namespace rys250J
{
	internal sealed class Xir : XBn
	{
		/// <summary>
		/// Cipher block length in bytes: Xih.c(algorithm)/8, so a result of 128 gives 16.
		/// </summary>
		private int blockSize;
		private bool decrypting;
		private edS cipher;
		private hXc prefix = new hXc();
		/// <summary>
		/// Input bytes not yet passed through the cipher. nEH adds to it and removes whole blocks
		/// from its front.
		/// </summary>
		private hXc pending = new hXc();
		private hXc encrypted = new hXc();
		public Xir()
		{
			this.l(9);
		}
		/// <summary>
		/// Always reports 0.
		/// </summary>
		public override int nEm()
		{
			int num = 0;
			return num;
		}
		/// <summary>
		/// Decryption setup. It reads two blocks, checks the repeated prefix bytes as a key test,
		/// and leaves the cipher ready for the rest of the body.
		/// </summary>
		public void s(byte[] key, int keyLength, int algorithm)
		{
			try
			{
				XBk packet = this;
				this.decrypting = true;
				this.blockSize = Xih.c(algorithm) / 8;
				this.cipher = Xih.r(algorithm, key, new byte[this.blockSize], true, CipherMode.CFB, PaddingMode.None);
				// With 16-byte blocks, prefixLength is 18 and the first read asks for 32 bytes.
				int prefixLength = this.blockSize + 2;
				int length = this.blockSize * 2;
				byte[] buffer = new byte[length];
				bool flag = this.j();
				if (flag)
				{
					int read = 0;
					read = this.P(buffer, length);
					// A short first read is topped up in a loop. The loop stops once the buffer is
					// full, k() turns false, or a read returns nothing.
					if ((read < length) && this.k())
					{
						int total = read;
						byte[] more = new byte[length];
						while ((total < length) && this.k() && read > 0)
						{
							read = this.P(more, length - total);
							if (read <= 0)
							{
								break;
							}
							Xih.j(more, 0, buffer, total, read);
							total += read;
						}
						read = total;
					}
					length = Xih.sf(length, read);
				}
				else
				{
					length = Xih.sf(length, packet.k());
					Xih.j(packet.d(), 0, buffer, 0, length);
				}
				// Fewer decrypted bytes than the prefix means the check bytes cannot be reached.
				flag = (length < prefixLength);
				if (flag)
				{
					throw new htc(130, "Not enough data.");
				}
				hXc decrypted = new hXc();
				decrypted.y(this.cipher.X(buffer, 0, length, false));
				// With prefixLength 18, bytes 15 and 17 must match, and bytes 14 and 16 must
				// match. Otherwise the key is rejected.
				flag = (decrypted.Gi(prefixLength - 3) != decrypted.Gi(prefixLength - 1) || decrypted.Gi(prefixLength - 4) != decrypted.Gi(prefixLength - 2));
				if (flag)
				{
					throw new htc(130, "The key is invalid.");
				}
				// The cipher is rebuilt with an IV made by XYn.q from the raw bytes at offset 2
				// with blockSize length, so later data decrypts from the right point.
				this.cipher = Xih.r(algorithm, key, XYn.q(buffer, 2, this.blockSize), true, CipherMode.CFB, PaddingMode.None);
				this.prefix.d(buffer, length);
				this.prefix.GP(prefixLength);
				flag = this.j();
				// In the streaming case, the bytes read past the prefix are moved into pending so
				// that nEH decrypts them first.
				if (flag)
				{
					this.pending.LO(this.prefix);
					this.prefix.c();
				}
			}
			catch (Exception inner)
			{
				throw new htc(inner, 130, Xih.VG(130));
			}
		}
		/// <summary>
		/// Decrypts a whole in-memory body in one pass. It skips the blockSize+2 prefix bytes and
		/// writes the plaintext to output.
		/// </summary>
		public void b(byte[] key, int keyLength, int algorithm, XYZ output)
		{
			try
			{
				XBk packet = this;
				this.s(key, keyLength, algorithm);
				output.A(this.cipher.X(packet.d(), this.blockSize + 2, packet.k() - this.blockSize - 2, true));
			}
			catch (Exception inner)
			{
				throw new htc(inner, 130, Xih.VG(130));
			}
		}
		/// <summary>
		/// Encryption setup. It makes a prefix of blockSize+2 bytes, copies the bytes at -3 and -4
		/// into the last two positions, and encrypts the prefix with a zero IV. It then rebuilds
		/// the cipher with an IV from the encrypted prefix at offset 2.
		/// </summary>
		public void G(byte[] key, int keyLength, int algorithm)
		{
			try
			{
				this.decrypting = false;
				this.blockSize = Xih.c(algorithm) / 8;
				hXc prefixData = new hXc();
				Xih.e(prefixData, this.blockSize + 2);
				prefixData.q(prefixData.q() - 1, prefixData.Gi(prefixData.q() - 3));
				prefixData.q(prefixData.q() - 2, prefixData.Gi(prefixData.q() - 4));
				this.prefix.LO(prefixData);
				this.cipher = Xih.r(algorithm, key, new byte[this.blockSize], false, CipherMode.CFB, PaddingMode.None);
				this.encrypted.y(this.cipher.h(this.prefix.s(), 0, this.prefix.q(), true));
				this.cipher = Xih.r(algorithm, key, XYn.q(this.encrypted.s(), 2, this.blockSize), false, CipherMode.CFB, PaddingMode.None);
			}
			catch (Exception inner)
			{
				throw new htc(inner, 130, Xih.VG(130));
			}
		}
		/// <summary>
		/// Runs the encryption setup and then appends the encrypted data after the encrypted prefix
		/// in one final pass.
		/// </summary>
		public void c(byte[] key, int keyLength, int algorithm, byte[] data, int length)
		{
			try
			{
				this.G(key, keyLength, algorithm);
				this.encrypted.V(this.cipher.h(data, 0, length, true));
			}
			catch (Exception inner)
			{
				throw new htc(inner, 130, Xih.VG(130));
			}
		}
		/// <summary>
		/// Reads up to 128 KiB, adds it to pending, and outputs whole blocks into kug. Only when
		/// input has ended and everything fits is the full remainder processed as final.
		/// </summary>
		protected internal override void nEH()
		{
			this.K = 0;
			this.kuh = 0;
			byte[] chunk = new byte[131072];
			bool finished = !this.k();
			int read = 0;
			read = this.P(chunk, 131072);
			bool flag2 = !finished && this.h() == 0;
			if (flag2)
			{
				finished = true;
			}
			flag2 = (read > 0);
			if (flag2)
			{
				this.pending.k(chunk, read);
			}
			flag2 = (this.pending.q() > 0);
			if (flag2)
			{
				try
				{
					// Rounds down to whole blocks. With pending 40 and blockSize 16, 32 bytes are
					// processed and 8 remain for the next call.
					int alignedLength = this.pending.q() / this.blockSize * this.blockSize;
					hXc processed = new hXc();
					flag2 = (finished && alignedLength + this.kuh < 131072);
					if (flag2)
					{
						flag2 = this.decrypting;
						if (flag2)
						{
							processed.y(this.cipher.X(this.pending.s(), 0, this.pending.q(), true));
						}
						else
						{
							processed.y(this.cipher.h(this.pending.s(), 0, this.pending.q(), true));
						}
						this.pending.c();
						Xih.j(processed.s(), 0, this.kug, this.kuh, processed.q());
						this.kuh += processed.q();
					}
					else
					{
						flag2 = this.decrypting;
						if (flag2)
						{
							processed.y(this.cipher.X(this.pending.s(), 0, alignedLength, false));
						}
						else
						{
							processed.y(this.cipher.h(this.pending.s(), 0, alignedLength, false));
						}
						this.pending.GP(alignedLength);
						Xih.j(processed.s(), 0, this.kug, this.kuh, processed.q());
						this.kuh += alignedLength;
					}
				}
				catch (Exception inner)
				{
					throw new htc(inner, 130, Xih.VG(130));
				}
			}
		}
		/// <summary>
		/// Sends the whole blocks in kug through the cipher again and passes the result to b. The
		/// leftover tail is moved to the front of kug. With kuh 37 and blockSize 16, 32 bytes are
		/// sent and 5 are moved.
		/// </summary>
		protected internal override void nEg()
		{
			bool flag = this.prefix.q() > 0;
			if (flag)
			{
				this.prefix.c();
			}
			int alignedLength = this.kuh / this.blockSize * this.blockSize;
			flag = (alignedLength > 0);
			if (flag)
			{
				byte[] processed;
				try
				{
					flag = this.decrypting;
					if (flag)
					{
						processed = this.cipher.X(this.kug, 0, alignedLength, false);
					}
					else
					{
						processed = this.cipher.h(this.kug, 0, alignedLength, false);
					}
				}
				catch (Exception inner)
				{
					throw new htc(inner, 123, Xih.VG(123));
				}
				this.b(processed, alignedLength);
			}
			this.kuh -= alignedLength;
			Xih.j(this.kug, alignedLength, this.kug, 0, this.kuh);
		}
		/// <summary>
		/// Last step: any bytes still in kug go through the cipher with the final flag set, then to
		/// b, even when nothing is left.
		/// </summary>
		protected internal override void nEL()
		{
			hXc processed = new hXc();
			try
			{
				hXc remaining = new hXc();
				bool flag = this.kuh > 0;
				if (flag)
				{
					remaining.k(this.kug, this.kuh);
				}
				flag = this.decrypting;
				if (flag)
				{
					processed.y(this.cipher.X(remaining.s(), 0, remaining.q(), true));
				}
				else
				{
					processed.y(this.cipher.h(remaining.s(), 0, remaining.q(), true));
				}
			}
			catch (Exception inner)
			{
				throw new htc(inner, 123, Xih.VG(123));
			}
			this.b(processed.s(), processed.q());
		}
		/// <summary>
		/// Writes out the encrypted bytes. Error 113 is thrown when s() is false and nothing has
		/// been encrypted.
		/// </summary>
		protected internal override void naK(hXc output)
		{
			bool flag = !this.s() && this.encrypted.q() <= 0;
			if (flag)
			{
				throw new htc(113, Xih.VG(113));
			}
			output.k(this.encrypted.s(), this.encrypted.q());
		}
		/// <summary>
		/// Clears the stored ciphertext and reads the rest of the packet into it, since -1 means no
		/// length limit.
		/// </summary>
		protected internal override void nEC()
		{
			this.encrypted.c();
			this.y(this.encrypted, -1);
		}
		public override string ToString()
		{
			base.ToString();
			XBk packet = this;
			base.U.G("\r\n\tEncrypted Data: ");
			// Streamed bodies show only a marker, plus a length when j() is true. Otherwise the
			// stored bytes are printed in hex.
			bool flag = this.j() || this.s();
			if (flag)
			{
				base.U.G("[Dynamic Data]");
				flag = this.j();
				if (flag)
				{
					base.U.G(", len = ");
					base.U.i(this.h());
				}
			}
			else
			{
				Xih.HH(packet.d(), packet.k(), base.U);
			}
			return base.U.V();
		}
	}
}
