/*
 * Parses an archive header from an ArchiveSource into the folders, files and packStreams tables,
 * and prepares folder decoders. ReadHeader checks the 32-byte start block, then reads and
 * CRC-checks the next header and installs it as headerBuffer. ReadByte serves bytes from that
 * buffer until it is used up, and from source.o() after that. An encoded header is first decoded
 * through its own folder, and the decoded bytes replace the buffer. Streams info fills folders and
 * pack sizes, files info fills files, and a last pass binds files to folders;
 * InitializeFolderCoders must run on a folder before DecodeFolder.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace DataProvider {
internal sealed class ArchiveDatabaseReader{
private byte majorVersion;
private byte minorVersion;
private ArchiveSource source;
/// <summary>
/// Compared byte by byte with the start of the 32-byte block; its length also sets where the
/// version bytes begin.
/// </summary>
private byte []signature={(byte)'7',(byte)'z',(byte)0xBC,0xAF,0x27,0x1C};
/// <summary>
/// headerBuffer, headerPosition and headerLength form the cursor that ReadByte consumes;
/// SetHeaderBuffer sets all three, and ReadByte clears them once the buffer is used up.
/// </summary>
private byte []headerBuffer=null;
private int headerPosition=0;
private int headerLength=0;
private String password=null;
public FolderCollection folders=new FolderCollection();
public FileCollection files=new FileCollection();
public PackStreamCollection packStreams=new PackStreamCollection();
public bool headerIsEncoded=false;
public bool lastFolderHasCrc=false;
public ArchiveDatabaseReader(ArchiveSource source,String password){
this.password=password;
this.source=source;
}
public void ReadStream(){
try {
source.j();
}catch(System.IO.IOException e){
throw new ArchiveException(e);
}
}
public void SetStream(ArchiveSource source){
this.source=source;
}
/// <summary>
/// A new FolderCoder serves each call, and ResetState runs only when Decode returns without
/// throwing.
/// </summary>
public static void DecodeFolder(FolderData folder,PackStreamCollection packs,String name,ArchiveSource source,IDataSink2 sink){
FolderCoder coder=new FolderCoder();
coder.SetName(name);
coder.Clear();
coder.Decode(folder,packs,source,sink);
coder.ResetState();
}
/// <summary>
/// Refills folder.Files with one CoderFactory result per entry of folder.Coders, so it must run
/// before DecodeFolder. When useGivenPassword is false and a passwordSource is given, the key comes
/// from baV, a cached derived key comes from baw, and a newly derived key goes back through Ot.
/// Otherwise the password argument is used and an AesCoder key is always derived.
/// </summary>
public static void InitializeFolderCoders(FolderData folder,int folderIndex,IPasswordSource passwordSource,bool useGivenPassword,String password){
folder.Files.W();
for(int i=0;i<folder.Coders.x();i++){
CoderInfo info=folder.Coders.U(i);
CoderFactory coder=CoderFactory.U(info,false);
if(coder==null){
throw new ArchiveException(250,"Unsupported method: "+info.u);
}
if(coder.RequiresPassword()){
  string key=password;
  if(!useGivenPassword&&passwordSource!=null){
    key=passwordSource.baV(folderIndex);
  }
  if(key==null||key.Length<=0){
    throw new ArchiveException(105,"A password is required, but was not supplied.");
  }
  coder.bak(key);
  if(coder is AesCoder){
    AesCoder aes=(AesCoder)coder;
    byte []derivedKey=null;
    if(!useGivenPassword&&passwordSource!=null){
      derivedKey=passwordSource.baw(key);
    }
    // A non-empty cached key skips DeriveKey, and a CryptographicException from DeriveKey is
    // wrapped in ArchiveException.
    if(derivedKey!=null&&derivedKey.Length>0){
      aes.SetKey(derivedKey);
    }else{
      try{
        aes.DeriveKey();
      }catch(CryptographicException e){
        throw new ArchiveException(e);
      }
      if(!useGivenPassword&&passwordSource!=null){
        passwordSource.Ot(key,aes.GetKey());
      }
    }
  }
}
folder.Files.U(coder);
}
}
/// <summary>
/// The result is cast to int, so a CRC with the top bit set is negative, which matches the int CRCs
/// read by ToUInt32.
/// </summary>
private static int ComputeCrc(byte []data,int offset,int length){
Crc322 crc=new Crc322();
crc.Y(data,(UInt32)offset,(UInt32)length);
return (int)crc.U();
}
private static int ComputeCrc(byte []data){
return ComputeCrc(data,0,data.Length);
}
/// <summary>
/// The start block holds the signature, the major and minor version at bytes 6 and 7, the start CRC
/// at 8, the next header offset at 12, its size at 20 and its CRC at 28. The start CRC covers bytes
/// 12 to 31. The next header must pass its own CRC before it becomes the header buffer.
/// </summary>
private void ReadSignatureHeader(){
byte []header=new byte[32];
int read=ReadBytes(header,0,32);
if(read!=32){
throw new ArchiveException("Stream length is too short");
}
for(int i=0;i<signature.Length;i++){
if(header[i]!=signature[i]){
throw new ArchiveException("Invalid signature");
}
}
int pos=signature.Length;
majorVersion=header[pos];
pos++;
minorVersion=header[pos];
pos++;
int startHeaderCrc=ToUInt32(header,pos);
pos+=4;
long nextHeaderOffset=ToUInt64(header,pos);
pos+=8;
long nextHeaderSize=ToUInt64(header,pos);
pos+=8;
int nextHeaderCrc=ToUInt32(header,pos);
// When all four fields are zero, the start block values are not used, and the next header is
// searched for in a tail of at most 500 bytes read through source.
if(startHeaderCrc==0&&nextHeaderOffset==0L&&nextHeaderSize==0L&&nextHeaderCrc==0){
  try{
    long remaining=source.B()-source.p();
    int tailLength=500;
    if(remaining<tailLength){
      tailLength=(int)remaining;
    }
    byte []tail=new byte[tailLength];
    source.p(source.B()-tailLength);
    source.U(tail,0,tailLength);
    // The scan starts at tailLength-2 so that index+1 stays in range, and runs backward, so the
    // pair nearest the end wins. Example: tailLength 500 and a match at 480 give size 20, offset
    // remaining-20, and a CRC computed from those same 20 bytes.
    int index=tailLength-2;
    while(index>=0){
      if((tail[index]==23&&tail[index+1]==6)||(tail[index]==1&&tail[index+1]==4)){
        break;
      }
      index--;
    }
    if(index<0){
      // With no match and B() equal to 32, the method returns with no header buffer set, so
      // ReadHeader's next ReadId reads through source.o().
      if(source.B()==32L){
        return;
      }
      ThrowFormatInvalid("Cannot find next header.");
    }
    nextHeaderSize=tailLength-index;
    nextHeaderOffset=remaining-nextHeaderSize;
    nextHeaderCrc=ComputeCrc(tail,index,(int)nextHeaderSize);
  }catch(System.IO.IOException e){
    throw new ArchiveException(e);
  }
}else if(ComputeCrc(header,12,20)!=startHeaderCrc){
  ThrowFormatInvalid("Header invalid");
}
try{
  source.p(header.Length+nextHeaderOffset);
}catch(System.IO.IOException e){
  throw new ArchiveException(e);
}
if(nextHeaderSize>2147483647L){
  throw new ArchiveException("The header size is:"+nextHeaderSize+",This version does not support huge array.");
}
byte []nextHeader=new byte[(int)nextHeaderSize];
ReadBytes(nextHeader,0,(int)nextHeaderSize);
if(ComputeCrc(nextHeader)!=nextHeaderCrc){
  ThrowFormatInvalid("Next header invalid");
}
SetHeaderBuffer(nextHeader,(int)nextHeaderSize);
}
private void SetHeaderBuffer(byte []buffer,int length){
headerPosition=0;
headerLength=length;
headerBuffer=buffer;
}
/// <summary>
/// Ids steer parsing: a first id other than 1 triggers ReadEncodedHeader. After that, 2 runs
/// ReadArchiveProperties, 3 decodes another encoded block, 4 reads streams info, 0 ends, 5 reads
/// files info, and any other id is a format error. The base offset 32 for the encoded header
/// matches the pack offsets below.
/// </summary>
public void ReadHeader(){
ReadSignatureHeader();
int id=ReadId();
if(id==-1){
  return;
}
ExternalData external=new ExternalData();
if(id!=1){
  headerIsEncoded=true;
  ReadEncodedHeader(32L,0L,external);
  id=ReadId();
}else{
  headerIsEncoded=false;
  lastFolderHasCrc=false;
}
id=ReadId();
if(id==2){
  ReadArchiveProperties();
  id=ReadId();
}
if(id==3){
  ReadEncodedHeader(0L,0L,external);
  id=ReadId();
}
NumberList unpackSizes=new NumberList();
BoolList digestsDefined=new BoolList();
EntrySelection digests=new EntrySelection();
NumberList packSizes=new NumberList();
BoolList packCrcsDefined=new BoolList();
EntrySelection packCrcs=new EntrySelection();
EntrySelection unpackStreamCounts=new EntrySelection();
if(id==4){
  ReadStreamsInfo(external,0L,packSizes,packCrcsDefined,packCrcs,folders,unpackStreamCounts,unpackSizes,digestsDefined,digests);
  // Packs lie back to back starting at 32: sizes 100 and 50 give offsets 32 and 132.
  long offset=32L;
  for(int i=0;i<packSizes.x();i++){
    PackStream pack=new PackStream();
    pack.Offset=offset;
    pack.Size=packSizes.g(i);
    pack.Index=packCrcs.Y(i);
    offset+=pack.Size;
    packStreams.U(pack);
  }
  int packIndex=0;
  for(int i=0;i<folders.x();i++){
    FolderData folder=folders.d(i);
    folder.FolderIndex=unpackStreamCounts.Y(i);
    folder.PackStreams=new PackStreamCollection();
    for(int j=0;j<folder.PackStreamIndices.x();j++){
      folder.PackStreams.U(packStreams.baV(packIndex+j));
    }
    packIndex+=folder.PackStreamIndices.x();
  }
  id=ReadId();
}
EntrySelection properties=new EntrySelection();
if(id==0){
  return;
}
if(id!=5){
  ThrowFormatInvalid();
}
if(!packSizes.v()){
  properties.U(6);
}
if(!digests.v()){
  properties.U(10);
}
ReadFilesInfo(files,properties,unpackSizes,digests,digestsDefined,external);
// Gives each folder consecutive files until FolderIndex of them pass HasPendingData(); files that
// fail it are passed over without being counted. Example: FolderIndex 2 with A pending, B not
// pending and C pending binds A and C, and the next folder starts after C. Every visited file
// takes IsDirty from the folder's HasAesCoder().
int fileIndex=0;
for(int folderIndex=0;folderIndex<folders.x()&&fileIndex<files.x();folderIndex++){
  FolderData folder=folders.d(folderIndex);
  int streamIndex=0;
  while(streamIndex<folder.FolderIndex&&fileIndex<files.x()){
    ZipEntry entry=files.d(fileIndex);
    entry.FileIndex=fileIndex;
    entry.IsDirty=folder.HasAesCoder();
    if(entry.HasPendingData()){
      folder.BindIndices.U(fileIndex);
      streamIndex++;
    }
    fileIndex++;
  }
}
}
private void ReadArchiveProperties(){
while(ReadId()!=0){
  SkipData();
}
}
/// <summary>
/// A non-zero byte switches the cursor to the external block whose index follows, and that index
/// must satisfy 0 &lt; index &lt; external.x(). Any bytes left in the old buffer are abandoned.
/// </summary>
private void ReadExternal(ExternalData external){
if(ReadByte()!=0){
  int dataIndex=ReadNumber();
  if(!(dataIndex>0&&dataIndex<external.x())){
    ThrowFormatInvalid("Read External part data error");
  }
  SetHeaderBuffer(external.q(dataIndex),external.q(dataIndex).Length);
}
}
/// <summary>
/// After creating count entries, reads records made of a type id and a byte size until id 0. Types
/// above 1073741824 and unlisted types are skipped by size. Type 25 must be all zero bytes and is
/// not added to properties; the other handled types are. A final pass gives each file its size and
/// digest.
/// </summary>
private void ReadFilesInfo(FileCollection fileList,EntrySelection properties,NumberList unpackSizes,EntrySelection digests,BoolList digestsDefined,ExternalData external){
fileList.W();
int count=ReadNumber();
for(int i=0;i<count;i++){
  fileList.U(new ZipEntry());
}
properties.U(9);
BoolList emptyStreams=new BoolList();
FillBoolList(emptyStreams,count,false);
BoolList emptyFiles=new BoolList();
BoolList antiItems=new BoolList();
int emptyStreamCount=0;
while(true){
  int type=ReadId();
  if(type==0){
    break;
  }
  long size=ReadVarLong();
  bool addToList=true;
  bool known=true;
  if(type>1073741824){
    known=false;
  }else{
    switch(type){
    case 17:
    ReadExternal(external);
    for(int i=0;i<fileList.x();i++){
      fileList.d(i).Comment=ReadName();
    }
    break;
    case 21:{
    BoolList attributesDefined=new BoolList();
    ReadBoolVectorWithAllDefined(fileList.x(),attributesDefined);
    ReadExternal(external);
    for(int i=0;i<count;i++){
      ZipEntry entry=fileList.d(i);
      entry.IsDirectory=attributesDefined.U(i);
      if(entry.IsDirectory){
        entry.Version=ReadUInt32();
      }
    }
    break;
    }
    // emptyFiles and antiItems are sized to the number of true flags, because records 15 and 16
    // carry one bit per empty-stream file rather than one per file.
    case 14:
    ReadBoolVector(count,emptyStreams);
    for(int i=0;i<emptyStreams.x();i++){
      if(emptyStreams.U(i)){
        emptyStreamCount++;
      }
    }
    FillBoolList(emptyFiles,emptyStreamCount,false);
    FillBoolList(antiItems,emptyStreamCount,false);
    break;
    case 15:
    ReadBoolVector(emptyStreamCount,emptyFiles);
    break;
    case 16:
    ReadBoolVector(emptyStreamCount,antiItems);
    break;
    case 24:{
    NumberList values=new NumberList();
    ReadDefinedValues(external,values,count);
    for(int i=0;i<count;i++){
      fileList.d(i).DataOffset=values.g(i);
    }
    break;
    }
    case 18:{
    NumberList values=new NumberList();
    ReadDefinedValues(external,values,count);
    for(int i=0;i<count;i++){
      fileList.d(i).UncompressedSize=ZipEntry.FromWindowsFileTime(values.g(i));
    }
    break;
    }
    case 19:{
    NumberList values=new NumberList();
    ReadDefinedValues(external,values,count);
    for(int i=0;i<count;i++){
      fileList.d(i).CompressedSize=ZipEntry.FromWindowsFileTime(values.g(i));
    }
    break;
    }
    case 20:{
    NumberList values=new NumberList();
    ReadDefinedValues(external,values,count);
    for(int i=0;i<count;i++){
      fileList.d(i).HeaderOffset=ZipEntry.FromWindowsFileTime(values.g(i));
    }
    break;
    }
    case 25:
    for(long i=0;i<size;i++){
      if(ReadByte()!=0){
        ThrowFormatInvalid();
      }
    }
    addToList=false;
    break;
    default:
    addToList=known=false;
    break;
    }
  }
  if(known){
    if(addToList){
      properties.U(type);
    }
  }else{
    SkipBytes(size);
  }
}
// streamIndex walks unpackSizes, digests and digestsDefined, and advances only for files with a
// stream; emptyIndex walks emptyFiles, and advances only for empty-stream files. Example:
// emptyStreams F,T,F gives file 0 slot 0, file 1 emptyFiles bit 0, and file 2 slot 1. An
// empty-stream file is IsDone when its emptyFiles bit is clear.
int emptyIndex=0;
int streamIndex=0;
for(int i=0;i<count;i++){
  ZipEntry entry=fileList.d(i);
  if(!emptyStreams.U(i)){
    entry.IsDone=false;
    entry.DataLength=unpackSizes.g(streamIndex);
    entry.Crc=digests.Y(streamIndex);
    entry.IsFinished=digestsDefined.U(streamIndex);
    streamIndex++;
  }else{
    entry.IsDone=!emptyFiles.U(emptyIndex);
    emptyIndex++;
    entry.DataLength=0L;
    entry.IsFinished=false;
  }
}
}
private void ThrowFormatInvalid(){
throw new ArchiveException("Format invalid");
}
private void ThrowFormatInvalid(String message){
throw new ArchiveException("Format invalid:"+message);
}
/// <summary>
/// Handles ids 6, 7 and 8 until id 0, and returns the position from the last id 6, or 0 if none
/// appeared; any other id throws.
/// </summary>
private long ReadStreamsInfo(ExternalData external,long dataOffset,NumberList packSizes,BoolList packCrcsDefined,EntrySelection packCrcs,FolderCollection folderList,EntrySelection unpackStreamCounts,NumberList unpackSizes,BoolList digestsDefined,EntrySelection digests){
long packPosition=0L;
while(true){
  int type=ReadId();
  if(type>1073741824){
    ThrowFormatInvalid();
  }
  switch(type){
  case 0:
  return packPosition;
  case 6:
  packPosition=ReadPackInfo(dataOffset,packSizes,packCrcsDefined,packCrcs);
  break;
  case 7:
  ReadUnpackInfo(external,folderList);
  break;
  case 8:
  ReadSubStreamsInfo(folderList,unpackStreamCounts,unpackSizes,digestsDefined,digests);
  break;
  default:
  ThrowFormatInvalid();
  break;
  }
}
}
/// <summary>
/// Id 13 supplies one count per folder; without it, each folder counts as 1. The loop stops on 10,
/// 9 or 0 and keeps that id in type for the steps below.
/// </summary>
private void ReadSubStreamsInfo(FolderCollection folderList,EntrySelection unpackStreamCounts,NumberList unpackSizes,BoolList digestsDefined,EntrySelection digests){
unpackStreamCounts.W();
int type;
while(true){
  type=ReadId();
  if(type==13){
    for(int i=0;i<folderList.x();i++){
      unpackStreamCounts.U(ReadNumber());
    }
  }else{
    if(type==10||type==9||type==0){
      break;
    }
    SkipData();
  }
}
if(unpackStreamCounts.v()){
  for(int i=0;i<folderList.x();i++){
    unpackStreamCounts.U(1);
  }
}
for(int i=0;i<unpackStreamCounts.x();i++){
  int streams=unpackStreamCounts.Y(i);
  if(streams==0){
    continue;
  }
  // With type 9, n-1 sizes are read and the last size is GetLastUnboundPackSize() minus their sum:
  // with n of 3, sizes 10 and 20, and a total of 100, the sizes are 10, 20 and 70. With any other
  // type, sum stays 0 and a single entry holds the full value.
  long sum=0L;
  for(int j=1;j<streams;j++){
    if(type==9){
      long size=ReadVarLong();
      unpackSizes.U(size);
      sum+=size;
    }
  }
  unpackSizes.U(folderList.d(i).GetLastUnboundPackSize()-sum);
}
if(type==9){
  type=ReadId();
}
// A one-stream folder with IsEncoded set reuses folder.Crc below, so it takes no entry in the
// digest record.
int digestCount=0;
int totalStreams=0;
for(int i=0;i<folderList.x();i++){
  int streams=unpackStreamCounts.Y(i);
  if(!(streams==1&&folderList.d(i).IsEncoded)){
    digestCount+=streams;
  }
  totalStreams+=streams;
}
while(true){
  if(type==10){
    BoolList defined=new BoolList();
    EntrySelection values=new EntrySelection();
    ReadHashDigests(digestCount,defined,values);
    int digestIndex=0;
    for(int i=0;i<folderList.x();i++){
      int streams=unpackStreamCounts.Y(i);
      FolderData folder=folderList.d(i);
      if(streams==1&&folder.IsEncoded){
        digestsDefined.U(true);
        digests.U(folder.Crc);
      }else{
        for(int j=0;j<streams;j++){
          digestsDefined.U(defined.U(digestIndex));
          digests.U(values.Y(digestIndex));
          digestIndex++;
        }
      }
    }
  }else if(type==0){
    if(digestsDefined.v()){
      FillBoolList(digestsDefined,totalStreams,false);
      digests.W();
      for(int i=0;i<totalStreams;i++){
        digests.U(0);
      }
    }
    break;
  }else{
    SkipData();
  }
  type=ReadId();
}
}
/// <summary>
/// The incoming packPosition is overwritten by the first value read. The count sizes follow id 9,
/// then optional digests under id 10 are read until id 0.
/// </summary>
private long ReadPackInfo(long packPosition,NumberList packSizes,BoolList packCrcsDefined,EntrySelection packCrcs){
packPosition=ReadVarLong();
int count=ReadNumber();
CheckRemaining(count);
WaitAttribute(9);
packSizes.W();
for(int i=0;i<count;i++){
  packSizes.U(ReadVarLong());
}
while(true){
  int type=ReadId();
  if(type==0){
    break;
  }
  if(type==10){
    ReadHashDigests(count,packCrcsDefined,packCrcs);
  }else{
    SkipData();
  }
}
if(packCrcsDefined.v()){
  FillBoolList(packCrcsDefined,count,false);
  packCrcs.W();
  for(int i=0;i<count;i++){
    packCrcs.U(0);
  }
}
return packPosition;
}
private void ReadHashDigests(int count,BoolList defined,EntrySelection digests){
ReadBoolVectorWithAllDefined(count,defined);
digests.W();
for(int i=0;i<count;i++){
  int digest=0;
  if(defined.U(i)){
    digest=ReadUInt32();
  }
  digests.U(digest);
}
}
/// <summary>
/// Expects id 11, the count, an optional external switch and the folders. Then comes id 12 with
/// SumCoderOutputs() sizes per folder, then optional id 10 digests that set IsEncoded and Crc.
/// </summary>
private void ReadUnpackInfo(ExternalData external,FolderCollection folderList){
WaitAttribute(11);
int count=ReadNumber();
ReadExternal(external);
CheckRemaining(count);
folderList.W();
for(int i=0;i<count;i++){
  FolderData folder=new FolderData();
  folderList.U(folder);
  ReadFolder(folder);
}
WaitAttribute(12);
for(int i=0;i<count;i++){
  FolderData folder=folderList.d(i);
  int outputs=folder.SumCoderOutputs();
  for(int j=0;j<outputs;j++){
    folder.UnpackSizes.U(ReadVarLong());
  }
}
while(true){
  int type=ReadId();
  if(type==0){
    break;
  }
  if(type==10){
    BoolList defined=new BoolList();
    EntrySelection values=new EntrySelection();
    ReadHashDigests(count,defined,values);
    for(int i=0;i<count;i++){
      FolderData folder=folderList.d(i);
      folder.IsEncoded=defined.U(i);
      folder.Crc=values.Y(i);
    }
  }else{
    SkipData();
  }
}
}
/// <summary>
/// Decodes a header stored as packed data. Streams info describes a folder whose first pack,
/// packSizes.g(0) bytes starting at baseOffset plus packPosition, is copied out and decoded in
/// memory with the constructor's password, so pack offsets start at 0. With folder.IsEncoded set,
/// the result must match folder.Crc or code 253 is thrown; the result then replaces the header
/// buffer.
/// </summary>
private long ReadEncodedHeader(long baseOffset,long dataOffset,ExternalData external){
NumberList packSizes=new NumberList();
BoolList packCrcsDefined=new BoolList();
EntrySelection packCrcs=new EntrySelection();
FolderCollection folderList=new FolderCollection();
EntrySelection unpackStreamCounts=new EntrySelection();
NumberList unpackSizes=new NumberList();
BoolList digestsDefined=new BoolList();
EntrySelection digests=new EntrySelection();
long packPosition=ReadStreamsInfo(null,dataOffset,packSizes,packCrcsDefined,packCrcs,folderList,unpackStreamCounts,unpackSizes,digestsDefined,digests);
if(folderList.x()==0||packSizes.x()==0){
  ThrowFormatInvalid();
}
FolderData folder=folderList.d(0);
PackStreamCollection packs=new PackStreamCollection();
long offset=0L;
for(int i=0;i<packSizes.x();i++){
  PackStream pack=new PackStream();
  pack.Offset=offset;
  pack.Size=packSizes.g(i);
  pack.Index=packCrcs.Y(i);
  offset+=pack.Size;
  packs.U(pack);
}
lastFolderHasCrc=folder.HasAesCoder();
folder.FolderIndex=1;
long packedSize=packSizes.g(0);
if(packPosition<0L||packedSize<0L||packedSize>2147483647L){
  ThrowFormatInvalid();
}
try{
  if(baseOffset+packPosition+packedSize>source.B()){
    ThrowFormatInvalid();
  }
}catch(System.IO.IOException e){
  throw new ArchiveException(e);
}
byte []packed=new byte[(int)packedSize];
SegmentStream segment=new SegmentStream(source,baseOffset+packPosition,packedSize);
segment.Read(packed,0,packed.Length);
ArchiveSource packedSource=null;
try {
packedSource=new ArchiveSource(packed);
}catch(System.IO.IOException e){
throw new ArchiveException(e);
}
InitializeFolderCoders(folder,0,null,true,password);
MemoryOutStream output=new MemoryOutStream("");
DecodeFolder(folder,packs,"",packedSource,output);
byte []header=output.l();
if(folder.IsEncoded){
Crc322 crc=new Crc322();
crc.K();
crc.K(header,0,(int)output.bXy());
int actual=(int)crc.U();
// folder.Crc is masked to 32 bits before the int cast, so both sides compare as the same signed
// value.
if(actual!=(int)(folder.Crc&0xFFFFFFFFL)){
throw new ArchiveException(253,"Decompressed header CRC failed.");
}
}
SetHeaderBuffer(header,header.Length);
return packPosition;
}
/// <summary>
/// Each coder starts with a flags byte. Its low four bits give the method id length. Flag 16 brings
/// explicit input and output counts instead of 1 and 1, flag 32 brings a properties block, and flag
/// 128 is refused.
/// </summary>
private void ReadFolder(FolderData folder){
int coderCount=ReadNumber();
CheckRemaining(coderCount);
folder.Coders.W();
int totalInputs=0;
int totalOutputs=0;
for(int i=0;i<coderCount;i++){
int flags=ReadByte();
int idSize=flags&15;
byte []idBytes=new byte[15];
ReadBytes(idBytes,0,idSize);
if(idSize>8){
ThrowFormatInvalid();
}
long methodId=0L;
// Id bytes are big-endian: size 2 with bytes 0x12 0x34 gives 0x1234.
for(int j=0;j<idSize;j++){
long value=idBytes[idSize-1-j]&0xFF;
methodId|=value<<8*j;
}
CoderInfo info=CoderInfo.B(methodId);
folder.Coders.U(info);
if((flags&16)!=0){
info.P=ReadNumber();
info.q=ReadNumber();
}else{
info.P=1;
info.q=1;
}
if((flags&32)!=0){
int propertiesSize=ReadNumber();
CheckRemaining(propertiesSize);
info.m=new byte[propertiesSize];
ReadBytes(info.m,0,propertiesSize);
}
if((flags&128)!=0){
ThrowFormatInvalid();
}
totalInputs+=info.P;
totalOutputs+=info.q;
}
// All outputs but one are bound, which gives totalOutputs-1 pairs. Unbound inputs are packed: with
// totalInputs 2 and one pair, packedCount is 1, and the first input that lacks a bind pair is
// used; such an input must exist.
int bindPairCount=totalOutputs-1;
folder.BindPairs.W();
for(int i=0;i<bindPairCount;i++){
BindPair pair=new BindPair();
pair.InIndex=ReadNumber();
pair.OutIndex=ReadNumber();
folder.BindPairs.U(pair);
}
if(totalInputs<bindPairCount){
ThrowFormatInvalid();
}
int packedCount=totalInputs-bindPairCount;
folder.PackStreamIndices.W();
if(packedCount==1){
for(int i=0;i<totalInputs;i++){
if(folder.FindBindPairIndex(i)<0){
folder.PackStreamIndices.U(i);
break;
}
}
if(folder.PackStreamIndices.x()!=1){
ThrowFormatInvalid();
}
}else{
for(int i=0;i<packedCount;i++){
folder.PackStreamIndices.U(ReadNumber());
}
}
}
private static void FillBoolList(BoolList list,int count,bool value){
list.W();
for(int i=0;i<count;i++){
list.U(value);
}
}
private static int ToUInt16(byte []data,int offset){
int value=0;
for(int i=0;i<2;i++){
value|=(data[offset+i]&0xFF)<<i*8;
}
return value;
}
private static int ToUInt32(byte []data,int offset){
int value=0;
for(int i=0;i<4;i++){
value|=(data[offset+i]&0xFF)<<i*8;
}
return value;
}
private static long ToUInt64(byte []data,int offset){
// Both halves are masked so that a negative low word cannot fill the high bits: bytes 01 00 00 00
// 02 00 00 00 give 0x200000001.
long value=0xFFFFFFFFL&ToUInt32(data,offset+4);
value<<=32;
value|=0xFFFFFFFFL&ToUInt32(data,offset);
return value;
}
private void ReadDefinedValues(ExternalData external,NumberList values,int count){
BoolList defined=new BoolList();
ReadBoolVectorWithAllDefined(count,defined);
ReadExternal(external);
for(int i=0;i<count;i++){
long value=0L;
if(defined.U(i)){
value=ReadUInt64();
}
values.U(value);
}
}
/// <summary>
/// Bits run from the most significant down, with one byte read per eight flags: count 3 with byte
/// 0xA0 gives true, false, true, and the unused low bits are dropped.
/// </summary>
private void ReadBoolVector(int count,BoolList list){
list.W();
int current=0;
int mask=0;
for(int i=0;i<count;i++){
if(mask==0){
current=ReadByte();
mask=0x80;
}
list.U((current&mask)!=0);
mask>>=1;
}
}
private void ReadBoolVectorWithAllDefined(int count,BoolList list){
int allDefined=ReadByte();
if(allDefined==0){
ReadBoolVector(count,list);
}else{
list.W();
for(int i=0;i<count;i++){
list.U(true);
}
}
}
/// <summary>
/// Reads ids until attribute appears, consuming one byte after every other id; reaching id 0 first
/// is a format error.
/// </summary>
private void WaitAttribute(int attribute){
while(true){
int type=ReadId();
if(type==attribute){
break;
}
if(type==0){
ThrowFormatInvalid();
}
ReadByte();
}
}
private void SkipData(){
}
/// <summary>
/// Refuses negative sizes and, while a header buffer is active, sizes larger than the bytes left:
/// with headerLength 10 at position 7, a size of 4 fails. Reads from source are not bounded here.
/// </summary>
private void CheckRemaining(long size){
if(size<0L){
ThrowFormatInvalid();
}
if(headerBuffer!=null&&size>headerLength-headerPosition){
ThrowFormatInvalid();
}
}
private void SkipBytes(long count){
for(long i=0L;i<count;i++){
ReadByte();
}
}
private String ReadName(){
TextBuilder2 builder=new TextBuilder2();
byte []buffer=new byte[2];
while(true){
ReadBytes(buffer,0,2);
int ch=ToUInt16(buffer,0);
if(ch==0){
return builder.d();
}
builder.byu((char)ch);
}
}
private int ReadId(){
return (int)ReadVarLong();
}
private int ReadNumber(){
return (int)ReadVarLong();
}
/// <summary>
/// The leading one bits of the first byte count the extra bytes, which are read little-endian, and
/// the first byte's remaining low bits form the top part. Example: 0x05 gives 5, while 0x81 0x23
/// reads 0x23 and then adds 0x81&amp;0x3F, which is 1, shifted by 8, giving 0x123.
/// </summary>
private long ReadVarLong(){
int first=ReadByte();
int mask=0x80;
long value=0L;
for(int i=0;i<8;i++){
if((first&mask)==0){
long high=first&(mask-1);
value+=high<<i*8;
return value;
}
long next=ReadByte();
value|=next<<8*i;
mask>>=1;
}
return value;
}
private int ReadUInt32(){
byte []buffer=new byte[4];
ReadBytes(buffer,0,4);
return ToUInt32(buffer,0);
}
private long ReadUInt64(){
byte []buffer=new byte[8];
ReadBytes(buffer,0,8);
return ToUInt64(buffer,0);
}
private int ReadBytes(byte []buffer,int offset,int count){
int read=0;
for(int i=0;i<count;i++){
int index=offset+i;
if(index>=buffer.Length){
break;
}
buffer[index]=(byte)ReadByte();
read++;
}
return read;
}
/// <summary>
/// Bytes come from headerBuffer while it is set and non-empty. Once headerPosition reaches
/// headerLength or the end of the array, the cursor is cleared, so a buffer of length 3 is dropped
/// on the third read. Otherwise source.o() supplies the byte, and any IOException is wrapped.
/// </summary>
private int ReadByte(){
if(headerBuffer!=null&&headerBuffer.Length>0){
int value=headerBuffer[headerPosition];
headerPosition++;
if(!(headerPosition<headerBuffer.Length&&headerPosition<headerLength)){
headerBuffer=null;
headerPosition=0;
headerLength=0;
}
return value&255;
}
try{
return source.o()&255;
}catch(System.IO.IOException e){
throw new ArchiveException(e);
}
}
}
}
