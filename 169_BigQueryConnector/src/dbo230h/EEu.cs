/*
 * Splits a byte stream into length-prefixed messages in gRPC framing: one leading byte, a
 * four-byte big-endian length, then that many payload bytes. W(data, ofs, len) accepts frames
 * split at any point, because state, lengthIndex and remaining carry the progress between calls.
 * The client turns each complete payload into a message, which is passed to the handler. W()
 * checks that the stream did not end mid-frame, and E makes both W methods do nothing.
 */
using System;

namespace dbo230h
{
  internal class EEu
  {

    private EKa handler;

    private EEh client;

    private int state;

    private bool closed;

    private int remaining;

    private byte[] lengthBytes;

    private int lengthIndex;

    private byte[] messageBuffer;

    private int messageLength;

    internal static char[] X;

    public EEu(EKa handler, EEh client)
    {
      this.handler = handler;
      state = 0;
      this.client = client;
      lengthBytes = new byte[4];
    }

    /// <summary>
    /// Returns the offset after the bytes it used. State 0 skips the leading byte without reading
    /// it, state 1 collects length bytes, and state 2 copies payload.
    /// </summary>
    private int Consume(byte[] buf, int ofs, int end)
    {
      int rtn;
      switch (state)
      {
        case 0:
          state = 1;
          lengthIndex = 0;
          rtn = ofs + 1;
          break;
        case 1:
        {
          bool flag = false;
          while (ofs < end && !flag)
          {
            lengthBytes[lengthIndex] = buf[ofs];
            lengthIndex++;
            ofs++;
            flag = lengthIndex == 4;
          }
          if (flag)
          {
            state = 2;
            // The length is big-endian, so bytes 00 00 01 2C give remaining 300. A buffer shorter
            // than that is replaced by one twice that size; otherwise the existing buffer is
            // reused.
            remaining = (lengthBytes[0] << 24) | (lengthBytes[1] << 16) | (lengthBytes[2] << 8) | lengthBytes[3];
            if (messageBuffer == null || messageBuffer.Length < remaining)
            {
              messageBuffer = new byte[remaining * 2];
            }
            messageLength = 0;
            rtn = ofs;
          }
          else
          {
            rtn = end;
          }
          break;
        }
        case 2:
        {
          var num = System.Math.Min(end - ofs, remaining);
          KhY.E(buf, ofs, messageBuffer, messageLength, num);
          messageLength += num;
          remaining -= num;
          // After the last payload byte the state returns to 0 before the message is handed on, so
          // the next byte starts a new frame.
          if (remaining == 0)
          {
            state = 0;
            var message = client.d(messageBuffer, 0, messageLength);
            handler.Lt(message);
          }
          rtn = ofs + num;
          break;
        }
        default:
          throw new PP("BigQuery", "Entered unexpected state when processing response stream");
      }
      return rtn;
    }

    public void W(byte[] data, int ofs, int len)
    {
      if (closed)
      {
        return;
      }

      var num = ofs;
      var num2 = ofs + len;
      while (num < num2)
      {
        num = Consume(data, num, num2);
      }
    }

    public void E()
    {
      closed = true;
    }

    /// <summary>
    /// Ending in state 1, or in state 2 with payload bytes still owed, throws. Ending in state 0 is
    /// a clean frame boundary.
    /// </summary>
    public void W()
    {
      if (closed)
      {
        return;
      }

      switch (state)
      {
        case 2:
        {
          if (remaining > 0)
          {
            throw new PP("BigQuery", "End of response stream: expected " + remaining + " more message bytes");
          }

          break;
        }

        case 1:
          throw new PP("BigQuery", "End of response stream: expected encoded message length");
      }
    }
  }
}
