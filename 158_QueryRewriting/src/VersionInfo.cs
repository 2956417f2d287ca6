using System;

namespace QueryRewriting {
	internal sealed class CbcMacHash : System.Security.Cryptography.HashAlgorithm {
		private CbcMacHash() {
		}

		public CbcMacHash(SymmetricCipherBase encryptionObject, byte[] key) : 
			this(encryptionObject, key, new Byte[16], (encryptionObject.A() / 2), System.Security.Cryptography.PaddingMode.Zeros) {}

		/// <param name="encryptionObject">Use this symmetric encryption object to create an encryptor.</param>
		/// <param name="key">The key for the symmetric encryption object.</param>
		/// <param name="IV">The initialization vector for the symmetric encryption object.</param>
		/// <param name="MACSizeInBits">The size in bits of the MAC.</param>
		/// <param name="paddingMode">The padding scheme to use at the end of a non-final full-sized block.</param>
		public CbcMacHash(SymmetricCipherBase encryptionObject, byte[] key, byte[] IV, Int32 MACSizeInBits, System.Security.Cryptography.PaddingMode paddingMode){
			// HashSizeValue is the declared size only. HashFinal returns whatever the final
			// transform yields, cut to one block when the buffer is full.
			HashSizeValue = MACSizeInBits;
			_encryptionObject = encryptionObject;
			// Forcing CBC is what makes the running encryption a chained MAC; this setting changes
			// the shared encryptionObject for other users too.
			_encryptionObject.Mode = System.Security.Cryptography.CipherMode.CBC;
			_encryptionObject.Padding = paddingMode; // Of course the corresponding decryption should use the same padding!
			_encryptionKey = key;
			_IV = IV;
			// The buffer holds exactly one cipher block, taking A() as a size in bits.
			_inputBuffer = new byte[(encryptionObject.A()/8)];
			Initialize();
		}
		
		/// <summary>
		/// Initializes the hash encryptor.
		/// </summary>
		override public void Initialize(){
			_inputBufferUsed = 0;
			for(int i = 0; i < _inputBuffer.Length; i++){
				_inputBuffer[i] = 0;
			}
			// The transform keeps CBC chaining state between calls, so it is replaced whenever it
			// cannot be reused after a final block.
			if((_hashEncryptor == null) || (!_hashEncryptor.CanReuseTransform)){
				_hashEncryptor = _encryptionObject.CreateEncryptor(_encryptionKey, _IV);
			}
		}
		
		/// <summary>
		/// Incrementally hashes/encrypts a single byte.
		/// </summary>
		public void HashOneByte(byte inputByte) {
			// The buffer is flushed lazily, only when the next byte arrives, so the last full
			// block is left for HashFinal in the same way HashCore leaves it.
			if(_inputBufferUsed == _inputBuffer.Length){ // Then encrypt a full input buffer
				try{
					_hashEncryptor.TransformBlock(_inputBuffer, 0, _inputBuffer.Length, _inputBuffer, 0);
				}catch(Exception ex){
					// Every transform failure is rethrown as CryptographicException, as
					// documented, so callers handle a single exception type; the original text is
					// kept in the message.
					throw new System.Security.Cryptography.CryptographicException(ex.ToString());
				}
				_inputBufferUsed = 0; // Clear the buffer after encrypting.
			}
			_inputBuffer[_inputBufferUsed++] = inputByte; // Get the next byte into the input buffer.
		}
		
		/// <summary>
		/// Hashes a range of bytes, keeping the last partial or full block buffered.
		/// </summary>
		/// <exception cref="CryptographicException">Thrown if encryption fails due to the object's internal state.</exception>
		/// <param name="array">Data to encrypt.</param>
		/// <param name="ibStart">The offset into the data.</param>
		/// <param name="cbSize">The number of bytes to encrypt.</param>
		override protected void HashCore(byte[] array, Int32 ibStart, Int32 cbSize){
			Int32 bufSize = _inputBuffer.Length;
			Int32 bytesFreeInBuffer = bufSize - _inputBufferUsed;
			// Uses ">" rather than ">=" so that input which exactly fills the buffer stays
			// buffered instead of being encrypted now. With a 16-byte buffer holding 10 bytes, 6
			// more bytes are only copied; 7 bytes encrypt one block and leave 1 byte buffered.
			if(cbSize > bytesFreeInBuffer){ // Then we need to use the input buffer to encrypt a block.
				// Tops up the partial block before encrypting it, so the buffered bytes and the
				// new input are chained as one block.
				Array.Copy(array, ibStart, _inputBuffer, _inputBufferUsed, bytesFreeInBuffer);
				try{
					_hashEncryptor.TransformBlock(_inputBuffer, 0, bufSize, _inputBuffer, 0);
				}catch(Exception ex){
					throw new System.Security.Cryptography.CryptographicException(ex.ToString());
				}
				_inputBufferUsed = 0; // The input of this function will be fully used.
				cbSize -= bytesFreeInBuffer;
				ibStart += bytesFreeInBuffer; // Uses the remainder of the input buffer.
				// Use as many remaining full input buffers as we can. Make sure at least one block remains!
				while(cbSize > bufSize){
					try{
						// Full blocks are read straight from the caller's array; only the cipher
						// output lands in _inputBuffer, and this overwritten output is never read
						// back here.
						_hashEncryptor.TransformBlock(array, ibStart, bufSize, _inputBuffer, 0);
					}catch(Exception ex){ 
						throw new System.Security.Cryptography.CryptographicException(ex.ToString());
					}
					cbSize -= bufSize;
					ibStart += bufSize; // We used a full input buffer.
				}
			}
			// The plaintext has been encrypted to _inputBuffer if we needed transformations.
			Array.Copy(array, ibStart, _inputBuffer, _inputBufferUsed, cbSize);
			_inputBufferUsed += cbSize; // Now our inputBuffer is partially used.
		}
		
		/// <summary>
		/// Applies the hash function to the current input state and returns a MAC tag.
		/// </summary>
		/// <exception cref="CryptographicException">Thrown if final encryption fails due to the object's internal state.</exception>
		/// <returns>An authentication tag.</returns>
		override protected Byte[] HashFinal(){
			Byte[] finalBlock;
			try{
				finalBlock = _hashEncryptor.TransformFinalBlock(_inputBuffer, 0, _inputBufferUsed);
			}catch(Exception ex){
				throw new System.Security.Cryptography.CryptographicException(ex.ToString());
			}
			// A full final block under Zeros padding can come back longer than one block, so only
			// the first block-size bytes are kept. With a 128-bit block, that is 16 bytes.
			if(_inputBufferUsed == (_encryptionObject.A()/8)){
				Byte[] altReturn = new Byte[(_encryptionObject.A()/8)];
				Array.Copy(finalBlock, 0, altReturn, 0, altReturn.Length);
				finalBlock = altReturn; // Then we want to return the MAC of the beginning of the final block.
			}// The hash encryptor must be reinitialized to analyze the next message.
			// Reset happens after the tag is computed so the same instance can MAC the next
			// message; an encryptor that cannot be reused is recreated with the same key and IV.
			Initialize();
			return finalBlock;
		}
		
		
		// Member variables:
		private SymmetricCipherBase _encryptionObject;
		private System.Security.Cryptography.ICryptoTransform _hashEncryptor;
		private Byte[] _encryptionKey;
		private Byte[] _IV;
		private Byte[] _inputBuffer;
		private Int32 _inputBufferUsed;
		
	}
	
	/// <summary>
	/// Decryption verifies the tag supplied through SetTag or the constructor while it decrypts;
	/// encryption produces the tag that GetTag returns.
	/// </summary>
	internal sealed class AuthenticatedAesCipher : AeadCipher {
        private Int64 frameCounter = 0;
        private Boolean writeOperation = false;
        private Int32 trackingSize = 0;

        // Authenticated symmetric cipher with 256 bit keys and 128 bit blocks.
        public AuthenticatedAesCipher() {
            LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[] { new System.Security.Cryptography.KeySizes(128, 128, 0) };
            LegalKeySizesValue   = new System.Security.Cryptography.KeySizes[] { new System.Security.Cryptography.KeySizes(256, 256, 0) };
            ffz                  = new System.Security.Cryptography.KeySizes[] { new System.Security.Cryptography.KeySizes(128, 128, 64) };
            KeySizeValue         = 256;
            BlockSizeValue       = 128;
            FeedbackSizeValue    = 128;
            writeOperation       = false;
            Y(128);
        }
        
        protected override Boolean IsValidTagSize(Int32 frameTagSizeInBits) {
            // Only 128-bit tags pass this check, the one size the entry in ffz declares.
            bool legalTag = (128 == frameTagSizeInBits);
            return legalTag;
        }

        public override void GenerateKey() {
            Vdg(CipherFactory.v(KeySizeValue / 8));
        }

        public override void GenerateIV() {
            // The IV is 12 bytes, not the 16-byte block size.
            SetIV(CipherFactory.v(12));
        }
        
        public void SetCounterWidth(Int32 inputBufferSize) {
            trackingSize = inputBufferSize;
        }

        public void SetStartCounter(Int64 inputFrameCounter) {
            frameCounter = inputFrameCounter;
        }

        public void SetSwapHalves(Boolean inputParamInversionFlag) {
            writeOperation = inputParamInversionFlag;
        }
        
        /// <summary>
        /// Counter, swap flag and width are read now, so later setter calls affect only transforms
        /// created afterwards.
        /// </summary>
        public override AeadTransform CreateAuthenticatedEncryptor(Byte[] institutionalKey, Byte[] institutionalIV, Byte[] frameTag) {
        	// The tag size comes from r() on the encrypt side, while the decrypt side always
        	// passes 16.
        	AeadTransform encryptor = new EncryptTransform(institutionalKey, institutionalIV, frameTag, r(), frameCounter, writeOperation, trackingSize); 
            return encryptor;
        }
        
        public override AeadTransform CreateAuthenticatedDecryptor(Byte[] institutionalKey, Byte[] institutionalIV, Byte[] frameTag, Byte[] frameConnectionVarifier) {
        	AeadTransform decryptor = new DecryptTransform(institutionalKey, institutionalIV, frameTag, frameConnectionVarifier, frameCounter, writeOperation, trackingSize);
            return decryptor;
        }

        
        internal sealed class EncryptTransform : EncryptingTransformBase, AeadTransform, System.Security.Cryptography.ICryptoTransform, System.IDisposable {
            private CipherCore _factory = new CipherCore();

            internal EncryptTransform(Byte[] key, Byte[] iv, Byte[] tag, Int32 tagSize, Int64 counter, Boolean tempBool, Int32 inputBufferSize) : base(iv, 16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None, 16) {
                ffm = true;
                ffn = true;
                ffu = true;

                // The final argument selects the encrypt direction; the decrypt constructor passes
                // false.
                _factory.e(key, iv, tag, null, tagSize, counter, true);
                _factory.v(tempBool);
                _factory.h(inputBufferSize);
            }
            
            public override void EncryptBlocks(Byte[] inputArray, Byte[] outputArray, Int32 inputOffset) {
                _factory.N(inputArray, outputArray, null, inputOffset);
            }

            protected override void FinalizeTag() {
                ffq = _factory.F(ffq);
            }
            
            public override Byte[] TransformFinalBlock(Byte[] array, Int32 offset, Int32 size)
            {
                // The final block bypasses the base class and is handled entirely by CipherCore.
                Byte[] returned = _factory.W(array, offset, size);
                return returned;
            }
            
            public Byte[] GetTag() {
                Byte[] returnedBytes = _factory.r();
                return returnedBytes;
            }
            
            public void SetTag(Byte[] noFuturePurpose) {
                // An encryptor always computes its own tag, so setting one is rejected.
                throw new As4Exception("Encrypt cannot set tag.");
            }
        }
        
        internal sealed class DecryptTransform : DecryptingTransformBase, AeadTransform, System.Security.Cryptography.ICryptoTransform, System.IDisposable {
            private CipherCore _factory = new CipherCore();

            internal DecryptTransform(Byte[] key, Byte[] iv, Byte[] tag, Byte[] frameConnectionVarifier, Int64 counter, Boolean tempBool, Int32 inputBufferSize) : base(iv, 16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None, 16) {
                ffm = true;
                ffn = true;
                ffu = true;

                _factory.e(key, iv, tag, frameConnectionVarifier, 16, counter, false);
                _factory.v(tempBool);
                _factory.h(inputBufferSize);
            }
            
            public override void DecryptBlocks(Byte[] inputArray, Byte[] outputArray, Byte[] storedTag, Int32 inputOffset) {
                _factory.N(inputArray, outputArray, storedTag, inputOffset);
            }
            
            protected override void FinalizeTagVerification() {
                ffq = _factory.u(ffq);
            }
            
            public override Byte[] TransformFinalBlock(Byte[] array, Int32 offset, Int32 size)
            {
                Byte[] returned = _factory.W(array, offset, size);
                return returned;
            }
            
            public Byte[] GetTag() {
                Byte[] returnedBytes = _factory.r();
                return returnedBytes;
            }

			/// <summary>
			/// The received tag must be supplied before FinalizeTagVerification for the comparison
			/// to use it.
			/// </summary>
			public void SetTag(Byte[] sentMac) {
                _factory.t(sentMac);
			}
        }
	}
	
	internal sealed class LargeBlockCipher : SymmetricCipherBase {
        private long _explicitSequenceNumber = 0;
        private int _explicitRecordLayerVersion = 0;
        // Symmetric cipher with 256 bit keys and 512 bit blocks.
        public LargeBlockCipher() {
            LegalKeySizesValue   = new System.Security.Cryptography.KeySizes[] { new System.Security.Cryptography.KeySizes(256, 256, 0) };
            LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[] { new System.Security.Cryptography.KeySizes(512, 512, 0) };
            BlockSizeValue       = 512;
            FeedbackSizeValue    = 512;
            KeySizeValue         = 256;
            PaddingValue         = System.Security.Cryptography.PaddingMode.None;
        }

        public void SetStartCounter(long explicitSequenceNumber) {
            _explicitSequenceNumber = explicitSequenceNumber;
        }

        public void SetCounterWidth(int explicitRecordLayerVersion) {
            _explicitRecordLayerVersion = explicitRecordLayerVersion;
        }

        public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(Byte[] secretKeyword, Byte[] inputIV) {
            // The transform takes the counter values that are current when it is created.
            System.Security.Cryptography.ICryptoTransform nc9 = new BlockDecryptTransform(secretKeyword, inputIV, ModeValue, PaddingValue, _explicitSequenceNumber, _explicitRecordLayerVersion);
            return nc9;
        }
        public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(Byte[] secretKeyword, Byte[] inputIV) {
            System.Security.Cryptography.ICryptoTransform nc9 = new BlockEncryptTransform(secretKeyword, inputIV, ModeValue, PaddingValue, _explicitSequenceNumber, _explicitRecordLayerVersion);
            return nc9;
        }

        public override byte[] IV {
        	get { return GetIV(); }
        	set { SetIV(value); }
        }
        
        public override void SetIV(Byte[] useBytes) {
            // A copy is stored so later changes to the caller's array do not alter the IV; GetIV
            // returns the stored array itself, not a copy.
            IVValue = (Byte[])useBytes.Clone();
        }
        
        public override Byte[] GetIV() {
            return IVValue;
        }
        
        public override void GenerateKey(){
        	Vdg(CipherFactory.v(KeySizeValue / 8));
        }
        
        public override void GenerateIV(){
        	// The IV spans one whole 512-bit block, which is 64 bytes.
        	SetIV(CipherFactory.v(BlockSizeValue / 8));
        }
	}
	
	internal sealed class BlockEncryptTransform : EncryptingTransformBase {
        private BlockCipherCore _factory = new BlockCipherCore();
        /// <summary>
        /// 64 bytes is the 512-bit block size, used here for both the input and the output block.
        /// </summary>
        internal BlockEncryptTransform(byte[] secretKeyword, Byte[] initializationVector, System.Security.Cryptography.CipherMode encryptionMode, System.Security.Cryptography.PaddingMode paddingMode, long inputSequenceNumber, Int32 inputRecordLayerVersion) : base(initializationVector, 64, 64, encryptionMode, paddingMode, 64) {
            _factory.t(secretKeyword, initializationVector, inputSequenceNumber, inputRecordLayerVersion);
            ffu = true;
            ffm = true;
            ffn = true;
        }
        
        protected override void FinalizeTag() {
            _factory.N(ffq);
        }
    }
	
	
	internal sealed class BlockDecryptTransform : DecryptingTransformBase {
        private BlockCipherCore _factory = new BlockCipherCore();
        internal BlockDecryptTransform(byte[] secretKeyword, Byte[] initializationVector, System.Security.Cryptography.CipherMode encryptionMode, System.Security.Cryptography.PaddingMode paddingMode, long inputSequenceNumber, Int32 inputRecordLayerVersion) : base(initializationVector, 64, 64, encryptionMode, paddingMode, 64) {
            _factory.t(secretKeyword, initializationVector, inputSequenceNumber, inputRecordLayerVersion);
            ffu = true;
            ffm = true;
            ffn = true;
        }

        protected override void FinalizeTagVerification() {
            _factory.t(ffq);
        }
    }
}
