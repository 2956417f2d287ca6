/*
 * Holds one message as separate header, properties, annotations and body sections, plus the
 * session that stamps and tracks such messages. A ValueField is filled either by its setters,
 * which create sections on demand and are blocked by editMode, or by ParseParts, which joins its
 * child frames' bodies and files each decoded section by its code. GetBody then encodes the
 * present sections once into a cached array that Read hands out in pieces from readOffset. The
 * body is one AmqpValue whose kind is the 0 to 19 valueType code, and GetValueAsString and
 * SetValueFromString convert it to and from text by that code, with type 19 going through a JSON
 * form that carries a descriptor. Session issues serial stamps that become each added message's
 * timestamp, finds messages by that stamp, and tells its subscriber links when its window runs
 * out.
 */
using System;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;

namespace Archiving {
  /// <summary>
  /// Message kept as decoded sections: the first accessors read and write single header and
  /// properties fields, the middle ones convert the body, and the rest encode, parse and handle
  /// annotation pairs.
  /// </summary>
  internal sealed class ValueField : ClaimBase {
    private string rawContent;
    /// <summary>
    /// Each getter of this kind reads one field of properties or header and returns a fixed default
    /// when that section was never parsed or set: 0 or "" here, and -1, 4 or false where marked
    /// below. This one returns the properties' absolute expiry.
    /// </summary>
    public long ValueLength() {
      long result = properties == null ? 0L : properties.GetAbsoluteExpiry();
      return result;
    }
    public string ValueText() {
      string result = properties == null ? "" : properties.GetGroupId();
      return result;
    }
    public string ContentType() {
      string result = properties == null ? "" : properties.GetContentEncoding();
      return result;
    }
    public string ValueFormat() {
      string result = properties == null ? "" : properties.GetContentType();
      return result;
    }
    public long ValueOffset() {
      long result = properties == null ? 0L : properties.GetCreationTime();
      return result;
    }
    public string ValueEncoding() {
      string result = properties == null ? "" : properties.GetGroupIdValue();
      return result;
    }
    public string RawContent() {
      string result = rawContent;
      return result;
    }
    public string ValueAsText() {
      // HeaderMissing decides the flag passed to GetSubject, so the result can change once
      // SetHeader supplies a client.
      string result = properties == null ? "" : properties.GetSubject(HeaderMissing());
      return result;
    }
    public string ValueSource() {
      string result = properties == null ? "" : properties.GetCorrelationId();
      return result;
    }
    public string ValueUnits() {
      string result = properties == null ? "" : properties.GetReplyToGroupId();
      return result;
    }
    public string ValueLabel() {
      string result = properties == null ? "" : properties.GetReplyTo();
      return result;
    }
    public string ValueKey() {
      string result = properties == null ? "" : properties.GetTo();
      return result;
    }
    public string ValueComment() {
      string result = properties == null ? "" : properties.GetSubjectValue();
      return result;
    }
    public long PartLength() {
      long result = header == null ? 0L : header.GetDeliveryCount();
      return result;
    }
    public bool IsPresent() {
      bool result = header != null && header.IsDurableHeader();
      return result;
    }
    public bool IsCompressed() {
      bool result = header != null && header.IsFirstAcquirer();
      return result;
    }
    public long ValueCount() {
      long result = properties == null ? 0L : properties.GetGroupSequence();
      return result;
    }
    public long MaxLength() {
      // -1 is returned when there is no header, unlike the 0 default of the other numeric getters.
      long result = header == null ? -1 : header.GetTtl();
      return result;
    }
    public int GetStatusCode() {
      // With no header the value is 4, not 0.
      int result = header == null ? 4 : header.GetPriority();
      return result;
    }
    public bool CanEdit() {
      bool result = canEdit;
      return result;
    }
    /// <summary>
    /// Each properties setter first runs EnsureEditable, so a locked message throws before any
    /// section is created; only then is properties created if absent and the one field written.
    /// This one writes the absolute expiry.
    /// </summary>
    public void SetLength(long number) {
      EnsureEditable();
      bool exists = !(properties == null);
      if (!exists) {
        properties = new MessageProperties();
      }
      properties.SetAbsoluteExpiryValue(number);
    }
    public void SetFormat(string text) {
      EnsureEditable();
      bool exists = !(properties == null);
      if (!exists) {
        properties = new MessageProperties();
      }
      properties.SetGroupIdText(text);
    }
    public void SetText(string text) {
      EnsureEditable();
      bool exists = !(properties == null);
      if (!exists) {
        properties = new MessageProperties();
      }
      properties.SetContentEncodingValue(text);
    }
    public void SetEncoding(string text) {
      EnsureEditable();
      bool exists = !(properties == null);
      if (!exists) {
        properties = new MessageProperties();
      }
      properties.SetContentTypeValue(text);
    }
    public void SetOffset(long number) {
      EnsureEditable();
      bool exists = !(properties == null);
      if (!exists) {
        properties = new MessageProperties();
      }
      properties.SetCreationTimeValue(number);
    }
    public void SetSource(string text) {
      EnsureEditable();
      bool exists = !(properties == null);
      if (!exists) {
        properties = new MessageProperties();
      }
      properties.SetGroupIdName(text);
    }
    public void SetLabel(string text) {
      EnsureEditable();
      bool exists = !(properties == null);
      if (!exists) {
        properties = new MessageProperties();
      }
      properties.SetMessageId(text);
    }
    public void SetKey(string text) {
      EnsureEditable();
      bool exists = !(properties == null);
      if (!exists) {
        properties = new MessageProperties();
      }
      properties.SetCorrelation(text);
    }
    public void SetComment(string text) {
      EnsureEditable();
      bool exists = !(properties == null);
      if (!exists) {
        properties = new MessageProperties();
      }
      properties.SetReplyToGroupIdValue(text);
    }
    public void SetUnits(string text) {
      EnsureEditable();
      bool exists = !(properties == null);
      if (!exists) {
        properties = new MessageProperties();
      }
      properties.SetReplyToAddress(text);
    }
    public void SetDescription(string text) {
      EnsureEditable();
      bool exists = !(properties == null);
      if (!exists) {
        properties = new MessageProperties();
      }
      properties.SetTo(text);
    }
    public void SetDescriptor(string text) {
      EnsureEditable();
      bool exists = !(properties == null);
      if (!exists) {
        properties = new MessageProperties();
      }
      properties.SetUserId(text);
    }
    public void SetCount(long number) {
      EnsureEditable();
      bool exists = !(properties == null);
      if (!exists) {
        properties = new MessageProperties();
      }
      properties.SetGroupSequenceValue(number);
    }
    /// <summary>
    /// Header setters follow the same order as the properties setters but create a HeaderSection on
    /// demand; this one writes the delivery count.
    /// </summary>
    public void SetTotal(long number) {
      EnsureEditable();
      bool exists = !(header == null);
      if (!exists) {
        header = new HeaderSection();
      }
      header.SetDeliveryCountValue(number);
    }
    public void SetPresent(bool flag) {
      EnsureEditable();
      bool exists = !(header == null);
      if (!exists) {
        header = new HeaderSection();
      }
      header.SetDurable(flag);
    }
    public void SetCompressed(bool flag) {
      EnsureEditable();
      bool exists = !(header == null);
      if (!exists) {
        header = new HeaderSection();
      }
      header.SetFirstAcquirer(flag);
    }
    public void SetMaxLength(long number) {
      EnsureEditable();
      bool exists = !(header == null);
      if (!exists) {
        header = new HeaderSection();
      }
      header.SetTtl(number);
    }
    public void SetStatusCode(int number) {
      EnsureEditable();
      bool exists = !(header == null);
      if (!exists) {
        header = new HeaderSection();
      }
      header.SetPriority(number);
    }
    /// <summary>
    /// canEdit is only reported by CanEdit and copied by CopyFrom; EnsureEditable looks at
    /// editMode, not at this flag.
    /// </summary>
    public void SetCanEdit(bool flag) {
      canEdit = flag;
    }
    /// <summary>
    /// Mode 1 or 2 makes every setter and SetValueFromString throw through EnsureEditable; Reset
    /// puts it back to 0.
    /// </summary>
    public void SetEditMode(int mode) {
      editMode = mode;
    }
    /// <summary>
    /// Picks a charset name and decodes the bytes with the matching ByteConverter routine; used
    /// only for body type 16 in GetValueAsString.
    /// </summary>
    private string DecodeText(byte[] data) {
      string charset = "";
      bool found;
      string contentType, result;
      // client must already be set through SetHeader, since it is dereferenced here. When dRY()
      // returns false the charset stays "" and the last decoding branch is taken.
      bool check = !client.dRY();
      if (!check) {
        found = false;
        check = ByteConverter.wM(ContentType());
        if (!check) {
          // Lower-casing with the invariant culture lets "UTF-8" in the content type match the
          // lower-case tests below.
          contentType = ContentType().ToLower(System.Globalization.CultureInfo.InvariantCulture);
          check = !contentType.Contains("charset");
          if (!check) {
            found = true;
            check = !contentType.Contains("utf-8");
            if (!check) {
              charset = "utf8";
            } else {
              check = !contentType.Contains("iso-8859");
              if (!check) {
                charset = "8bit";
              } else {
                // For "text/plain; charset=windows-1252" found is already true, so the client
                // default below is skipped and charset stays "", which sends decoding to sD.
                client.l(202, "Unsupported charset in the Content-Type: " + ContentType());
              }
            }
          }
        }
        // The client's default charset is used only when the content type names no charset at all.
        check = found;
        if (!check) {
          charset = client.dRa().ToLower(System.Globalization.CultureInfo.InvariantCulture);
        }
      }
      // "utf8" selects su and "8bit" selects sk; any other value, including "", falls through to
      // sD.
      check = !ByteConverter.av("utf8", charset);
      if (!check) {
        result =  ByteConverter.su(data);
      }
      else {
        check = !ByteConverter.av("8bit", charset);
        if (!check) {
          result =  ByteConverter.sk(data);
        }
        else {
          result = ByteConverter.sD(data);
        }
      }
      return result;
    }
    /// <summary>
    /// Formats bodyValue by valueType; with no body the result is "" whatever the type code, so a
    /// null body never reaches the type switch.
    /// </summary>
    public string GetValueAsString() {
      string result;
      bool exists = !(bodyValue == null);
      if (!exists) {
        result = "";
      }
      else {
        switch (this.valueType) {
          case 0 : {
            result = "";
            break;
          }
          case 1 : {
            result = bodyValue.s() ? "true" : "false";
            break;
          }
          case 2 : {
            result = ""+bodyValue.eC();
            break;
          }
          case 3 : {
            result = ""+bodyValue.eb();
            break;
          }
          case 4 : {
            result = ""+bodyValue.eq();
            break;
          }
          case 5 : {
            // The cast makes the value print as unsigned, so a stored all-ones bit pattern appears
            // as 18446744073709551615 rather than -1.
            result = ""+(ulong)bodyValue.eA();
            break;
          }
          case 6 : {
            result = ""+bodyValue.eX();
            break;
          }
          case 7 : {
            result = ""+bodyValue.ek();
            break;
          }
          case 8 : {
            result = ""+bodyValue.ei();
            break;
          }
          case 9 : {
            result = ""+bodyValue.el();
            break;
          }
          case 10 : {
            result = ""+bodyValue.ej();
            break;
          }
          case 11 : {
            result = ""+bodyValue.eg();
            break;
          }
          case 12 : {
            result = ByteConverter.sD(bodyValue.ep());
            break;
          }
          case 13 : {
            result = ""+bodyValue.eF();
            break;
          }
          case 14 : {
            result = ""+bodyValue.bb();
            break;
          }
          case 15 : {
            result = bodyValue.eH();
            break;
          }
          case 16 : {
            // Type 16 is the only case whose text depends on a charset; see DecodeText.
            result = DecodeText(bodyValue.eN());
            break;
          }
          case 17 : {
            result = bodyValue.eT();
            break;
          }
          case 18 : {
            result = bodyValue.eY();
            break;
          }
          case 19 : {
            // Type 19 goes through the JSON form with its descriptor removed by StripDescriptor.
            result = GetDescriptorText();
            break;
          }
          default: {
            // Reachable only if valueType holds a code outside 0 to 19, which SetValueTypeCode
            // refuses but direct field writes could set.
            throw new EdiException(202, "Invalid value type.");
          }
        }
      }
      return result;
    }
    /// <summary>
    /// Replaces the body with a value of the current valueType built from text; set the type code
    /// first, since the text is read according to it.
    /// </summary>
    public void SetValueFromString(string text) {
      // Runs before any parsing so a locked message throws even for text that would not parse.
      EnsureEditable();
      bool flag;
      int intValue;
      long longValue;
      byte byteValue;
      short shortValue;
      byte[] bytes;
      switch (this.valueType) {
        case 0 : {
          bodyValue = WrapValue(AmqpValue.bq());
          break;
        }
        case 1 : {
          flag = ParseBool(text);
          bodyValue = WrapValue(AmqpValue.dQm(flag));
          break;
        }
        case 2 : {
          // Narrow types keep only the low bits of the parsed number: if sJ yields 300, masking
          // with 255 leaves 44.
          intValue = (int)(ByteConverter.sJ(text) & 255L);
          bodyValue = WrapValue(AmqpValue.dQd(intValue));
          break;
        }
        case 3 : {
          intValue = (int)(ByteConverter.sJ(text) & 65535L);
          bodyValue = WrapValue(AmqpValue.dQW(intValue));
          break;
        }
        case 4 : {
          longValue = (long)(ByteConverter.sJ(text) & 4294967295L);
          bodyValue = WrapValue(AmqpValue.dQi(longValue));
          break;
        }
        case 5 : {
          // Unsigned 64-bit text is read through ulong so values above long.MaxValue are still
          // accepted.
          longValue = ParseUnsigned(text);
          bodyValue = WrapValue(AmqpValue.dQg(longValue));
          break;
        }
        case 6 : {
          byteValue = (byte)(ByteConverter.sJ(text) & 255);
          bodyValue = WrapValue(AmqpValue.dQh(byteValue));
          break;
        }
        case 7 : {
          shortValue = (short)(ByteConverter.sJ(text) & 65535);
          bodyValue = WrapValue(AmqpValue.dQk(shortValue));
          break;
        }
        case 8 : {
          intValue = (int)(ByteConverter.sJ(text) & 4294967295L);
          bodyValue = WrapValue(AmqpValue.dQR(intValue));
          break;
        }
        case 9 : {
          longValue = ByteConverter.sJ(text);
          bodyValue = WrapValue(AmqpValue.dQT(longValue));
          break;
        }
        case 10 : {
          // float.Parse and double.Parse use the current culture's number format, so decimal
          // separators depend on the running system.
          bodyValue = WrapValue(AmqpValue.dQl(ParseFloat(text)));
          break;
        }
        case 11 : {
          bodyValue = WrapValue(AmqpValue.dQS(ParseDouble(text)));
          break;
        }
        case 12 : {
          bytes = ByteConverter.sH(text);
          bodyValue = WrapValue(AmqpValue.dQB(bytes));
          break;
        }
        case 13 : {
          // Only the first character is kept; an empty string throws IndexOutOfRangeException
          // here.
          char character = text[0];
          bodyValue = WrapValue(AmqpValue.dQN(character));
          break;
        }
        case 14 : {
          long stamp = ByteConverter.sJ(text);
          bodyValue = WrapValue(AmqpValue.dQQ(stamp));
          break;
        }
        case 15 : {
          bodyValue = WrapValue(AmqpValue.dQE(text));
          break;
        }
        case 16 : {
          bytes = ByteConverter.sH(text);
          bodyValue = WrapValue(AmqpValue.dQu(bytes));
          break;
        }
        case 17 : {
          bodyValue = WrapValue(AmqpValue.dQC(text));
          break;
        }
        case 18 : {
          bodyValue = WrapValue(AmqpValue.dQJ(text));
          break;
        }
        case 19 : {
          // Type 19 is not wrapped by WrapValue; SetDescriptorText builds the whole body,
          // descriptor included, from JSON.
          SetDescriptorText(text);
          break;
        }
        default: {
          throw new EdiException(202, "Invalid value type.");
        }
      }
    }
    public int GetValueTypeCode() {
      int result = this.valueType;
      return result;
    }
    /// <summary>
    /// Accepts 0 to 19 only and throws code 202 otherwise; the existing bodyValue is not converted,
    /// so the next read formats it by the new code.
    /// </summary>
    public void SetValueTypeCode(int code) {
      bool valid = code >= 0 && code <= 19;
      if (!valid) {
        throw new EdiException(202, "Invalid value type.");
      }
      this.valueType = code;
    }
    /// <summary>
    /// bodyValue must be non-null here; GetValueAsString checks this before reaching type 19, but
    /// direct callers must do so themselves.
    /// </summary>
    public string GetDescriptorText() {
      string result = StripDescriptor(bodyValue.dQz(HeaderMissing()));
      return result;
    }
    /// <summary>
    /// The text is first rewritten into descriptor JSON by BuildDescriptorJson and then loaded into
    /// a fresh AmqpValue.
    /// </summary>
    public void SetDescriptorText(string text) {
      bodyValue = new AmqpValue();
      text = BuildDescriptorJson(text);
      bodyValue.dEm(text);
    }
    /// <summary>
    /// Cache of the encoded sections filled by GetBody; only Reset sets it back to null, so later
    /// setter calls do not change bytes already built.
    /// </summary>
    private byte[] bodyBytes = null;
    /// <summary>
    /// Position of the next byte Read returns; advanced by each Read and zeroed by Reset.
    /// </summary>
    private int readOffset = 0;
    /// <summary>
    /// Source of charset settings and of the HeaderMissing flag; null until SetHeader.
    /// </summary>
    private NativeClient client = null;
    private Session session = null;
    private LinkState owner = null;
    private int sequence = 0;
    /// <summary>
    /// Frames whose bodies ParseParts joins, in index order, before decoding sections.
    /// </summary>
    private ObjectList children = new ObjectList();
    private HeaderSection header = null;
    private AmqpValue deliveryAnnotations = null;
    private AmqpValue messageAnnotations = null;
    private MessageProperties properties = null;
    private AnnotationsSection annotations = null;
    private AmqpValue bodyValue = null;
    private AmqpValue footer = null;
    private bool frozen = false;
    /// <summary>
    /// Set by Session.AddMessage to that session's next serial, and used by FindMessage to look the
    /// message up.
    /// </summary>
    private long timestamp = 0L;
    /// <summary>
    /// Body kind code 0 to 19 that drives formatting and parsing; ParseParts sets it through
    /// ResolveValueType.
    /// </summary>
    private int valueType = 0;
    private bool canEdit = true;
    /// <summary>
    /// 0 allows edits, 1 and 2 block them with different messages.
    /// </summary>
    private int editMode = 0;
    /// <summary>
    /// Starts from the same blank state Reset produces.
    /// </summary>
    public ValueField() {
      Reset();
    }
    public Session GetSession() {
      Session result = session;
      return result;
    }
    public LinkState GetOwner() {
      LinkState result = owner;
      return result;
    }
    /// <summary>
    /// Stores the client used by DecodeText and HeaderMissing.
    /// </summary>
    public void SetHeader(NativeClient source) {
      client = source;
    }
    public void SetSession(Session source) {
      session = source;
    }
    public void SetOwner(LinkState source) {
      owner = source;
    }
    public void SetSequence(int number) { 
      sequence = number;
    }
    public Frame GetChild(int index) {
      Frame result = (Frame)children[index];
      return result;
    }
    public void AddChild(Frame frame) {
      children.Add(frame);
    }
    public int ChildCount() {
      int result = children.Count;
      return result;
    }
    public void SetFrozen(bool flag) {
      frozen = flag;
    }
    public bool IsFrozen() {
      bool result = frozen;
      return result;
    }
    public long GetTimestamp() {
      long result = timestamp;
      return result;
    }
    public void SetTimestamp(long number) {
      timestamp = number;
    }
    /// <summary>
    /// True when there is no client or when the client's dRx() is true; the flag is passed to
    /// GetSubject and dQz.
    /// </summary>
    public bool HeaderMissing() {
      bool result = client == null || client.dRx();
      return result;
    }
    /// <summary>
    /// Sections are rebuilt through dQp and the body through bk(), while delivery annotations,
    /// message annotations, footer, the byte cache, readOffset and editMode are not taken from
    /// other and keep this instance's values.
    /// </summary>
    public void CopyFrom(ValueField other) {
      rawContent = other.rawContent;
      bool missing = other.header == null;
      if (!missing) {
        header = new HeaderSection();
        header.dQp(other.header);
      }
      missing = other.properties == null;
      if (!missing) {
        properties = new MessageProperties();
        properties.dQp(other.properties);
      }
      missing = other.annotations == null;
      if (!missing) {
        annotations = new AnnotationsSection();
        annotations.dQp(other.annotations);
      }
      missing = other.bodyValue == null;
      if (!missing) {
        // The body is taken through bk() rather than by assigning the reference.
        bodyValue = other.bodyValue.bk();
      }
      canEdit = other.canEdit;
      client = other.client;
      session = other.session;
      owner = other.owner;
      sequence = other.sequence;
      children = other.children;
      frozen = other.frozen;
      timestamp = other.timestamp;
      this.valueType = other.valueType;
      canEdit = other.canEdit;
    }
    /// <summary>
    /// Clears every section, the byte cache, the read position and all links, so the client must be
    /// set again before DecodeText is used.
    /// </summary>
    public void Reset() {
      header = null;
      deliveryAnnotations = null;
      messageAnnotations = null;
      properties = null;
      annotations = null;
      bodyValue = null;
      footer = null;
      rawContent = "";
      this.bodyBytes = null;
      readOffset = 0;
      session = null;
      owner = null;
      sequence = 0;
      children = new ObjectList();
      frozen = false;
      timestamp = 0L;
      this.valueType = 0;
      canEdit = true;
      editMode = 0;
      client = null;
    }
    /// <summary>
    /// Encodes header, properties, annotations and body in that order, skipping null sections;
    /// footer and the two annotation sections filled by ParseParts are not written.
    /// </summary>
    private byte[] BuildBody() {
      TerminalModeSet buffer = new TerminalModeSet();
      byte[] result;
      bool missing = header == null;
      if (!missing) {
        buffer.L(header.dRg());
      }
      missing = properties == null;
      if (!missing) {
        // For every body type except 16 the content encoding and group id text are set to null in
        // the stored properties before encoding, so ContentType() reads them back as null
        // afterwards.
        missing = this.valueType == 16;
        if (!missing) {
          properties.SetContentEncodingValue(null);
          properties.SetGroupIdText(null);
        }
        buffer.L(properties.dRg());
      }
      missing = annotations == null;
      if (!missing) {
        buffer.L(annotations.Encode());
      }
      missing = bodyValue == null;
      if (!missing) {
        buffer.L(bodyValue.dRg());
      }
      result = buffer.y();
      return result;
    }
    public int GetReadOffset() {
      int result = readOffset;
      return result;
    }
    /// <summary>
    /// Builds the bytes on first call and returns the same array afterwards.
    /// </summary>
    public byte[] GetBody() {
      byte[] result;
      bool exists = !(this.bodyBytes == null);
      if (!exists) {
        this.bodyBytes = BuildBody();
      }
      result = this.bodyBytes;
      return result;
    }
    public long GetBodyLength() {
      long result = GetBody().Length;
      return result;
    }
    /// <summary>
    /// Bytes still unread: total encoded length minus readOffset.
    /// </summary>
    public long GetRemaining() {
      long result = GetBodyLength() - readOffset;
      return result;
    }
    /// <summary>
    /// Returns -1 once everything has been read, otherwise the number of bytes placed at the start
    /// of buffer. GetRemaining runs GetBody first, so bodyBytes is filled before it is used here.
    /// </summary>
    public int Read(byte[] buffer, int count) {
      int length, result;
      bool available = GetRemaining() > 0L;
      if (!available) {
        result = -1;
      }
      else {
        // Copies at most count bytes: with a 10-byte body, readOffset 8 and count 4, length is 2,
        // readOffset becomes 10, and the next call returns -1.
        length = (int)(GetRemaining() > count ? count : GetRemaining());
        Tab.H(this.bodyBytes, readOffset, buffer, 0, length);
        readOffset += length;
        result = length;
      }
      return result;
    }
    /// <summary>
    /// Decodes the joined bodies of all child frames into sections; a later section with the same
    /// code replaces an earlier one.
    /// </summary>
    public void ParseParts() {
      TerminalModeSet buffer = new TerminalModeSet();
      for (int index = 0; index < ChildCount(); index++) {
        buffer.L(GetChild(index).GetBody());
      }
      AmqpValue section;
      long code;
      bool check;
      buffer.K();
      while (buffer.V() > 0) {
        section = new AmqpValue();
        section.dEg(buffer);
        // The code read from each section decides where it is stored: 112 header, 113 delivery
        // annotations, 114 message annotations, 115 properties, 116 annotations, 117 to 119 body,
        // 120 footer.
        code = section.O().eA();
        check = !(code == 112L);
        if (!check) {
          header = new HeaderSection();
          header.dQp(section);
        }
        else {
          check = !(code == 113L);
          if (!check) {
            deliveryAnnotations = section;
          }
          else {
            check = !(code == 114L);
            if (!check) {
              messageAnnotations = section;
            }
            else {
              check = !(code == 115L);
              if (!check) {
                properties = new MessageProperties();
                properties.dQp(section);
              }
              else {
                check = !(code == 116L);
                if (!check) {
                  annotations = new AnnotationsSection();
                  annotations.dQp(section);
                }
                else {
                  // Codes 117, 118 and 119 all count as body; the section is kept whole and its
                  // kind code is recomputed from it.
                  check = code != 119L && code != 117L && code != 118L;
                  if (!check) {
                    bodyValue = section;
                    this.valueType = ResolveValueType(section);
                  }
                  else {
                    check = !(code == 120L);
                    if (!check) {
                      footer = section;
                    }
                    else {
                      // Any other code stops parsing with error 601; sections already stored stay
                      // in place.
                      throw new EdiException(601, "Malformed data.");
                    }
                  }
                }
              } 
            } 
          } 
        }
      }
    }
    /// <summary>
    /// Returns annotations as a flat array with the key at each even index and its formatted value
    /// at the following odd index; no annotations gives an empty array.
    /// </summary>
    public string[] GetPairs() {
      string[] pairs;
      AmqpValue item;
      string[] result;
      bool check = !(annotations == null);
      if (!check) {
        result = new string[0];
      }
      else {
        // The array size is A() itself, so it already counts keys and values together and the loop
        // steps by two.
        pairs = new string[annotations.A()];
        for (int index = 0; index < annotations.A(); index += 2) {
          pairs[index] = annotations.dNF(index).eT();
          item = annotations.dNF(index + 1);
          // Value tests run in order and the first match picks the formatting: j() gives "(null)",
          // the others print the value through the matching getter.
          check = !item.j();
          if (!check) {
            pairs[index + 1] = "(null)";
          }
          else {
            check = !item.H();
            if (!check) {
              pairs[index + 1] = "" + item.s();
            }
            else {
              check = !item.w();
              if (!check) {
                pairs[index + 1] = "" + item.eC();
              }
              else {
                check = !item.ee();
                if (!check) {
                  pairs[index + 1] = "" + item.eb();
                }
                else {
                  check = !item.ed();
                  if (!check) {
                    pairs[index + 1] = "" + item.eq();
                  }
                  else {
                    check = !item.eM();
                    if (!check) {
                      pairs[index + 1] = "" + item.eA();
                    }
                    else {
                      check = !item.eU();
                      if (!check) {
                        pairs[index + 1] = "" + item.eX();
                      }
                      else {
                        check = !item.eO();
                        if (!check) {
                          pairs[index + 1] = "" + item.ek();
                        }
                        else {
                          check = !item.eV();
                          if (!check) {
                            pairs[index + 1] = "" + item.ei();
                          }
                          else {
                            check = !item.eR();
                            if (!check) {
                              pairs[index + 1] = "" + item.el();
                            }
                            else {
                              check = !item.be();
                              if (!check) {
                                pairs[index + 1] = "" + item.bb();
                              }
                              else {
                                // Values of any other kind are read with eT(); if that throws
                                // EdiException, the exception's r() text is stored in place of the
                                // value.
                                try {
                                  pairs[index + 1] = annotations.dNF(index + 1).eT();
                                }
                                catch(EdiException ex) {
                                  pairs[index + 1] = ex.r();
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
        result = pairs;
      }
      return result;
    }
    /// <summary>
    /// Null or empty input removes all annotations; otherwise entries are taken as key, value
    /// pairs, so pairs must have an even length, e.g. {"a","1","b","2"} adds two annotations.
    /// </summary>
    public void SetPairs(string[] pairs) {
      bool check = pairs != null && pairs.Length != 0;
      if (!check) {
        annotations = null;
      }
      else {
        annotations = new AnnotationsSection();
        for (int index = 0; index < pairs.Length; index += 2) {
          annotations.AddAnnotation(pairs[index], pairs[index+1]);
        }
      }
    }
    /// <summary>
    /// Each entry from the first t() call is passed to t() again with "=", and its first two parts
    /// become key and value; an entry yielding fewer than two parts throws when parts[1] is read.
    /// </summary>
    public void ParsePairs(string text) {
      string[] lines = ByteConverter.t(text, "\r\n", true, false);
      string[] pairs = new string[lines.Length*2];
      for (int index = 0; index < lines.Length; index++) {
        string[] parts = ByteConverter.t(lines[index], "=", true, false);
        pairs[2 * index] = parts[0];
        pairs[2 * index + 1] = parts[1];
      }
      SetPairs(pairs);
    }
    /// <summary>
    /// Removes descriptor information from the JSON form of the body before it is shown as text.
    /// </summary>
    private string StripDescriptor(string text) {
      JsonWebKey json = new JsonWebKey(null, new object());
      json.dha(true);
      json.dhF(text);
      json.xt();
      string descriptor;
      int position;
      string result;
      // Without /json/descriptor the text is returned as is; with a descriptor but no /json/type
      // only the /json/value content is returned.
      bool check = !json.dkE("/json/descriptor");
      if (!check) {
        check = json.dkE("/json/type");
        if (!check) {
          json.dkg("/json/value");
          result = json.xf();
        }
        else {
          json.dkg("/json/descriptor");
          descriptor = json.xV();
          // Ordinal search for the descriptor text followed by a comma; the result is built from
          // the text around that span of descriptor.Length + 1 characters.
          position = text.IndexOf(descriptor + ",", System.StringComparison.Ordinal);
          result = ByteConverter.Nd(text, 0, position) + ByteConverter.ap(text, position + descriptor.Length + 1);
        }
      }
      else {
        result = text;
      }
      return result;
    }
    /// <summary>
    /// Turns user JSON into the descriptor form that SetDescriptorText loads; the descriptor code
    /// chosen here is one ParseParts later treats as a body section.
    /// </summary>
    private string BuildDescriptorJson(string text) {
      JsonWebKey reader = new JsonWebKey(null, new object());
      reader.ddB("ShowXTextForComplexElement=true");
      reader.dha(true);
      reader.dhF(text);
      reader.xt();
      JsonWebKey writer = new JsonWebKey(null, new object());
      writer.xD();
      string typeName;
      int tokenType;
      string result;
      // A "list" type gets descriptor 118 and "binary" 117; any other named type gets 119, and its
      // type and value are copied over.
      bool check = !reader.dku("json/type");
      if (!check) {
        typeName = reader.xf();
        check = !typeName.Equals("list");
        if (!check) {
          this.WriteDescriptor(writer, 118L);
        }
        else {
          check = !typeName.Equals("binary");
          if (!check) {
            this.WriteDescriptor(writer, 117L);
          }
          else {
            this.WriteDescriptor(writer, 119L);
          }
        }
        writer.y("type", typeName, 2);
        reader.dkg("/json/value");
        writer.y("value", reader.xf(), 6);
      }
      else {
        // Input without a type entry always gets descriptor 119 and is classified by its root
        // token: null, boolean or string.
        this.WriteDescriptor(writer, 119L);
        reader.dkg("/");
        tokenType = reader.D();
        check = !(tokenType == 5)/*json.null*/;
        if (!check) {
          WriteTypedValue(writer, "null", "null", 5);
        }
        else {
          check = !(tokenType == 4)/*json.boolean*/;
          if (!check) {
            WriteTypedValue(writer, "boolean", text, 4);
          }
          else {
            check = !(tokenType == 2)/*json.string*/;
            if (!check) {
              WriteTypedValue(writer, "string", text, 6);
            }
            else {
              // Root tokens of any other kind, such as numbers, objects or arrays, are refused
              // with code 202.
              throw new EdiException(202, "Invalid JSON.");
            }
          }
        }
      }
      writer.Bc();
      result = writer.n();
      return result;
    }
    /// <summary>
    /// Writes the descriptor as a nested object with type "ulong" and the code as its value, then
    /// embeds it under "descriptor".
    /// </summary>
    private void WriteDescriptor(JsonWebKey writer, long code) {
      JsonWebKey descriptor = new JsonWebKey(null, new object());
      descriptor.xD();
      descriptor.y("type", "ulong", 2);
      descriptor.y("value", "" + code, 3);
      descriptor.Bc();
      writer.y("descriptor", descriptor.n(), 6);
    }
    private void WriteTypedValue(JsonWebKey writer, string typeName, string text, int tokenType) {
      writer.y("type", typeName, 2);
      writer.y("value", text, tokenType);
    }
    /// <summary>
    /// editMode 1 throws the outgoing message and 2 the incoming one, both with code 605; any other
    /// mode allows the edit.
    /// </summary>
    private void EnsureEditable() {
      bool allowed = !(editMode == 1);
      if (!allowed) {
        throw new EdiException(605, "Outgoing messages cannot be edited.");
      }
      allowed = !(editMode == 2);
      if (!allowed) {
        throw new EdiException(605, "Incoming messages cannot be edited.");
      }
    }
    /// <summary>
    /// Puts a plain value inside a body wrapper tagged with 119 via dQg, and copies the inner
    /// value's U() code, which ResolveValueType switches on, together with its X().
    /// </summary>
    private AmqpValue WrapValue(AmqpValue inner) {
      AmqpValue wrapper = new AmqpValue();
      wrapper.dNp(AmqpValue.dQg(119L));
      wrapper.dNv(inner.U());
      wrapper.dNz(inner.X());
      AmqpValue result = wrapper;
      return result;
    }

    /// <summary>
    /// These helpers throw the standard FormatException or ArgumentNullException on bad text; no
    /// fallback value is given.
    /// </summary>
    private float ParseFloat(string text) {
      float result = float.Parse(text);
      return result;
    }
    private double ParseDouble(string text) {
      double result = double.Parse(text);
      return result;
    }
    private bool ParseBool(string text) {
      bool result = bool.Parse(text);
      return result;
    }
    /// <summary>
    /// Text for which wM returns true gives 0. Other text is parsed as ulong and cast to long, so
    /// in an unchecked context "18446744073709551615" is stored as -1 and printed back unsigned by
    /// GetValueAsString.
    /// </summary>
    private long ParseUnsigned(string text) {
      long result;
      bool present = !ByteConverter.wM(text);
      if (!present) {
        result = 0;
      }
      else {
        result = (long)ulong.Parse(text); 
      }
      return result;
    }
    /// <summary>
    /// Maps the section's U() code to the 0 to 19 kind used by the text conversions; several codes
    /// share one kind, e.g. 65, 66 and 86 all give 1, which prints as "true" or "false".
    /// </summary>
    private int ResolveValueType(AmqpValue section) {
      int result;
      int code = section.U();
      switch (code) {
        case 64: {
          result = 0;
          break;
        }
        case 65: case 66: case 86: {
          result = 1;
          break;
        }
        case 80: {
          result = 2;
          break;
        }
        case 96: {
          result = 3;
          break;
        }
        case 67: case 82: case 112: {
          result = 4;
          break;
        }
        case 68: case 83: case 128: {
          result = 5;
          break;
        }
        case 81: {
          result = 6;
          break;
        }
        case 97: {
          result = 7;
          break;
        }
        case 84: case 113: {
          result = 8;
          break;
        }
        case 85: case 129: {
          result = 9;
          break;
        }
        case 114: {
          result = 10;
          break;
        }
        case 130: {
          result = 11;
          break;
        }
        case 116: case 132: case 148: {
          result = 12;
          break;
        }
        case 115: {
          result = 13;
          break;
        }
        case 131: {
          result = 14;
          break;
        }
        case 152: {
          result = 15;
          break;
        }
        case 160: case 176: {
          result = 16;
          break;
        }
        case 161: case 177: {
          result = 17;
          break;
        }
        case 163: case 179: {
          result = 18;
          break;
        }
        // Any unlisted code falls to 19, so unknown bodies are shown through the JSON descriptor
        // form instead of failing.
        default: {
          result = 19;
          break;
        }
      }
      return result;
    }
  }
  /// <summary>
  /// Keeps per-session counters and window state, the messages added to it, and the links to
  /// notify.
  /// </summary>
  internal sealed class Session : ClaimBase {
    /// <summary>
    /// These initial values are replaced by Reset in the constructor, so a new session starts from
    /// the values set there.
    /// </summary>
    private long firstId = -1;
    private long lastId = -1;
    private long windowSize = -1;
    private long ackId = -1;
    private string label = "";
    private long offset = -1;
    private long count = -1;
    private long maxSize = -1;
    private int priority = -1;
    private int state = -1;
    private int mode = -1;
    private long serial = 0L;
    /// <summary>
    /// Messages in the order added, each stamped with a serial by AddMessage.
    /// </summary>
    private ObjectList messages = new ObjectList();
    /// <summary>
    /// Links that AdvanceWindow notifies and FindSubscriber searches.
    /// </summary>
    private ObjectList subscribers = new ObjectList();
    public Session() {
      this.Reset();
    }
    public long GetFirstId() {
      long result = firstId;
      return result;
    }
    public string GetLabel() {
      string result = label;
      return result;
    }
    public long GetLastId() {
      long result = lastId;
      return result;
    }
    public int GetMode() {
      int result = mode;
      return result;
    }
    public long GetOffset() {
      long result = offset;
      return result;
    }
    public long GetCount() {
      long result = this.count;
      return result;
    }
    public long GetMaxSize() {
      long result = maxSize;
      return result;
    }
    public long GetWindowSize() {
      long result = windowSize;
      return result;
    }
    public int GetPriority() {
      int result = priority;
      return result;
    }
    public int GetState() {
      int result = state;
      return result;
    }
    public void SetFirstId(long number) {
      firstId = number;
    }
    public void SetLabel(string text) {
      label = text;
    }
    public void SetLastId(long number) {
      lastId = number;
    }
    public void SetMode(int number) {
      mode = number;
    }
    public void SetOffset(long number) {
      offset = number;
    }
    public void SetMaxSize(long number) {
      maxSize = number;
    }
    public void SetWindowSize(long number) {
      windowSize = number;
    }
    public void SetAckId(long number) {
      this.ackId = number;
    }
    public void SetPriority(int number) {
      priority = number;
    }
    public void SetState(int number) {
      state = number;
    }
    /// <summary>
    /// Copies the counters and settings only; serial, messages and subscribers keep this instance's
    /// values.
    /// </summary>
    public void CopyFrom(Session other) {
      firstId = other.firstId;
      lastId = other.lastId;
      windowSize = other.windowSize;
      this.ackId = other.ackId;
      label = other.label;
      offset = other.offset;
      this.count = other.count;
      maxSize = other.maxSize;
      priority = other.priority;
      state = other.state;
      mode = other.mode;
    }
    /// <summary>
    /// windowSize is set to -1 here, so unless SetWindowSize is called the first AdvanceWindow
    /// leaves it at -2 and notifies subscribers at once.
    /// </summary>
    public void Reset() {
      firstId = 2014L;
      lastId = 2014L;
      windowSize = -1L;
      this.ackId = -1L;
      label = "";
      offset = 0L;
      this.count = 0L;
      maxSize = 262144L;
      priority = -1;
      state = -1;
      mode = -1;
      this.serial = 0L;
      messages.Clear();
      subscribers.Clear();
    }
    /// <summary>
    /// Each call shrinks windowSize and lastId by one and adds one to count; when windowSize is no
    /// longer positive, e.g. going from 1 to 0, each subscriber gets UpdateFlowState(1), and again
    /// on every later call.
    /// </summary>
    public void AdvanceWindow() {
      windowSize--;
      lastId--;
      this.count++;
      bool open = windowSize > 0L;
      if (!open) {
        for (int index = 0; index < subscribers.Count; index++) {
          this.GetSubscriber(index).UpdateFlowState(1);
        }
      }
    }
    /// <summary>
    /// Moves firstId down and offset up by one per call; no bound is checked.
    /// </summary>
    public void ConsumeCredit() {
      firstId--;
      offset++;
    }
    /// <summary>
    /// Returns the current serial and then advances it, so after Reset the calls yield 0, 1, 2 and
    /// so on; at long.MaxValue that value is returned once and the next call starts again at 0.
    /// </summary>
    public long NextSerial() {
      long current = this.serial;
      long result;
      bool below = this.serial < long.MaxValue;
      if (!below) {
        this.serial = 0L;
      } 
      else {
        this.serial ++;
      }
      result = current;
      return result;
    }
    /// <summary>
    /// The stamp is set before the message is stored, so FindMessage can locate it by that serial
    /// straight away.
    /// </summary>
    public void AddMessage(ValueField message) {
      message.SetTimestamp(NextSerial());
      messages.Add(message);
    }
    /// <summary>
    /// Does nothing when no message has that stamp.
    /// </summary>
    public void RemoveMessage(long stamp) {
      ValueField message = this.FindMessage(stamp);
      bool found = !(message == null);
      if (found) {
        messages.Remove(message);
      }
    }
    /// <summary>
    /// Linear search returning the first match; stamps only repeat after the serial wraps to 0.
    /// </summary>
    public ValueField FindMessage(long stamp) {
      for (int index = 0; index < messages.Count; index++) {
        ValueField message = (ValueField)messages[index];
        if (message.GetTimestamp() == stamp) {
          return message;
        }
      }
      return null;
    }
    public void AddSubscriber(LinkState link) {
      subscribers.Add(link);
    }
    public void RemoveSubscriber(LinkState link) {
      subscribers.Remove(link);
    }
    public int SubscriberCount() {
      int result = subscribers.Count;
      return result;
    }
    public LinkState GetSubscriber(int index) {
      LinkState result = (LinkState)subscribers[index];
      return result;
    }
    /// <summary>
    /// Returns the first link whose last delivery id equals deliveryId, or null if none does.
    /// </summary>
    public LinkState FindSubscriber(long deliveryId) {
      for (int index = 0; index < subscribers.Count; index++) {
        LinkState link = (LinkState)subscribers[index];
        if (link.GetLastDeliveryId() == deliveryId) {
          return link;
        }
      }
      return null;
    }
  }
}
