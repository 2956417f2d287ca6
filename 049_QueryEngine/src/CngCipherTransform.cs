/*
 * Wraps Windows CNG (BCrypt) AES key handles to encrypt and decrypt byte buffers in CBC, ECB, CFB,
 * a counter mode built on ECB, and XTS. Initialize must run first: it opens the provider, sets the
 * chaining mode and imports the key into unmanaged memory, or hands XTS to InitializeKeys.
 * EncryptBlocks and DecryptBlocks then process block-multiple runs and add or strip padding on the
 * final call. XTS calls go to TransformBlocks, which uses the native XTS-AES provider when the
 * static probe found one, or else builds XTS from two ECB keys with ciphertext stealing. The IV
 * and the message counter change from call to call, and Dispose releases the keys and the
 * provider.
 */
using System ;
using System.Text ;
using System.Runtime.InteropServices ;
using System.Security.Cryptography ;
using nsoftware.Sys.Internal.Public ;

namespace QueryEngine
{
/// <summary>
/// Instances keep mutable per-stream state (IV, counter buffer, message counter) and the native
/// handles below, with no locking around them.
/// </summary>
internal sealed class CngCipherTransform
{ // AES cipher on top of CNG

  /// <summary>
  /// Mode values cast from integers. Initialize and the transform methods compare against these to
  /// pick the counter path and the XTS path.
  /// </summary>
  private const System.Security.Cryptography.CipherMode CtrMode = (System.Security.Cryptography.CipherMode)6;
  private const System.Security.Cryptography.CipherMode XtsMode = (System.Security.Cryptography.CipherMode)7;
  /// <summary>
  /// Compared with the status from setting the CFB message block length in Initialize.
  /// </summary>
  private const int StatusNotSupported = -1073741637;

  private System.Security.Cryptography.CipherMode cipherMode;
  private System.Security.Cryptography.PaddingMode paddingMode;
  /// <summary>
  /// Chaining value passed to every BCrypt call in CBC/CFB. In counter mode it is the next counter
  /// block, advanced by TransformCtr. It is null in ECB.
  /// </summary>
  private byte[] iv;
  private int ivLength;
  /// <summary>
  /// Data unit number used as the XTS tweak input. TransformBlocks advances it by the number of
  /// whole data units it processed.
  /// </summary>
  private long messageCounter;
  /// <summary>
  /// Data unit size, used as a byte count everywhere: 512 means 32 AES blocks per tweak restart in
  /// the software path.
  /// </summary>
  private int messageBlockLength;

#region static
		static bool xtsSupported;
		/// <summary>
		/// Probes once per process whether an XTS-AES provider can be opened. The answer picks the
		/// native or the software XTS path for every instance.
		/// </summary>
		static CngCipherTransform(){
			xtsSupported = false;
			IntPtr hAlg = IntPtr.Zero;
			int status = BCryptNative.BCryptOpenAlgorithmProvider(out hAlg, "XTS-AES", null, 0);
			xtsSupported = (status == 0);
			if (hAlg != IntPtr.Zero) {
				BCryptNative.BCryptCloseAlgorithmProvider(hAlg, 0);
				hAlg = IntPtr.Zero;
			}
		}
		
		#endregion
    #region Finalizer

    /// <summary>
    /// Runs only when Dispose was not called, so the unmanaged key memory and handles are still
    /// released.
    /// </summary>
    ~CngCipherTransform()
    {
        Dispose(false);
    }

    #endregion
    /// <summary>
    /// Non-XTS setup. It opens the AES provider, sets the chaining mode, fixes blockSize, and
    /// imports the raw key as a key-data blob. The IV is copied into a 16-byte buffer, so a shorter
    /// ivBytes leaves trailing zero bytes.
    /// </summary>
    public void Initialize (byte[] key, byte[] ivBytes, bool encrypting, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, int feedbackSize)
  {
    int status = 0;
    paddingMode = padding;
    cipherMode = mode;
    if (cipherMode == XtsMode) {
			// XTS bypasses everything below. The 512 passed here becomes messageBlockLength in
			// bytes.
			InitializeKeys(key, 512);
		} else {
			if (mode == CipherMode.ECB) {
				iv = null;
				ivLength = 0;
			} else {
				iv = new byte[16]; // AES.BlockSize / 8
				ivLength = 16; // AES.BlockSize / 8
				StreamUtil.Copy (ivBytes, 0, iv, 0, ivBytes.Length);
			}
			status = BCryptNative.BCryptOpenAlgorithmProvider (out algorithmHandle, "AES", null, 0);
			if (status != 0) {
				throw new CodecException (1003, "Cannot open AES algorithm provider.");
			}
			byte[] chainingMode;
			if (mode == CipherMode.CBC) {
				chainingMode = System.Text.Encoding.Unicode.GetBytes (BCryptNative.ChainingModeCbc);
				} else if (mode == CipherMode.ECB) {
				chainingMode = System.Text.Encoding.Unicode.GetBytes (BCryptNative.ChainingModeEcb);
				} else if (mode == CipherMode.CFB) {
				chainingMode = System.Text.Encoding.Unicode.GetBytes (BCryptNative.ChainingModeCfb);
				} else if (mode == CtrMode) {
				// Counter mode needs plain ECB because TransformCtr encrypts the counter blocks
				// itself and XORs them with the data.
				chainingMode = System.Text.Encoding.Unicode.GetBytes (BCryptNative.ChainingModeEcb);
				} else {
				throw new CodecException (1001, "Invalid cipher mode.");
			}
			BCryptNative.BCryptSetProperty (algorithmHandle, BCryptNative.ChainingModeProperty, chainingMode);
			if (mode == CipherMode.CFB) {
				// The feedback size is given in bits. For example, 8 gives a 1-byte CFB block and
				// 128 gives 16.
				blockSize = feedbackSize / 8;
				byte[] blockLength = BitConverter.GetBytes (blockSize);
				status = BCryptNative.BCryptSetProperty (algorithmHandle, BCryptNative.MessageBlockLengthProperty, blockLength, 0);
				// When the provider reports the property as unsupported, only a 16-byte feedback
				// size is rejected; other sizes carry on with the provider's default.
				if (status == StatusNotSupported) {
					if (blockSize == 16) {
						throw new CodecException (1001, "CFB 128 cipher mode is not supported.");
					}
				} else if (status != 0) {
					throw new CodecException (1001, "Failed to set cipher mode. Error code: " + status);
				}
			} else {
				blockSize = 16;
			}
			// Frees any key from an earlier Initialize before the new key object is allocated.
			DestroyKey ();
			// The provider reports how large the opaque key object must be. That buffer must stay
			// allocated as long as keyHandle exists.
			byte[] blockLengthArray = BCryptNative.BCryptGetProperty (algorithmHandle, BCryptNative.ObjectLengthProperty);
			int objectLength = BitConverter.ToInt32 (blockLengthArray, 0);
			keyObject = Marshal.AllocHGlobal (objectLength);
			// Blob layout: magic, a 4-byte version, a 4-byte key length in BitConverter byte
			// order, then the key. A 32-byte key gives magic length + 40 bytes.
			int payloadLength = BCryptNative.KeyDataBlobMagic.Length + 4 + 4 + key.Length;
			byte[] keyBlob = new byte[payloadLength];
			int offset = 0;
			StreamUtil.Copy (BCryptNative.KeyDataBlobMagic, 0, keyBlob, offset, BCryptNative.KeyDataBlobMagic.Length);
			offset += BCryptNative.KeyDataBlobMagic.Length;
			// Only the low byte of the version field is set; the other three stay zero from the
			// new array.
			keyBlob [offset] = 0x01;
			offset += 4;
			byte[] keyBytes = BitConverter.GetBytes(key.Length);
			StreamUtil.Copy (keyBytes, 0, keyBlob, offset, 4);
			offset += 4;
			StreamUtil.Copy (key, 0, keyBlob, offset, key.Length);
			status = (int)BCryptNative.BCryptImportKey (algorithmHandle, IntPtr.Zero, BCryptNative.KeyDataBlob, out keyHandle, keyObject, objectLength, keyBlob, keyBlob.Length, 0);
			if (status != 0) {
				throw new CodecException (1004, "Cannot import key. Error code: " + status);
			}
		}
	}

  /// <summary>
  /// Sets up XTS with a key holding both halves. The native path hands the whole key to the XTS-AES
  /// provider. The software path imports the first half as the data key and the second as the tweak
  /// key, both as ECB AES keys. blockBits is stored and used as a byte count.
  /// </summary>
  public void InitializeKeys (byte[] key, int blockBits)
  {
    int status = 0;
    DestroyKey();
    cipherMode = XtsMode;
    messageBlockLength = blockBits;
    if (xtsSupported) {
			status = BCryptNative.BCryptOpenAlgorithmProvider (out algorithmHandle, "XTS-AES", null, 0);
			if (status != 0) {
				throw new CodecException (1003, "Cannot open XTS-AES algorithm provider.");
			}
			status = BCryptNative.BCryptGenerateSymmetricKey (algorithmHandle, out keyHandle, null, 0, key, key.Length, 0);
			if (status != 0) {
				throw new CodecException (1004, "Failed to generate symmetric key.");
			}
			byte[] tmp = BitConverter.GetBytes (blockBits);
			// On the native path the data unit size lives on the key handle, so it has to be set
			// after the key is generated.
			status = BCryptNative.BCryptSetProperty (keyHandle, BCryptNative.MessageBlockLengthProperty, tmp, tmp.Length, 0);
			if (status != 0) {
				throw new CodecException (1005, "Failed to set MessageBlockLength property.");
			}
		} else {
			// For a 64-byte key this gives two 32-byte AES keys: key1 encrypts data, key2 encrypts
			// data unit numbers into tweaks.
			byte[] key1 = AsciiBytes.Slice (key, 0, key.Length / 2);
			byte[] key2 = AsciiBytes.Slice (key, key.Length / 2, key.Length / 2);
			status = BCryptNative.BCryptOpenAlgorithmProvider (out algorithmHandle, "AES", null, 0);
			if (status != 0) {
				throw new CodecException (1003, "Cannot open AES algorithm provider.");
			}
			// ECB, because TransformBlocks applies the per-block tweak XOR around each
			// single-block encryption itself.
			BCryptNative.BCryptSetProperty (algorithmHandle, BCryptNative.ChainingModeProperty, System.Text.Encoding.Unicode.GetBytes (BCryptNative.ChainingModeEcb));
			byte[] blockLengthArray = BCryptNative.BCryptGetProperty (algorithmHandle, BCryptNative.ObjectLengthProperty);
			int objectLength = BitConverter.ToInt32 (blockLengthArray, 0);
			keyObject = Marshal.AllocHGlobal (objectLength);
			ByteBuilder private1 = new ByteBuilder();
			private1.Append (BCryptNative.KeyDataBlobMagic);
			private1.Append (new byte[]{ 0x01, 0x00, 0x00, 0x00 });
			private1.Append (BitConverter.GetBytes (key1.Length), 0, 4);
			private1.Append (key1, 0, key1.Length);
			status = (int)BCryptNative.BCryptImportKey (algorithmHandle, IntPtr.Zero, BCryptNative.KeyDataBlob, out keyHandle, keyObject, objectLength, private1.ToArray (), private1.GetLength (), 0);
			if (status != 0) {
				throw new CodecException (1004, "Cannot import key. Error code: " + status);
			}
			// The tweak key is imported from the same provider handle, so it needs its own key
			// object of the same size.
			tweakKeyObject = Marshal.AllocHGlobal (objectLength);
			ByteBuilder private2 = new ByteBuilder();
			private2.Append (BCryptNative.KeyDataBlobMagic);
			private2.Append (new byte[]{ 0x01, 0x00, 0x00, 0x00 });
			private2.Append (BitConverter.GetBytes(key2.Length), 0, 4);
			private2.Append (key2, 0, key2.Length);
			status = (int)BCryptNative.BCryptImportKey (algorithmHandle, IntPtr.Zero, BCryptNative.KeyDataBlob, out tweakKeyHandle, tweakKeyObject, objectLength, private2.ToArray (), private2.GetLength (), 0);
			if (status != 0) {
				throw new CodecException (1004, "Cannot import key. Error code: " + status);
			}
		}
	}

  public System.Security.Cryptography.CipherMode GetCipherMode ()
  {
    System.Security.Cryptography.CipherMode result = default(System.Security.Cryptography.CipherMode);
    result = cipherMode;
    return result;
  }

  public System.Security.Cryptography.PaddingMode GetPaddingMode ()
  {
    System.Security.Cryptography.PaddingMode result = default(System.Security.Cryptography.PaddingMode);
    result = paddingMode;
    return result;
  }

  /// <summary>
  /// 16 except in CFB, where it is the feedback size in bytes.
  /// </summary>
  public int GetBlockSize ()
  {
    int result = 0;
    result = blockSize;
    return result;
  }

  /// <summary>
  /// Drives the padding remainder rule in EncryptBlocks and the length check in DecryptBlocks.
  /// Initialize sets it to 16, or to feedbackSize / 8 for CFB.
  /// </summary>
  private int blockSize = 16; // AES.BlockSize / 8

    #region Fields

    /// <summary>
    /// Shared provider from which keyHandle and, on the software XTS path, tweakKeyHandle are both
    /// created. It is closed only after both keys are destroyed.
    /// </summary>
    IntPtr algorithmHandle = IntPtr.Zero;
  IntPtr keyHandle = IntPtr.Zero;

    IntPtr keyObject = IntPtr.Zero;

    IntPtr tweakKeyHandle = IntPtr.Zero;
    IntPtr tweakKeyObject = IntPtr.Zero;

    #endregion
    /// <summary>
    /// Scratch space for counter blocks. TransformCtr grows it when needed and reuses it across
    /// calls.
    /// </summary>
    private byte[] counterBuffer = ByteConstants.Empty;

  /// <summary>
  /// Encrypts the block-multiple part of the input, then on a final call with padding encrypts one
  /// extra padded block. Example: PKCS7 and 37 bytes gives remainder 5, so 32 bytes go through the
  /// loop and the last 5 are padded with eleven 0x0B bytes into a 16th-byte block, returning 48.
  /// The output needs room for length + blockSize - remainder bytes.
  /// </summary>
  public int EncryptBlocks (byte[] input, int inputOffset, int length, byte[] output, int outputOffset, bool final)
  {
    int result = 0;
    int status;
    bool isCtr;
    int remainder;
    int total;
    int processed, chunk;
    byte[] inBuf;
    byte[] outBuf;

    if (cipherMode == XtsMode) {
			result = TransformBlocks (input, inputOffset, length, output, outputOffset, messageCounter, true, final);
		} else {
			status = 0;
			isCtr = (cipherMode == CtrMode);
			// CFB with a 1-byte feedback and no padding accepts any length, so no remainder is
			// held back.
			if (paddingMode == System.Security.Cryptography.PaddingMode.None && blockSize == 1) {
				remainder = 0;
			} else {
				remainder = length % 16;
			}
			if ( final ){
				if ( remainder > 0 && paddingMode == System.Security.Cryptography.PaddingMode.None){
					throw new CodecException ( 1002 , "Length is not a multiple of InputBlockSize and Padding is set to None.");
				}
				if ( paddingMode != System.Security.Cryptography.PaddingMode.None && output.Length - outputOffset < length + blockSize - remainder){
					throw new CodecException ( 1005 , "The output buffer is too small.");
				}
			} else {
				// Non-final calls carry no buffered tail between calls, so each one must be a
				// whole number of blocks.
				if ( remainder > 0){
					throw new CodecException ( 1005 , "Length must be a multiple of InputBlockSize.");
				}
			}
			
			total = 0;
			processed = 0;
			chunk = length - remainder;
			inBuf = input;
			outBuf = output;
			// chunk is first the whole block-multiple length. The loop repeats until BCrypt has
			// reported that many bytes, and it is skipped when fewer than 16 bytes remain on a
			// final call.
			while (chunk > total) {
				chunk = length - remainder - total;
				if (isCtr) {
					processed = TransformCtr(input, inputOffset, chunk, output, outputOffset);
				} else {
					// The BCrypt call reads and writes from index 0, so a nonzero offset is
					// handled through temporary copies.
					if (inputOffset > 0) {
						inBuf = new byte[chunk];
						Array.Copy(input, inputOffset, inBuf, 0, inBuf.Length);
					}
					if (outputOffset > 0) {
						outBuf = new byte[chunk];
					}
					// ivLength is 0 in ECB, so no IV is passed there.
					status = BCryptNative.BCryptEncrypt (keyHandle, inBuf, chunk, IntPtr.Zero, iv, ivLength, outBuf, outBuf.Length, out processed, 0);
					if (status != 0) {
						throw new CodecException (1005, "Encrypt Error: " + status);
					}
					if (outputOffset > 0) {
						Array.Copy(outBuf, 0, output, outputOffset, processed);
					}
				}
				total += processed;
				inputOffset += processed;
				// Advancing both offsets leaves them at the tail that still needs padding.
				outputOffset += processed;
			}
			// The padding block is appended even when remainder is 0; PKCS7 then adds a full block
			// of sixteen 0x10 bytes.
			if (final && paddingMode != System.Security.Cryptography.PaddingMode.None) {
				inBuf = new byte[16];
				Array.Copy(input, inputOffset, inBuf, 0, remainder);
				ApplyPadding(inBuf, remainder, 16 - remainder, paddingMode);
				if (isCtr) {
					processed = TransformCtr(inBuf, 0, inBuf.Length, inBuf, 0);
				} else {
					status = BCryptNative.BCryptEncrypt(keyHandle, inBuf, inBuf.Length, IntPtr.Zero, iv, ivLength, inBuf, inBuf.Length, out processed, 0);
					if (status != 0) {
						throw new CodecException (1005, "Encrypt Error: " + status);
					}	
				}
				Array.Copy(inBuf, 0, output, outputOffset, processed);
				total += processed;
			}
			result = total;
		}
	return result;
  }

  /// <summary>
  /// Decrypts whole blocks into output at outputOffset and, on a final call with padding, strips it
  /// in place. Example: 48 bytes whose last byte is 0x0B under PKCS7 returns 37. An empty input
  /// returns 0 without touching the output, even when final.
  /// </summary>
  public int DecryptBlocks (byte[] input, int inputOffset, int length, byte[] output, int outputOffset, bool final)
  {
    int result = 0;
    int status;
    bool isCtr;
    int total, processed;
    byte[] inBuf;
    byte[] outBuf;

    if (cipherMode == XtsMode) {
			result = TransformBlocks (input, inputOffset, length, output, outputOffset, messageCounter, false, final);
		} else {
			if (length == 0) {
				result = 0;
			} else {
				status = 0;
				isCtr = (cipherMode == CtrMode);
				// A final call must be able to hold at least one block after outputOffset.
				if (final && output.Length - outputOffset < blockSize) {
					throw new CodecException (1005, "The output buffer is too small.");
				}
				if (length % blockSize > 0) {
					throw new CodecException (1005, "Length must be a multiple of InputBlockSize.");
				}
				
				total = 0;
				processed = 0;
				int chunk = length;
				inBuf = input;
				outBuf = output;
				while (chunk > total) {
					chunk = length - total;
					if (isCtr) {
						// Counter mode decrypts by the same keystream XOR as encryption.
						processed = TransformCtr(input, inputOffset, chunk, output, outputOffset + total);
					} else {
						if (inputOffset > 0) {
							inBuf = new byte[chunk];
							Array.Copy(input, inputOffset, inBuf, 0, inBuf.Length);
						}
						if (outputOffset > 0) {
							outBuf = new byte[chunk];
						}
						status = BCryptNative.BCryptDecrypt(keyHandle, inBuf, chunk, IntPtr.Zero, iv, ivLength, outBuf, outBuf.Length, out processed, 0);
						if (status != 0) {
							throw new CodecException (1005, "Decrypt Error: " + status);
						}
						if (outputOffset > 0) {
							// Decrypted bytes land at outputOffset + total, so several loop passes
							// fill the output in order.
							Array.Copy(outBuf, 0, output, outputOffset + total, processed);
						}
					}
					total += processed;
					inputOffset += processed;
				}
				if (final && paddingMode != System.Security.Cryptography.PaddingMode.None) {
					// RemovePadding returns a shorter copy, which is written back over the start
					// of the decrypted region; bytes past it are left as they were.
					outBuf = RemovePadding(output, outputOffset, total, paddingMode);
					Array.Copy(outBuf, 0, output, outputOffset, outBuf.Length);
					total = outBuf.Length;
				}
				
				result = total;
			}
		}
	return result;
  }

	/// <summary>
	/// Builds one counter block per 16 bytes of input from iv, ECB-encrypts them in one call, and
	/// XORs the keystream into output. For length 37: size 3, newsize 48, three counters used, 37
	/// bytes returned. iv ends three counters ahead, so unused keystream from a partial block is
	/// dropped.
	/// </summary>
	private int TransformCtr( byte[] input, int index, int length, byte[] output , int offset ){
		int retval = 0;
		int cbResult = length;
		int byteoffset = 0;
		
		int size = (int) ( length + ivLength - 1 ) / ivLength;
		int newsize = (int) size * ivLength;
		if ( counterBuffer.Length < newsize ){
			counterBuffer = new byte[newsize];
		}
		int k = 0;
		for (k = 0; k < size; k++)
		{
			// one counter block per input block
			Array.Copy(iv, 0, counterBuffer, k * ivLength, ivLength);
			// Leaves iv at the next unused counter, so the next call continues the stream.
			IncrementCounter(iv, 1);
		}
		int ret = BCryptNative.BCryptEncrypt(keyHandle, counterBuffer, newsize, IntPtr.Zero, null, 0, counterBuffer, newsize, out retval, 0);
		if (ret != 0){
			throw new CodecException( 1005 , "ProcessCTR Error: " + ret );
		}
		// The keystream is rounded up to whole blocks; only length bytes are XORed.
		if ( retval > cbResult){
			retval = cbResult;
		}
		// XOR the encrypted counter blocks with the input
		k = 0;
		while (k < retval)
		{
			output[k + offset] = (byte)(input[k + index] ^ counterBuffer[k]);
			k++;
		}
		byteoffset = retval;
		return byteoffset;
	}
	
	/// <summary>
	/// Adds amount to a big-endian counter in place, wrapping to all zeros on overflow. The only
	/// call here passes 1, which uses the carry loop: ..00 FF FF becomes ..01 00 00.
	/// </summary>
	private void IncrementCounter(byte[] counter, int amount)
    {
        // big-endian addition, the last byte is the least significant one

        int index;
        int addend;
        int current;

        if (amount == 1)
        {
            for (index = counter.Length - 1; index >= 0; index--)
            {
                if ((counter[index] & 0xFF) == 255)
                {
                    counter[index] = 0;
                }
                else
                {
                    counter[index] = (byte)(counter[index] + 1);
                    break;
                }
            }
        }
        else
        {
            for (index = counter.Length - 1; index >= 0; index--)
            {
                // Adds the next low byte of amount and carries by incrementing the shifted amount.
                // Example: ..10 F0 plus 0x120 gives F0+20 = 0x110, so the byte becomes 10 with
                // carry 2, then 10+2 = 12, giving ..12 10.
                addend = amount & 0xFF;
                amount >>= 8;

                current = counter[index];
                if (current + addend > 255)
                {
                    counter[index] = (byte)((current + addend) & 0xFF);
                    amount++;
                }
                else
                {
                    counter[index] = (byte)(counter[index] + addend);
                    if (amount == 0)
                    {
                        break;
                    }
                }
            }
        }
    }

	/// <summary>
	/// Sets the data unit number that EncryptBlocks and DecryptBlocks pass to TransformBlocks for
	/// the next XTS call.
	/// </summary>
	public void SetMessageCounter ( long counter ){
		this.messageCounter = counter;
	}
	
    /// <summary>
    /// Value is a byte count. On the native path keyHandle must already exist, so this belongs
    /// after InitializeKeys.
    /// </summary>
    public void SetMessageBlockLength(int blocksize)
    {
        messageBlockLength = blocksize;
        if (xtsSupported)
        {
            byte[] tmp = BitConverter.GetBytes(blocksize);
            int status = BCryptNative.BCryptSetProperty(keyHandle, BCryptNative.MessageBlockLengthProperty, tmp, tmp.Length, 0);
            if (status != 0)
            {
                throw new CodecException(1005, "Failed to set MessageBlockLength property.");
            }
        }
    }


	/// <summary>
	/// XTS over length bytes starting at data unit ivblock. Input shorter than one block is
	/// rejected, and a trailing partial block is allowed only on a final call. Returns the bytes
	/// produced and advances messageCounter by whole data units.
	/// </summary>
	public int TransformBlocks ( byte[] input, int inputoffset, int length, byte[] output, int outputoffset, long ivblock , bool encrypting, bool final ){
		if (length == 0){
			return 0;
		}
		if (length < 16){
			throw new CodecException(1005, "Invalid Input.");
		}
		
		int cbResult = 0;
		byte[] inputdata = input;
		byte[] outputdata = output;
		if (inputoffset > 0){
			inputdata = new byte[length];
			Array.Copy( input, inputoffset, inputdata, 0, inputdata.Length );
		}
		if (outputoffset > 0){
			outputdata = new byte[length];
		}
		if ( xtsSupported ){
			// The data unit number goes to the native provider as 8 bytes in BitConverter byte
			// order.
			byte[] unitIv = BitConverter.GetBytes( ivblock );
			int status;
			if ( encrypting ){
				status = BCryptNative.BCryptEncrypt( keyHandle, inputdata, length, IntPtr.Zero, unitIv, unitIv.Length, outputdata, length, out cbResult, 0 );
			} else {
				status = BCryptNative.BCryptDecrypt( keyHandle, inputdata, length, IntPtr.Zero, unitIv, unitIv.Length, outputdata, length, out cbResult, 0 );
			}
			if (status != 0){
				throw new CodecException( 1005 , "Encrypt Error: " + status );
			}
			if (outputoffset > 0){
				Array.Copy(outputdata, 0, output, outputoffset, length);
			}
			// advance the data unit number by the processed data units
			this.messageCounter += cbResult / messageBlockLength;
			return cbResult;
		} else {
			long unit = ivblock;
			int status = 0;
			int processed = 0;
			int fullBlocks = length/16;
			int partialBytes = length % 16;
			if ( partialBytes > 0 && !final){
				throw new CodecException(1005, "Length is not a multiple of InputBlockSize.");
			}
			// With a partial tail, the last full block is held back for ciphertext stealing.
			// Example: 40 bytes gives fullBlocks 2, partialBytes 8, xorBlocks 1.
			int xorBlocks = partialBytes == 0 ? fullBlocks : fullBlocks - 1;
			byte[] tweak = new byte[16];
			// One 16-byte tweak slot per block, rounded up: 40 bytes gives 48.
			byte[] xorarray = new byte[(length + 16 - 1) / 16 * 16];
			int block;
			// Runs at least once so a 16-byte input still gets a tweak. One tweak is stored per
			// full block, each derived from the previous one by MultiplyTweak.
			for (block = 0; block < fullBlocks || block == 0; block++){
				// A new data unit starts every messageBlockLength / 16 blocks, for example every
				// 32 blocks for 512 bytes.
				if (block % (messageBlockLength / 16) == 0){
					// start a new data unit: encrypt its number with the tweak key
					Array.Clear(tweak, 0, 16);
					// The tweak input is the unit number in the first 8 bytes with the rest
					// zeroed, then encrypted with the tweak key.
					AsciiBytes.WriteInt64( unit++ , tweak , 0 , 8);
					status = BCryptNative.BCryptEncrypt(tweakKeyHandle, tweak, tweak.Length, IntPtr.Zero, null, 0, tweak, tweak.Length, out cbResult, 0);
					if (status != 0){
						throw new CodecException(1005, "Encrypt Error: " + status);
					}
				}
				Array.Copy(tweak, 0, xorarray, block * 16, 16);
				MultiplyTweak(tweak);
			}
			if ( partialBytes > 0 ){
				// After the loop block equals fullBlocks, so the next tweak goes in the slot after
				// the last full block. With 40 bytes the tweaks sit at offsets 0, 16 and 32.
				Array.Copy( tweak , 0, xorarray , block * 16, 16 );
			}
			// Whitening before the single ECB pass over all plain blocks, which is undone by the
			// matching XOR afterwards.
			for (block = 0; block < xorBlocks; block++){
				int pos = block * 16;
				outputdata[pos] = (byte)(inputdata[pos] ^ xorarray[pos]);
				outputdata[1 + pos] = (byte)(inputdata[1 + pos] ^ xorarray[1 + pos]);
				outputdata[2 + pos] = (byte)(inputdata[2 + pos] ^ xorarray[2 + pos]);
				outputdata[3 + pos] = (byte)(inputdata[3 + pos] ^ xorarray[3 + pos]);
				outputdata[4 + pos] = (byte)(inputdata[4 + pos] ^ xorarray[4 + pos]);
				outputdata[5 + pos] = (byte)(inputdata[5 + pos] ^ xorarray[5 + pos]);
				outputdata[6 + pos] = (byte)(inputdata[6 + pos] ^ xorarray[6 + pos]);
				outputdata[7 + pos] = (byte)(inputdata[7 + pos] ^ xorarray[7 + pos]);
				outputdata[8 + pos] = (byte)(inputdata[8 + pos] ^ xorarray[8 + pos]);
				outputdata[9 + pos] = (byte)(inputdata[9 + pos] ^ xorarray[9 + pos]);
				outputdata[10 + pos] = (byte)(inputdata[10 + pos] ^ xorarray[10 + pos]);
				outputdata[11 + pos] = (byte)(inputdata[11 + pos] ^ xorarray[11 + pos]);
				outputdata[12 + pos] = (byte)(inputdata[12 + pos] ^ xorarray[12 + pos]);
				outputdata[13 + pos] = (byte)(inputdata[13 + pos] ^ xorarray[13 + pos]);
				outputdata[14 + pos] = (byte)(inputdata[14 + pos] ^ xorarray[14 + pos]);
				outputdata[15 + pos] = (byte)(inputdata[15 + pos] ^ xorarray[15 + pos]);
			}
			if ( encrypting ){
				status = BCryptNative.BCryptEncrypt(keyHandle, outputdata, xorBlocks * 16, IntPtr.Zero, null, 0, outputdata, xorBlocks * 16, out cbResult, 0);
			} else {
				status = BCryptNative.BCryptDecrypt(keyHandle, outputdata, xorBlocks * 16, IntPtr.Zero, null, 0, outputdata, xorBlocks * 16, out cbResult, 0);
			}			
			if (status != 0){
				throw new CodecException(1005, "Encrypt Error: " + status);
			}
			processed += cbResult;
			for (block = 0; block < xorBlocks; block++){
				int pos = block * 16;
				outputdata[pos] ^= xorarray[pos];
				outputdata[1 + pos] ^= xorarray[1 + pos];
				outputdata[2 + pos] ^= xorarray[2 + pos];
				outputdata[3 + pos] ^= xorarray[3 + pos];
				outputdata[4 + pos] ^= xorarray[4 + pos];
				outputdata[5 + pos] ^= xorarray[5 + pos];
				outputdata[6 + pos] ^= xorarray[6 + pos];
				outputdata[7 + pos] ^= xorarray[7 + pos];
				outputdata[8 + pos] ^= xorarray[8 + pos];
				outputdata[9 + pos] ^= xorarray[9 + pos];
				outputdata[10 + pos] ^= xorarray[10 + pos];
				outputdata[11 + pos] ^= xorarray[11 + pos];
				outputdata[12 + pos] ^= xorarray[12 + pos];
				outputdata[13 + pos] ^= xorarray[13 + pos];
				outputdata[14 + pos] ^= xorarray[14 + pos];
				outputdata[15 + pos] ^= xorarray[15 + pos];
			}
			if ( partialBytes > 0 ){
				byte[] lastBlock = new byte[16];
				int firstTweakOffset;
				int secondTweakOffset;
				if ( encrypting ){
					// Encryption uses the last full block's tweak first and the extra tweak
					// second; decryption swaps them. With 40 bytes the offsets are 16 and 32 for
					// encrypting.
					firstTweakOffset = xorBlocks * 16;
					secondTweakOffset = (xorBlocks + 1) * 16;
					
				} else {
					secondTweakOffset = xorBlocks * 16;
					firstTweakOffset = (xorBlocks + 1) * 16;
				}
				for (block=0; block<16; block++){
					// Processes the held-back full block with the first tweak; its result supplies
					// the stolen bytes.
					outputdata[block + xorBlocks * 16] = (byte)(inputdata[block + xorBlocks * 16] ^ xorarray[block + firstTweakOffset]);
				}
				Array.Copy( outputdata , xorBlocks * 16 , lastBlock , 0 , 16);
				if ( encrypting ){
					status = BCryptNative.BCryptEncrypt(keyHandle, lastBlock, 16, IntPtr.Zero, null, 0, lastBlock, lastBlock.Length, out cbResult, 0);
				} else {
					status = BCryptNative.BCryptDecrypt(keyHandle, lastBlock, 16, IntPtr.Zero, null, 0, lastBlock, lastBlock.Length, out cbResult, 0);
				}
				if (status != 0){
					throw new CodecException(1005, "Encrypt Error: " + status);
				}
				processed += cbResult;
				for (block=0; block<16; block++){
					outputdata[block + xorBlocks * 16] = (byte)(lastBlock[block] ^ xorarray[block + firstTweakOffset]);
				}
				// ciphertext stealing for the partial block
				byte[] stolen = lastBlock;
				// The partial tail of the output takes the leading bytes of that result. The new
				// last full block is the input tail padded with the result's remaining bytes.
				for (block = 0; block < partialBytes; block++){
					stolen[block] = inputdata[block + (xorBlocks + 1) * 16];
					outputdata[block + (xorBlocks + 1) * 16] = outputdata[block + xorBlocks * 16];
				}
				for (block = partialBytes; block < 16; block++){
					stolen[block] = outputdata[block + xorBlocks * 16];
				}
				for (block = 0; block < 16; block++){
					stolen[block] ^= xorarray[block + secondTweakOffset];
				}
				if ( encrypting ){
					status = BCryptNative.BCryptEncrypt(keyHandle, stolen, 16, IntPtr.Zero, null, 0, stolen, 16, out cbResult, 0);
				} else {
					status = BCryptNative.BCryptDecrypt(keyHandle, stolen, 16, IntPtr.Zero, null, 0, stolen, 16, out cbResult, 0);
				}
				if (status != 0){
					throw new CodecException(1005, "Encrypt Error: " + status);
				}
				// Only the partial bytes count here, so processed ends equal to length: 16 + 16 +
				// 8 = 40 in the example.
				processed += partialBytes;
				for (block=0; block<16; block++){
					outputdata[block + xorBlocks * 16] = (byte)(stolen[block] ^ xorarray[block + secondTweakOffset]);
				}
			}
			this.messageCounter += processed / messageBlockLength;
			if (outputoffset > 0){	
				Array.Copy(outputdata, 0, output, outputoffset, length);
			}
			return processed;
		}
	}
	
	/// <summary>
	/// Advances the tweak in place to the value for the next block in the data unit.
	/// </summary>
	private void MultiplyTweak(byte[] tweakval){
		nsoftware.Sys.Internal.Public.SystemCrypto.Mul2(tweakval);
	}

  #region IDisposable

  public void Dispose()
  {
    Dispose(true);
    System.GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Keys are destroyed before the provider they were created from is closed.
  /// </summary>
  private void Dispose(bool disposing)
  {
    DestroyKey();

    if (algorithmHandle != IntPtr.Zero)
    {
      BCryptNative.BCryptCloseAlgorithmProvider(algorithmHandle, 0);
      algorithmHandle = IntPtr.Zero;
    }
  }

  #endregion
    /// <summary>
    /// Each key handle is destroyed before the key object memory it was imported into is freed.
    /// This is safe to call repeatedly because every pointer is zeroed after release.
    /// </summary>
    private void DestroyKey()
    {
        if (keyHandle != IntPtr.Zero)
        {
            BCryptNative.BCryptDestroyKey(keyHandle);
            keyHandle = IntPtr.Zero;
        }
        if (keyObject != IntPtr.Zero)
        {
            Marshal.FreeHGlobal(keyObject);
            keyObject = IntPtr.Zero;
        }
        if (tweakKeyHandle != IntPtr.Zero)
        {
            BCryptNative.BCryptDestroyKey(tweakKeyHandle);
            tweakKeyHandle = IntPtr.Zero;
        }
        if (tweakKeyObject != IntPtr.Zero)
        {
            Marshal.FreeHGlobal(tweakKeyObject);
            tweakKeyObject = IntPtr.Zero;
        }
    }

	
    /// <summary>
    /// Fills count bytes from offset. ANSIX923 writes zeros then the count, ISO10126 random bytes
    /// then the count, PKCS7 the count in every byte, and Zeros writes zeros. Example: count 11
    /// under PKCS7 gives eleven 0x0B bytes. Unknown modes and None leave the buffer unchanged.
    /// </summary>
    private static void ApplyPadding(byte[] buffer, int offset, int count, System.Security.Cryptography.PaddingMode mode)
    {
        int i;

        if (count > 0)
        {
            switch (mode)
            {
                default:
                case PaddingMode.None:
                    break;
                
                case PaddingMode.ANSIX923:
                    for (i = 0; i < count - 1; i++)
                    {
                        buffer[offset + i] = 0;
                    }
                    buffer[offset + count - 1] = (byte)(count & 255);
                    break;

                case PaddingMode.ISO10126:
                    AsymmetricKeys.FillRandom(buffer, offset, count - 1);
                    buffer[offset + count - 1] = (byte)(count & 255);
                    break;

                case PaddingMode.PKCS7:
                    for (i = 0; i < count; i++)
                    {
                        buffer[offset + i] = (byte)(count & 255);
                    }
                    break;

                case PaddingMode.Zeros:
                    for (i = 0; i < count; i++)
                    {
                        buffer[offset + i] = 0;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Returns a new array holding the first count bytes minus the padding. Only PKCS7 checks every
    /// pad byte, requiring a length of 1 to 16 that does not exceed count. ANSIX923 and ISO10126
    /// trust the last byte, and Zeros strips every trailing zero byte.
    /// </summary>
    private static byte[] RemovePadding(byte[] buffer, int offset, int count, System.Security.Cryptography.PaddingMode mode)
    {
        byte[] result;
        int padLength = 0;

        if (count > 0)
        {
            switch (mode)
            {
                default:
                case PaddingMode.None:
                    break;

                case PaddingMode.ANSIX923:
                    padLength = buffer[offset + count - 1];
                    break;

                case PaddingMode.ISO10126:
                    padLength = buffer[offset + count - 1];
                    break;

                case PaddingMode.PKCS7:
                    padLength = buffer[offset + count - 1];
                    if (padLength == 0 || padLength > 16 || padLength > count)
                    {
                        throw new CodecException( 1002 , "Invalid padding. This may be an indication that the key is incorrect.");
                    }
                    for (int i = 1; i <= padLength; i++)
                    {
                        if (buffer[offset + count - i] != padLength)
                        {
                            throw new CodecException( 1002 , "Invalid padding. This may be an indication that the key is incorrect.");
                        }
                    }
                    break;

                case PaddingMode.Zeros:
                    while (count > padLength && buffer[offset + count - padLength - 1] == 0)
                    {
                        padLength++;
                    }
                    break;
            }

            // Guards the ANSIX923 and ISO10126 cases, where the last byte alone sets the length.
            if (padLength > count)
            {
                throw new CodecException( 1002 , "Invalid padding. This may be an indication that the key is incorrect.");
            }
        }

        // Copy remaining
        result = new byte[count - padLength];
        Array.Copy(buffer, offset, result, 0, result.Length);
        
        return result;
    }


}
}
