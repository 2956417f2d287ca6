/*
 * Wraps one ArchiveWriter and the callback passed to the constructor; the constructor picks the
 * output, which is an ArchiveFileStream, a ByteStream, or no stream at all. Initialize must come
 * first, because it writes the start-header placeholder. Each AddEntry then builds a FileEntry,
 * which the writer encodes into the output at once. WriteArchive writes the header and patches the
 * start header, and Flush flushes the chosen output.
 */
using System;
namespace ConnectionProperties {
//  compress archive w/o solid
internal sealed class ArchiveSession {
    private IArchiveCallback callback=null;
    private ArchiveWriter writer=null;
    private String basePath="";
    public ArchiveSession(ArchiveFileStream a,IArchiveCallback b,String c){
        callback=b;
        writer=new ArchiveWriter(a,b,c );
    }
    public ArchiveSession(ByteStream a,IArchiveCallback b,String c){
        callback=b;
        writer=new ArchiveWriter(a,b,c );
    }
    public ArchiveSession(IArchiveCallback a,String b){
        callback=a;
        writer=new ArchiveWriter(a,b);
    }
    public void Flush(){
        writer.FlushOutput();
    }
    //  写归档包
    public void WriteArchive(){
        // Two flags and a string from the callback decide how writer.WriteArchive encodes the
        // header. The first flag only counts when there is more than one entry; the second flag
        // alone is enough, and with a non-empty string it also adds AES.
        bool a=callback.YIL();
        bool b=callback.YIK();
        string c=callback.YIg(-1);
        writer.WriteArchive(a ,b ,c );
    }
    public void Initialize(){
        writer.ResetState();
        writer.WriteStartHeader();
    }
    public FileEntry AddEntry(IArchiveCallback a,bool b,int c,string d,int f,ByteStream g,long h,long i)
    {
        FileEntry j=CreateItem(writer,basePath,a,b,c,d, f, g, h, i);
        return j;
    }
    /// <summary>
    /// Builds and registers one entry: d is the directory flag, which is also stored in
    /// IsEncrypted; g is the name, h is CompressionMethod, i is the content stream, j is a known
    /// length and k is a time. A zero k leaves HeaderOffset at 0, so WriteHeader writes no time for
    /// the entry.
    /// </summary>
    public static FileEntry CreateItem(ArchiveWriter a,string b,IArchiveCallback c,bool d,int f,string g,int h,ByteStream i,long j,long k)
    {
        //  创建描述信息
        FileEntry l=new FileEntry();
        l.Flags=f;

        //  name,一个描述信息的文件名.
        if(d){
            //  目录的斜杠丢弃
            if(g.EndsWith("\\",StringComparison.Ordinal ) || g.EndsWith("/",StringComparison.Ordinal )){
                g=StringUtil.k(g,0,(int)(g.Length-1));
            }
        }
        l.EntryName=g;
        l.CompressionMethod=h;
        l.IsDirectory=true;
        // The length comes from j when j is non-negative, then from i.Zs(), and is otherwise 0. If
        // the length is still negative and there is content, it becomes long.MaxValue; for
        // example, j=-1 with a negative i.Zs().
        if(j>=0L){
            l.ContentLength=j;
        }
        else if(i!=null){
            l.ContentLength=(long)(i.Zs());
            if(l.ContentLength<0L){
                l.ContentLength=j;
            }
        }
        else{
            l.ContentLength=0L;
        }
        l.HeaderOffset=((k==0L)? 0L:DateTimeConverter.a(k));
        l.Content=i;
        if(l.ContentLength<0L && l.Content!=null){
            l.ContentLength=long.MaxValue;
        }
        l.IsEncrypted=d;
        // The writer encodes the entry's data during this call, before CreateItem returns.
        a.AddFolderItem(l);
        FileEntry n=l;
        return n;
    }
}
}
