/*
 * MllpReceiver reads MLLP-framed data from a connection and forwards its events to an MllpListener
 * owner. Each chunk drives a four-state machine in ProcessData. The states are: find the start
 * byte; decide whether the next four bytes form an ACK or NAK frame or begin a message; copy body
 * bytes up to the end byte; then check the EOL byte and reply with ACK or NAK. Body bytes go to an
 * output stream, a file or an in-memory buffer, in that order of preference. ApplySetting sets the
 * framing bytes, timeout and log level, and reset restores them.
 */
using System;
using System.Data;
using System.Data.Common;

using System.Threading;
using System.Text;

namespace ConnectionProperties {
using System;

sealed class MllpReceiver : BaseClient
{
public MllpReceiver(object owner, object state)
    :
    base(owner, state)
{
    // The owner is kept only when it is an MllpListener; otherwise listener stays null and every
    // notification below is dropped.
    bool ok= owner is MllpListener;
    if(ok)
    {
        this.listener = (MllpListener)owner;
    }
}
  string fileName= "";
  public string GetFileName()
  {
      string result= this.fileName;
      return result;
  }
  BodyStream outputStream=null;
  public BodyStream GetOutputStream()
  {
      BodyStream result= outputStream;
      return result;
  }
  long deadline= -1L;
  public long GetDeadline()
  {
      long result= this.deadline;
      return result;
  }
  
  /// <summary>
  /// The deadline is in Unix milliseconds; for example, a timeout of 30 seconds gives now + 30000.
  /// </summary>
  public void StartTimeout(long seconds)
  {
    this.deadline=IoUtil.GetUnixMillis() + seconds * 1000L;
  }
  /// <summary>
  /// Each recognised key returns its stored text when the setting carries only a name. Otherwise it
  /// stores the low eight bits of the integer value together with the value's text, so 0x10B
  /// becomes 0x0B while the text keeps what was given. Unrecognised keys fall through to the base
  /// class, and a successful set returns "".
  /// </summary>
  protected internal override string ApplySetting(SettingEntry setting)
  {
      bool ok = setting.MatchesKey("StartBlockChar");
      if(ok)
      {
         if(setting.IsNameOnly())
         {
            return startBlockText;
         }
         else
         {
          this.startBlockChar=(byte)(setting.GetInteger() & 0xff);
          startBlockText=setting.GetValueAsString();
         }
      }
      else
      {
         ok = setting.MatchesKey("EndBlockChar");
         if(ok)
         {
             if(setting.IsNameOnly())
             {
                return endBlockText;
             }
             else
             {
              endBlockChar=(byte)(setting.GetInteger() & 0xff);
              endBlockText=setting.GetValueAsString();
             }

         }
         else
         {
            ok = setting.MatchesKey("EOLChar");
            if(ok)
            {
                if(setting.IsNameOnly())
                {
                    return eolText;
                }
                else
                {
                 eolChar=(byte)(setting.GetInteger() & 0xff);
                 eolText=setting.GetValueAsString();
                }
            }
            else
            {
                ok = setting.MatchesKey("ACKChar");
                if(ok)
                {
                    if(setting.IsNameOnly())
                    {
                        return ackText;
                    }
                    else
                    {
                     ackChar=(byte)(setting.GetInteger() & 0xff);
                     ackText=setting.GetValueAsString();
                    }
                }
                else
                {
                    ok = setting.MatchesKey("NAKChar");
                    if(ok)
                    {
                        if(setting.IsNameOnly())
                        {
                            return nakText;
                        }
                        else
                        {
                         nakChar=(byte)(setting.GetInteger() & 0xff);
                         nakText=setting.GetValueAsString();
                        }
                    }
                    else
                    {
                        ok = setting.MatchesKey("ReceiveTimeout");
                        if(ok)
                        {
                            if(setting.IsNameOnly())
                            {
                                return this.receiveTimeout + "";
                            }
                            else
                            {
                             receiveTimeout=setting.GetInteger();
                            }
                        }
                        else
                        {
                          ok = setting.MatchesKey("LogLevel");
         		         if(ok)
         		         {
         		             if(setting.IsNameOnly())
         		             {
         		                 return logLevel + "";
         		             }
         		             else
         		             {
         		              this.logLevel=setting.GetInteger();
         		             }
         		         }
                        else
                        {
                            return base.ApplySetting(setting);
                        }
                        }
                    }
                }
            }
         }
      }
      return "";
  }
  /// <summary>
  /// Defaults are the usual MLLP framing bytes (0x0B start, 0x1C end, 0x0D carriage return, 0x06
  /// ACK, 0x15 NAK), version 2, no receive timeout and log level 1. The machine goes back to
  /// waiting for a start byte.
  /// </summary>
  public override void reset()
  {
      base.reset();
   this.inputStream=null;
   this.lastText="";
   lastBytes=null;
   version=2;
   startBlockChar=0x0B;
   endBlockChar=0x1C;
   eolChar=0x0D;
   ackChar=0x06;
   nakChar=0x15;
   ackReceived=false;
   nakReceived=false;
  startBlockText="0x0B";
  endBlockText="0x1C";
  eolText="0x0D";
  ackText="0x06";
  nakText="0x15";
    outputStream=null;
   fileName="";
     outputData.Reset();
     state=0;
   bytesReceived=-1;
  receiveTimeout=0;
   deadline=-1L;
  logLevel=1;
  }
  /// <summary>
  /// A deadline of -1 is disabled. Once a set deadline passes, error 671 is raised, the partial
  /// transfer is abandoned by returning to state 0, and any open file sink is closed with its
  /// errors ignored.
  /// </summary>
  internal override void CheckReceiveTimeout(int elapsed)
  {
      base.CheckReceiveTimeout(elapsed);
      bool expired= GetDeadline() > 0 && IoUtil.GetUnixMillis()  > GetDeadline();
      if(expired)
      {
  		raiseFailure(671, "Receive Timeout. Server failed to send full data block; data received as part of the current incoming transfer may be invalid and will be ignored.");
  		this.state=0;
  		this.deadline=-1L;
  		if(this.fileSink!=null)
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
  public override void receiveData(byte[] data, bool last)
  {
      try
      {
          // The deadline restarts on every chunk, so the timeout measures time since the last
          // chunk while a frame is incomplete.
          bool ok= this.receiveTimeout > 0;
          if(ok)
          {
  	      this.StartTimeout(this.receiveTimeout);
          }
  		this.ProcessData(data);
      }
      catch(System.Exception ex)
      {
          // Exceptions from processing, including a rethrown file write failure, are handed to
          // SetError instead of propagating.
          SetError(ex);
      }
  }
  
    private void ProcessData(byte[] data)
    {
    this.LogVerbose("Receiving " + data.Length + " bytes of data.");
    // offset walks the chunk, and each case consumes bytes and may change state. Because the state
    // persists between calls, a frame may span any number of chunks.
    int offset = 0;
    while(offset < data.Length)
    {
        int index;
        bool ok;
        switch(this.state)
        {
    case 0:
            index = this.IndexOf(data, this.startBlockChar, offset);
            ok = index != offset;
            if(ok)
            {
                // Leading bytes before the start char are reported and discarded. If the chunk has
                // no start char at all, the rest of the chunk is dropped.
                byte[] skipped = index < 0 ? StringUtil.w(data, offset, data.Length - offset) : StringUtil.w(data, offset, index - offset);
                this.raiseFailure(671, "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + StringUtil.ni(skipped) + ").");
                this.LogInfo("Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + StringUtil.ni(skipped) + ").");
                // With no start byte in the chunk, the deadline is cleared and the call ends in
                // state 0.
                ok = index >= 0;
                if(!ok)
                {
                    this.deadline=-1L;
                    return;
                }

            }

            this.LogVerbose("Received a start block character.");
            this.bytesReceived=0;
            this.outputData.Reset();
            this.pendingBytes.Reset();
            // offset stays on the start byte itself, because state 1 compares the four bytes
            // beginning there against the ACK and NAK frames.
            offset = index;
            this.state=1;
            break;

    case 1:
            // Fewer than four bytes in hand are saved in pendingBytes until a later chunk
            // completes them. Once enough exist, the saved bytes and the rest of the chunk are
            // joined and scanning restarts at index 0 of the joined array. For example, 0x0B 0x06
            // at the end of one chunk and 0x1C 0x0D at the start of the next combine into the ACK
            // frame.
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
                    this.NotifyAck(true);
                    offset=offset + 4;
                }

                else
                {
                    ok = StringUtil.H(head, this.BuildNak());
                    if(ok)
                    {
                        this.nakReceived=true;
                        this.state=0;
                        this.NotifyAck(false);
                        offset=offset + 4;
                    }

                    else
                    {
                        // Any other head starts a message: the listener is notified, and a file
                        // sink opens when a file name is set and no output stream is. Only the
                        // start byte is consumed, so the three bytes after it become body.
                        this.NotifyBlockStart();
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
            index = this.IndexOf(data, this.endBlockChar, offset);
            // Bytes up to the end byte, or to the end of the chunk when there is none, form one
            // block; with offset 1 and the end byte at index 6, the block is 5 bytes.
            // bytesReceived is a running total across chunks and goes to the listener with each
            // block.
            int count =index < 0 ? data.Length - offset : index - offset;
            byte[] block = StringUtil.w(data, offset, count);
            this.bytesReceived=this.bytesReceived + count;
            this.LogVerbose("Received " + count + " bytes of data.");
            this.NotifyData(this.bytesReceived, block);
            // complete is true only for the block that ends at the end byte, which lets WriteData
            // close the file sink.
            this.WriteData(block, index >= 0);
            ok = index >= 0;
            if(ok)
            {
                this.LogVerbose("Received an end block character.");
                this.state=3;
            }

            // The end byte itself is consumed. If it was the last byte of the chunk, the loop ends
            // in state 3 and the EOL check runs on the first byte of the next chunk.
            offset = index >= 0 ? index + 1 : data.Length;
            break;

    case 3:
// commit starts true, and the listener may change it through NotifyCommit. A missing EOL replaces
// it with a fresh array whose element is false, so the reply starts out negative.
bool[] commit = new bool[1];
commit[0] = true;
            ok = data[offset] == this.eolChar;
            if(!ok)
            {
                this.raiseFailure(671, "An EOL character was not received immediately after the end block character.");
                this.LogInfo("An EOL character was not received immediately after the end block character.");
commit = new bool[1];
            }
            else
            {
                this.LogVerbose("Received an EOL character.");
                // Without an EOL, the byte is not consumed and is scanned again in state 0.
                offset++;
            }

            this.NotifyBlockEnd();
            // The commit step and reply run only when version is 2, its value after reset.
            ok = version==2;
            if(ok)
            {
                this.NotifyCommit(commit);
                ok = commit[0];
                if(ok)
                {
                    this.LogInfo("MLLP version 2 protocol in use; sending positive commit acknowledgement (ACK).");
byte[] ack = new byte[4];
ack[0] = this.startBlockChar;
ack[1] = ackChar;
ack[2] = this.endBlockChar;
ack[3] = eolChar;
                    // The reply has the same four-byte layout that BuildAck checks for on input.
                    this.eW(ack);
                }

                else
                {
                    this.LogInfo("MLLP version 2 protocol in use; sending negative commit acknowledgement (NAK).");
byte[] nak = new byte[4];
nak[0] = this.startBlockChar;
nak[1] = nakChar;
nak[2] = this.endBlockChar;
nak[3] = eolChar;
                    this.eW(nak);
                }
            }

            this.LogInfo("Received data successfully.");
            this.state=0;
            break;

}
    }
    // Leaving the chunk between frames clears the deadline, so a timeout can fire only while a
    // frame is incomplete.
    if(this.state==0)
    {
        this.deadline=-1L;
    }

    }

  /// <summary>
  /// Data goes to the output stream if one is set, else to the file sink, else to outputData. A
  /// failed file write closes and drops the sink before rethrowing. The finally block closes the
  /// sink after the block that completes the frame, ignoring close errors.
  /// </summary>
  private void WriteData(byte[] data, bool complete)
  {
      bool ok= this.GetOutputStream()  != null;
      if(ok)
      {
          this.LogInfo("Writing received data to the output stream.");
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
                      this.LogInfo("Writing received data to the output file \"" + this.GetFileName() + "\".");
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
           this.LogInfo("Writing received data to OutputData.");
           outputData.AppendBytes(data);
          }
      }

  }
  /// <summary>
  /// Besides forwarding to the listener, this logs that a remote host connected.
  /// </summary>
  public  override void raiseStatusEvent(int code, string description)
  {
    this.LogInfo("Remote host connected.");
    bool ok= this.listener !=null;
    if(ok)
    {
     listener.kX(code,  description);
    }

  }
  public  override void raiseHeaderEvent(string name, int index, string value, string description)
  {
    bool ok= this.listener !=null;
    if(ok)
    {
     listener.tB(name, index, value);
    }

  }
  public  override void raiseFailure(int code, string description)
  {
    bool ok= this.listener !=null;
    if(ok)
    {
     listener.kJ(code,  description);
    }

  }
  /// <summary>
  /// A disconnect during a frame raises error 672 and closes any open file sink, then drops the
  /// partial frame by returning to state 0 and clearing the deadline. The listener is told whenever
  /// it is set.
  /// </summary>
  public  override void raiseErrorEvent(int code, string description)
  {
      base.raiseErrorEvent(code, description);
    this.LogInfo("Remote host disconnected.");
    bool ok= this.state !=0;
    if(ok)
    {
 ok = this.fileSink !=null;
 if(ok)
 {
    this.raiseFailure(672, "A network interruption forced the closure of the file stream.");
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
 this.state=0;
 this.deadline=-1L;

    }

    ok= this.listener !=null;
    if(ok)
    {
     listener.ke(code,  description);
    }

  }
  public  override void raiseLogEvent(int level, string message, string logType)
  {
    bool ok= this.listener !=null;
    if(ok)
    {
     listener.tV(level, message, logType);
    }
  }
  public void NotifyAck(bool positive)
  {
    bool ok= this.listener !=null;
    if(ok)
    {
     listener.Ylr(positive);
    }
  }
  
  public void NotifyCommit(bool[] commit)
  {
    bool ok= this.listener !=null;
    if(ok)
    {
     listener.YlC(commit);
    }

  }

  public void NotifyBlockStart()
  {
    bool ok= this.listener !=null;
    if(ok)
    {
     listener.YpY();
    }
  }
  public void NotifyData(long offset, byte[] data)
  {
    bool ok= this.listener !=null;
    if(ok)
    {
     listener.kB(offset, data);
    }

  }
  public void NotifyBlockEnd()
  {
    bool ok= this.listener !=null;
    if(ok)
    {
     listener.Ypm();
    }
  }
  /// <summary>
  /// Returns the first index at or after start that holds value, or -1 for null or empty data or a
  /// start past the end.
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
ack[0] = this.startBlockChar;
ack[1] = ackChar;
ack[2] = this.endBlockChar;
ack[3] = eolChar;
result = ack;
      return result;
  }
  private byte[] BuildNak()
  {
      byte[] result;
byte[] nak = new byte[4];
nak[0] = this.startBlockChar;
nak[1] = nakChar;
nak[2] = this.endBlockChar;
nak[3] = eolChar;
result = nak;
      return result;
  }
  
    private void LogInfo(string message)
    {
        Log(1, message, "INFO");
    }
  
    private void LogVerbose(string message)
    {
        Log(2, message, "VERBOSE");
    }
  
    /// <summary>
    /// A message passes only when its level is at or below logLevel. With the default of 1, info
    /// messages (level 1) are raised and verbose ones (level 2) are not.
    /// </summary>
    private void Log(int level, string message, string logType)
    {
      bool ok= level <= this.logLevel;
      if(!ok)
      {
          return;
      }
      this.raiseLogEvent(level, message, logType);
  }
    BufferWriter outputData= new BufferWriter();
    BodyStream fileSink=null;
    /// <summary>
    /// pendingBytes holds a head shorter than four bytes, seen in state 1, until the next chunk
    /// arrives.
    /// </summary>
    BufferWriter pendingBytes= new BufferWriter();
    string lastText="";
    BodyStream inputStream=null;
    byte[] lastBytes= ConfigurableBase.EmptyBytes;
    int version=2;
  byte startBlockChar= 0x0B;
  byte endBlockChar= 0x1C;
  byte eolChar= 0x0D;
  byte ackChar= 0x06;
  byte nakChar= 0x15;
    bool ackReceived=false;
    bool nakReceived=false;
    /// <summary>
    /// The states are 0 waiting for a start byte, 1 checking for ACK or NAK, 2 copying the body,
    /// and 3 expecting EOL.
    /// </summary>
    int state=0;
    /// <summary>
    /// bytesReceived is -1 until a start byte resets it to 0.
    /// </summary>
    int bytesReceived=-1;
    int receiveTimeout=0;
    int logLevel=1;
  string startBlockText="0x0B";
  string endBlockText="0x1C";
  string eolText="0x0D";
  string ackText="0x06";
  string nakText="0x15";
    MllpListener listener=null;
}
}
