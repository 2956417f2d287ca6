/*
 * Reads an ordered array of streams as one sequence: Read drains each stream in turn, and Length
 * and Position are sums over the array.
 */
using System;
using System.IO;
using System.Diagnostics.CodeAnalysis;

namespace Archiving {
internal class ConcatenatedStream: Ux {
  private readonly Stream[] streams;
  private int current;

  public override int Read(byte[] buffer, int offset, int count) {
    unchecked {
      if(buffer == null) {
        throw new NullReferenceException();
      }
      if(offset < 0 || count < 0 || (count > (buffer.Length - offset))) {
        throw new Exception();
      }
      if(count == 0) {
        return 0;
      }

      int start = offset;
      // Keeps reading until count is filled or every stream ends, so one call can span streams:
      // with 5 bytes left in the first stream and count 8, it reads 5, then gets 0 and moves on,
      // then reads 3 from the next stream and returns 8.
      while(current < streams.Length && count > 0) {
        if(streams[current] == null) {
          throw new InvalidOperationException("Encountered invalid stream!");
        }
        int read = streams[current].Read(buffer, offset, count);
        if(read == 0) {
          current++;
        } else {
          offset += read;
          count -= read;
        }
      }
      // Returns 0 when all streams are exhausted and nothing was read.
      return (offset - start);
    }
  }

  public override long Length {
    get {
      unchecked {
        long total = 0;
        for(int i = 0; i < streams.Length; i++) {
          total += streams[i].Length;
        }
        return total;
      }
    }
  }

  public override long Position {
    get {
      unchecked {
        long position = 0;
        // Streams before current must be fully read; with lengths 10 and 5 and position 3 in the
        // second stream, the result is 13.
        for(int i = 0; i < current; i++) {
          long length = streams[i].Length;
          if(length > streams[i].Position) {
            throw new InvalidOperationException("A stream was left in an invalid state.");
          }
          position += length;
        }
        if(current < streams.Length) {
          position += streams[current].Position;
        }
        return position;
      }
    }
  }
}
}
