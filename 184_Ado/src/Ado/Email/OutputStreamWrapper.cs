/*
 * Passes every written byte to a DeflateCore with the final flag off; disposing sends one empty
 * call with the flag on, then closes the deflater if asked.
 */
using System;
namespace Ado.Email {
internal sealed class OutputStreamWrapper: ReadableStream {
    private DeflateCore deflater;
    private bool closeDeflater=false;
    public OutputStreamWrapper(DeflateCore a,bool b){
        deflater=a;
        closeDeflater=b;
    }
    public  override  void WriteByte(int a){
        byte[] b=new byte[1];
        b[0]=(byte)a;
        Write(b,0,1);
    }
    public  override  void Write(byte[] a,int b,int c){
        deflater.Deflate(a,b,c,false);
    }
    public  override  void Dispose(){
        try {
            // Any failure is rethrown as PgpException, but the finally block still closes the
            // deflater.
            deflater.Deflate(ClientBase.EmptyBytes,0,0,true);
        }
        catch (Exception eg){
            throw new PgpException(eg);
        }
        finally {
            if (closeDeflater){
                deflater.Close();
            }
        }
    }
}
}
