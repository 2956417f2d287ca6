/*
 * Holds one message in two forms: decoded sections, and an encoded byte form that is streamed out
 * in pieces. Incoming frames are added with AddSection, and DecodeSections joins their payloads
 * and sorts each decoded section by descriptor. For output, EncodedBytes builds the byte form once
 * and caches it, and ReadBytes hands it out from readPosition onward. The message also keeps its
 * connection, session and link, and direction decides whether SetMessageId may edit it.
 */
namespace DataProvider
{
	internal sealed class Message : BaseComponent {
    /// <summary>
    /// The cached result of EncodeSections. Once set it is not rebuilt, so section changes made
    /// after the first EncodedBytes call are not seen until Reset clears it.
    /// </summary>
    byte[] encoded = null;
    /// <summary>
    /// The offset in encoded of the next byte ReadBytes copies out.
    /// </summary>
    int readPosition = 0;
    AmqpConnection connection = null;
    SessionState session = null;
    LinkState link = null;
    int flags = 0;
    ItemList sections = new ItemList();
    Header header = null;
    Performative deliveryAnnotations = null;
    Performative messageAnnotations = null;
    Properties properties = null;
    ApplicationProperties applicationProperties = null;
    Performative body = null;
    Performative footer = null;
    string name;
    bool isComplete = false;
    long messageSize = 0;
    /// <summary>
    /// A kind code from GetBodyType, 0 to 19. Code 16 is the only case where EncodeSections keeps
    /// content type and content encoding.
    /// </summary>
    int bodyType = 0;
    bool isAvailable = true;
    /// <summary>
    /// A value of 0 lets SetMessageId edit. A value of 1 or 2 makes EnsureEditable throw 605.
    /// </summary>
    int direction = 0;

    public Message() : base() {
      Reset();
    }

    public SessionState Session() {
      SessionState result = session;
      return(result);
    }

    public LinkState Link() {
      LinkState result = link;
      return(result);
    }

    public void SetConnection(AmqpConnection value) {
      connection = value;
    }

    public void SetSession(SessionState value) {
      session = value;
    }

    public void SetLink(LinkState value) {
      link = value;
    }

    public void SetFlags(int value) {
      flags = value;
    }

    public AmqpFrame GetSection(int index) {
      AmqpFrame result = (AmqpFrame)sections[index];
      return(result);
    }

    public void AddSection(AmqpFrame value) {
      sections.Add(value);
    }

    public int SectionCount() {
      int result = sections.Count;
      return(result);
    }

    public void SetIsComplete(bool value) {
      isComplete = value;
    }

    public bool IsComplete() {
      bool result = isComplete;
      return(result);
    }

    public long MessageSize() {
      long result = this.messageSize;
      return(result);
    }

    public string ContentEncoding() {
      string result = (properties == null) ? "" : properties.ContentEncoding();
      return(result);
    }

    public string ContentType() {
      string result = (properties == null) ? "" : properties.ContentType();
      return(result);
    }

    public string GetIsDirectory() {
      // Returns the message id text from properties, or the empty string when there are no
      // properties. IsConnectionClosed supplies the flag passed to MessageId.
      string result = (properties == null) ? "" : properties.MessageId(IsConnectionClosed());
      return(result);
    }

    public bool IsAvailable() {
      bool result = isAvailable;
      return(result);
    }

    public void SetMessageId(string value) {
      // This runs before properties are created, so a refused edit leaves the message unchanged.
      EnsureEditable();
      if (properties == null) {
        properties = new Properties();
      }
      properties.SetMessageId(value);
    }

    public void SetIsAvailable(bool value) {
      isAvailable = value;
    }

    public void SetMessageSize(long value) {
      this.messageSize = value;
    }

    public void SetDirection(int value) {
      direction = value;
    }

    public int BodyType() {
      int result = bodyType;
      return(result);
    }

    public bool IsConnectionClosed() {
      // True with no connection, or when the connection reports IsSimplifiedJsonFormat.
      // Properties.MessageId uses this flag for ids that are not read through Ai.
      bool result = (connection == null || connection.IsSimplifiedJsonFormat());
      return(result);
    }

    /// <summary>
    /// Header, properties and application properties are copied into new objects, and the body
    /// through Vj. The connection, session, link and sections are assigned directly. Both
    /// annotation sections, the footer, the encoded bytes, readPosition, direction and flags-free
    /// fields of this instance are not taken from other.
    /// </summary>
    public void CopyFrom(Message other) {
      name = other.name;
      if (other.header != null) {
        header = new Header();
        header.rH(other.header);
      }
      if (other.properties != null) {
        properties = new Properties();
        properties.rH(other.properties);
      }
      if (other.applicationProperties != null) {
        applicationProperties = new ApplicationProperties();
        applicationProperties.rH(other.applicationProperties);
      }
      if (other.body != null) {
        body = other.body.Vj();
      }
      isAvailable = other.isAvailable;
      connection = other.connection;
      session = other.session;
      link = other.link;
      flags = other.flags;
      sections = other.sections;
      isComplete = other.isComplete;
      messageSize = other.messageSize;
      bodyType = other.bodyType;
      isAvailable = other.isAvailable;
    }

    /// <summary>
    /// Drops all sections and the encoded cache and rewinds readPosition, so the next EncodedBytes
    /// call encodes afresh. Sections receives a new list rather than being cleared.
    /// </summary>
    public void Reset() {
      header = null;
      deliveryAnnotations = null;
      messageAnnotations = null;
      properties = null;
      applicationProperties = null;
      body = null;
      footer = null;
      name = "";
      encoded = null;
      readPosition = 0;
      session = null;
      link = null;
      flags = 0;
      sections = new ItemList();
      isComplete = false;
      messageSize = 0L;
      bodyType = 0;
      isAvailable = true;
      direction = 0;
      connection = null;
    }

    /// <summary>
    /// Writes header, properties, application properties and body, in that order. The annotation
    /// sections and the footer are not written here.
    /// </summary>
    byte[] EncodeSections() {
      PacketBuffer buffer = new PacketBuffer();
      byte[] result;
      if (header != null) {
        buffer.Append(header.Encode());
      }
      if (properties != null) {
        // For any body type other than 16, content type and encoding are nulled before encoding.
        // The change stays on the properties object.
        if (bodyType != 16) {
          properties.SetContentType(null);
          properties.SetContentEncoding(null);
        }
        buffer.Append(properties.Encode());
      }
      if (applicationProperties != null) {
        buffer.Append(applicationProperties.Encode());
      }
      if (body != null) {
        buffer.Append(body.Encode());
      }
      result = buffer.ToArray();
      return(result);
    }

    public int ReadPosition() {
      int result = readPosition;
      return(result);
    }

    public byte[] EncodedBytes() {
      byte[] result;
      // Encodes only on first use, and later calls return the same array.
      if (encoded == null) {
        encoded = EncodeSections();
      }
      result = encoded;
      return(result);
    }

    public long EncodedLength() {
      long result = EncodedBytes().Length;
      return(result);
    }

    public long RemainingLength() {
      // For example, 300 encoded bytes with readPosition 120 leave 180.
      long result = EncodedLength() - readPosition;
      return(result);
    }

    /// <summary>
    /// Copies at most count bytes to the start of buffer and advances readPosition, returning -1
    /// once nothing remains. For example, with 180 bytes left and count 128, it copies 128, then
    /// 52, then returns -1.
    /// </summary>
    public int ReadBytes(byte[] buffer, int count) {
      int length, result;
      // RemainingLength calls EncodedBytes, which is what fills encoded before the copy below
      // reads it directly.
      bool hasData = (RemainingLength() > 0);
      if (!hasData) {
        result = -1;
      } else {
        length = (int)((RemainingLength() > count) ? count : RemainingLength());
        IoUtil.CopyRange(encoded, readPosition, buffer, 0, length);
        readPosition += length;
        result = length;
      }
      return(result);
    }

    /// <summary>
    /// Joins the m() bytes of every added frame into one buffer before decoding, so a section may
    /// span frame boundaries.
    /// </summary>
    public void DecodeSections() {
      PacketBuffer buffer = new PacketBuffer();
      int index = 0;
      for (;(index < SectionCount());) {
        buffer.Append(GetSection(index).m());
        index++;
      }
      buffer.Rewind();
      for (;(buffer.RemainingCount() > 0);) {
        Performative section = new Performative();
        section.re(buffer);
        // Routing by descriptor: 112 is the header, 113 and 114 are kept as delivery and message
        // annotations, 115 is properties, 116 is application properties, 117 to 119 are the body
        // and 120 is the footer. Anything else throws 601. A repeated descriptor overwrites the
        // earlier section.
        long descriptor = section.j().Aw();
        if (!(descriptor == 112)) {
          if (!(descriptor == 113)) {
            if (!(descriptor == 114)) {
              if (!(descriptor == 115)) {
                if (!(descriptor == 116)) {
                  if (!(descriptor == 119 || descriptor == 117 || descriptor == 118)) {
                    if (!(descriptor == 120)) {
                      throw new ArchiveException(601, "Malformed data.");
                    }
                    footer = section;
                  } else {
                    this.body = section;
                    // Only a body section sets bodyType, derived from the n() code of that
                    // section.
                    bodyType = GetBodyType(section);
                  }
                } else {
                  applicationProperties = new ApplicationProperties();
                  applicationProperties.rH(section);
                }
              } else {
                properties = new Properties();
                properties.rH(section);
              }
            } else {
              messageAnnotations = section;
            }
          } else {
            deliveryAnnotations = section;
          }
        } else {
          header = new Header();
          header.rH(section);
        }
      }
    }

    /// <summary>
    /// Returns a flat array sized by o(), with names in even slots and value text in odd slots. It
    /// is empty when there are no application properties.
    /// </summary>
    public string[] ApplicationPropertyPairs() {
      string[] pairs;
      int index;
      Performative value;
      string[] result;
      if (applicationProperties == null) {
        result = new string[0];
      } else {
        pairs = new string[applicationProperties.o()];
        index = 0;
        // Steps two entries at a time: entry index gives the name through Ai, and entry index + 1
        // gives the value.
        for (;(index < applicationProperties.o());) {
          pairs[index] = applicationProperties.r(index).Ai();
          value = applicationProperties.r((index + 1));
          // The first check that holds picks the getter used for the text. A value for which Y()
          // holds shows as "(null)".
          if (value.Y()) {
            pairs[(index + 1)] = "(null)";
          } else if (value.H()) {
            pairs[(index + 1)] = "" + value.d();
          } else if (value.p()) {
            pairs[(index + 1)] = "" + value.E();
          } else if (value.z()) {
            pairs[(index + 1)] = "" + value.AU();
          } else if (value.AA()) {
            pairs[(index + 1)] = "" + value.AV();
          } else if (value.Am()) {
            pairs[(index + 1)] = "" + value.Aw();
          } else if (value.Aq()) {
            pairs[(index + 1)] = "" + value.Ao();
          } else if (value.AS()) {
            pairs[(index + 1)] = "" + value.An();
          } else if (value.Ax()) {
            pairs[(index + 1)] = "" + value.Ac();
          } else if (value.Aj()) {
            pairs[(index + 1)] = "" + value.AG();
          } else if (value.Az()) {
            pairs[(index + 1)] = "" + value.VU();
          } else {
            // Any other value falls back to Ai. An ArchiveException there stores its A() text in
            // that slot instead of failing the whole array.
            try {
              pairs[(index + 1)] = applicationProperties.r((index + 1)).Ai();
            } catch (ArchiveException ex) {
              pairs[(index + 1)] = ex.A();
            }
          }
          index += 2;
        }
        result = pairs;
      }
      return(result);
    }

    void EnsureEditable() {
      if (direction == 1) {
        throw new ArchiveException(605, "Outgoing messages cannot be edited.");
      }
      if (direction == 2) {
        throw new ArchiveException(605, "Incoming messages cannot be edited.");
      }
    }

    /// <summary>
    /// Maps the n() code of a section to a body type from 0 to 19. Several codes share a type; for
    /// example, 160 and 176 both give 16. Any code not listed gives 19.
    /// </summary>
    int GetBodyType(Performative section) {
      int result;
      switch (section.n()) {
        case 64: {
          result = 0;
          break;
        }
        case 65:
        case 66:
        case 86: {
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
        case 112:
        case 67:
        case 82: {
          result = 4;
          break;
        }
        case 128:
        case 68:
        case 83: {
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
        case 113:
        case 84: {
          result = 8;
          break;
        }
        case 129:
        case 85: {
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
        case 132:
        case 148:
        case 116: {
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
        case 160:
        case 176: {
          result = 16;
          break;
        }
        case 161:
        case 177: {
          result = 17;
          break;
        }
        case 163:
        case 179: {
          result = 18;
          break;
        }
        default: {
          result = 19;
          break;
        }
      }
      return(result);
    }

	}
}
