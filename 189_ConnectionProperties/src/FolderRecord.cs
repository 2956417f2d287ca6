/*
 * Describes one encoded folder: its coders, bind pairs, pack stream indices and unpack sizes in
 * Values, with Tags holding the folders indices of the entries it carries. ArchiveWriter fills it
 * while encoding and reads it back in WriteFolder, WriteUnpackInfo and WriteSubStreamsInfo.
 */
namespace ConnectionProperties {
internal sealed class FolderRecord {
    internal FolderInfoList Folders=new FolderInfoList();
    internal UInt64List OutStreams=new UInt64List();
    internal PackInfoList PackInfos=new PackInfoList();
    internal int BindCount=0;
    internal EntryIndexList Tags=new EntryIndexList();
    internal Int64List Values=new Int64List();
    internal bool IsPacked=false;
    internal int Checksum=0;
    internal CoderList Coders=new CoderList();
    internal BindPairList BindPairs=new BindPairList();
    internal EntryIndexList PackStreams=new EntryIndexList();
    /// <summary>
    /// Sums SecondaryBits over every coder in Coders.
    /// </summary>
    internal int SumUnpackSizes(){

        int b=0;
        for(int c=0;c<Coders.Q();c++)
        {
            b=b+Coders.V(c).SecondaryBits;
        }
        int d=b;
        return d;
    }

    /// <summary>
    /// Returns the index of the first bind pair whose r equals b, or -1.
    /// </summary>
    internal int IndexOfOutStream(int b)
    {
        int i=0;
        while(i<BindPairs.Q())
        {
            BindPair a=BindPairs.w(i);
            if(a.r==b)
            {
                return i;
            }
            ++i;
        }
        return -1;
    }

    /// <summary>
    /// Scans Values from the last index down, skipping any index named as p in a bind pair, and
    /// returns the first free value. For example, three values and one pair with p=2 return Values
    /// at index 1. It returns 0 when Values.o() holds or no index is free.
    /// </summary>
    internal long GetPackPosition()
    {
        if(Values.o()){
            return 0L;
        }
        int b=Values.Q()-1;
        while((b>=0)&&(IndexOfInStream(b)>=0)){
            --b;
        }
        if(b<0){
            return 0L;
        }
        else{
            return Values.N(b );
        }
    }
    internal int IndexOfInStream(int b)
    {
        for(int i=0;i<BindPairs.Q();++i)
        {
            if(BindPairs.w(i).p==b)
            {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Returns true when any coder's MethodId equals the constant below.
    /// </summary>
    internal bool ContainsFilterMethod()
    {
        if (Coders!=null && Coders.Q() > 0)
        {
            int a = Coders.Q();
            for (int h = 0; h < a; ++h)
            {
                if (Coders.V(h).MethodId == 0x06F10701L)
                {
                    return true;
                }
            }
        }
        return false;
    }
}
}
