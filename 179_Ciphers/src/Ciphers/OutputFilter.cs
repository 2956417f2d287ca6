/*
 * Decodes one BER element from incoming byte chunks. Its content octets are either collected into
 * Payload or passed to an attached IBlockWriter sink as they arrive. ReadChunk is called again and
 * again with a buffer and an offset, and returns the offset it has consumed up to. Serialize then
 * writes the collected payload through the base class, or an empty constructed header when the
 * content went to the sink. Each static helper makes one framework call only when two of its
 * integer arguments xor to a fixed value, and otherwise returns null, a default or a fallback.
 */
using System;
using System.Diagnostics;
using System.Security;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace Ciphers {
  internal sealed class OutputFilter : BlockWriter {
    /// <summary>
    /// When set, content goes to this writer and Payload stays empty.
    /// </summary>
    internal IBlockWriter Sink = null;
    /// <summary>
    /// Counts primitive content bytes already written to the sink by earlier partial calls, so that
    /// a later call writes only the rest.
    /// </summary>
    internal int Consumed = 0;

    public OutputFilter() {
      Channel = 4;
    }

    public OutputFilter(IBlockWriter b) {
      Channel = 4;
      this.Sink = b;
      Consumed = 0;
    }

    [SecuritySafeCritical]
    static OutputFilter() {
      ResourceProvider.RegisterResourceResolver();
    }

    public override void Serialize(BerStream b) {
      if (Payload.Length != 0) {
        base.Serialize(b);
        return;
      }
      // Content went to the sink: write an empty constructed element.
      var stream = new BerStream();
      stream.SetDefiniteLength(false);
      // Bit 32 is the BER constructed flag, so with Channel 4 the tag byte becomes 36.
      stream.SetStateLength(Channel | 32);
      b.WriteSegment(stream.EncodeToSegment());
    }

    protected internal override int ReadChunk(byte[] b, int c) {
      int start;
      if (!HasNoFlags) {
        if (!HasPending)
          return SkipBytes(b, c);

        // Takes this branch only when the whole declared length fits in the buffer from offset c.
        if (c + ChunkLength <= b.Length) {
          if ((CurrentByte & 32) != 32) {
            // Primitive value with its rest present; bytes streamed earlier are not written again.
            if (Sink == null)
              Payload = ByteConverter.Slice(b, c, ChunkLength);
            else
              Sink.WriteBlock(b, c, ChunkLength - Consumed);
            // For example, a length of 10 with 4 bytes already streamed writes and skips only 6.
            // Without a sink, Consumed stays 0, so the full length is taken.
            c += ChunkLength - Consumed;
            return c;
          }

          // Constructed value of known length that is fully available.
          int end = c + ChunkLength;
          // ReadVarint returns where the next inner segment's content starts. The loop stops on
          // completion, on overrunning end, on a header left pending, or on a segment not wholly
          // in the buffer.
          while (!Completed && c < end) {
            HasPending = false;
            start = ReadVarint(b, c);
            if (Completed || start > end)
              break;
            if (!HasPending) {
              HasPending = true;
              break;
            }
            if (CurrentByte <= 0 || start + ChunkLength > b.Length)
              break;
            if (Sink == null) {
              // Appends the segment: a 5-byte Payload plus a 3-byte segment gives a new 8-byte
              // array.
              byte[] previous = ByteConverter.Duplicate(Payload);
              Payload = new byte[previous.Length + ChunkLength];
              GeneralHelpers.CopyArray(previous, 0, Payload, 0, previous.Length);
              GeneralHelpers.CopyArray(b, start, Payload, previous.Length, ChunkLength);
            } else {
              Sink.WriteBlock(b, start, ChunkLength);
            }
            c = start + ChunkLength;
          }
          Completed = true;
          // Returns end even after an early break, so the whole declared length counts as
          // consumed.
          return end;
        }

        if ((CurrentByte & 32) != 32) {
          // Primitive value arriving in pieces: only a sink can take it now.
          if (Sink == null)
            return c;
          // The amount written is chosen by MinOf from the content still due, the bytes left in
          // the buffer and two constants.
          int count = ReflectionHelper.MinOf(ChunkLength - Consumed, b.Length - c, 141, 254);
          Sink.WriteBlock(b, c, count);
          c += count;
          Consumed += count;
          if (Consumed >= ChunkLength)
            Completed = true;
          return c;
        }

        // A constructed value that is not fully buffered switches to segment mode, so later calls
        // go straight to the loop below.
        HasNoFlags = true;
      }

      // Segmented value: take each complete segment, wait for the rest.
      while (true) {
        HasPending = false;
        start = ReadVarint(b, c);
        // With >=, a segment that ends exactly at the buffer's end is left for a later call.
        if (Completed || CurrentByte <= 0 || start + ChunkLength >= b.Length)
          return c;
        if (Sink == null) {
          byte[] previous = ByteConverter.Duplicate(Payload);
          Payload = new byte[previous.Length + ChunkLength];
          GeneralHelpers.CopyArray(previous, 0, Payload, 0, previous.Length);
          GeneralHelpers.CopyArray(b, start, Payload, previous.Length, ChunkLength);
        } else {
          Sink.WriteBlock(b, start, ChunkLength);
        }
        c = start + ChunkLength;
        if (Completed)
          return c;
      }
    }

    [SecuritySafeCritical]
    internal static byte[] GetIvBytes<T0>(T0 b, char c, int e) where T0 : SymmetricAlgorithm {
      // Returns the IV only when e xor c is 126 (for example c 0, e 126); otherwise it returns
      // null.
      return (e ^ c) - 126 == 0 ? b.IV : null;
    }

    [SecuritySafeCritical]
    internal static byte[] GetKeyBytes<T0>(T0 b, short c, short e) where T0 : SymmetricAlgorithm {
      return (c ^ e) - 61 == 0 ? b.Key : null;
    }

    [SecuritySafeCritical]
    internal static SynchronizationContext GetSyncContext(int b, int c) {
      return (b ^ c) - 53 == 0 ? SynchronizationContext.Current : null;
    }

    [SecuritySafeCritical]
    internal static void PumpMessages(char b, int c) {
      if ((b ^ c) - 77 == 0)
        Application.DoEvents();
    }

    [SecuritySafeCritical]
    internal static MatchCollection MatchAll<T0, T1>(T1 b, T0 c, RegexOptions e, short h, int i) where T0 : class where T1 : class {
      return (h ^ i) - 60 == 0 ? Regex.Matches((string)(object)b, (string)(object)c, e) : null;
    }

    [SecuritySafeCritical]
    internal static void SuspendLayoutFor<T0>(T0 b, int c, int e) where T0 : Control {
      if ((e ^ c) - 5 == 0)
        b.SuspendLayout();
    }

    [SecuritySafeCritical]
    internal static string GetCertValue(IntPtr b, int c, char e) {
      // A result of 0 gives the public key algorithm, 1 gives the extension OID, and anything else
      // gives null.
      switch ((c ^ e) - 61) {
        case 0:
          return nsoftware.Sys.Internal.Public.CertLib.GetPublicKeyAlgorithm(b) as string;
        case 1:
          return nsoftware.Sys.Internal.Public.CertLib.GetExtensionOid(b) as string;
        default:
          return null;
      }
    }

    [SecuritySafeCritical]
    internal static int GetDatePart(ref DateTime b, int c, int e) {
      // When neither case matches, e itself is returned.
      switch ((e ^ c) - 91) {
        case 0:
          return b.Year;
        case 1:
          return b.Month;
        default:
          return e;
      }
    }

    [SecuritySafeCritical]
    internal static DateTime AddDaysValue(ref DateTime b, double c, char e, short h) {
      return (e ^ h) - 22 == 0 ? b.AddDays(c) : default(DateTime);
    }

    [SecuritySafeCritical]
    internal static void SetTraceOptions<T0>(T0 b, TraceOptions c, short e, int h) where T0 : TraceListener {
      if ((h ^ e) - 34 == 0)
        b.TraceOutputOptions = c;
    }

    [SecuritySafeCritical]
    internal static int GetHourPart(ref DateTime b, short c, int e) {
      // Returns 2 when the guard fails.
      return (c ^ e) - 82 == 0 ? b.Hour : 2;
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    internal struct HandlerHolder {
      internal EventHandler Handler;
    }
  }
}
