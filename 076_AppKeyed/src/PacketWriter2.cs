/*
 * Serializes values into a private ByteBuffer. Each write method builds a small byte array in a
 * chosen byte order and hands it to WriteBytes, while TakeBuffer and Flush pass straight through
 * to the buffer. Integers come in big-endian and little-endian variants, floats use BitConverter's
 * machine order, and strings go through EncodeString. Write failures are rethrown as IOException
 * carrying only the message text of the error.
 */
using System;
using System.Text;

namespace App.Keyed{
  internal class PacketWriter2:DataWriterBase{
    private ByteBuffer buffer;

    public PacketWriter2(){
      buffer=new ByteBuffer();
    }

    public void WriteByte(int value){
      byte[] bytes=new byte[1];
      bytes[0]=(byte)(255&value);
      WriteBytes(bytes);
    }

    /// <summary>
    /// Writes the most significant byte first and drops bits above 16: 0x1234 gives 12 34, and
    /// 70000 (0x11170) gives 11 70.
    /// </summary>
    public void WriteInt16BigEndian(int value){
      byte[] bytes=new byte[2];
      bytes[1]=(byte)(255&value);
      bytes[0]=(byte)(255&value>>8);
      WriteBytes(bytes);
    }
    /// <summary>
    /// Keeps the low 24 bits, high byte first, so 0x010203 gives 01 02 03.
    /// </summary>
    public void WriteInt24BigEndian(int value){
      byte[] bytes=new byte[3];
      bytes[2]=(byte)(255&value);
      bytes[1]=(byte)(255&value>>8);
      bytes[0]=(byte)(255&value>>16);
      WriteBytes(bytes);
    }
    /// <summary>
    /// Negative values come out in two's complement because each shifted byte is masked: -2 gives
    /// FF FF FF FE.
    /// </summary>
    public void WriteInt32BigEndian(int value){
      byte[] bytes=new byte[4];
      bytes[3]=(byte)(255&value);
      bytes[2]=(byte)(255&value>>8);
      bytes[1]=(byte)(255&value>>16);
      bytes[0]=(byte)(255&value>>24);
      WriteBytes(bytes);
    }
    public void WriteInt64BigEndian(long value){
      byte[] bytes=new byte[8];
      bytes[7]=(byte)(255L&value);
      bytes[6]=(byte)(255L&(value>>8));
      bytes[5]=(byte)(255L&(value>>16));
      bytes[4]=(byte)(255L&(value>>24));
      bytes[3]=(byte)(255L&(value>>32));
      bytes[2]=(byte)(255L&(value>>40));
      bytes[1]=(byte)(255L&(value>>48));
      bytes[0]=(byte)(255L&(value>>56));
      WriteBytes(bytes);
    }
    public void WriteSingleNoOp(float value){
    }
    public void WriteDoubleNoOp(double value){
    }
    /// <summary>
    /// Writes the least significant byte first, the reverse of WriteInt16BigEndian: 0x1234 gives 34
    /// 12.
    /// </summary>
    public void WriteInt16(int value){
      byte[] bytes=new byte[2];
      bytes[0]=(byte)(255&value);
      bytes[1]=(byte)(255&(value>>8));
      WriteBytes(bytes);
    }

    public void WriteInt24(int value){
      byte[] bytes=new byte[3];
      bytes[0]=(byte)(255&value);
      bytes[1]=(byte)(255&(value>>8));
      bytes[2]=(byte)(255&(value>>16));
      WriteBytes(bytes);
    }
    public void WriteInt32(int value){
      byte[] bytes=new byte[4];
      bytes[0]=(byte)(255&value);
      bytes[1]=(byte)(255&(value>>8));
      bytes[2]=(byte)(255&(value>>16));
      bytes[3]=(byte)(255&(value>>24));
      WriteBytes(bytes);
    }
    public void WriteInt64(long value){
      byte[] bytes=new byte[8];
      bytes[0]=(byte)(255L&value);
      bytes[1]=(byte)(255L&(value>>8));
      bytes[2]=(byte)(255L&(value>>16));
      bytes[3]=(byte)(255L&(value>>24));
      bytes[4]=(byte)(255L&(value>>32));
      bytes[5]=(byte)(255L&(value>>40));
      bytes[6]=(byte)(255L&(value>>48));
      bytes[7]=(byte)(255L&(value>>56));
      WriteBytes(bytes);
    }
    public void WriteSingle(float value){
      WriteSingleBits(value);
    }
    public void WriteDouble(double value){
      WriteDoubleBits(value);
    }

    /// <summary>
    /// An IOException from the buffer is replaced by a new IOException with the same message, so
    /// the original stack trace is not carried along.
    /// </summary>
    public void WriteBytes(byte[] bytes){
      try{
        buffer.SL(bytes);
      }catch(System.IO.IOException ioEx){
        RaiseIOException(ioEx);
      }
    }

    public void WriteString(string text,Encoding encoding){
      byte[] bytes;
      bytes=EncodeString(text,encoding);
      WriteBytes(bytes);
    }
    /// <summary>
    /// Unlike WriteBytes, any exception here surfaces as IOException, including an argument error
    /// from offset or count.
    /// </summary>
    public void WriteBytesRange(byte[] bytes,int offset,int count){
      try{
        buffer.NS(bytes,offset,count);
      }catch(Exception ex){
        RaiseIOException(ex);
      }
    }
    /// <summary>
    /// Encoding.Unicode is UTF-16 little-endian, so "AB" becomes 41 00 42 00.
    /// </summary>
    public void WriteUnicodeString(string text){
      byte[] bytes;
      bytes=EncodeString(text,UnicodeEncoding);
      WriteBytes(bytes);
    }
    /// <summary>
    /// BitConverter.GetBytes follows the machine's byte order, so the layout written is
    /// little-endian only where BitConverter.IsLittleEndian is true. WriteDoubleBits works the same
    /// way with 8 bytes.
    /// </summary>
    public void WriteSingleBits(float value){
      byte[] raw,bytes;
      raw=BitConverter.GetBytes(value);
      bytes=new byte[4];
      bytes[0]=raw[0];
      bytes[1]=raw[1];
      bytes[2]=raw[2];
      bytes[3]=raw[3];
      WriteBytes(bytes);
    }
    public void WriteDoubleBits(double value){
      byte[] raw,bytes;
      raw=BitConverter.GetBytes(value);
      bytes=new byte[8];
      bytes[0]=raw[0];
      bytes[1]=raw[1];
      bytes[2]=raw[2];
      bytes[3]=raw[3];
      bytes[4]=raw[4];
      bytes[5]=raw[5];
      bytes[6]=raw[6];
      bytes[7]=raw[7];
      WriteBytes(bytes);
    }
    public byte[] TakeBuffer(){
      byte[] bytes;
      bytes=buffer.R();
      return(bytes);
    }
    public void Flush(){
      buffer.n();
    }
    /// <summary>
    /// Always throws. A null error falls back to the fixed message ErrorMessages.yy.
    /// </summary>
    private void RaiseIOException(Exception error){
      if(error!=null){
        throw new System.IO.IOException(error.Message);
      }
      throw new System.IO.IOException(ErrorMessages.yy);
    }

    private static Encoding UnicodeEncoding=Encoding.Unicode;

    /// <summary>
    /// Null text yields null rather than an empty array. An encoder failure is wrapped in
    /// IOException, with its text built by ExceptionFormatter.u.
    /// </summary>
    public static byte[] EncodeString(string text,Encoding encoding){
      if(text==null){
        return(null);
      }
      try{
        return(encoding.GetBytes(text));
      }catch(Exception ex){
        throw new System.IO.IOException(ExceptionFormatter.u(ex));
      }
    }
  }
}
