/*
 * Holds one folder's coders, bind pairs, pack streams, unpack sizes and CRC as the archive writer
 * fills them, with linear lookups over the bind pairs.
 */
using System.Runtime.Remoting;
namespace DataProvider {
internal sealed class FolderData {
  /// <summary>
  /// Walks UnpackSizes from the highest index down and returns the first size whose index is no
  /// bind pair's OutIndex; it returns 0 when none qualifies or when UnpackSizes.v() is true.
  /// </summary>
  internal long
  GetLastUnboundPackSize()
  {int index;if(UnpackSizes.v()){return 0;}index=UnpackSizes.x()-1;while(index>=0){if(FindBindPairByOutIndex(index)<0)
  {return UnpackSizes.g(index);}index--;}return 0;}
  /// <summary>
  /// Both finders scan the bind pairs in order and return the first matching index, or -1 when none
  /// matches.
  /// </summary>
  internal int FindBindPairByOutIndex(int outIndex)
  {int i;for(i=0;i<BindPairs.x();i++)
  {if(BindPairs.v(i).OutIndex==outIndex){return i;}}
  return-1;}
  internal FileItemList Files=new FileItemList();internal int FindBindPairIndex(int inIndex)
  {int i;for(i=0;i<BindPairs.x();i++)
  {if(BindPairs.v(i).InIndex==inIndex){return i;}}
  return-1;}
  internal int SumCoderOutputs(){int i;int
  total;total=0;for(i=0;i<Coders.x();i++)
  {total+=Coders.U(i).q;}return total;}
  internal PackStreamCollection PackStreams=new PackStreamCollection();
  internal RecordList Records=new RecordList();internal int FolderIndex=0;
  internal bool HasAesCoder()
  {int count;int i;if(Coders!=null&&Coders.x()>0){count=Coders.x();for(i=0;i<count;i++)
  {if(Coders.U(i).K==0x6F10701L){return true;}}}return false;}
  internal EntrySelection BindIndices=new EntrySelection();
  internal NumberList UnpackSizes=new NumberList();
  internal bool IsEncoded=false;
  internal int Crc=0;
  internal CoderList Coders=new CoderList();
  internal BindPairList BindPairs=new BindPairList();
  internal EntrySelection PackStreamIndices=new EntrySelection();
}
}
