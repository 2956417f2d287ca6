/*
 * Encrypts data with AES, DES or 3DES, and writes the ciphertext out as encoded text, either to an
 * hjm writer or into resultBuffer. e(writer, key, algorithm) must be called first. It stores the
 * algorithm in S, makes an IV whose size depends on the algorithm, and creates the one cipher
 * object that algorithm needs. Data then goes in through e(byte[]) and is finished with e(). Both
 * use EncryptBlock, which holds bytes in pendingBytes so that only multiples of 3 are encoded
 * until the final call. V(input, output, writeIV) is a separate stream path that uses the same
 * cipher.
 */
namespace rys250J
{
	/// <summary>
	///  This class is internal implementation class for encrypting data.
	/// </summary>
	internal sealed class hUo : hUg
	{
		/// <summary>
		/// When null, EncryptBlock appends the text to resultBuffer instead of writing it here.
		/// </summary>
		private hjm outputWriter;
		private hSB desCipher;
		private hAZ aesCipher;
		private hSc tripleDesCipher;
		private XYZ pendingBytes = new XYZ();
		private hXc traceBuffer = new hXc();
		private hXc resultBuffer = new hXc();

		/// <summary>
		/// Constructor
		/// </summary>
		public hUo() : base(null, new object())
		{
		}

		public void e(hjm writer, XYZ key, string algorithm)
		{
			hXc iv = new hXc();
			this.outputWriter = writer;
			this.S.c(algorithm);
			this.GenerateInitVector(algorithm, iv);
			this.resultBuffer.c();
			this.traceBuffer.c();
			if (writer != null)
			{
				this.q(((hjW)writer).W());
			}
			base.e("Starting to encrypt data.");
			base.e(this.WD("Algorithm: {0}.", algorithm));
			// r() selects the AES branch. The key size is 128 unless S matches AES192 or AES256.
			if (this.r())
			{
				this.aesCipher = new hAZ(null, new object());
				int keySize = 128;
				if (this.z(this.S.V(), "AES192"))
				{
					keySize = 192;
				}
				if (this.z(this.S.V(), "AES256"))
				{
					keySize = 256;
				}
				this.aesCipher.y(keySize);
				this.aesCipher.G(key.j());
				this.aesCipher.l(iv.s());
				// When i() holds, the AES cipher gets extra settings, and GenerateInitVector uses
				// 96 bits instead of 128.
				if (this.i())
				{
					this.aesCipher.d(true);
					this.aesCipher.b(128);
					this.aesCipher.s(6);
				}
			}
			else if (hjW.b(this.S.V(), "DES"))
			{
				if (eBg.D)
				{
					throw new htc("DES is not supported in FIPS compliant mode.");
				}
				this.desCipher = new hSB(null, new object());
				this.desCipher.G(key.j());
				this.desCipher.l(iv.s());
			}
			else
			{
				// Any name other than the AES names and "DES" falls through to 3DES, which is
				// refused when edS.Qb() is false.
				if (!edS.Qb())
				{
					throw new htc("3DES is not supported in FIPS compliant mode.");
				}
				this.tripleDesCipher = new hSc(null, new object());
				this.tripleDesCipher.G(key.j());
				this.tripleDesCipher.l(iv.s());
			}
			// pendingBytes starts with the IV, so the IV bytes come first in the emitted text.
			this.pendingBytes.s(iv.s(), iv.q());
		}

		public void e(byte[] data)
		{
			this.EncryptBlock(data, false);
		}

		public void V(eLm input, eLm output, bool writeIV)
		{
			if (this.r())
			{
				// With writeIV set, the cipher's b() value is written to output before any
				// encrypted data.
				if (writeIV)
				{
					output.nuC(this.aesCipher.b());
				}
				this.aesCipher.lv(input);
				this.aesCipher.lj(output);
				this.aesCipher.KG();
			}
			else if (hjW.b(this.S.V(), "DES"))
			{
				if (eBg.D)
				{
					throw new htc("DES is not supported in FIPS compliant mode.");
				}
				if (writeIV)
				{
					output.nuC(this.desCipher.b());
				}
				this.desCipher.lv(input);
				this.desCipher.lj(output);
				this.desCipher.KG();
			}
			else
			{
				if (!edS.Qb())
				{
					throw new htc("3DES is not supported in FIPS compliant mode.");
				}
				if (writeIV)
				{
					output.nuC(this.tripleDesCipher.b());
				}
				this.tripleDesCipher.lv(input);
				this.tripleDesCipher.lj(output);
				this.tripleDesCipher.KG();
			}
		}

		public new void e()
		{
			// Passing eBg.elh with isFinal true flushes every pending byte. The trace text is
			// logged and then cleared.
			this.EncryptBlock(eBg.elh, true);
			base.e("Encrypting finished.");
			this.z(this.WD("Encrypt result: {0}", this.traceBuffer.V()));
			this.traceBuffer.c();
		}

		public string V()
		{
			// Runs resultBuffer's bytes through an hBm set with q(1) and stores its output back
			// into resultBuffer.
			hBm encoder = new hBm(null, this.elw);
			encoder.q(1);
			encoder.d(this.resultBuffer.s());
			encoder.h();
			encoder.X();
			this.resultBuffer.y(encoder.F());
			string result = this.resultBuffer.V();
			return result;
		}

		private void EncryptBlock(byte[] data, bool isFinal)
		{
			byte[] encrypted = null;
			if (this.r())
			{
				encrypted = this.aesCipher.e(data, isFinal);
			}
			else if (hjW.b(this.S.V(), "DES"))
			{
				if (eBg.D)
				{
					throw new htc("DES is not supported in FIPS compliant mode.");
				}
				encrypted = this.desCipher.e(data, isFinal);
			}
			else
			{
				if (!edS.Qb())
				{
					throw new htc("3DES is not supported in FIPS compliant mode.");
				}
				encrypted = this.tripleDesCipher.e(data, isFinal);
			}
			if (encrypted.Length > 0)
			{
				this.pendingBytes.j(encrypted);
				// Only a multiple of 3 bytes is encoded until the final call. For example, 16 IV
				// bytes plus 16 encrypted bytes make 32: 30 are encoded and the rest wait for the
				// next call.
				int encodeLength = this.pendingBytes.A() / 3 * 3;
				hXc encodedText = new hXc();
				XYZ chunk = new XYZ();
				if (isFinal)
				{
					encodeLength = this.pendingBytes.A();
				}
				chunk.s(this.pendingBytes.j(), encodeLength);
				encodedText.c(XYn.nHt(XYn.G(chunk.j(), false)));
				this.WO(this.pendingBytes, encodeLength);
				this.AppendTrace(encodedText.V());
				if (this.outputWriter != null)
				{
					this.outputWriter.mo(0, encodedText.V());
				}
				else
				{
					this.resultBuffer.G(encodedText.V());
				}
			}
		}

		private void AppendTrace(string text)
		{
			// Text is collected for the trace only when the level reported by nDB is 3.
			if (this.W() != null && this.W().nDB() == 3)
			{
				this.traceBuffer.G(text);
			}
		}

		private void GenerateInitVector(string algorithm, hXc iv)
		{
			// The size is set in bits and later checks win: 128 for AES, 64 for DES or 3DES, 96
			// when i() holds. Dividing by 8 gives bytes, so AES gets 16. An unmatched name leaves
			// 0.
			int ivLength = 0;
			if (this.r())
			{
				ivLength = 128;
			}
			if (hjW.b(algorithm, "DES") || hjW.b(algorithm, "3DES"))
			{
				ivLength = 64;
			}
			if (this.i())
			{
				ivLength = 96;
			}
			ivLength /= 8;
			iv.c();
			hUZ.O(iv, ivLength);
		}
	}// End of Class  hUo
}// End of Namespace
