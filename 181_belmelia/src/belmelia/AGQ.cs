/*
 * Writes bytes to a local file through the AFz write and close interface. The constructor decides
 * how the file is opened. A missing file is created, and an existing one is deleted and recreated
 * unless append is set. With append, the position is moved to i() so that writes continue from
 * there. After ffC, every write or position call throws IOException.
 */
using System.IO;

namespace belmelia{  
internal sealed class AGQ:AFz {
    private dWQ file = null;

    public AGQ(string path,bool append){
        IWr localFile = new IWr(path);
        if (!localFile.e()){
            if (!localFile.He()){
                throw new System.IO.IOException("Failed to create file.");
            }
            file=new dWQ(path,"rw");
            return;
        }
        if (!append){
            if (!localFile.F()){
                throw new System.IO.IOException("Failed to delete old file.");
            }
            if (!localFile.He()){
                throw new System.IO.IOException("Failed to create file.");
            }
            file=new dWQ(path,"rw");
            return;
        }
        file=new dWQ(path,"rw");
        A(i());
    }

    /// <summary>
    /// Only the low 8 bits are written, so 0x1FF writes 0xFF.
    /// </summary>
    public override void HQ(int value){
        this.UU(new byte[] {(byte)(value&0xFF)},0,1);
    }

    public override void UU(byte[] buffer,int offset,int count){
        if (file==null){
            throw new System.IO.IOException("The file is closed.");
        }
        file.o(buffer,offset,count);
    }

    /// <summary>
    /// A second call does nothing because file is already null.
    /// </summary>
    public override void ffC(){
        if (file!=null){
            file.M();
            file=null;
        }
    }

    public void A(long position){
        if (file==null){
            throw new System.IO.IOException("The file is closed.");
        }
        file.e(position);
    }

    public long i(){
        if (file==null){
            throw new System.IO.IOException("The file is closed.");
        }
        long result=file.b();
        return result;
    }
}

}
