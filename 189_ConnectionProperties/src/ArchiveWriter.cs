/*
 * Writes a 7z-style archive to either an ArchiveFileStream or a ByteStream, building every header
 * byte in a MemoryOutputSink first. WriteStartHeader emits a 32-byte start header whose last 24
 * bytes are zero. Each AddFolderItem call encodes one entry straight to the output and records the
 * entry, its FolderRecord and its packed sizes in three shared lists. WriteArchive serialises
 * those lists with WriteHeader, can compress and encrypt that header through EncodeHeader, writes
 * it after the packed data, and seeks back to offset 8 to fill in the start header.
 * ArchiveSession.Initialize runs ResetState before WriteStartHeader.
 */
using System;
using System.IO;
using System.Security.Cryptography;
namespace ConnectionProperties {
//  7z archive class - 7z files start with the bytes 55 122 188 175 39 28,
//  followed by the next header offset, size and crc.
internal sealed class ArchiveWriter{
    /// <summary>
    /// State shared by AddFolderItem and WriteHeader. folders holds every added FileEntry in call
    /// order, including entries without data, and its positions are the indices stored in
    /// FolderRecord.Tags. folderItems and packSizeList receive a record only for entries that were
    /// encoded.
    /// </summary>
    internal EntryTable folders=new EntryTable();
    internal FileItemList folderItems=new FileItemList();
    internal UInt64List packSizeList=new UInt64List();

    private byte versionMajor=0;
    private byte versionMinor=3;
    //  7z文件头签名，0x37, 0x7a, 0xbc, 0xaf, 0x27, 0x1c
    private byte[] signature=new byte[] { (byte)0x37, (byte)0x7a, (byte)0xbc, (byte)0xaf, (byte)0x27, (byte)0x1c };
    /// <summary>
    /// Start-header values set by WriteArchive: the final header's offset counted from the end of
    /// the 32-byte start header, the header's length, and its CRC.
    /// </summary>
    private long nextHeaderOffset=0L;
    private long nextHeaderSize=0L;
    private int nextHeaderCrc=0;
    private ArchiveFileStream archiveStream=null;
    private ByteStream byteStream=null;
    /// <summary>
    /// True for both the ByteStream constructor and the constructor without output. It selects the
    /// stream used by WriteBytes, FlushOutput, EncodeFolderSize and RewriteStartHeader.
    /// </summary>
    private bool useByteStream=false;
    /// <summary>
    /// Assigned only by SetHeaderBuffer at the start of WriteArchive; every header writer,
    /// including BuildStartHeader, depends on it.
    /// </summary>
    private MemoryOutputSink headerBuffer = null;
    private IArchiveCallback callback = null;
    private string password = null;

    public ArchiveWriter(ArchiveFileStream b,IArchiveCallback c,string d){
        archiveStream=b;
        useByteStream=false;
        callback=c;
        password=d;
    }
    public ArchiveWriter(ByteStream b,IArchiveCallback c,string d){
        byteStream=b;
        useByteStream=true;
        callback=c;
        password=d;
    }
    //  第三个构造：不写
    public ArchiveWriter(IArchiveCallback b,string c){
        // With byteStream null, WriteBytes sends nothing to a stream but still passes each range
        // to callback.fb when asked to.
        byteStream=null;
        useByteStream=true;
        callback=b;
        password=c;
    }

    public bool IsSequential(){
        bool b=useByteStream;
        return b;
    }
    /// <summary>
    /// b and c are the two callback flags and d is the header password. The header is encoded (g)
    /// when b holds and folders.Q() exceeds 1, or whenever c holds; otherwise the plain header from
    /// WriteHeader is written as it is.
    /// </summary>
    public void WriteArchive(bool b,bool c,string d)
    {
        MemoryOutputSink f=new MemoryOutputSink();
        SetHeaderBuffer(f);
        //  有头
        bool g=false;
        if((b&&(folders.Q()>1))){
            g=true;
        }
        if(c){
            g=true;
        }
        // The header is built in headerBuffer. The returned sum of packed sizes is the offset
        // because the header follows all entry data.
        nextHeaderOffset=WriteHeader(folders,folderItems,packSizeList);
        nextHeaderSize = 0L;
        nextHeaderCrc=0;
        // Encoded path: EncodeHeader packs the plain header h with LZMA, adding AES when c holds
        // and d is non-empty. The packed block is written after the entry data, and headerBuffer
        // is refilled with a short header, starting with byte 0x17, that describes only that
        // block.
        if(g){
            byte[] h=headerBuffer.Q();
            headerBuffer.a();
            UInt64List i=new UInt64List();
            FileItemList m=new FileItemList();
            FolderInfoList n=new FolderInfoList();
            if(b||c){
                n.o(new LzmaEncoder());
                if(c){
                    if((d!=null) && (d.Length>0)){
                        AesCoder o=new AesCoder(true);
                        o.t(d );
                        try{
                            o.p();
                        }
                        catch(System.Security.Cryptography.CryptographicException q){
                            throw new EdiException((System.Exception)q);
                        }
                        n.o(o);
                    }
                }
            }
            EncodeHeader(h,i,m,n);
            if(m.Q()==0){
                throw new EdiException("encode header error");
            }
            //  写头信息
            byte [] s=headerBuffer.Q();
            WriteBytes(s,0,s.Length ,true);
            headerBuffer.a();
            WriteHeaderByte((byte)0x17);
            // The packed header block starts at the current nextHeaderOffset, right after the
            // entry data.
            WritePackInfo((long)nextHeaderOffset,(UInt64List)i);
            WriteUnpackInfo((FileItemList)m);
            WriteHeaderByte((byte)0);//end
            //  数据流大小增加
            int u=0;
            for( ; u<i.Q() ; ++u){
                nextHeaderOffset+=i.G(u).e;
            }
        }
        // Whatever headerBuffer now holds, the plain or the short header, is the next header; its
        // length and CRC go into the start header.
        byte[] aa=headerBuffer.Q();
        WriteBytes(aa,0,aa.Length,true);
        nextHeaderSize=(long)(aa.Length);
        nextHeaderCrc =ComputeCrc(aa, 0, aa.Length);
        RewriteStartHeader(nextHeaderOffset,nextHeaderSize , nextHeaderCrc);//重写头
    }
    /// <summary>
    /// Runs a FolderEncoder with password d, reading from c and writing the packed bytes to f, for
    /// folder record b. Entry data and headers both go through this path.
    /// </summary>
    public static void EncodeFolder(FolderRecord b,global::CoderInfo c,string d,IOutStreamInfo f)
    {
        global::FolderEncoder g=new global::FolderEncoder();
        g.H((string)d);
        g.t();
        g.H((FolderRecord)b,(global::CoderInfo)c,(IOutStreamInfo)f);
        g.V();
    }
    /// <summary>
    /// Encodes one folder straight into the archive output through a BufferedWriteStream and
    /// returns the byte count that the stream reports. Flush runs before GetBytesWritten so that
    /// buffered bytes are counted. b and its OutStreams are appended only after encoding has filled
    /// them.
    /// </summary>
    public long EncodeFolderSize(FolderRecord b,global::CoderInfo c,string d,IArchiveCallback f)
    {
        BufferedWriteStream g=null;

        long h;
        if(IsSequential()){
            g=new BufferedWriteStream(byteStream,f);
        }
        else{
            g=new BufferedWriteStream(archiveStream,f);
        }
        EncodeFolder(b,c,d,g);
        g.Flush();
        folderItems.o(b);
        packSizeList.N((ObjectList)b.OutStreams);
        h=g.GetBytesWritten();
        return h;
    }

    /// <summary>
    /// c is read before the entry is added, so it is the new entry's index and becomes the folder's
    /// only tag. An entry without pending data is only recorded, and WriteHeader marks it as an
    /// empty stream. Otherwise its data is encoded now, the written byte count goes into
    /// ExternalAttributes, and the read stream is closed even if encoding throws.
    /// </summary>
    public void AddFolderItem(FileEntry b)
    {
        int c=folders.Q();
        folders.o((FileEntry)b);
        if(!(b.HasPendingData())){
            return;
        }
        FolderRecord d=new FolderRecord();
        d.Tags.o(c);
        FolderEncoder.BuildCoders((FileEntry)b,(IArchiveCallback)callback,d);
        ChainedReadStream f=new ChainedReadStream((FolderRecord)d,(EntryTable)folders,(IArchiveCallback)callback);
        try{
            b.ExternalAttributes=EncodeFolderSize(d,f,password,callback);
        }
        finally{
            f.Close();
        }
    }
    /// <summary>
    /// Writes 32 bytes: 6 for the signature, 2 for the version, and 24 zeros reserved for the CRC,
    /// next-header offset, size and CRC. RewriteStartHeader later writes those 24 bytes at offset
    /// 8.
    /// </summary>
    public void WriteStartHeader()
    {
        //  写头码和版本码.
        WriteBytes(signature,0,signature.Length,true);
        byte[] b=new byte[]{(byte)0x00,(byte)0x03};
        WriteBytes(b,0,b.Length,true);
        byte[] c=new byte[24];
        WriteBytes(c,0,24,true);
    }
    /// <summary>
    /// Flushes the stream chosen at construction and wraps IOException in EdiException; with no
    /// byte stream it does nothing.
    /// </summary>
    public void FlushOutput()
    {
        if(useByteStream){
            if(byteStream!=null){
                try{
                    byteStream.ZL();
                }
                catch(System.IO.IOException b){
                    throw new EdiException((System.Exception)b);
                }
            }
        }
        else{
            try{
                archiveStream.G();
            }
            catch(System.IO.IOException d){
                throw new EdiException((System.Exception)d);
            }
        }
    }

    /// <summary>
    /// Resets the three shared lists that AddFolderItem fills and WriteHeader reads.
    /// </summary>
    public void ResetState()
    {
        folders.a();

        folderItems.a();
        packSizeList.a();
    }

    /// <summary>
    /// f decides whether the range is also passed to callback.fb. RewriteStartHeader passes false,
    /// so the patched start header reaches only the stream. IOException becomes EdiException.
    /// </summary>
    public void WriteBytes(byte[] b,int c,int d,bool f)
    {
        try{
            if(useByteStream){
                if(byteStream!=null){
                    byteStream.MA(b,c,d);
                }
            }
            else{
                archiveStream.D(b,c ,d ); 
            }
            if(f && callback!=null){
                callback.fb(b,c,d);
            }
        }
        catch(System.IO.IOException g){
            throw new EdiException((System.Exception)g);
        }
    }
    /// <summary>
    /// Packs the plain header bytes b through the coders in f and hands the packed bytes to
    /// headerBuffer, where WriteArchive writes them out. The record is marked IsPacked, given the
    /// CRC of the unpacked b and tag 0, and added to d and c. WriteArchive then serialises d and c
    /// with WriteUnpackInfo and WritePackInfo.
    /// </summary>
    private void EncodeHeader(byte[] b,UInt64List c,FileItemList d,FolderInfoList f)
    {
        BufferStream m=new BufferStream("");
        m.Write(b, 0, b.Length);
        BufferStream n=new BufferStream("");
        FolderRecord o=new FolderRecord();
        o.Folders.N((ObjectList)f);
        try{
            EncodeFolder(o,(global::CoderInfo)m,"",(IOutStreamInfo)n);
        }
        finally{
            m.Close();
        }
        byte[] q=n.GetBuffer();
        WriteHeaderBytes(q,0,q.Length);
        o.IsPacked=true;
        o.Checksum=(int)ComputeCrc(b,0 ,b.Length );
        d.o((FolderRecord)o);
        o.Tags.o((int)0);
        c.N((ObjectList)o.OutStreams);
    }
    private void SetHeaderBuffer(MemoryOutputSink b)
    {
        headerBuffer=b;
    }
    // SignatureHeader
    private byte[] BuildStartHeader(long b,long c,int d)
    {
        headerBuffer.a();
        WriteUInt64(b);
        WriteUInt64(c);
        WriteUInt32(d);
        //  计算crc
        byte[] f=headerBuffer.Q();
        headerBuffer.a();
        int g=ComputeCrc(f,0,f.Length );

        WriteUInt32(g);
        byte[] i;
        try{
            headerBuffer.hY(f);
        }
        catch(System.IO.IOException){
            return new byte[24];
        }
        i=headerBuffer.Q();
        headerBuffer.a();
        return i;
    }

    /// <summary>
    /// Runs only for the file stream, or when the byte stream is null or seekable; a non-seekable
    /// byte stream keeps the zero placeholder. Offset 8 skips the 6 signature bytes and 2 version
    /// bytes. Any exception while positioning the stream also leaves the placeholder.
    /// </summary>
    private void RewriteStartHeader(long b,long c,int d)
    {
        if((!useByteStream) || (byteStream==null || byteStream.s.CanSeek ) ){
            try{
                if(useByteStream){
                    if(byteStream!=null){
                        byteStream.s.Seek(8L,System.IO.SeekOrigin.Begin);
                    }
                }
                else{
                    archiveStream.i(8L );
                }
            }
            catch(System.Exception){
                return;
            }
            byte[] g=BuildStartHeader(b,c,d);
            WriteBytes(g,0,g.Length ,false);
        }
    }
    /// <summary>
    /// Computes a CRC-32 over d bytes from c and returns it as an int bit pattern, so large values
    /// come out negative. WriteUInt32 still emits the same four bytes.
    /// </summary>
    private static int ComputeCrc(byte[] b,int c,int d)
    {
        Crc32 f=new Crc32();
        f.Update(b,(uint)c,(uint)d );
        int g=(int)f.Finish();
        return g;
    }

    /// <summary>
    /// Serialises the header into headerBuffer and returns the sum of the e fields in d. When b.Q()
    /// is zero, nothing is written and 0 is returned. Main streams info, meaning pack, unpack and
    /// substreams info, appears only when c holds folder records. The file properties follow:
    /// count, empty-stream and empty-file vectors, names, times and attributes.
    /// </summary>
    private long WriteHeader(EntryTable b,FileItemList c,UInt64List d)
    {
        if(b.Q()==0){
            return 0L;
        }
        long f=0L;
        for(int g=0;g<d.Q();++g){
            f+=d.G(g).e;
        }
        long h=f;
        //header
        WriteHeaderByte((byte)1);
        bool i=c.Q()>0;
        if(i){
            WriteHeaderByte((byte)4);
            WritePackInfo(0L,(UInt64List)d);
            WriteUnpackInfo((FileItemList)c);
            
            Int64List k=new Int64List();
            BoolList m=new BoolList();
            EntryIndexList n=new EntryIndexList();

            for(int o=0;o<b.Q();++o){
                FileEntry q=b.k(o);
                // Only encoded entries have a substream, so skipping empty ones keeps the flags
                // and checksums aligned with the folders' tags.
                if(!q.HasPendingData()){continue;}
                k.o((long)q.ContentLength);
                m.o((bool)q.IsFinalized);
                n.o(q.Checksum);
            }
            WriteSubStreamsInfo(b,c,m,n);
            WriteHeaderByte((byte)0);
        }

        //  无文件
        i=b.Q()==0;
        if(i){
            WriteHeaderByte((byte)0);
            return h;
        }
        WriteHeaderByte((byte)5);
        WriteNumber((long)b.Q());

        // s marks entries without pending data as empty streams, and u counts them.
        BoolList s=new BoolList();
        int u=0;
        for(int o=0;o<b.Q();++o){
            FileEntry q=b.k(o);
            if(q.HasPendingData()){
                s.o((bool)false);
            }else{
                s.o((bool)true);
                ++u;
            }
        }
        //  empty.
        i=0<u;
        if(i){
            WriteHeaderByte((byte)14);


            WriteNumber((long)GetBoolVectorSize(s));
            WriteBoolVector(s);

            // Because CreateItem stores its directory flag in IsEncrypted, aa marks the
            // empty-stream entries that were not added as directories.
            BoolList aa=new BoolList();
            int z=0;
            for(int o=0;o<b.Q();++o){
                FileEntry q=b.k(o);
                if(!q.HasPendingData()){
                    aa.o((bool)!q.IsEncrypted);
                    if(!q.IsEncrypted){
                        ++z;
                    }
                }
            }
            i=0<z;
            if(i){
                WriteHeaderByte((byte)15);

                WriteNumber((long)GetBoolVectorSize(aa));
                WriteBoolVector(aa);
            }
        }

        //  name.
        long ab=0L;
        for(int o=0;o<b.Q();++o){
            FileEntry q=b.k(o);
            String ac=q.EntryName;
            ab+=(ac.Length+1)*2;
        }

        i=0<ab;
        if(i){
            ++ab;
            WriteHeaderByte((byte)17);
            WriteNumber((long)ab);
            WriteHeaderByte((byte)0);
            for(int o=0;o<b.Q();++o){
                String ac=b.k(o).EntryName+"\u0000";
                byte[] ad=null;
                ad=System.Text.Encoding.Unicode.GetBytes(ac);
                if(ad!=null){
                    WriteHeaderBytes(ad,0,(int)(ad.Length ));
                }
            }
        }

        //  date, LONG数组，每个数值是小端序的8byte
        Int64List ae=new Int64List();
        for(int o=0;o<b.Q();++o){
            FileEntry q=b.k(o);

            // A zero HeaderOffset stays 0, which WriteTimes treats as undefined; every other value
            // goes through FileEntry.ToNtTime and is written under property 20.
            if(q.HeaderOffset!=0L){
                ae.o((long)(FileEntry.ToNtTime((long)q.HeaderOffset)));
            }
            else{
                ae.o((long)0L);
            }
        }
        //  将LONG数组写入流中
        WriteTimes(ae,(int)20);

        // af flags the IsDirectory entries. When there are any, property 21 gets 4 bytes for each
        // flagged entry, holding that entry's CompressionMethod.
        BoolList af=new BoolList();
        int ag =0;
        for(int o=0;o<b.Q();++o){
            bool ah=b.k(o).IsDirectory;
            af.o((bool)ah);

            if(ah){
                ++ag;
            }
        }

        //  empty
        i=0<ag;
        if(i){
            WritePropertyHeader(af,ag,21,4);
            for(int o=0;o<b.Q();++o){
                FileEntry q=b.k(o);
                if(q.IsDirectory){
                    WriteUInt32((int)(q.CompressionMethod));
                }
            }
        }

        // The first 0 ends the file properties and the second ends the header.
        WriteHeaderByte(((byte)0));
        WriteHeaderByte((byte)0);
        return h;
    }
    /// <summary>
    /// d and f are the digest flags and checksums that WriteHeader built for the encoded entries.
    /// Stream counts are written for all folders only if any folder's Tags.Q() is not 1. Sizes are
    /// written for every stream except each folder's last, which the 7z format implies from the
    /// folder's unpack size.
    /// </summary>
    private void WriteSubStreamsInfo(EntryTable b,FileItemList c,BoolList d,EntryIndexList f)
    {
        WriteHeaderByte((byte)0x08);
        FolderRecord h;
        for(int g=0;g<c.Q();g++){
            h=(FolderRecord)c.m(g);
            int i;
            if(h.Tags.Q()!=1){
                WriteHeaderByte((byte)0x0d);
                for(i=0;i<c.Q();i++){
                    h=(FolderRecord)c.m(i);
                    WriteNumber((long)(h.Tags.Q() ));
                }
                break;
            }
        }

        bool m=true;
        for(int g=0;g<c.Q();g++){
            h=(FolderRecord)c.m(g);
            for(int i=0;i<h.Tags.Q();++i){
                if(i==h.Tags.Q()-1){continue;}
                FileEntry n=b.k(h.Tags.a(i));
                if(m){
                    WriteHeaderByte((byte)0x09);
                    m=false;
                }
                WriteNumber((long)(n.ContentLength));
            }
        }
        BoolList o=new BoolList();
        EntryIndexList q=new EntryIndexList();
        int s=0,u;
        // A single-stream folder marked IsPacked already has its CRC in the unpack info, so it is
        // skipped; s still advances to keep d and f aligned.
        for(int g=0;g<c.Q();g++){
            h=(FolderRecord)c.m(g);
            u=h.Tags.Q();
            if(u==1 && h.IsPacked){
                ++s;
                continue;
            }
            for(int i=0;i<u;i++){
                o.o((bool)d.k(s));
                q.o((int)f.a(s));
                ++s;
            }
        }
        WriteHashDigests(o,q);
        WriteHeaderByte((byte)0);
    }
    /// <summary>
    /// Writes nothing when b.Q() is zero. Otherwise it writes the folder count with a 0 external
    /// flag, each folder's coders, the Values of each folder from last to first, and then CRCs for
    /// the folders flagged IsPacked.
    /// </summary>
    private void WriteUnpackInfo(FileItemList b)
    {
        if(b.Q()==0){
            return;
        }
        WriteHeaderByte((byte)7);
        WriteHeaderByte((byte)11);
        WriteNumber(b.Q());
        WriteHeaderByte((byte)0);
        for(int c=0;c<b.Q();++c){
            WriteFolder(b.m(c));
        }
        WriteHeaderByte((byte)12);
        for(int c=0;c<b.Q();c++){
            FolderRecord d=b.m(c);
            for(int f=d.Values.Q()-1;f>=0;--f){
                long g=d.Values.N(f);
                WriteNumber(g);
            }
        }
        BoolList h=new BoolList();
        EntryIndexList i=new EntryIndexList();
        for(int c=0;c<b.Q();++c){
            FolderRecord d=b.m(c);
            h.o((bool)d.IsPacked);
            i.o((int)d.Checksum);
        }
        WriteHashDigests(h,i);
        WriteHeaderByte((byte)0);
    }
    /// <summary>
    /// Writes nothing when no flag is set. If every flag is set, a single 1 replaces the bit
    /// vector; otherwise a 0 and the vector are written. One 4-byte checksum from c follows for
    /// each set flag, so b and c must share indices.
    /// </summary>
    private void WriteHashDigests(BoolList b,EntryIndexList c)
    {
        int d=0;
        for(int f=0;f<b.Q();++f){
            if(b.k(f)){
                ++d;
            }
        }
        if(d==0){
            return;
        }
        WriteHeaderByte((byte)10);
        if(d==b.Q()){
            WriteHeaderByte((byte)0x01);
        }
        else{
            WriteHeaderByte((byte)0);
            WriteBoolVector(b);
        }
        for(int f=0;f<c.Q();++f){
            if(b.k(f)){
                WriteUInt32((int)(c.a(f)));
            }
        }
    }
    /// <summary>
    /// Returns the bytes needed for one bit per flag, rounded up: 9 flags need 2.
    /// </summary>
    private int GetBoolVectorSize(BoolList b)
    {
        int c=(b.Q()+7)/8;
        return c;
    }
    /// <summary>
    /// Writes little-endian, low byte first; WriteHeaderByte keeps only the low 8 bits of each
    /// shifted value.
    /// </summary>
    private void WriteUInt32(int b)
    {
        for(int c=0;c<4;++c){
            WriteHeaderByte((int)b);
            b>>=8;
        }
    }
    private void WriteUInt64(long b)
    {
        for(int c=0;c<8;++c){
            WriteHeaderByte((int)(0xff&b));
            b>>=8;
        }
    }
    /// <summary>
    /// Only non-zero times are defined, and if there are none no property is written. c is the
    /// property ID, and each defined time takes 8 bytes.
    /// </summary>
    private void WriteTimes(Int64List b,int c)
    {
        int d=0;
        BoolList f=new BoolList();
        for(int g=0;g<b.Q();++g){
            if(b.N(g)!=0L){
                ++d;
                f.o((bool)true);
            }
            else
            {
                f.o((bool)false);
            }
        }
        if(d==0){
            return;
        }
        WritePropertyHeader(f,d,c,8);
        for(int g=0;g<f.Q();++g){
            if(f.k(g)){
                WriteUInt64((long)(b.N(g)));
            }
        }
    }
    /// <summary>
    /// Writes property ID d, its size, the defined vector (or a single 1 when all are defined) and
    /// a 0 external byte. The size covers those two flag bytes, the vector and f bytes per defined
    /// item. For example, 3 items with 2 defined and f=8 give 2*8+1+2=19.
    /// </summary>
    private void WritePropertyHeader(BoolList b,int c,int d,int f)
    {
        int g=(c==b.Q()? 0:GetBoolVectorSize(b));
        long h=(long)c*(long)f+g+2L;
        ReserveSpace(3+g+GetNumberSize(h),f);
        WriteHeaderByte((int)d);
        WriteNumber((long)h);
        if(c==b.Q()){
            WriteHeaderByte((byte)1);
        }
        else{
            WriteHeaderByte((byte)0);
            WriteBoolVector(b);
        }
        WriteHeaderByte((byte)0);
    }
    /// <summary>
    /// Returns the byte length WriteNumber produces for b, from 1 to 9. For example, 300 needs 2
    /// because 128 &lt;= 300 &lt; 16384.
    /// </summary>
    private static int GetNumberSize(long b)
    {
        int c=1;
        while(c<9 && b>=1L<<(c*7)){
            ++c ;
        }
        return c;
    }
    private void ReserveSpace(int b,int c)
    {
    }
    /// <summary>
    /// Packs flags most significant bit first, eight per byte, and pads the last byte with zero
    /// bits; true,false,true becomes 0xA0.
    /// </summary>
    private void WriteBoolVector(BoolList b)
    {
        int c=0;
        int d=0x80;
        for(int f=0;f<b.Q();f++){
            if(b.k(f)){
                c|=d;
            }
            d>>=1;
            if(d==0){
                WriteHeaderByte((int)c);
                d=0x80;
                c=0;
            }
        }
        if(d!=0x80){
            WriteHeaderByte((int)c);
        }
    }
    /// <summary>
    /// If Coders is empty, it is first filled from Folders, with each CoderInfo given its coder's
    /// properties. The coders are then written from last to first.
    /// </summary>
    private void WriteFolder(FolderRecord b)
    {
        if(b.Coders.Q()==0 ){

            for(int c=0;c<b.Folders.Q();++c){
                Coder d=b.Folders.GetFolderInfo(c);
                CoderInfo f=d.GetInfo();
                f.Properties=b.Folders.GetFolderInfo(c).GetProperties();
                b.Coders.o((CoderInfo)f);
            }
        }
        WriteNumber((long)(b.Coders.Q()));
        for(int c=b.Coders.Q()-1 ; c>=0 ; --c){
            CoderInfo g=(CoderInfo)b.Coders.V(c);
            byte[] h=g.Properties;
            //  属性的大小
            long i=(long)(h.Length);
            long m=g.MethodId;
            // n is the fewest bytes, from 1 to 8, that hold the method ID, and the ID is written
            // big-endian. For example, 0x0102 gives n=2 and the bytes 01 02.
            int n=1;
            for(; n<8 ; ++n){
                if((long)(m>>(8*n))==0L){
                    break;
                }
            }
            byte[] o=new byte[15];
            for(int q=n-1; q>=0 ; --q){
                o[q]=(byte)(m&0xff);
                m>>=8;
            }

            // Flag byte: the ID length goes in the low 4 bits, 0x10 is set when the coder is not
            // simple and stream counts follow, and 0x20 when a properties block follows.
            byte s=(byte)(n&0x0f);
            bool u=!(g.IsSimple());
            s |=(byte)(u ? 16:0);
            s|=(byte)(i!=0L? 32:0);

            WriteHeaderByte((int)s);
            WriteHeaderBytes(o,0,n);

            if(u){
                WriteNumber((long)(g.SecondaryBits));
                WriteNumber((long)(g.PrimaryBits));
            }

            if(i==0L){
                continue;
            }
            WriteNumber((long)i);
            //  写属性块
            WriteHeaderBytes(h,0,(int)(h.Length));
        }

        // The bind pairs follow the coders; pack stream indices are written only when
        // PackStreams.Q() exceeds 1.
        for(int c=0;c<b.BindPairs.Q();++c){
            BindPair ab=(BindPair)b.BindPairs.w(c);
            WriteNumber((long)ab.r);
            WriteNumber((long)ab.p);
        }
        if( b.PackStreams.Q()>1){
            for(int c=0;c<b.PackStreams.Q();++c){
                WriteNumber((long)b.PackStreams.a(c) );
            }
        }
    }
    /// <summary>
    /// b is the pack position: WriteHeader passes 0, and the encoded-header path passes the offset
    /// where the packed header begins.
    /// </summary>
    private void WritePackInfo(long b,UInt64List c)
    {
        if(c.o() ){
            return;
        }
        WriteHeaderByte((byte)6);
        WriteNumber((long)b);
        WriteNumber((long)(c.Q()));
        WriteHeaderByte((byte)9);
        for(int d=0;d<c.Q();++d){
            WriteNumber((long)(c.G(d).e));
        }
        WriteHeaderByte((byte)0);
    }

    /// <summary>
    /// Encodes a 7z variable-length number. Each leading 1 bit in the first byte announces one more
    /// little-endian byte, and the first byte's remaining bits hold the high part. For example, 300
    /// gives 0x81 then 0x2C, values below 128 take one byte, and values from 2^56 up give 0xFF
    /// followed by eight bytes.
    /// </summary>
    private void WriteNumber(long b)
    {
        int c=0;
        int d=0x80;
        int f=0;
        for(;f<8;++f){
            if(b<(1L<<(7*(f+1)))){
                c|=(int)((b>>(8*f))&0xff);
                break;
            }
            c|=d;
            d>>=1;
        }

        WriteHeaderByte((int)c);
        while(f>0){
            WriteHeaderByte((int)(0xff&b));
            b>>=8;
            --f ;
        }
    }

    /// <summary>
    /// Masks to 8 bits so that callers can pass shifted values unmasked.
    /// </summary>
    private void WriteHeaderByte(int b)
    {
        headerBuffer.hY((int)(b&0xff));
    }
    private void WriteHeaderBytes(byte[] b,int c,int d)
    {
        headerBuffer.MA(b,(int)(c),(int)(d));
    }
}
}
