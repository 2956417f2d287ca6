using System.IO;

namespace garroDex
{
  internal class LzInWindow
  {

    public byte[] dhq = null;

    private Stream stream = null;
    private uint positionLimit;
    private bool streamEnded;

    private uint lastSafePosition;
    public uint m = 0u;
    public uint b;
    public uint j;
    private uint keepBefore;
    private uint keepAfter;
    public uint dhu;

    public void Q()
    {
      // Slides the window so the oldest byte still needed (keepBefore behind the cursor, plus one
      // more when possible) moves to index 0; the buffer base m shrinks by the same offset so
      // absolute cursor positions stay valid.
      uint offset = m + this.j - keepBefore;
      if (offset != 0)
      {
        offset--;
      }

      uint count = (m + dhu) - offset;
      uint i = 0;

      for (; i < count; i++)
      {
        dhq[i] = dhq[offset + i];
      }

      m -= offset;
    }

    public virtual void X()
    {
      if (streamEnded)
      {
        return;
      }

      while (true)
      {
        // Free space left in the buffer after the bytes already loaded: b - (m + dhu). The loop
        // keeps reading until this reaches zero or the stream ends.
        int size = ((0 - (int) m) + (int) this.b) - (int) dhu;

        if (size == 0)
        {
          break;
        }

        int read = stream.Read(dhq, (int) (m + dhu), size);

        if (read == 0)
        {
          // At end of input every loaded byte may be consumed, but never past lastSafePosition, so
          // the keepAfter tail is not overrun.
          positionLimit = dhu;

          uint end = m + positionLimit;
          if (end > lastSafePosition)
          {
            positionLimit = lastSafePosition - m;
          }

          streamEnded = true;
          break;
        }

        dhu += (uint) read;

        // While more input may follow, the cursor may only advance to keepAfter bytes before the
        // end of the loaded data, so lookahead reads stay inside loaded bytes.
        if (dhu >= (this.j + keepAfter))
        {
          positionLimit = dhu - keepAfter;
        }
      }
    }

    private void FreeBuffer()
    {
      dhq = null;
    }

    public void X(uint before, uint after, uint reserve)
    {
      keepBefore = before;
      keepAfter = after;

      // Example: before 4096, after 273, reserve 1024 gives a 5393-byte buffer; it is only
      // reallocated when that size changes.
      uint size = before + after + reserve;
      if (dhq == null || this.b != size)
      {
        FreeBuffer();
        this.b = size;
        dhq = new byte[this.b];
      }
      lastSafePosition = this.b - after;
    }

    public void f(Stream input)
    {
      stream = input;
    }

    public void U()
    {
      stream = null;
    }

    public void g()
    {
      m = 0;
      this.j = 0;
      dhu = 0;
      streamEnded = false;

      X();
    }

    public void a()
    {
      this.j++;

      // Refill only once the cursor passes the limit; compact first when it has moved past
      // lastSafePosition, otherwise there is no room left to read into.
      if (this.j > positionLimit)
      {
        uint position = m + this.j;
        if (position > lastSafePosition)
        {
          Q();
        }

        X();
      }
    }

    public byte h(int index)
    {
      byte result = dhq[m + this.j + index];
      return result;
    }

    public uint o(int index, uint distance, uint limit)
    {
      if (streamEnded)
      {
        // After end of stream, clamp the match length so the comparison never reads beyond the
        // loaded data.
        if ((this.j + index + limit) > dhu)
        {
          limit = dhu - (uint) (this.j + index);
        }
      }

      uint length = 0;

      // distance is zero-based, so 0 compares each byte against the one directly before it.
      distance++;

      uint start = m + this.j + (uint) index;
      while (length < limit && dhq[start + length] == dhq[start + length - distance])
      {
        length++;
      }

      uint result = length;
      return result;
    }

    public uint B()
    {
      uint result = dhu - this.j;
      return result;
    }

    /// <summary>
    /// Shifts every position down by amount together so their relative offsets stay unchanged;
    /// amount must not exceed any of them or the unsigned values wrap around.
    /// </summary>
    public void Q(int amount)
    {
      m += (uint) amount;
      positionLimit -= (uint) amount;
      this.j -= (uint) amount;
      dhu -= (uint) amount;
    }
  }
}
