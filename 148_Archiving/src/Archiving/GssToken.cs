/*
 * Builds and parses two kinds of GSS wrap tokens. GssToken and its WrapToken subclass carry a
 * token header, a wrap header, an 8-byte field kept in Confounder and a checksum. CipherToken and
 * SealedToken carry a 16-byte WrapHeader followed by one data array. On the sending side a
 * constructor takes the next sequence number from the GssSecurityContext and computes the
 * checksum, then WriteTo, GetBytes or ToBytes serialises the token. On the receiving side a
 * byte-array constructor splits the token into fields, and WrapToken.GetHeaderLength or
 * SealedToken.GetPlainText verifies the checksum and returns the message. The GssContextFlags
 * object is shared state: header parsing sets its UsesChecksum flag, and later steps read that
 * flag to choose between the plain path and the Crypto path.
 */
using System;
using System.Data.SqlClient;
using System.Security.Cryptography;

namespace Archiving
{
  internal abstract class GssToken
  {
    
    /// <summary>
    /// Writes, in order, a token header sized for the header section plus the subclass payload, a
    /// newly built 513 wrap header, the 8 bytes held in Confounder, and the checksum. ChecksumState
    /// is replaced here with a new header built from Context and Crypto.
    /// </summary>
    public void WriteToken(TokenWriter writer)
    {
      GssTokenHeader header = new GssTokenHeader(GetHeaderLength() + GetPayloadSize());
      ChecksumState = new GssWrapHeader(513, Context, Crypto);
      
      header.WriteHeader(writer);
      ChecksumState.WriteHeaderTo(writer);
      writer.vQ(this.Confounder);
      writer.vQ(Checksum);
    }

    /// <summary>
    /// Size of the section between the token header and the payload: 16 fixed bytes plus the
    /// checksum length for Key's encryption type, e.g. 24 when that length is 8. Key must already
    /// be set.
    /// </summary>
    protected int GetHeaderLength()
    {
      int length = 16 + KerberosCipher.GetChecksumLength(Key.GetEncryptionType());
      return length;
    }

    /// <summary>
    /// Sending-side constructor. The roles are swapped: the GssSecurityContext becomes Key and the
    /// flags object becomes Context. Each call draws one number from context.NextSequenceNumber(),
    /// so building a token advances the context's sequence.
    /// </summary>
    protected GssToken(int tokenSize, GssSecurityContext context, GssContextFlags flags)
    {
      TokenSize = tokenSize;
      Context = flags;
      Key = context;
      this.isOpen = context.IsOpen();
      Crypto = context.GetCipherState();
      SequenceNumber = context.NextSequenceNumber();
    }

    public GssSecurityContext Key;

    public GssWrapHeader ChecksumState = null;
    public GssContextFlags Context = null;
    public byte[] Checksum = null;

    public int TokenSize = 0;
    public byte[] Confounder = null;

    public byte[] Sequence = null;

    private bool isOpen = true;
    protected KerberosCipher Crypto;

    protected abstract int GetPayloadSize();
    public static byte[] Zeros = new byte[8];

    protected int SequenceNumber;
    public GssTokenHeader TokenBuffer = null;
    /// <summary>
    /// Receiving-side constructor. It reads the token header, the wrap header, 8 bytes into
    /// Confounder, and then a checksum whose length comes from the context's encryption type. Key
    /// is not assigned here. WrapToken sets it right after this returns, and GetHeaderLength,
    /// GetSequenceNumber and the checksum code depend on it.
    /// </summary>
    protected GssToken(byte[] token, GssSecurityContext context, GssContextFlags flags)
    {
      Context = flags;
      Crypto = context.GetCipherState();
      PacketReader reader = new PacketReader(token);
      
      TokenBuffer = new GssTokenHeader(reader);
      bool open = this.isOpen;
      if (!open)
      {
        flags.SetUsesChecksum(false);
      }
      // GssWrapHeader reads from the same reader, so it must come after the token header and
      // before the Confounder and checksum reads.
      ChecksumState = new GssWrapHeader(reader, flags);
      this.Confounder = reader.vE(8);
      Checksum = reader.vE(KerberosCipher.GetChecksumLength(context.GetEncryptionType()));
    }

    /// <summary>
    /// Decodes the sequence number from the start of Sequence. It uses IPacketReader.H for
    /// encryption type 23 and IPacketReader.f otherwise, matching the BufferWriter.A or
    /// BufferWriter.r choice in ComposeToken. Sequence is only filled by ComposeToken or
    /// VerifyChecksum, so one of them must run first.
    /// </summary>
    public int GetSequenceNumber()
    {
      int number = 0;
      int result;
      bool check = !(Key.GetEncryptionType() == 23);
      if (!check)
      {
        number = IPacketReader.H(this.Sequence, 0);
      }
      else
      {
        number = IPacketReader.f(this.Sequence, 0);
      }
      result = number;
      return result;
    }

    
    /// <summary>
    /// Recomputes the checksum and throws if it differs from the received Checksum. On a match, it
    /// derives Sequence from the 8 received Confounder bytes, keyed by that checksum; this is the
    /// receiving counterpart of the last step of ComposeToken. It returns true only when bytes 4 to
    /// 7 of Sequence are all 0xFF.
    /// </summary>
    protected bool VerifyChecksum(byte[] confounder, byte[] data, int offset, int length, byte[] padding)
    {
      byte[] computed = this.CalculateChecksum(confounder, data, offset, length, padding);
      byte filler;
      bool result;
      bool check = KerberosCipher.BytesEqual(computed, Checksum);
      if (!check)
      {
        throw ExceptionFactory.CreateDefaultError(new ErrorReport("GSS Checksum verify failed."));
      }
      this.Sequence = Crypto.ComputeChecksum(computed, this.Confounder, 0, 8);
      filler = 255;
      check = this.Sequence[4] != filler || this.Sequence[5] != filler || this.Sequence[6] != filler || !(this.Sequence[7] == filler);
      if (!check)
      {
        result = true;
      }
      else
      {
        result = false;
      }
      return result;
    }

    /// <summary>
    /// Sending-side build. It clears the flags, forces checksum-only mode when the context was not
    /// open, and builds the 513 wrap header, which must exist before CalculateChecksum reads its
    /// bytes. It then checksums the header plus confounder, the data slice and the padding.
    /// Sequence starts as 8 zero bytes with SequenceNumber written at offset 0. Confounder ends up
    /// holding Sequence transformed under the checksum as key.
    /// </summary>
    protected void ComposeToken(byte[] confounder, byte[] data, int offset, int length, byte[] padding)
    {
      Context.SetFlags(0);
      bool check = this.isOpen;
      if (!check)
      {
        Context.SetUsesChecksum(false);
      }
      ChecksumState = new GssWrapHeader(513, Context, Crypto);
      Checksum = this.CalculateChecksum(confounder, data, offset, length, padding);
      this.Sequence = new byte[8];
      check = !(Key.GetEncryptionType() == 23);
      if (!check)
      {
        BufferWriter.A(this.Sequence, 0, SequenceNumber);
      }
      else
      {
        BufferWriter.r(this.Sequence, 0, SequenceNumber);
      }
      this.Confounder = Crypto.ComputeKeyedChecksum(Checksum, this.Sequence, 0, 8);
    }

    /// <summary>
    /// The checksum input is the wrap header bytes, then the confounder when it is non-null, then
    /// the data slice and the padding. The algorithm comes from the header's senderSequence field
    /// and the key usage choice from its tokenId.
    /// </summary>
    private byte[] CalculateChecksum(byte[] confounder, byte[] data, int offset, int length, byte[] padding)
    {
      byte[] header = ChecksumState.headerBytes;
      byte[] prefix = confounder;
      byte[] combined = header;
      byte[] checksum;
      bool check = prefix == null;
      if (!check)
      {
        combined = new byte[header.Length + prefix.Length];
        ArrayUtil.n(header, 0, combined, 0, header.Length);
        ArrayUtil.n(prefix, 0, combined, header.Length, prefix.Length);
      }
      checksum = ComputeSignature(ChecksumState.senderSequence, combined, padding, data, offset, length, ChecksumState.tokenId);
      return checksum;
    }

    /// <summary>
    /// Dispatches on the signing algorithm value. Value 0 hashes header, data slice and trailer
    /// with MD5. Value 4352 uses the keyed rc4hmac checksum below and keeps its first 8 bytes.
    /// Values 512 and 1024 are rejected with the value written into the message, and any other
    /// value throws.
    /// </summary>
    private byte[] ComputeSignature(int algorithm, byte[] header, byte[] trailer, byte[] data, int offset, int length, int tokenId)
    {
      TokenWriter writer;
      byte[] buffer;
      int bufferOffset, bufferLength, position, keyUsage;
      byte[] fullChecksum, truncated;
      TokenWriter algorithmWriter;
      byte[] result;
      bool check;
      switch (algorithm)
      {
        case 0:
          writer = new TokenWriter();
          writer.vQ(header);
          writer.hB(data, offset, length);
          check = trailer == null;
          if (!check)
          {
            writer.vQ(trailer);
          }
          result = CryptoHelper.HashWithAlgorithm("MD5", writer.FW());
          break;
        case 4352:
          // When neither header nor trailer is present, the caller's array is used in place;
          // otherwise the parts are copied into one buffer. For example, a 16-byte header, 5 data
          // bytes and a 3-byte trailer make a 24-byte buffer, with data at 16..20 and the trailer
          // at 21..23.
          check = header != null || trailer != null;
          if (!check)
          {
            buffer = data;
            bufferLength = length;
            bufferOffset = offset;
          }
          else
          {
            bufferLength = (header != null ? header.Length : 0) + length + (trailer != null ? trailer.Length : 0);
            buffer = new byte[bufferLength];
            position = 0;
            check = header == null;
            if (!check)
            {
              ArrayUtil.n(header, 0, buffer, 0, header.Length);
              position = header.Length;
            }
            ArrayUtil.n(data, offset, buffer, position, length);
            position += length;
            check = trailer == null;
            if (!check)
            {
              ArrayUtil.n(trailer, 0, buffer, position, trailer.Length);
            }
            bufferOffset = 0;
          }
          // Key usage is 23 unless the token id is 257, which uses 15. MapKeyUsage later turns 23
          // into 13 before it is hashed.
          keyUsage = 23;
          check = !(tokenId == 257);
          if (!check)
          {
            keyUsage = 15;
          }
          fullChecksum = ComputeRc4HmacChecksum(Key.GetSubKey(), keyUsage, buffer, bufferOffset, bufferLength);
          truncated = new byte[8];
          ArrayUtil.n(fullChecksum, 0, truncated, 0, truncated.Length);
          result = truncated;
          break;
        case 512:
        case 1024:
          algorithmWriter = new TokenWriter();
          algorithmWriter.vR(algorithm);
          throw ExceptionFactory.CreateDefaultError(new ErrorReport("Deprecate encrypt type. (SGN ALG [" + StringUtil2.SW(algorithmWriter.FW()) + "])"));
        default:
          throw ExceptionFactory.CreateDefaultError(new ErrorReport("Unsupported signing algorithm: " + algorithm));
      }
      return result;
    }

    /// <summary>
    /// Two-step keyed digest. First, a signature key is made by HMAC-MD5 of the key over the
    /// "signaturekey" label bytes plus one trailing zero byte (the extra array slot keeps its
    /// default). Then the MD5 of the 4-byte key usage followed by the data slice is keyed again
    /// with that signature key. Only the label step is inside the try block.
    /// </summary>
    private byte[] ComputeRc4HmacChecksum(byte[] key, int keyUsage, byte[] data, int offset, int length)
    {
      byte[] signatureKey = null;
      byte[] label;
      byte[] labelBytes;
      try
      {
        label = StringUtil2.Bh("signaturekey");
        labelBytes = new byte[label.Length + 1];
        ArrayUtil.n(label, 0, labelBytes, 0, label.Length);
        signatureKey = HmacProvider.O("HMACMD5", key, labelBytes);
      }
      catch (System.Exception ex)
      {
        throw ExceptionFactory.ConvertException(ex, new ErrorReport("Calculate rc4hmac Checkum Failed!"));
      }
      byte[] usageBytes = this.EncodeKeyUsage(keyUsage);
      TokenWriter writer = new TokenWriter();
      writer.vQ(usageBytes);
      writer.hB(data, offset, length);
      byte[] message = writer.FW();
      byte[] digest = CryptoHelper.HashWithAlgorithm("MD5", message);
      byte[] mac = HmacProvider.O("HMACMD5", signatureKey, digest);
      byte[] truncated, result;
      // A 16-byte MAC is returned as is, a longer one is cut to its first 16 bytes, and a shorter
      // one throws.
      bool check = !(mac.Length == 16);
      if (!check)
      {
        result = mac;
      }
      else
      {
        check = mac.Length <= 16;
        if (!check)
        {
          truncated = new byte[16];
          ArrayUtil.n(mac, 0, truncated, 0, truncated.Length);
          result = truncated;
        }
        else
        {
          throw ExceptionFactory.CreateDefaultError(new ErrorReport("rc4hmac: checksum size too short: " + mac.Length + "; expecting : 16"));
        }
      }
      return result;
    }

    /// <summary>
    /// Packs the mapped key usage least significant byte first; e.g. usage 23 maps to 13 and
    /// becomes {13, 0, 0, 0}.
    /// </summary>
    private byte[] EncodeKeyUsage(int keyUsage)
    {
      int usage = MapKeyUsage(keyUsage);
      byte[] bytes = new byte[4];
      bytes[0] = (byte)(usage & 0xFF);
      bytes[1] = (byte)((usage >> 8) & 0xFF);
      bytes[2] = (byte)((usage >> 16) & 0xFF);
      bytes[3] = (byte)((usage >> 24) & 0xFF);
      byte[] result = bytes;
      return result;
    }

    /// <summary>
    /// Rewrites usages 3 and 9 to 8 and usage 23 to 13; every other value passes through unchanged.
    /// </summary>
    private int MapKeyUsage(int keyUsage)
    {
      int result;
      switch (keyUsage)
      {
        case 3:
          result = 8;
          break;
        case 9:
          result = 8;
          break;
        case 23:
          result = 13;
          break;
        default:
          result = keyUsage;
          break;
      }
      return result;
    }
  }

  /// <summary>
  /// GssToken whose payload is an 8-byte confounder, the message, and padding whose bytes state its
  /// length. The first constructor builds a token to send. The second keeps the received bytes, and
  /// its byte[] GetHeaderLength, which hides the base int method, unwraps and verifies them.
  /// </summary>
  internal class WrapToken : GssToken
  {

    public byte[] TokenBytes = null;

    public byte[] MessageData = null;

    public byte[] WrapConfounder = null;

    public byte[] PaddingBytes = null;

    private int payloadLength = 0;
    private int dataOffset = 0;
    private int dataLength = 0;
    /// <summary>
    /// Index n holds n bytes, each of value n, for n from 1 to 8. Index 0 is null, so a pad length
    /// of 0 fails the padding check where the table is read.
    /// </summary>
    public static byte[][] PaddingTable;

    /// <summary>
    /// The payload length counts confounder, message and padding. For example, 13 message bytes
    /// with a non-23 encryption type get 3 padding bytes, giving 8 + 13 + 3 = 24. Key is already
    /// set by the base constructor, as GetPadding needs. ComposeToken runs last because it uses the
    /// confounder and the padding.
    /// </summary>
    public WrapToken(int tokenSize, byte[] data, int offset, int length, GssSecurityContext context, GssContextFlags flags) : base(tokenSize, context, flags)
    {
      this.WrapConfounder = CryptoHelper.GenerateRandomBytes(8);
      this.PaddingBytes = this.GetPadding(length);
      this.payloadLength = this.WrapConfounder.Length + length + this.PaddingBytes.Length;
      dataOffset = offset;
      this.dataLength = length;
      MessageData = data;
      Key = context;
      Context = flags;
      ComposeToken(this.WrapConfounder, MessageData, offset, length, this.PaddingBytes);
    }

    public WrapToken(byte[] token, GssSecurityContext context, GssContextFlags flags) : base(token, context, flags)
    {
      Key = context;
      Context = flags;
      TokenBytes = token;
      // Key must be assigned first, because base.GetHeaderLength reads its encryption type. The
      // payload length is the token header's stated payload minus the fixed header section and the
      // checksum.
      this.payloadLength = TokenBuffer.GetPayloadLength() - base.GetHeaderLength();
    }

    /// <summary>
    /// Unwraps a received token and returns the message. The payload starts after the token header
    /// and the base header section. It must hold at least the 8-byte confounder and fit inside
    /// TokenBytes. When GetUsesChecksum is true, the payload goes to Crypto.EncryptData with this
    /// token; otherwise it is read directly.
    /// </summary>
    public byte[] GetHeaderLength()
    {
      int start = TokenBuffer.GetHeaderLength() + base.GetHeaderLength();
      if (this.payloadLength < 8 || start < 0 || start > TokenBytes.Length - this.payloadLength)
      {
        throw ExceptionFactory.CreateDefaultError(new ErrorReport("GSS Wrap Token length error!"));
      }
      byte[] buffer = new byte[this.payloadLength];
      this.WrapConfounder = new byte[8];
      int padLength;
      byte[] plain, result;
      bool check = !Context.GetUsesChecksum();
      if (!check)
      {
        Crypto.EncryptData(this, TokenBytes, start, this.payloadLength, buffer, 0);
      }
      else
      {
        ArrayUtil.n(TokenBytes, start, this.WrapConfounder, 0, 8);
        // The pad length comes from the final payload byte. A byte read as an int is 0..255, so
        // values above 8 are reduced modulo 8 (e.g. 10 becomes 2). A result of 0 finds the null
        // table entry and throws.
        padLength = TokenBytes[start + this.payloadLength - 1];
        check = padLength >= 0;
        if (!check)
        {
          padLength = 0;
        }
        check = padLength <= 8;
        if (!check)
        {
          padLength %= 8;
        }
        this.PaddingBytes = PaddingTable[padLength];
        check = this.PaddingBytes != null && this.payloadLength - 8 - padLength >= 0;
        if (!check)
        {
          throw ExceptionFactory.CreateDefaultError(new ErrorReport("GSS Wrap Token padding error!"));
        }
        // Copies only the message, skipping the 8-byte confounder and the padding. With a payload
        // of 24 and a pad length of 3, 13 bytes go to buffer[0].
        ArrayUtil.n(TokenBytes, start + 8, buffer, 0, this.payloadLength - 8 - padLength);
      }
      // Checked after both branches, so the Crypto path is also held to usable padding before the
      // checksum is verified.
      check = this.PaddingBytes != null && this.payloadLength - 8 - this.PaddingBytes.Length >= 0;
      if (!check)
      {
        throw ExceptionFactory.CreateDefaultError(new ErrorReport("GSS Wrap Token padding error!"));
      }
      // VerifyChecksum throws on a checksum mismatch itself; a false return means the recovered
      // sequence bytes lacked the 0xFF tail.
      check = VerifyChecksum(this.WrapConfounder, buffer, 0, this.payloadLength - 8 - this.PaddingBytes.Length, this.PaddingBytes);
      if (!check)
      {
        throw ExceptionFactory.CreateDefaultError(new ErrorReport("Corrupt checksum or sequence number in Wrap token"));
      }
      plain = new byte[this.payloadLength - this.WrapConfounder.Length - this.PaddingBytes.Length];
      ArrayUtil.n(buffer, 0, plain, 0, plain.Length);
      result = plain;
      return result;
    }

    public byte[] GetBytes()
    {
      TokenWriter writer = new TokenWriter();
      WriteTo(writer);
      byte[] bytes = writer.FW();
      return bytes;
    }

    /// <summary>
    /// Writes the base headers, then the body. With GetUsesChecksum false, the confounder, message
    /// slice and padding are written unchanged; otherwise Crypto.EncryptToken writes them. The same
    /// flag picks the branch when GetHeaderLength reads a token.
    /// </summary>
    public void WriteTo(TokenWriter writer)
    {
      WriteToken(writer);
      bool check = Context.GetUsesChecksum();
      if (!check)
      {
        writer.vQ(this.WrapConfounder);
        writer.hB(MessageData, dataOffset, this.dataLength);
        writer.vQ(this.PaddingBytes);
      }
      else
      {
        Crypto.EncryptToken(this, this.WrapConfounder, MessageData, dataOffset, this.dataLength, this.PaddingBytes, writer);
      }
    }

    protected override int GetPayloadSize()
    {
      int size = this.payloadLength;
      return size;
    }

    /// <summary>
    /// Encryption type 23 always uses the single padding byte {1}. Other types pad to a multiple of
    /// 8 with 1 to 8 bytes. A length of 13 gives {3,3,3}, and a length of 16 gives a full 8 bytes
    /// rather than none.
    /// </summary>
    private byte[] GetPadding(int length)
    {
      int padLength = 0;
      byte[] padding;
      bool check = !(Key.GetEncryptionType() == 23);
      if (!check)
      {
        padLength = 1;
      }
      else
      {
        padLength = length % 8;
        padLength = 8 - padLength;
      }
      padding = PaddingTable[padLength];
      return padding;
    }

    static WrapToken()
    {
      byte[][] table = new byte[9][];
      table[1] = new byte[]{1};
      table[2] = new byte[]{2, 2};
      table[3] = new byte[]{3, 3, 3};
      table[4] = new byte[]{4, 4, 4, 4};
      table[5] = new byte[]{5, 5, 5, 5, 5};
      table[6] = new byte[]{6, 6, 6, 6, 6, 6};
      table[7] = new byte[]{7, 7, 7, 7, 7, 7, 7};
      table[8] = new byte[]{8, 8, 8, 8, 8, 8, 8, 8};
      PaddingTable = table;
    }
  }

  /// <summary>
  /// Fixed 16-byte header for CipherToken. It holds the token id at offset 0, flag bits in byte 2,
  /// a 0xFF filler in byte 3, bytes 4 to 7 whose use depends on the token id, and the sequence seed
  /// from offset 12.
  /// </summary>
  internal class WrapHeader
  {

    public int TokenId;

    public byte[] HeaderBytes;

    /// <summary>
    /// When building, byte 2 gets the value 2 if sealed. For token id 1284, bytes 4 to 7 start at
    /// zero and PrepareEncryption may fill them later. For 1028 they are set to 0xFF, and other ids
    /// keep the array's default zeros.
    /// </summary>
    public WrapHeader(int tokenId, bool isSealed, CipherToken token)
    {
      TokenId = tokenId;
      HeaderBytes = new byte[16];
      BufferWriter.y(HeaderBytes, 0, TokenId);
      int flags = isSealed ? 2 : 0;
      HeaderBytes[2] = (byte)flags;
      HeaderBytes[3] = 255;
      int index;
      bool check = !(TokenId == 1284);
      if (!check)
      {
        HeaderBytes[4] = 0;
        HeaderBytes[5] = 0;
        HeaderBytes[6] = 0;
        HeaderBytes[7] = 0;
      }
      else
      {
        check = !(TokenId == 1028);
        if (!check)
        {
          for (index = 4; index < 8; index++)
          {
            HeaderBytes[index] = 255;
          }
        }
      }
      BufferWriter.A(HeaderBytes, 12, token.SequenceSeed);
    }

    /// <summary>
    /// Parsing fills the owning token as a side effect, so token.Context must already be set. Bit 0
    /// of byte 2 must be set, or the token is rejected. UsesChecksum becomes true only when bit 1
    /// is set and the id is 1284. For 1284, byte 3 must be 0xFF, and ExtraCount and RotationCount
    /// are read from offsets 4 and 6.
    /// </summary>
    public WrapHeader(PacketReader reader, CipherToken token)
    {
      HeaderBytes = reader.vE(16);
      TokenId = IPacketReader.w(HeaderBytes, 0);
      int expected = 1;
      int acceptorFlag = HeaderBytes[2] & 1;
      int sealedFlag;
      bool check = acceptorFlag == expected;
      if (!check)
      {
        throw ExceptionFactory.CreateDefaultError(new ErrorReport("GSS Wrap Token Acceptor Flag Error!"));
      }
      sealedFlag = HeaderBytes[2] & 2;
      check = sealedFlag != 2 || !(TokenId == 1284);
      if (!check)
      {
        token.Context.SetUsesChecksum(true);
      }
      else
      {
        token.Context.SetUsesChecksum(false);
      }
      check = !(TokenId == 1284);
      if (!check)
      {
        check = (HeaderBytes[3] & 255) == 255;
        if (!check)
        {
          throw ExceptionFactory.CreateDefaultError(new ErrorReport("GSS Wrap Token Defective Token Filler!"));
        }
        token.ExtraCount = IPacketReader.w(HeaderBytes, 4);
        token.RotationCount = IPacketReader.w(HeaderBytes, 6);
      }
      token.Context.SetFlags(0);
      token.SequenceSeed = IPacketReader.H(HeaderBytes, 12);
    }

    public void WriteHeader(TokenWriter writer)
    {
      writer.vQ(HeaderBytes);
    }
  }

  /// <summary>
  /// Token made of a WrapHeader and a single Data array. Data holds either the message plus a
  /// trailing checksum or the output of Crypto, depending on the UsesChecksum flag of Context.
  /// </summary>
  internal class CipherToken
  {

    public GssSecurityContext Key;

    public GssContextFlags Context = null;

    public KerberosCipher Crypto;

    public int TokenType;

    public int SequenceSeed;

    protected WrapHeader Header = null;

    public byte[] Data;

    public int KeyUsage = 0;

    public int ExtraCount = 0;

    public int DataLength;

    public int RotationCount = 0;

    public byte[] ExpectedChecksum;

    /// <summary>
    /// Sending side: as in GssToken, this takes the next sequence number from the context and
    /// stores it as SequenceSeed for the header.
    /// </summary>
    public CipherToken(int tokenType, GssSecurityContext context, GssContextFlags flags)
    {
      this.TokenType = tokenType;
      this.Key = context;
      Context = flags;
      Crypto = context.GetCipherState();
      this.SequenceSeed = context.NextSequenceNumber();
    }

    /// <summary>
    /// Receiving side. Context must be set before WrapHeader is parsed, because the header writes
    /// UsesChecksum, ExtraCount and RotationCount into this token. Only id 1284 is accepted, with
    /// key usage 22. The data length is read from the stream and the data is passed through
    /// RotateData. For the unsealed form, the last checksum-length bytes become ExpectedChecksum.
    /// </summary>
    public CipherToken(byte[] token, GssSecurityContext context, GssContextFlags flags)
    {
      this.Key = context;
      Context = flags;
      Crypto = context.GetCipherState();
      PacketReader reader = new PacketReader(token);
      Header = new WrapHeader(reader, this);
      this.TokenType = Header.TokenId;
      int checksumLength;
      bool check = !(this.TokenType == 1284);
      if (!check)
      {
        this.KeyUsage = 22;
      }
      else
      {
        throw ExceptionFactory.CreateDefaultError(new ErrorReport("Unsupported Token (" + this.TokenType + ")."));
      }
      DataLength = reader.Fm();
      Data = reader.vE(DataLength);
      this.RotateData();
      check = flags.GetUsesChecksum();
      if (!check)
      {
        checksumLength = KerberosCipher.GetChecksumLength(context.GetEncryptionType());
        check = checksumLength >= 0 && Data != null && DataLength >= checksumLength && Data.Length >= DataLength;
        if (!check)
        {
          throw ExceptionFactory.CreateDefaultError(new ErrorReport(GssSecurityContext.DescribeTokenType(this.TokenType) + " : length incorrect!"));
        }
        ExpectedChecksum = new byte[checksumLength];
        ArrayUtil.n(Data, DataLength - checksumLength, ExpectedChecksum, 0, checksumLength);
        // ExtraCount from the header must equal the checksum length, which is the value
        // PrepareEncryption writes into bytes 4 and 5.
        check = checksumLength == this.ExtraCount;
        if (!check)
        {
          throw ExceptionFactory.CreateDefaultError(new ErrorReport(GssSecurityContext.DescribeTokenType(this.TokenType) + " : EC incorrect!"));
        }
      }
    }

    /// <summary>
    /// Rotates Data left by RotationCount modulo DataLength. With 5 bytes [a,b,c,d,e] and a count
    /// of 7, the count becomes 2 and Data becomes [c,d,e,a,b]. Nothing changes for a non-positive
    /// length or a count that is a multiple of the length. RotationCount itself is reduced in
    /// place.
    /// </summary>
    private void RotateData()
    {
      byte[] rotated;
      bool check = DataLength <= 0 || RotationCount % DataLength == 0;
      if (!check)
      {
        RotationCount %= DataLength;
        rotated = new byte[DataLength];
        ArrayUtil.n(Data, RotationCount, rotated, 0, DataLength - RotationCount);
        ArrayUtil.n(Data, 0, rotated, DataLength - RotationCount, RotationCount);
        Data = rotated;
      }
    }

    protected bool VerifyChecksum(byte[] data, int offset, int length)
    {
      byte[] computed = CalculateChecksum(data, offset, length);
      bool result;
      bool check = !KerberosCipher.BytesEqual(computed, ExpectedChecksum);
      if (!check)
      {
        result = true;
      }
      else
      {
        result = false;
      }
      return result;
    }

    /// <summary>
    /// Clears the flags, builds the header with the sealed bit taken from flags, and sets key usage
    /// 24. For the unsealed form it computes the checksum first and only then writes its length
    /// big-endian into bytes 4 and 5 (e.g. 12 becomes 0, 12). The order matters because
    /// CalculateChecksum zeroes bytes 4 to 7 before hashing.
    /// </summary>
    protected void PrepareEncryption(byte[] data, int offset, int length, GssContextFlags flags)
    {
      Context.SetFlags(0);
      Header = new WrapHeader(this.TokenType, flags.GetUsesChecksum(), this);
      this.KeyUsage = 24;
      bool check = flags.GetUsesChecksum();
      if (!check)
      {
        ExpectedChecksum = CalculateChecksum(data, offset, length);
        Header.HeaderBytes[4] = (byte)(ExpectedChecksum.Length >> 8);
        Header.HeaderBytes[5] = (byte)ExpectedChecksum.Length;
      }
    }

    /// <summary>
    /// For unsealed 1284 tokens, bytes 4 to 7 of the header are zeroed in place before hashing, on
    /// both the sending and receiving paths. The checksum therefore covers zeros instead of the
    /// extra and rotation counts.
    /// </summary>
    private byte[] CalculateChecksum(byte[] data, int offset, int length)
    {
      int sealedFlag = Header.HeaderBytes[2] & 2;
      byte[] checksum;
      bool check = sealedFlag != 0 || !(this.TokenType == 1284);
      if (!check)
      {
        Header.HeaderBytes[4] = Header.HeaderBytes[5] = Header.HeaderBytes[6] = Header.HeaderBytes[7] = 0;
      }
      checksum = this.ComputeRawChecksum(Header.HeaderBytes, data, offset, length, this.KeyUsage);
      return checksum;
    }

    /// <summary>
    /// Hashes the data slice followed by the header, header last. Only encryption types 17 and 18
    /// are handled, through Crypto.ComputeSha1Checksum with the context's subkey; any other type
    /// throws.
    /// </summary>
    private byte[] ComputeRawChecksum(byte[] header, byte[] data, int offset, int length, int keyUsage)
    {
      int total = (header != null ? header.Length : 0) + length;
      byte[] buffer = new byte[total];
      ArrayUtil.n(data, offset, buffer, 0, length);
      byte[] checksum;
      bool check = header == null;
      if (!check)
      {
        ArrayUtil.n(header, 0, buffer, length, header.Length);
      }
      switch (this.Key.GetEncryptionType())
      {
        case 17:
        case 18:
          checksum = Crypto.ComputeSha1Checksum(this.Key.GetSubKey(), keyUsage, buffer, 0, total);
          break;
        default:
          throw ExceptionFactory.CreateDefaultError(new ErrorReport("Unsupported etype: " + this.Key.GetEncryptionType()));
      }
      return checksum;
    }
  }

  /// <summary>
  /// CipherToken that carries the message either as data plus checksum or through Crypto with a
  /// 16-byte random confounder. On the receiving side, GetPlainText recovers the message.
  /// </summary>
  internal class SealedToken : CipherToken
  {

    private byte[] randomConfounder = null;

    public SealedToken(int tokenType, byte[] data, int offset, int length, GssSecurityContext context, GssContextFlags flags) : base(tokenType, context, flags)
    {
      randomConfounder = CryptoHelper.GenerateRandomBytes(16);
      // A context that is not open forces the checksum-only form. This check runs before
      // PrepareEncryption builds the header.
      bool check = context.IsOpen();
      if (!check)
      {
        flags.SetUsesChecksum(false);
      }
      // PrepareEncryption must run before either branch. It sets the header that EncryptWithCts
      // uses and, in the unsealed form, the ExpectedChecksum appended below.
      PrepareEncryption(data, offset, length, flags);
      check = flags.GetUsesChecksum();
      if (!check)
      {
        Data = new byte[length + ExpectedChecksum.Length];
        ArrayUtil.n(data, offset, Data, 0, length);
        ArrayUtil.n(ExpectedChecksum, 0, Data, length, ExpectedChecksum.Length);
      }
      else
      {
        Data = Crypto.EncryptWithCts(randomConfounder, Header.HeaderBytes, data, offset, length, this.KeyUsage);
      }
    }

    public SealedToken(byte[] token, GssSecurityContext context, GssContextFlags flags) : base(token, context, flags)
    {
    }

    /// <summary>
    /// Allocates DataLength bytes, lets Unseal fill them and report the message length, then
    /// returns a copy trimmed to that length.
    /// </summary>
    public byte[] GetPlainText()
    {
      byte[] buffer = new byte[DataLength];
      int length = Unseal(buffer, 0);
      byte[] plain = new byte[length];
      ArrayUtil.n(buffer, 0, plain, 0, length);
      byte[] result = plain;
      return result;
    }

    public byte[] ToBytes()
    {
      TokenWriter writer = new TokenWriter();
      WriteTo(writer);
      byte[] bytes = writer.FW();
      return bytes;
    }

    /// <summary>
    /// In the sealed form, Crypto.EncryptIntoBuffer writes into buffer, and the message length is
    /// DataLength minus 16, 16 and the checksum length. For example, 100 - 16 - 16 - 12 = 56, and a
    /// negative result throws. In the unsealed form, the trailing checksum is dropped, the rest is
    /// copied out and then checked against ExpectedChecksum.
    /// </summary>
    private int Unseal(byte[] buffer, int offset)
    {
      int length, result;
      bool check = !base.Context.GetUsesChecksum();
      if (!check)
      {
        Crypto.EncryptIntoBuffer(this, Data, 0, Data.Length, buffer, offset, this.KeyUsage);
        result = DataLength - 16 - 16 - KerberosCipher.GetChecksumLength(this.Key.GetEncryptionType());
        check = result >= 0;
        if (!check)
        {
          throw ExceptionFactory.CreateDefaultError(new ErrorReport("Corrupt length in Wrap token"));
        }
      }
      else
      {
        length = DataLength - KerberosCipher.GetChecksumLength(this.Key.GetEncryptionType());
        ArrayUtil.n(Data, 0, buffer, offset, length);
        check = VerifyChecksum(buffer, offset, length);
        if (!check)
        {
          throw ExceptionFactory.CreateDefaultError(new ErrorReport("Corrupt checksum in Wrap token"));
        }
        result = length;
      }
      return result;
    }

    /// <summary>
    /// Writes the 16 header bytes followed by Data, with no length field in between.
    /// </summary>
    public void WriteTo(TokenWriter writer)
    {
      Header.WriteHeader(writer);
      writer.vQ(Data);
    }
  }
}
