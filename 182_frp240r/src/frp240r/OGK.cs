using System;
using System.Text;

#nullable disable
namespace frp240r
{
  /// <summary>
  /// Message type code, a single byte; ordering and equality compare only that byte.
  /// </summary>
  internal abstract class OGK : IComparable<OGK>
  {
    private static string encodingName = "UTF-8";
    /// <summary>
    /// Display names for each code: row 0 for messages the client sends, row 1 for messages the
    /// server sends; unnamed codes are null.
    /// </summary>
    protected internal static string[][] dsv = new string[2][]
    {
      new string[256],
      new string[256]
    };
    private byte code;

    static OGK()
    {
      OGK.dsv[0][(int) OGK.ToCode("0")] = "(->) Nop(dummy)";
      // StartUp and SSLNegotiation use raw code values instead of a character, as they have no
      // letter code.
      OGK.dsv[0][0] = "(->) StartUp";
      OGK.dsv[0][(int) OGK.ToCode("Q")] = "(->) Query";
      OGK.dsv[0][(int) OGK.ToCode("P")] = "(->) Parse";
      OGK.dsv[0][(int) OGK.ToCode("p")] = "(->) Password";
      OGK.dsv[0][(int) OGK.ToCode("S")] = "(->) Sync";
      OGK.dsv[0][(int) OGK.ToCode("H")] = "(->) Flush";
      OGK.dsv[0][(int) OGK.ToCode("B")] = "(->) Bind";
      OGK.dsv[0][(int) OGK.ToCode("D")] = "(->) Describe";
      OGK.dsv[0][(int) OGK.ToCode("E")] = "(->) Execute";
      OGK.dsv[0][(int) OGK.ToCode("C")] = "(->) Close";
      OGK.dsv[0][(int) OGK.ToCode("d")] = "(->) CopyData";
      OGK.dsv[0][(int) OGK.ToCode("c")] = "(->) CopyDone";
      OGK.dsv[0][(int) OGK.ToCode("f")] = "(->) CopyFail";
      OGK.dsv[0][(int) OGK.ToCode("X")] = "(->) Terminate";
      OGK.dsv[0][(int) OGK.ToCode("i")] = "(->) AzureADTokenResponse";
      OGK.dsv[1][(int) OGK.ToCode("E")] = "(<-) Error";
      OGK.dsv[1][(int) OGK.ToCode("R")] = "(<-) Authentication";
      OGK.dsv[1][(int) OGK.ToCode("S")] = "(<-) ParameterStatus";
      OGK.dsv[1][(int) OGK.ToCode("K")] = "(<-) BackendKey";
      OGK.dsv[1][(int) OGK.ToCode("n")] = "(<-) NoData";
      OGK.dsv[1][(int) OGK.ToCode("N")] = "(<-) NoticeResponse";
      OGK.dsv[1][(int) OGK.ToCode("I")] = "(<-) EmptyQuery";
      OGK.dsv[1][(int) OGK.ToCode("t")] = "(<-) ParameterDescription";
      OGK.dsv[1][(int) OGK.ToCode("T")] = "(<-) RowDescription";
      OGK.dsv[1][(int) OGK.ToCode("D")] = "(<-) DataRow";
      OGK.dsv[1][(int) OGK.ToCode("C")] = "(<-) CommandCompleted";
      OGK.dsv[1][(int) OGK.ToCode("Z")] = "(<-) ReadyForQuery";
      OGK.dsv[1][(int) OGK.ToCode("1")] = "(<-) ParseComplete";
      OGK.dsv[1][(int) OGK.ToCode("2")] = "(<-) BindComplete";
      OGK.dsv[1][(int) OGK.ToCode("3")] = "(<-) CloseComplete";
      OGK.dsv[1][(int) OGK.ToCode("s")] = "(<-) PortalSuspended";
      OGK.dsv[1][(int) OGK.ToCode("G")] = "(<-) CopyInResponse";
      OGK.dsv[1][(int) OGK.ToCode("z")] = "(<-) RedshiftSha256Authentication";
      OGK.dsv[1][(int) OGK.ToCode("k")] = "(<-) RedshiftCompressionMethodSet";
      OGK.dsv[1][(int) OGK.ToCode("m")] = "(<-) RedshiftCompressedData";
      OGK.dsv[1][1] = "(<-) SSLNegotiation";
    }

    /// <summary>
    /// Only the first byte of the encoded string is kept; a null or empty string, or any encoding
    /// failure, gives 0.
    /// </summary>
    private static byte ToCode(string value)
    {
      try
      {
        return value == null || value.Length == 0 ? (byte) 0 : Encoding.GetEncoding(OGK.encodingName).GetBytes(value)[0];
      }
      catch (Exception)
      {
        return 0;
      }
    }

    protected internal OGK(string value) => this.code = OGK.ToCode(value);

    protected internal OGK(byte value) => this.code = value;

    public int CompareTo(OGK other) => (int) this.code - (int) other.code;

    public bool W(OGK other) => this.CompareTo(other) == 0;

    public bool f(byte value) => (int) this.code == (int) value;

    public byte d() => this.code;
  }
}
