/*
 * Base for packets and subpackets. It keeps a raw body, a tag, format and critical flags, and a
 * state that links the raw bytes to a subclass's parsed fields. Append stores raw bytes and sets
 * state 2; ParseIfPending then runs OnBodyParsed once, starting from offset zero. BeginBuffering
 * sets state 1; GetBody then rebuilds the body through WriteBody. The protected read helpers
 * advance Offset and throw error 105 when too few bytes remain, while the static write helpers
 * encode values, body lengths and printable packet lists.
 */
namespace Compression
{
  /// <summary>
  /// Base class for OpenPGP packets and subpackets as defined in RFC 4880
  /// </summary>
  internal class Packet : AmqpEndpoint
  {
    /// <summary>
    /// Cleared and refilled by Describe; subclass ToString methods call the base version and then
    /// append to it.
    /// </summary>
    protected internal TextBuffer Output = new TextBuffer();
    protected internal int Offset;
    private  TextBuffer body = new TextBuffer();
    private  bool newFormat;
    private  int tag;
    /// <summary>
    /// 0 means body and fields agree, 1 means the body must be rebuilt from the fields, and 2 means
    /// the fields must be parsed from the body.
    /// </summary>
    private  int state;
    private  bool subpacket;
    private  bool critical;

    public Packet()
    {
      newFormat = true;
      tag = 0;
      body.D();
      state = 0;
      Offset = 0;
      subpacket = false;
      critical = false;
    }

    public void SetTag(int value)
    {
      tag = value;
      // Setting the tag also marks the body for rebuilding.
      state = 1;
    }

    public void SetHeader(int value, bool isCritical)
    {
      critical = isCritical;
      subpacket = true;
      SetTag(value);
    }

    public byte[] GetBody()
    {
      // The body is rebuilt only once, because ClearState afterwards stops later calls from
      // regenerating it.
      if (IsBuffering())
      {
        body.D();
        WriteBody(body);
        ClearState();
      }
      return body.w();
    }

    public int GetLength()
    {
      GetBody();
      return body.a();
    }

    public void Append(byte[] data, int length)
    {
      body.v(data, length);
      // Sets state 2 so that the next ParseIfPending decodes these bytes.
      MarkFilled();
    }

    public bool IsNewFormat()
    {
      return newFormat;
    }

    public void SetNewFormat(bool value)
    {
      newFormat = value;
    }

    public int GetTag()
    {
      return tag;
    }

    public bool IsSubpacket()
    {
      return subpacket;
    }

    public bool IsCritical()
    {
      return critical;
    }

    public virtual bool HasPartialLength()
    {
      return false;
    }

    public void Reset()
    {
      body.D();
      ClearState();
      ResetOffset();
    }

    protected internal virtual void OnBodyParsed()
    {
    }

    protected internal virtual void WriteBody(TextBuffer output)
    {
    }

    protected internal void ParseIfPending()
    {
      if (IsParsed())
      {
        // Offset is reset before parsing so it starts at the first body byte; ClearState
        // afterwards prevents a second parse.
        ResetOffset();
        OnBodyParsed();
        ClearState();
      }
    }

    protected internal void BeginBuffering()
    {
      body.D();
      state = 1;
    }

    protected internal void MarkFilled()
    {
      state = 2;
    }

    protected internal void ClearState()
    {
      state = 0;
    }

    protected internal bool IsBuffering()
    {
      return state == 1;
    }

    protected internal bool IsParsed()
    {
      return state == 2;
    }

    protected internal int GetOffset()
    {
      return Offset;
    }

    protected internal void ResetOffset()
    {
      Offset = 0;
    }

    protected internal bool HasMoreData()
    {
      return Offset < body.a();
    }

    protected internal int ReadLengthOctets(int count)
    {
      if (count < 1 || count > 4)
      {
        // Only 1 to 4 octets are accepted, the size of an int.
        throw new PgpException(105, ERR.xQ(105));
      }
      EnsureAvailable(count);
      int value = count == 1 ? body.w()[Offset] & 255 : ERR.c(body.w(), Offset, count);
      Offset += count;
      return value;
    }

    protected internal static void WriteOctets(TextBuffer output, int value, int count)
    {
      if (count < 1 || count > 4)
      {
        throw new PgpException(106, ERR.xQ(106));
      }
      if (count == 1)
      {
        output.s((byte) (value & 255));
      }
      else
      {
        ERR.w(output, value, count);
      }
    }

    protected internal long ReadTimestamp()
    {
      EnsureAvailable(4);
      long seconds = ERR.c(body.w(), Offset, 4);
      Offset += 4;
      // The stored value is in seconds and is returned in milliseconds, so 1000 becomes 1000000.
      return seconds * 1000L;
    }

    protected internal static void WriteTimestamp(TextBuffer output, long milliseconds)
    {
      // Integer division drops sub-second parts, so 1999 ms is written as 1.
      WriteOctets(output, (int) (milliseconds / 1000L), 4);
    }

    protected internal void CopyLengthPrefixed(TextBuffer output)
    {
      EnsureAvailable(1);
      // The length is a single octet, so at most 255 bytes follow it.
      int length = ReadLengthOctets(1);
      EnsureAvailable(length);
      output.e(body.gc(Offset), length);
      Offset += length;
    }

    protected internal static void WriteLengthPrefixed(TextBuffer output, byte[] data)
    {
      if (data == null || data.Length == 0)
      {
        throw new PgpException(106, ERR.xQ(106));
      }
      int length = data.Length;
      WriteOctets(output, length, 1);
      output.e(data, length);
    }

    protected internal void ReadMpi(TextBuffer output)
    {
      CopyMpi(output, true);
    }

    protected internal void CopyMpi(TextBuffer output, bool stripLeadingZeros)
    {
      EnsureAvailable(2);
      // The two-octet header is a bit count and is rounded up to whole bytes; for example, 9 bits
      // gives (9 + 7) / 8 = 2 bytes.
      int length = (ReadLengthOctets(2) + 7) / 8;
      EnsureAvailable(length);
      TextBuffer value = new TextBuffer();
      value.v(body.gc(Offset), length);
      // Leading zero bytes are dropped only from the copy; Offset still advances by the full
      // length.
      while (stripLeadingZeros && value.a() > 0 && value.w()[0] == 0)
      {
        value.gf(1);
      }
      output.e(value.w(), value.a());
      Offset += length;
    }

    protected internal static void WriteMpi(TextBuffer output, byte[] data, int length)
    {
      if (data == null)
      {
        throw new PgpException(106, ERR.xQ(106));
      }
      // Starts at length * 8 and subtracts one for each bit position checked, from the top bit of
      // the first byte, before ERR.PM holds; only this two-octet count is written.
      int bits = length * 8;
      int index = 0;
      int bit = -1;
      while (bit < 0 && index < length)
      {
        for (bit = 7; bit >= 0; bit--)
        {
          if (ERR.PM(data[index], bit))
          {
            break;
          }
          bits--;
        }
        index++;
      }
      WriteOctets(output, bits, 2);
    }

    protected internal static void WriteMpiBytes(TextBuffer output, byte[] data, int length)
    {
      if (data == null)
      {
        throw new PgpException(106, ERR.xQ(106));
      }
      int bits = length * 8;
      int index = 0;
      int bit = -1;
      while (bit < 0 && index < length)
      {
        for (bit = 7; bit >= 0; bit--)
        {
          if (ERR.PM(data[index], bit))
          {
            break;
          }
          bits--;
        }
        index++;
      }
      WriteOctets(output, bits, 2);
      // After the scan, index is one past the byte where it stopped; stepping back makes the value
      // bytes start at that byte.
      index--;
      output.T(ArrayUtilities.Q(data, index, length - index));
    }

    protected internal void CopyBytes(TextBuffer output, int count)
    {
      if (count < 0)
      {
        // A negative count means everything from Offset to body.a().
        count = body.a() - Offset;
      }
      EnsureAvailable(count);
      output.e(body.gc(Offset), count);
      Offset += count;
    }

    protected internal void CopyRawBytes(TextBuffer output, int count)
    {
      if (count < 0)
      {
        count = body.a() - Offset;
      }
      EnsureAvailable(count);
      ERR.f(output, body.w(), Offset, count);
      Offset += count;
    }

    protected internal static void WriteString(TextBuffer output, string text)
    {
      ERR.PP(output, text);
    }

    protected internal void CopyKeyId(TextBuffer output)
    {
      CopyBytes(output, 8);
    }

    protected internal static void WriteKeyId(TextBuffer output, byte[] keyId, int length)
    {
      // A key ID must be exactly 8 bytes.
      if (keyId == null || length != 8)
      {
        throw new PgpException(106, ERR.xQ(106));
      }
      output.e(keyId, length);
    }

    protected internal void ReadSubpacket(S2kSpecifier specifier)
    {
      EnsureAvailable(2);
      // Advances by however many bytes the specifier reports it consumed.
      Offset += specifier.ReadFrom(body.w(), Offset);
    }

    protected internal static void WriteSubpacket(TextBuffer output, S2kSpecifier specifier)
    {
      if (specifier == null)
      {
        throw new PgpException(106, ERR.xQ(106));
      }
      specifier.WriteTo(output);
    }

    protected internal void EnsureAvailable(int count)
    {
      // Every read helper calls this guard before reading.
      if (Offset + count > body.a())
      {
        throw new PgpException(105, ERR.xQ(105));
      }
    }

    public static void WritePackets(TextBuffer output, HeaderCollection packets, bool detailed)
    {
      // A null list writes nothing; detailed selects ToString, which subclasses override, over
      // Describe.
      for (int index = 0; packets != null && index < packets.Count; index++)
      {
        Packet packet = (Packet) packets[index];
        output.w(detailed ? packet.ToString() : packet.Describe());
        output.w("\r\n");
      }
    }

    public static bool IsPartialLengthOctet(byte octet)
    {
      int value = octet & 255;
      // Octets 224 to 254 mark a partial body length.
      return value > 223 && value < 255;
    }

    public static int DecodeBodyLength(byte[] header, bool isNewFormat, bool octetCountOnly)
    {
      int first = header[0] & 255;
      int result;
      if (isNewFormat)
      {
        if (IsPartialLengthOctet(header[0]))
        {
          // A partial octet encodes a power of two, for example 241 gives 1 << (241 & 31) =
          // 131072, with no extra octets.
          result = octetCountOnly ? 0 : 1 << (first & 31);
        }
        else if (first >= 192 && first <= 223)
        {
          // Two-octet form: first 200 and second 10 give ((200 - 192) << 8) + 10 + 192 = 2250.
          result = octetCountOnly ? 1 : ((first - 192) << 8) + (header[1] & 255) + 192;
        }
        else if (first == 255)
        {
          result = octetCountOnly ? 4 : ERR.c(header, 1, 4);
        }
        else
        {
          result = octetCountOnly ? 0 : first;
        }
      }
      else
      {
        // In old format the low two header bits select 1, 2 or 4 length octets for 0, 1 and 2; the
        // value 3 returns -1.
        int lengthType = header[0] & 255 & 3;
        if (lengthType < 3)
        {
          lengthType += lengthType == 2 ? 2 : 1;
          result = octetCountOnly ? lengthType : ERR.c(header, 1, lengthType);
        }
        else
        {
          result = -1;
        }
      }
      return result;
    }

    public static void WriteNewFormatLength(TextBuffer output, int length, bool partial)
    {
      // A partial block uses the fixed octet 241, so the chunk written must be exactly 131072
      // bytes.
      if (partial && length >= 131072)
      {
        output.s(241);
      }
      else if (length > 8383)
      {
        output.s(255);
        ERR.w(output, length, 4);
      }
      else if (length >= 192)
      {
        // Inverse of the two-octet decode: 2250 becomes adjusted 2058, then octets 200 and 10.
        int adjusted = length - 192;
        output.s((byte) ((adjusted >> 8) + 192));
        output.s((byte) (adjusted & 255));
      }
      else
      {
        output.s((byte) (length & 255));
      }
    }

    protected internal static void WriteNamedPackets(string name, HeaderCollection packets, TextBuffer output)
    {
      if (packets != null && packets.Count > 0)
      {
        output.w("\r\n\t");
        output.w(name);
        output.w(": ");
        for (int index = 0; index < packets.Count; index++)
        {
          Packet packet = (Packet) packets[index];
          output.w("\r\n\t\t");
          output.w(packet.ToString());
        }
      }
    }

    public string Describe()
    {
      TextBuffer copy = new TextBuffer();
      // GetLength runs GetBody first, so a pending rebuild shows in the reported length.
      copy.v(GetBody(), GetLength());
      Output.D();
      Output.o(subpacket ? "subpacket type:\t" : "packet tag:\t");
      Output.B(tag);
      Output.w(",\t");
      if (subpacket)
      {
        Output.w("critical:\t");
        Output.w(critical ? "True" : "False");
        Output.w(",\t");
      }
      Output.w(subpacket ? ERR.Rh(tag) : ERR.Ry(tag));
      Output.w(",\tlen: ");
      Output.B(copy.a());
      return Output.e();
    }

    public override string ToString()
    {
      return Describe();
    }

    /// <summary>
    /// Copies everything except the tag; a positive length also sets Offset to that length instead
    /// of the source's.
    /// </summary>
    internal void CopyFromPartial(Packet source, int length)
    {
      if (length > 0)
      {
        body.h(source.body.e(), length);
        Offset = length;
      }
      else
      {
        Offset = source.Offset;
        body.gr(source.body);
      }
      newFormat = source.newFormat;
      state = source.state;
      subpacket = source.subpacket;
      critical = source.critical;
    }

    public void CopyFrom(Packet source)
    {
      body.gr(source.body);
      Output.gr(source.Output);
      newFormat = source.newFormat;
      tag = source.tag;
      state = source.state;
      Offset = source.Offset;
      subpacket = source.subpacket;
      critical = source.critical;
    }
  }
}
