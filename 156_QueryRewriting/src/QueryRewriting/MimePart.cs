/*
 * Holds one message as separate sections (delivery policy, properties, annotations, body and
 * others) and exposes their fields through getters and setters. Setters reject edits when
 * direction is 1 or 2 and create a missing section on first use. The body's type is valueKind, 0
 * to 20: FormatValue turns the body into text and SetValueFromText builds it from text.
 * ParseBinaryParts joins the received child chunks and splits them into sections by descriptor
 * code. GetPayload serializes the sections once and caches them, and ReadPayload hands the bytes
 * out in chunks.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;

namespace QueryRewriting {
internal sealed class MimePart : Asn1Base
{
  private String rawText;

  /// <summary>
  /// Getters read a section field and fall back when the section is null: 0 or "" for most, -1 for
  /// GetStartOffset, 4 for GetPreferredWidth, false for the flags.
  /// </summary>
  public long GetContentLength()
  {
    long result = (properties == null) ? 0 : properties.AbsoluteExpiryTime();
    return result;
  }

  public String GetAddress()
  {
    String result = (properties == null) ? "" : properties.CorrelationId();
    return result;
  }

  public String GetContentType()
  {
    String result = (properties == null) ? "" : properties.ReplyTo();
    return result;
  }

  public String GetLocation()
  {
    String result = (properties == null) ? "" : properties.Subject();
    return result;
  }

  public long GetLineCount()
  {
    long result = (properties == null) ? 0 : properties.CreationTime();
    return result;
  }

  public String GetBoundary()
  {
    String result = (properties == null) ? "" : properties.GroupId();
    return result;
  }

  public String GetRawText()
  {
    String result = rawText;
    return result;
  }

  public String GetDecodedText()
  {
    String result = (properties == null) ? "" : properties.Content(IsPlainMode());
    return result;
  }

  public String GetContentId()
  {
    String result = (properties == null) ? "" : properties.To();
    return result;
  }

  public bool HasDataValue()
  {
    bool result = (deliveryPolicy != null) && (deliveryPolicy.Durable());
    return result;
  }

  public bool IsFlagged()
  {
    bool result = (deliveryPolicy != null) && (deliveryPolicy.FirstAcquirer());
    return result;
  }

  public long GetTotalLength()
  {
    long result = (properties == null) ? 0 : properties.GroupSequence();
    return result;
  }

  public long GetStartOffset()
  {
    long result = (deliveryPolicy == null) ? -1 : deliveryPolicy.TimeToLive();
    return result;
  }

  public String GetMessageId()
  {
    String result = (properties == null) ? "" : properties.ReplyToGroupId();
    return result;
  }

  public String GetSubject()
  {
    String result = (properties == null) ? "" : properties.UserId();
    return result;
  }

  public String GetReferences()
  {
    String result = (properties == null) ? "" : properties.MessageId();
    return result;
  }

  public String GetComment()
  {
    String result = (properties == null) ? "" : properties.ContentType();
    return result;
  }

  public long GetPartSize()
  {
    long result = (this.deliveryPolicy == null) ? 0 : this.deliveryPolicy.AbsoluteExpiry();
    return result;
  }

  public int GetPreferredWidth()
  {
    int result = (deliveryPolicy == null) ? 4 : deliveryPolicy.Priority();
    return result;
  }

  public bool IsEditable()
  {
    bool result = editable;
    return result;
  }

  /// <summary>
  /// Setters do not always write the field their same-named getter reads. SetStartOffset feeds
  /// GetContentLength, SetSubject feeds GetContentType, SetComment feeds GetBoundary, SetReferences
  /// feeds GetComment, SetTitle feeds GetSubject, SetDescription feeds GetReferences,
  /// SetContentType feeds GetDecodedText, SetDataLength feeds GetTotalLength, SetTotalLength feeds
  /// GetPartSize, SetFlagged feeds HasDataValue, SetHasBody feeds IsFlagged, SetOffset feeds
  /// GetStartOffset and SetReadWidth feeds GetPreferredWidth.
  /// </summary>
  public void SetStartOffset(long value)
  {
    EnsureEditable();

    if (properties == null)
      properties = new MessageProperties();

    properties.SetAbsoluteExpiryTime(value);
  }

  public void SetAddress(String value)
  {
    EnsureEditable();

    if (properties == null)
      properties = new MessageProperties();

    properties.SetCorrelationId(value);
  }

  public void SetSubject(String value)
  {
    EnsureEditable();

    if (properties == null)
      properties = new MessageProperties();

    properties.SetReplyTo(value);
  }

  public void SetLocation(String value)
  {
    EnsureEditable();

    if (properties == null)
      properties = new MessageProperties();

    properties.SetSubject(value);
  }

  public void SetLineCount(long value)
  {
    EnsureEditable();

    if (properties == null)
      properties = new MessageProperties();

    properties.SetCreationTime(value);
  }

  public void SetComment(String value)
  {
    EnsureEditable();

    if (properties == null)
      properties = new MessageProperties();

    properties.SetGroupId(value);
  }

  public void SetReferences(String value)
  {
    EnsureEditable();

    if (properties == null)
      properties = new MessageProperties();

    properties.SetContentType(value);
  }

  public void SetContentId(String value)
  {
    EnsureEditable();

    if (properties == null)
      properties = new MessageProperties();

    properties.SetTo(value);
  }

  public void SetMessageId(String value)
  {
    EnsureEditable();

    if (properties == null)
      properties = new MessageProperties();

    properties.SetReplyToGroupId(value);
  }

  public void SetTitle(String value)
  {
    EnsureEditable();

    if (properties == null)
      properties = new MessageProperties();

    properties.SetUserId(value);
  }

  public void SetDescription(String value)
  {
    EnsureEditable();

    if (properties == null)
      properties = new MessageProperties();

    properties.SetMessageId(value);
  }

  public void SetContentType(String value)
  {
    EnsureEditable();

    if (properties == null)
      properties = new MessageProperties();

    properties.SetContent(value);
  }

  public void SetDataLength(long value)
  {
    EnsureEditable();

    if (properties == null)
      properties = new MessageProperties();

    properties.SetGroupSequence(value);
  }

  public void SetTotalLength(long value)
  {
    EnsureEditable();

    if (this.deliveryPolicy == null)
      this.deliveryPolicy = new DeliveryPolicy();

    this.deliveryPolicy.SetAbsoluteExpiry(value);
  }

  public void SetFlagged(bool value)
  {
    EnsureEditable();

    if (this.deliveryPolicy == null)
      this.deliveryPolicy = new DeliveryPolicy();

    this.deliveryPolicy.SetDurableFlag(value);
  }

  public void SetHasBody(bool value)
  {
    EnsureEditable();

    if (this.deliveryPolicy == null)
      this.deliveryPolicy = new DeliveryPolicy();

    this.deliveryPolicy.SetFirstAcquirer(value);
  }

  public void SetOffset(long value)
  {
    EnsureEditable();

    if (this.deliveryPolicy == null)
      this.deliveryPolicy = new DeliveryPolicy();

    this.deliveryPolicy.SetTimeToLiveValue(value);
  }

  public void SetReadWidth(int value)
  {
    EnsureEditable();

    if (this.deliveryPolicy == null)
      this.deliveryPolicy = new DeliveryPolicy();

    this.deliveryPolicy.SetPriorityValue(value);
  }

  public void SetEditable(bool value)
  {
    editable = value;
  }

  /// <summary>
  /// A direction of 1 or 2 makes every setter that calls EnsureEditable throw 605; 0, the Reset
  /// value, allows edits.
  /// </summary>
  public void SetDirection(int value)
  {
    direction = value;
  }

  /// <summary>
  /// An encoding label is chosen only when options exist and options.BU() is true; otherwise the
  /// label stays empty and the last branch's Ux conversion is used.
  /// </summary>
  private String DecodeText(Byte[] data)
  {
    String encoding = "";

    if (options != null && options.BU())
    {
      bool charsetFound = false;

      if (!StringHelper2.Ha(GetContentType()))
      {
        // GetContentType reads the properties' ReplyTo field. Example: "Text/Plain; Charset=UTF-8"
        // lowercases to a string holding "charset" and "utf-8", which gives "utf8".
        String contentType = GetContentType().ToLower(CultureInfo.InvariantCulture);

        if (contentType.Contains("charset"))
        {
          charsetFound = true;

          if (contentType.Contains("utf-8"))
          {
            encoding = "utf8";
          }
          else if (contentType.Contains("iso-8859"))
          {
            encoding = "8bit";
          }
          else
            options.s(202, "Unsupported charset in the Content-Type: " + GetContentType());
        }
      }


      // Only when no charset was named does the default label from options.BJ() apply.
      if (charsetFound != true)
        encoding = options.BJ().ToLower(CultureInfo.InvariantCulture);
    }

    String text;

    if (StringHelper2.GM("utf8", encoding))
      text = StringHelper2.aH(data);
    else if (StringHelper2.GM("8bit", encoding))
      text = StringHelper2.aU(data);
    else
      text = StringHelper2.Ux(data);

    return text;
  }

  /// <summary>
  /// Returns "" when there is no body. Kinds 16 and 20 both decode bytes through DecodeText, and
  /// kind 19 goes through GetDescriptorText. SetValueKind keeps valueKind within 0 to 20, so the
  /// default branch is reached only if the field is set some other way.
  /// </summary>
  public String FormatValue()
  {
    String result;

    if (body == null)
      result = "";
    else
      switch (valueKind)
      {
        case 0: result= "";

                break;

        case 1: result= body.V() ? "true" : "false";

                break;

        case 2: result= "" + body.R();

                break;

        case 3: result= "" + body.fG();

                break;

        case 4: result= "" + body.ft();

                break;

        // The ulong cast prints the stored bits as unsigned, e.g. -1 prints as
        // 18446744073709551615.
        case 5: result= "" + ((ulong)body.fJ());

                break;

        case 6: result= "" + body.fW();

                break;

        case 7: result= "" + body.fU();

                break;

        case 8: result= "" + body.fk();

                break;

        case 9: result= "" + body.fH();

                break;

        case 10: result= "" + body.fR();

                break;

        case 11: result= "" + body.fI();

                break;

        case 12: result= StringHelper2.Ux(body.cG());

                break;

        case 13: result= "" + body.cf();

                break;

        case 14: result= "" + body.cW();

                break;

        case 15: result= body.cc();

                break;

        case 16: result= DecodeText(body.cs());

                break;

        case 17: result= body.cM();

                break;

        case 18: result= body.cP();

                break;

        case 19: result= GetDescriptorText();

                break;

        case 20: result= DecodeText(body.cs());

                break;

        default: throw new PgpException(202, "Invalid value type.");
      }

    return result;
  }

  /// <summary>
  /// Replaces the body with a value built from text for the current valueKind, passing it through
  /// WrapAsValue except for kinds 19 and 20. The integer kinds mask StringHelper2.UT's result to
  /// their width, e.g. a result of 300 for kind 2 stores 300 &amp; 255 = 44.
  /// </summary>
  public void SetValueFromText(String text)
  {
    EnsureEditable();

    switch (valueKind)
    {
      case 0: body = WrapAsValue(EncodedValue.cU());

              break;

      case 1: body = WrapAsValue(EncodedValue.F(ParseBool(text)));

              break;

      case 2: body = WrapAsValue(EncodedValue.O((int)(StringHelper2.UT(text) & 255L)));

              break;

      case 3: body = WrapAsValue(EncodedValue.X((int)(StringHelper2.UT(text) & 65535L)));

              break;

      case 4: body = WrapAsValue(EncodedValue.S(StringHelper2.UT(text) & 4294967295L));

              break;

      case 5: body = WrapAsValue(EncodedValue.D(ParseUnsignedLong(text)));

              break;

      case 6: body = WrapAsValue(EncodedValue.b((byte)(StringHelper2.UT(text) & 255L)));

              break;

      case 7: body = WrapAsValue(EncodedValue.m((short)(StringHelper2.UT(text) & 65535L)));

              break;

      case 8: body = WrapAsValue(EncodedValue.Y((int)(StringHelper2.UT(text) & 4294967295L)));

              break;

      case 9: body = WrapAsValue(EncodedValue.Z(StringHelper2.UT(text)));

              break;

      case 10: body = WrapAsValue(EncodedValue.kT(ParseFloat(text)));

              break;

      case 11: body = WrapAsValue(EncodedValue.kk(ParseDouble(text)));

              break;

      case 12: body = WrapAsValue(EncodedValue.ki(StringHelper2.Us(text)));

              break;

      // Only the first character is kept; an empty string throws IndexOutOfRangeException.
      case 13: body = WrapAsValue(EncodedValue.kN(text[0]));

              break;

      case 14: body = WrapAsValue(EncodedValue.kW(StringHelper2.UT(text)));

              break;

      case 15: body = WrapAsValue(EncodedValue.kv(text));

              break;

      case 16: body = WrapAsValue(EncodedValue.kL(StringHelper2.Us(text)));

              break;

      case 17: body = WrapAsValue(EncodedValue.kc(text));

              break;

      case 18: body = WrapAsValue(EncodedValue.kj(text));

              break;

      case 19: SetRawValue(text);

              break;

      // textEncoding picks the byte conversion: 0 uses Us, anything else uses aY.
      case 20: Byte[] data = (textEncoding == 0) ? StringHelper2.Us(text) : StringHelper2.aY(text);
               body = WrapAsBinary(data);

              break;

      default: throw new PgpException(202, "Invalid value type.");
    }
  }

  public int GetValueKind()
  {
    int result = valueKind;
    return result;
  }

  /// <summary>
  /// Rejects values outside 0 to 20 with code 202; the existing body is not converted.
  /// </summary>
  public void SetValueKind(int value)
  {
    if ((value < 0) || (value > 20))
      throw new PgpException(202, "Invalid value type.");

    valueKind = value;
  }

  /// <summary>
  /// Needs a non-null body, because kS is called on it directly.
  /// </summary>
  public String GetDescriptorText()
  {
    String result = StripDescriptor(body.kS(IsPlainMode()));
    return result;
  }

  /// <summary>
  /// Replaces the body with a fresh value loaded from the JSON that WrapJsonValue produces, which
  /// always carries a descriptor.
  /// </summary>
  public void SetRawValue(String value)
  {
    body = new EncodedValue();
    value = WrapJsonValue(value);
    body.kD(value);
  }

  /// <summary>
  /// payload caches GetPayload's bytes; readOffset counts the bytes ReadPayload has already handed
  /// out.
  /// </summary>
  private Byte[] payload = null;
  private int readOffset = 0;

  private MimeOptions options = null;
  private MessageStore store = null;
  private LinkState link = null;
  private int partIndex = 0;
  /// <summary>
  /// Received EncodedPart chunks in arrival order; ParseBinaryParts joins them before splitting
  /// them into sections.
  /// </summary>
  private ObjectList2 children = new ObjectList2();
  private DeliveryPolicy deliveryPolicy = null;
  private EncodedValue deliveryAnnotations = null;
  private EncodedValue messageAnnotations = null;
  private MessageProperties properties = null;
  private MessageAnnotations annotations = null;
  private EncodedValue body = null;
  private EncodedValue footer = null;
  private bool complete = false;
  private long sequence = 0;
  /// <summary>
  /// Selects the conversion in FormatValue and SetValueFromText; ParseBinaryParts sets it from the
  /// body through GetKindFromValue.
  /// </summary>
  private int valueKind = 0;
  private bool editable = true;
  private int textEncoding = 0;
  private int direction = 0;

  public MimePart()
  {
    Reset();
  }

  public MessageStore GetStore()
  {
    MessageStore result = store;
    return result;
  }

  public LinkState GetLink()
  {
    LinkState result = link;
    return result;
  }

  public void SetOptions(MimeOptions value)
  {
    options = value;
  }

  public void SetStore(MessageStore value)
  {
    store = value;
  }

  public void SetLink(LinkState value)
  {
    link = value;
  }

  public void SetPartIndex(int value)
  {
    partIndex = value;
  }

  public EncodedPart GetChild(int index)
  {
    EncodedPart result = (EncodedPart)(children[index]);
    return result;
  }

  public void AddChild(EncodedPart value)
  {
    children.Add(value);
  }

  public int GetChildCount()
  {
    int count = children.Count;
    return count;
  }

  public void SetIsComplete(bool value)
  {
    complete = value;
  }

  public bool IsComplete()
  {
    bool result = complete;
    return result;
  }

  public long GetSequence()
  {
    long result = sequence;
    return result;
  }

  public void SetSequence(long value)
  {
    sequence = value;
  }

  public bool IsPlainMode()
  {
    bool result = (options == null ? true : options.BF());
    return result;
  }

  /// <summary>
  /// For each section the other part has, a new section object is created and given the other's
  /// through kh, and the body through cd. A section the other part lacks leaves this part's own
  /// unchanged. The children list is shared by reference. deliveryAnnotations, messageAnnotations,
  /// footer, payload, readOffset, direction and textEncoding are not copied.
  /// </summary>
  public void CopyFrom(MimePart other)
  {
    rawText = other.rawText;

    if (other.deliveryPolicy != null)
    {
      this.deliveryPolicy = new DeliveryPolicy();
      this.deliveryPolicy.kh(other.deliveryPolicy);
    }

    if (other.properties != null)
    {
      properties = new MessageProperties();
      properties.kh(other.properties);
    }

    if (other.annotations != null)
    {
      annotations = new MessageAnnotations();
      annotations.kh(other.annotations);
    }

    if (other.body != null)
      body = other.body.cd();

    editable = other.editable;
    options = other.options;
    store = other.store;
    link = other.link;
    partIndex = other.partIndex;
    children = other.children;
    complete = other.complete;
    sequence = other.sequence;
    valueKind = other.valueKind;
    editable = other.editable;
  }

  /// <summary>
  /// Gives children a new list, so a list shared through an earlier CopyFrom is not cleared.
  /// Clearing payload lets the next GetPayload rebuild it.
  /// </summary>
  public void Reset()
  {
    deliveryPolicy = null;
    deliveryAnnotations = null;
    messageAnnotations = null;
    properties = null;
    annotations = null;
    body = null;
    footer = null;
    rawText = "";
    payload = null;
    readOffset = 0;
    store = null;
    link = null;
    partIndex = 0;
    children = new ObjectList2();
    complete = false;
    sequence = 0;
    valueKind = 0;
    editable = true;
    direction = 0;
    options = null;
  }

  /// <summary>
  /// Writes sections in this order: delivery policy, properties, annotations, body.
  /// deliveryAnnotations, messageAnnotations and footer are not written.
  /// </summary>
  private Byte[] BuildPayload()
  {
    BitBuffer buffer = new BitBuffer();

    if (deliveryPolicy != null)
      buffer.b(deliveryPolicy.dyQ());

    if (properties != null)
    {
      // Unless the body is binary (kind 20), ReplyTo and CorrelationId are nulled on the
      // properties object itself, so GetContentType and GetAddress see the cleared values from
      // then on.
      if (valueKind != 20)
      {
        properties.SetReplyTo(null);
        properties.SetCorrelationId(null);
      }

      buffer.b(properties.dyQ());
    }

    if (annotations != null)
      buffer.b(annotations.dyQ());

    if (body != null)
      buffer.b(body.dyQ());

    Byte[] result = buffer.J();
    return result;
  }

  public int GetReadOffset()
  {
    int result = readOffset;
    return result;
  }

  /// <summary>
  /// Built on the first call and cached; later edits do not change the returned bytes until Reset
  /// clears the cache.
  /// </summary>
  public Byte[] GetPayload()
  {
    if (payload == null)
      payload = BuildPayload();

    return payload;
  }

  public long GetPayloadLength()
  {
    long result = GetPayload().Length;
    return result;
  }

  public long GetRemainingBytes()
  {
    long result = GetPayloadLength() - readOffset;
    return result;
  }

  /// <summary>
  /// Copies up to maxCount bytes from readOffset into the start of buffer and returns the count, or
  /// -1 when nothing is left. A 10-byte payload read with maxCount 4 returns 4, 4, 2, then -1.
  /// GetRemainingBytes runs before ArrayUtil.U and fills payload through GetPayload.
  /// </summary>
  public int ReadPayload(Byte[] buffer, int maxCount)
  {
    int result;

    if (GetRemainingBytes() <= 0)
      result = -1;
    else
    {
      int count = (int)((GetRemainingBytes() > maxCount) ? maxCount : GetRemainingBytes());

      ArrayUtil.U(payload, readOffset, buffer, 0, count);
      readOffset += count;

      result = count;
    }

    return result;
  }

  /// <summary>
  /// Sections are read from the joined buffer while buffer.F() is positive, and each one is
  /// dispatched on its descriptor code. A later section with the same code replaces the earlier
  /// one, and an unknown code throws 601.
  /// </summary>
  public void ParseBinaryParts()
  {
    BitBuffer buffer = new BitBuffer();

    for (int index = 0; (index < GetChildCount()); index++)
      buffer.b(GetChild(index).J());

    buffer.N();

    while (buffer.F() > 0)
    {
      EncodedValue section = new EncodedValue();
      section.km(buffer);

      long code = section.A().fJ();

      if (code == 112L)
      {
        deliveryPolicy = new DeliveryPolicy();
        deliveryPolicy.kh(section);
      }
      else if (code == 113L)
        deliveryAnnotations = section;
      else if (code == 114L)
        messageAnnotations = section;
      else if (code == 115L)
      {
        properties = new MessageProperties();
        properties.kh(section);
      }
      else if (code == 116L)
      {
        annotations = new MessageAnnotations();
        annotations.kh(section);
      }
      else if ((code == 119L) || (code == 117L) || (code == 118L))
      {
        body = section;
        // The body keeps the section as received; its kind is worked out from the section, not
        // taken from any earlier SetValueKind.
        valueKind = GetKindFromValue(section);
      }
      else if (code == 120L)
        footer = section;
      else
        throw new PgpException (601, "Malformed data.");
    }
  }

  /// <summary>
  /// The annotation items alternate key and value, so the array keeps that layout: keys at even
  /// indexes and value texts at odd ones. A null value becomes "(null)", typed numbers and flags
  /// are turned into strings, and anything else goes through cM. If cM throws a PgpException, the
  /// exception's I() text is stored as the value.
  /// </summary>
  public String[] GetFieldPairs()
  {
    String[] pairs;

    if (annotations == null)
      pairs = new String[0];
    else
    {
      pairs = new String[annotations.J()];

      for (int index = 0; (index < annotations.J()); index = index + 2)
      {
        pairs[index] = annotations.k(index).cM();

        EncodedValue item = annotations.k(index + 1);

        if (item.Y())
          pairs[index + 1] = "(null)";
        else if (item.k())
          pairs[index + 1] = "" + item.V();
        else if (item.H())
          pairs[index + 1] = "" + item.R();
        else if (item.I())
          pairs[index + 1] = "" + item.fG();
        else if (item.fc())
          pairs[index + 1] = "" + item.ft();
        else if (item.fN())
          pairs[index + 1] = "" + item.fJ();
        else if (item.fE())
          pairs[index + 1] = "" + item.fW();
        else if (item.fA())
          pairs[index + 1] = "" + item.fU();
        else if (item.fY())
          pairs[index + 1] = "" + item.fk();
        else if (item.fV())
          pairs[index + 1] = "" + item.fH();
        else if (item.cQ())
          pairs[index + 1] = "" + item.cW();
        else
        {
          try
          {
            pairs[index + 1] = annotations.k(index + 1).cM();
          }
          catch (PgpException ex)
          {
            pairs[index + 1] = ex.I();
          }
        }
      }
    }

    return pairs;
  }

  /// <summary>
  /// A null or empty array removes the annotations. Otherwise entries are taken two at a time as
  /// key and value, so the length must be even.
  /// </summary>
  public void SetFieldPairs(String[] pairs)
  {
    if ((pairs == null) || (pairs.Length == 0))
      annotations = null;
    else
    {
      annotations = new MessageAnnotations();

      for (int index = 0; (index < pairs.Length); index = index + 2)
        annotations.SetAnnotation(pairs[index], pairs[index + 1]);
    }
  }

  /// <summary>
  /// Each piece StringHelper2.I returns for the CRLF separator becomes one pair. The line's first
  /// "=" piece is the key, and the second is the value, or "" when the line yields one piece. The
  /// pieces "a=1" and "b" give ["a", "1", "b", ""].
  /// </summary>
  public void SetFieldsFromText(String text)
  {
    String[] lines = StringHelper2.I(text, "\r\n", true, false);

    String[] pairs = new String[lines.Length * 2];

    for (int index = 0; (index < lines.Length); index++)
    {
      String[] parts = StringHelper2.I(lines[index], "=", true, false);

      pairs[2 * index] = parts[0];
      pairs[2 * index + 1] = (parts.Length == 1) ? "" : parts[1];
    }

    SetFieldPairs(pairs);
  }

  /// <summary>
  /// When the JSON has both a descriptor and a type, only the value text is returned. With a
  /// descriptor but no type, the descriptor text and its following comma are cut out of the
  /// original string. JSON without a descriptor is returned unchanged.
  /// </summary>
  private String StripDescriptor(String json)
  {
    JsonDocument document = new JsonDocument (null, new object());
    document.D(true);
    document.I(json);
    document.Tm();

    String result;

    if (document.MU("/json/descriptor"))
    {
      if (document.MU("/json/type"))
      {
        document.O("/json/value");
        result = document.Tq();
      }
      else
      {
        document.O("/json/descriptor");

        String descriptor = document.TE();
        // Ordinal search for the first place the descriptor text is followed by a comma; the + 1
        // below skips that comma.
        int position= json.IndexOf(descriptor+",", System.StringComparison.Ordinal);

        result = StringHelper2.Cg(json, 0, position) + StringHelper2.Gb(json, position + descriptor.Length + 1);
      }
    }
    else
      result = json;

    return result;
  }

  /// <summary>
  /// Builds a new JSON object holding a descriptor plus type and value. Input that already has
  /// json/type keeps its type and value, with descriptor 118 for "list", 117 for "binary" and 119
  /// otherwise. A bare null, boolean or string gets descriptor 119 and a type name. Any other kind
  /// of bare JSON throws 202.
  /// </summary>
  private String WrapJsonValue(String json)
  {
    JsonDocument source = new JsonDocument (null, new object());
    source.dji("ShowXTextForComplexElement=true");
    source.D(true);
    source.I(json);
    source.Tm();

    JsonDocument target = new JsonDocument (null, new object());
    target.Tb();

    if (source.MY("json/type"))
    {
      String type = source.Tq();

      if (type.Equals("list"))
        WriteDescriptor(target, 118L);
      else if (type.Equals("binary"))
        WriteDescriptor(target, 117L);
      else
        WriteDescriptor(target, 119L);

      target.I("type", type, 2);
      source.O("/json/value");
      target.I("value", source.Tq(), 6);
    }
    else
    {
      WriteDescriptor(target, 119L);

      source.O("/");

      int kind = source.G();

      if (kind == 5)
        WriteTypedValue(target, "null", "null", 5);
      else if (kind == 4)
        WriteTypedValue(target, "boolean", json, 4);
      else if (kind == 2)
        WriteTypedValue(target, "string", json, 6);
      else
        throw new PgpException (202, "Invalid JSON.");
    }

    target.TD();

    String result = target.k();
    return result;
  }

  /// <summary>
  /// Writes a nested object whose type is "ulong" and whose value is the code, stored under
  /// "descriptor".
  /// </summary>
  private void WriteDescriptor(JsonDocument document, long code)
  {
    JsonDocument descriptor = new JsonDocument (null, new object());
    descriptor.Tb();
    descriptor.I("type", "ulong", 2);
    descriptor.I("value", "" + code, 3);
    descriptor.TD();

    document.I("descriptor", descriptor.k(), 6);
  }

  private void WriteTypedValue(JsonDocument document, String type, String value, int kind)
  {
    document.I("type", type, 2);
    document.I("value", value, kind);
  }

  private void EnsureEditable()
  {
    if (direction == 1)
      throw new PgpException (605, "Outgoing messages cannot be edited.");

    if (direction == 2)
      throw new PgpException (605, "Incoming messages cannot be edited.");
  }

  /// <summary>
  /// Wraps the value under descriptor 119, carrying the inner value's E() and W() into the new
  /// value.
  /// </summary>
  private EncodedValue WrapAsValue(EncodedValue value)
  {
    EncodedValue wrapped = new EncodedValue();
    wrapped.W(EncodedValue.D(119L));
    wrapped.c(value.E());
    wrapped.p(value.W());
    EncodedValue result = wrapped;
    return result;
  }

  /// <summary>
  /// Binary bodies use descriptor 117, which GetKindFromValue maps back to kind 20.
  /// </summary>
  private EncodedValue WrapAsBinary(Byte[] data)
  {
    EncodedValue wrapped = EncodedValue.kL(data);
    wrapped.W(EncodedValue.D(117L));
    EncodedValue result = wrapped;
    return result;
  }

  /// <summary>
  /// Single.Parse and Double.Parse use the current culture and throw FormatException on text they
  /// cannot read.
  /// </summary>
  private float ParseFloat(String text)
  {
    float result = Single.Parse(text);
    return result;
  }

  private double ParseDouble(String text)
  {
    double result = Double.Parse(text);
    return result;
  }

  /// <summary>
  /// Boolean.Parse accepts "true" or "false" in any letter case, trimmed, and throws
  /// FormatException otherwise.
  /// </summary>
  private bool ParseBool(String text)
  {
    bool result = Boolean.Parse(text);
    return result;
  }

  /// <summary>
  /// Empty text, as judged by StringHelper2.Ha, gives 0. Values above long.MaxValue become negative
  /// in the cast, e.g. "18446744073709551615" becomes -1, which FormatValue's ulong cast prints
  /// back as the same text.
  /// </summary>
  private long ParseUnsignedLong(String text)
  {
    long result;

    if (StringHelper2.Ha(text))
      result = 0;
    else
      result = (long)(UInt64.Parse(text));

    return result;
  }

  /// <summary>
  /// Descriptor 117 gives kind 20 whatever the inner type is. Otherwise each group of E() codes
  /// maps to one kind, and any unlisted code falls to 19, which FormatValue shows through
  /// GetDescriptorText.
  /// </summary>
  private int GetKindFromValue(EncodedValue value)
  {
    int kind;

    if (value.A().fJ() == 117L)
      kind = 20;
    else
    {
      switch (value.E())
      {
        case  64: kind=  0;  break;

        case  65:
        case  66:
        case  86: kind=  1;  break;

        case 80: kind=  2;  break;

        case  96: kind=  3;  break;

        case  67:
        case  82:
        case 112: kind=  4;  break;

        case  68:
        case  83:
        case 128: kind=  5;  break;

        case  81: kind=  6;  break;

        case  97: kind=  7;  break;

        case  84:
        case 113: kind=  8;  break;

        case  85:
        case 129: kind=  9;  break;

        case 114: kind= 10;  break;

        case 130: kind= 11;  break;

        case 116:
        case 132:
        case 148: kind= 12;  break;

        case 115: kind= 13;  break;

        case 131: kind= 14;  break;

        case 152: kind= 15;  break;

        case 160:
        case 176: kind= 16;  break;

        case 161:
        case 177: kind= 17;  break;

        case 163:
        case 179: kind= 18;  break;

        default: kind= 19;   break;
      }
    }

    return kind;
  }
}

}
