/*
 * Decrypts XML Encryption cipher data with AES (GCM included), DES or 3DES, taken either as a
 * series of CipherValue text pieces or from a CmsContent stream. InitializeDecryption picks and
 * keys the engine and has to run first. SetAlgorithm then takes each text piece,
 * ProcessPendingData takes the leading IV bytes before decrypting the rest, and FinishDecryption
 * sends the final flag. Plain bytes go to the output processor's AppendText, or are kept for
 * GetDecryptedBytes when no processor was given.
 */
using System.Security.Cryptography;

namespace QueryRewriting
{
	internal sealed class SymmetricDecryptor : AesAlgorithmBase
	{
		private XmlProcessorBase outputProcessor;
		private DesEngine desEngine;
		private AesEngine aesEngine;
		private TripleDesEngine tripleDesEngine;
		private int ivLength;
		/// <summary>
		/// 0 while the IV is still being collected; 1 once the IV has been set and data is being
		/// decrypted.
		/// </summary>
		private int state;
		private ByteBuffer3 pendingData = new ByteBuffer3();
		private ByteBuffer3 ivBuffer = new ByteBuffer3();
		private TextBuilder2 decryptLog = new TextBuilder2();
		private ByteBuffer2 decryptedBytes = new ByteBuffer2();

		public SymmetricDecryptor()
			: base(null, new object())
		{
		}

		public void InitializeDecryption(XmlProcessorBase processor, ByteBuffer3 key, string algorithm)
		{
			this.outputProcessor = processor;
			this.decryptedBytes.l();
			if (processor != null)
				this.m(processor.t());
			this.AlgorithmName.V(algorithm);
			this.ivBuffer.Y();
			this.decryptLog.c();
			this.l("Starting to decrypt data.");
			this.l(Ne("Algorithm: {0}.", algorithm));
			this.state = 0;
			// The AES check comes first, so GCM names land here. Anything that is neither AES nor
			// passes the DES check falls through to TripleDesEngine.
			if (this.IsAesAlgorithm())
			{
				this.aesEngine = new AesEngine(null, new object());
				// keySize starts at 128 and is raised by the AES192 and AES256 checks, so AES128
				// and AES128GCM keep 128.
				int keySize = 128;
				if (this.Z(this.AlgorithmName.b(), "AES192"))
					keySize = 192;
				if (this.Z(this.AlgorithmName.b(), "AES256"))
					keySize = 256;
				this.aesEngine.H(4);
				this.aesEngine.k(keySize);
				this.aesEngine.S(key.c());
				this.ivLength = 16;
				if (this.IsAesGcmAlgorithm())
				{
					// GCM uses a 12-byte IV instead of 16; DES and 3DES use 8.
					this.ivLength = 12;
					this.aesEngine.MX(true);
					this.aesEngine.Mk(128);
					this.aesEngine.c(6);
				}
			}
			else if (l(this.AlgorithmName.b(), "DES"))
			{
				if (CryptoSettings.evv)
					throw new PgpException("DES is not supported in FIPS compliant mode.");
				this.desEngine = new DesEngine(null, new object());
				this.desEngine.H(4);
				this.desEngine.S(key.c());
				this.ivLength = 8;
			}
			else
			{
				// 3DES is allowed only when CryptoEngine.IsFipsOrLegacyAllowed() is true, the same
				// condition under which CryptoSettings2 picks 3DES as its default.
				if (!CryptoEngine.IsFipsOrLegacyAllowed())
					throw new PgpException("3DES is not supported in FIPS compliant mode.");
				this.tripleDesEngine = new TripleDesEngine(null, new object());
				this.tripleDesEngine.H(4);
				this.tripleDesEngine.S(key.c());
				this.ivLength = 8;
			}
		}

		public override void SetAlgorithm(string cipherText)
		{
			// Each call adds the Base64Transform output for one text piece to pendingData and
			// processes it at once, without the final flag.
			Base64Transform decoder = new Base64Transform(null, this.x);
			decoder.H(StringHelper2.aG(cipherText));
			decoder.q(1);
			decoder.I();
			this.pendingData.F(decoder.H());
			this.ProcessPendingData(false);
		}

		public void DecryptStream(CmsContent input, CmsContent output)
		{
			// The IV is read from the front of the input, and a short read throws. The engine has
			// to exist already from InitializeDecryption.
			byte[] iv = new byte[this.ivLength];
			if (input.dPM(iv) != iv.Length)
				throw new PgpException("Cannot read IV");
			if (this.IsAesAlgorithm())
			{
				this.aesEngine.I(iv);
				this.aesEngine.jg(input);
				this.aesEngine.jc(output);
				this.aesEngine.Ml();
			}
			else if (l(this.AlgorithmName.b(), "DES"))
			{
				if (CryptoSettings.evv)
					throw new PgpException("DES is not supported in FIPS compliant mode.");
				this.desEngine.I(iv);
				this.desEngine.jg(input);
				this.desEngine.jc(output);
				this.desEngine.Ml();
			}
			else
			{
				if (!CryptoEngine.IsFipsOrLegacyAllowed())
					throw new PgpException("3DES is not supported in FIPS compliant mode.");
				this.tripleDesEngine.I(iv);
				this.tripleDesEngine.jg(input);
				this.tripleDesEngine.jc(output);
				this.tripleDesEngine.Ml();
			}
		}

		public override void FinishDecryption()
		{
			this.ProcessPendingData(true);
			this.l("Decrypting finished.");
			this.H(Ne("Decrypt result: {0}", this.decryptLog.b()));
		}

		public byte[] GetDecryptedBytes()
		{
			byte[] result = this.decryptedBytes.b();
			return result;
		}

		private void ProcessPendingData(bool isFinal)
		{
			int length = this.pendingData.J();
			ByteBuffer3 data = new ByteBuffer3();
			data.l(this.pendingData.c(), length);
			Nb(this.pendingData, length);
			switch (this.state)
			{
				case 0:
					// ivBytes is the smaller of the incoming count and the number of IV bytes
					// still missing. With ivLength 16, a first piece of 10 bytes fills 10 and
					// stops without decrypting. A second piece of 40 bytes supplies the 6 missing
					// bytes, the IV is set, and the other 34 bytes are decrypted. If the final
					// call arrives before the IV is complete, no decryption runs.
					int ivBytes = data.J() > this.ivLength - this.ivBuffer.J() ? this.ivLength - this.ivBuffer.J() : data.J();
					if (ivBytes > 0)
					{
						this.ivBuffer.k(data.c(), ivBytes);
						Nb(data, ivBytes);
					}
					if (this.ivBuffer.J() != this.ivLength)
						break;
					this.SetIv(this.ivBuffer.c());
					this.state = 1;
					this.DecryptBlock(data.c(), isFinal);
					break;
				case 1:
					this.DecryptBlock(data.c(), isFinal);
					break;
			}
		}

		private void SetIv(byte[] iv)
		{
			if (this.IsAesAlgorithm())
			{
				this.aesEngine.I(iv);
			}
			else
			{
				if (l(this.AlgorithmName.b(), "DES"))
				{
					if (CryptoSettings.evv)
						throw new PgpException("DES is not supported in FIPS compliant mode.");
					this.desEngine.I(iv);
					return;
				}
				if (!CryptoEngine.IsFipsOrLegacyAllowed())
					throw new PgpException("3DES is not supported in FIPS compliant mode.");
				this.tripleDesEngine.I(iv);
			}
		}

		private void DecryptBlock(byte[] data, bool isFinal)
		{
			byte[] plain = null;
			if (this.IsAesAlgorithm())
			{
				plain = this.aesEngine.N(data, isFinal);
			}
			else if (l(this.AlgorithmName.b(), "DES"))
			{
				if (CryptoSettings.evv)
					throw new PgpException("DES is not supported in FIPS compliant mode.");
				plain = this.desEngine.N(data, isFinal);
			}
			else
			{
				if (!CryptoEngine.IsFipsOrLegacyAllowed())
					throw new PgpException("3DES is not supported in FIPS compliant mode.");
				plain = this.tripleDesEngine.N(data, isFinal);
			}
			// An empty result sends nothing to either target.
			if (plain.Length <= 0)
				return;
			this.CaptureDecrypted(plain);
			if (this.outputProcessor != null)
				this.outputProcessor.AppendText(0, StringHelper2.Uz(plain));
			else
				this.decryptedBytes.q(plain);
		}

		private void CaptureDecrypted(byte[] plain)
		{
			// The log copy is kept only when t() exists and its dPj() is 3.
			if (this.t() == null || this.t().dPj() != 3)
				return;
			this.decryptLog.R(StringHelper2.Uz(plain));
		}
	}
}
