/*
 * Reassembles length-prefixed packets from raw byte chunks and hands them one at a time to a
 * reading thread. Pf feeds chunks to Append, which gathers a 5-byte header, sizes a pooled packet
 * from it and queues each finished packet under sync. F waits on the same lock until a packet is
 * queued, an error is recorded or the wait runs out. When queued bytes exceed limit, the feeding
 * side backs off, and F has Tep pick a new limit once the queue falls below it.
 */
using System;
using System.Collections.Generic;
using System.Data.CData.Client;
using System.Runtime.InteropServices;
using System.Threading;

namespace frp230P
{

  internal class Teg : Teq
  {
    private byte[] header = null;
    private int headerLength = 0;
    private Tdo packet = null;
    private long queuedBytes = 0;
    /// <summary>
    /// -1 while the header is still incomplete; otherwise the full packet size, header included.
    /// </summary>
    private int packetLength = -1;
    /// <summary>
    /// Set by I(); the next packet is one byte long and has no length field.
    /// </summary>
    private bool singleByte = false;
    private readonly int timeout;
    private readonly TSN conn;
    private bool signaled = false;
    private readonly Tep tuner;

    private readonly object sync = new object();
    private readonly TdI pool = new TdI(1024, 1024 * 8, 1024 * 64);
    private readonly Queue<Tdo> packets = new Queue<Tdo>();
    private bool throttled = false;
    private bool closed = false;
    private Exception error = null;
    private long limit = 51200;

    public Teg(TSN conn)
    {
      timeout = conn.SG();
      header = new byte[5];
      headerLength = 0;
      packetLength = -1;
      this.conn = conn;
      tuner = new Tep(conn.IM());
    }


    private int ReadPacketLength()
    {
      // The length field at offset 1 counts itself but not the type byte. A field of 10 gives an
      // 11-byte packet: 5 header bytes plus 6 more.
      int length = headerLength < 5 ? -1 : TqS.Y(header, 1) + 1;

      return length;
    }

    private int FillHeader(byte[] buff, int off, int len)
    {
      // A header split across chunks accumulates here over several calls.
      int count = Math.Min(header.Length - headerLength, len);
      TIN.S(buff, off, header, headerLength, count);
      headerLength += count;
      int copied = count;

      return copied;
    }

    private void Append(byte[] buffer, int offset, int len)
    {
      int remaining = len;
      int pos;
      if (packetLength == -1)
      {
        pos = singleByte ? 1 : len < 5 ? len : 5;
        pos = FillHeader(buffer, offset, pos);
        offset += pos;
        remaining -= pos;

        packetLength = singleByte ? 1 : ReadPacketLength();
        // The header is still short; its bytes are kept and the next chunk continues it.
        if (packetLength == -1) return;
        packet = pool.w(packetLength);

        // The header is copied into the packet, so readers see the whole packet from offset 0.
        packet.Y(header, 0, headerLength);
      }

      // Example: packetLength 11, 5 bytes held and 10 incoming. 6 bytes finish the packet and the
      // other 4 start the next one through the recursive call.
      int requiredLen = packetLength - packet.o();
      if (remaining <= requiredLen)
      {
        packet.Y(buffer, offset, remaining);
        if (packet.o() < packetLength) return;
        CompletePacket();
      }
      else
      {

        if (requiredLen > 0)
          packet.Y(buffer, offset, requiredLen);
        CompletePacket();
        remaining -= requiredLen;

        if (remaining > 0)
        {
          Append(buffer, offset + requiredLen, remaining);
        }
      }
    }

    private void CompletePacket()
    {
      lock (sync)
      {
        if (singleByte)
        {
          // A single-byte packet is queued as packet.Y(1) and is not counted in queuedBytes.
          packets.Enqueue(packet.Y(1));
          singleByte = false;
        }
        else
        {
          packets.Enqueue(packet);
          queuedBytes += packet.o();
        }

        packetLength = -1;
        header[0] = header[1] = header[2] = header[3] = header[4] = 0;
        headerLength = 0;

        packet = null;

        signaled = true;
        // A closed stream is never throttled.
        if (queuedBytes > limit && !closed)
        {
          throttled = true;
        }

        Tvg.I(sync);
      }

      // Runs outside the lock so F can drain the queue. It waits at most 100 sleeps of 1 ms and
      // stops early once throttling is lifted or the queue is empty.
      int waits = 100;
      while (throttled && waits-- > 0 && packets.Count > 0)
      {
        Thread.Sleep(1);
      }
    }

    private static int timeoutCount = 1;

    private void CheckTimeout(int val)
    {
      if (val > 0)
        return;

      // timeoutCount is static, so the number keeps growing across all instances.
      string msg = string.Format("{0} [{1}]", "Timeout has been expired. Connection will be closed.", timeoutCount++);
      Fail(new Tve(msg));
    }

    private void Fail(Exception e0)
    {
      // Fail always throws after recording the error, so no code after a Fail call runs.
      error = e0;
      string msg = Tve.N(e0 == null ? null : e0.Message);
      Tvg.Y(1, conn, msg);
      throw new Tve(msg);
    }

    /// <summary>
    /// Exceptions from Append are recorded, not thrown. Once an error is set, chunks are refused,
    /// and F fails with that error when the queue is empty.
    /// </summary>
    public bool Pf(byte[] buffer, int offset, int len)
    {
      bool accepted;
      if (error != null)
        accepted = false;
      else
      {
        try
        {
          Append(buffer, offset, len);
          accepted = true;
        }
        catch (Exception e0)
        {
          error = e0;
          accepted = false;
        }
      }
      return accepted;
    }

    public void I()
    {
      singleByte = true;
    }

    public Tdo F()
    {
      lock (sync)
      {
        int requestCnt = 0;
        try
        {
          requestCnt = packets.Count;
          if (requestCnt < 1)
          {

            int serverTimeout = timeout;
            // Each pass waits one unit on sync. With timeout 0 the loop never runs and
            // CheckTimeout fails at once.
            while (error == null && !signaled && serverTimeout > 0 && conn.oW(true))
            {
              try
              {
                Tvg.r(sync, 1);
                serverTimeout--;
              }
              catch (Exception )
              {
                Fail(new Tve("Communication thread interrupted. Connection will be closed."));
              }
            }

            CheckTimeout(serverTimeout);
          }

          // Reached when woken with no packet queued, for instance after an error was recorded.
          if (packets.Count == 0)
          {
            Fail(error);
          }

          Tdo next = packets.Dequeue();
          queuedBytes -= next.o();

          tuner.r(next.o());
          return next;
        }
        finally
        {
          // Cleared on every exit, so the next call waits for a fresh signal. Throttling lifts
          // only once the queue has fallen below limit; the tuner then recomputes limit from the
          // pool and restarts its timing.
          signaled = false;
          if (throttled && queuedBytes < limit)
          {
            limit = tuner.S(limit, pool.J());
            tuner.u();

            throttled = false;
          }
        }
      }
    }

    public void r(byte[] bytes, int cnt)
    {
      if (error != null)
      {
        Fail(error);
      }
      // A recorded error is rethrown before anything is written to conn.Sh().
      conn.Sh().S(bytes, 0, cnt);
    }

    public void h()
    {
      pool.o();
    }

    public void G()
    {
      lock (sync)
      {
        // Clearing the queue under the lock also ends the producer's back-off loop, which stops
        // when the queue is empty.
        closed = true;
        throttled = false;

        packets.Clear();

        queuedBytes = 0;
      }
      h();
    }

    public void l(int len, bool system)
    {
      // A system packet also resets the pool and restarts the tuner's read totals.
      if (system)
      {
        h();
      }

      tuner.V(len, system);
    }
  }

  /// <summary>
  /// Chooses the queue byte limit. With rcvmb above 0 the size is fixed at rcvmb MiB (2 gives
  /// 2097152), and the other methods do nothing. Otherwise S adapts the size from the measured time
  /// per byte.
  /// </summary>
  internal sealed class Tep
  {
    private long startTicks;
    private double delta;
    private int probe;
    private readonly int fixedSize;
    /// <summary>
    /// Starts at 1 and is reset to 1, so the per-byte rate never divides by zero.
    /// </summary>
    private long received = 1;
    private double[] rates = new double[2];

    private long totalRead = 0L;
    private int readCount = 1;
    private long averageRead = 0;

    private static readonly bool debugOutput = false;

    public Tep(int rcvmb)
    {
      fixedSize = rcvmb * 1024 * 1024;
    }

    public void r(long amount)
    {
      if (fixedSize > 0)
        return;

      received += amount;
    }

    public void u()
    {
      if (fixedSize > 0)
        return;

      startTicks = DateTime.Now.Ticks;
    }

    public long S(long size, long poolSize)
    {
      if (fixedSize > 0)
      {
        if (debugOutput)
        {
          Console.Out.WriteLine($"Buffers pool {poolSize}");
        }
        return fixedSize;
      }

      DateTime now = DateTime.Now;
      double elapsed = (float)(now.Ticks - startTicks);

      double diff = rates[1] - rates[0];
      rates[0] = rates[1];
      rates[1] = elapsed / received;
      received = 1;

      // First adaptive call: delta is still zero, so the size grows by a fixed step of 73142.
      if (delta > -0.0000001 && delta < 0.0000001)
      {
        delta = 73142;
        size = size + (long) delta;
        if (debugOutput)
        {
          Console.Out.WriteLine(string.Format("(*probe {0}) Delta: {1}, New size: {2}", probe++, delta, size));
        }
        return size;
      }

      // ratio is the previous rate change over the previous delta. The step is -|delta/diff|·ratio
      // plus 0.0001·delta; when the rates did not change, the slope is 0.001·delta instead.
      double ratio = (diff / delta);
      diff = rates[1] - rates[0];
      double slope;
      if (diff >= -0.0000001 && diff <= 0.0000001)
      {
        slope = 0.001 * delta;
      }
      else
      {
        slope = delta / diff;
        if (slope < 0)
        {
          slope = -slope;
        }
      }
      double drift = 0.0001 * delta;
      double change = -slope * ratio + drift;

      long newSize = size + (long) change;

      // The new size is clamped to averageRead..averageRead·10000, and each bound is 51200 while
      // no average exists. For example, averageRead 100 gives 100..1000000.
      long upper = averageRead * 10000;
      if (upper == 0)
      {
        upper = 51200;
      }
      long lower = averageRead;
      if (lower == 0)
      {
        lower = 51200;
      }
      bool restricted = false;
      if (debugOutput)
      {
        Console.Out.WriteLine(string.Format("Calc Delta: {0}; Upper limit: {1}", change, upper));
      }
      if (newSize > upper)
      {
        newSize = upper;
        change = newSize - size;
        restricted = true;
      } else if (newSize < lower)
      {
        newSize = lower;
        change = newSize - size;
        restricted = true;
      }

      size = newSize;
      // delta keeps the step actually applied after clamping, which feeds the next call.
      delta = change;

      if (debugOutput)
      {
        Console.Out.WriteLine($"(probe {probe++}, {(restricted ? "restricted" : "")}) Delta: {delta}; Buffers pool {poolSize}; New size: {size};");
      }
      return size;
    }

    public void V(int roff, bool sys)
    {
      if (fixedSize > 0)
        return;

      // A system read restarts the totals but leaves averageRead at its last value.
      if (sys)
      {
        totalRead = 0;
        readCount = 1;
      }
      else
      {
        totalRead += roff;
        readCount++;
        averageRead = totalRead / readCount;
      }
    }
  }
}
