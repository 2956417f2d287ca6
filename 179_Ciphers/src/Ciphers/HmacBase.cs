/*
 * Computes an HMAC over data streamed into a KeyedHashAlgorithm, with the underlying hash picked
 * by name and the block size set to 64 or 128 bytes. The constructor must run its three setup
 * steps in this order: the block size sizes the pad arrays, the inner hasher is needed to shrink
 * long keys, and only then can the key-derived pads be built. HashCore feeds the inner pad and
 * then whole blocks of input to the inner hasher, keeping any partial block in a buffer. HashFinal
 * flushes that buffer and runs the outer hasher over the outer pad and the inner digest. Two
 * static helpers do their work only when a XOR of their trailing arguments equals a fixed value.
 */
using System;
using System.Security;
using System.Security.Cryptography;

namespace Ciphers
{
  internal abstract class HmacBase : KeyedHashAlgorithm
  {
    private HashAlgorithm outerHash;

    private byte[] innerPad;

    private byte[] outerPad;

    private byte[] buffer;

    private int blockSize;

    /// <summary>
    /// Shared by HashCore and HashFinal: whether the inner pad has been fed, how many bytes sit in
    /// buffer, the inner hasher and the hash name.
    /// </summary>
    private StreamProcessor.HashState state;

    protected HmacBase(string str, byte[] rgbKey)
    {
      state = new StreamProcessor.HashState();
      bool bl = false;
      state.Initialized = bl;
      object o = null;
      state.Hasher = o as HashAlgorithm;
      outerHash = null;
      buffer = null;
      int num = 0;
      state.Offset = num;
      // Default only; ConfigureAlgorithm overwrites it or throws for an unknown name.
      blockSize = 64;
      this.ConfigureAlgorithm(str);
      this.CreateInnerHash(str);
      this.SetKeyMaterial(rgbKey);
    }

    public void ConfigureAlgorithm(string hashName)
    {
      // The name is matched by ordinal comparison against fixed names; the first and third groups
      // give 64-byte blocks and the second gives 128.
      if (ByteConverter.EqualsOrdinal(hashName, StringTable2.DecodeString(1617502829, typeof(BundleReader), 7))
        || ByteConverter.EqualsOrdinal(hashName, StringTable.DecodeString(1115148185, 3, hashName))
        || ByteConverter.EqualsOrdinal(hashName, StringTable2.DecodeString(1617502820, typeof(ConfigStore), 1)))
      {
        blockSize = 64;
      }
      else if (ByteConverter.EqualsOrdinal(hashName, StringTable.DecodeString(1115148183, 4, null))
        || ByteConverter.EqualsOrdinal(hashName, StringTable2.DecodeString(1617502842, typeof(SerializedEntry), 0)))
      {
        blockSize = 128;
      }
      else if (ByteConverter.EqualsOrdinal(hashName, StringTable.DecodeString(1115148175, 7, null))
        || ByteConverter.EqualsOrdinal(hashName, StringTable2.DecodeString(1617502838, typeof(BufferReader), 5)))
      {
        blockSize = 64;
      }
      else
      {
        // Any other name fails here, before either hasher or the pads exist.
        throw new CryptographicException(ConfigWriter.ConcatThree<string, string, string>(ConfigWriter.DecodeString(1221376194, 12L, 3), hashName, StringDecoder.DecodeString(657492664, typeof(AesCipher2), 7), 341, '\u012E'));
      }
      // Pads are reallocated on each call, so their length always equals blockSize.
      innerPad = new byte[blockSize];
      outerPad = new byte[blockSize];
    }

    public void CreateInnerHash(string hashName)
    {
      // Both hashers come from the same name, and the digest length is read from the outer one, so
      // a 256-bit result gives a 32-byte HashValue. Clearing Initialized makes the next HashCore
      // feed the inner pad again.
      state.Key = hashName;
      state.Hasher = this.CreateHashAlgorithm(state.Key);
      outerHash = this.CreateHashAlgorithm(state.Key);
      state.Initialized = false;
      HashSizeValue = CryptoHelper2.GetHashSize(outerHash);
      HashValue = new byte[HashSizeValue / 8];
    }

    protected virtual HashAlgorithm CreateHashAlgorithm(string str)
    {
      return CryptoHelper2.CreateHashAlgorithm(str) as HashAlgorithm;
    }

    public override byte[] Key
    {
      get
      {
        return base.Key as byte[];
      }
      set
      {
        // Routing the setter here rebuilds both pads, so a new key takes effect on the next hash;
        // it throws while a hash is in progress.
        this.SetKeyMaterial(value);
      }
    }

    public void SetKeyMaterial(byte[] rgbKey)
    {
      // Rekeying is refused once HashCore has fed the inner pad, until Initialize clears the flag.
      if (state.Initialized)
      {
        throw new CryptographicException(ContextHolder.DecodeString(110439624, 0, typeof(TextHelpers)));
      }
      // A null key is treated as empty, which leaves pads made only of the repeated pad bytes.
      if (rgbKey == null)
      {
        KeyValue = new byte[0];
      }
      else if (rgbKey.Length <= blockSize)
      {
        KeyValue = (byte[])MarshalHelper.CloneValue<Array>(rgbKey, 30, 'y');
      }
      else
      {
        // Keys longer than a block are replaced by their digest under the inner hasher, so a
        // 100-byte key with a 64-byte block shrinks to one digest length.
        KeyValue = BlowfishEncryptor.ComputeHashBytes<HashAlgorithm>(state.Hasher, rgbKey, 817, 866);
      }
      // Zeroing first matters when a shorter key replaces a longer one, so bytes past the new key
      // keep no old key material.
      for (int index = 0; index < blockSize; index++)
      {
        innerPad[index] = 0;
        outerPad[index] = 0;
      }
      GeneralHelpers.CopyArray(KeyValue, 0, innerPad, 0, KeyValue.Length);
      GeneralHelpers.CopyArray(KeyValue, 0, outerPad, 0, KeyValue.Length);
      // 0x36 and 0x5C are the HMAC inner and outer pad bytes, applied across the whole block,
      // including the zero fill.
      for (int index = 0; index < blockSize; index++)
      {
        innerPad[index] ^= 54;
        outerPad[index] ^= 92;
      }
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }

    public override void Initialize()
    {
      // Resetting these lets the next HashCore start a fresh message with the inner pad and allows
      // the key to be changed again.
      state.Initialized = false;
      state.Offset = 0;
      Sha224Core.InitializeHash<HashAlgorithm>(state.Hasher, '\u0170', 278);
      outerHash.Initialize();
    }

    protected override void HashCore(byte[] rgb, int start, int length)
    {
      // The inner pad is hashed on the first data call rather than at construction, and the block
      // buffer is created here.
      if (!state.Initialized)
      {
        Sha224Core.InitializeHash<HashAlgorithm>(state.Hasher, '\u032E', 840);
        ChecksumProcessor2.HashBlock<HashAlgorithm>(state.Hasher, innerPad, 0, blockSize, innerPad, 0, 885, '\u0304');
        buffer = new byte[blockSize];
        state.Initialized = true;
      }
      // Input is copied into buffer at state.Offset. Whenever buffer fills, it is hashed as one
      // block and Offset returns to 0, so a partial block carries over to the next call or to
      // HashFinal.
      int processed = 0;
      while (processed < length)
      {
        int count = ReflectionHelper.MinOf(buffer.Length - state.Offset, length - processed, 911, 1020);
        GeneralHelpers.CopyArray(rgb, start + processed, buffer, state.Offset, count);
        state.Offset += count;
        processed += count;
        if (state.Offset == buffer.Length)
        {
          ChecksumProcessor2.HashBlock<HashAlgorithm>(state.Hasher, buffer, 0, buffer.Length, buffer, 0, 377, '\u0108');
          state.Offset = 0;
        }
      }
    }

    protected override byte[] HashFinal()
    {
      // The leftover bytes, anywhere from none up to one byte short of a block, finish the inner
      // hash.
      DecryptTransform.ComputeFinalBlock<HashAlgorithm>(state.Hasher, buffer, 0, state.Offset, 77, 13);
      state.Offset = 0;
      byte[] innerHash = CryptoHelper2.GetHashValue(state.Hasher);
      // The outer hash is taken over the outer pad followed by the inner digest, computed fresh
      // each time.
      Sha224Core.InitializeHash<HashAlgorithm>(outerHash, '\u02CB', 685);
      ChecksumProcessor2.HashBlock<HashAlgorithm>(outerHash, outerPad, 0, blockSize, outerPad, 0, 680, '\u02D9');
      DecryptTransform.ComputeFinalBlock<HashAlgorithm>(outerHash, innerHash, 0, innerHash.Length, 749, 685);
      // Only HashSizeValue / 8 bytes are copied, matching the length CreateInnerHash gave
      // HashValue.
      GeneralHelpers.CopyArray(CryptoHelper2.GetHashValue(outerHash), 0, HashValue, 0, HashSizeValue / 8);
      return HashValue;
    }

    [SecuritySafeCritical]
    internal static DateTime GetDatePart(ref DateTime value, int key, char check)
    {
      // Returns the date part of value, with the time at midnight, only when key XOR check equals
      // 85; otherwise it returns the default DateTime.
      if ((key ^ check) - 85 != 0)
      {
        return default(DateTime);
      }
      return value.Date;
    }

    [SecuritySafeCritical]
    internal static int GetKeyLength(IntPtr handle, char check, int length)
    {
      // Returns length unchanged unless check XOR length equals 66, in which case it asks the
      // certificate library for the public key length behind handle.
      if ((check ^ length) - 66 != 0)
      {
        return length;
      }
      return nsoftware.Sys.Internal.Public.CertLib.GetPublicKeyLength(handle);
    }
  }
}
