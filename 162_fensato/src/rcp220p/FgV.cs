/*
 * Decodes a duration from three zigzag-encoded variable-length integers, months, days and
 * nanoseconds, and renders it as compact text. r runs the nested Reader over the bytes in that
 * order. v then splits each part into units, largest first, and carries each remainder down to the
 * next unit. For example, 14 months, 3 days and 3,723,000,000,000 ns give 1y2mo3d1h2m3s.
 */
namespace rcp220p {

  // Cassandra duration type
  internal sealed class FgV {
    public static FgV r ( byte[] data ) {
      FgV duration = new FgV . Reader ( data ) . Read ( );
      return duration;
    }
    public string v ( ) {
      TQN builder = new TQN ( );
      // this as single duration part.
      long remainder;
      string text;
      // Any negative part gives a single leading minus, and every part is then written as an
      // absolute value, so mixed signs render the same as all negative.
      bool positive = months >= 0 && days >= 0 && !( nanoseconds < 0L );
      if ( !positive ) {
        builder . BK ( '-' );
      }

      // Months are split by 12: 14 writes 1y and carries 2 into mo, while 5 writes nothing here
      // and passes 5 on.
      remainder = Append ( builder, months < 0 ? - months : months, 12L, "y" );
      Append ( builder, remainder, 1L, "mo" );
      Append ( builder, days < 0 ? - days : days, 1L, "d" );
      // Time units are tried only when nanoseconds is non-zero; an all-zero duration appends
      // nothing at all.
      bool noTime = nanoseconds == 0L;
      if ( !noTime ) {
        remainder = Append ( builder, nanoseconds < 0L ? - nanoseconds : nanoseconds, NanosPerHour, "h" );
        remainder = Append ( builder, remainder, NanosPerMinute, "m" );
        remainder = Append ( builder, remainder, NanosPerSecond, "s" );
        remainder = Append ( builder, remainder, NanosPerMilli, "ms" );
        remainder = Append ( builder, remainder, NanosPerMicro, "us" );
        Append ( builder, remainder, 1L, "ns" );
      }

      text = builder . ToString ( );
      return text;
    }
    /// <summary>
    /// Writes the quotient and suffix only when value is non-zero and at least one unit, and
    /// returns the remainder. Otherwise it returns value untouched for the next, smaller unit. For
    /// example, 3,723,000,000,000 ns writes 1h, then 2m, then 3s.
    /// </summary>
    private static long Append ( TQN builder, long value, long unit, string suffix ) {
      long remainder, result;
      bool fits = value != 0L && !( value < unit );
      if ( !fits ) {
        result = value;
      }
      else {
        builder . BK ( value / unit ) . BK ( suffix );
        remainder = value % unit;
        result = remainder;
      }

      return result;
    }
    /// <summary>
    /// Static initializers run in textual order, so each constant must stay below the one it
    /// multiplies; moved above it, it would read zero.
    /// </summary>
    private static long NanosPerMicro = 1000L;
    private static long NanosPerMilli = 1000L * NanosPerMicro;
    private static long NanosPerSecond = 1000L * NanosPerMilli;
    private static long NanosPerMinute = 60L * NanosPerSecond;
    private static long NanosPerHour = 60L * NanosPerMinute;
    private int months, days;
    private long nanoseconds;
    /// <summary>
    /// Instances come only from r, through the Reader.
    /// </summary>
    private FgV ( int months, int days, long nanoseconds ) {
      this . months = months;
      this . days = days;
      this . nanoseconds = nanoseconds;
    }
    /// <summary>
    /// Single-use cursor over the bytes: position advances with every byte read and is never reset.
    /// </summary>
    private sealed class Reader {
      public Reader ( byte[] data ) {
        this . buffer = data;
      }

      private readonly byte[] buffer;
      private int position = 0; // index to various readings from buffer
      public FgV Read ( ) {
        // Values are read in wire order, months, days, nanoseconds, and the first two are cast to
        // int.
        int months = ( int ) this . ReadSignedVInt ( );
        int days = ( int ) this . ReadSignedVInt ( );
        long nanoseconds = this . ReadSignedVInt ( );
        FgV duration = new FgV ( months, days, nanoseconds );
        return duration;
      }
      private long ReadSignedVInt ( ) {
        long value = DecodeZigZag ( ReadUnsignedVInt ( ) );
        return value;
      }

      // value is encoded as:
      // Positive numbers are represented as unsigned vints, with the value being the number being encoded.
      // The least significant bit is discarded.
      // If the number being encoded is larger than can fit in 63 bits, we will read all 9 bytes.
      // Otherwise, we read between 1 and 9 bytes, depending on the size of the vint.
      private long ReadUnsignedVInt ( ) {
        // Casting to sbyte and then to int sign-extends, so a set high bit makes firstByte
        // negative and marks a multi-byte value.
        int firstByte = ( sbyte ) this . buffer [ this . position++ ];
        long result;
        bool singleByte = firstByte >= 0;
        if ( singleByte ) {
          result = firstByte;
        }
        else {
          // Counts the leading one bits of the first byte. For 0xC5, ~firstByte is 0x3A, which has
          // 26 leading zeros, giving 2 extra bytes; 0xFF gives 32 - 24 = 8.
          int extraBytes = NumberOfLeadingZeros ( ~ firstByte ) - 24;
          // Shift binds tighter than &, so the mask is 0xff >> extraBytes and keeps only the
          // payload bits of the first byte. C5 01 02 yields 5, then 0x501, then 0x50102.
          long value = firstByte & 0xff >> extraBytes;
          for ( int index = 0; index < extraBytes; index++ ) {
            byte next = this . buffer [ this . position++ ];
            value <<= 8;
            value |= next & 0xff;
          }

          result = value;
        }

        return result;
      }
      /// <summary>
      /// Narrows by halves: for 0x3A the count steps 17, 25, 27, and the final top-bit test
      /// subtracts 1, giving 26.
      /// </summary>
      private static int NumberOfLeadingZeros ( int value ) {
        int count, result;
        bool nonZero = value != 0;
        if ( !nonZero ) {
          result = 32;
        }
        else {
          count = 1;
          if ( value >> 16 == 0 ) {
            count += 16;
            value <<= 16;
          }
          if ( value >> 24 == 0 ) {
            count += 8;
            value <<= 8;
          }
          if ( value >> 28 == 0 ) {
            count += 4;
            value <<= 4;
          }
          if ( value >> 30 == 0 ) {
            count += 2;
            value <<= 2;
          }
          count -= ( int ) ( ( uint ) value >> 31 );
          result = count;
        }

        return result;
      }
      private static long DecodeZigZag ( long value ) {
        // Undoes zigzag: 0 maps to 0, 1 to -1, 2 to 1 and 3 to -2.
        long decoded = value >> 1 ^ - ( value & 1L );
        return decoded;
      }
    }
  }
}
