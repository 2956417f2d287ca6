/*
 * Collects written bytes in an in-memory IWp buffer for an AGv session instead of a file. With
 * append, the session's current HM() bytes are written first, so on close the session gets the old
 * content plus the new.
 */
using System.IO;

namespace belmelia{  
internal sealed class AGd:AFz {
    private AGv owner = null;
    private IWp buffer = null;

    public AGd(AGv session,bool append){
        owner=session;
        buffer=new IWp(); 
        if (append){
            byte[] encData=session.HM();
            if (encData!=null&&encData.Length>0){
                buffer.UU(encData,0,encData.Length);
            }
        }
    }

    public override void HQ(int value){
        this.UU(new byte[] {(byte)(value&0xFF)},0,1);
    }

    public override void UU(byte[] data,int offset,int count){
        if (buffer==null){
            throw new System.IO.IOException("The stream is closed.");
        }
        buffer.UU(data,offset,count);
    }

    /// <summary>
    /// Close is the only point where the data reaches the session: fff is called on the buffer and
    /// its M() bytes go to owner.p. After that, further calls do nothing and writes throw.
    /// </summary>
    public override void ffC(){
        if (buffer!=null){
            buffer.fff();
            owner.p(buffer.M());
            buffer.ffC();
            buffer=null;
        }
    }

}

}
