/*
 * Represents a PUBLISH packet. The parsing constructor reads the topic and, when QoS is above 0,
 * the packet id. The building constructor writes them and keeps the payload aside, so Encode can
 * append the property block before it. Properties are parallel name and value lists, with user
 * properties stored under the name "UserProperty" and a combined value. A state code, and the time
 * it was stamped, travel with the packet.
 */
namespace DataProvider {
internal sealed class MqttPacketWithProperties : MqttPacket
{
  private string topic = null;
  private int state = 0;
  private long stateTime = 0L;
  private byte[] payload = ByteConstants.DefaultKey;
  private bool includeProperties = false;
  private StringList propertyNames = new StringList();
  private StringList propertyValues = new StringList();

  public MqttPacketWithProperties(byte[] data) : base(data)
  {
    this.topic = this.ReadString();
    bool flag = this.GetQos() > 0;
    if (flag)
      this.SetPacketId(this.ReadUInt16());
    // Incoming packets start in state 6 for QoS 2 and state 5 otherwise; outgoing packets start at
    // -1.
    this.state = this.GetQos() == 2 ? 6 : 5;
  }

  public MqttPacketWithProperties(
    bool duplicate,
    int qos,
    bool retain,
    string topicName,
    int packetId,
    byte[] data)
    : base(3)
  {
    // The duplicate flag is kept only when QoS is not 0.
    this.SetDuplicate(qos != 0 && duplicate);
    this.SetQos(qos);
    this.SetRetained(retain);
    this.WriteString(topicName);
    bool flag = qos > 0;
    if (flag)
      this.WriteUInt16(packetId);
    this.payload = data;
    this.SetPacketId(packetId);
    this.topic = topicName;
    this.state = -1;
  }

  public string GetIsDirectory() => this.topic;

  /// <summary>
  /// These new members hide the base methods only when called through this type. Code here
  /// therefore uses base. explicitly to reach the read position, varint and length readers.
  /// </summary>
  public new int GetPacketType() => this.state;

  public new bool GetPath() => this.IsDuplicate();

  public new bool ReadVarInt() => this.IsRetained();

  public new long GetRemainingLength() => this.stateTime;

  /// <summary>
  /// Refills names and values from the entries selected by StringHelper.sj against "UserProperty".
  /// A missing part becomes an empty string.
  /// </summary>
  public void SplitUserProperties(StringList names, StringList values)
  {
    names.Clear();
    values.Clear();
    int index = 0;
    while (index < this.propertyNames.Count())
    {
      bool isUserProperty = StringHelper.sj(this.propertyNames.GetItem(index), "UserProperty");
      if (isUserProperty)
      {
        string[] parts = StringHelper.U(this.propertyValues.GetItem(index), ":", true, false);
        string name = parts.Length > 0 ? parts[0] : "";
        names.Add(name);
        string value = parts.Length > 1 ? parts[1] : "";
        values.Add(value);
      }
      ++index;
    }
  }

  public byte[] ReadPayloadBytes()
  {
    // Rewinds to the variable header and subtracts each skipped field from the remaining length.
    // For example, 20 minus topic "a/b" (2 + 3), a packet id (2) and an empty property block (1
    // length byte) leaves 12 payload bytes.
    this.IsEnabled();
    int remaining = base.GetRemainingLength();
    int topicLength = this.ReadUInt16();
    this.ReadBytes(topicLength);
    remaining -= topicLength + 2;
    bool hasPacketId = this.GetQos() > 0;
    if (hasPacketId)
    {
      this.ReadUInt16();
      remaining -= 2;
    }
    bool hasProperties = this.includeProperties;
    if (hasProperties)
    {
      int start = base.GetPath();
      int propertiesLength = base.ReadVarInt();
      this.ReadBytes(propertiesLength);
      // The position difference counts both the varint length bytes and the property bytes
      // themselves.
      remaining -= base.GetPath() - start;
    }
    return this.ReadBytes(remaining);
  }

  public void StampState(int value)
  {
    this.state = value;
    this.stateTime = IoUtil.UtcNowMillis();
  }

  public void SetIncludeProperties(bool value) => this.includeProperties = value;

  public void SetUserProperties(StringList names, StringList values)
  {
    this.propertyNames.Clear();
    this.propertyValues.Clear();
    bool flag1 = names == null || values == null;
    if (flag1)
      return;
    for (int index = 0; index < names.Count(); ++index)
    {
      this.propertyNames.Add(names.GetItem(index));
      this.propertyValues.Add(values.GetItem(index));
    }
  }

  public void ReplaceUserProperties(StringList names, StringList values)
  {
    // Walks backwards so RemoveAt cannot shift entries not yet visited. values needs at least as
    // many items as names.
    for (int index = this.propertyNames.Count() - 1; index >= 0; --index)
    {
      bool flag = StringHelper.sj(this.propertyNames.GetItem(index), "UserProperty");
      if (flag)
      {
        this.propertyNames.RemoveAt(index);
        this.propertyValues.RemoveAt(index);
      }
    }
    for (int index = 0; index < names.Count(); ++index)
    {
      this.propertyNames.Add("UserProperty");
      this.propertyValues.Add(names.GetItem(index) + ":" + values.GetItem(index));
    }
  }

  public override byte[] Encode()
  {
    // Properties and payload are appended only before the first framing, and later calls return
    // the same bytes. The body must be complete before base.Encode fixes the length.
    bool flag1 = base.GetRemainingLength() < 0;
    if (flag1)
    {
      bool flag2 = this.includeProperties;
      if (flag2)
      {
        PacketBuffer properties = new PacketBuffer();
        MqttClient.WriteProperties(properties, this.propertyNames, this.propertyValues);
        this.WriteBytes(properties.ToArray());
      }
      this.WriteBytes(this.payload);
    }
    return base.Encode();
  }
}
}
