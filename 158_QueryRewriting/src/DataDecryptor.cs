/*
 * Decrypts symmetric cipher data with AES (including GCM), DES or 3DES. StartDecryption must run
 * first: it records the algorithm, creates and keys a single transform, and sets the IV length.
 * Text then arrives through SetKeyData, which passes it through a SymmetricEncryptor into
 * pendingData. ProcessPending collects the leading IV bytes in ivBuffer, hands the IV to the
 * transform and sends the remaining bytes to DecryptBlock, whose output goes to the target filter
 * or to resultBuffer. Finish passes the final block. RunCipher is a separate stream path that
 * reads the IV from the input stream and runs the already configured transform over it.
 */
namespace QueryRewriting
{
	/// <summary>
	///	The DataDecryptor class.
	/// </summary>
	/// ----------------------------------------------------------------------------------
	internal sealed class DataDecryptor : AesCipherBase
	{
		private XmlNamespaceFilter target;
		private DesTransform desTransform;
		private AesTransform aesTransform;
		private TripleDesTransform tripleDesTransform;
		private int ivLength;
		
		private ByteBuffer pendingData = new ByteBuffer();
		private ByteBuffer ivBuffer = new ByteBuffer();
		private TextBuffer debugOutput = new TextBuffer();
		private BufferUtils resultBuffer = new BufferUtils();
		/// <summary>
		/// 0 while the IV is still being collected and 1 once it has been handed to the transform.
		/// StartDecryption sets it back to 0.
		/// </summary>
		private int state;
		
		public DataDecryptor() : base(null, new object())
		{
		}
		
		/// <summary>
		/// Resets the per-run buffers and then configures one transform from the algorithm name.
		/// For AES, keySize stays 128 unless the Oi check against AES192 or AES256 succeeds; if
		/// both succeed, the later one wins. The DES and 3DES branches throw As4Exception when
		/// their FIPS checks fail.
		/// </summary>
		public void StartDecryption(XmlNamespaceFilter filter, ByteBuffer key, string algorithm)
		{
			this.target = filter;
			
			this.resultBuffer.N(); 
			
			// With a target filter, decrypted text is forwarded to it. Without one, the text
			// builds up in resultBuffer (see DecryptBlock).
			bool hasTarget = filter != null;
			if (hasTarget)
			{
				this.L(filter.W());
			}
			
			this.algorithmName.k(algorithm);
			
			this.ivBuffer.G();
			this.debugOutput.v();
			
			this.W("Starting to decrypt data.");
			this.W(this.ON("Algorithm: {0}.", algorithm));
			this.state = 0;
			
			bool check = base.IsAesAlgorithm();
			if (check)
			{
				this.aesTransform = new AesTransform(null, new object());
				int keySize = 128;
				
				bool matched = this.Oi(this.algorithmName.L(), "AES192");
				if (matched)
				{
					keySize = 192;
				}
				matched = this.Oi(this.algorithmName.L(), "AES256");
				if (matched)
				{
					keySize = 256;
				}
				
				this.aesTransform.Y(4);
				this.aesTransform.L(keySize);
				this.aesTransform.s(key.u());
				
				// 16 bytes is the AES block size. The GCM branch below lowers it to 12.
				this.ivLength = 16;
				
				matched = this.IsAesGcmAlgorithm();
				if (matched)
				{
					this.ivLength = 12;
					this.aesTransform.N(true);
					this.aesTransform.r(128);
					this.aesTransform.W(6);
				}
			}
			else
			{
				check = ProcessorBase.z(this.algorithmName.L(), "DES");
				if (check)
				{
					check = !EmptyArrays.isFipsEnabled;
					if (!check)
					{
						throw new As4Exception("DES is not supported in FIPS compliant mode.");
					}
					this.desTransform = new DesTransform(null, new object());
					this.desTransform.Y(4);
					this.desTransform.s(key.u());
					// DES and 3DES both use an 8-byte IV, which matches their block size.
					this.ivLength = 8;
				}
				else
				{
					// Any name that is neither AES nor DES ends up here and is treated as 3DES.
					check = Platform.IsTripleDesAllowed();
					if (!check)
					{
						throw new As4Exception("3DES is not supported in FIPS compliant mode.");
					}
					this.tripleDesTransform = new TripleDesTransform(null, new object());
					this.tripleDesTransform.Y(4);
					this.tripleDesTransform.s(key.u());
					this.ivLength = 8;
				}
			}
		}
		
		/// <summary>
		/// May be called many times per element. Each piece of text goes through a
		/// SymmetricEncryptor, its C() output is appended to pendingData, and the pending bytes are
		/// processed without finishing the cipher.
		/// </summary>
		public override void SetKeyData(string data)
		{
			SymmetricEncryptor decoder = new SymmetricEncryptor(null, edu);
			decoder.Y(StringHelper.qL(data));
			decoder.ie(1);
			decoder.v();
			this.pendingData.t(decoder.C());
			this.ProcessPending(false);
		}
		
		/// <summary>
		/// Needs the transform that StartDecryption configured. It first reads exactly ivLength
		/// bytes; a short read, such as 10 of 12 for GCM, throws. The same FIPS checks are repeated
		/// before DES or 3DES runs.
		/// </summary>
		public void RunCipher(CipherStream input, CipherStream output)
		{
			byte[] iv = new byte[this.ivLength];
			int read = input.VOR(iv);
			bool shortRead = read != iv.Length;
			if (shortRead)
			{
				throw new As4Exception("Cannot read IV");
			}
			
			bool check = base.IsAesAlgorithm();
			if (check)
			{
				this.aesTransform.E(iv);
				this.aesTransform.sQ(input);
				this.aesTransform.si(output);
				this.aesTransform.fk();
			}
			else
			{
				check = ProcessorBase.z(this.algorithmName.L(), "DES");
				if (check)
				{
					check = !EmptyArrays.isFipsEnabled;
					if (!check)
					{
						throw new As4Exception("DES is not supported in FIPS compliant mode.");
					}
					this.desTransform.E(iv);
					this.desTransform.sQ(input);
					this.desTransform.si(output);
					this.desTransform.fk();
				}
				else
				{
					check = Platform.IsTripleDesAllowed();
					if (!check)
					{
						throw new As4Exception("3DES is not supported in FIPS compliant mode.");
					}
					this.tripleDesTransform.E(iv);
					this.tripleDesTransform.sQ(input);
					this.tripleDesTransform.si(output);
					this.tripleDesTransform.fk();
				}
			}
		}
		
		/// <summary>
		/// Calls ProcessPending with isFinal true so the transform can produce its last output. It
		/// then logs the debug text collected at log level 3.
		/// </summary>
		public override void Finish()
		{
			this.ProcessPending(true);
			this.W("Decrypting finished.");
			this.t(this.ON("Decrypt result: {0}", this.debugOutput.L()));
		}
		
		/// <summary>
		/// Returns the bytes held in resultBuffer, which is filled only when StartDecryption
		/// received a null filter. It hides the inherited bool check, so the code in this class
		/// reaches that check through base.
		/// </summary>
		public new byte[] IsAesAlgorithm()
		{
			byte[] result = this.resultBuffer.u();
			return result;
		}
		
		private void ProcessPending(bool isFinal)
		{
			// chunk receives a copy of every pending byte, and pendingData is then handed to OL
			// with the same length.
			int length = this.pendingData.D();
			ByteBuffer chunk = new ByteBuffer();
			chunk.G(this.pendingData.u(), length);
			this.OL(this.pendingData, length);
			int count;
			switch (this.state)
			{
				case 0:
					// Takes the smaller of the chunk size and the number of IV bytes still
					// missing. Example: with ivLength 16, 10 IV bytes already held and a 20-byte
					// chunk, count is 6, and the other 14 bytes belong to the cipher text.
					count = chunk.D() > this.ivLength - this.ivBuffer.D() ? this.ivLength - this.ivBuffer.D() : chunk.D();
					bool check = count > 0;
					if (check)
					{
						this.ivBuffer.u(chunk.u(), count);
						this.OL(chunk, count);
					}
					check = this.ivBuffer.D() == this.ivLength;
					if (!check)
					{
						// Until the IV is complete, nothing is decrypted and state stays 0. This
						// holds even when isFinal is true.
						return;
					}
					this.SetIv(this.ivBuffer.u());
					this.state = 1;
					// Bytes that follow the IV in the same chunk are decrypted right away.
					this.DecryptBlock(chunk.u(), isFinal);
					break;
				case 1:
					this.DecryptBlock(chunk.u(), isFinal);
					break;
			}
		}
		
		/// <summary>
		/// Gives the IV to whichever transform StartDecryption created, using the same selection
		/// order and FIPS checks.
		/// </summary>
		private void SetIv(byte[] iv)
		{
			bool check = base.IsAesAlgorithm();
			if (check)
			{
				this.aesTransform.E(iv);
				return;
			}
			
			check = ProcessorBase.z(this.algorithmName.L(), "DES");
			if (check)
			{
				check = !EmptyArrays.isFipsEnabled;
				if (!check)
				{
					throw new As4Exception("DES is not supported in FIPS compliant mode.");
				}
				this.desTransform.E(iv);
				return;
			}
			
			check = Platform.IsTripleDesAllowed();
			if (!check)
			{
				throw new As4Exception("3DES is not supported in FIPS compliant mode.");
			}
			this.tripleDesTransform.E(iv);
		}
		
		/// <summary>
		/// Calls the chosen transform's N with the isFinal flag.
		/// </summary>
		private void DecryptBlock(byte[] data, bool isFinal)
		{
			byte[] result = null;
			
			bool check = base.IsAesAlgorithm();
			if (check)
			{
				result = this.aesTransform.N(data, isFinal);
			}
			else
			{
				check = ProcessorBase.z(this.algorithmName.L(), "DES");
				if (check)
				{
					check = !EmptyArrays.isFipsEnabled;
					if (!check)
					{
						throw new As4Exception("DES is not supported in FIPS compliant mode.");
					}
					result = this.desTransform.N(data, isFinal);
				}
				else
				{
					check = Platform.IsTripleDesAllowed();
					if (!check)
					{
						throw new As4Exception("3DES is not supported in FIPS compliant mode.");
					}
					result = this.tripleDesTransform.N(data, isFinal);
				}
			}
			
			// Only a non-empty result is logged and delivered, so a call that produces no output
			// changes nothing.
			check = result.Length > 0;
			if (check)
			{
				this.RecordDebugOutput(result);
				check = this.target != null;
				if (check)
				{
					this.target.WriteEventText(0, StringHelper.qu(result));
				}
				else
				{
					this.resultBuffer.P(result);
				}
			}
		}
		
		/// <summary>
		/// Keeps decrypted text for Finish's log only when a logger exists and its level is 3.
		/// </summary>
		private void RecordDebugOutput(byte[] data)
		{
			bool skip = this.W() == null || !(this.W().GetLogLevel() == 3);
			if (!skip)
			{
				this.debugOutput.B(StringHelper.qu(data));
			}
		}
	} // class DataDecryptor
} // namespace QueryRewriting
