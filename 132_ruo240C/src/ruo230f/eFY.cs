/*
 * Adapts a Kci writer to Lac: writes go to h with a false last argument, and NNG sends a
 * zero-count h call with true, then may close the writer.
 */
using System;
using System.Data.Common;
using EvdeFen.ODBCm.SQL.wEA;

namespace ruo230f
{
  sealed class eFY: Lac
  {
    Kci writer;
    bool closeWriter = false;
    public eFY(Kci writer, bool closeWriter)
    {
      this.writer = writer;
      this.closeWriter = closeWriter;
    }
    public override void rH(int value)
    {
      eFY self = this;
      byte[] data = new byte[1];
      // The cast keeps only the low 8 bits, so 300 becomes 44.
      data[0] = (byte)value;
      self.Wq(data, 0, 1);
    }
    public override void Wq(byte[] buffer, int offset, int count)
    {
      this.writer.h(buffer, offset, count, false);
    }
    public override void NNG()
    {
      try
      {
        this.writer.h(Lpp.h, 0, 0, true);
      }
      catch (Exception ex)
      {
        throw new ewm(ex);
      }
      finally
      {
        // This runs even if that call throws, so with closeWriter set the writer still closes.
        if (this.closeWriter)
          this.writer.Cr();
      }
    }
  }
}
