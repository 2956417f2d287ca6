/*
 * Models a connection-close frame in two forms chosen by the value in e. The 0x1c form carries an
 * error code, the frame type that triggered it and a reason. Any other value carries only the
 * error code and reason, and WritePayload emits it with 0x1d. ReadPayload starts at the error code
 * and fills the public fields in the same order WritePayload emits them after its call to t.
 * DescribeError and ToString turn the fields into text, and a non-empty reason always wins over
 * the built-in error table.
 */
namespace QueryRewriting
{
  using System;
  using static HexFormatter;


  /// <summary>
  /// Connection Close Frame
  /// </summary>
  internal sealed class ConnectionCloseFrame : Frame
  {
    public long ErrorCode; // Error Code
    /// <summary>
    /// Read only for the 0x1c form. Otherwise it stays 0, which ToString treats as absent.
    /// </summary>
    public int FrameType; // Frame Type which triggered the error
    /// <summary>
    /// Null until the four-argument constructor or ReadPayload sets it, which is why DescribeError
    /// and ToString test for both null and empty.
    /// </summary>
    public byte[] ReasonBytes; // Reason in UTF-8 format

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="type"></param>
    public ConnectionCloseFrame(int type)
    {
      // Only e is set here, so ErrorCode, FrameType and ReasonBytes keep their defaults until
      // ReadPayload fills them.
      this.e = type;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="type"></param>
    /// <param name="error"></param>
    /// <param name="errorReason"></param>
    /// <param name="frameType"></param>
    public ConnectionCloseFrame(int type, long error, String errorReason, int frameType)
    {
      this.e = type;
      this.ErrorCode = error;
      this.FrameType = frameType;
      // The string goes through StringHelper.qI here, and DescribeError and ToString pass the
      // bytes back through StringHelper.qW.
      this.ReasonBytes = StringHelper.qI(errorReason);
    }

    /// <summary>
    /// Reads the frame
    /// </summary>
    /// <param name="br"></param>
    public override void ReadPayload(PacketBuffer br)
    {
      this.ErrorCode = br.u();
      // FrameType is present only in the 0x1c form. For any other value it keeps whatever it held
      // before.
      if (this.e == 0x1c)
      {
        this.FrameType = (int)br.u();
      }
      long reasonPhraseLength = br.u();
      // The length is checked against br.h() before the cast to int, so a negative or oversized
      // value from the wire raises As4Exception instead of reaching qO. For example, a length of
      // 40 with h() at 12 is rejected.
      if (reasonPhraseLength < 0 || reasonPhraseLength > br.h())
      {
        throw new As4Exception("Invalid reason phrase length: " + reasonPhraseLength);
      }
      this.ReasonBytes = br.qO((int)reasonPhraseLength);
    }

    /// <summary>
    /// Writes the frame
    /// </summary>
    /// <param name="endianBitConverter"></param>
    public override void WritePayload(PacketBuffer endianBitConverter)
    {
      // Field order mirrors ReadPayload. The else branch uses 0x1d and leaves out FrameType, so
      // every value of e other than 0x1c goes out in the 0x1d form.
      if (this.e == 0x1c)
      {
        ((FrameBuffer)endianBitConverter).t(0x1c);
        endianBitConverter.N(this.ErrorCode);
        endianBitConverter.N(this.FrameType);
        endianBitConverter.Y(this.ReasonBytes);
      }
      else
      {
        ((FrameBuffer)endianBitConverter).t(0x1d);
        endianBitConverter.N(this.ErrorCode);
        endianBitConverter.Y(this.ReasonBytes);
      }
    }

    /// <summary>
    /// Returns true if this frame is ack-eliciting; false otherwise
    /// </summary>
    /// <returns></returns>
    public override bool IsAckEliciting()
    {
      // Always false, so a packet holding only this frame makes Packet.HasAckElicitingFrame return
      // false.
      return false;
    }

    /// <summary>
    /// Returns the string description of an error
    /// </summary>
    /// <returns></returns>
    public String DescribeError()
    {
      // Reason bytes take priority. The numeric table is consulted only for the 0x1c form with no
      // reason, and every other form gets a fixed text.
      if (this.ReasonBytes != null && this.ReasonBytes.Length > 0)
      {
        return StringHelper.qW(this.ReasonBytes);
      }
      else if (this.e != 0x1c)
      {
        return "No error description";
      }
      else if (0x100 <= this.ErrorCode && this.ErrorCode <= 0x1ff)
      {
        // Codes 0x100 to 0x1ff are looked up by their offset from 0x100, so 0x12a becomes index
        // 0x2a. This range test runs before the single-value cases below.
        return TransportErrorTable.j((int)(this.ErrorCode - 0x100));
      }
      else if (this.ErrorCode == 0x00)
      {
        return "No error";
      }
      else if (this.ErrorCode == 0x01)
      {
        return "Implementation error";
      }
      else if (this.ErrorCode == 0x02)
      {
        return "Server refuses a connection";
      }
      else if (this.ErrorCode == 0x03)
      {
        return "Flow control error";
      }
      else if (this.ErrorCode == 0x04)
      {
        return "Too many streams opened";
      }
      else if (this.ErrorCode == 0x05)
      {
        return "Frame received in invalid stream state";
      }
      else if (this.ErrorCode == 0x06)
      {
        return "Change to final size";
      }
      else if (this.ErrorCode == 0x07)
      {
        return "Frame encoding error";
      }
      else if (this.ErrorCode == 0x08)
      {
        return "Error in transport parameters";
      }
      else if (this.ErrorCode == 0x09)
      {
        return "Too many connection IDs received";
      }
      else if (this.ErrorCode == 0x0A)
      {
        return "Generic protocol violation";
      }
      else if (this.ErrorCode == 0x0B)
      {
        return "Invalid Token received";
      }
      else if (this.ErrorCode == 0x0C)
      {
        return "Application error";
      }
      else if (this.ErrorCode == 0x0D)
      {
        return "CRYPTO data buffer overflowed";
      }
      else if (this.ErrorCode == 0x0E)
      {
        return "Invalid packet protection update";
      }
      else if (this.ErrorCode == 0x0F)
      {
        return "Excessive use of packet protection keys";
      }
      else if (this.ErrorCode == 0x10)
      {
        return "No viable network path exists";
      }
      else
      {
        // Reached for negative codes and for anything above 0x10 that lies outside 0x100 to 0x1ff.
        return "Unknown QUIC error";
      }
    }

    /// <summary>
    /// Returns a string representation of this object
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      String s = "CONN_CLOSE(" + (this.e == 0x1c ? "QUIC" : "Application") + "): (ErrCode: " + this.ErrorCode;
      // A FrameType of 0 or below is left out of the text, including the default for the 0x1d
      // form.
      if (this.FrameType > 0)
      {
        s += ", FrameType: " + this.FrameType;
      }
      if (this.ReasonBytes != null && this.ReasonBytes.Length > 0)
      {
        s += ", Reason: " + StringHelper.qW(this.ReasonBytes);
      }
      else
      {
        // Without reason bytes, DescribeError skips its first branch, so the text comes from the
        // form and the error code.
        s += " Description: " + this.DescribeError();
      }
      s += ")";
      return s;
    }
  } // end of class ConnectionCloseFrame

}
