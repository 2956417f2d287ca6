/*
 * Converts protocol frames between bytes and objects. ReadFrame waits until a whole frame is
 * buffered. The byte[] constructor splits it into an eight-byte fixed header (size, header length,
 * flags, frame id), an extended header, an optional typed body and trailing data, and Encode
 * writes the same layout back out. Header length is counted in 4-byte words and covers the fixed
 * and extended headers together; layout errors raise PgpException with code 601.
 */
namespace Compression {

  sealed class Frame {

    // Contained
    private int frameSize;
    private int headerLength;
    private int frameId;
    private byte[] extendedHeader;
    private AmqpValue body;
    private int padding = 0;
    private int flags = 0;
    private byte[] data;

    // State
    private LinkEndpointState sinkHandler = null;
    private AmqpSession sentCallback = null;
    private MessageTransfer receivedCallback = null;

    public Frame() {
    }

    public Frame(byte[] bytes) {
      ByteBuffer buffer = new ByteBuffer(bytes);
      frameSize = buffer.z();
      this.headerLength = (buffer.c() & 0xFF);
      flags = (buffer.c() & 0xFF);
      frameId = (buffer.k() & 0xFFFF);

      // Header length includes the eight fixed bytes, so a value of 3 leaves 4 extended bytes; a
      // value below 2 gives a negative length and is rejected, as is one larger than fxk minus V.
      int extendedLength = this.headerLength*4 - 8;
      if (extendedLength < 0 || extendedLength > buffer.fxk - buffer.V) {
        throw new PgpException(601,
          "Malformed frame; invalid header length.");
      }
      this.extendedHeader = buffer.tk(extendedLength);
      // The body is decoded only when h() is positive, otherwise GetBody stays null; whatever
      // follows the body becomes data.
      if (buffer.h() > 0)
        body = DecodeBody(buffer);
      this.data = buffer.tk(buffer.fxk - buffer.V);
    }

    public int GetFrameId() {
      int id = frameId;
      return id;
    }

    public byte[] GetData() {
      byte[] bytes = data;
      return bytes;
    }

    public AmqpValue GetBody() {
      AmqpValue value = body;
      return value;
    }

    /// <summary>
    /// Returns 0 when no body was decoded or set, otherwise the body's own oS() value.
    /// </summary>
    public long GetBodyLength() {
      long length;
      if (body == null)
        length = 0;
      else
        length = body.oS();
      return length;
    }

    public void SetFlags(int value) {
      flags = value;
    }

    public void SetBody(AmqpValue value) {
      this.body = value;
    }

    public void SetFrameId(int id) {
      frameId = id;
    }

    public void SetData(byte[] bytes) {
      data = bytes;
    }

    public void SetSentCallback(AmqpSession callback) {
      sentCallback = callback;
    }

    public void SetSinkHandler(LinkEndpointState handler) {
      sinkHandler = handler;
    }

    public void SetReceivedCallback(MessageTransfer callback) {
      receivedCallback = callback;
    }

    public int GetPadding() {
      int value = padding;
      return value;
    }

    public void SetPadding(int value) {
      padding = value;
    }

    /*
         * Returns the frame as byte[].
         *
         * @return Frame as Byte Array.
         */
    public byte[] Encode() {
      ByteBuffer buffer = new ByteBuffer();

      buffer.th(0);

      // Extended Header Length
      headerLength = (8 + ((extendedHeader == null)?0:extendedHeader.Length))/4;
      if (headerLength > 0xFF) {
        throw new PgpException(601,
          "Malformed frame; extended header is to large.");
      }
      buffer.i(headerLength);

      // Extended Header
      buffer.i(flags);
      // Only the low 16 bits of the id are written, matching the 0xFFFF mask applied when reading.
      buffer.tm(frameId & 0xFFFF);
      if (extendedHeader != null) {
        buffer.c(extendedHeader);
      }

      // Append Main Payload if exists.
      if (body != null) {
        buffer.c(body.qFL());
      }

      // Append Sub Packet if exists.
      if (data != null) {
        buffer.c(data);
      }

      // update Frame size
      buffer.h(0, buffer.fxk);
      byte[] bytes = buffer.v();
      return bytes;
    }

    /*
         * Reads a byte[] to create <code>Frame</code>.
         *
         * @param buffer Buffer to read. This class reads bytes which belongs to this
         * frame. Makes sure data is available before passing.
         * @return Frame Data.
         */
    public static Frame ReadFrame(ResultBuffer buffer) {
      Frame frame;
      // Null means a whole frame is not yet buffered and nothing is consumed, so the same bytes
      // can be read again later.
      if (buffer.h() < 8)
        frame = null;
      else {
        int length = ArrayUtilities.X(buffer.c(0, 4), 0, 4);
        // The size includes the eight-byte fixed header, so a smaller value is corrupt rather than
        // incomplete and throws instead of returning null.
        if (length < 8) {
          throw new PgpException(601,
            "Malformed frame; invalid frame length.");
        }
        if (buffer.h() < length)
          frame = null;
        else {
          Frame read = new Frame(buffer.c(0, length));
          // Reached only after the constructor returns, so a frame that fails to parse throws
          // before this call.
          buffer.G(0, length);
          frame = read;
        }
      }
      return frame;
    }

    /*
         * Factory Method for each Packet Types.
         */
    private AmqpValue DecodeBody(ByteBuffer buffer) {
      // Grab the packet type.
      AmqpValue value = new AmqpValue();
      value.nw(buffer);
      // Codes 16 to 24, 64, 65 and 68 pick a section subclass that receives the decoded value
      // through ns; any other code returns the generic value as it is.
      long type = value.f().yu();
      AmqpValue section;
      if (type == 16) {
        section = new HeaderSection();
      } else if (type == 17) {
        section = new MessageAnnotationsSection();
      } else if (type == 18) {
        section = new MessageProperties();
      } else if (type == 19) {
        section = new FlowFrame();
      } else if (type == 20) {
        section = new TransferFrame();
      } else if (type == 21) {
        section = new DispositionFrame();
      } else if (type == 22) {
        section = new RejectSection();
      } else if (type == 23) {
        section = new ErrorHolderSection();
      } else if (type == 24) {
        section = new ErrorInfoSection();
      } else if (type == 64) {
        section = new StringListSection();
      } else if (type == 65) {
        section = new SaslMechanismSection();
      } else if (type == 68) {
        section = new SaslCodeSection();
      } else
        return value;
      section.ns(value);
      return section;
    }
  }
}
