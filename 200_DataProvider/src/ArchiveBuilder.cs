/*
 * Builds an archive through an ArchiveStreamWriter. Each constructor picks the output (a FileSink,
 * a StreamWrapper or none) and keeps the IDataSink that supplies header options. AddFile turns its
 * arguments into a ZipEntry for the writer, and the other calls delegate to it. FinishWriting
 * writes the signature block, and the writer later patches that block at offset 8, so
 * FinishWriting must come before any file data.
 */
using System;
using System.Runtime.Remoting;
namespace DataProvider {
internal sealed class ArchiveBuilder {
  private IDataSink options=null;private ArchiveStreamWriter writer=null;private string rootPath="";
  public ArchiveBuilder(FileSink output,IDataSink target,string name){options=target;writer=new ArchiveStreamWriter(output,target,name);}public ArchiveBuilder(StreamWrapper output,IDataSink target,string name){options=target;writer=new
  ArchiveStreamWriter(output,target,name);}public ArchiveBuilder(IDataSink target,string name){options=target;writer=new ArchiveStreamWriter(target,name);}
  
  /// <summary>
  /// WriteArchive passes options.bXV() and options.bXw() as the compress-header and encrypt-header
  /// flags, and options.baV(-1) as the password.
  /// </summary>
  public void CloseWriter()
  {writer.FlushOutput();}public void WriteArchive(){writer.WriteArchive(options.bXV(),options.bXw(),options.baV(-1));}public void FinishWriting()
  {writer.ClearCollections();
  
  writer.WriteSignatureHeader();}public ZipEntry AddFile(IDataSink target,bool isFolder,int index,string name,int attributes,StreamWrapper data,long size,long time){ZipEntry
  entry=CreateFileItem(writer,rootPath,target,isFolder,index,name,attributes,data,size,time);
  return entry;}public static ZipEntry CreateFileItem(ArchiveStreamWriter archiveWriter,string basePath,IDataSink target,bool isFolder,int index,string name,int
  attributes,StreamWrapper data,long size,long time){
  ZipEntry entry=new ZipEntry();entry.FileIndex=index;
  
  if(isFolder){if(name.EndsWith("\\",System.StringComparison.Ordinal)||name.EndsWith("/",System.StringComparison.Ordinal))
  
  {name=StringHelper.yN(name,0,name.Length-1);}}entry.Comment=name;entry.Version=attributes;entry.IsDirectory=true;if(size>=0L)
  {entry.DataLength=size;}else{if(data!=null)
  
  {entry.DataLength=data.RemainingLength();
  // A negative size means the data is measured instead; if that measure is negative too, the
  // negative size is kept and then becomes long.MaxValue because data is set. The name is stored
  // in Comment, the attributes in Version, and a nonzero time in HeaderOffset as Unix
  // milliseconds.
  if(entry.DataLength<0){entry.DataLength=size;}}else{entry.DataLength=0;}}entry.HeaderOffset=time==0L?0L:UnixTime.ToUnixMillis(time);entry.Data=data;
  
  if(entry.DataLength<0L&&entry.Data!=null){entry.DataLength=long.MaxValue;}entry.IsDone=isFolder;archiveWriter.AddFileEntry(entry);
  ZipEntry
  result=entry;return result;}
}
}
