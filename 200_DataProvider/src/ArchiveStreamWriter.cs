/*
 * Writes an archive by compressing each entry that has data as its own folder, straight to the
 * output, while entry, folder and pack-stream metadata build up in items, folders and packInfo.
 * WriteArchive then builds the header in headerBuffer and may re-encode it through a pass-through
 * coder and an AES coder. It appends the header and seeks back to offset 8 to fill the start
 * header that WriteSignatureHeader reserved. WriteByte and WriteBuffer only touch headerBuffer;
 * the output is reached only through WriteBytes.
 */
using System;
using System.Transactions;
using System.Runtime.Remoting;
namespace DataProvider {
/// <summary>
/// Output goes to fileSink or streamWrapper, depending on useStreamWrapper; when the flag is set
/// and the wrapper is null, output writes are skipped but the header is still built.
/// </summary>
internal sealed class ArchiveStreamWriter {private byte majorVersion=0x0;private byte
  minorVersion=0x3;private IDataSink dataSink=null;private string coderName=null;private byte[]
  signature={0x37,0x7a,0xbc,0xaf,0x27,0x1c};private long nextHeaderOffset=0;internal FileCollection items=new
  FileCollection();internal FolderCollection folders=new FolderCollection();internal PackStreamCollection packInfo=new
  PackStreamCollection();private long nextHeaderSize=0;private int nextHeaderCrc=0;private FileSink fileSink=null;private StreamWrapper
  streamWrapper=null;private bool useStreamWrapper=false;private MemoryOutputStream headerBuffer=null;public
  ArchiveStreamWriter(FileSink output,IDataSink target,string name){fileSink=output;useStreamWrapper=false;dataSink=target;coderName=name;}public
  ArchiveStreamWriter(StreamWrapper output,IDataSink target,string name){streamWrapper=output;useStreamWrapper=true;dataSink=target;coderName=name;}public
  ArchiveStreamWriter(IDataSink target,string name){streamWrapper=null;useStreamWrapper=true;dataSink=target;coderName=name;}public bool
  UsesStreamWrapper(){bool
  result;result=useStreamWrapper;
  return result;}private void SetHeaderBuffer(MemoryOutputStream buffer)
  {headerBuffer=buffer;}public void WriteArchive(bool compressHeader,bool encryptHeader,string password){MemoryOutputStream buffer=new
  MemoryOutputStream();SetHeaderBuffer(buffer);bool encodeHeader=false;byte[]rawHeader;PackStreamCollection headerPackStreams;FolderCollection headerFolders;FileItemList
  coders;PassThroughCoder passThrough;AesCoder aes;byte[]encodedHeader;int index;byte[]header;
  // The header is re-encoded when compressHeader is set and items.x() exceeds 1, or whenever
  // encryptHeader is set; nextHeaderOffset starts as the summed pack sizes that WriteHeader
  // returns.
  if((compressHeader&&items.x()>1)){encodeHeader=true;}if(encryptHeader){encodeHeader=true;}nextHeaderOffset=WriteHeader(items,folders,
  packInfo);nextHeaderSize=0;nextHeaderCrc=0;if(encodeHeader){rawHeader=headerBuffer.x();headerBuffer.W();headerPackStreams=new PackStreamCollection();headerFolders=new
  FolderCollection();coders=new FileItemList();
  
  // The pass-through coder always comes first, and AES is added only for a non-empty password, so
  // encryption with a null or empty password leaves the header unencrypted. A key-derivation
  // failure is rethrown as ArchiveException.
  if(compressHeader||encryptHeader){passThrough=new PassThroughCoder();coders.U(passThrough);if(encryptHeader){if(password!=null&&password.Length>0){aes=new
  AesCoder(true);aes.bak(password);try{aes.DeriveKey();}catch(System.Security.Cryptography.CryptographicException
  e){throw new ArchiveException(e);}coders.U(aes);}}}
  this.EncodeHeader(rawHeader,headerPackStreams,headerFolders,coders);
  // The encoded bytes that EncodeHeader left in headerBuffer go to the output as packed data, and
  // a short descriptor of that block is then built in the same buffer.
  if(headerFolders.x()==0){throw new ArchiveException("encode header error");}encodedHeader=headerBuffer.x();this.WriteBytes(encodedHeader,0,encodedHeader.Length,true);headerBuffer.W();
  // The descriptor starts with byte 23 and its pack info uses the current nextHeaderOffset;
  // nextHeaderOffset then grows by each pack size, so the start header points past the encoded
  // block to this descriptor.
  this.WriteByte(23);this.WritePackInfo(nextHeaderOffset,headerPackStreams);this.WriteUnpackInfo(headerFolders);this.WriteByte(0);for(index=0;index<headerPackStreams.x();
  index++)
  {nextHeaderOffset+=headerPackStreams.baV(index).D;}
  }header=headerBuffer.x();this.WriteBytes(header,0,header.Length,true);nextHeaderSize=header.Length;nextHeaderCrc=ComputeCrc(header,0,header.Length);this.WriteStartHeader(nextHeaderOffset,nextHeaderSize,nextHeaderCrc);}public
  static void CompressFolder(FolderData folder,Coder input,string name,IDataSink2 output){FolderCoder coder=new
  FolderCoder();coder.SetName(name);coder.Clear();coder.Encode(folder,input,output);coder.ResetState();}public long CompressFolderAndCount(FolderData folder,Coder
  input,string name,IDataSink target){BufferedWriteStream output=null;long
  result;if((this.UsesStreamWrapper())){output=new BufferedWriteStream(streamWrapper,target);}else{output=new BufferedWriteStream(this.fileSink,target);}CompressFolder(folder,input,name,output);output.Flush();folders.U(folder);packInfo.C(folder.PackStreams);result=output.GetPosition();return
  result;}public void AddFileEntry(ZipEntry entry){int index=items.x();
  
  // index is read from items.x() before the entry is added and becomes the new folder's only bind
  // index; entries whose HasPendingData is false are recorded but get no folder or compressed
  // data.
  items.U(entry);FolderData folder;EntryReadStream input;if(!entry.HasPendingData()){return;}folder=new
  FolderData();folder.BindIndices.U(index);
  EntryHelper.v(entry,dataSink,folder);
  
  input=new EntryReadStream(folder,items,dataSink);
  // LocalHeaderLength receives the output position after flushing, and the read stream is closed
  // even when compression throws.
  try{entry.LocalHeaderLength=CompressFolderAndCount(folder,input,coderName,dataSink);}finally
  {input.Close();}}
  /// <summary>
  /// Writes 32 bytes: 6 signature bytes, the version bytes 0 and 3, then 24 zero bytes reserved for
  /// the start header, which WriteStartHeader overwrites at offset 6 + 2 = 8.
  /// </summary>
  public void WriteSignatureHeader(){byte[]startHeader,version;version=new
  byte[2];version[1]=0x3;startHeader=new byte[24];this.WriteBytes(signature,0,signature.Length,true);this.WriteBytes(version,0,version.Length,true);
  this.WriteBytes(startHeader,0,24,true);}public void FlushOutput(){System.IO.IOException error;
  
  if(useStreamWrapper){if(streamWrapper!=null){try{streamWrapper.CloseStream();}catch(System.IO.IOException
  e){error=e;throw new ArchiveException(error);}}}else{try{fileSink.bVu();}
  catch(System.IO.IOException e){error=e;throw new ArchiveException(error);}}}public void ClearCollections()
  {items.W();folders.W();packInfo.W();}
  /// <summary>
  /// When notify is true and dataSink is non-null, the written bytes are also passed to
  /// dataSink.yb; an IOException becomes ArchiveException.
  /// </summary>
  public void WriteBytes(byte[]buffer,int
  offset,int count,bool notify){try{if(useStreamWrapper)
  {if(streamWrapper!=null){streamWrapper.WriteRange(buffer,offset,count);}}else{fileSink.m(buffer,offset,count);}if(notify&&dataSink!=null){dataSink.yb(buffer,offset,count);}}catch(System.IO.IOException
  e){throw new ArchiveException(e);}}private void EncodeHeader(byte[]header,PackStreamCollection
  packStreams,FolderCollection headerFolders,FileItemList coders){MemoryOutStream input=new
  MemoryOutStream("");input.Write(header,0,header.Length);MemoryOutStream output=new MemoryOutStream("");FolderData folder=new
  FolderData();folder.Files.C(coders);try{CompressFolder(folder,input,"",output);}finally{input.Close();}byte[]
  encoded=output.l();WriteBuffer(encoded,0,encoded.Length);folder.IsEncoded=true;folder.Crc=ComputeCrc(header,0,header.Length);headerFolders.U(folder);
  // BuildStartHeader returns 24 bytes: a CRC over the 20 bytes of offset (8), size (8) and header
  // CRC (4), followed by those 20 bytes. WriteStartHeader returns silently, keeping the reserved
  // zeros, when the wrapped stream cannot seek or the seek throws.
  folder.BindIndices.U(0);packStreams.C(folder.PackStreams);}private byte[] BuildStartHeader(long offset,long size,int crc){byte[]data;headerBuffer.W();WriteUInt64(offset);WriteUInt64(size);WriteUInt32(crc);data=headerBuffer.x();headerBuffer.W();int
  dataCrc=ComputeCrc(data,0,data.Length);WriteUInt32(dataCrc);try{headerBuffer.Write(data);}catch(System.IO.IOException){byte[]empty=new byte[24];return empty;}byte[]result=headerBuffer.x();headerBuffer.W();return
  result;}private void WriteStartHeader(long offset,long size,int crc){byte[]data;if(useStreamWrapper)
  {if(streamWrapper!=null&&!streamWrapper.stream.CanSeek){return;}}try{if(useStreamWrapper){if(streamWrapper!=null)
  {streamWrapper.stream.Seek(8,System.IO.SeekOrigin.Begin);}}else{fileSink.p(8);}}catch(System.Exception){return;}data=BuildStartHeader(offset,size,crc);this.WriteBytes(data,0,data.Length,false);}private static int ComputeCrc(byte[]data,int offset,int count){Crc322 crc=new
  Crc322();crc.Y(data,(uint)offset,(uint)count);int result=(int)crc.U();return result;}
  /// <summary>
  /// Writes nothing and returns 0 when files.x() is 0; otherwise it returns the sum of the pack
  /// streams' D values.
  /// </summary>
  private long WriteHeader(FileCollection files,FolderCollection folderList,PackStreamCollection packStreams)
  {if(files.x()==0){return 0;}long total=0;int i=0;
  
  for(;i<packStreams.x();i++){total+=packStreams.baV(i).D;}long result=total;this.WriteByte(0x1);if(folderList.x()>0)
  {
  
  this.WriteByte(0x4);this.WritePackInfo(0L,packStreams);this.WriteUnpackInfo(folderList);NumberList sizes=new NumberList();BoolList finished=new
  BoolList();EntrySelection crcs=new EntrySelection();
  for(i=0;i<files.x();i++)
  {ZipEntry entry=files.d(i);if(!entry.HasPendingData()){continue;}sizes.U(entry.DataLength);finished.U(entry.IsFinished);crcs.U(entry.Crc);}
  this.WriteSubStreamsInfo(files,folderList,finished,crcs);
  this.WriteByte(0);}
  
  // emptyStreams flags entries with no pending data; among those, emptyFiles marks only the ones
  // whose IsDone is false, so folders stay unmarked and the 0xf block is skipped when none remain.
  this.WriteByte(0x5);this.WriteNumber(files.x());BoolList emptyStreams=new BoolList();int
  emptyCount=0;for(i=0;i<files.x();i++)
  {ZipEntry entry=files.d(i);if(entry.HasPendingData()){emptyStreams.U(false);continue;}emptyStreams.U(true);emptyCount++;}
  if(emptyCount>0)
  {
  
  this.WriteByte(0xe);this.WriteNumber(this.GetBitFieldSize(emptyStreams));WriteBitField(emptyStreams);BoolList emptyFiles=new
  BoolList();int emptyFileCount=0;for(i=0;i<files.x();i++)
  {ZipEntry entry=files.d(i);if(!entry.HasPendingData()){emptyFiles.U(!entry.IsDone);if(!entry.IsDone){emptyFileCount++;}}}if(emptyFileCount>0)
  
  {this.WriteByte(0xf);this.WriteNumber(this.GetBitFieldSize(emptyFiles));WriteBitField(emptyFiles);}}long
  namesSize=0L;for(i=0;i<files.x();i++)
  {ZipEntry entry=files.d(i);string name=entry.Comment;namesSize+=(name.Length+1)*2;}
  // Each name counts as UTF-16 plus a terminator, (Length+1)*2 bytes, with one more for the 0 byte
  // written next: the names "a" and "bc" give 4 + 6 + 1 = 11.
  if(namesSize>0)
  {namesSize++;
  
  this.WriteByte(0x11);this.WriteNumber(namesSize);this.WriteByte(0);for(i=0;i<files.x();i++)
  {string name=files.d(i).Comment+"\0";
  
  // Encoding.Unicode is little-endian UTF-16, and the appended null character is the two-byte
  // terminator counted above.
  byte[]nameBytes=null;nameBytes=System.Text.Encoding.Unicode.GetBytes(name);if(nameBytes!=null){this.WriteBuffer(nameBytes,0,nameBytes.Length);}
  }}NumberList times=new
  NumberList();for(i=0;i<files.x();i++)
  {ZipEntry entry=files.d(i);if(entry.HeaderOffset!=0){times.U(ZipEntry.ToWindowsFileTime(entry.HeaderOffset));}else{times.U(0L);}}WriteTimes(times,0x14);
  
  // Times come from HeaderOffset through ZipEntry.ToWindowsFileTime, with 0 marking no time.
  // Attributes are the 4-byte Version values of entries whose IsDirectory is set, and the two
  // final zero bytes end the block.
  BoolList attributesDefined=new BoolList();int attributeCount=0;for(i=0;i<files.x();i++)
  {bool
  defined=files.d(i).IsDirectory;attributesDefined.U(defined);if(defined){attributeCount++;}}if(attributeCount>0)
  {WritePropertyHeader(attributesDefined,attributeCount,0x15,0x4);for(i=0;i<files.x();i++)
  {ZipEntry entry=files.d(i);if(entry.IsDirectory){WriteUInt32(entry.Version);}}}this.WriteByte(0);this.WriteByte(0);return
  result;}private void WriteSubStreamsInfo(FileCollection files,FolderCollection folderList,BoolList digestsDefined,EntrySelection
  digests){this.WriteByte(8);int i=0;
  
  // The 0xd block, holding every folder's BindIndices count, is written once, and only if some
  // folder's count is not 1.
  for(;i<folderList.x();i++){FolderData folder=folderList.d(i);if(folder.BindIndices.x()!=1)
  {this.WriteByte(0xd);int j=0;for(;j<folderList.x();j++){folder=folderList.d(j);this.WriteNumber(folder.BindIndices.x());}break;}}bool
  first=true;for(i=0;i<folderList.x();i++)
  {FolderData folder=folderList.d(i);int j=0;while(j<folder.BindIndices.x()&&j!=folder.BindIndices.x()-1)
  {ZipEntry entry=files.d(folder.BindIndices.Y(j));if(first){this.WriteByte(0x9);first=false;}
  
  // A size is written for each bound entry except the last of each folder; 0x9 precedes the first
  // size and is absent when no size is written.
  this.WriteNumber(entry.DataLength);j++;}}BoolList definedList=new BoolList();
  
  EntrySelection digestList=new EntrySelection();int fileIndex=0,count;for(i=0;i<folderList.x();i++)
  {FolderData folder=folderList.d(i);count=folder.BindIndices.x();if(count==0x1&&folder.IsEncoded){fileIndex++;continue;}for(int
  j=0;j<count;j++)
  {definedList.U(digestsDefined.U(fileIndex));digestList.U(digests.Y(fileIndex));fileIndex++;}}this.WriteDigests(definedList,digestList);this.WriteByte(0);}private void WriteUnpackInfo(FolderCollection folderList)
  {if(folderList.x()==0){return;}this.WriteByte(0x7);
  
  // Unpack sizes, like the coders in WriteFolder, are written from the last index down.
  this.WriteByte(0xB);this.WriteNumber(folderList.x());this.WriteByte(0);for(int i=0;i<folderList.x();i++)
  {WriteFolder(folderList.d(i));}this.WriteByte(0xc);for(int
  i=0;i<folderList.x();i++)
  {FolderData folder=folderList.d(i);for(int j=folder.UnpackSizes.x()-1;j>=0;j--)
  {long size=folder.UnpackSizes.g(j);this.WriteNumber(size);}}BoolList defined=new
  BoolList();
  EntrySelection crcs=new EntrySelection();for(int i=0;i<folderList.x();i++)
  {FolderData folder=folderList.d(i);defined.U(folder.IsEncoded);crcs.U(folder.Crc);}this.WriteDigests(defined,crcs);
  
  this.WriteByte(0);}private void WriteDigests(BoolList
  defined,EntrySelection digests){int count=0;
  
  // Nothing is written when no digest is defined; a single 1 byte replaces the bit field when all
  // are defined, and only the defined CRCs follow.
  for(int i=0;i<defined.x();i++)
  {if(defined.U(i)){count++;}}if(count==0){return;}this.WriteByte(0x0a);

  if(count==defined.x()){this.WriteByte(1);}else{this.WriteByte(0);WriteBitField(defined);}for(int
  i=0;i<digests.x();i++)
  {if(defined.U(i)){WriteUInt32(digests.Y(i));}}}private int GetBitFieldSize(BoolList bits){int size=(bits.x()+7)/8;
  // Writes little-endian, so 0x12345678 gives the bytes 78 56 34 12.
  return size;}private void
  WriteUInt32(int value){
  
  for(int i=0;i<4;i++){this.WriteByte(value);value>>=8;}}private void WriteUInt64(long value){for(int
  i=0;i<8;i++)
  {this.WriteByte(0xFF&((int)value));value>>=8;}}private void WriteTimes(NumberList
  times,int propertyId){int
  count=0;BoolList defined=new BoolList();for(int i=0;i<times.x();i++)
  {if(times.g(i)!=0L)
  {count++;defined.U(true);}else{defined.U(false);}}if(count==0){return;}WritePropertyHeader(defined,count,propertyId,0x8);for(int i=0;i<defined.x();i++)
  {if(defined.U(i)){WriteUInt64(times.g(i));}}}private void WritePropertyHeader(BoolList defined,int count,int propertyId,int itemSize){int
  bitFieldSize=count==defined.x()?0:this.GetBitFieldSize(defined);long size=(long)count*(long)itemSize+bitFieldSize+2;this.Align(0x3+bitFieldSize+GetNumberSize(size),itemSize);this.WriteByte(propertyId);this.WriteNumber(size);
  // The size counts the items, the bit field and 2 bytes for the flag and trailing 0: three of
  // three 8-byte times give 3*8 + 0 + 2 = 26.
  if(count==defined.x()){this.WriteByte(0x1);}else{this.WriteByte(0);WriteBitField(defined);}this.WriteByte(0);}private static int
  GetNumberSize(long value){int size=1;
  
  // Predicts how many bytes WriteNumber will use: 300 fails 300 < 128 but passes 300 < 16384,
  // giving 2; the result is capped at 9.
  while(size<9){if(value<(1L<<(size*7))){break;}size++;}int result=size;return
  result;}private void Align(int position,int alignment){}private void
  WriteBitField(BoolList
  bits){int value=0;int mask=128;
  
  // Bits fill each byte from the high bit down and a partial last byte is zero-padded, so 10 flags
  // take 2 bytes, which matches (10+7)/8 in GetBitFieldSize.
  for(int i=0;i<bits.x();i++)
  {if(bits.U(i)){value|=mask;}mask>>=1;if(mask==0){this.WriteByte(value);mask=128;value=0;}}if(mask!=128){this.WriteByte(value);}}private
  void WriteFolder(FolderData folder){int i;if((folder.Coders.x()==0))
  
  {for(i=0;i<folder.Files.x();i++)
  {CoderFactory factory=folder.Files.q(i);CoderInfo info=factory.U();info.m=folder.Files.q(i).bXh();folder.Coders.U(info);}}this.WriteNumber(folder.Coders.x());
  
  // Coders are written from last to first. Each id uses the fewest bytes, 1 to 8, big-endian, so
  // 0x1234 gives size 2 and the bytes 12 34. The flag byte holds that size in its low 4 bits, adds
  // 0x10 when coder.T() is false and adds 0x20 when properties exist.
  for(i=folder.Coders.x()-1;i>=0;i--)
  {CoderInfo coder=folder.Coders.U(i);byte[]props=coder.m;long propsSize=props.Length;long
  id=coder.K;int idSize=1;while(idSize<8){if(id>>(8*idSize)==0){break;}idSize++;}byte[]idBytes=new
  byte[15];int k=idSize-1;while(k>=0){idBytes[k]=(byte)(id&0xFF);k--;id>>=8;}byte
  flags=(byte)(idSize&0xF);bool
  isComplex=!coder.T();flags|=(byte)(isComplex?0x10:0);flags|=(byte)(propsSize!=0?0x20:0);WriteByte(flags);WriteBuffer(idBytes,0,idSize);

  if(isComplex){this.WriteNumber(coder.q);this.WriteNumber(coder.P);}if(propsSize==0)
  {continue;}this.WriteNumber(propsSize);WriteBuffer(props,0,(int)propsSize);
  }
  for(int b=0;b<folder.BindPairs.x();b++)
  {BindPair pair=folder.BindPairs.v(b);this.WriteNumber(pair.InIndex);this.WriteNumber(pair.OutIndex);}if(folder.PackStreamIndices.x()>1)
  
  {for(i=0;i<folder.PackStreamIndices.x();i++)
  {this.WriteNumber(folder.PackStreamIndices.Y(i));}}}private void WritePackInfo(long offset,PackStreamCollection packStreams){if(!packStreams.v()){return;}this.WriteByte(0x6);
  
  this.WriteNumber(offset);this.WriteNumber(packStreams.x());this.WriteByte(0x9);for(int
  i=0;i<packStreams.x();i++){this.WriteNumber(packStreams.baV(i).D);}this.WriteByte(0);}private void WriteNumber(long value){int
  first=0;int mask=128;int i=0;
  
  // The first byte gets one high 1 bit for each extra byte plus the value's top bits: for 300 it
  // gains 0x80, then 300 >> 8 = 1, giving 0x81.
  for(;i<8;i++)
  {if(value<(1L<<(7*(i+1)))){first|=(int)((value>>(8*i))&0xFF);break;}first|=mask;mask>>=1;}this.WriteByte(first);

  // The extra bytes follow low byte first, so 300 is written as 0x81 0x2C and 100 as the single
  // byte 100.
  for(;i>0;value>>=8,i--){this.WriteByte((int)(value&0xFF));}}private void
  WriteByte(int value){headerBuffer.Write(value&0xFF);}private void WriteBuffer(byte[]data,int offset,int count){headerBuffer.WriteRange(data,offset,count);}
}
}
