/*
 * MllpSocketReceiver runs the same MLLP framing state machine for one socket owned by an MllpHost.
 * It takes its framing bytes, timeout, reply switch and event handling from the host instead of
 * from its own settings. Each receiveData call holds the SyncRoot lock for the whole chunk, so
 * chunks for one connection are processed one at a time. Per-connection state lives here: the
 * machine state, byte count, pending bytes, file sink and deadline. Every log and event goes to
 * the host with base.R() as its first argument.
 */
using System;
using System.Data;
using System.Data.Common;

using System.Threading;
using System.Text;

namespace ConnectionProperties {
using System;

sealed class MllpSocketReceiver : MllpSocketBase
{
internal MllpSocketReceiver(MllpHost owner, System.Net.Sockets.Socket socket, object state, string name)
    :
    base(owner, socket, state, name)
{
    this.host=owner;
}
public  override void receiveData(byte[] data, bool last)
{
    bool lockTaken= false;
    object syncRoot = SyncRoot;
    bool ok;
    try
    {
     // Monitor.Enter with lockTaken records whether the lock was acquired, and the finally block
     // releases it only in that case, so a failure during entry never leads to an unmatched Exit.
     System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
     base.receiveData(data, last);
     try
     {
      // A positive host.D() is used as the timeout in seconds and restarts the deadline on every
      // chunk.
      ok= this.host.D() > 0;
      if(ok)
      {
          this.StartTimeout(this.host.D());
      }

	    	this.ProcessData(data);
     }
     catch(System.Exception ex)
     {
     	// Processing exceptions, including rethrown file write failures, go to SetError while the
     	// lock is still held.
     	SetError(ex);
     }

    }

    finally
    {
        ok = lockTaken;
        if(ok)
        {
            System.Threading.Monitor.Exit(syncRoot);
        }
    }

}
  
    private void ProcessData(byte[] data)
    {
    this.host.g(base.R(),"Receiving " + data.Length + " bytes of data.");
    int offset = 0;
    while(offset < data.Length)
    {
        int index;
        bool ok;
        switch(this.state)
        {
    case 0:
            // The start marker is the byte host.s() returns. host.a() gives the end marker and
            // host.H() the EOL byte, and BuildAck and BuildNak combine these with host.T() and
            // host.E().
            index = this.IndexOf(data, this.host.s(), offset);
            ok = index != offset;
            if(ok)
            {
                byte[] skipped = index < 0 ? StringUtil.w(data, offset, data.Length - offset) : StringUtil.w(data, offset, index - offset);
                this.host.K(base.R(),    671,                 "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + StringUtil.ni(skipped) + ").");
                this.host.b(base.R(),"Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + StringUtil.ni(skipped) + ").");
                ok = index >= 0;
                if(!ok)
                {
                    // A chunk with no start byte is dropped after the failure is reported, and the
                    // method returns at once.
                    return;
                }

            }

            this.host.g(base.R(),"Received a start block character.");
            this.bytesReceived=0;
            this.outputData.Reset();
            this.pendingBytes.Reset();
            // offset stays on the start byte, so state 1 sees it as the first of the four bytes
            // compared with BuildAck and BuildNak.
            offset = index;
            this.state=1;
            break;

    case 1:
            // A head shorter than four bytes waits in pendingBytes and is joined with the next
            // chunk before comparison, so an ACK frame split across chunks is still recognised.
            ok = this.pendingBytes.Length() + data.Length - offset >= 4;
            if(!ok)
            {
                this.pendingBytes.AppendBytes(StringUtil.w(data, offset,data.Length - offset) );
                offset=data.Length;
            }
            else
            {
                ok = this.pendingBytes.Length() > 0;
                if(ok)
                {
                    this.pendingBytes.AppendBytes(StringUtil.w(data, offset,data.Length - offset) );
                    data=this.pendingBytes.GetBytes();
                    this.pendingBytes.Reset();
                    offset=0;
                }

                byte[] head = StringUtil.w(data, offset,4);
                ok = StringUtil.H(head, this.BuildAck());
                if(ok)
                {
                    this.ackReceived=true;
                    this.state=0;
                    this.host.F(base.R(),true);
                    offset=offset + 4;
                }

                else
                {
                    ok = StringUtil.H(head, this.BuildNak());
                    if(ok)
                    {
                        this.nakReceived=true;
                        this.state=0;
                        this.host.F(base.R(),false);
                        offset=offset + 4;
                    }

                    else
                    {
                        // A head that is not an acknowledgement starts a message, and only the
                        // start byte is consumed. A file sink opens when a file name is set and no
                        // output stream is.
                        this.host.g(base.R());
                        ok = this.GetOutputStream() == null && this.GetFileName().Length > 0;
                        if(ok)
                        {
                            this.fileSink  = new FileOutputSink(this.GetFileName() );
                        }

                        offset++;
                        this.state=2;
                    }
                }
            }

            break;

    case 2:
            index = this.IndexOf(data, this.host.a(), offset);
            // With offset 1 and the end byte at index 6, 5 bytes go out as one block, and the
            // running total bytesReceived goes to the host with it.
            int count =index < 0 ? data.Length - offset : index - offset;
            byte[] block = StringUtil.w(data, offset, count);
            this.bytesReceived=this.bytesReceived + count;
            this.host.g(base.R(),"Received " + count + " bytes of data.");
            this.host.H(base.R(),this.bytesReceived, block);
            this.WriteData(block, index >= 0);
            ok = index >= 0;
            if(ok)
            {
                this.host.g(base.R(),"Received an end block character.");
                this.state=3;
            }

            // An end byte that is the last byte of a chunk leaves the EOL check to the first byte
            // of the next chunk.
            offset = index >= 0 ? index + 1 : data.Length;
            break;

    case 3:
bool[] commit = new bool[1];
commit[0] = true;
            ok = data[offset] == this.host.H();
            if(!ok)
            {
                this.host.K(base.R(),    671,                 "An EOL character was not received immediately after the end block character.");
                this.host.b(base.R(),"An EOL character was not received immediately after the end block character.");
// A fresh array holds false, so a missing EOL starts from a negative commit that host.P may still
// change. The unexpected byte is not consumed and is scanned again in state 0.
commit = new bool[1];
            }
            else
            {
                this.host.g(base.R(),"Received an EOL character.");
                offset++;
            }

            this.host.c(base.R());
            // The commit step and reply run only when host.U() is true.
            ok = this.host.U();
            if(ok)
            {
                this.host.P(base.R(),commit);
                ok = commit[0];
                if(ok)
                {
                    this.host.b(base.R(),"MLLP version 2 protocol in use; sending positive commit acknowledgement (ACK).");
                    this.eW(this.BuildAck());
                }

                else
                {
                    this.host.b(base.R(),"MLLP version 2 protocol in use; sending negative commit acknowledgement (NAK).");
                    this.eW(this.BuildNak());
                }

            }

            this.host.b(base.R(),"Received data successfully.");
            this.state=0;
            break;

}
    }
    // The deadline is cleared only when the chunk ends between frames.
    if(this.state==0)
    {
        this.deadline=-1;
    }

    }
  /// <summary>
  /// Data goes to the output stream first, then the file sink, then outputData. A failed file write
  /// closes and drops the sink before rethrowing, and the finally block closes the sink after the
  /// block that ends the frame.
  /// </summary>
  private void WriteData(byte[] data, bool complete)
  {
      bool ok= this.GetOutputStream()  != null;
      if(ok)
      {
          this.host.b(base.R(),"Writing received data to the output stream.");
          this.GetOutputStream().Vm(data);
      }
      else
      {
          ok = this.fileSink !=null;
          if(ok)
          {
              try
              {
                  try
                  {
                      this.host.b(base.R(),           "Writing received data to the output file \"" + this.GetFileName() + "\").");
                      this.fileSink.Vm(data);
                  }
                  catch(System.Exception)
                  {
                    try
                    {
                        this.fileSink.Yml();
                    }
                    catch(System.Exception)
                    {
                    }
                    finally
                    {
                     this.fileSink=null;
                    }
                    throw;
                  }
              }
              finally
              {
                  ok = complete && this.fileSink !=null;
                  if(ok)
                  {
                    try
                    {
                        this.fileSink.Yml();
                    }
                    catch(System.Exception)
                    {
                    }
                    finally
                    {
                     this.fileSink=null;
                    }

                  }

              }

          }
          else
          {
           this.host.b(base.R(),"Writing received data to OutputData.");
           outputData.AppendBytes(data);
          }
      }

  }
  /// <summary>
  /// ResetState returns the machine to waiting for a start byte and disables the deadline, leaving
  /// the buffers and any file sink as they are.
  /// </summary>
  public void ResetState()
  {
      this.deadline=-1;
   bytesReceived=-1;
     this.state=0;
  }
  /// <summary>
  /// A disconnect during a frame raises 672 and closes any open file sink, and the state and
  /// deadline are left as they are.
  /// </summary>
  public  override void raiseErrorEvent(int code, string description)
  {
    base.raiseErrorEvent(code, description);
    bool ok= this.state !=0;
    if(ok)
    {
 ok = this.fileSink !=null;
 if(ok)
 {
    this.host.K(base.R(),    672,                 "A network interruption forced the closure of the file stream.");
  try
  {
   this.fileSink.Yml();
  }
  catch(System.Exception)
  {
  }
  finally
  {
   this.fileSink=null;
  }

 }

    }
  }
  
  string fileName="";
  public string GetFileName()
  {
    string result= fileName;
    return result;
  }
  BodyStream outputStream=null;
  public BodyStream GetOutputStream()
  {
    BodyStream result= outputStream;
    return result;
  }
  long deadline= -1;
  public long GetDeadline()
  {
    long result= this.deadline;
    return result;
  }
  
  public void StartTimeout(long seconds)
  {
    this.deadline=IoUtil.GetUnixMillis() + seconds * 1000L;
  }
  /// <summary>
  /// Returns the first index of value at or after start, or -1 for null, empty or exhausted data.
  /// </summary>
  private int IndexOf(byte[] data, byte value, int start)
  {
      bool ok= data==null || data.Length==0 || start >= data.Length;
      if(ok)
      {
          return -1;
      }
      int i=start;
      while(i < data.Length)
      {
          if(data[i]==value)
          {
             return i;
          }

          i++;
      }

      return -1;
  }
  private byte[] BuildAck()
  {
      byte[] result;
byte[] ack = new byte[4];
ack[0] = this.host.s();
ack[1] = this.host.T();
ack[2] = this.host.a();
ack[3] = this.host.H();
result = ack;
      return result;
  }
  private byte[] BuildNak()
  {
      byte[] result;
byte[] nak = new byte[4];
nak[0] = this.host.s();
nak[1] = this.host.E();
nak[2] = this.host.a();
nak[3] = this.host.H();
result = nak;
      return result;
  }
  
  string lastText="";
  BodyStream inputStream=null;
  byte[] lastBytes= ConfigurableBase.EmptyBytes;
  /// <summary>
  /// The states are 0 waiting for a start byte, 1 checking for ACK or NAK, 2 copying the body, and
  /// 3 expecting EOL.
  /// </summary>
  int state=0;
  long bytesReceived=-1;
  bool ackReceived=false;
  bool nakReceived=false;
    MllpHost host=null;
    BodyStream fileSink=null;
    BufferWriter outputData= new BufferWriter();
    BufferWriter pendingBytes= new BufferWriter();
}
}
