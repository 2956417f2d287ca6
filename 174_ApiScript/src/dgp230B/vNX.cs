using System.Xml.Serialization;
using System.IO;
using dgp230B;

namespace dgp230B {
  /// <summary>
  /// Represents the response message.
  /// </summary>
  /// <remarks>
  /// Each response to a specific message begins with the same 16 byte standard message header.
  /// </remarks>
  internal abstract class vNX {
    /// <summary>
    /// The header of the response.
    /// </summary>
    protected internal readonly MessageHeader T;

    /// <summary>
    /// A protected constructor.
    /// </summary>
    /// <param name="header">the header</param>
    protected internal vNX(MessageHeader header) {
      this.T = header;
    }

    /// <summary>
    /// Gets the header of the response.
    /// </summary>
    /// <returns>the header</returns>
    public MessageHeader L() {
      MessageHeader header = T;
      return header;
    }

    /// <summary>
    /// Returns the response to the specified message.
    /// </summary>
    /// <param name="s">the stream</param>
    /// <returns>the response</returns>
    public static vNX E(vHM s) {
      // header.
      byte[] hb = new byte[16];
      s.gA(hb);
      MessageHeader series = vTM.y(hb, 0);
      vNX rlt = null;
      try {
        // Opcode 2013 reads 5 more bytes; any other opcode reads the 20-byte reply block of flags,
        // cursor id, start and count.
        if (series.E() == 2013) {
          // for OP_MSG, a 5-byte zero flag is at here. It could be used for extended
          // functions...
          byte[] fb = new byte[5];
          s.gA(fb);
          // response flags.
          int rf = vOH.i(fb, 0);
          // number of documents found in the body.
          int nd = vOH.i(fb, 4);
          rlt = new vND(series, nd);
        } else {
          byte[] rp = new byte[20];
          s.gA(rp);
          // response flags.
          int offset = 0;
          int rf = vOH.L(rp, offset);
          offset += 4;
          // cursor id.
          long qd = vOH.U(rp, offset);
          offset += 8;
          // the starting cursor.
          int sc = vOH.L(rp, offset);
          offset += 4;
          // number of documents found in the body.
          int nd = vOH.L(rp, offset);
          rlt = new vNG(series, rf, qd, sc, nd);
        }
      } catch (IOException) {
        // Only IOException is converted into a driver error naming the request; other exceptions
        // pass through.
        throw vTO.G("readHeader",
            "Unable to read the header of reply message response to {0}.",
            series.q());
      }
      return rlt;
    }

    /// <summary>
    /// Gets the returned count.
    /// </summary>
    /// <returns>the number of returned documents</returns>
    public virtual int YQ() {
      // The base class reports no documents, a zero cursor and no stop flag; subclasses override
      // these as needed.
      int c6 = 0;
      return c6;
    }

    /// <summary>
    /// Gets the server cursor to iterate with.
    /// </summary>
    /// <returns>the cursor</returns>
    public virtual long YV() {
      long b6 = 0L;
      return b6;
    }

    /// <summary>
    /// Gets a flag indicating whether or not the future result fetching is prohibited.
    /// </summary>
    /// <returns>a flag</returns>
    public virtual bool v() {
      bool k = false;
      return k;
    }
  }
}
