/*
 * Opens a ZIP archive held in a file, a byte array or a CipherStream, finds its end record by
 * scanning backward, follows the Zip64 locator when the 32-bit fields are saturated, and loads
 * every central directory header into Entries. OpenEntryStream then checks an entry's local header
 * against that data and stacks a bounded stream, an optional decryption stream and a decompression
 * stream over the shared ArchiveStream. RemoveEntries and UpdateEntries rewrite an on-disk archive
 * into a temp file, copy kept entry data, rebuild the central headers and end records with
 * recomputed offsets, replace the original and parse it again. Most parsing helpers read at the
 * current ArchiveStream position, so the seeks and reads must stay in the order shown, and
 * ExtraBuffer carries results from FindExtraField back to its callers. Suspend closes the file and
 * records a stamp; Refresh reopens it and re-reads the directory only when that stamp differs.
 */
using System;
using System.IO;
using QueryRewriting;

namespace QueryRewriting
{
 internal class ZipFile {
  /// <summary>
  /// Set when the file constructor sees a size above 4294967295, when the end record or any central
  /// header holds a 0xFFFFFFFF or 0xFFFF marker, or when RemoveEntries meets a Zip64 end record.
  /// Nothing here sets it back to false, so once set every later entry goes through ApplyZip64Extra
  /// and rewrites emit Zip64 trailers.
  /// </summary>
  protected internal bool UseZip64=false;
  /// <summary>
  /// Relaxes only two checks in ReadZip64Directory: the total disk count and a version needed above
  /// 45.
  /// </summary>
  private bool lenientParsing=false;
  internal SeekableStream ArchiveStream;
  internal ZipEntry[] Entries;
  private ErrorHandler errorHandler;
  /// <summary>
  /// Created the first time an entry with h() and a non-empty extra field is read, then passed to
  /// every EncryptedEntryStream built by OpenEntryStream.
  /// </summary>
  internal CryptoKeys CryptoState=null;
  /// <summary>
  /// Comes from the end record or the Zip64 record and may be replaced by the resync in
  /// ReadCentralDirectory; the rewrites also use it as the end of the last entry's data.
  /// </summary>
  internal long CentralDirectoryOffset = 0L;
  /// <summary>
  /// An empty string selects the default codec in ReadString and EncodeString; any other value is
  /// passed on as the encoding name.
  /// </summary>
  internal string EncodingName = "";
  internal string ArchiveComment = "";
  internal string ArchiveFileName = "";
  private bool skipVerification=false;
  /// <summary>
  /// An empty array means no password, and OpenEntryStream then rejects encrypted entries with
  /// error 105.
  /// </summary>
  protected internal byte[] Password = new byte[0];
  /// <summary>
  /// Allocated on first use at 2000 bytes and reused by every CopyBytes call on this instance.
  /// </summary>
  private byte[] copyBuffer;

  /// <summary>
  /// Stays -1 until ReadCentralDirectory sets it from the end record (at most 65535) or the Zip64
  /// record (at most int.MaxValue).
  /// </summary>
  public int EntryCount=-1;
  /// <summary>
  /// Scratch slot: callers load the extra data here, and FindExtraField with remove set replaces it
  /// with the same data minus the field it found.
  /// </summary>
  internal byte[] ExtraBuffer = null;

  /// <summary>
  /// Modification stamp from L() saved by Suspend; 0 means no stamp.
  /// </summary>
  long lastModified=0;
  /// <summary>
  /// True from Suspend until Resume or Refresh; while it is true, Close skips closing the already
  /// closed stream.
  /// </summary>
  bool suspended=false;

  /// <summary>
  /// Only stores the handler used by HandleError; ArchiveStream and Entries stay null until another
  /// constructor parses an archive.
  /// </summary>
  public ZipFile(ErrorHandler handler) {
   this.errorHandler=handler;
  }

  // Reads a zip file wrapped in a regular file
  public ZipFile(string fileName,string encoding,ErrorHandler handler,bool lenient):this(handler) {
   this.lenientParsing=lenient;
   EncodingName=encoding;
   this.ArchiveFileName=fileName;
   ExpiryParser file=new ExpiryParser(fileName);
   // Sizes above 4294967295, the largest unsigned 32-bit value, cannot be addressed by 32-bit
   // offsets, so Zip64 is forced before parsing.
   bool isLarge=file.q()>4294967295L;
   if(isLarge) {
    UseZip64=true;
   }

   ArchiveStream=new SeekableStream(file,"r");
   // If parsing fails, the stream is closed before the exception is rethrown; the byte-array and
   // stream constructors have no such step.
   try {
    ReadCentralDirectory();
   }
   catch(System.Exception ex) {
    ArchiveStream.j();
    throw ex;
   }
  }

  public ZipFile(byte[] data,string encoding,ErrorHandler handler,bool lenient):this(handler) {
   lenientParsing=lenient;
   EncodingName=encoding;
   ArchiveFileName="";
   ArchiveStream=new SeekableStream(data);
   ReadCentralDirectory();
  }

  public ZipFile(CipherStream stream,string encoding,ErrorHandler handler,bool lenient):this(handler) {
   lenientParsing=lenient;
   EncodingName=encoding;
   ArchiveFileName="";
   ArchiveStream=new SeekableStream(stream);
   ReadCentralDirectory();
  }

  public virtual void SetPassword(byte[] password) {
   Password=password;
  }

  public void SetSkipVerification(bool skip) {
   skipVerification=skip;
  }

  /// <summary>
  /// Builds the value from the highest byte index down, shifting left 8 each time, so bytes 34 12
  /// give 0x1234. The mask keeps each signed byte in 0..255.
  /// </summary>
  private static long ParseLittleEndian(byte[] buffer,int offset,int length) {
   bool inBounds=offset<=buffer.Length-(length-1);
   if(!inBounds)
    throw new System.IO.IOException("Internal out of bounds error in ParseLeShort.");
   long result=0;
   for(int i=length-1;i>=0;i--) {
    result=(result<<8)|((255)&buffer[offset+i]);
   }
   return result;
  }

  public static int ReadLittleEndianShort(byte[] buffer,int offset) {
   int value=(int)ParseLittleEndian(buffer,offset,2);
   return value;
  }

  public static long ReadLittleEndianLong(byte[] buffer,int offset) {
   long value=ParseLittleEndian(buffer,offset,8);
   return value;
  }

  internal int ReadStreamByte() {
   // Masks the result to 0..255 so the shifts in the callers combine unsigned bytes.
   int value = ArchiveStream.G()&0xff;
   return value;
  }

  internal int ReadStreamShort() {
   int value = ReadStreamByte() | (ReadStreamByte() << 8);
   return value;
  }

  /// <summary>
  /// Low half first, so the bytes 01 02 03 04 give 0x04030201. A set top bit makes the int
  /// negative, which is why callers mask with 0xFFFFFFFFL when they need the unsigned value.
  /// </summary>
  internal int ReadStreamInt() {
   int value = ReadStreamShort()|(ReadStreamShort()<<16);
   return value;
  }

  internal long ReadStreamLong() {
   // Each half is masked before widening; without the mask, a low half with its top bit set would
   // spread ones into the upper 32 bits.
   long value = ((long)(ReadStreamInt()&0xFFFFFFFFL) | ((long)(ReadStreamInt()&0xFFFFFFFFL) << 32));
   return value;
  }

  /// <summary>
  /// Reads exactly length bytes at the current position. The UTF-8 flag from the header chooses qW;
  /// otherwise EncodingName picks qu (when empty) or Nj.
  /// </summary>
  internal string ReadString(int length,bool utf8) {
   byte[] bytes=new byte[length];
   ArchiveStream.i(bytes,0,bytes.Length);
   string result;
   bool notUtf8=!utf8;
   if(!notUtf8) {
    result=StringHelper.qW(bytes);
   }
   else {
    result=EncodingName.Equals("")?StringHelper.qu(bytes):StringHelper.Nj(bytes,EncodingName);
   }
   return result;
  }

  /// <summary>
  /// Called with the position of the end record; the 20-byte locator sits directly before it. The
  /// do-loop steps back one byte at a time from endRecordPosition-20; for an end record at 1000,
  /// the first probe is at 980.
  /// </summary>
  internal void ReadZip64Directory(long endRecordPosition) {
    long pos = endRecordPosition-20+1;
    do {
      --pos;
      // The scan stops once it is more than 65557 bytes from the end of the stream or before
      // offset 0, so a missing locator raises an error instead of scanning the whole file.
      if((pos<0)||((ArchiveStream.Y()-pos)>65557)) {//Match WinZip's hardcoded search limit.
        throw new As4Exception(101, "The central directory was not found." );
      }
      ArchiveStream.D(pos);
    } while (ReadStreamInt()!=117853008);

    // The first locator field, the disk that holds the Zip64 end record, must be 0.
    if(ReadStreamInt()!=0) {
      throw new As4Exception(101, "Archives spanning multiple disks are not supported." );
    }
    // Absolute position of the Zip64 end record; the stream jumps there next.
    long zip64EndOffset = ReadStreamLong();
    if(!lenientParsing&&ReadStreamInt()!=1) //ParseFromFile can't handle spanning archives.
      throw new As4Exception(101, "Archives spanning multiple disks are not supported." );

    ArchiveStream.D(zip64EndOffset);

    int signature = ReadStreamInt();
    if(signature!=101075792){
      throw new As4Exception(101,"The Zip64 central directory was not found." );
    }
    // Skips the 8-byte record size and then the 2-byte version-made-by field.
    ReadStreamLong();
    ReadStreamShort();
    int versionNeeded=ReadStreamShort();
    if(!lenientParsing&&versionNeeded>45)
      throw new As4Exception(101, "The archive was created using an unsupported version of Zip.");
    // Reads the two 4-byte disk numbers as one 8-byte value, so both must be zero to pass.
    long diskNumber = ReadStreamLong();
    if(diskNumber!=0) {//No spanning
      throw new As4Exception(101, "Archives spanning multiple disks are not supported.");
    }
    long entriesOnDisk = ReadStreamLong();
    long totalEntries = ReadStreamLong();
    // Example: a 4600-byte archive allows at most 100 entries, so a corrupt count cannot make
    // ReadCentralDirectory allocate a huge array.
    if(totalEntries<0 || totalEntries>int.MaxValue || totalEntries>ArchiveStream.Y()/46) {//Each central directory header takes at least 46 bytes.
      throw new As4Exception(101, "Invalid number of entries in the Zip64 central directory.");
    }
    EntryCount = (int)totalEntries;
    // Skips the 8-byte central directory size; only the offset after it is kept.
    ReadStreamLong();
    CentralDirectoryOffset=ReadStreamLong();

  }

  /// <summary>
  /// Looks up header id 1 in ExtraBuffer with removal on, so ExtraBuffer afterwards lacks that
  /// field; returns an empty array when the field is absent.
  /// </summary>
  private byte[] ExtractZip64Extra() {
   byte[] field=FindExtraField(this.ExtraBuffer,1,true);
   return field;
  }

  /// <summary>
  /// Walks the extra data as records of a 2-byte id and a 2-byte size, both little-endian, followed
  /// by size data bytes. Returns the data of the first record whose id is headerId, or an empty
  /// array when extra is empty or no id matches.
  /// </summary>
  private byte[] FindExtraField(byte[] extra,int headerId,bool remove) {
   bool check=!(extra.Length==0);
   byte[] field;
   byte[] result;
   if(!check) {
    result=new byte[0];
   }
   else {
    check=(extra.Length>=4);//'cause we are going to access 4 bytes, two for ID and two for data length.
    if(!check) {
     throw new As4Exception(101,"Invalid format for extra data.");
    }
    // The loop ends only when pos lands exactly on the end. A size that jumps past it is caught by
    // the pos+4 check on the next pass.
    for(int pos=0;pos!=extra.Length;) {
     check=(extra.Length>=pos+4);
     if(!check) {
      throw new As4Exception(101,"Invalid format for extra data.");
     }
     int id=ReadLittleEndianShort(extra,pos);
     int size=ReadLittleEndianShort(extra,pos+2);
     check=id!=headerId;
     if(check) {
      pos+=4+size;
      continue;
     }
     field=new byte[size];
     // The header can fit while its declared size runs past the buffer, so this check is separate
     // from the one above.
     check=pos+4+size<=extra.Length;
     if(!check) {
      throw new As4Exception(101,"Unexpected end to extra data.");
     }
     ArrayCopier.u(extra,pos+4,field,0,field.Length);
     check=remove;
     if(!check) {
      return field;
     }
     // Example: extra of 29 bytes whose first record is a 4+16-byte field; removing it leaves a
     // 9-byte ExtraBuffer built from the bytes before pos and after the field.
     ExtraBuffer=new byte[extra.Length-(field.Length+4)];
     ArrayCopier.u(extra,0,ExtraBuffer,0,pos);
     ArrayCopier.u(extra,pos+4+field.Length,ExtraBuffer,pos,ExtraBuffer.Length-pos);
     return field;
    }
    result=new byte[0];
   }
   return result;
  }

  /// <summary>
  /// Strips the Zip64 field out of the entry's extra data and stores the rest back with wq. A
  /// non-empty field sets j(true).
  /// </summary>
  private void ApplyZip64Extra(ZipEntry entry) {
   byte[] extra=entry.Dm();
   ExtraBuffer=extra;
   byte[] zip64=ExtractZip64Extra();
   extra=ExtraBuffer;
   entry.wq(extra);
   int pos;
   bool check=(zip64.Length<=0);
   if(!check) {
    entry.j(true);
   }
   pos=0;
   // Checks s(), t() and DO() in that order, and only values holding the 0xFFFFFFFF marker use the
   // next 8 bytes of the field. With only DO() saturated, its value is read from offset 0. If a
   // marker is present but the field is too short, ParseLittleEndian throws.
   check=!(entry.s()==4294967295L);
   if(!check) {
    entry.i(ReadLittleEndianLong(zip64,pos));
    pos+=8;
   }
   check=!(entry.t()==4294967295L);
   if(!check) {
    entry.u(ReadLittleEndianLong(zip64,pos));
    pos+=8;
   }
   check=!(entry.DO()==4294967295L);
   if(!check) {
    entry.wk(ReadLittleEndianLong(zip64,pos));
    pos+=8;
   }
  }

  /// <summary>
  /// Local Zip64 data must be exactly two 8-byte values. A shorter field fails inside
  /// ReadLittleEndianLong; a longer one fails on the length check with the consumed count. The
  /// returned placeholder entry only carries the two values for VerifyLocalHeader.
  /// </summary>
  private ZipEntry ParseLocalZip64Extra(byte[] extra) {
   ZipEntry entry=new ZipEntry("dummy");
   ExtraBuffer=extra;
   byte[] zip64=ExtractZip64Extra();
   int pos=0;
   entry.i(ReadLittleEndianLong(zip64,pos));
   pos+=8;
   entry.u(ReadLittleEndianLong(zip64,pos));
   pos+=8;
   ZipEntry result;
   bool invalid=!(pos==zip64.Length);
   if(invalid) {
    throw new As4Exception(101,("Invalid Zip64 Local Extra Data Header. ["+pos+"]" ));
   }
   result=entry;
   return result;
  }

  /// <summary>
  /// Scans backward one byte at a time for the central header signature and returns the first
  /// match, leaving the stream 4 bytes past it. Returns -1 after trying offset 0.
  /// </summary>
  internal long FindCentralDirectoryHeader(long position) {
   long current=ArchiveStream.D();
   while(position>=0) {
    ArchiveStream.D(position);
    bool notFound=!(ReadStreamInt()==33639248);
    if(!notFound)
     return position;
    position--;
   }
   return -1;
  }

  /// <summary>
  /// Scans forward from 0 up to the current stream position, counting local header signatures, and
  /// returns the offset of the match whose zero-based count equals index, or -1. The stream
  /// position is left changed.
  /// </summary>
  internal long FindLocalHeader(int index) {
   long limit=ArchiveStream.D();
   int found=-1;
   long pos=0;
   while(pos<(limit-4)) {
    ArchiveStream.D(pos);
    bool notHeader=!(ReadStreamInt()==67324752);
    if(!notHeader) {
     ++found;
     if(found==index)
      return pos;
     pos += 4;
    }
    ++pos;
   }
   return -1;
  }

  /// <summary>
  /// Parses the end record, optional Zip64 records, the archive comment and every central header
  /// into Entries. It is also called after each rewrite and by Refresh, so it must leave a
  /// consistent Entries array or throw.
  /// </summary>
  internal void ReadCentralDirectory() {
    long searchPos=ArchiveStream.Y()-22;
    do {
      // Starts 22 bytes before the end, the size of an end record with no comment, and moves back
      // so that a trailing archive comment is skipped.
      if((searchPos<0)||((ArchiveStream.Y()-searchPos)>65557)) {//Match WinZip's hardcoded search limit.
        throw new As4Exception(101, "The central directory was not found." );
      }
      // Post-decrement: after the loop, searchPos is one byte before the found record, and the
      // resync below scans back from there.
      ArchiveStream.D(searchPos--);
    } while (ReadStreamInt()!=101010256);

    //Try to locate end of central directory record, be aware it may have a comment
    long endRecordPos=ArchiveStream.D()-4;
    // Disk number at record offset 4; a nonzero value means a multi-disk archive.
    if(ReadStreamShort()!=0) {
      throw new As4Exception(101, "Archives spanning multiple disks are not supported." );
    }
    // Total entry count at +10 and directory offset at +16; the offset is masked to stay unsigned.
    ArchiveStream.D(endRecordPos+10);
    EntryCount=ReadStreamShort();
    ArchiveStream.D(endRecordPos+16);
    CentralDirectoryOffset=ReadStreamInt()&0xFFFFFFFFL;
    if(CentralDirectoryOffset==0xFFFFFFFFL|| EntryCount == 0xFFFF) {//Likely a Zip64 file
      UseZip64=true;
      ReadZip64Directory(endRecordPos);
    }
    // The comment length is read after the Zip64 branch because ReadZip64Directory moves the
    // stream.
    ArchiveStream.D(endRecordPos+20);
    int commentLength=ReadStreamShort();
    if(commentLength>0) {
      ArchiveComment=ReadString(commentLength,false);
    }
    ArchiveStream.D(CentralDirectoryOffset);

    Entries=new ZipEntry[EntryCount];

    // Allows one resync per parse; a second bad signature throws.
    bool resynced=false;
    for(int i=0;i<EntryCount;++i) {

      long headerPos=ArchiveStream.D();
      bool check=!(ReadStreamInt()==33639248);
      if(check) {
        check=resynced;
        if(!check) {
          resynced=true;
          // Takes the nearest central header signature before the end record as the new directory
          // offset and repeats this index through i--.
          long recovered=FindCentralDirectoryHeader(searchPos);
          check=(recovered>=0);
          if(check) {
            CentralDirectoryOffset=recovered;
            ArchiveStream.D(CentralDirectoryOffset);
            i--;
            continue;//With no znZf64eoCdirLocator and an out of sync combined archvie we can't decide accurately if we should attempt to compensate in the future.
          }
        }
        throw new As4Exception(101,"Wrong central directory signature.");
      }
      // Fixed offsets within the 46-byte central header: version needed at 6, flags at 8, then
      // method, time, CRC, both sizes, three lengths, disk, internal and external attributes read
      // in sequence.
      ArchiveStream.D(headerPos+6);
      int versionNeeded=ReadStreamShort();
      ArchiveStream.D(headerPos+8);
      int flags=ReadStreamShort();
      bool encrypted=((flags & 1)==1);//Encrypt bit
      bool utf8=((flags & 2048)==2048);//UTF8 set bit.
      int method=ReadStreamShort();
      int dosTime=ReadStreamInt();
      int crc=ReadStreamInt();
      long compressedSize=ReadStreamInt()&0xFFFFFFFFL;
      long uncompressedSize=ReadStreamInt()&0xFFFFFFFFL;
      int nameLength=ReadStreamShort();
      int extraLength=ReadStreamShort();
      int entryCommentLength=ReadStreamShort();
      ReadStreamShort();//Disk number
      ReadStreamShort();
      int externalAttributes=ReadStreamInt();
      ArchiveStream.D(headerPos+42);
      long localHeaderOffset=ReadStreamInt()&0xFFFFFFFFL;
      // Any saturated 32-bit field switches on Zip64 for this entry and, since the flag is shared,
      // for all later ones.
      if(localHeaderOffset==0xFFFFFFFFL||compressedSize==0xFFFFFFFFL||uncompressedSize==0xFFFFFFFFL) {
        UseZip64=true;
      }
      // A zero local offset is only expected for the first entry, so for later entries, or after a
      // resync, the i-th local header signature is searched for. The position is restored so the
      // name that follows is still read from the right place.
      if(localHeaderOffset==0 && (resynced || i > 0)) {
        long savedPos=ArchiveStream.D();
        long foundOffset=FindLocalHeader(i);
        if(foundOffset>=0)
          localHeaderOffset=foundOffset;
        ArchiveStream.D(savedPos);
      }

      // Name, extra data and comment follow the fixed header back to back, in that order, so these
      // reads rely on the stream sitting right after offset 46.
      string name=ReadString(nameLength,utf8);
      ZipEntry entry=new ZipEntry(name);
      // Method 99 is not stored as a method; the entry instead gets G(true).
      if(method!=99) {
        entry.M(method);
      }
      else {
        entry.G(true);
      }
      entry.o(crc&0xFFFFFFFFL);//If the Zip64 Extra Data Header doesn't supply these values we'll fail below.
      entry.i(uncompressedSize);
      entry.u(compressedSize);
      entry.jc(dosTime);
      entry.F(encrypted);
      entry.wv(flags);
      entry.wG(versionNeeded);
      entry.wi(externalAttributes);
      entry.wo(i);
      entry.wk(localHeaderOffset);
      if(extraLength>0) {
        byte[] extra=new byte[extraLength];
        ArchiveStream.i(extra,0,extraLength);
        entry.wq(extra);
        // Must run before the lookups below so that the Zip64 field is already removed from the
        // stored extra data.
        if(UseZip64) {
          ApplyZip64Extra(entry);
        }
        // Flag bit 0x40 gates the lookup of extra field 0x17; an empty result is not stored.
        bool hasCertificate=((flags & 0x40)!=0);
        if(hasCertificate) {
          byte[] certificate=FindExtraField(extra,0x17,false);//0x17 is the PKWare Certificate Data Extra Field.
          if(certificate!=null && certificate.Length>0)
            entry.wr(certificate);
        }
        if(entry.h()) {
          byte[] aesExtra=FindExtraField(extra,0x9909,false);//0x9909 is the AES Extra Field
          entry.ws(aesExtra);
          if(CryptoState==null){
            CryptoState=new CryptoKeys();
          }
        }
        ReadUnicodePathField(entry);
      }
      // With no extra data the stream is already at the comment, since the comment directly
      // follows the name.
      if(entryCommentLength>0)
        entry.wF(ReadString(entryCommentLength,utf8));
      Entries[i]=entry;
    }
   }

  /// <summary>
  /// Scans the entry's extra data (already without the Zip64 field) for id 0x7075. Its data is a
  /// 1-byte version and a 4-byte CRC followed by the name bytes, decoded with qW and set on the
  /// entry through L(). Other ids are skipped, and later 0x7075 records override earlier ones.
  /// </summary>
  private void ReadUnicodePathField(ZipEntry entry) {
   byte[] extra=entry.Dm();
   int pos=0;
   while(pos<extra.Length) {
    if(pos+4>extra.Length) {
     throw new As4Exception(101,"Invalid format for extra data.");
    }
    // Little-endian id and size taken straight from the array; the 0xFF00 mask drops the sign bits
    // of the high byte.
    int id=((extra[pos]&0xFF) | ((extra[pos+1] << 8) & 0xFF00));pos+=2;
    int size=((extra[pos]&0xFF) | ((extra[pos+1] << 8) & 0xFF00));pos+=2;
    if(pos+size>extra.Length) {
     throw new As4Exception(101,"Unexpected end to extra data.");
    }
    switch(id) {
    case 0x7075:{
     int versionLength=1;int crcLength=4;
     if(size<versionLength+crcLength) {
      throw new As4Exception(101,"Invalid format for extra data.");
     }
     byte[] nameBytes=StringHelper.L(extra,pos+versionLength+crcLength,size-(versionLength+crcLength));
     string name=StringHelper.qW(nameBytes);
     entry.L(name);
     pos+=size;
     break;
    }
    default:pos+=size;break;
    }
   }
  }

  public ZipEntry GetEntry(int index) {
   // An index outside Entries throws IndexOutOfRangeException; after Close, Entries is null and
   // this throws NullReferenceException.
   ZipEntry entry=Entries[index];
   return entry;
  }

  /// <summary>
  /// The recoverable value is passed in a one-element array that the handler may change. The error
  /// is thrown only if the flag is false after the call, so the handler can also let a
  /// non-recoverable error pass.
  /// </summary>
  protected internal void HandleError(bool recoverable,As4Exception error,int index) {
   bool[] proceed=new bool[1];
   proceed[0]=recoverable;
   errorHandler.Ol(error.t(),0,index,ArchiveFileName,proceed);
   bool ok=proceed[0];
   if(!ok) {
    throw error;
   }
  }

  /// <summary>
  /// Compares the local header with the central entry and returns the absolute offset of the entry
  /// data. Local offsets: flags at 6, method at 8, time at 10, CRC at 14, sizes at 18 and 22, name
  /// and extra lengths at 26 and 28.
  /// </summary>
  private long VerifyLocalHeader(ZipEntry entry,int index) {
   long headerPos=entry.DO();
   ArchiveStream.D(headerPos);
   bool check = !(ReadStreamInt()==67324752);

   if(check) {
    HandleError(false,new As4Exception(101,"Wrong local header signature"),index);
   }
   ArchiveStream.D(headerPos+6);

   int flags=ReadStreamShort();
   check=(entry.F()!=((flags&1)==1));
   if(check) {
    HandleError(false,new As4Exception(101,"Encryption bit mismatch"),index);
   }
   check = entry.B() != ReadStreamShort();
   if(check) {
    HandleError(false,new As4Exception(101,"Compression method mismatch"),index);
   }
   long dosTime=ReadStreamInt();
   // A zero local time is accepted as unset; any other mismatch is reported as recoverable.
   check=(dosTime==0)||(entry.Dt()==dosTime);
   if(!check) {
    HandleError(true,new As4Exception(101,"Dos time mismatch"),index);
   }
   ArchiveStream.D(headerPos+26);
   int nameLength=ReadStreamShort();
   int extraLength=ReadStreamShort();
   // Example: header at 1000 with a 10-byte name and 20 bytes of extra gives data at 1060.
   long dataPos=headerPos+30+nameLength+extraLength;
   long compressedSize=0;
   long uncompressedSize=0;
   // With bit 3 (data descriptor), the sizes and CRC in the local header are not compared. The
   // data starts after the 30-byte fixed header plus the name and extra field.
   check=((flags&8)==8);//We don't support code 50 here, but probably shouldn't anyway since it only applies to 
   //strong encryption and CD vs Local differences be damned.
   if(check){
    long result=dataPos;
    return result;//Always go off of the CD values only if D flag is set.
   }
   ArchiveStream.D(headerPos+14);
   check=(entry.i()==(ReadStreamInt()&0xFFFFFFFFL));
   if(!check) {
    HandleError(false,new As4Exception(101,"CRC mismatch"),index);
   }
   long localCompressed=ReadStreamInt()&0xFFFFFFFFL;
   long localUncompressed=ReadStreamInt()&0xFFFFFFFFL;

   check=(localCompressed!=0xFFFFFFFFL);
   if(check) {
    compressedSize=localCompressed;
   }

   check=(localUncompressed!=0xFFFFFFFFL);
   if(check) {
    uncompressedSize=localUncompressed;
   }

   // If either local size is 0xFFFFFFFF, both sizes are taken from the local Zip64 field, which
   // overrides any value set just above.
   check=(localCompressed!=0xFFFFFFFFL && localUncompressed!=0xFFFFFFFFL);
   if(!check) {
    /*If we have a zip64 extended information extra field header then we need
      to have the zip64 extended information extra header contain real lengths.*/
    ArchiveStream.D(headerPos+30+nameLength);
    byte[] extra=new byte[extraLength];
    for(int i=0;i<extraLength;++i) {
     // Reads the extra field byte by byte from 30+nameLength, right after the name.
     extra[i]=ArchiveStream.G();
    }
    ZipEntry zip64=ParseLocalZip64Extra(extra);
    compressedSize=zip64.t();
    uncompressedSize=zip64.s();
   }

   check=(uncompressedSize==entry.s());
   if(!check) {
    HandleError(false,new As4Exception(101,"Decompressed size mismatch in local header"),index);
   }
   check=(compressedSize==entry.t());
   if(!check){
    HandleError(false,new As4Exception(101,"Compressed size mismatch in local header"),index);
   }
   long dataStart=dataPos;
   return dataStart;
  }

  /// <summary>
  /// Writes the low byteCount bytes, least significant first; -1 with 4 bytes writes FF FF FF FF.
  /// </summary>
  private void WriteLittleEndian(CertFileWriter output,long value,int byteCount) {
   for(int i=0;i<byteCount;i++) {
    output.VOw((int)(byte)(value>>8*i));
   }
  }

  /// <summary>
  /// Copies count bytes in chunks of up to 2000. A negative count means copy until a read comes
  /// back short, which is how the rewrites copy the trailing archive comment. With an archive, each
  /// chunk first checks ArchiveCore.s(), which the callers treat as a stop signal, and then calls
  /// VVl(0).
  /// </summary>
  private void CopyBytes(SeekableStream source,CertFileWriter output,long count,ZipArchive archive) {
   bool check=!(copyBuffer==null);
   if(!check) {
    copyBuffer=new byte[2000];
   }
   long remaining=count;
   for(int read=0;remaining!=0;) {
    check=!(archive==null);
    if(check) {
     check=!((ArchiveCore)archive).s();
     if(!check) {
      break;
     }
     archive.VVl(0);
    }
    int chunk=((remaining>2000 || remaining<=-1))?2000:(int)remaining;
    read=source.i(copyBuffer,0,chunk);
    output.pp(copyBuffer,0,read);
    // A short read sets remaining to 0 and ends the loop. For count -1, remaining falls to -2001,
    // -4001 and so on, and stays negative until then.
    remaining=read==chunk?remaining-chunk:0;
   }
  }

  /// <summary>
  /// Rewrites the archive without the flagged entries. Entry data is copied in offset order
  /// starting at 0, and the stream is then expected to sit at the central directory for the second
  /// pass. It ends by replacing the file and parsing it again.
  /// </summary>
  public void RemoveEntries(bool[] remove,ZipArchive archive) {
   bool onDisk=ArchiveStream.i();
   if(!onDisk) {
    throw new System.IO.IOException("Delete is not currently supported for in-memory archives.");
   }
   ExpiryParser tempFile=ExpiryParser.M("ipwz","tmp",GetTempDirectory(archive));
   CertFileWriter output=new CertFileWriter(tempFile);
   ArchiveStream.D(0);
   long[] newOffsets=new long[Entries.Length];
   long dataSize=0;
   int keptCount=0;
   int i=0;
   for(;i<Entries.Length;i++) {
    long entrySize;
    // An entry's span runs from its local offset to the next entry's offset; the last entry runs
    // to CentralDirectoryOffset. Spans are derived from Entries order, so out-of-order offsets
    // would give wrong sizes.
    bool check=!(i==(Entries.Length-1));
    if(!check) {
     entrySize=CentralDirectoryOffset-Entries[i].DO();
    }
    else {
     entrySize=Entries[i+1].DO()-Entries[i].DO();
    }
    // With delete events enabled, archive.j may change the removal flag for this index.
    check=!archive.GetEnableDeleteFileEvents();
    if(!check){
     bool[] removeFlag=new bool[1];
     removeFlag[0]=remove[i];
     archive.j(i,removeFlag);
     remove[i]=removeFlag[0];
    }
    check=remove[i];
    if(!check) {
     keptCount++;
     CopyBytes(ArchiveStream,output,entrySize,archive);
     // After a cancelled copy, the partial temp file is closed and deleted with h(), and the
     // original archive is left untouched.
     check=((ArchiveCore)archive).s();
     if(check) {
      output.VKd();
      tempFile.h();
      return;
     }
     newOffsets[i]=dataSize;
     dataSize+=entrySize;
    }
    else {
     long toSkip=entrySize;
     // N takes an int, so large spans are skipped in steps of 1000000000.
     int chunk=1000000000;
     while(toSkip>chunk) {
      ArchiveStream.N(chunk);
      toSkip-=chunk;
     }
     ArchiveStream.N((int)toSkip);
    }
    check=!archive.GetEnableDeleteFileEvents();
    if(!check){
     ((ArchiveCore)archive).s(i);
    }
   }
   int centralSize=0;
   for(i=0;i<Entries.Length;i++) {
    // Peeks at the name, extra and comment lengths at +28, +32 and +30, then returns to the header
    // start so the copy below begins at the signature.
    long headerPos=ArchiveStream.D();
    ArchiveStream.D(headerPos+28);
    int nameLength=ReadStreamShort();
    ArchiveStream.D(headerPos+32);
    int commentLength=ReadStreamShort();
    ArchiveStream.D(headerPos+30);
    int extraLength=ReadStreamShort();
    ArchiveStream.D(headerPos);
    bool check=remove[i];
    if(check) {
     ArchiveStream.N(46);
     ArchiveStream.N(nameLength+commentLength+extraLength);
     continue;
    }
    // Zip64 data grows by 8 for each value above 0xFFFFFFFE, plus 4 for the field header. Example:
    // large compressed size and offset give 8+8+4=20, with 16 data bytes.
    int zip64Size=0;
    check=(Entries[i].t()<=0xFFFFFFFEL);
    if(!check) {
     zip64Size+=8;
    }
    check=(Entries[i].s()<=0xFFFFFFFEL);
    if(!check) {
     zip64Size+=8;
    }
    check=(newOffsets[i]<=0xFFFFFFFEL);
    if(!check) {
     zip64Size+=8;
    }
    check=(zip64Size<=0);
    if(!check) {
     zip64Size+=4;
    }
    // The first 30 bytes, signature through name length, are copied unchanged; the extra length is
    // then rewritten to include the new Zip64 field.
    CopyBytes(ArchiveStream,output,30,null);
    WriteLittleEndian(output,Entries[i].Dm().Length+zip64Size,2);
    ArchiveStream.N(2);
    // Copies the 10 bytes of comment length, disk, internal and external attributes, then replaces
    // the 4-byte local offset with the new one, or 0xFFFFFFFF when it needs Zip64.
    CopyBytes(ArchiveStream,output,10,null);
    check=(newOffsets[i]<=0xFFFFFFFEL);
    if(!check) {
     WriteLittleEndian(output,-1,4);
    }
    else {
     WriteLittleEndian(output,newOffsets[i],4);
    }
    ArchiveStream.N(4);
    CopyBytes(ArchiveStream,output,nameLength,null);
    // The new Zip64 field is written first, with id 1 and values in the order uncompressed,
    // compressed, offset, followed by Dm(), the stored extra data without its old Zip64 field.
    check=(zip64Size<=0);
    if(!check) {
     WriteLittleEndian(output,1,2);
     WriteLittleEndian(output,zip64Size-4,2);
     check=(Entries[i].s()<=0xFFFFFFFEL);
     if(!check) {
      WriteLittleEndian(output,Entries[i].s(),8);
     }
     check=(Entries[i].t()<=0xFFFFFFFEL);
     if(!check) {
      WriteLittleEndian(output,Entries[i].t(),8);
     }
     check=(newOffsets[i]<=0xFFFFFFFEL);
     if(!check) {
      WriteLittleEndian(output,newOffsets[i],8);
     }
    }
    output.VOw(Entries[i].Dm());
    ArchiveStream.N(extraLength);
    CopyBytes(ArchiveStream,output,commentLength,null);
    centralSize+=(46+nameLength+commentLength+Entries[i].Dm().Length+zip64Size);
   }
   // After the last central header comes either the Zip64 end record or the end record; the
   // signature decides which trailer layout to copy.
   int signature=ReadStreamInt();
   bool flag=!(signature==101075792);
   if(!flag) {
    UseZip64=true;
   }
   flag=!UseZip64;
   if(!flag) {
    // Copies the 20 bytes from record size to disk numbers, writes the kept count twice, the new
    // directory size and offset, and skips the 32 old bytes they replace.
    WriteInt(signature,output);
    CopyBytes(ArchiveStream,output,20,null);
    WriteLittleEndian(output,(long)keptCount,8);
    WriteLittleEndian(output,(long)keptCount,8);
    WriteLittleEndian(output,centralSize,8);
    WriteLittleEndian(output,dataSize,8);
    ArchiveStream.N(32);
    CopyBytes(ArchiveStream,output,8,null);
    // The locator points to the Zip64 end record, which follows the new data and central
    // directory, so its offset is dataSize+centralSize.
    WriteLittleEndian(output,dataSize+centralSize,8);
    ArchiveStream.N(8);
    CopyBytes(ArchiveStream,output,4,null); //Eat off locator id.
    signature=ReadStreamInt();
   }
   WriteInt(signature,output);
   CopyBytes(ArchiveStream,output,4,null);
   // 16-bit count fields saturate at 0xFFFF when the kept count exceeds 0xFFFE; readers then take
   // the count from the Zip64 record.
   int entryCountField=keptCount<=0xFFFE?keptCount:0xFFFF;
   for(int n=0;n<2;n++)
    WriteLittleEndian(output,entryCountField,2);
   WriteLittleEndian(output,centralSize,4);
   flag=!UseZip64;
   if(!flag) {
    // Under Zip64 the 32-bit directory offset is written as 0xFFFFFFFF, which makes
    // ReadCentralDirectory follow the locator.
    WriteLittleEndian(output,-1,4);
   }
   else {
    WriteLittleEndian(output,(int)dataSize,4);
   }
   // Skips the old counts, size and offset (12 bytes), then copies the comment length and comment
   // to the end.
   ArchiveStream.N(12);
   CopyBytes(ArchiveStream,output,-1,null);
   output.VKd();
   ArchiveStream.j();
   bool inheritPermissions=archive.GetInheritPermissions();
   ExpiryParser target=new ExpiryParser(ArchiveFileName);
   // Without inherited permissions the target must pass h(); otherwise the rewrite stops and
   // leaves the temp file in place.
   bool canOverwrite=inheritPermissions?true:target.h();
   flag=!canOverwrite;
   if(flag) {
    throw new System.IO.IOException("Unable to overwrite file "+ArchiveFileName+".");
   }
   ReplaceFile(tempFile,target,inheritPermissions);
   ArchiveStream=new SeekableStream(target,"r");
   // The archive is parsed again, so Entries and offsets match the rewritten file.
   ReadCentralDirectory();
  }

  /// <summary>
  /// Returns null when StringHelper.qE(path) is true. An existing directory (G() true) is returned;
  /// otherwise SL() is tried, and any failure, including its own, is wrapped in As4Exception.
  /// </summary>
  private ExpiryParser GetTempDirectory(ZipArchive archive) {
   string path=archive.GetTempPath();
   bool check=!StringHelper.qE(path);
   ExpiryParser result;
   if(!check) {
    result=null;
   }
   else {
    ExpiryParser directory=new ExpiryParser(path);
    check=!directory.G();
    if(!check) {
     result=directory;
    }
    else {
     try {
      bool created=directory.SL();
      check=!created;
      if(check) {
       throw new As4Exception("Unable to create temp directory "+path+".");
      }
      result=directory;
     }
     catch(System.Exception ex) {
      throw new As4Exception(ex);
     }
    }
   }
   return result;
  }

  /// <summary>
  /// Same three-pass rewrite as RemoveEntries, but flagged entries are written again through an
  /// EntryWriter instead of being dropped, and the central headers are built from Entries rather
  /// than copied.
  /// </summary>
  public void UpdateEntries(bool[] update,AssertionList items,ZipArchive archive) {
   bool onDisk=ArchiveStream.i();
   if(!onDisk) {
    throw new System.IO.IOException("Delete is not currently supported for in-memory archives.");
   }
   ExpiryParser tempFile=ExpiryParser.M("ipwz","tmp",GetTempDirectory(archive));
   CertFileWriter output=new CertFileWriter(tempFile);
   ArchiveStream.D(0);
   long[] newOffsets=new long[Entries.Length];
   long dataSize=0;
   int entryTotal=0;
   int i=0;
   for(;i<Entries.Length;i++) {
    long entrySize;
    bool check=!(i==Entries.Length-1);
    if(!check) {
     entrySize=CentralDirectoryOffset-Entries[i].DO();
    }
    else {
     entrySize=Entries[i+1].DO()-Entries[i].DO();
    }
    check=update[i];
    if(!check) {
     entryTotal++;
     CopyBytes(ArchiveStream,output,entrySize,archive);
     check=((ArchiveCore)archive).s();
     if(check) {
      output.VKd();
      tempFile.h();
      return;
     }
     newOffsets[i]=dataSize;
     dataSize+=entrySize;
    }
    else{
     entryTotal++;
     long toSkip=entrySize;
     // The old data of an updated entry is skipped in steps of 100000000 to fit N's int parameter.
     int chunk=100000000;
     while(toSkip>chunk) {
      ArchiveStream.N(chunk);
      toSkip-=chunk;
     }
     ArchiveStream.N((int)toSkip);

     EntryWriter writer=new EntryWriter((CipherStream)output,archive.CreateCompressor(),EncodingName);
     writer.Vwn(false);
     // VwU(true) is set on the writer when ArchiveCore.B() exceeds 4200000000 or the archive lists
     // 0xFFFE or more entries.
     check=(((ArchiveCore)archive).B()>4200000000);
     if(check) {
      writer.VwU(true);
     }
     check=archive.GetEntries().Count>=0xFFFE;
     if(check) {
      writer.VwU(true);
     }
     bool renamed=false;
     // Compares the item's G() with the entry name j(); only a mismatch takes the CreateEntry
     // path.
     check=(((FileEntry2)items[i]).G().Equals(Entries[i].j()));
     if(!check) {
      renamed=true;
     }
     ZipEntry newEntry=null;
     check=renamed;
     if(!check) {
      FileItem item=(FileItem)items[i];
      newEntry=(ZipEntry)Entries[i].Dg();

      CopyEntryInfo(item,newEntry);
      long localOffset = Entries[i].DO();
      long compressedSize = Entries[i].t();
      // Assumes the compressed bytes end the entry's span. Example: offset 100, span 150 and
      // compressed size 90 give data at 160; copying 90 bytes returns the stream to 250, the next
      // entry.
      long dataStart = localOffset+entrySize-compressedSize;
      writer.Vwp(newEntry);
      ArchiveStream.D(dataStart);
      CopyBytes(ArchiveStream,output,compressedSize,archive);
      writer.j();
     }
     else {
      newEntry=(ZipEntry)archive.CreateEntry(((FileEntry2)items[i]).W(),((FileEntry2)items[i]).G(),((FileEntry2)items[i]).F(),((FileEntry2)items[i]).k(),((FileEntry2)items[i]).SG(),DosTimeConverter.h(((FileEntry2)items.Y(i)).P()),(IEntryCallback)writer,((FileEntry2)items[i]).z(),((FileEntry2)items[i]).Sq(),((FileEntry2)items[i]).q(),((FileEntry2)items[i]).u(),((FileEntry2)items[i]).o(),((FileEntry2)items[i]).SW(),i);
      // A null entry without cancellation keeps the original: the stream seeks back to the old
      // local header and copies the whole span unchanged.
      check=(newEntry!=null|| ((ArchiveCore)archive).s());
      if(!check){
       ArchiveStream.D(Entries[i].DO());
       CopyBytes(ArchiveStream,output,entrySize,archive);
       check=((ArchiveCore)archive).s();
       if(check) {
        output.VKd();
        tempFile.h();
        return;
       }
       newOffsets[i]=dataSize;
       dataSize+=entrySize;
       continue;
      }

      check=(newEntry!=null);
      if(check) {
       // The archive's listed entry receives the new entry's i() value through ie.
       FileEntry2 listed=(FileEntry2)archive.GetEntries()[i];
       listed.ie(newEntry.i());
      }
     }

     check=((ArchiveCore)archive).s();
     if(!check) {
      Entries[i]=newEntry;
      newOffsets[i]=dataSize;
      dataSize+=newEntry.t();

      // Advances the running offset by the new local header: 30 fixed bytes, the name, the extra
      // field, and 20 bytes for the Zip64 extra when D() holds. The entry's DQ() is
      // added to this total.
      dataSize+=30+EncodeString(Entries[i].j()).Length+Entries[i].Dm().Length+(Entries[i].D()?20:0);
      dataSize+=newEntry.DQ();
     }
    }
   }

   // Every central header is written from the Entries fields. The old header is still walked in
   // step, so the stream ends at the old trailer for the final pass.
   int centralSize=0;
   for(i=0;i<Entries.Length;i++) {
    ZipEntry entry=Entries[i];
    int zip64Size=0;
    int method=entry.B();
    WriteInt(33639248,output);
    // DA() is written both as version-made-by and as version-needed.
    WriteShort(entry.DA(),output);
    WriteShort(entry.DA(),output);
    WriteShort(GetFlags(entry),output);
    WriteShort((short)method,output);
    WriteInt(entry.Dt(),output);
    WriteInt((int)entry.i(),output);
    long compressed=entry.t();
    bool check=(compressed>4294967294L);
    if(!check) {
     WriteInt((int)compressed,output);
    }
    else {
     WriteInt(-1,output);
     zip64Size+=8;
    }
    long uncompressed=entry.s();
    check=(uncompressed>4294967294L);
    if(!check) {
     WriteInt((int)uncompressed,output);
    }
    else {
     WriteInt(-1,output);
     zip64Size+=8;
    }
    check=(newOffsets[i]>4294967294L);
    if(check) {
     zip64Size+=8;
    }
    check=(zip64Size<=0);
    if(!check) {
     zip64Size+=4;
    }
    byte[] nameBytes=EncodeString(entry.j());
    WriteShort(nameBytes.Length,output);
    byte[] extra=entry.Dm();
    WriteShort(extra.Length+zip64Size,output);
    byte[] commentBytes=EncodeString(entry.Di());
    WriteShort(commentBytes.Length,output);
    WriteShort(0,output);
    // Internal attributes hold only 1 or 0, from DW().
    WriteShort(entry.DW()?1:0,output);
    // A name ending in '/' must carry attribute bit 16, otherwise the rewrite throws.
    check=(!entry.j().EndsWith("/",StringComparison.Ordinal) || ((entry.DV() & 16)!=0));
    if(!check)
     throw new System.IO.IOException("Mismatch in directory attribute.");
    WriteInt(entry.DV(),output);
    check=(newOffsets[i]>4294967294L);
    if(check) {
     WriteInt(-1,output);
    }
    else {
     WriteInt((int)newOffsets[i],output);
    }
    output.pp(nameBytes,0,nameBytes.Length);
    // Reads the old header's lengths and skips past it: 46 fixed bytes, then name, extra and
    // comment.
    long headerPos=ArchiveStream.D();
    ArchiveStream.D(headerPos+28);
    int nameLength=ReadStreamShort();
    ArchiveStream.D(headerPos+32);
    int commentLength=ReadStreamShort();
    ArchiveStream.D(headerPos+30);
    int extraLength=ReadStreamShort();
    ArchiveStream.D(headerPos+42);
    ArchiveStream.N(4);
    ArchiveStream.N(nameLength);
    check=(zip64Size<=0);
    if(!check) {
     WriteLittleEndian(output,1,2);
     WriteLittleEndian(output,zip64Size-4,2);
     check=(Entries[i].s()<=0xFFFFFFFEL);
     if(!check) {
      WriteLittleEndian(output,Entries[i].s(),8);
     }
     check=(Entries[i].t()<=0xFFFFFFFEL);
     if(!check) {
      WriteLittleEndian(output,Entries[i].t(),8);
     }
     check=(newOffsets[i]<=0xFFFFFFFEL);
     if(!check) {
      WriteLittleEndian(output,newOffsets[i],8);
     }
    }
    output.VOw(Entries[i].Dm());
    ArchiveStream.N(extraLength);
    ArchiveStream.N(commentLength);
    output.VOw(commentBytes);
    centralSize+=46+nameBytes.Length+commentBytes.Length+Entries[i].Dm().Length+zip64Size;
   }
   // Copies the Zip64 end signature and its first 20 bytes (24 in all), writes new counts, size
   // and offset, then patches the locator as RemoveEntries does.
   bool flag=!UseZip64;
   if(!flag) {
    CopyBytes(ArchiveStream,output,24,null);
    WriteLittleEndian(output,entryTotal,8);
    WriteLittleEndian(output,entryTotal,8);
    WriteLittleEndian(output,centralSize,8);
    WriteLittleEndian(output,dataSize,8);
    ArchiveStream.N(32);
    CopyBytes(ArchiveStream,output,8,null);
    WriteLittleEndian(output,dataSize+centralSize,8);
    ArchiveStream.N(8);
    CopyBytes(ArchiveStream,output,4,null); //Eat off locator id.
   }

   // Copies the end record signature and disk numbers, 8 bytes, before writing the new counts.
   CopyBytes(ArchiveStream,output,8,null);
   int entryCountField = entryTotal<=0xFFFE ? entryTotal : 0xFFFF;
   for(i=0;i<2;i++)
    WriteLittleEndian(output,entryCountField,2);
   WriteLittleEndian(output,centralSize,4);
   flag=!UseZip64;
   if(!flag) {
    WriteLittleEndian(output,-1,4);
   }
   else {
    WriteLittleEndian(output,dataSize,4);
   }
   ArchiveStream.N(12);
   CopyBytes(ArchiveStream,output,-1,null);
   output.VKd();

   // Closes the source before the file is replaced, then checks the target as in RemoveEntries.
   ArchiveStream.j();
   ExpiryParser target=new ExpiryParser(ArchiveFileName);
   bool inheritPermissions=archive.GetInheritPermissions();
   flag=!(inheritPermissions || target.h());
   if(flag) {
    throw new System.IO.IOException("Unable to overwrite file "+ ArchiveFileName+ ".");
   }
   ReplaceFile(tempFile,target,inheritPermissions);
   ArchiveStream=new SeekableStream(target,"r");
   ReadCentralDirectory();
  }

  /// <summary>
  /// Copies the item's values onto the cloned entry through its setters, with the time converted by
  /// DosTimeConverter.h.
  /// </summary>
  private void CopyEntryInfo(FileItem item,ZipEntry entry) {
   entry.o(item.r());
   entry.i(item.h());
   entry.u(item.E());
   entry.wz(DosTimeConverter.h(item.P()));
   entry.L(item.W());
   entry.wi(item.F());
   entry.wF(item.k());
   entry.v(item.u());
   entry.s(item.z());
  }

  /// <summary>
  /// With copy set, the temp file is copied over the target and then deleted; otherwise
  /// source.M(target) is used.
  /// </summary>
  private void ReplaceFile(ExpiryParser source,ExpiryParser target,bool copy) {
   bool move=!copy;
   if(!move) {
    System.IO.File.Copy(source.SN(),target.SN(),true);
    System.IO.File.Delete(source.SN());
   }
   else{
    source.M(target);
   }
  }

  /// <summary>
  /// An entry with a Dp() value other than -1 keeps it. Otherwise the flags are built: bit 0
  /// (encryption, as read in ReadCentralDirectory) from F(), and bit 3 (data descriptor) when DQ()
  /// is positive.
  /// </summary>
  private int GetFlags(ZipEntry entry) {
   bool check=(entry.Dp()!=-1);
   int result;
   if(!check) {
    int flags=0;
    check=entry.F();
    if(check) {
     flags |= 0x0001;
    }
    check=!(entry.DQ()<=0);
    if(check) {
     flags |= 0x0008;
    }
    result=flags;
   }
   else {
    result=entry.Dp();
   }
   return result;
  }

  /// <summary>
  /// Little-endian: 0x1234 is written as 34 12; WriteInt writes the low 16 bits first, so
  /// 0x12345678 becomes 78 56 34 12.
  /// </summary>
  protected internal void WriteShort(int value,CertFileWriter output) {
   output.VOw((int)(byte)value);
   output.VOw((int)(byte)(value >> 8));
  }

  protected internal void WriteInt(int value,CertFileWriter output) {
   WriteShort(value,output);
   WriteShort(value >> 16,output);
  }

  /// <summary>
  /// An empty EncodingName uses qL, otherwise NN with that name; an As4Exception from either is
  /// reported as an IOException naming the encoding.
  /// </summary>
  private byte[] EncodeString(string text) {
   byte[] result;
   try{
    bool hasEncoding=!EncodingName.Equals("");
    if(!hasEncoding) {
     result=StringHelper.qL(text);
    }
    else {
     result=StringHelper.NN(text,EncodingName);
    }
   }
   catch(As4Exception) {
    throw new System.IO.IOException("Invalid encoding "+EncodingName+".");
   }
   return result;
  }

  /// <summary>
  /// Builds the read stream for one entry. Before any data is read, VerifyLocalHeader checks the
  /// local header and finds where the data starts.
  /// </summary>
  public CipherStream OpenEntryStream(int index) {
   bool check=!(Entries==null);
   if(!check) {
    throw new As4Exception(199,"Zip file has closed");
   }
   ZipEntry entry=GetEntry(index);
   long dataPos=VerifyLocalHeader(entry,index);
   int method=entry.E();
   // EntryStream limits reads to t() bytes from dataPos on the shared ArchiveStream, so reading
   // through this stream moves the archive's position.
   CipherStream stream=new EntryStream(ArchiveStream,dataPos,entry.t());
   check=!entry.F();
   // Encrypted entries need a password. h() selects EncryptedEntryStream with the shared
   // CryptoState, DU() selects AesEntryStream, and all others use ZipCryptoStream keyed with the
   // CRC and DOS time.
   if(!check) {
    check=!(Password.Length==0);
    if(!check){
     throw new As4Exception(105,"A password is required, but was not supplied.");
    }
    check=!entry.h();
    if(!check) {
     stream=new EncryptedEntryStream(stream,Password,entry.Dj(),entry.t(),CryptoState);
    } else {
     check=!entry.DU();
     if(!check)
      stream=new AesEntryStream(stream,Password,entry.t(),entry.i(),entry.s());
     else
      stream=new ZipCryptoStream(stream,Password,entry.i(),entry.Dt());
    }
   }
   // CRC checking is turned off when C() is true; the CRC is passed as an int taken from its low
   // 32 bits.
   bool verifyCrc=!entry.C();
   CipherStream result;
   // Methods 0, 8, 9, 98 and 12 each have a decoder; any other method throws error 199.
   switch(method) {
   case 0:result=new StoredStream(stream,(int)(entry.i()&0xFFFFFFFFL),verifyCrc);break;
   case 8:result=new DecompressionStream(stream,new Decompressor(),4096,(int)(entry.i()&0xFFFFFFFFL),verifyCrc);break;
   case 9:result=new DecompressionStream(stream,new Deflate64Decoder(),4096,(int)(entry.i()&0xFFFFFFFFL),verifyCrc);break;
   case 98:result=new DecompressionStream(stream,new PpmdDecoder(entry.t()),4096,(int)(entry.i()&0xFFFFFFFFL),verifyCrc);break;
   case 12:result=new Bzip2Stream(stream,new Bzip2Decoder(),4096,(int)(entry.i()&0xFFFFFFFFL),verifyCrc);break;
   default:throw new As4Exception(199,"Unsupported compression method");
   }
   return result;
  }

  /// <summary>
  /// Nulling Entries makes later OpenEntryStream calls fail with error 199.
  /// </summary>
  public virtual void Close() {
   bool isSuspended=this.suspended;
   if(!isSuspended){
    this.ArchiveStream.j();
   }
   this.Entries=null;
  }

  /// <summary>
  /// Closes the file handle but keeps Entries. For on-disk archives the stamp L() is saved so
  /// Refresh and HasChangedOnDisk can detect outside edits.
  /// </summary>
  public void Suspend() {
   this.ArchiveStream.j();
   suspended=true;
   bool onDisk=this.ArchiveStream.i();
   if(!onDisk)
    return;
   this.lastModified=new ExpiryParser(ArchiveFileName).L();
   return;
  }

  /// <summary>
  /// Clears the suspended flag, or closes the stream when the archive was not suspended, and resets
  /// the stamp to 0. A later Refresh therefore re-reads the directory unless L() returns 0.
  /// </summary>
  public void Resume() {
   bool notSuspended=!this.suspended;
   if(!notSuspended){
    this.suspended=false;
   }
   else {
    this.ArchiveStream.j();
   }
   this.lastModified=0;
  }

  /// <summary>
  /// In-memory archives are left alone. Otherwise the file is reopened, and Entries is rebuilt only
  /// when the stamp differs; if parsing fails with an IOException, the new stream is closed before
  /// rethrowing.
  /// </summary>
  public void Refresh() {
   bool onDisk=this.ArchiveStream.i();
   if(!onDisk)
    return;
   this.suspended=false;
   this.ArchiveStream=new SeekableStream(new ExpiryParser(ArchiveFileName),"r");
   bool changed=!(this.lastModified==new ExpiryParser(ArchiveFileName).L());
   if(!changed)
    return;
   this.Entries=null;
   try{
    ReadCentralDirectory();
   }
   catch(System.IO.IOException ex){
    this.ArchiveStream.j();
    throw ex;
   }
   return;
  }

  /// <summary>
  /// Always false for in-memory archives; for files, compares the stamp saved by Suspend with the
  /// current L().
  /// </summary>
  public bool HasChangedOnDisk() {
   bool changed;
   bool onDisk=this.ArchiveStream.i();
   if(!onDisk){
    changed=false;
   } else {
    changed=(this.lastModified!=new ExpiryParser(ArchiveFileName).L());
   }
   return changed;
  }
 }
}
