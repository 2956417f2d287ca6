/*
 * Gives each instance an identifier from a counter shared by all instances, stores it as eight
 * little-endian bytes, and sends three kinds of message carrying those bytes over the connection
 * given at construction.
 */
namespace dzo150j
{
  class DiR
  {
    private long id;

    private byte[] idBytes;

    private DGh connection;

    public DiR(DGh connection)
    {
      // Takes the current counter value and advances it; when the advanced value reaches lastId it
      // restarts at firstId, so lastId itself is never issued.
      long current = nextId;
      nextId = current + 1L;
      id = current;

      if (nextId == lastId)
      {
        nextId = firstId;
      }

      // Lowest byte first: an id of 0x0102 gives idBytes[0] = 0x02 and idBytes[1] = 0x01, the rest
      // zero.
      idBytes = new byte[8];
      idBytes[7] = (byte)(id >> 56 & 0xFFL);
      idBytes[6] = (byte)(id >> 48 & 0xFFL);
      idBytes[5] = (byte)(id >> 40 & 0xFFL);
      idBytes[4] = (byte)(id >> 32 & 0xFFL);
      idBytes[3] = (byte)(id >> 24 & 0xFFL);
      idBytes[2] = (byte)(id >> 16 & 0xFFL);
      idBytes[1] = (byte)(id >> 8 & 0xFFL);
      idBytes[0] = (byte)(id & 0xFFL);
      this.connection = connection;
    }

    public void l()
    {
      DGa message = new DGa();
      // Code 8 passes the id bytes as the fourth argument, while G and A use codes 9 and 10 and
      // pass them as the third.
      DWj.s(message, System.Convert.ToByte(8), null, idBytes);
      DWj.v(message, connection.MS(), 0, DDa.Fv, 0L);
      Send(connection, DWj.crs, message, true);
    }

    public void G()
    {
      DGa message = new DGa();
      DWj.s(message, System.Convert.ToByte(9), idBytes, null);
      DWj.v(message, connection.MS(), 0, DDa.Fv, 0L);
      Send(connection, DWj.crs, message, true);
    }

    public void A()
    {
      DGa message = new DGa();
      DWj.s(message, System.Convert.ToByte(10), idBytes, null);
      DWj.v(message, connection.MS(), 0, DDa.Fv, 0L);
      Send(connection, DWj.crs, message, true);
    }

    public long X()
    {
      long result = id;

      return result;
    }

    /// <summary>
    /// A true flag sends with 3 and false with 0, and message.l() runs after Cu returns.
    /// </summary>
    private void Send(DGh target, short command, DGa message, bool flag)
    {
      target.Cu(command, message.X(), flag ? 3 : 0);
      message.l();
    }

    private static long nextId = 231928233984L;

    private static long lastId = 236223201279L;

    private static long firstId = 231928233984L;
  }
}
