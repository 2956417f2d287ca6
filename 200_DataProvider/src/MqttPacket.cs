/*
 * Builds and parses MQTT control packets held in a PacketBuffer. ParsePacket takes one complete
 * packet off the front of a byte stream, reading the remaining-length field to learn its size. The
 * parsing constructor records the header flags and, for acknowledgement types, the packet id.
 * Outgoing packets start from a type and have fields written after byte 0, and Encode inserts
 * their length prefix. Each flag setter rewrites byte 0, so the buffered header always matches the
 * fields.
 */
namespace DataProvider {
internal class MqttPacket : BaseComponent
{
  private PacketBuffer buffer = null;
  private int packetType = 0;
  private int flags = 0;
  /// <summary>
  /// -1 marks an outgoing packet whose length prefix is not written yet; Encode frames the packet
  /// only while this holds.
  /// </summary>
  private int remainingLength = -1;
  private int lengthBytes = 0;
  private int packetId = -1;

  public MqttPacket(byte[] data)
  {
    this.buffer = new PacketBuffer(data);
    this.packetType = (data[0] & 240) >> 4;
    this.flags = data[0] & 15;
    int[] lengthSize = new int[1]{ 0 };
    this.remainingLength = MqttPacket.ParseRemainingLength(data, lengthSize);
    this.lengthBytes = lengthSize[0];
    this.IsEnabled();
    // Types 4, 5, 6, 7, 9 and 11 (PUBACK, PUBREC, PUBREL, PUBCOMP, SUBACK, UNSUBACK in the name
    // table) carry the packet id right after the fixed header. PUBLISH reads its own id in the
    // subclass.
    bool noPacketId = this.packetType != 4 && this.packetType != 5 && this.packetType != 6 && this.packetType != 7 && this.packetType != 9 && this.packetType != 11;
    if (!noPacketId)
    {
      this.packetId = this.ReadUInt16();
      this.IsEnabled();
    }
  }

  public MqttPacket(int type)
  {
    this.packetType = type;
    this.flags = 0;
    this.remainingLength = -1;
    this.lengthBytes = 0;
    this.buffer = new PacketBuffer();
    this.buffer.WriteByteValue((this.packetType << 4 | this.flags) & 255);
  }

  public int GetPacketType() => this.packetType;

  public bool IsDuplicate() => (this.flags & 8) != 0;

  public bool IsRetained() => (this.flags & 1) != 0;

  public int GetQos() => (this.flags & 6) >> 1;

  public int GetRemainingLength() => this.remainingLength;

  public int GetPacketId() => this.packetId;

  public void SetDuplicate(bool value)
  {
    // Mask -9 clears only bit 3, the duplicate flag. In the same way, -2 in SetRetained clears the
    // retain bit and -7 in SetQos clears the two QoS bits.
    if (value)
      this.flags |= 8;
    else
      this.flags &= -9;
    this.buffer.SetByteAt(0, (byte) ((this.packetType << 4 | this.flags) & 255));
  }

  public void SetRetained(bool value)
  {
    if (value)
      this.flags |= 1;
    else
      this.flags &= -2;
    this.buffer.SetByteAt(0, (byte) ((this.packetType << 4 | this.flags) & 255));
  }

  public void SetQos(int qos)
  {
    this.flags &= -7;
    // For example, QoS 2 sets value 4 in the flags and QoS 0 leaves both bits clear.
    if (qos > 0)
      this.flags |= qos << 1;
    this.buffer.SetByteAt(0, (byte) ((this.packetType << 4 | this.flags) & 255));
  }

  public void SetPacketId(int id) => this.packetId = id;

  public void WriteBytes(byte[] data) => this.buffer.Append(data);

  public void WriteString(string value)
  {
    byte[] bytes = StringHelper.wC(value);
    this.buffer.WriteUInt16(bytes.Length);
    this.buffer.Append(bytes);
  }

  public void WriteByte(int value) => this.buffer.WriteByteValue(value);

  public void WriteUInt16(int value) => this.buffer.WriteUInt16(value);

  public virtual byte[] Encode()
  {
    bool flag = this.remainingLength < 0;
    if (flag)
      this.BuildHeader();
    return this.buffer.ToArray();
  }

  /// <summary>
  /// Moves the read position just past the type byte and the remaining-length bytes, which is where
  /// the variable header starts.
  /// </summary>
  public void IsEnabled() => this.buffer.SetPosition(this.lengthBytes + 1);

  public byte ReadByte() => this.buffer.ReadByte();

  public string ReadString()
  {
    int length = this.buffer.ReadInt16() & 65535;
    byte[] bytes = this.ReadBytes(length);
    return StringHelper.rO(bytes);
  }

  public int ReadUInt16() => this.buffer.ReadInt16() & 65535;

  public byte[] ReadBytes(int count)
  {
    // Rejects a negative count, or one that would read past 1 + lengthBytes + remainingLength, the
    // packet end. Outgoing packets, whose remainingLength is -1, skip the end check.
    bool outOfRange = count < 0 || (this.remainingLength >= 0 && (long) this.buffer.readPosition + count > (long) this.lengthBytes + 1L + this.remainingLength);
    if (outOfRange)
      throw new System.IO.InvalidDataException("Malformed packet: field length exceeds packet size.");
    return this.buffer.ReadBytes(count);
  }

  public int GetPath() => this.buffer.readPosition;

  public int ReadVarInt() => MqttPacket.DecodeVarInt(this.buffer, null);

  public static int DecodeVarInt(PacketBuffer source, int[] size)
  {
    int value = 0;
    int count = 0;
    int multiplier = 1;
    bool flag;
    do
    {
      // Throws once four bytes have been read and the fourth still signals continuation. For
      // example, 0xC1 0x02 decodes as 65 + 2*128 = 321 in two bytes.
      if (count >= 4)
        throw new System.IO.InvalidDataException("Malformed packet: variable length integer is too long.");
      byte digit = source.ReadByte();
      ++count;
      value += (digit & 127) * multiplier;
      multiplier *= 128;
      flag = (digit & 128) != 0;
    }
    while (flag);
    flag = size != null;
    if (flag)
      size[0] = count;
    return value;
  }

  public static string GetPacketTypeName(int type)
  {
    string s;
    // Index 0 of the table is never reached, because values below 1 or above 14 return UNKNOWN.
    bool flag = type < 1 || type > 14;
    if (flag)
    {
      s = "UNKNOWN";
    }
    else
    {
      string[] strArray = new string[15]
      {
        "",
        "CONNECT",
        "CONNACK",
        "PUBLISH",
        "PUBACK",
        "PUBREC",
        "PUBREL",
        "PUBCOMP",
        "SUBSCRIBE",
        "SUBACK",
        "UNSUBSCRIBE",
        "UNSUBACK",
        "PINGREQ",
        "PINGRESP",
        "DISCONNECT"
      };
      s = strArray[type];
    }
    return s;
  }

  public static MqttPacket ParsePacket(ByteBuffer source)
  {
    // Returns null and leaves the source untouched until a whole packet is buffered: fewer than 2
    // bytes, an unfinished length field, or a total beyond the buffered bytes.
    bool flag = source.Length() < 2;
    MqttPacket packet;
    if (flag)
    {
      packet = null;
    }
    else
    {
      // Five bytes cover the type byte plus a four-byte length, so a length still continuing past
      // them reads as incomplete.
      byte[] header = source.Length() > 5 ? source.Slice(0, 5) : source.ToArray();
      int[] lengthSize = new int[1]{ 0 };
      int length = MqttPacket.ParseRemainingLength(header, lengthSize);
      flag = length == -1;
      if (flag)
      {
        packet = null;
      }
      else
      {
        // For example, a header of 0x30 0xC1 0x02 gives a length of 321 in 2 bytes, so total = 1 +
        // 2 + 321 = 324.
        int total = 1 + lengthSize[0] + length;
        flag = total > source.Length();
        if (flag)
        {
          packet = null;
        }
        else
        {
          int type = header[0] >> 4;
          MqttPacket parsed;
          flag = type != 3;
          if (flag)
            parsed = new MqttPacket(source.Slice(0, total));
          else
            parsed = new MqttPacketWithProperties(source.Slice(0, total));
          // The consumed bytes are removed so that the next call starts at the following packet.
          source.RemoveRange(0, total);
          packet = parsed;
        }
      }
    }
    return packet;
  }

  private static int ParseRemainingLength(byte[] data, int[] size)
  {
    int value = 0;
    int multiplier = 1;
    int index = 1;
    bool flag;
    do
    {
      flag = index >= data.Length;
      if (flag)
        return -1;
      byte digit = data[index];
      ++index;
      value += (digit & 127) * multiplier;
      multiplier *= 128;
      flag = (digit & 128) != 0;
    }
    while (flag);
    flag = size != null;
    if (flag)
      size[0] = index - 1;
    return value;
  }

  protected internal void BuildHeader()
  {
    // Everything after byte 0 counts as the remaining length. The body is copied out before Reset
    // so it can be appended behind the new length bytes; for example, 321 is written as 0xC1 0x02.
    this.remainingLength = this.buffer.GetLength() - 1;
    byte header = this.buffer.GetByteAt(0);
    byte[] body = this.buffer.GetSegment(1, this.remainingLength);
    this.lengthBytes = 0;
    long remaining = this.remainingLength;
    byte[] encoded = new byte[4];
    do
    {
      byte digit = (byte) (remaining % 128L);
      remaining /= 128L;
      if (remaining > 0L)
        digit |= (byte) 128;
      encoded[this.lengthBytes++] = digit;
    }
    while (remaining > 0L && this.lengthBytes < 4);
    this.buffer.Reset();
    this.buffer.WriteByte(header);
    this.buffer.AppendRange(encoded, 0, this.lengthBytes);
    this.buffer.Append(body);
  }
}
}
