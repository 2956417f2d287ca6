/*
 * Wraps a native AES provider, reached through RED handles, for CBC, ECB, CFB, a counter mode and
 * XTS. R records the mode and padding, copies the IV and imports the key; for XTS it hands off to
 * l, which uses a native XTS-AES provider when the static probe found one and otherwise imports a
 * data key and a tweak key. F is the encrypting direction and O the decrypting one: both pass XTS
 * work to U, send counter mode through ProcessCounter, and otherwise hand zero-based arrays to the
 * native calls. The instance carries state between calls: ivBuffer holds the running counter in
 * counter mode, and sector moves forward with each XTS call. R or l must run before F, O, U or
 * F(int), and s or the finalizer frees the handles and the key buffers.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Security;
using System.Security.Principal;
using System.Data;
using System.Management;
using System.Drawing.Design;
using System.Windows.Forms;

namespace fn240G {
  internal sealed class RPc {
    /// <summary>
    /// CipherMode has no named members for 6 and 7, so these casts give the counter and XTS modes
    /// their own values for R, F and O to compare against.
    /// </summary>
    private const CipherMode CounterMode = (CipherMode)6;

    private const CipherMode XtsMode = (CipherMode)7;

    /// <summary>
    /// R tolerates this status when setting the CFB feedback size, unless the feedback is 16 bytes.
    /// </summary>
    private const int StatusNotSupported = unchecked((int)0xC00000BB);

    /// <summary>
    /// Bytes per step: 16, except in CFB, where R sets it to feedbackSize / 8 (for example 1 for
    /// 8-bit feedback); O requires every count to be a multiple of it.
    /// </summary>
    private int blockSize = 16;

    private nint algHandle = IntPtr.Zero;

    private nint keyHandle = IntPtr.Zero;

    /// <summary>
    /// Unmanaged buffer sized by the object length the provider reports; ReleaseKeys frees it after
    /// destroying keyHandle.
    /// </summary>
    private nint keyObject = IntPtr.Zero;

    /// <summary>
    /// Only the non-native XTS path in l fills this; U uses it to turn each data-unit number into a
    /// starting tweak.
    /// </summary>
    private nint tweakKeyHandle = IntPtr.Zero;

    private nint tweakKeyObject = IntPtr.Zero;

    /// <summary>
    /// Scratch buffer for ProcessCounter, reallocated only when a call needs more bytes than it
    /// holds, so it keeps its largest size.
    /// </summary>
    private byte[] keystream = gDS.X;

    private CipherMode mode;

    private PaddingMode padding;

    /// <summary>
    /// In counter mode this is the live counter: ProcessCounter increments it once per block, so
    /// the position carries from one call to the next.
    /// </summary>
    private byte[] ivBuffer;

    private int ivLength = 16;

    /// <summary>
    /// Data-unit number for the next XTS call; q sets it and U advances it by the whole units
    /// processed.
    /// </summary>
    private long sector;

    private int dataUnitSize;

    private static bool xtsSupported;

    /// <summary>
    /// Probes once per process whether an XTS-AES provider opens (status 0); the probe handle is
    /// closed at once, so only the flag remains.
    /// </summary>
    static RPc() {
      xtsSupported = false;

      nint provider = IntPtr.Zero;
      int status = RED.R(out provider, "XTS-AES", null, 0);
      xtsSupported = status == 0;
      if (provider != IntPtr.Zero) {
        RED.w(provider, 0);
        provider = IntPtr.Zero;
      }
    }

    /// <summary>
    /// Runs only if s was never called, because s suppresses finalization.
    /// </summary>
    ~RPc() {
      Release(false);
    }

    /// <summary>
    /// XTS ignores iv, paddingMode and feedbackSize and goes to l with 512-byte data units; every
    /// other mode is set up here.
    /// </summary>
    public void R(byte[] key, byte[] iv, bool encrypting, CipherMode cipherMode, PaddingMode paddingMode, int feedbackSize) {
      int status = 0;
      padding = paddingMode;
      mode = cipherMode;

      if (mode == XtsMode) {
        l(key, 512);
        return;
      }

      // Non-ECB modes use a new 16-byte buffer owned by this instance, so counter increments never
      // change the caller's iv array.
      if (cipherMode == CipherMode.ECB) {
        ivBuffer = null;
        ivLength = 0;
      }
      else {
        ivBuffer = new byte[16];
        ivLength = 16;
        ARJ.e(iv, 0, ivBuffer, 0, iv.Length);
      }

      status = RED.R(out algHandle, "AES", null, 0);
      if (status != 0) {
        throw new ORS(1003, "Cannot open AES algorithm provider.");
      }

      byte[] chainingMode;

      // Counter mode uses the same chaining string as ECB because ProcessCounter builds the
      // counter blocks itself; any other mode, such as OFB, throws 1001 before a key is imported.
      if (cipherMode == CipherMode.CBC) {
        chainingMode = Encoding.Unicode.GetBytes(RED.c);
      }
      else if (cipherMode == CipherMode.ECB) {
        chainingMode = Encoding.Unicode.GetBytes(RED.ere);
      }
      else if (cipherMode == CipherMode.CFB) {
        chainingMode = Encoding.Unicode.GetBytes(RED.Q);
      }
      else if (cipherMode == CounterMode) {
        chainingMode = Encoding.Unicode.GetBytes(RED.ere);
      }
      else {
        throw new ORS(1001, "Invalid cipher mode.");
      }
      
      RED.J(algHandle, RED.erh, chainingMode);

      // blockSize comes from feedbackSize in bits, e.g. 64 gives 8; a not-supported status is
      // ignored unless blockSize is 16, which throws.
      if (cipherMode == CipherMode.CFB) {
        blockSize = feedbackSize / 8;
        byte[] feedback = BitConverter.GetBytes(blockSize);
        status = RED.D(algHandle, RED.o, feedback, 0);
        if (status == StatusNotSupported) {
          if (blockSize == 16)
            throw new ORS(1001, "CFB 128 cipher mode is not supported.");
        }
        else if (status != 0) {
          throw new ORS(1001, "Failed to set cipher mode. Error code: " + status);
        }
      }
      else {
        blockSize = 16;
      }

      // Frees any earlier key and key buffer so a repeated R call replaces them instead of leaking
      // them.
      ReleaseKeys();
      byte[] objectLengthBytes = RED.p(algHandle, RED.erj);
      int objectLength = BitConverter.ToInt32(objectLengthBytes, 0);

      keyObject = Marshal.AllocHGlobal(objectLength);
      // Blob layout: the RED.ern header, a 4-byte field, a 4-byte key length, then the key; a
      // 16-byte key gives RED.ern.Length + 24 bytes.
      byte[] keyBlob = new byte[RED.ern.Length + 4 + 4 + key.Length];
      int offset = 0;

      ARJ.e(RED.ern, 0, keyBlob, offset, RED.ern.Length);
      offset += RED.ern.Length;

      // Only the first byte of this 4-byte field is written; the other three stay zero from
      // allocation.
      keyBlob[offset] = 0x1;
      offset += 4;
      byte[] keyLength = BitConverter.GetBytes(key.Length);
      ARJ.e(keyLength, 0, keyBlob, offset, 4);
      offset += 4;
      ARJ.e(key, 0, keyBlob, offset, key.Length);

      // A nonzero status throws 1004; keyObject stays allocated until ReleaseKeys runs.
      status = (int)RED.G(algHandle, IntPtr.Zero, RED.ert, out keyHandle, keyObject, objectLength, keyBlob, keyBlob.Length, 0u);
      if (status != 0) {
        throw new ORS(1004, "Cannot import key. Error code: " + status);
      }
    }

    /// <summary>
    /// Sets up XTS with unitSize bytes per data unit; with native XTS the whole key goes to the
    /// provider and unitSize is set as a property on the key.
    /// </summary>
    public void l(byte[] key, int unitSize) {
      ReleaseKeys();

      mode = XtsMode;
      dataUnitSize = unitSize;

      if (xtsSupported) {
        // open the algorithm provider for XTS-AES
        int status = RED.R(out algHandle, "XTS-AES", null, 0);
        if (status != 0) {
          throw new ORS(1003, "Cannot open XTS-AES algorithm provider.");
        }

        status = RED.a(algHandle, out keyHandle, null, 0, key, key.Length, 0);
        if (status != 0) {
          throw new ORS(1004, "Failed to generate symmetric key.");
        }

        byte[] unitSizeBytes = BitConverter.GetBytes(unitSize);
        status = RED.i(keyHandle, RED.o, unitSizeBytes, unitSizeBytes.Length, 0);
        if (status != 0) {
          throw new ORS(1005, "Failed to set MessageBlockLength property.");
        }
      }
      else {
        // ARH.U is called at offsets 0 and key.Length / 2, each time for key.Length / 2 bytes, so
        // a 64-byte key yields two 32-byte parts and an odd length leaves the last byte unused.
        byte[] dataKey = ARH.U(key, 0, key.Length / 2);
        byte[] tweakKey = ARH.U(key, key.Length / 2, key.Length / 2);

        // open the algorithm provider for AES
        int status = RED.R(out algHandle, "AES", null, 0);
        if (status != 0) {
          throw new ORS(1003, "Cannot open AES algorithm provider.");
        }

        // ECB chaining is chosen because U applies the tweak XORs and ciphertext stealing itself,
        // block by block.
        RED.J(algHandle, RED.erh, Encoding.Unicode.GetBytes(RED.ere));

        int objectLength = BitConverter.ToInt32(RED.p(algHandle, RED.erj), 0);

        keyObject = Marshal.AllocHGlobal(objectLength);
        // Same blob layout as in R, built through ARw instead of manual offsets.
        ARw dataBlob = new ARw();
        dataBlob.e(RED.ern);
        dataBlob.e(new byte[] { 0x1, 0x0, 0x0, 0x0 });
        dataBlob.Y(BitConverter.GetBytes(dataKey.Length), 0, 4);
        dataBlob.Y(dataKey, 0, dataKey.Length);

        status = (int)RED.G(algHandle, IntPtr.Zero, RED.ert, out keyHandle, keyObject, objectLength, dataBlob.N(), dataBlob.m(), 0u);
        if (status != 0) {
          throw new ORS(1004, "Cannot import key. Error code: " + status);
        }

        // The tweak is encrypted with its own key.
        tweakKeyObject = Marshal.AllocHGlobal(objectLength);
        // Uses the same objectLength because both keys come from the same algorithm handle.
        ARw tweakBlob = new ARw();
        tweakBlob.e(RED.ern);
        tweakBlob.e(new byte[] { 0x1, 0x0, 0x0, 0x0 });
        tweakBlob.Y(BitConverter.GetBytes(tweakKey.Length), 0, 4);
        tweakBlob.Y(tweakKey, 0, tweakKey.Length);

        status = (int)RED.G(algHandle, IntPtr.Zero, RED.ert, out tweakKeyHandle, tweakKeyObject, objectLength, tweakBlob.N(), tweakBlob.m(), 0u);
        if (status != 0) {
          throw new ORS(1004, "Cannot import key. Error code: " + status);
        }
      }
    }

    /// <summary>
    /// Returns the mode, including the private counter and XTS values.
    /// </summary>
    public CipherMode e() {
      return mode;
    }

    public PaddingMode Y() {
      return padding;
    }

    /// <summary>
    /// Bytes per step: 16, except after R has set up CFB.
    /// </summary>
    public int F() {
      return blockSize;
    }

    /// <summary>
    /// Encrypting direction: non-final calls must cover whole 16-byte blocks; on a final call the
    /// tail goes through the counter stream, or into one extra 16-byte block when padding is set.
    /// Returns the bytes written, e.g. a final call with 37 bytes and padding writes 32 + 16 = 48.
    /// </summary>
    public int F(byte[] input, int inputOffset, int count, byte[] output, int outputOffset, bool final) {
      int status = 0;
      bool counter = (mode == CounterMode);

      if (mode == XtsMode) {
        return U(input, inputOffset, count, output, outputOffset, sector, true, final);
      }

      int tail = 0;
      // With CFB 8-bit feedback and no padding, any byte count is accepted; otherwise the tail is
      // counted against 16 bytes.
      if (padding == PaddingMode.None && blockSize == 1) {
        tail = 0;
      }
      else {
        tail = count % 16;
      }

      if (final) {
        if (tail > 0 && padding == PaddingMode.None && !counter)
          throw new ORS(1002, "Length is not a multiple of InputBlockSize and Padding is set to None.");

        // Room for the padded result: count + blockSize - tail, e.g. 37 + 16 - 5 = 48 bytes.
        if ((padding != PaddingMode.None && output.Length - outputOffset < (count + blockSize - tail))) {
          throw new ORS(1005, "The output buffer is too small.");
        }
      }
      else {
        if (tail > 0)
          throw new ORS(1005, "Length must be a multiple of InputBlockSize.");
      }

      int done = 0;
      int processed = 0;
      int remaining = count - tail;
      byte[] inBuffer = input;
      byte[] outBuffer = output;

      // Each pass handles count - tail - done bytes and advances both offsets by the bytes the
      // call reports.
      while (remaining > done) {
        remaining = count - tail - done;
        if (counter) {
          processed = ProcessCounter(input, inputOffset, remaining, output, outputOffset);
        }
        else {
          // The native call takes arrays with no offset, so nonzero offsets force zero-based
          // temporary copies, and the result is copied back into output.
          if (inputOffset > 0) {
            inBuffer = new byte[remaining];
            Array.Copy(input, inputOffset, inBuffer, 0, inBuffer.Length);
          }
          if (outputOffset > 0)
            outBuffer = new byte[remaining];
          status = RED.P(keyHandle, inBuffer, remaining, IntPtr.Zero, ivBuffer, ivLength, outBuffer, outBuffer.Length, out processed, 0);
          if (status != 0) {
            throw new ORS(1005, "Encrypt Error: " + status);
          }
          if (outputOffset > 0)
            Array.Copy(outBuffer, 0, output, outputOffset, processed);
        }
        done += processed;
        inputOffset += processed;
        outputOffset += processed;
      }

      // Counter mode with no padding consumes fresh counter blocks for the tail, so a final call
      // can be any length.
      if (final && counter && padding == PaddingMode.None && tail > 0) {
        done += ProcessCounter(input, inputOffset, tail, output, outputOffset);
      }

      // With padding, even an aligned final call adds a block: 32 bytes in gives 48 out, since
      // RPK.U fills the 16-byte buffer from position tail.
      if (final && padding != PaddingMode.None) {
        inBuffer = new byte[16];
        Array.Copy(input, inputOffset, inBuffer, 0, tail);
        RPK.U(inBuffer, tail, 16 - tail, padding);
        if (counter) {
          processed = ProcessCounter(inBuffer, 0, inBuffer.Length, inBuffer, 0);
        }
        else {
          status = RED.P(keyHandle, inBuffer, inBuffer.Length, IntPtr.Zero, ivBuffer, ivLength, inBuffer, inBuffer.Length, out processed, 0);
          if (status != 0) {
            throw new ORS(1005, "Encrypt Error: " + status);
          }
        }
        Array.Copy(inBuffer, 0, output, outputOffset, processed);
        done += processed;
      }

      return done;
    }

    /// <summary>
    /// Decrypting direction (U gets encrypt false); even a final call must be a multiple of
    /// blockSize, and with padding the result length comes from RPK.l.
    /// </summary>
    public int O(byte[] input, int inputOffset, int count, byte[] output, int outputOffset, bool final) {
      int status;
      bool counter = mode == CounterMode;

      if (mode == XtsMode) {
        return U(input, inputOffset, count, output, outputOffset, sector, false, final);
      }

      // An empty call returns before any checks, so an empty final call does no unpadding.
      if (count == 0)
        return 0;

      status = 0;

      // Only blockSize bytes of room are checked here, not count.
      if (final && output.Length - outputOffset < blockSize)
        throw new ORS(1005, "The output buffer is too small.");

      if (count % blockSize > 0)
        throw new ORS(1005, "Length must be a multiple of InputBlockSize.");

      int done = 0;
      int processed = 0;
      int remaining = count;
      byte[] inBuffer = input;
      byte[] outBuffer = output;

      while (remaining > done) {
        remaining = count - done;
        if (counter) {
          // Unlike F, outputOffset is never advanced; writes go to outputOffset + done so the
          // unpadding step sees the whole written range from outputOffset.
          processed = ProcessCounter(input, inputOffset, remaining, output, outputOffset + done);
        }
        else {
          if (inputOffset > 0) {
            inBuffer = new byte[remaining];
            Array.Copy(input, inputOffset, inBuffer, 0, inBuffer.Length);
          }
          if (outputOffset > 0)
            outBuffer = new byte[remaining];
          status = RED.n(keyHandle, inBuffer, remaining, IntPtr.Zero, ivBuffer, ivLength, outBuffer, outBuffer.Length, out processed, 0);
          if (status != 0) {
            throw new ORS(1005, "Decrypt Error: " + status);
          }
          if (outputOffset > 0)
            Array.Copy(outBuffer, 0, output, outputOffset + done, processed);
        }

        done += processed;
        inputOffset += processed;
      }

      if (final && padding != PaddingMode.None) {
        outBuffer = RPK.l(output, outputOffset, done, padding);
        Buffer.BlockCopy(outBuffer, 0, output, outputOffset, outBuffer.Length);
        done = outBuffer.Length;
      }

      return done;
    }

    /// <summary>
    /// Rounds count up to whole counter blocks, e.g. 20 bytes with ivLength 16 gives 2 blocks and
    /// 32 keystream bytes, so a partial block still uses up a full counter value.
    /// </summary>
    private int ProcessCounter(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
      int produced = 0;
      int requested = count;
      long blocks = (count + ivLength - 1) / ivLength;
      int length = (int)(blocks * (long)ivLength);

      // The buffer only grows; stale bytes past length are never read.
      if (keystream.Length < length)
        keystream = new byte[length];

      // Each block gets the current counter, and ivBuffer then moves forward by one, so the next
      // call continues from the next counter value.
      for (int i = 0; i < blocks; i++) {
        Buffer.BlockCopy(ivBuffer, 0, keystream, i * ivLength, ivLength);
        Increment(ivBuffer, 1);
      }

      int status = RED.P(keyHandle, keystream, length, IntPtr.Zero, null, 0, keystream, length, out produced, 0);
      if (status != 0) {
        throw new ORS(1005, "ProcessCTR Error: " + status);
      }

      // Only the requested bytes are XORed; the rest of the keystream is discarded.
      if (produced > requested) {
        produced = requested;
      }

      for (int i = 0; i < produced; i++) {
        output[i + outputOffset] = (byte)(input[i + inputOffset] ^ keystream[i]);
      }

      return produced;
    }

    /// <summary>
    /// Adds to the array as a big-endian number, carrying from the last byte: 0x00FF becomes
    /// 0x0100, and all-0xFF wraps to all zero. This class only calls it with amount 1.
    /// </summary>
    private void Increment(byte[] value, int amount) {
      if (amount == 1) {
        for (int i = (value.Length - 1); i >= 0; --i) {
          if ((value[i] & 0xFF) == 0xFF)
            value[i] = 0;
          else {
            value[i] = (byte)(value[i] + 1);
            break;
          }
        }
      }
      else {
        // General case: adds one byte of amount per position, moving the carry into amount.
        for (int i = (value.Length - 1); i >= 0; --i) {
          int addend = amount & 0xFF;
          amount = amount >> 8;

          int current = value[i];
          if ((current + addend) > 0xff) {
            value[i] = (byte)((current + addend) & 0xFF);
            amount++;
          }
          else {
            value[i] = (byte)(value[i] + addend);
            if (amount == 0)
              break;
          }
        }
      }
    }

    /// <summary>
    /// Sets the data-unit number that the next F, O or U call in XTS mode starts from.
    /// </summary>
    public void q(long value) {
      sector = value;
    }

    /// <summary>
    /// Changes the data-unit size; with native XTS it also resets the property on keyHandle, so it
    /// must follow l.
    /// </summary>
    public void F(int unitSize) {
      dataUnitSize = unitSize;

      if (xtsSupported) {
        byte[] unitSizeBytes = BitConverter.GetBytes(unitSize);
        int status = RED.i(keyHandle, RED.o, unitSizeBytes, unitSizeBytes.Length, 0);
        if (status != 0) {
          throw new ORS(1005, "Failed to set MessageBlockLength property.");
        }
      }
    }

    /// <summary>
    /// Encrypts or decrypts XTS data starting at unit sectorNumber; inputs under 16 bytes are
    /// rejected, and the sector field moves past the whole units done.
    /// </summary>
    public int U(byte[] input, int inputOffset, int count, byte[] output, int outputOffset, long sectorNumber, bool encrypt, bool final) {
      if (count == 0)
        return 0;

      if (count < 16)
        throw new ORS(1005, "Invalid Input.");

      int processed = 0;
      byte[] source = input;
      byte[] target = output;

      // Nonzero offsets use zero-based copies, because every native call here takes arrays without
      // offsets.
      if (inputOffset > 0) {
        source = new byte[count];
        Buffer.BlockCopy(input, inputOffset, source, 0, source.Length);
      }

      if (outputOffset > 0) {
        target = new byte[count];
      }

      // Native path: the 8-byte sector number goes in the IV argument, and e.g. 4096 bytes with
      // 512-byte units advances sector by 8.
      if (xtsSupported) {
        byte[] tweakBytes = BitConverter.GetBytes(sectorNumber);

        int status;
        if (encrypt) {
          status = RED.P(keyHandle, source, count, IntPtr.Zero, tweakBytes, tweakBytes.Length, target, count, out processed, 0);
        }
        else {
          status = RED.n(keyHandle, source, count, IntPtr.Zero, tweakBytes, tweakBytes.Length, target, count, out processed, 0);
        }
        if (status != 0) {
          throw new ORS(1005, "Encrypt Error: " + status);
        }

        if (outputOffset > 0) {
          Buffer.BlockCopy(target, 0, output, outputOffset, count);
        }

        sector += processed / dataUnitSize;

        return processed;
      }
      else {
        // Non-native path: builds one 16-byte tweak per block, applies it as XOR before and after
        // the data-key transform, and uses ciphertext stealing for a trailing partial block.
        long tweakCounter = sectorNumber;
        int status = 0;
        int total = 0;
        int blocks = count / 16;
        int remainder = count % 16;

        if (remainder > 0 && !final)
          throw new ORS(1005, "Length is not a multiple of InputBlockSize.");

        int fullBlocks = remainder == 0 ? blocks : blocks - 1;

        byte[] tweak = new byte[16];
        byte[] tweaks = new byte[(count + 16 - 1) / 16 * 16];

        // At each data-unit boundary (every dataUnitSize / 16 blocks, so 32 for 512) ARH.V is
        // given tweakCounter and the first 8 bytes of the cleared tweak, which then passes through
        // the tweak key; other blocks use MultiplyTweak on the previous tweak.
        for (int i = 0; i < blocks || i == 0; i++) {
          if ((i % (dataUnitSize / 16)) == 0) {
            Array.Clear(tweak, 0, 16);
            ARH.V(tweakCounter++, tweak, 0, 8);
            status = RED.P(tweakKeyHandle, tweak, tweak.Length, IntPtr.Zero, null, 0, tweak, tweak.Length, out processed, 0);
            if (status != 0) {
              throw new ORS(1005, "Encrypt Error: " + status);
            }
          }

          Array.Copy(tweak, 0, tweaks, i * 16, 16);
          MultiplyTweak(tweak);
        }

        // Keeps one more tweak for stealing: with count 40, blocks = 2 and fullBlocks = 1, so
        // tweaks holds three entries at 0, 16 and 32.
        if (remainder > 0) {
          Array.Copy(tweak, 0, tweaks, blocks * 16, 16);
        }

        input = source;
        // Whole blocks are XORed with their tweaks and then passed through the data key in a
        // single call.
        for (int i = 0; i < fullBlocks; i++) {
          int pos = i * 16;
          target[pos] = (byte)(input[pos] ^ tweaks[pos]);
          target[1 + pos] = (byte)(input[1 + pos] ^ tweaks[1 + pos]);
          target[2 + pos] = (byte)(input[2 + pos] ^ tweaks[2 + pos]);
          target[3 + pos] = (byte)(input[3 + pos] ^ tweaks[3 + pos]);
          target[4 + pos] = (byte)(input[4 + pos] ^ tweaks[4 + pos]);
          target[5 + pos] = (byte)(input[5 + pos] ^ tweaks[5 + pos]);
          target[6 + pos] = (byte)(input[6 + pos] ^ tweaks[6 + pos]);
          target[7 + pos] = (byte)(input[7 + pos] ^ tweaks[7 + pos]);
          target[8 + pos] = (byte)(input[8 + pos] ^ tweaks[8 + pos]);
          target[9 + pos] = (byte)(input[9 + pos] ^ tweaks[9 + pos]);
          target[10 + pos] = (byte)(input[10 + pos] ^ tweaks[10 + pos]);
          target[11 + pos] = (byte)(input[11 + pos] ^ tweaks[11 + pos]);
          target[12 + pos] = (byte)(input[12 + pos] ^ tweaks[12 + pos]);
          target[13 + pos] = (byte)(input[13 + pos] ^ tweaks[13 + pos]);
          target[14 + pos] = (byte)(input[14 + pos] ^ tweaks[14 + pos]);
          target[15 + pos] = (byte)(input[15 + pos] ^ tweaks[15 + pos]);
        }

        // Only fullBlocks * 16 bytes are passed; the last full block is left to the stealing step
        // when there is a remainder.
        if (encrypt) {
          status = RED.P(keyHandle, target, fullBlocks * 16, IntPtr.Zero, null, 0, target, fullBlocks * 16, out processed, 0);
        }
        else {
          status = RED.n(keyHandle, target, fullBlocks * 16, IntPtr.Zero, null, 0, target, fullBlocks * 16, out processed, 0);
        }
        if (status != 0) {
          throw new ORS(1005, "Encrypt Error: " + status);
        }

        total += processed;

        // Second XOR with the same tweaks completes each block.
        for (int i = 0; i < fullBlocks; i++) {
          int pos = i * 16;
          target[pos] ^= tweaks[pos];
          target[1 + pos] ^= tweaks[1 + pos];
          target[2 + pos] ^= tweaks[2 + pos];
          target[3 + pos] ^= tweaks[3 + pos];
          target[4 + pos] ^= tweaks[4 + pos];
          target[5 + pos] ^= tweaks[5 + pos];
          target[6 + pos] ^= tweaks[6 + pos];
          target[7 + pos] ^= tweaks[7 + pos];
          target[8 + pos] ^= tweaks[8 + pos];
          target[9 + pos] ^= tweaks[9 + pos];
          target[10 + pos] ^= tweaks[10 + pos];
          target[11 + pos] ^= tweaks[11 + pos];
          target[12 + pos] ^= tweaks[12 + pos];
          target[13 + pos] ^= tweaks[13 + pos];
          target[14 + pos] ^= tweaks[14 + pos];
          target[15 + pos] ^= tweaks[15 + pos];
        }

        // Ciphertext stealing: the last full block uses firstTweak, its first remainder bytes move
        // to the partial position, and the stolen block, made of the partial input plus the rest,
        // goes through secondTweak into the full-block slot.
        if (remainder > 0) {
          byte[] lastBlock = new byte[16];

          int firstTweak;
          int secondTweak;
          // Decryption swaps the two tweaks, because the stolen block that sits in the full-block
          // slot was made with the later tweak.
          if (encrypt) {
            firstTweak = fullBlocks * 16;
            secondTweak = (fullBlocks + 1) * 16;
          }
          else {
            secondTweak = fullBlocks * 16;
            firstTweak = (fullBlocks + 1) * 16;
          }

          for (int b = 0; b < 16; b++) {
            target[b + (fullBlocks * 16)] = (byte)((source[b + (fullBlocks * 16)]) ^ tweaks[b + firstTweak]);
          }

          Array.Copy(target, fullBlocks * 16, lastBlock, 0, 16);
          if (encrypt) {
            status = RED.P(keyHandle, lastBlock, 16, IntPtr.Zero, null, 0, lastBlock, lastBlock.Length, out processed, 0);
          }
          else {
            status = RED.n(keyHandle, lastBlock, 16, IntPtr.Zero, null, 0, lastBlock, lastBlock.Length, out processed, 0);
          }
          if (status != 0) {
            throw new ORS(1005, "Encrypt Error: " + status);
          }

          total += processed;
          for (int b = 0; b < 16; b++) {
            target[b + (fullBlocks * 16)] = (byte)(lastBlock[b] ^ tweaks[b + firstTweak]);
          }

          // Reuses lastBlock's storage; its tail bytes are overwritten from target just below.
          byte[] stolen = lastBlock;

          for (int i = 0; i < remainder; i++) {
            stolen[i] = source[i + (fullBlocks + 1) * 16];
            target[i + (fullBlocks + 1) * 16] = target[i + fullBlocks * 16];
          }

          for (int i = remainder; i < 16; i++) {
            stolen[i] = target[i + (fullBlocks * 16)];
          }

          for (int b = 0; b < 16; b++) {
            stolen[b] ^= tweaks[b + secondTweak];
          }

          if (encrypt) {
            status = RED.P(keyHandle, stolen, 16, IntPtr.Zero, null, 0, stolen, 16, out processed, 0);
          }
          else {
            status = RED.n(keyHandle, stolen, 16, IntPtr.Zero, null, 0, stolen, 16, out processed, 0);
          }
          if (status != 0) {
            throw new ORS(1005, "Encrypt Error: " + status);
          }

          // Counts only the partial bytes, so for count 40 total is 16 + 16 + 8 = 40.
          total += remainder;

          for (int b = 0; b < 16; b++) {
            target[b + (fullBlocks * 16)] = (byte)(stolen[b] ^ tweaks[b + secondTweak]);
          }
        }

        // Integer division drops a partial unit: 40 bytes with 512-byte units leaves sector
        // unchanged.
        sector += total / dataUnitSize;

        if (outputOffset > 0) {
          Buffer.BlockCopy(target, 0, output, outputOffset, count);
        }

        return total;
      }
    }

    private void MultiplyTweak(byte[] tweak) {
      nsoftware.Sys.Internal.Public.SystemCrypto.Mul2(tweak);
    }

    /// <summary>
    /// Explicit release; it suppresses the finalizer because the handles are already freed.
    /// </summary>
    public void s() {
      Release(true);

      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Frees the keys before the algorithm handle; each handle is zeroed, so a second call skips
    /// what is already released.
    /// </summary>
    private void Release(bool disposing) {
      ReleaseKeys();
      if (algHandle != IntPtr.Zero) {
        RED.w(algHandle, 0);
        algHandle = IntPtr.Zero;
      }
    }

    /// <summary>
    /// Destroys each key handle before freeing its buffer; R and l call this before importing new
    /// keys.
    /// </summary>
    private void ReleaseKeys() {
      if (keyHandle != IntPtr.Zero) {
        RED.x(keyHandle);
        keyHandle = IntPtr.Zero;
      }
      if (keyObject != IntPtr.Zero) {
        Marshal.FreeHGlobal(keyObject);
        keyObject = IntPtr.Zero;
      }
      if (tweakKeyHandle != IntPtr.Zero) {
        RED.x(tweakKeyHandle);
        tweakKeyHandle = IntPtr.Zero;
      }
      if (tweakKeyObject != IntPtr.Zero) {
        Marshal.FreeHGlobal(tweakKeyObject);
        tweakKeyObject = IntPtr.Zero;
      }
    }
  }
}
