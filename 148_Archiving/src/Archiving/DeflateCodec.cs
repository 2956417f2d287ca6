/*
 * Holds three in-memory helpers for the archive code. DeflateCodec turns byte arrays into
 * compressed chunks and back through a pair of lazily built streams, and it keeps both streams
 * between calls, so successive DeflateChunk calls continue one compressed stream and successive
 * SetInput calls extend one input until Finish closes them. GrowableBufferStream is a byte buffer
 * read from the front and appended at the end, which DeflateCodec feeds to its decoder. TarEntry
 * carries one tar entry's header fields, permission digits and data source.
 */
using System;
using System.IO;

namespace Archiving
{

  /// <summary>
  /// Compression and decompression use separate fields, so one instance can hold both directions at
  /// the same time.
  /// </summary>
  internal sealed class DeflateCodec
  {

    /// <summary>
    /// Compresses the given bytes.
    /// </summary>
    public byte[] Compress(byte[] a)
    {
      // Passes the whole array to DeflateChunk, so a second Compress call continues the same
      // compressed stream rather than starting a new one.
      byte[] bytes = DeflateChunk(a, 0, a.Length);
      return bytes;
    }


    /// <summary>
    /// Compress a partial byte array and return the compressed bytes.
    /// </summary>
    public byte[] DeflateChunk(byte[] bytes, int offset, int count)
    {
      byte[] e;

      try
      {
        // The first call builds the MemoryStream and the DeflateStream and applies
        // compressionLevel; SetCompressionLevel after that point does not reach the stream already
        // built.
        if (outStream == null)
        {
          outStream = new System.IO.MemoryStream();
          compStream = new DeflateStream(outStream);
          compStream.H(true);

          compStream.r(compressionLevel);
        }

        // ddd() is called after the write and before outStream is read, and SetLength(0) then
        // empties outStream, so each call returns only the bytes that reached outStream during
        // that call.
        compStream.kE(bytes, offset, count);
        compStream.ddd();

        e = outStream.ToArray();
        outStream.SetLength(0);

        return e;
      }
      catch (System.IO.IOException ex)
      {
        throw new EdiException(ex);
      }
    }


    /// <summary>
    /// Decompress the given byte arrary.
    /// </summary>
    public byte[] Decompress(byte[] bytes, int offset, int count)
    {
      // Input is queued through SetInput and read back in 2000-byte pieces until InflateChunk
      // returns 0 or less; ArrayComparer collects the pieces through s, and the array from V() is
      // returned.
      SetInput(bytes, offset, count);

      byte[] buffer = new byte[2000];
      ArrayComparer memStream = new ArrayComparer();

      int ret;

      while ((ret = InflateChunk(buffer, 0, buffer.Length)) > 0)
      {
        memStream.s(buffer, 0, ret);
      }

      byte[] decompressedBytes = memStream.V();

      return decompressedBytes;
    }

    /// <summary>
    /// Initializes the decompressor.
    /// </summary>
    public void SetInput(byte[] bytes, int offset, int count)
    {
      try
      {
        // The first call wraps the input in a GrowableBufferStream and a DeflateEncoder, passing
        // true to both dul and duR; later calls append to that buffer, so the encoder sees them as
        // continuing input.
        if (inStream == null)
        {
          inStream = new GrowableBufferStream(ByteConverter.BQ(bytes, offset, count));
          decompressStream = new DeflateEncoder(inStream);
          decompressStream.dul(true);
          decompressStream.duR(true);
        }
        else
        {
          inStream.Write(bytes, offset, count);
        }
      }
      catch (System.IO.IOException e)
      {
        throw new EdiException(e);
      }
    }


    /// <summary>
    /// Decompress the current compressed bytes. This will block until the compressed bytes have been completely read.
    /// </summary>
    public int InflateChunk(byte[] buffer, int offset, int count)
    {
      try
      {
        // Returns the count from the encoder's kQ; Decompress treats 0 or less as the end.
        return decompressStream.kQ(buffer, offset, count);
      }
      catch (System.IO.IOException e)
      {
        throw new EdiException(e);
      }
    }


    /// <summary>
    /// Inidicates that no more bytes will be queued for compression. Flushes the remaining compressed bytes.
    /// </summary>
    public void Finish()
    {
      try
      {
        // Either stream may be null when only one direction was used.
        if (compStream != null)
        {
          compStream.ddm();
        }

        if (decompressStream != null)
        {
          decompressStream.ddm();
        }
      }
      catch (System.IO.IOException e)
      {
        throw new EdiException(e);
      }
    }

    /// <summary>
    /// Sets the compression level.
    /// </summary>
    public void SetCompressionLevel(int level)
    {
      // Takes effect only before the first DeflateChunk call, since the level is applied when
      // compStream is built; the default is 4.
      compressionLevel = level;
    }

    private System.IO.MemoryStream outStream = null;
    private GrowableBufferStream inStream = null;
    private DeflateStream compStream = null;
    private DeflateEncoder decompressStream = null;
    private int compressionLevel = 4;
  }


  /// <summary>
  /// position marks the next byte to read, and Write grows buffer by copying it into a larger
  /// array.
  /// </summary>
  internal sealed class GrowableBufferStream : NativeStream
  {
    /// <summary>
    /// Reads a single byte.
    /// </summary>
    public override int ReadByte()
    {
      // Once more than 65536 bytes have been consumed, the unread tail is copied to a new array
      // and position returns to 0; e.g. position 65537 in a 70000-byte buffer leaves a 4463-byte
      // array.
      if (position > 65536)
      {
        byte[] remaining = new byte[buffer.Length - position];
        Array.Copy(buffer, position, remaining, 0, buffer.Length - position);
        buffer = remaining;
        position = 0;
      }

      // -1 means every written byte has been read; more bytes can become readable after a later
      // Write.
      if (position >= buffer.Length)
      {
        return -1;
      }

      return buffer[position++] & 0xff;
    }


    /// <summary>
    /// Reads a buffer of bytes.
    /// </summary>
    public override int Read(byte[] buffer)
    {
      int size = Read(buffer, 0, buffer.Length);

      return size;
    }


    /// <summary>
    /// Reads a buffer of bytes.
    /// </summary>
    public override int Read(byte[] buf, int offset, int count)
    {
      int bytesRead = 0;
      int b = -1;

      // Reads one byte at a time and stops early at the end of the buffer, so the result can be
      // below count; with a null buf the bytes are skipped but still counted.
      while (bytesRead < count)
      {
        b = ReadByte();
        if (b == -1)
        {
          break;
        }
        else if (buf != null)
        {
          buf[offset + bytesRead] = (byte)b;
        }

        bytesRead++;
      }

      return bytesRead;
    }


    /// <summary>
    /// Writes a buffer of bytes. 
    /// </summary>
    public override void Write(byte[] buffer)
    {
      Write(buffer, 0, buffer.Length);
    }


    /// <summary>
    /// Writes a buffer of bytes. 
    /// </summary>
    public override void Write(byte[] buf, int offset, int count)
    {
      // The buffer is replaced by a copy that is count bytes longer, and the new bytes go at its
      // end; e.g. 10 existing bytes and a 5-byte write give a 15-byte buffer with the new data at
      // index 10.
      if (count > 0)
      {
        byte[] oldBytes = new byte[buffer.Length];
        Array.Copy(buffer, 0, oldBytes, 0, buffer.Length);
        buffer = new byte[count + oldBytes.Length];
        Array.Copy(oldBytes, 0, buffer, 0, oldBytes.Length);
      }

      Array.Copy(buf, offset, buffer, buffer.Length - count, count);
    }

    public GrowableBufferStream(byte[] inBytes)
    {
      // The array is used as the buffer directly, not copied, until the first Write or compaction
      // replaces it.
      this.buffer = inBytes;
    }

    internal int position = 0;
    internal byte[] buffer = null;
  }


  /// <summary>
  /// Stores the attributes and content of an entry in a tar archive.
  /// </summary>
  internal class TarEntry : ClaimBase
  {
    // Encodes three octal permission digits as an 8-byte mode field.
    public static byte[] EncodeOctalMode(byte[] b)
    {
      // The result is always 8 bytes: "0100", the three digits and a 0 byte, e.g. "644" gives
      // "0100644" followed by 0.
      byte[] encoded8 = new byte[8];

      WriteOctalMode(b, encoded8);

      byte[] retval2 = encoded8;
      return retval2;
    }

    public static void WriteOctalMode(byte[] b, byte[] encoded8)
    {
      // b must hold at least three bytes and encoded8 at least eight; the digits land at indexes 4
      // to 6, which GetMagic reads back.
      encoded8[0] = 48; //'0';
      encoded8[1] = 49; //'1';
      encoded8[2] = 48; //'0';
      encoded8[3] = 48; //'0';
      encoded8[4] = b[0];
      encoded8[5] = b[1];
      encoded8[6] = b[2];
      encoded8[7] = 0; //'\0';
    }

    private bool isLink = false;
    private bool isSparse = false;
    private int userId = 0;
    private int linkIndex = -1;
    private int typeFlag = 0;
    private string userName = "";
    private string groupName = "";
    private string fileName = "";
    private string linkName = "";
    private string ustarPrefix = "";
    private string magicValue = "";
    private long fileSize = 0;
    /// <summary>
    /// -1 in dataOffset means no offset is known; EntrySize compares against it.
    /// </summary>
    private long dataOffset = -1;
    private long modifiedTime = 0;
    private long entrySize = -1;
    private byte[] headerBytes = null;
    private byte[] extendedHeaderBytes = null;
    private NativeStream dataStream = null;
    private byte[] content = NewLine2.C;
    private NativeStream contentStream = null;
    private bool isDirty = false;
    private bool isEnabled = true;
    private byte[] checksumBytes = NewLine2.C;
    private NativeStream outputStream = null;

    /// <summary>
    /// Creates an entry with the default permissions.
    /// </summary>
    public TarEntry()
    {
      // Every entry therefore starts with headerBytes holding "0100644" followed by a 0 byte.
      SetMode("644");
    }

    /// <summary>
    /// Gets whether the entry is enabled.
    /// </summary>
    public bool IsEnabled()
    {
      bool retval = isEnabled;
      return retval;
    }

    /// <summary>
    /// Gets whether the entry has been changed.
    /// </summary>
    public bool IsDirty()
    {
      bool retval = isDirty;
      return retval;
    }

    /// <summary>
    /// Gets whether the entry is a link.
    /// </summary>
    public bool IsLink()
    {
      bool retval = isLink;
      return retval;
    }

    /// <summary>
    /// Gets the owner user ID.
    /// </summary>
    public int UserId()
    {
      int retval = userId;
      return retval;
    }

    /// <summary>
    /// Gets the owner user name.
    /// </summary>
    public string UserName()
    {
      string retval = userName;
      return retval;
    }

    /// <summary>
    /// Gets the file size.
    /// </summary>
    public long FileSize()
    {
      long retval = fileSize;
      return retval;
    }

    /// <summary>
    /// Gets the owner group name.
    /// </summary>
    public string GroupName()
    {
      string retval = groupName;
      return retval;
    }

    /// <summary>
    /// Gets the offset of the entry data.
    /// </summary>
    public long DataOffset()
    {
      long retval = dataOffset;
      return retval;
    }

    /// <summary>
    /// Gets the link index.
    /// </summary>
    public int LinkIndex()
    {
      int retval = linkIndex;
      return retval;
    }

    /// <summary>
    /// Gets the modification time.
    /// </summary>
    public long ModifiedTime()
    {
      long retval = modifiedTime;
      return retval;
    }

    /// <summary>
    /// Gets the full path of the file as stored in the archive.
    /// </summary>
    public string FileName()
    {
      string retval = fileName;
      return retval;
    }

    /// <summary>
    /// Gets the entry size, falling back to the size of the local file.
    /// </summary>
    public long EntrySize()
    {
      long retval;

      if (dataOffset != -1)
      {
        // An entry with a known data offset reports entrySize; otherwise FileHelper is asked about
        // fileName through G() and I(), and -1 is returned when G() is false.
        retval = this.entrySize;
      }
      else if (new FileHelper(fileName).G())
      {
        retval = new FileHelper(fileName).I();
      }
      else
      {
        retval = -1;
      }

      return retval;
    }

    /// <summary>
    /// Gets the entry type flag.
    /// </summary>
    public int TypeFlag()
    {
      int retval = typeFlag;

      return retval;
    }


    /// <summary>
    /// Gets the link name.
    /// </summary>
    public string LinkName()
    {
      string retval = this.linkName;
      return retval;
    }


    /// <summary>
    /// Gets a stream containing the file data.
    /// </summary>
    public NativeStream DataStream()
    {
      NativeStream retval = dataStream;
      return retval;
    }

    /// <summary>
    /// Gets the UStar name prefix.
    /// </summary>
    public string UstarPrefix()
    {
      string f = ustarPrefix;
      return f;
    }


    /// <summary>
    /// Gets whether the entry is sparse.
    /// </summary>
    public bool IsSparse()
    {
      bool retval = isSparse;
      return retval;
    }


    /// <summary>
    /// Gets the permission digits of the mode field as a string.
    /// </summary>
    public string GetMagic()
    {
      // Reads three bytes from index 4 of headerBytes, which is where WriteOctalMode put the
      // permission digits.
      string octalString = ByteConverter.NW(headerBytes, 4, 3);
      return octalString;
    }


    /// <summary>
    /// Gets the encoded mode field.
    /// </summary>
    public byte[] HeaderBytes()
    {
      byte[] retval = headerBytes;
      return retval;
    }


    /// <summary>
    /// Gets the extended header bytes.
    /// </summary>
    public byte[] ExtendedHeaderBytes()
    {
      byte[] retval = extendedHeaderBytes;
      return retval;
    }

    /// <summary>
    /// Gets the magic value.
    /// </summary>
    public string MagicValue()
    {
      string retval = magicValue;
      return retval;
    }

    /// <summary>
    /// Gets the content bytes of the entry.
    /// </summary>
    public byte[] Content()
    {
      byte[] retval = content;
      return retval;
    }

    public void SetEnabled(bool value)
    {
      isEnabled = value;
    }

    public void SetDirty(bool value)
    {
      isDirty = value;
    }

    public void SetLink(bool value)
    {
      isLink = value;
    }

    public void SetUserId(int value)
    {
      userId = value;
    }

    public void SetUserName(string value)
    {
      userName = value;
    }

    public void SetFileSize(long value)
    {
      fileSize = value;
    }

    public void SetGroupName(string value)
    {
      groupName = value;
    }

    public void SetDataOffset(long value)
    {
      dataOffset = value;
    }

    public void SetLinkIndex(int value)
    {
      linkIndex = value;
    }

    public void SetModifiedTime(long value)
    {
      modifiedTime = value;
    }

    public void SetFileName(string value)
    {
      fileName = value;
    }

    public void SetEntrySize(long value)
    {
      entrySize = value;
    }

    /// <summary>
    /// Sets the entry type flag.
    /// </summary>
    public void SetTypeFlag(int value)
    {
      typeFlag = value;
      // Flags 1, 2 and 3 set isLink; any other value leaves isLink as it was, so a later non-link
      // flag does not clear it.
      if (value == 1)
      {
        isLink = true;
      }
      if (value == 2)
      {
        isLink = true;
      }
      if (value == 3)
      {
        isLink = true;
      }
    }

    public void SetLinkName(string value)
    {
      linkName = value;
    }

    public void SetDataStream(NativeStream value)
    {
      dataStream = value;
    }

    public void SetUstarPrefix(string value)
    {
      // null is stored as "", so UstarPrefix never returns null.
      ustarPrefix = value != null ? value : "";
    }

    public void SetSparse(bool value)
    {
      isSparse = value;
    }

    public void SetHeaderBytes(byte[] value)
    {
      headerBytes = value;
    }

    /// <summary>
    /// Sets the permissions from three octal digits.
    /// </summary>
    public void SetMode(string value)
    {
      // ByteConverter.sQ must yield exactly three bytes, each from 48 to 55 (ASCII '0' to '7');
      // "755" passes, while "75" or "789" throws code 129.
      byte[] pblock = ByteConverter.sQ(value);

      if (pblock.Length != 3)
      {
        throw new EdiException(129, "Invalid tar permissions format. Must be three digits from 0 to 7.");
      }

      for (int i = 0; i < 3; i++)
      {
        if ((pblock[i] < 48) || (pblock[i] > 55/*'7'*/))
        {
          throw new EdiException(129, "Invalid tar permissions format. Must be three digits from 0 to 7.");
        }
      }

      headerBytes = TarEntry.EncodeOctalMode(pblock);
    }

    public void SetExtendedHeaderBytes(byte[] value)
    {
      this.extendedHeaderBytes = value;
    }

    public void SetMagicValue(string value)
    {
      magicValue = value;
    }

    public void SetContent(byte[] value)
    {
      this.content = value;
    }

    public void SetChecksumBytes(byte[] value)
    {
      // A null value is ignored and the earlier checksum bytes stay.
      if (value != null)
      {
        this.checksumBytes = value;
      }
    }

    public string GetChecksumText()
    {
      string unixString = ByteConverter.sk(ByteConverter.ak(8, this.checksumBytes));
      return unixString;
    }

    /// <summary>
    /// Clones the TarEntry.
    /// </summary>
    public override object Clone()
    {
      // MemberwiseClone is shallow, so the clone shares content, headerBytes and the stream
      // objects with the original.
      TarEntry clone = (TarEntry)this.MemberwiseClone();
      return clone;
    }

    /// <summary>
    /// Accesses the streaming input data.
    /// </summary>
    internal NativeStream GetDataStream()
    {
      NativeStream s;

      // Non-empty content wins over dataStream; the first call wraps it in a ByteStream kept in
      // contentStream, and later calls return that same object.
      if (((content != null) && (content.Length > 0)))
      {
        if (contentStream == null)
        {
          contentStream = new ByteStream(content);
        }

        s = contentStream;
      }
      else
      {
        s = DataStream();
      }

      return s;
    }

    public void SetOutputStream(NativeStream s)
    {
      outputStream = s;
    }

    public NativeStream OutputStream()
    {
      NativeStream retval = outputStream;
      return retval;
    }

  }

}
