/*
 * Runs AES through Windows CNG (BCrypt) in ECB, CBC, CFB, a counter mode built on single-block ECB
 * encryptions, and XTS. XTS uses the native XTS-AES provider when one is available and enabled,
 * and otherwise emulates it with two AES-ECB keys and computed tweaks. The static constructor
 * probes for these features once. Initialize or InitializeXts must then open the provider and key
 * handles before Encrypt or Decrypt, which branch on the stored cipher mode, and Dispose closes
 * them. TripleDesAlgorithm and CipherTransform expose a Triple DES engine through the standard
 * SymmetricAlgorithm and ICryptoTransform shapes.
 */
using System;
using System.Data;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

using nsoftware.Sys.Internal.Public;

namespace QueryRewriting {
    /// <summary>
    /// Provides an Advanced Encryption Standard (AES) implementation based on the Windows CNG API.
    /// </summary>
    internal sealed class CngCipher
    {
        /// <summary>
        /// Runs the same release as Dispose() if the object was never disposed, so CNG key handles,
        /// key object memory and the provider handle are still freed.
        /// </summary>
        ~CngCipher()
        {
            Dispose(false);
        }

        #region Members

        #region Constructors

        /// <summary>
        /// Detects which CNG features are available.
        /// </summary>
        static CngCipher()
        {
            CfbSupported = false;
            XtsAesSupported = false;

            // Probe for XTS: if the provider opens, the handle is closed again at once, because
            // only the result code is kept in XtsAesSupported.
            IntPtr hAlg = IntPtr.Zero;
            int ret = (int)BCryptNative.OpenAlgorithmProvider(out hAlg, "XTS-AES", null, 0);

            XtsAesSupported = ret == 0;

            if (hAlg != IntPtr.Zero)
            {
                BCryptNative.CloseAlgorithmProvider(hAlg, 0);
                hAlg = IntPtr.Zero;
            }

            // Probe for CFB with a 16-byte feedback: a fresh AES provider is switched to CFB
            // chaining and then asked to accept a 16-byte message block length. Only the result of
            // that second SetProperty decides CfbSupported.
            BCryptNative.OpenAlgorithmProvider(out hAlg, "AES", null, 0);

            BCryptNative.SetProperty(hAlg, BCryptNative.ChainingModeProperty, Encoding.Unicode.GetBytes(BCryptNative.ChainModeCfb));

            ret = (int)BCryptNative.SetProperty(hAlg, BCryptNative.MessageBlockLengthProperty, BitConverter.GetBytes(16), 0);

            CfbSupported = ret == 0;

            if (hAlg != IntPtr.Zero)
            {
                BCryptNative.CloseAlgorithmProvider(hAlg, 0);
                hAlg = IntPtr.Zero;
            }
        }

        #endregion /* Constructors */

        #region Properties (Public)

        /// <summary>
        /// Specifies whether CFB mode with a 128-bit feedback size is supported.
        /// </summary>
        public static bool CfbSupported;

        /// <summary>
        /// Specifies whether the XTS-AES algorithm provider is supported.
        /// </summary>
        public static bool XtsAesSupported;

        #endregion /* Properties */

        #region Methods (Public)

        /// <summary>
        /// Called to set rgbKey and rgbIV and create CNG handles.
        /// </summary>
        public void Initialize(byte[] rgbKey, byte[] rgbIV, bool fEncrypt, CipherMode cipherMode, PaddingMode paddingMode, int feedbackSizeInBits)
        {
            int ret = 0;

            PaddingValue = paddingMode;

            CipherModeValue = cipherMode;

            // XTS keys are built completely by InitializeXts with a data unit length of 512, so no
            // IV is padded here and none of the AES-only setup below runs.
            if (CipherModeValue == XtsMode)
            {
                InitializeXts(rgbKey, 512 /* 128*4 */);
            }
            else
            {
                // ECB takes no IV, so the buffer is null and its length 0. CNG calls then get no
                // IV to chain through.
                if (CipherModeValue == CipherMode.ECB)
                {
                    ivPadded = null;
                    cbIVPadded = 0;
                }
                else
                {
                    // The IV is copied into a 16-byte buffer. A shorter IV leaves the trailing
                    // bytes zero, and a longer one makes Array.Copy throw. CNG writes the updated
                    // chaining value back into this buffer on each Encrypt or Decrypt, so
                    // successive calls continue the same chain.
                    ivPadded = new byte[16];
                    cbIVPadded = 16;

                    Array.Copy(rgbIV, 0, ivPadded, 0, rgbIV.Length);
                }

                // The result of this open is checked, unlike the probes in the static constructor,
                // because every later call needs a valid hAlg.
                ret = BCryptNative.OpenAlgorithmProvider(out hAlg, "AES", null, 0);

                if (ret != 0)
                {
                    throw new As4Exception(1003, "Cannot open AES algorithm provider.");
                }

                byte[] pbBuffer = null;

                // Maps the managed mode to a CNG chaining mode string. Any other CipherMode value,
                // such as OFB or CTS, throws 1001 before a key is imported.
                if (CipherModeValue == CipherMode.CBC)
                {
                    pbBuffer = Encoding.Unicode.GetBytes(BCryptNative.ChainModeCbc);
                }
                else if (CipherModeValue == CipherMode.ECB)
                {
                    pbBuffer = Encoding.Unicode.GetBytes(BCryptNative.ChainModeEcb);
                }
                else if (CipherModeValue == CipherMode.CFB)
                {
                    pbBuffer = Encoding.Unicode.GetBytes(BCryptNative.ChainModeCfb);
                }
                else if (CipherModeValue == CtrMode)
                {
                    // Counter mode is set up as ECB, because ProcessCtr encrypts one counter block
                    // at a time and XORs the result with the data itself.
                    pbBuffer = Encoding.Unicode.GetBytes(BCryptNative.ChainModeEcb);
                }
                else
                {
                    throw new As4Exception(1001, "Invalid cipher mode.");
                }

                BCryptNative.SetProperty(hAlg, BCryptNative.ChainingModeProperty, pbBuffer);

                // Only CFB carries a feedback size different from the block. The value arrives in
                // bits and is stored in bytes, so 8 bits gives 1 and 128 bits gives 16.
                if (CipherModeValue == CipherMode.CFB)
                {
                    feedbackSize = feedbackSizeInBits / 8;

                    byte[] cbFeedbackSize = BitConverter.GetBytes(feedbackSize);

                    ret = BCryptNative.SetProperty(hAlg, BCryptNative.MessageBlockLengthProperty, cbFeedbackSize, 0);

                    // An invalid-parameter result is fatal only for a 16-byte feedback, and any
                    // other non-zero code is fatal too. An invalid-parameter result for another
                    // size passes through, and the provider's default block length is kept.
                    if( ret == -1073741637/*STATUS_INVALID_PARAMETER*/)
                    {
                        if( feedbackSize == 16)
                        {
                            throw new As4Exception(1001, "CFB 128 cipher mode is not supported.");
                        }
                    }
                    else if (ret != 0)
                    {
                        throw new As4Exception(1001, "Failed to set cipher mode. Error code: " + ret.ToString());
                    }
                }
                else
                {
                    // Every non-CFB mode works on whole 16-byte AES blocks. Encrypt and Decrypt
                    // use this value for their length checks.
                    feedbackSize = 16;
                }

                // Releases any key left from an earlier Initialize before the new key object
                // buffer is allocated and hKeyObj and hKey are overwritten.
                ReleaseCNGKeyHandle();

                // CNG reports how many bytes a key object for this provider needs. That memory is
                // allocated from the unmanaged heap and must stay alive as long as hKey does.
                byte[] keyObjLen = BCryptNative.GetProperty(hAlg, BCryptNative.ObjectLengthProperty) as byte[];

                int keyObjSize = BitConverter.ToInt32(keyObjLen, 0);

                hKeyObj = Marshal.AllocHGlobal(keyObjSize);

                // Builds a key data blob in this order: the magic bytes, a 4-byte version field, a
                // 4-byte key length and then the raw key. For a 32-byte key the blob is the magic
                // length plus 40 bytes.
                byte[] pkey = new byte[BCryptNative.KeyDataBlobMagic.Length + 4 + 4 + rgbKey.Length];

                int j = 0;

                Array.Copy(BCryptNative.KeyDataBlobMagic, 0, pkey, j, BCryptNative.KeyDataBlobMagic.Length);
                j += BCryptNative.KeyDataBlobMagic.Length;

                // Only the low byte of the version field is set to 1. The new array already holds
                // zeros in the other three bytes.
                pkey[j] = 0x01;
                j += 4;

                byte[] cbKeyLen = BitConverter.GetBytes(rgbKey.Length);
                Array.Copy(cbKeyLen, 0, pkey, j, 4);
                j += 4;

                Array.Copy(rgbKey, 0, pkey, j, rgbKey.Length);

                // The import binds the key to hAlg and to the caller-supplied hKeyObj buffer. A
                // rejected key length shows up here as error 1004.
                ret = (int)BCryptNative.ImportKey(hAlg, IntPtr.Zero, BCryptNative.KeyDataBlob, out hKey, hKeyObj, keyObjSize, pkey, pkey.Length, 0u);

                if (ret != 0)
                {
                    throw new As4Exception(1004, "Cannot import key. Error code: " + ret.ToString());
                }
            }
        }

        /// <summary>
        /// Builds the XTS key state. The native path hands the whole key to the XTS-AES provider.
        /// The emulated path splits the key into a data half and a tweak half and imports each as
        /// an AES-ECB key. tweakBitLen becomes xtsBlockSize, the data unit length.
        /// </summary>
        public void InitializeXts(byte[] rgbKey, int tweakBitLen)
        {
            int ret = 0;

            // Releases keys and the provider from any earlier setup, so that a later call from
            // SetXtsEnabled replaces the handles rather than overwriting live ones.
            Dispose(false);

            #region Init key material
            // Import as single key
            xtsKey = StringHelper.CloneBytes(rgbKey);     // Store key

            // The key is saved in xtsKey before any handle is built, because SetXtsEnabled
            // rebuilds everything from xtsKey and xtsBlockSize.
            CipherModeValue = XtsMode;
            xtsBlockSize = tweakBitLen;
            #endregion /* Construct key material */

            #region Construct actual keys
            // The result depends on XtsAesSupported, found by the static constructor, and on
            // xtsCAPISP_Support, which SetXtsEnabled may have set to 2 to force emulation.
            if (true == UseNativeXts())         // XTS support?
            {
                // Create symmetric key
                ret = BCryptNative.OpenAlgorithmProvider(out hAlg, "XTS-AES", null, 0);
                if (ret != 0)
                {
                    throw new As4Exception(1003, "Cannot open XTS-AES algorithm provider.");
                }

                // The native provider takes the full key in one call and splits it into its two
                // halves itself.
                ret = BCryptNative.GenerateSymmetricKey(hAlg, out hKey, null, 0, rgbKey, rgbKey.Length, 0);
                if (ret != 0)
                {
                    throw new As4Exception(1004, "Failed to generate symmetric key.");
                }

                // Sets the data unit length on the key itself. CNG then derives a new tweak for
                // every unit of this length from the 8-byte IV that Encrypt_XTS passes in.
                byte[] cbMessageBlockLength = BitConverter.GetBytes(tweakBitLen);
                ret = BCryptNative.SetProperty(hKey, BCryptNative.MessageBlockLengthProperty, cbMessageBlockLength, cbMessageBlockLength.Length, 0);
                if (ret != 0)
                {
                    throw new As4Exception(1005, "Failed to set MessageBlockLength property.");
                }
            }
            else               // No XTS support - emulate key use using 2xAES and tweak encryption    
            {
                // rgbKey is already validated with correct length

                byte[] key1 = StringHelper.SubArray(rgbKey, 0, rgbKey.Length / 2);
                // The key is split into equal halves. For a 64-byte key, key1 is bytes 0–31 and
                // encrypts the data, while key2 is bytes 32–63 and only encrypts tweak blocks in
                // Encrypt_2AES_XTS.
                byte[] key2 = StringHelper.SubArray(rgbKey, rgbKey.Length / 2, rgbKey.Length / 2);

                // Construct AES object for encryption with key 1
                ret = BCryptNative.OpenAlgorithmProvider(out hAlg, "AES", null, 0);
                if (ret != 0)
                {
                    throw new As4Exception(1003, "Cannot open AES algorithm provider.");
                }

                // ECB is used because the tweak masking and the chaining between blocks are done
                // by hand in Encrypt_2AES_XTS.
                BCryptNative.SetProperty(hAlg, BCryptNative.ChainingModeProperty, Encoding.Unicode.GetBytes(BCryptNative.ChainModeEcb));

                int keyObjectLen = BitConverter.ToInt32(BCryptNative.GetProperty(hAlg, BCryptNative.ObjectLengthProperty) as byte[], 0);

                // Both keys come from the same provider, so one object size serves both. Each key
                // still gets its own buffer, and ReleaseCNGKeyHandle frees them.
                hKeyObj = Marshal.AllocHGlobal(keyObjectLen);

                BufferUtils pkey = new BufferUtils();
                // Same key data blob layout as in Initialize: magic, version 1, 4-byte length,
                // then key1.
                pkey.Append(BCryptNative.KeyDataBlobMagic); pkey.Append(new byte[] { 0x01, 0, 0, 0 });
                pkey.AppendRange(BitConverter.GetBytes(key1.Length), 0, 4); pkey.AppendRange(key1, 0, key1.Length);

                ret = (int)BCryptNative.ImportKey(hAlg, IntPtr.Zero, BCryptNative.KeyDataBlob, out hKey, hKeyObj, keyObjectLen, pkey.ToArray(), pkey.GetLength(), 0u);
                if (ret != 0)
                {
                    throw new As4Exception(1004, "Cannot import key. Error code: " + ret.ToString());
                }

                // Construct AES object for encryption with key 2
                hKeyObj2 = Marshal.AllocHGlobal(keyObjectLen);

                // Builds the second blob for key2, which is imported into hKey2 with its own
                // backing memory in hKeyObj2.
                BufferUtils pkey2 = new BufferUtils();
                pkey2.Append(BCryptNative.KeyDataBlobMagic); pkey2.Append(new byte[] { 0x01, 0, 0, 0 });
                pkey2.AppendRange(BitConverter.GetBytes(key2.Length), 0, 4); pkey2.AppendRange(key2, 0, key2.Length);

                ret = (int)BCryptNative.ImportKey(hAlg, IntPtr.Zero, BCryptNative.KeyDataBlob, out hKey2, hKeyObj2, keyObjectLen, pkey2.ToArray(), pkey2.GetLength(), 0u);
                if (ret != 0)
                {
                    throw new As4Exception(1004, "Cannot import key. Error code: " + ret.ToString());
                }
            }
            #endregion /* Construct actual keys */
        }

        /// <summary>
        /// Gets the cipher mode.
        /// </summary>
        public CipherMode GetCipherMode()
        {
            return CipherModeValue;
        }

        /// <summary>
        /// Gets the padding mode.
        /// </summary>
        public PaddingMode GetPaddingMode()
        {
            return PaddingValue;
        }

        /// <summary>
        /// Gets the feedback size.
        /// </summary>
        public int GetBlockSize()
        {
            return feedbackSize;
        }

        /// <summary>
        /// Encrypts a block of data.
        /// </summary>
        public int Encrypt(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset, bool isFinalBlock)
        {
            // XTS starts from the current data unit number in xtsDataUnitLength, and ProcessBlocks
            // moves that number forward after each call.
            if (CipherModeValue == XtsMode)
            {
                return ProcessBlocks(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset,
                         xtsDataUnitLength, true, isFinalBlock);
            }

            // bCTS here marks counter mode. When there is no padding, counter mode is a pure
            // keystream XOR, so any length is handled by ProcessCtr and none of the block checks
            // below apply.
            bool bCTS = (CipherModeValue == CtrMode ? true : false);

            // Because of this early return, bCTS is true further down only when counter mode is
            // combined with padding.
            if ((bCTS == true) && (PaddingValue == PaddingMode.None))
            {
                return ProcessCtr(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
            }

            int ret = 0;
            int startBytes = 0;

            // With no padding and a 1-byte CFB feedback, the data is processed byte by byte, so no
            // tail is held back.
            if ((PaddingValue == PaddingMode.None) && (feedbackSize == 1))
            {
                startBytes = 0;
            }
            else
            {
                // In every other case the bytes beyond the last whole 16-byte block form the tail,
                // which is either padded in the final block or rejected. For example, 37 input
                // bytes give startBytes 5 and a bulk chunk of 32.
                startBytes = inputCount % 16;
            }

            if (isFinalBlock == true)
            {
                if ((startBytes > 0) && (PaddingValue == PaddingMode.None) && (bCTS == false))
                {
                    throw new As4Exception(1002, "Length is not a multiple of InputBlockSize and Padding is set to None.");
                }

                // With padding, the output grows to the next block boundary. For 37 bytes, 37 + 16
                // − 5 = 48 bytes must fit after outputOffset. An input that is already a multiple
                // of 16 needs a whole extra block.
                if ((PaddingValue != PaddingMode.None) && (outputBuffer.Length - outputOffset < inputCount + feedbackSize - startBytes))
                {
                    throw new As4Exception(1005, "The output buffer is too small.");
                }
            }
            else
            {
                if (startBytes > 0)
                {
                    throw new As4Exception(1005, "Length must be a multiple of InputBlockSize.");
                }
            }

            int transformCount = 0;
            int bytesProcessed = 0;
            // chunkSize starts as the number of whole-block bytes. If that is 0, the loop is
            // skipped and only the padded final block, if any, is written.
            int chunkSize = inputCount - startBytes;
            byte[] inputBuffer2 = inputBuffer;
            byte[] outputBuffer2 = outputBuffer;

            // After the first pass, CNG has normally consumed the whole chunk, so transformCount
            // equals chunkSize and the loop ends. A shorter bytesProcessed makes the next pass
            // recompute chunkSize from what is left.
            while (chunkSize > transformCount)
            {
                chunkSize = inputCount - startBytes - transformCount;

                if (bCTS == true)
                {
                    bytesProcessed = ProcessCtr(inputBuffer, inputOffset, chunkSize, outputBuffer, outputOffset);
                }
                else
                {
                    // The CNG wrapper takes arrays without offsets. A non-zero input offset is
                    // therefore handled by copying exactly chunkSize bytes into a new array.
                    if (inputOffset > 0)
                    {
                        inputBuffer2 = new byte[chunkSize];
                        System.Array.Copy(inputBuffer, inputOffset, inputBuffer2, 0, inputBuffer2.Length);
                    }

                    // With a non-zero output offset, CNG writes into a temporary array, and the
                    // processed bytes are copied to outputOffset afterwards.
                    if (outputOffset > 0)
                    {
                        outputBuffer2 = new byte[chunkSize];
                    }

                    // ivPadded is passed on every call and updated by CNG, which keeps CBC and CFB
                    // chaining intact across successive Encrypt calls.
                    ret = BCryptNative.Encrypt(hKey, inputBuffer2, chunkSize, IntPtr.Zero, ivPadded, cbIVPadded, outputBuffer2, outputBuffer2.Length, out bytesProcessed, 0);
                    if (ret != 0)
                    {
                        throw new As4Exception(1005, "Encrypt Error: " + ret);
                    }

                    if (outputOffset > 0)
                    {
                        System.Array.Copy(outputBuffer2, 0, outputBuffer, outputOffset, bytesProcessed);
                    }
                }

                transformCount += bytesProcessed;
                // The offsets move past the bulk data, so the tail copy below reads the last
                // startBytes bytes from the right place.
                inputOffset += bytesProcessed;
                outputOffset += bytesProcessed;
            }

            // The tail, even when it is empty, becomes one 16-byte block. The final block
            // therefore always adds output when padding is on.
            if (isFinalBlock && (PaddingValue != PaddingMode.None))
            {
                byte[] finalInputBuffer = new byte[16];
                System.Array.Copy(inputBuffer, inputOffset, finalInputBuffer, 0, startBytes);
                // CryptoUtils.AddPadding fills the remaining 16 − startBytes bytes according to
                // PaddingValue. With 5 tail bytes, 11 bytes of padding are added.
                CryptoUtils.AddPadding(finalInputBuffer, startBytes, 16 - startBytes, PaddingValue);

                if (bCTS == true)
                {
                    bytesProcessed = ProcessCtr(finalInputBuffer, 0, finalInputBuffer.Length, finalInputBuffer, 0);
                }
                else
                {
                    ret = BCryptNative.Encrypt(hKey, finalInputBuffer, finalInputBuffer.Length, IntPtr.Zero, ivPadded, cbIVPadded, finalInputBuffer, finalInputBuffer.Length, out bytesProcessed, 0);
                    if (ret != 0)
                    {
                        throw new As4Exception(1005, "Encrypt Error: " + ret);
                    }
                }

                System.Array.Copy(finalInputBuffer, 0, outputBuffer, outputOffset, bytesProcessed);
                transformCount += bytesProcessed;
            }

            return transformCount;
        }

        /// <summary>
        /// Decrypts a block of data.
        /// </summary>
        public int Decrypt(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset, bool isFinalBlock)
        {
            if (CipherModeValue == XtsMode)
            {
                return ProcessBlocks(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset,
                         xtsDataUnitLength, false, isFinalBlock);
            }

            // An empty input returns at once, before the mode-specific checks. A final call with
            // nothing left therefore produces no output and no padding removal.
            if (inputCount == 0)
            {
                return 0;
            }

            bool bCTS = (CipherModeValue == CtrMode ? true : false);

            // Counter decryption without padding is the same keystream XOR as encryption.
            if ((bCTS == true) && (PaddingValue == PaddingMode.None))
            {
                return ProcessCtr(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
            }

            int ret = 0;

            // Only the final call checks output space, and it asks for one feedback-size block
            // after outputOffset.
            if ((isFinalBlock == true) && (outputBuffer.Length - outputOffset < feedbackSize))
            {
                throw new As4Exception(1005, "The output buffer is too small.");
            }

            // Ciphertext must be whole feedback units: 16 bytes for CBC, ECB and counter mode, or
            // the CFB feedback size in bytes, so 1 for 8-bit CFB.
            if (inputCount % feedbackSize > 0)
            {
                throw new As4Exception(1005, "Length must be a multiple of InputBlockSize.");
            }

            int remBytes = 0;
            int bytesProcessed = 0;
            
            int chunkSize = inputCount;
            byte[] inputBuffer2 = inputBuffer;
            byte[] outputBuffer2 = outputBuffer;

            // Follows the same one-pass chunk loop as Encrypt. remBytes counts the bytes decrypted
            // so far and is also used as the write position past outputOffset.
            while (chunkSize > remBytes)
            {
                chunkSize = inputCount - remBytes;

                if (bCTS == true)
                {
                    // The counter keystream continues from the state left by earlier calls,
                    // through ctsInitBuf and ivPadded.
                    bytesProcessed = ProcessCtr(inputBuffer, inputOffset, chunkSize, outputBuffer, outputOffset + remBytes);
                }
                else
                {
                    if (inputOffset > 0)
                    {
                        inputBuffer2 = new byte[chunkSize];
                        System.Array.Copy(inputBuffer, inputOffset, inputBuffer2, 0, inputBuffer2.Length);
                    }

                    if (outputOffset > 0)
                    {
                        outputBuffer2 = new byte[chunkSize];
                    }

                    ret = BCryptNative.Decrypt(hKey, inputBuffer2, chunkSize, IntPtr.Zero, ivPadded, cbIVPadded, outputBuffer2, outputBuffer2.Length, out bytesProcessed, 0);
                    if (ret != 0)
                    {
                        throw new As4Exception(1005, "Decrypt Error: " + ret);
                    }

                    if (outputOffset > 0)
                    {
                        System.Array.Copy(outputBuffer2, 0, outputBuffer, outputOffset + remBytes, bytesProcessed);
                    }
                }

                // Unlike Encrypt, only inputOffset moves here. Output positions are taken from
                // outputOffset + remBytes, because the padding removal below needs the original
                // outputOffset.
                remBytes += bytesProcessed;
                inputOffset += bytesProcessed;
            }

            // The padding is read from the decrypted bytes, and the shorter result is moved back
            // to outputOffset. For example, 48 decrypted bytes ending in 11 padding bytes return
            // 37.
            if ((isFinalBlock == true) && (PaddingValue != PaddingMode.None))
            {
                byte[] result = CryptoUtils.RemovePadding(outputBuffer, outputOffset, remBytes, PaddingValue);
                Array.Copy(result, 0, outputBuffer, outputOffset, result.Length);
                remBytes = result.Length;
            }

            return remBytes;
        }

        /// <summary>
        /// Runs counter mode as a keystream XOR that works the same way in both directions.
        /// ctsInitBuffer holds the current encrypted counter block, ctsInitBuf is the position
        /// already used inside it (0–15), and ivPadded is the counter. This state is kept across
        /// calls, so a stream split at any byte boundary gives the same output as one call.
        /// </summary>
        int ProcessCtr(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            int transformCount = 0;

            while (inputCount > 0)
            {
                // An offset of 0 means no unused keystream is left, so the counter is copied and
                // encrypted with ECB, without an IV, to form the next 16 keystream bytes. The
                // counter itself is not changed by this step.
                if (ctsInitBuf == 0)
                {
                    int tmpBytes = 0;

                    Array.Copy(ivPadded, 0, ctsInitBuffer, 0, 16);

                    int ret = BCryptNative.Encrypt(hKey, ctsInitBuffer, 16, IntPtr.Zero, null, 0, ctsInitBuffer, 16, out tmpBytes, 0);
                    if (ret != 0)
                    {
                        throw new As4Exception(1005, "ProcessCTR Error: " + ret);
                    }
                }

                // cnt is the keystream still unused in this block. For example, at offset 0 with
                // 20 input bytes, the first pass uses 16 bytes and moves the counter on, and the
                // second uses 4 and leaves the offset at 4 for the next call.
                int _ctsInitBuf = ctsInitBuf;
                int cnt = 16 - _ctsInitBuf;

                // The input ends partway through the block, so the offset only advances. The
                // counter stays put, and the rest of the block serves the next call.
                if (cnt > inputCount)
                {
                    cnt = inputCount;
                    ctsInitBuf += cnt;
                }
                else
                {
                    // The block is fully used, including when it is used up exactly, so the
                    // counter is incremented and the offset reset. The next pass or call then
                    // makes a fresh keystream block.
                    DblPlusXOR(ivPadded, 1);
                    ctsInitBuf = 0;
                }

                int Max = _ctsInitBuf + cnt;
                for (int i = _ctsInitBuf; i < Max; i++, inputOffset++, outputOffset++)
                {
                    // Output is the input XOR the keystream. Input and output may be the same
                    // array, because each byte is read before it is written.
                    outputBuffer[outputOffset] = (byte)((ctsInitBuffer[i] ^ inputBuffer[inputOffset]) & 0xFF);
                }

                inputCount -= cnt;
                transformCount += cnt;
            }

            return transformCount;
        }

        /// <summary>
        /// Adds num to buf as a big-endian integer, carrying from the last byte towards the first.
        /// With num 1, [.., 0x00, 0xFF] becomes [.., 0x01, 0x00], and a buffer of all 0xFF wraps
        /// round to all zeros.
        /// </summary>
        void DblPlusXOR(byte[] buf, int num)
        {
            if (num == 1)
            {
                for (int i = buf.Length - 1; i >= 0; i--)
                {
                    // A byte at 255 turns into 0 and the carry moves one byte to the left. The
                    // first byte below 255 takes the increment, and the loop stops there.
                    if ((buf[i] & 0xFF) == 255)
                    {
                        buf[i] = 0x00;
                        continue;
                    }

                    buf[i]++;
                    break;
                }
            }
            else
            {
                // General case: each pass takes the lowest byte of num and shifts num right by 8,
                // so num holds the still-unadded higher part.
                for (int i = buf.Length - 1; i >= 0; i--)
                {
                    int tmp1 = num & 0xFF;
                    num >>= 8;

                    int tmp = buf[i];

                    // When the sum of the two bytes overflows, the low 8 bits are stored and the
                    // carry is added into the remaining num, which goes into the next byte to the
                    // left.
                    if (tmp + tmp1 > 255)
                    {
                        buf[i] = (byte)(((tmp + tmp1) & 0xFF));
                        num++;
                        continue;
                    }

                    buf[i] = (byte)(buf[i] + tmp1);

                    if (num == 0)
                        break;
                }
            }
        }

        /// <summary>
        /// Initialize for XTSAES using the data unit serial number. This is to be called after rgbKey and rgbIV have been defined.
        /// </summary>
        public void SetStreamOffset(long dataUnit)
        {
            // Sets the data unit number from which the next XTS call starts. Encrypt and Decrypt
            // pass this number on, and ProcessBlocks moves it forward.
            xtsDataUnitLength = dataUnit;
        }

        /// <summary>
        /// Define the data unit length for XTSAES.
        /// </summary>
        public void SetMessageBlockLength(int dataUnitLength)
        {
            // The emulated path reads xtsBlockSize as a length in bytes. Encrypt_2AES_XTS resets
            // the tweak every xtsBlockSize / 16 blocks, and ProcessBlocks divides its output by
            // this value.
            xtsBlockSize = dataUnitLength;

            if (true == UseNativeXts())
            {
                byte[] cbMessageBlockLength = BitConverter.GetBytes(dataUnitLength);

                int ret = BCryptNative.SetProperty(hKey, BCryptNative.MessageBlockLengthProperty, cbMessageBlockLength, cbMessageBlockLength.Length, 0);
                if (ret != 0)
                {
                    throw new As4Exception(1005, "Failed to set MessageBlockLength property.");
                }
            }
        }

        /// <summary>
        /// Provides support for use of CAPISP. Must be called after rgbKey and rgbIV have been defined.
        /// </summary>
        public void SetXtsEnabled(bool bCAPISP_XTS_Support)
        {
            // true maps to 1, which allows the native provider, and false maps to 2, which forces
            // emulation. The default of 0 allows native use as well.
            xtsCAPISP_Support = (bCAPISP_XTS_Support ? 1 : 2);

            InitializeXts(xtsKey, xtsBlockSize);
        }

        /// <summary>
        /// Native XTS is used only when the static probe found the provider and emulation has not
        /// been forced by a value of 2.
        /// </summary>
        bool UseNativeXts()
        {
            return XtsAesSupported && xtsCAPISP_Support != 2;
        }

        /// <summary>
        /// Encrypts or decrypts a block of data using XTS AES.
        /// </summary>
        public int ProcessBlocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset, long dataUnit, bool bEncrypt, bool isFinalBlock)
        {
            // An empty input returns 0 and leaves the data unit number unchanged.
            if (inputCount == 0)
            {
                return 0;
            }

            // XTS needs at least one whole block, and the ciphertext stealing in Encrypt_2AES_XTS
            // borrows from the last full block, so shorter input is rejected.
            if (inputCount < 16)
            {
                throw new As4Exception(1005, "Invalid Input.");
            }

            int outCount = 0;

            byte[] inBuf = inputBuffer;
            byte[] outBuf = outputBuffer;

            // Both XTS paths take the length from inBuf.Length, so any offset or partial-length
            // input is copied into an array of exactly inputCount bytes.
            if (inputOffset > 0 || inputCount != inputBuffer.Length)
            {
                inBuf = new byte[inputCount];
                System.Array.Copy(inputBuffer, inputOffset, inBuf, 0, inBuf.Length);
            }

            // The temporary output has inputCount bytes, which is the same length as the input,
            // since XTS does not expand data.
            if (outputOffset > 0)
            {
                outBuf = new byte[inputCount];
            }

            // dataUnit is the starting data unit number. The native path passes it as the IV, and
            // the emulated path turns it into tweak blocks with key2.
            if (true == UseNativeXts())
            {
                Encrypt_XTS(inBuf, outBuf, dataUnit, bEncrypt, out outCount);
            }
            else
            {
                Encrypt_2AES_XTS(inBuf, outBuf, dataUnit, bEncrypt, isFinalBlock, out outCount);
            }

            if (outputOffset > 0)
            {
                System.Array.Copy(outBuf, 0, outputBuffer, outputOffset, inputCount);
            }

            // The data unit number advances by the number of whole units processed. With
            // xtsBlockSize 512, a 1024-byte call adds 2, while a 100-byte call adds 0.
            xtsDataUnitLength += outCount / xtsBlockSize;

            return outCount;
        }

        /// <summary>
        /// One CNG call covers the whole buffer. The provider moves through data units by itself,
        /// using the MessageBlockLength set on the key.
        /// </summary>
        void Encrypt_XTS(byte[] inBuf, byte[] outBuf, long dataUnit, bool bEncrypt, out int outCount)
        {
            // The data unit number becomes an 8-byte IV in BitConverter's machine byte order.
            byte[] pbIV = BitConverter.GetBytes(dataUnit);
            int ret;

            if (bEncrypt)
            {
                ret = BCryptNative.Encrypt(hKey, inBuf, inBuf.Length, IntPtr.Zero, pbIV, pbIV.Length, outBuf, inBuf.Length, out outCount, 0);
            }
            else
            {
                ret = BCryptNative.Decrypt(hKey, inBuf, inBuf.Length, IntPtr.Zero, pbIV, pbIV.Length, outBuf, inBuf.Length, out outCount, 0);
            }

            if (ret != 0)
            {
                throw new As4Exception(1005, "Encrypt Error: " + ret);
            }
        }

        /// <summary>
        /// Emulates XTS with ECB: each block is XORed with its tweak, encrypted or decrypted with
        /// key1, and XORed with the same tweak again. Tweaks come from key2 encryptions of the data
        /// unit number, updated from block to block. A trailing partial block is handled by
        /// ciphertext stealing with the last full block.
        /// </summary>
        void Encrypt_2AES_XTS(byte[] inBuf, byte[] outBuf, long dataUnit, bool bEncrypt, bool isFinalBlock, out int outCount)
        {
            long TweakNum = dataUnit;
            int ret = 0;
            int totalCount = 0;
            outCount = 0;
            // Example: 40 input bytes give 2 full blocks and an 8-byte tail. A tail is accepted
            // only on the final call.
            int numBlks = inBuf.Length / 16;
            int BytesLeftToProcess = inBuf.Length % 16;
            if (BytesLeftToProcess > 0 && isFinalBlock == false)
            {
                throw new As4Exception(1005, "Length is not a multiple of InputBlockSize.");
            }

            // When there is a tail, the last full block is left out of the bulk pass, because
            // ciphertext stealing has to process it together with the tail.
            int numBlksProcessed = (BytesLeftToProcess == 0) ? numBlks : numBlks - 1;

            byte[] TI = new byte[16];                               // Encrypted tweak
            // One tweak slot per block, rounded up. For 40 bytes that is 48 bytes, so there are
            // slots for blocks 0 and 1 and for the tail.
            byte[] TIData = new byte[(inBuf.Length + 16 - 1) / 16 * 16];

            // Compute tweak values
            int i;
            for (i = 0; i < numBlks || i == 0; i++)
            {
                // Recalculate the initial value (EK2[n]) every block 
                // size bytes or anytime on the first block.
                if (i % (xtsBlockSize / 16) == 0)
                {
                    // The tweak block is zeroed, the next data unit number is written into its
                    // first 8 bytes, and the result is encrypted with key2. TweakNum then points
                    // at the following unit.
                    Array.Clear(TI, 0, 16);

                    StringHelper.WriteLongToByteArray(TweakNum++, TI, 0, 8);

                    ret = (int)BCryptNative.Encrypt(hKey2, TI, TI.Length, IntPtr.Zero, null, 0, TI, TI.Length, out outCount, 0);
                    if (ret != 0)
                    {
                        throw new As4Exception(1005, "Encrypt Error: " + ret);
                    }
                }

                // Each block's tweak is stored before MultiplyGOverField2m updates TI in place for
                // the block after it.
                Array.Copy(TI, 0, TIData, i * 16, 16);
                MultiplyGOverField2m(TI);
            }

            // Last partial plus
            if (BytesLeftToProcess > 0)
            {
                // After the loop, i equals numBlks, and TI already holds the next tweak, which is
                // kept for the tail.
                Array.Copy(TI, 0, TIData, i * 16, 16);
            }

            // First mask: each bulk block is input XOR tweak, written to outBuf, which then goes
            // to CNG in a single call.
            for (int j = 0; j < numBlksProcessed; j++)
            {
                int Base = j * 16;
                XorForMask(inBuf, Base, TIData, Base, outBuf, Base);
            }

            // In ECB mode the bulk pass covers all numBlksProcessed blocks in one call, and outBuf
            // is both input and output.
            if (bEncrypt)
            {
                ret = (int)BCryptNative.Encrypt(hKey, outBuf, numBlksProcessed * 16, System.IntPtr.Zero, null, 0, outBuf, numBlksProcessed * 16, out outCount, 0);
            }
            else
            {
                ret = (int)BCryptNative.Decrypt(hKey, outBuf, numBlksProcessed * 16, System.IntPtr.Zero, null, 0, outBuf, numBlksProcessed * 16, out outCount, 0);
            }

            if (ret != 0)
            {
                throw new As4Exception(1005, "Encrypt Error: " + ret);
            }

            // Second mask: the same tweak is XORed again after the cipher step. For 40 bytes,
            // totalCount is 16 at this point.
            totalCount += outCount;
            for (int j = 0; j < numBlksProcessed; j++)
            {
                int Base = j * 16;
                XorForMask(outBuf, Base, TIData, Base, outBuf, Base);
            }

            // Ciphertext stealing: block i−1 is processed with one tweak, and its leading bytes
            // become the output tail. The tail input, filled up with the remaining processed
            // bytes, is then processed with the other tweak and written back as block i−1.
            if (BytesLeftToProcess > 0)
            {
                // generate encryption mask for last partial block update
                byte[] tmpTIData = new byte[16];
                byte[] tmpTIData2 = new byte[16];

                // Encryption handles the last full block with its own tweak (slot i−1) and the
                // stolen block with the tail tweak (slot i). Decryption swaps the two, because the
                // order of tweaks is reversed on that side.
                if (bEncrypt)
                {
                    Array.Copy(TIData, (i - 1) * 16, tmpTIData2, 0, 16);
                    Array.Copy(TIData, (i) * 16, tmpTIData, 0, 16);
                }
                else
                {
                    Array.Copy(TIData, (i) * 16, tmpTIData2, 0, 16);
                    Array.Copy(TIData, (i - 1) * 16, tmpTIData, 0, 16);
                }

                // generate intermediate data from last full block            
                byte[] CC = new byte[16];
                // The last full input block is masked, transformed on its own below and unmasked
                // with tmpTIData2, and the result is placed at block i−1.
                XorForMask(inBuf, (i - 1) * 16, tmpTIData2, 0, CC, 0);
                Array.Copy(CC, 0, outBuf, (i - 1) * 16, CC.Length);

                // generate intermediate result calc from last full block
                if (bEncrypt)
                {
                    ret = (int)BCryptNative.Encrypt(hKey, CC, 16, System.IntPtr.Zero, null, 0, CC, CC.Length, out outCount, 0);
                }
                else
                {
                    ret = (int)BCryptNative.Decrypt(hKey, CC, 16, System.IntPtr.Zero, null, 0, CC, CC.Length, out outCount, 0);
                }

                if (ret != 0)
                {
                    throw new As4Exception(1005, "Encrypt Error: " + ret);
                }

                totalCount += outCount;
                Array.Copy(CC, 0, outBuf, (i - 1) * 16, CC.Length);
                XorForMask(outBuf, (i - 1) * 16, tmpTIData2, 0, outBuf, (i - 1) * 16);

                // generate plaintext for last partial block
                byte[] XTSINPUT = CC;

                // The tail input goes to the front of XTSINPUT, and the same number of leading
                // bytes from the processed block i−1 become the output tail.
                for (int j = 0; j < BytesLeftToProcess; j++)
                {
                    XTSINPUT[j] = inBuf[j + i * 16];
                    outBuf[j + i * 16] = outBuf[j + (i - 1) * 16];
                }

                // Bytes tail..15 of the processed block i−1 fill XTSINPUT up to a full 16-byte
                // block.
                for (int j = BytesLeftToProcess; j < 16; j++)
                {
                    XTSINPUT[j] = outBuf[j + (i - 1) * 16];
                }

                // The filled block is masked with tmpTIData, transformed and unmasked, and the
                // result becomes the final block i−1.
                XorForMask(XTSINPUT, 0, tmpTIData, 0, XTSINPUT, 0);

                if (bEncrypt)
                {
                    ret = (int)BCryptNative.Encrypt(hKey, XTSINPUT, 16, System.IntPtr.Zero, null, 0, XTSINPUT, XTSINPUT.Length, out outCount, 0);
                }
                else
                {
                    ret = (int)BCryptNative.Decrypt(hKey, XTSINPUT, 16, System.IntPtr.Zero, null, 0, XTSINPUT, XTSINPUT.Length, out outCount, 0);
                }

                if (ret != 0)
                {
                    throw new As4Exception(1005, "Encrypt Error: " + ret);
                }

                // Only the tail length is added, so the total matches the input. For 40 bytes the
                // total is 16 + 16 + 8 = 40.
                totalCount += BytesLeftToProcess;
                // final word
                XorForMask(XTSINPUT, 0, tmpTIData, 0, outBuf, (i - 1) * 16);
            }

            // outCount was reused by every CNG call, so it is set to the running total at the end.
            outCount = totalCount;
        }

        /// <summary>
        /// XORs exactly 16 bytes from two arrays at the given offsets. The output may overlap an
        /// input at the same offset, because each byte is read before it is written.
        /// </summary>
        static void XorForMask(byte[] inBuf1, int index1, byte[] inBuf2, int index2, byte[] outBuf, int index3)
        {
            outBuf[index3] = (byte)(inBuf1[index1] ^ inBuf2[index2]);
            outBuf[1 + index3] = (byte)(inBuf1[1 + index1] ^ inBuf2[1 + index2]);
            outBuf[2 + index3] = (byte)(inBuf1[2 + index1] ^ inBuf2[2 + index2]);
            outBuf[3 + index3] = (byte)(inBuf1[3 + index1] ^ inBuf2[3 + index2]);
            outBuf[4 + index3] = (byte)(inBuf1[4 + index1] ^ inBuf2[4 + index2]);
            outBuf[5 + index3] = (byte)(inBuf1[5 + index1] ^ inBuf2[5 + index2]);
            outBuf[6 + index3] = (byte)(inBuf1[6 + index1] ^ inBuf2[6 + index2]);
            outBuf[7 + index3] = (byte)(inBuf1[7 + index1] ^ inBuf2[7 + index2]);
            outBuf[8 + index3] = (byte)(inBuf1[8 + index1] ^ inBuf2[8 + index2]);
            outBuf[9 + index3] = (byte)(inBuf1[9 + index1] ^ inBuf2[9 + index2]);
            outBuf[10 + index3] = (byte)(inBuf1[10 + index1] ^ inBuf2[10 + index2]);
            outBuf[11 + index3] = (byte)(inBuf1[11 + index1] ^ inBuf2[11 + index2]);
            outBuf[12 + index3] = (byte)(inBuf1[12 + index1] ^ inBuf2[12 + index2]);
            outBuf[13 + index3] = (byte)(inBuf1[13 + index1] ^ inBuf2[13 + index2]);
            outBuf[14 + index3] = (byte)(inBuf1[14 + index1] ^ inBuf2[14 + index2]);
            outBuf[15 + index3] = (byte)(inBuf1[15 + index1] ^ inBuf2[15 + index2]);
        }

        /// <summary>
        /// Moves a tweak on to the next block in place. The step itself is done by
        /// SystemCrypto.Mul2.
        /// </summary>
        void MultiplyGOverField2m(byte[] blk)
        {
            SystemCrypto.Mul2(blk);
        }

        /// <summary>
        /// Releases the unmanaged resources used by SymmetricAlgorithm and optionally releases the managed resources.
        /// </summary>
        public void Dispose()
        {
            // Dispose(bool) does the same release whether it is reached from here or from the
            // finalizer. Suppressing finalization avoids a second pass later.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the SymmetricAlgorithm and optionally releases the managed resources.
        /// </summary>
        void Dispose(bool disposing)
        {
            // Keys are released before the provider they were created from, and each handle is
            // zeroed, so a repeated Dispose does nothing.
            ReleaseCNGKeyHandle();

            if (hAlg != IntPtr.Zero)
            {
                BCryptNative.CloseAlgorithmProvider(hAlg, 0);
                hAlg = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Each key handle is destroyed before the unmanaged buffer that backs it is freed, because
        /// a key object's memory must outlive its key. Both the data key and the emulated-XTS tweak
        /// key are handled.
        /// </summary>
        void ReleaseCNGKeyHandle()
        {
            if (hKey != IntPtr.Zero)
            {
                BCryptNative.DestroyKey(hKey);
                hKey = IntPtr.Zero;
            }

            if (hKeyObj != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(hKeyObj);
                hKeyObj = IntPtr.Zero;
            }

            if (hKey2 != IntPtr.Zero)
            {
                BCryptNative.DestroyKey(hKey2);
                hKey2 = IntPtr.Zero;
            }

            if (hKeyObj2 != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(hKeyObj2);
                hKeyObj2 = IntPtr.Zero;
            }
        }

        #endregion /* Methods */
        #region Fields

        /// <summary>
        /// 7 and 6 are not named CipherMode members. They are used as internal markers for XTS and
        /// counter mode, so they never clash with standard modes.
        /// </summary>
        const CipherMode XtsMode = (CipherMode)7;

        const CipherMode CtrMode = (CipherMode)6;

        CipherMode CipherModeValue;

        PaddingMode PaddingValue;

        /// <summary>
        /// The feedback size in bytes. It is 16 except for CFB, where it comes from the requested
        /// feedback bits.
        /// </summary>
        int feedbackSize = 16;

        /// <summary>
        /// BCRYPT_ALG_HANDLE
        /// </summary>
        IntPtr hAlg = IntPtr.Zero;

        /// <summary>
        /// BCRYPT_KEY_HANDLE
        /// </summary>
        IntPtr hKey = IntPtr.Zero;

        /// <summary>
        /// PUCHAR
        /// </summary>
        IntPtr hKeyObj = IntPtr.Zero;

        /// <summary>
        /// BCRYPT_KEY_HANDLE
        /// </summary>
        IntPtr hKey2 = IntPtr.Zero;
        /// <summary>
        /// Backing memory for hKey2. Like hKey2, it is set only in emulated XTS.
        /// </summary>
        IntPtr hKeyObj2 = IntPtr.Zero;

        /// <summary>
        /// buffer used to hold the padded IV.
        /// </summary>
        byte[] ivPadded = null;

        /// <summary>
        /// buffer size for pbIV member value.
        /// </summary>
        int cbIVPadded = 0;

        /// <summary>
        /// XTS: current data unit number
        /// </summary>
        long xtsDataUnitLength;

        /// <summary>
        /// XTS: data unit length
        /// </summary>
        int xtsBlockSize;

        /// <summary>
        /// XTS: private keys
        /// </summary>
        byte[] xtsKey = null;

        /// <summary>
        /// XTS: CAPISP support
        /// </summary>
        int xtsCAPISP_Support = 0;

        /// <summary>
        /// buffer used to hold the CTR keystream block.
        /// </summary>
        byte[] ctsInitBuffer = new byte[16];

        /// <summary>
        /// CTR keystream offset 
        /// </summary>
        int ctsInitBuf = 0;

        #endregion /* Fields */
        #endregion
    }

    /// <summary>
    /// Represents a secret key used for encryption.
    /// </summary>
    internal sealed class TripleDesAlgorithm : SymmetricCipherBase
    {
        
        /// <summary>
        /// Sets the Triple DES limits: keys of 128 or 192 bits, one fixed 64-bit block, a 192-bit
        /// key by default, CBC and no padding.
        /// </summary>
        public TripleDesAlgorithm()
        {
            // KeySizes(128, 192, 64) allows exactly 128 and 192 bits.
            base.LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 192, 64) };
            base.LegalBlockSizesValue = new KeySizes[] { new KeySizes(64, 64, 0) };

            base.KeySizeValue = 192;
            this.BlockSizeValue = 64;
            FeedbackSizeValue = 64;
            base.ModeValue = CipherMode.CBC;
            base.PaddingValue = PaddingMode.None;

        }

        public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
        {
            return new CipherTransform(rgbKey, rgbIV, false, base.ModeValue, base.PaddingValue, FeedbackSize);
        }

        public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
        {
            return new CipherTransform(rgbKey, rgbIV, true, base.ModeValue, base.PaddingValue, FeedbackSize);
        }

        public override void SetKey(byte[] value)
        {
            // A 16-byte key K1‖K2 becomes the 24-byte key K1‖K2‖K1 by repeating its first 8 bytes,
            // so two-key Triple DES passes on as three keys. Keys of other lengths go to the base
            // class unchanged.
            if (value.Length == 16)
            {
                byte[] _value = new byte[24];
                Array.Copy(value, 0, _value, 0, 16);
                Array.Copy(value, 0, _value, 16, 8);

                value = _value;
            }
            base.SetKey(value);
        }

        public override void GenerateIV()
        {
            // One IV per 64-bit block size, so 8 random bytes.
            SetIV(CipherFactory.GenerateRandomBytes(this.BlockSizeValue / 8));
        }

        public override void GenerateKey()
        {
            // With the default 192-bit key size, 24 random bytes go through SetKey.
            SetKey(CipherFactory.GenerateRandomBytes(this.KeySizeValue / 8));
        }
    }

    #region Triple DES Transform
    /// <summary>
    /// Defines a cryptographic transform that wraps the native Triple DES cipher.
    /// </summary>
    internal sealed class CipherTransform : System.Security.Cryptography.ICryptoTransform, IDisposable
    {
        /// <summary>
        /// Gets the input block size of the current transform.
        /// </summary>
        /// <returns>The input block size of the current transform.</returns>
        public int InputBlockSize
        {
            // Both block sizes are reported as the fixed value 64.
            get { return 64; }
        }

        /// <summary>
        /// Gets the output block size of the current transform.
        /// </summary>
        /// <returns>The output block size of the current transform.</returns>
        public int OutputBlockSize
        {
            get { return 64; }
        }

        /// <summary>
        /// Gets a value indicating whether multiple blocks can be transformed.
        /// </summary>
        /// <returns>true if multiple blocks can be transformed; otherwise, false.</returns>
        public bool CanTransformMultipleBlocks
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether the current transform can be reused.
        /// </summary>
        /// <returns>true if the transform can be reused; otherwise, false.</returns>
        public bool CanReuseTransform
        {
            get { return true; }
        }

        /// <summary>
        /// m_symmetricAlgorithm is already constructed by its field initializer when this body
        /// runs. The direction set here decides which call TransformBlock and TransformFinalBlock
        /// make.
        /// </summary>
        public CipherTransform(byte[] rgbKey, byte[] rgbIV, bool fEncrypt, CipherMode cipherMode, PaddingMode paddingMode, int feedbackSize_InBits)
        {
            // Store variables locally
            m_encryptFlag = fEncrypt;

            m_symmetricAlgorithm.Initialize(rgbKey, rgbIV, fEncrypt, cipherMode, paddingMode, feedbackSize_InBits);
        }
        
        /// <summary>
        /// Chooses between Encrypt and Decrypt on the wrapped engine for every block.
        /// </summary>
        private bool m_encryptFlag;

        /// <summary>
        /// Transforms the specified region of the specified byte array.
        /// </summary>
        /// <param name="inputBuffer">The input for which to compute the transform.</param>
        /// <param name="inputOffset">The offset into the input byte array from which to begin using data.</param>
        /// <param name="inputCount">The number of bytes in the input byte array to use as data.</param>
        /// <param name="outputBuffer">The output to which to write the transform.</param>
        /// <param name="outputOffset">The offset into the output byte array from which to begin writing data.</param>
        /// <returns>The number of bytes written.</returns>
        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            int numOut;

            // Intermediate blocks go through with isFinalBlock false, so padding is neither added
            // nor removed until TransformFinalBlock.
            if ( !m_encryptFlag )
            {
                // Decrypt
                numOut = m_symmetricAlgorithm.Decrypt(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset, false);
            }
            else
            {
                // Encrypt
                numOut = m_symmetricAlgorithm.Encrypt(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset, false);
            }
            return numOut;
        }

        /// <summary>
        /// Transforms the specified region of the input byte array and copies the resulting transform to the specified region of the output byte array.
        /// </summary>
        /// <param name="inputBuffer">The input for which to compute the transform.</param>
        /// <param name="inputOffset">The offset into the input byte array from which to begin using data.</param>
        /// <param name="inputCount">The number of bytes in the input byte array to use as data.</param>
        /// <returns>The computed transform.</returns>
        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            int numOut = 0;
            byte[] dataOut;
            byte[] transformedBytes;
            // CFB without padding can end on a partial block. Such input is zero-extended to whole
            // feedback units, processed, and cut back to the original length.
            if (m_symmetricAlgorithm.GetCipherMode() == CipherMode.CFB && m_symmetricAlgorithm.GetPaddingMode() == PaddingMode.None)
            {
                int size = m_symmetricAlgorithm.GetBlockSize();

                if (inputCount % size != 0)
                {
                    // Rounds up to the next whole unit. With a block size of 8, for example, 13
                    // bytes become 16, and the 3 extra zero bytes are dropped after processing.
                    dataOut = new byte[(inputCount / size + 1) * size];
                    Array.Copy(inputBuffer, inputOffset, dataOut, 0, inputCount);

                    byte[] buffer = new byte[dataOut.Length];

                    if (m_encryptFlag)
                    {
                        numOut = m_symmetricAlgorithm.Encrypt(dataOut, 0, dataOut.Length, buffer, 0, true);
                    }
                    else
                    {
                        numOut = m_symmetricAlgorithm.Decrypt(dataOut, 0, dataOut.Length, buffer, 0, true);
                    }

                    byte[] buffer2 = new byte[inputCount];
                    Array.Copy(buffer, 0, buffer2, 0, inputCount);
                    transformedBytes = buffer2;
                    return transformedBytes;
                }
            }

            if (m_encryptFlag)
            {
                // Encryption gets 8 extra bytes for the padding block that the final call may add.
                // Decryption can only shrink the data, so inputCount bytes are enough.
                dataOut = new byte[inputCount + 8];
                numOut = m_symmetricAlgorithm.Encrypt(inputBuffer, inputOffset, inputCount, dataOut, 0, true);
            }
            else
            {
                dataOut = new byte[inputCount];
                numOut = m_symmetricAlgorithm.Decrypt(inputBuffer, inputOffset, inputCount, dataOut, 0, true);
            }

            // Now, lets create the byte array of the correct length to return
            byte[] returnBytes = new byte[numOut];
            // The engine reports how many bytes it produced, so only that many are returned. For
            // decryption with padding this is the length after the padding is removed.
            Array.Copy(dataOut, 0, returnBytes, 0, numOut);

            transformedBytes = returnBytes;

            return transformedBytes;
        }

        /// <summary>
        /// Zero out key material before reclaiming
        /// </summary>
        public void Dispose()
        {
            // Cleanup on the wrapped engine releases its state when the transform is disposed.
            m_symmetricAlgorithm.Cleanup();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Each transform owns its own engine instance, so chaining state is never shared between
        /// transforms.
        /// </summary>
        private TripleDesCngCipher m_symmetricAlgorithm = new TripleDesCngCipher();
    }
    #endregion /* Triple DES Transform */
}
