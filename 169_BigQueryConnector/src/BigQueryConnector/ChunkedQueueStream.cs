/*
 * A MemoryStream subclass whose reads come from a queue of byte chunks instead of its own buffer.
 * ReadByte hands out the front chunk byte by byte and drops it once it is used up. Read fills a
 * caller's buffer through repeated ReadByte calls. A null chunk at the front of the queue ends the
 * data.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace BigQueryConnector {
internal class ChunkedQueueStream : MemoryStream {
  Queue<byte[]> q;
  int position;
  int dataSize;
  bool autoResetEvent;

  public ChunkedQueueStream()
  {
    q = new Queue<byte[]>();
    dataSize = 0;
    position = 0;
    autoResetEvent = true;
  }

  public override int Read(Byte[] buffer, int offset, int count)
  {
    int returnVal;
    if (count == 0) {
      returnVal = 0;
    } else {
      int val = ReadSingleByte();

      if (val == -1) {
        returnVal = 0;
      } else {
        buffer[offset] = (byte)val;

        int n;
        // For example, count 5 with a 3-byte chunk followed by a null chunk returns 3.
        for (n = 1; n < count; n++) {
          val = ReadSingleByte();
          if (val == -1) {
            break; // -- done
          }
          buffer[offset + n] = (byte)val;
        }
        returnVal = n;
      }
    }
    return returnVal;
  }

  public override int ReadByte()
  {
    // While the queue is empty it polls StringUtils.s with 100, and a BigQueryException raised
    // there surfaces as an IOException.
    while (autoResetEvent && q.Count == 0) {
      try {
        StringUtils.s(new object(), 100);
      } catch (BigQueryException e) {
        throw new IOException(StringUtils.sA(e));
      }
    }
    int returnVal;
    if (q.Count <= 0) {
      returnVal = -1;
    } else {
      byte[] buff = q.Peek();
      if (buff == null) {
        returnVal = -1;
      } else {
        // When the front chunk is used up, it is dropped, position rewinds to 0, and the call
        // recurses onto the next chunk.
        if (position >= buff.Length) {
          position = 0;
          q.Dequeue();
          returnVal = this.ReadByte();
        } else {
          dataSize++;
          returnVal = buff[position++];
        }
      }
    }
    return returnVal;
  }

  public int ReadSingleByte()
  {
    int returnVal = this.ReadByte();
    return returnVal;
  }
}

}
