/*
 * Every method passes its call on to t. Flush runs the base flush before t's flush, and Reset
 * first settles any nonzero R before resetting t.
 */
namespace BigQueryConnector
{
internal  sealed  class  StreamForwarder  :  ChannelBase  , IChannel
{
public  void  SetAutoFlush(bool e)
{
t.SetAutoFlush(e);
}

public  void  SetBlocking(bool  e)
{
t.SetBlocking(e);
}

public  override  void  Flush()
{
base.Flush();

t.Flush();
}

public  void  Reset ( ChannelData  e )
{
// An R of zero skips the seek entirely. Setting R back to zero afterward stops a later Reset from
// repeating the same seek to R.
if(  (  R  !=  0L  )  )

{

B.O(R) ;

this.r.p(R);


t.Seek(R);


t.r();


R=  0L  ;
}

t.Reset(e);
}

public  void  Write(byte[]  e ,int f ,int g)

{
t.Write(e,f,g);
}

public  void  SetTimeout ( int  e )
{
t.SetTimeout(e);
}

public  void  SetBufferSize(int  e)
{
t.SetBufferSize(e);
}

public  void  Open(  )
{
t.Open();
}

public  void  Close(  )
{
t.Close();
}

public  void  SetName(string  e)
{
t.SetName(e);
}

public  void  Seek  ( long  e )
{
t.Seek(e);
}
}
}
