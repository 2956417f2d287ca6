using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace ConnectionProperties {
  // Capsules the data integration mechanism, including controlling and
  // monitoring the sending and receiving DI processing.
  internal sealed class TransferSession: IDataChannel {
    // Data connection object
    private ITransferListener listener=null;

    // Data to be sent
    private byte[] sendData=null;

    // Local file stream for uploading
    private ByteStream sendStream=null;

    // Local file stream for downloading
    private ByteStream receiveStream=null;

    // Whether to close connection after finishing the data integration
    private bool closeWhenDone=true;

    // Enable or disable ModeZ
    private bool modeZEnabled=false;

    // Compression level of ModeZ
    private int modeZLevel=7;

    // Compresses and inflates data when ModeZ is enabled
    private InflateBuffer modeZBuffer=null;

    // Thread of this DI
    private Thread thread=null;

    // Status of DI
    //       0  A new created DI
    //       1  Started
    //       2  Connecting
    //       3  Connected
    //       4  Data to send, waiting for connection
    //       5  Connected and ready to send
    //       6  Receive requested, waiting for connection
    //       7  Receiving
    //       8  This DI needs to be destroyed
    private int status=0;

    // The start position for put and get operations
    private long position=0L;

    // The start position for socket only
    private long resumeOffset=0L;

    // Code of the error if any
    private int errorCode=0;

    // Description of the error if any
    private string errorDescription="";

    // Construct a DI using the parameters given
    public TransferSession(ITransferListener listener,object objectLocker) : base(objectLocker) {
      this.listener=listener;
      EnableZmodem(false);// no zmodem
      this.SetPendingData(EmptyBytes.Value);
      this.SetMaxBufferSize(65536);// max buffer size
      SetPollInterval(100,1);
      BlockingRuntime.SetEnabled(true);
    }

    // Set enable or disable ModeZ.
    // @param flag :TRUE means to enable ModeZ. Default is FALSE.
    public void SetModeZ(bool flag) {
      modeZEnabled=flag;
      if(flag) {
        modeZBuffer=new InflateBuffer();
        // The 0..9 level is scaled to 0..6 and truncated, e.g. the default 7 becomes 4 and 9
        // becomes 6.
        modeZBuffer.SetLevel((int)(modeZLevel/9d*6d));
        // ModeZ and Zmodem are kept mutually exclusive by switching Zmodem off here.
        EnableZmodem(false); // turn off
        this.SetPendingData(EmptyBytes.Value);
      } else {
        if(modeZBuffer!=null) {
          // The compressor is ended on disable so its state is not reused by a later transfer.
          modeZBuffer.End();
          modeZBuffer=null;
        }
      }
    }

    // Retrieves ModeZ level
    public int GetModeZLevel() {
      return modeZLevel;
    }

    // Sets ModeZ level
    public void SetModeZLevel(int modezLevel) {
      modeZLevel=modezLevel;
      // if ModeZ started, apply the new level
      if(modeZBuffer!=null) {
        // The new level only applies right away while a compressor exists; otherwise it is used at
        // the next SetModeZ(true).
        modeZBuffer.SetLevel((int)(modeZLevel/9d*6d));
      }
    }

    // Return the start position of receiving or sending socket only.
    public long GetResumeOffset() {
      return resumeOffset;
    }

    // Setting the start position of receiving or sending socket only.
    public void SetResumeOffset(long startOffset) {
      resumeOffset=startOffset;
    }

    // Start the data connection between client and server.
    // @param isClose:if TRUE, close the connection when finished. Otherwise,
    // keep the connections until explicitly close it.
    public void Start(bool isClose) {
      closeWhenDone=isClose;
      status=1;
      try {
        // The state machine runs on its own foreground thread, so it keeps the process alive until
        // it exits.
        thread=new Thread(new ThreadStart(DataStateMachine));
        thread.IsBackground=false;
        if(!closeWhenDone) {
          EnableReceive(false);
          SetListening(true);
        } else {
          EnableReceive(false);
          SetTransferMode(true,false);
        }
        thread.Start();
      }
      catch(EdiException ex) {
        // The thread reference is cleared so a failed start leaves no half-started thread behind.
        thread=null;
        throw ex;
      }
    }

    // Send data by Data Integration. This method called by other thread.
    // @param data: data to be sent.
    public override void SetSendData(byte[] data) {
      sendData=data;
      // If the connection is already up (3), sending is ready at once (5); otherwise it waits for
      // the connect (4).
      status=status!=3 ? 4 : 5;
    }

    // Instruct the DI to start receiving data.
    // This method called by other thread.
    public void RequestReceive() {
      // Same as sending: receive starts at once only when already connected, otherwise waits in
      // state 6.
      status=status!=3 ? 6 : 7;
      if(status==7) {
        START();
      }
    }

    // Close the current data connection with server and current IDT
    public void Destroy() {
      // Clearing the listener makes a second call a no-op, and all later reports and logs are
      // dropped.
      if(listener!=null) {
        LogDebug("Destroying the DI immediately. Closing input and output stream.");
        if(IsListening()) {
          SetListening(false);
          LogDebug("Destroying the DI immediately. Stop listening for DI.");
        }
        listener=null;
        status=8;
        SetActive(false);
        if(sendStream!=null) {
          try {
            // Close failures are ignored because the session is being torn down anyway.
            sendStream.Close();
          } catch(System.Exception) {
          }
          sendStream=null;
        }
        if(receiveStream!=null) {
          try {
            receiveStream.Close();
          } catch(System.Exception) {
          }
          receiveStream=null;
        }
      }
    }

    // return true if DI non set
    public bool IsIdle() {
      return status==0;
    }

    // return true if the DI is connecting or connected
    public bool IsBusy() {
      return status==3 || status==2;
    }

    // return true if the DI is ready to send
    public bool IsReadyToSend() {
      return status==5;
    }

    // for sending file
    public void SetSendFileStream(ByteStream aOut) {
      sendStream=aOut;
    }

    // for receiving file
    public void SetReceiveFileStream(ByteStream aInp) {
      receiveStream=aInp;
    }

    // Monitor called by the final thread
    public override void OnCompleted(EdiException ex) {
      base.OnCompleted(ex);
      if(ex==null) {
        lock(SyncRoot) {
          // Both notifications are sent only on success, waking waiters on the sync object.
          CollectionUtil.Notify(SyncRoot);
          CollectionUtil.Notify(SyncRoot,1);
        }
      }
    }

    // Monitor called by the connection object
    public override void ReportException(System.Exception e) {
      if(e!=null&&listener!=null) {
        listener.ReportException(e);
      }
    }

    // Connection Object Monitors

    // TCP Monitor methods
    protected internal override bool ShouldAbort() {
      return !IsConnected();
    }

    protected internal override bool RegisterSocket(Socket socket) {
      LogDebug("Begin registerSocket");
      string ip=CollectionUtil.GetRemoteAddress(socket);
      // The socket's address is used unless it equals the data host, differs from the control host
      // and a data host exists; in that case the control host name is kept.
      if(ip.Equals(listener.GetDataHost())==false||ip.Equals(listener.GetControlHost())||!listener.HasDataHost()) {
        SetRemoteHost(ip);
      } else {
        SetRemoteHost(listener.GetControlHost());
      }
      SetRemotePort(CollectionUtil.GetRemotePort(socket));
      SetPaused(false);

      // start the transfer
      AttachSocket(socket);
      SetTransferMode(true,false);
      LogDebug("End registerSocket");
      return true;
    }

    protected internal override void OnConnecting(object state) {
      if(status!=4&&status!=6) {
        status=2;
      }
    }

    // SSL Monitor methods

    // DI connected
    public override void OnConnectResult(int Reply,string ReplyLine) {
      // A zero reply means success; the pending state (6 or 4) decides whether to receive, send or
      // just stay connected.
      if(Reply==0) {
        if(status==6) {
          status=7;
        }
        else if(status==4) {
          status=5; // Prepared for file or data
        } else {
          status=3;
        }

        LogVerbose("DI connected.");

        // Receiving starts only after the status is updated, so incoming data is accepted in
        // OnDataReceived.
        if(status==7) {
          START();
        }

        lock(SyncRoot) { CollectionUtil.Notify(SyncRoot); }
      } else {
        LogVerbose("DI failed to connect. "+ReplyLine);
        status=8;
      }
    }

    // DI disconnected
    public override void OnDisconnected(int Reply,string ReplyLine) {
      // The inflater is released first so no later data is decompressed after disconnect.
      if(modeZBuffer!=null) {
        modeZBuffer.End();
        modeZBuffer=null;
      }
      // Only an active receive is finished here; the receive file is closed and completion
      // reported with any saved error.
      if(status==7) {
        try {
          if(receiveStream!=null) {
            receiveStream.Close();
          }
        } catch(IOException) {
          ReportError(305,"Filed to close receiving file stream.");
        }
        receiveStream=null;
        NotifyComplete(0,errorCode,errorDescription);
      }
      status=8;

      LogVerbose("DI disconnected.");
      Destroy();

      lock(SyncRoot) { CollectionUtil.Notify(SyncRoot); }
    }

    // data coming in
    public override void OnDataReceived(byte[] data,bool EOF) {
      string descr;
      if(status==7) {
        // if ModeZ enabled, inflates the data
        if(modeZBuffer!=null) {
          // Inflated length can differ from the wire length, so position counts decompressed
          // bytes.
          data=modeZBuffer.Inflate(data,0,data.Length);
        }
        position+=data.Length;
        try {
          receiveStream.Write(data,0,data.Length);
          ReportFileProgress(0,position,data);
        } catch(IOException ioe) {
          descr="Can't write to LocalFile: "+EdiException.GetMessage(ioe);
          errorCode=206;
          errorDescription="Error on receiving data: "+descr;
          ReportError(errorCode,errorDescription);
        } finally {
          // Any error ends the receive: file closed, completion reported and the session
          // destroyed.
          if(errorCode!=0) {
            try {
              receiveStream.Close();
            } catch(IOException) {
              ReportError(305,"Filed to close receiving file stream.");
            }
            receiveStream=null;
            NotifyComplete(0,errorCode,errorDescription);
            Destroy();
          }
        }
      }
    }

    // In case of exception happened / clean up
    public override void ReportError(int Code,string Descr) {
      // A connection abort is logged as info only and never reaches the listener as an error.
      if(Code==10053) { // WSAECONNABORTED
        LogInfo(Descr);
        return;
      }
      if(listener!=null) {
        listener.ReportError(this,Code,Descr);
      }
    }

    public override void ReportProgress(int count) {
      base.ReportProgress(count);
      if(listener!=null) {
        listener.ReportProgress(this,count);
      }
    }

    public override void ReportStatus(string message) {
      if(listener!=null) {
        listener.ReportStatus(this,message);
      }
    }
    public override void Log(int Type,string message,string Type2) {
      if(listener!=null) {
        listener.Log(this,Type,message,Type2);
      }
    }
    public void NotifyFileTransfer(int Type) {
      if(listener!=null) {
        listener.NotifyFileTransfer(Type);
      }
    }

    public void ReportFileProgress(int Type,long Size,byte[] data) {
      if(listener!=null) {
        listener.ReportFileProgress(Type,Size,data);
      }
    }

    public void NotifyComplete(int Type,int Code,string Descr) {
      if(listener!=null) {
        listener.NotifyComplete(Type,Code,Descr);
      }
    }
    private void LogInfo(string message) {
      Log(1,message,"Info");
    }
    private void LogVerbose(string message) {
      Log(2,message,"Verb");
    }
    private void LogDebug(string message) {
      Log(3,message,"Debug");
    }

    // ------------------------------------------------
    // Utility methods
    // ------------------------------------------------
    // Starts the transfer process
    private void START() {
      LogVerbose("DI starting to receive data.");
      if(modeZBuffer!=null) {
        LogDebug("DI ModeZ enabled for receiving file. ModeZLevel = "+GetModeZLevel());
      }
      NotifyFileTransfer(0);
      EnableReceive(true);
    }

    // DI state machine
    private void DataStateMachine() { lock(SyncRoot) {
        Exception e;
        byte[] temp;
        int data_read;
        LogDebug("DI starting connection...");
        // A positive resume offset seeds the progress position, so reported sizes include the
        // skipped part.
        if(resumeOffset>0) {
          position=resumeOffset;
        }
        while(true) {
          switch(status) {
          case 5: // Sending data or Sending file (PUT)
            if(sendData!=null) { // Sending data
              try {
                LogVerbose("DI starting to send data. data is "+sendData.Length+" bytes");
                LogDebug("DI send data:\r\n"+StringUtil.ToDisplayString(sendData));
                if(modeZBuffer!=null) {
                  LogDebug("DI ModeZ enabled for sending data. ModeZLevel = "+GetModeZLevel());
                  temp=modeZBuffer.Deflate(sendData,0,sendData.Length);
                  SendBytes(temp,0,temp.Length,3);
                } else {
                  SendBytes(sendData,0,sendData.Length,3);
                }
                LogDebug("DI finished sending data.");
              } catch(Exception e_) {
                e=e_;
                errorCode=204;
                errorDescription="Error on sending data: "+EdiException.GetMessage(e);
                ReportError(errorCode,errorDescription);
              } finally {
                // The send buffer is always cleared and the session destroyed, whether sending
                // failed or not.
                sendData=null;
                Destroy();
              }
            }
            // Sending file
            else {
              if(sendStream!=null) {
                errorCode=0;
                errorDescription="";
                try {
                  // A zero buffer size falls back to 64 KiB.
                  temp=new byte[GetBufferSize()==0 ? 65536 : GetBufferSize()];
                  data_read=0;
                  NotifyFileTransfer(1);
                  LogVerbose("DI starting to send file.");
                  if(modeZBuffer!=null) {
                    LogDebug("DI ModeZ enabled for sending file. ModeZLevel = "+GetModeZLevel());
                  }
                  // The loop stops at end of file, when the stream is cleared by Destroy, or when
                  // the connection drops.
                  while(sendStream!=null && (data_read=sendStream.Read(temp,0,temp.Length)) > 0) {
                    if(!IsConnected()) {
                      errorCode=204;
                      errorDescription="Connection closed before the file was sent.";
                      break;
                    }
                    if(modeZBuffer!=null) {
                      // The deflated output is kept apart from temp, so the next read always uses
                      // the full buffer size.
                      byte[] packed=modeZBuffer.Deflate(temp,0,data_read);
                      SendBytes(packed,0,packed.Length,3);
                    } else {
                      SendBytes(temp,0,data_read,3);
                    }
                    // Progress counts uncompressed bytes read from the file, not bytes sent.
                    position+=data_read;
                    ReportFileProgress(1,position,EmptyBytes.Value);
                  }
                } catch(EdiException Iaq) {
                  // An error already recorded is kept rather than replaced by the exception's
                  // code.
                  if(errorCode==0) {
                    errorCode=Iaq.GetCode();
                    errorDescription=Iaq.GetDescription();
                  }
                } catch(IOException ioe) {
                  errorCode=303;
                  errorDescription="Could not read LocalFile: "+EdiException.GetMessage(ioe);
                } catch(System.Exception e_) {
                  e=e_;
                  errorCode=204;
                  errorDescription="Could not read LocalFile: "+EdiException.GetMessage(e);
                } finally {
                  if(errorCode!=0) {
                    ReportError(errorCode,errorDescription);
                  }
                  LogVerbose("DI finished sending file."+(errorCode==0 ? "" : "Error: "+errorDescription));
                  try {
                    if(sendStream!=null) {
                      sendStream.Close();
                    }
                  } catch(IOException) {
                    ReportError(305,"Failed to close sending file stream.");
                  }
                  sendStream=null;
                  NotifyComplete(1,errorCode,errorDescription);
                  Destroy();
                }
              }
              else {
                // A ready state without data or file just polls until something is set.
                WaitInterval();
              }
            }
            break;

          case 8:
            break;
          // Receiving data
          case 7:
            // Receiving is driven by the data callbacks; this thread only waits until the status
            // changes.
            while(status==7) {
              WaitInterval();
            }
            break;
          default:
            WaitInterval();
            break;
          }
          if(status==8||listener==null||!listener.IsConnected()) {
            break;
          }
        }

        // Leaving for any reason other than state 8 means the control connection was lost.
        if(status!=8) {
          errorCode=211;
          errorDescription="PI disconnected";
        }
        LogVerbose("DI exit.");
        Destroy();
        thread=null;
        // Resetting to 0 with no resume offset makes the session idle and reusable.
        status=0;
        resumeOffset=0L;
      }
    }
  }
}
