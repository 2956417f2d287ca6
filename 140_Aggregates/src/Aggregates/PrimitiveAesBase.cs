/*
 * Wraps a native AES algorithm provider for authenticated encryption and decryption through a
 * shared transform core. The constructor opens the provider handle. SetKey stores the key in the
 * base class and imports it as a native key handle, and that handle is replaced on every new key.
 * CreateEncryptorTransform and CreateDecryptorTransform first apply any key, IV and additional
 * data passed in. They then build a transform whose PrimitiveTransformCore captures the
 * algorithm's IV, key, chaining data and final flag at construction. The core holds back partial
 * blocks between calls and releases them in TransformFinalBlock. Key resources are freed before
 * the provider handle.
 */
using System;
using System.Text;
using System.Security;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace Aggregates
{
    /// <summary>
    /// CNG AES CBC and GCM algorithm.
    /// </summary>
    internal abstract class PrimitiveAesBase : PrimitiveSymmetricBase
    {
        #region mdy117

        /// <summary>
        /// Initializes a new instance of the PrimitiveAesBase class and opens the AES algorithm provider.
        /// </summary>
        public PrimitiveAesBase()
        {
            // Each table is (min, max, step) in bits, so the only block size is 128 bits (16
            // bytes) and the legal key sizes are 128, 192 and 256 bits.
            LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
            LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
            // This third table allows 96 to 128 bits in steps of 8, which is 12 to 16 bytes.
            n = new KeySizes[] { new KeySizes(96, 128, 8) };

            BlockSizeValue = 128;
            KeySizeValue   = 128;
            FeedbackSizeValue = 128;

            try
            {
                // A CryptographicException from this call is swallowed, so construction goes on
                // and the provider is still opened.
                D(128);
            }
            catch (CryptographicException)
            {
            }

            // ProviderHandle has already been set to IntPtr.Zero by its field initializer and is
            // filled in through the out parameter. The provider name comes from the static
            // ProviderName, so changing it affects only instances created later.
            int status = PrimitiveNative.y(out this.ProviderHandle, "AES", ProviderName, 0);
            if (0 != status)
            {
                // Any nonzero status aborts construction, so a constructed instance always holds a
                // provider handle that was opened with status 0.
                throw new Asn1Exception(1003, "Cannot open AES algorithm provider.");
            }
        }
        #endregion mdy117

        #region mdy118
        /// <summary>
        /// CNG algorithm provider handle.
        /// </summary>
        protected IntPtr ProviderHandle = IntPtr.Zero;
        
        /// <summary>
        /// CNG AES key handle.
        /// </summary>
        private IntPtr m_hKeyHandle = IntPtr.Zero;

        /// <summary>
        /// Buffer to hold native CNG AES key. 
        /// </summary>
        private IntPtr m_keyMaterial = IntPtr.Zero;

        /// <summary>
        /// Chaining mode of the algorithm.
        /// </summary>
        private string m_chainingMode = PrimitiveNative.v;

        /// <summary>
        /// The transforms read this only when they are constructed, so it must be set before
        /// CreateEncryptorTransform or CreateDecryptorTransform to take effect.
        /// </summary>
        private bool m_finalFlag = false;
        #endregion mdy118

        #region mdy121
        /// <summary>
        /// Gets the final flag passed to the transforms.
        /// </summary>
        public bool GetFinalFlag()
        {
            return m_finalFlag;
        }
        #endregion mdy121

        #region mdy122
        /// <summary>
        /// Sets the final flag passed to the transforms.
        /// </summary>
        public void SetFinalFlag(bool value)
        {
            m_finalFlag = value;
        }
        #endregion mdy122

        /// <summary>
        /// Gets a value indicating whether the chaining mode uses an authentication tag.
        /// </summary>
        public bool HasAuthTag()
        {
            // m_chainingMode is private and keeps its initial value PrimitiveNative.v. The result
            // is therefore fixed by whether v differs from n. When it is false, the core never
            // sets FlagBuffered and its TransformBlock returns 0 without writing output.
            return m_chainingMode != PrimitiveNative.n;
        }

        #region mdy123
        /// <summary>
        /// Creates the AES decryptor transform.
        /// </summary>
        /// <param name="rgbKey"></param>
        /// <param name="rgbIV"></param>
        /// <param name="rgbAAD"></param>
        /// <returns>Transform instance.</returns>
        public override ISymmetricTransform CreateDecryptorTransform(byte[] rgbKey, byte[] rgbIV, byte[] rgbAAD)
        {
            // A null argument leaves the current key, IV or additional data in place. The key goes
            // first because setting it reimports the native key handle that the new transform will
            // use.
            if (rgbKey != null)
                SetKey(rgbKey);

            if (rgbIV != null)
            {
                wg(rgbIV);
            }

            if (rgbAAD != null)
            {
                F(rgbAAD);
            }

            // The transform copies the algorithm's current state now, so later changes to this
            // object don't affect a transform that already exists.
            return new DecryptorTransform(this);
        }
        #endregion mdy123

        #region mdy124
        /// <summary>
        /// Creates the AES encryptor transform.
        /// </summary>
        /// <param name="rgbKey"></param>
        /// <param name="rgbIV"></param>
        /// <param name="rgbAAD"></param>
        /// <param name="rgbTag"></param>
        /// <returns>Transform instance.</returns>
        public override ISymmetricTransform CreateEncryptorTransform(byte[] rgbKey, byte[] rgbIV, byte[] rgbAAD, byte[] rgbTag)
        {
            // The same rules as the decryptor apply. The tag argument, when given, is applied
            // last, just before the transform snapshots the state.
            if (rgbKey != null)
            {
                SetKey(rgbKey);
            }

            if (rgbIV != null)
            {
                wg(rgbIV);
            }

            if (rgbAAD != null)
            {
                F(rgbAAD);
            }

            if (rgbTag != null)
            {
                W(rgbTag);
            }

            return new EncryptorTransform(this);
        }
        #endregion mdy124

        #region mdy125
        ///<inheritdoc/>
        public override void GenerateKey()
        {
            // KeySizeValue is in bits, so the default of 128 gives 16 random bytes. Going through
            // SetKey makes sure the native key handle is rebuilt as well.
            SetKey(SecureRandom.CO(KeySizeValue / 8));
        }
        #endregion mdy125

        #region mdy127
        /// <summary>
        /// Sets the AES key to use.
        /// </summary>
        /// <param name="value">AES key to use</param>
        public override void SetKey(byte[] value)
        {
            // The base call must come first, because ImportNativeKey builds its blob from the Key
            // property.
            base.SetKey(value);

            //Import AES key to be used by the CSPP.
            ImportNativeKey();
        }
        #endregion mdy127

        #region mdy270
        /// <summary>
        /// Cleans up object resources.
        /// </summary>
        private void CleanUp()
        {
            // Each handle is zeroed after it is released, so a second call, for example a
            // finalizer run after Dispose, skips resources that are already freed.
            if (m_hKeyHandle != IntPtr.Zero)
            {
                PrimitiveNative.r(m_hKeyHandle);
                m_hKeyHandle = IntPtr.Zero;
            }

            if (m_keyMaterial != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(m_keyMaterial);
                m_keyMaterial = IntPtr.Zero;
            }
        }
        #endregion mdy270

        #region mdy232
        /// <summary>
        /// The finalizer and explicit disposal take the same path, and both release native
        /// resources.
        /// </summary>
        ~PrimitiveAesBase() { Dispose(false); }

        ///<inheritdoc />
        protected override void Dispose(Boolean disposing)
        {
            // Key resources are cleared before the provider handle is passed to y and zeroed.
            CleanUp();

            if (ProviderHandle != IntPtr.Zero)
            {
                PrimitiveNative.y(ProviderHandle, 0);
                ProviderHandle = IntPtr.Zero;
            }
        }

        #endregion mdy232

        #region mdy272
        private void ImportNativeKey()
        {
            // The first four bytes of the returned array, read as an Int32, give the size of the
            // unmanaged buffer that receives the imported key.
            byte[] keyNative = PrimitiveNative.M(ProviderHandle, PrimitiveNative.T);
            int keyNativeSize = BitConverter.ToInt32(keyNative, 0);

            // The old key handle and buffer are released first, so repeated SetKey calls replace
            // the native key without keeping the previous one.
            CleanUp();

            m_keyMaterial = Marshal.AllocHGlobal(keyNativeSize);

            int headerSize = 4; // Int32
            int mechanismSize = 4; // Int32

            //Build the key blob to import.
            byte[] privateBlob = new byte[
                PrimitiveNative.fwi.Length +
                headerSize +
                mechanismSize +
                Key.Length];

            // Blob layout is the fwi header bytes, then a 4-byte field whose first byte is 1 and
            // whose other bytes stay zero, then the key length as a 4-byte Int32, then the key.
            // For a 32-byte key the blob is fwi.Length + 4 + 4 + 32 bytes.
            int index = 0;
            BufferUtil.F(PrimitiveNative.fwi, 0, privateBlob, index, PrimitiveNative.fwi.Length);
            index += PrimitiveNative.fwi.Length;

            privateBlob[index] = 1;
            index += headerSize;

            // BitConverter writes the length in the machine's byte order; only its first four
            // bytes are copied.
            byte[] tempSize = BitConverter.GetBytes(Key.Length);
            BufferUtil.F(tempSize, 0, privateBlob, index, mechanismSize);
            index += mechanismSize;
            BufferUtil.F(Key, 0, privateBlob, index, Key.Length);


            uint status = PrimitiveNative.f(
                ProviderHandle,
                IntPtr.Zero,
                PrimitiveNative.fwo,
                out m_hKeyHandle,
                m_keyMaterial,
                keyNativeSize,
                privateBlob,
                privateBlob.Length,
                0u);

            // A nonzero status throws Asn1Exception 1004 with the status in the message.
            // m_keyMaterial stays allocated and is freed by the next CleanUp or by Dispose.
            if (0u != status)
            {
                throw new Asn1Exception(1004, string.Format(CultureInfo.CurrentCulture,
                    "Cannot import key, status code:{0}", status));
            }
        }


        #endregion mdy272

        #region mdy140
        /// <summary>
        /// These are bit values combined in the core's m_chainModeInfo.D. FlagBuffered (1) makes
        /// EncryptDecrypt hold back incomplete trailing blocks.
        /// </summary>
        internal static int FlagNone = 0;
        #endregion mdy140

        #region mdy141
        internal static int FlagBuffered = 1;
        #endregion mdy141

        #region mdy21
        internal static int FlagFinal = 2;
        #endregion mdy21

        #region mdy227
        public static string ProviderName = "Microsoft Primitive Provider";
        #endregion mdy227

        #region mdy122
        /// <summary>
        /// Shared transform logic for the AES encryptor and decryptor.
        /// </summary>
        private sealed class PrimitiveTransformCore : ISymmetricTransform, ICryptoTransform, IDisposable
        {
            #region mdy128
            /// <summary>
            /// The constructors call this after Init, which sets FlagBuffered when HasAuthTag is
            /// true. Passing true then clears that bit, so a final-mode transform processes every
            /// byte of each call at once.
            /// </summary>
            public void SetFinal(bool A_0)
            {
                m_final = A_0;
                if (m_final)
                {
                    m_chainModeInfo.D &= ~FlagBuffered;
                }
            }
            #endregion mdy128

            #region mdy130
            private PrimitiveNative.NativeCipherState m_chainModeInfo;

            private PrimitiveAesBase m_algorithm = null;

            private bool m_isDecrypting = false;

            private bool m_transformFinished = false;

            /// <summary>
            /// Holds the trailing bytes of a call that did not fill a whole block. They are put in
            /// front of the next call's input while the transform is not final.
            /// </summary>
            private byte[] m_previousBlockBuffer = null;

            private bool m_final = false;
            #endregion mdy130

            #region mdy133
            private byte[] m_externalAuthenticationTag;
            #endregion mdy133

            #region mdy134
            /// <summary>
            /// Initializes a new instance of PrimitiveTransformCore.
            /// </summary>
            /// <param name="algorithm"></param>
            /// <param name="IsDecrypting"></param>
            public PrimitiveTransformCore(PrimitiveAesBase algorithm, bool IsDecrypting)
            {
                this.m_algorithm = algorithm;
                this.m_isDecrypting = IsDecrypting;

                if (IsDecrypting)
                {
                    // The decryptor passes an empty chaining array, which Init replaces with a
                    // zeroed buffer of FeedbackSize/8 bytes. The encryptor passes whatever B()
                    // returns.
                    Init(algorithm.IV, algorithm.G(), EmptyArrays.eoe, algorithm.P());
                }
                else
                {
                    Init(algorithm.IV, algorithm.G(), algorithm.B(), algorithm.P());
                }
            }
            #endregion mdy134

            #region mdy135
            private void Init(byte[] IV, byte[] key, byte[] chainingMode, int feedbackSizeValue)
            {
                try
                {
                    //Get authenticated cipher info.
                    byte[] authInfo = PrimitiveNative.M(m_algorithm.ProviderHandle, PrimitiveNative.Q);

                    //Read the tag size.
                    byte[] tagSize = new byte[4];
                    // Bytes 4 to 7 of the returned info are read as an Int32 tag length, and a
                    // buffer of that size is allocated. The native calls in EncryptDecrypt receive
                    // this buffer.
                    tagSize[0] = authInfo[4];
                    tagSize[1] = authInfo[5];
                    tagSize[2] = authInfo[6];
                    tagSize[3] = authInfo[7];

                    int tagLength = BitConverter.ToInt32(tagSize, 0);
                    m_externalAuthenticationTag = new byte[tagLength];

                    //Handle IV's and chaining mode buffers
                    if (chainingMode == null || chainingMode.Length == 0)
                    {
                        // For example, a feedback size of 128 bits gives a 16-byte zeroed buffer.
                        chainingMode = new byte[feedbackSizeValue / 8];
                    }

                    // The previous native state is released before it is replaced, so ResetState
                    // can call Init again without keeping old native memory.
                    m_chainModeInfo.Dispose();
                    m_chainModeInfo = new PrimitiveNative.NativeCipherState(
                        IV,
                        key,
                        chainingMode,
                        tagLength);

                    if (m_algorithm.HasAuthTag())
                    {
                        if (!m_final)
                        {
                            // Buffered mode applies only while not final. SetFinal(true) or
                            // TransformFinalBlock clears the bit again.
                            m_chainModeInfo.D |= FlagBuffered;
                        }
                    }
                }
                catch
                {
                    // On any failure the transform disposes its native state before the exception
                    // goes on to the caller.
                    this.Dispose();
                    throw;
                }
            }
            #endregion mdy135

            #region mdy136
            public byte[] GetOutputBuffer()
            {
                // Copies m_chainModeInfo.v bytes from the unmanaged pointer fxe into a new managed
                // array. Each call returns a fresh copy.
                byte[] tempTagBuffer = new byte[m_chainModeInfo.v];

                Marshal.Copy(m_chainModeInfo.fxe, tempTagBuffer, 0, m_chainModeInfo.v);

                return tempTagBuffer;
            }
            #endregion mdy136

            #region mdy137
            public void SetAdditionalData(byte[] tag)
            {
                m_chainModeInfo.F(tag);
            }
            #endregion mdy137

            #region mdy138
            public bool CanReuseTransform
            {
                get
                {
                    return false;
                }
            }
            #endregion mdy138

            #region mdy139
            public Boolean CanTransformMultipleBlocks
            {
                get
                {
                    return true;
                }
            }

            #endregion mdy139

            #region mdy142
            public Int32 InputBlockSize
            {
                get
                {
                    // This returns BlockSize itself, which is in bits (128), without dividing by
                    // 8.
                    int blockSizeVal = m_algorithm.BlockSize;

                    return blockSizeVal;
                }
            }

            #endregion mdy142

            #region mdy143
            public Int32 OutputBlockSize
            {
                get
                {
                    int blockSizeVal = m_algorithm.BlockSize;

                    return blockSizeVal;
                }
            }

            #endregion mdy143

            #region mdy144
            public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer,
                int outputOffset)
            {
                if (!m_algorithm.HasAuthTag())
                {
                    // When HasAuthTag is false, nothing is written to outputBuffer and the caller
                    // is told 0 bytes were produced.
                    return 0;
                }
                byte[] tempDecrypted = EncryptDecrypt(inputBuffer, inputOffset, inputCount);
                Array.Copy(tempDecrypted, 0, outputBuffer, outputOffset, tempDecrypted.Length);
                return tempDecrypted.Length;
            }

            #endregion mdy144

            #region mdy145
            public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
            {
                string exceptionString;
                byte[] decrypted;
                // Only the first call does work. Any later call returns an empty array until
                // ResetState clears m_transformFinished.
                if (m_transformFinished)
                {
                    return EmptyArrays.eoe;
                }

                m_transformFinished = true;

                if (!m_isDecrypting)
                {
                    if (m_algorithm.m_chainingMode == PrimitiveNative.v)
                    {
                        exceptionString = "Failed to decrypt: invalid cipher/tag.";

                        // On the encrypt path with the initial chaining mode, P()/8 must equal the
                        // length of the bytes copied by GetOutputBuffer. Otherwise Asn1Exception
                        // 2001 is thrown before any data is processed.
                        if (m_algorithm.P() / 8 != this.GetOutputBuffer().Length)
                        {
                            throw new Asn1Exception(2001, exceptionString);
                        }
                    }
                }

                // Buffering is turned off for the final call, so EncryptDecrypt keeps nothing back
                // and processes every remaining byte.
                m_chainModeInfo.D &= ~FlagBuffered;

                decrypted = EncryptDecrypt(inputBuffer, inputOffset, inputCount);
                return decrypted;
            }

            #endregion mdy145

            #region mdy146
            private byte[] EncryptDecrypt(byte[] src, int offset, int count)
            {
                byte[] tempBuffer;
                byte[] tempDecrypted;

                // Held-back bytes are put in front of the new input only while not final. In final
                // mode nothing is ever held back, because FlagBuffered is cleared.
                if (!m_final)
                {
                    if (m_previousBlockBuffer != null && m_previousBlockBuffer.Length > 0)
                    {
                        tempBuffer = new byte[m_previousBlockBuffer.Length + count];
                        BufferUtil.F(m_previousBlockBuffer, 0, tempBuffer, 0, m_previousBlockBuffer.Length);
                        BufferUtil.F(src, offset, tempBuffer, m_previousBlockBuffer.Length, count);

                        m_previousBlockBuffer = null;
                        src = tempBuffer;
                        offset = 0;
                        count = src.Length;
                    }
                }

                tempBuffer = null;

                try
                {
                    tempBuffer = src;

                    if ((this.m_chainModeInfo.D & FlagBuffered) == FlagBuffered)
                    {
                        // Block bytes are BlockSize/8, here 16. With count 40, lastBlockSize is 8
                        // and count becomes 32. The 8 trailing bytes from offset+32 are passed to
                        // Asn1Utils.M, and the result is kept for the next call.
                        int lastBlockSize = count % (m_algorithm.BlockSize / 8);

                        //Combine what's left from the previous iteration to create a full block.
                        if (lastBlockSize > 0)
                        {
                            count -= lastBlockSize;
                            m_previousBlockBuffer = Asn1Utils.M(tempBuffer, offset + count, lastBlockSize);
                        }
                    }

                    //Check for LastBlockOnly case
                    if (!(offset <= 0 && count == src.Length))
                    {
                        tempBuffer = new byte[count];
                        Array.Copy(src, offset, tempBuffer, 0, tempBuffer.Length);
                    }

                    //Special case: No bytes -> no operations
                    if (m_final && count == 0)
                    {
                        tempDecrypted = EmptyArrays.eoe;
                    }
                    else if (m_isDecrypting)
                    {
                        tempDecrypted = PrimitiveNative.x(m_algorithm.m_hKeyHandle, tempBuffer, m_externalAuthenticationTag, ref m_chainModeInfo);
                    }
                    else
                    {
                        tempDecrypted = PrimitiveNative.D(m_algorithm.m_hKeyHandle, tempBuffer, m_externalAuthenticationTag, ref m_chainModeInfo);
                    }
                }
                finally
                {
                    // Only a copy made inside the try block is cleared. The array that src refers
                    // to is left untouched.
                    if (tempBuffer != src)
                    {
                        Array.Clear(tempBuffer, 0, tempBuffer.Length);
                    }
                }
                return tempDecrypted;
            }

            #endregion mdy146

            #region mdy231
            ~PrimitiveTransformCore() { Dispose(false); }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            /// <summary>
            /// The native cipher state is released whether or not disposal is explicit.
            /// </summary>
            private void Dispose(bool disposing)
            {
                m_chainModeInfo.Dispose();
            }
            #endregion mdy231

            #region mdy230
            /// <summary>
            /// Reinitializes the transform state.
            /// </summary>
            public void ResetState(byte[] rgbIV, byte[] key, byte[] chainingMode, int feedbackSizeValue)
            {
                // Clearing this lets TransformFinalBlock run again after a reset. The D call then
                // receives the new feedback size.
                m_transformFinished = false;

                Init(rgbIV, key, chainingMode, feedbackSizeValue);
                m_algorithm.D(feedbackSizeValue);
            }
            #endregion mdy230
        }
        #endregion mdy122

        #region mdy121
        /// <summary>
        /// AES decryptor transform.
        /// </summary>
        internal sealed class DecryptorTransform : BlockCipherTransformBase, ISymmetricTransform, ICryptoTransform, IDisposable
        {
            #region mdy224
            /// <summary>
            /// Every cryptographic operation of this decryptor is delegated to this core, which is
            /// created for decryption.
            /// </summary>
            private PrimitiveTransformCore authenticatedSymmetricAlgorithmCngModeMinimal = null;
            #endregion mdy224

            #region mdy228
            /// <summary>
            /// Constructors.
            /// </summary>
            public DecryptorTransform(PrimitiveAesBase algorithm) 
                : base(
                      algorithm.IV, 
                      algorithm.BlockSize / 8, 
                      algorithm.BlockSize / 8, 
                      CipherMode.CBC, 
                      PaddingMode.None,
                      algorithm.FeedbackSize)
            {
                this.authenticatedSymmetricAlgorithmCngModeMinimal = 
                    new PrimitiveTransformCore(algorithm, true);

                base.P = true;
                // Applied after the core's constructor, so a true final flag clears the
                // FlagBuffered bit that Init set.
                this.authenticatedSymmetricAlgorithmCngModeMinimal.SetFinal(algorithm.GetFinalFlag());
            }

            #endregion mdy228

            #region mdy225
            ///<inheritdoc />
            public override void ResetTransform(byte[] rgbIV, byte[] rgbKey, int feedbackSizeValue)
            {
                authenticatedSymmetricAlgorithmCngModeMinimal.ResetState(rgbIV, rgbKey, EmptyArrays.eoe, feedbackSizeValue);
            }
            #endregion mdy225

            #region mdy240
            protected override void ProcessBuffer()
            {
                // Transforms the whole of J in place, writing output over input from offset 0. The
                // byte count returned by the core is not used.
                authenticatedSymmetricAlgorithmCngModeMinimal.TransformBlock(
                    this.J, 0, this.J.Length,
                    this.J, 0);
                
            }

            #endregion mdy240

            #region mdy234
            /// <summary>
            /// Finalize the encryption or decryption operation.
            /// </summary>
            /// <param name="inputBuffer"></param>
            /// <param name="inputOffset"></param>
            /// <param name="inputCount"></param>
            /// <returns></returns>
            public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
            {
                // The base class's own final-block logic is bypassed, and the core finishes the
                // operation.
                byte[] result = authenticatedSymmetricAlgorithmCngModeMinimal.TransformFinalBlock(inputBuffer, inputOffset, inputCount);
                return result;
            }

            #endregion mdy234

            #region mdy233
            /// <summary>
            /// Gets the output buffer of the last operation.
            /// </summary>
            /// <returns></returns>
            public byte[] GetOutputBuffer()
            {
                byte[] result = authenticatedSymmetricAlgorithmCngModeMinimal.GetOutputBuffer();
                return result;
            }

            #endregion mdy233

            #region mdy226
            /// <summary>
            /// Additional data is ignored by the decryptor.
            /// </summary>
            /// <param name="tag"></param>
            public void SetAdditionalData(byte[] tag)
            {
            }

            #endregion mdy226
        }
        #endregion mdy121

        #region mdy123
        /// <summary>
        /// AES encryptor transform.
        /// </summary>
        internal sealed class EncryptorTransform : BlockCipherStreamBase, ISymmetricTransform, ICryptoTransform, IDisposable
        {
            private PrimitiveTransformCore authenticatedSymmetricAlgorithmCngModeMinimal = null;
            public EncryptorTransform(PrimitiveAesBase algorithm)
                : base(
                      algorithm.IV,
                      algorithm.BlockSize / 8,
                      algorithm.BlockSize / 8,
                      CipherMode.CBC,
                      PaddingMode.None,
                      algorithm.FeedbackSize)
            {
                // Created for encryption, so Init uses the chaining data from B() instead of an
                // empty array.
                this.authenticatedSymmetricAlgorithmCngModeMinimal =
                    new PrimitiveTransformCore(algorithm, false);

                base.P = true;
                this.authenticatedSymmetricAlgorithmCngModeMinimal.SetFinal(algorithm.GetFinalFlag());

            }


            /// <summary>
            /// Unlike the decryptor's reset, the caller's chaining data is passed through. An empty
            /// or null array still becomes a zeroed buffer of feedback/8 bytes in Init.
            /// </summary>
            public override void ResetTransform(byte[] IV, byte[] key, byte[] chainingMode, int feedback)
            {
                this.authenticatedSymmetricAlgorithmCngModeMinimal.ResetState(
                    IV, key, chainingMode, feedback);
            }


            protected override void ProcessBuffer()
            {
                // Transforms the whole of J in place from offset 0, as in the decryptor.
                this.authenticatedSymmetricAlgorithmCngModeMinimal.TransformBlock(
                    J, 0, J.Length,
                    J, 0);
            }

            /// <summary>
            /// Finalize the encryption or decryption operation.
            /// </summary>
            /// <param name="inputBuffer"></param>
            /// <param name="inputOffset"></param>
            /// <param name="inputCount"></param>
            /// <returns></returns>
            public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
            {
                byte[] result = authenticatedSymmetricAlgorithmCngModeMinimal.TransformFinalBlock(inputBuffer, inputOffset, inputCount);
                return result;
            }

            /// <summary>
            /// Sets the additional data of the transform.
            /// </summary>
            /// <param name="tag"></param>
            public void SetAdditionalData(byte[] tag)
            {
                // Forwards to the core, which passes the data to its native cipher state.
                authenticatedSymmetricAlgorithmCngModeMinimal.SetAdditionalData(tag);
            }
        }
        #endregion mdy123
    }
}
