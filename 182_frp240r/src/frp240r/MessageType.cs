using System;
using System.Text;

#nullable disable
namespace frp240r
{
  /// <summary>
  /// Message type code, a single byte; ordering and equality compare only that byte.
  /// </summary>
  internal abstract class MessageType : IComparable<MessageType>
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

    static MessageType()
    {
      MessageType.dsv[0][MessageType.ToCode("0")] = "(->) Nop(dummy)";
      // StartUp and SSLNegotiation use raw code values instead of a character, as they have no
      // letter code.
      MessageType.dsv[0][0] = "(->) StartUp";
      MessageType.dsv[0][MessageType.ToCode("Q")] = "(->) Query";
      MessageType.dsv[0][MessageType.ToCode("P")] = "(->) Parse";
      MessageType.dsv[0][MessageType.ToCode("p")] = "(->) Password";
      MessageType.dsv[0][MessageType.ToCode("S")] = "(->) Sync";
      MessageType.dsv[0][MessageType.ToCode("H")] = "(->) Flush";
      MessageType.dsv[0][MessageType.ToCode("B")] = "(->) Bind";
      MessageType.dsv[0][MessageType.ToCode("D")] = "(->) Describe";
      MessageType.dsv[0][MessageType.ToCode("E")] = "(->) Execute";
      MessageType.dsv[0][MessageType.ToCode("C")] = "(->) Close";
      MessageType.dsv[0][MessageType.ToCode("d")] = "(->) CopyData";
      MessageType.dsv[0][MessageType.ToCode("c")] = "(->) CopyDone";
      MessageType.dsv[0][MessageType.ToCode("f")] = "(->) CopyFail";
      MessageType.dsv[0][MessageType.ToCode("X")] = "(->) Terminate";
      MessageType.dsv[0][MessageType.ToCode("i")] = "(->) AzureADTokenResponse";
      MessageType.dsv[1][MessageType.ToCode("E")] = "(<-) Error";
      MessageType.dsv[1][MessageType.ToCode("R")] = "(<-) Authentication";
      MessageType.dsv[1][MessageType.ToCode("S")] = "(<-) ParameterStatus";
      MessageType.dsv[1][MessageType.ToCode("K")] = "(<-) BackendKey";
      MessageType.dsv[1][MessageType.ToCode("n")] = "(<-) NoData";
      MessageType.dsv[1][MessageType.ToCode("N")] = "(<-) NoticeResponse";
      MessageType.dsv[1][MessageType.ToCode("I")] = "(<-) EmptyQuery";
      MessageType.dsv[1][MessageType.ToCode("t")] = "(<-) ParameterDescription";
      MessageType.dsv[1][MessageType.ToCode("T")] = "(<-) RowDescription";
      MessageType.dsv[1][MessageType.ToCode("D")] = "(<-) DataRow";
      MessageType.dsv[1][MessageType.ToCode("C")] = "(<-) CommandCompleted";
      MessageType.dsv[1][MessageType.ToCode("Z")] = "(<-) ReadyForQuery";
      MessageType.dsv[1][MessageType.ToCode("1")] = "(<-) ParseComplete";
      MessageType.dsv[1][MessageType.ToCode("2")] = "(<-) BindComplete";
      MessageType.dsv[1][MessageType.ToCode("3")] = "(<-) CloseComplete";
      MessageType.dsv[1][MessageType.ToCode("s")] = "(<-) PortalSuspended";
      MessageType.dsv[1][MessageType.ToCode("G")] = "(<-) CopyInResponse";
      MessageType.dsv[1][MessageType.ToCode("z")] = "(<-) RedshiftSha256Authentication";
      MessageType.dsv[1][MessageType.ToCode("k")] = "(<-) RedshiftCompressionMethodSet";
      MessageType.dsv[1][MessageType.ToCode("m")] = "(<-) RedshiftCompressedData";
      MessageType.dsv[1][1] = "(<-) SSLNegotiation";
    }

    /// <summary>
    /// Only the first byte of the encoded string is kept; a null or empty string, or any encoding
    /// failure, gives 0.
    /// </summary>
    private static byte ToCode(string value)
    {
      try
      {
        return value == null || value.Length == 0 ? (byte) 0 : Encoding.GetEncoding(MessageType.encodingName).GetBytes(value)[0];
      }
      catch (Exception)
      {
        return 0;
      }
    }

    protected internal MessageType(string value) => this.code = MessageType.ToCode(value);

    protected internal MessageType(byte value) => this.code = value;

    public int CompareTo(MessageType other) => this.code - other.code;

    public bool W(MessageType other) => this.CompareTo(other) == 0;

    public bool f(byte value) => this.code == value;

    public byte d() => this.code;
  }
}
