/*
 * Gives callers access to ArchiveDatabaseReader: Open parses the header and must come before the
 * other calls, which read its files and folders. ExtractAll decodes only folders that hold at
 * least one file the writer accepts through baQ.
 */
using System;

namespace DataProvider {
internal sealed class ArchiveReader{
private ArchiveDatabaseReader database=null;
public ArchiveReader(){
}
public void Open(ArchiveSource source,String password){
database=new ArchiveDatabaseReader(source,password);
database.ReadHeader();
}
public int GetFileCount(){
return database.files.x();
}
public ZipEntry GetFile(int index){
return database.files.d(index);
}
/// <summary>
/// Keys come from the writer acting as IPasswordSource; the password argument reaches only
/// DecodeFolder, as its name.
/// </summary>
public void ExtractAll(IArchiveWriter writer,String password,ArchiveSource source){
for(int folderIndex=0;folderIndex<database.folders.x();folderIndex++){
FolderData folder=database.folders.d(folderIndex);
bool wanted=false;
for(int j=0;j<folder.BindIndices.x();j++){
if(writer.baQ(folder.BindIndices.Y(j))){
wanted=true;
break;
}
}
if(!wanted){
continue;
}
ArchiveDatabaseReader.InitializeFolderCoders(folder,folderIndex,(IPasswordSource)writer,false,"");
EntryWriteStream output=new EntryWriteStream(folder,database.files,writer);
ArchiveDatabaseReader.DecodeFolder(folder,folder.PackStreams,password,source,output);
output.Close();
}
}
/// <summary>
/// Rejects entries with pending data; an index the writer declines gets no further writer calls.
/// </summary>
public void ExtractEmptyFile(IArchiveWriter writer,int index){
ZipEntry entry=GetFile(index);
if(entry.HasPendingData()){
throw new ArchiveException("The file is not empty:"+entry.Comment);
}
if(!writer.baQ(index)){
return;
}
writer.OJ(index,entry.IsDone);
if(!entry.IsDone){
byte []empty=new byte[0];
writer.Qh(index,empty,0,0);
}
writer.OM(index,-1);
}
public void Close(){
database.ReadStream();
}
public void SetInput(ArchiveSource source){
database.SetStream(source);
}
}
}
