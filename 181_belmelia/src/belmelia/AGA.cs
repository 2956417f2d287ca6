/*
 * Runs one data connection for an AGv controller as a small integer state machine. It is driven
 * from two sides: callbacks from the Apz base (SK on connect, Sz on disconnect, Sx with incoming
 * bytes, Kg), and a non-background worker thread that n(bool) starts and that loops in Run.
 * Callers queue work with ly (bytes to send), w (a stream to send) or e() (receive into the stream
 * set with D), and a queued request starts only once SK reports a successful connect. With ModeZ
 * on, data passes through an Idz compressor. Progress, completion codes and log lines go to the
 * controller, and n() tears everything down.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;


namespace belmelia{  
internal sealed class AGA:Apz {
    /// <summary>
    /// Set to null by n(). Every forwarding method checks it, so after teardown reports and log
    /// lines are dropped and Run's loop condition fails.
    /// </summary>
    private AGv controller = null;
    /// <summary>
    /// Bytes queued by ly. Run sends them once in state 5 and then clears them.
    /// </summary>
    private byte[] pendingData = null;
    private AFz sendStream = null;
    private AFz receiveStream = null;
    private bool passiveMode = true;
    private bool modeZEnabled = false;
    private int modeZLevel = 7;
    private Idz compressor = null;
    private Thread workerThread = null;
    /// <summary>
    /// 0 is idle and 1 is started. c() counts 2 and 3 as connected. 4 and 6 are a send or receive
    /// asked for before connect, and 5 and 7 are the same after connect. 8 is closing. SK, ly, e()
    /// and Kg move between these.
    /// </summary>
    private int state = 0;
    /// <summary>
    /// Run starts this at restartOffset. When sending it counts the bytes read from sendStream
    /// before compression; when receiving it counts the bytes left after compressor.r.
    /// </summary>
    private long transferredBytes = 0;
    /// <summary>
    /// Run reads this at start and resets it to 0 on exit, so it applies to one transfer only.
    /// </summary>
    private long restartOffset = 0;
    /// <summary>
    /// Shared by the send and receive paths. A nonzero value after a receive write makes Sx close
    /// the stream and report.
    /// </summary>
    private int errorCode = 0;
    private string errorMessage = "";

    public AGA(AGv owner,object context):base(context){
        controller = owner;
        Vp(false);
        ex(Adv.efw);
        eq(65536);
        A(100,1);
        ehh.fTg(true);
    }

    /// <summary>
    /// Enabling builds a fresh Idz and scales the level from 0..9 onto 0..6: the default 7 gives
    /// (int)(7/9.0*6.0) = (int)4.67 = 4, and 9 gives 6. Disabling calls c() on the compressor and
    /// drops it.
    /// </summary>
    public void F(bool enabled){
        modeZEnabled=enabled;
        if (enabled){
            compressor=new Idz();
            compressor.r((int)(modeZLevel/9.0*6.0));
            Vp(false);
            ex(Adv.efw);
            return;
        }
        if (compressor!=null){
            compressor.c();
            compressor=null;
        }
    }

    public int t(){
        int result=modeZLevel;
        return result;
    }

    /// <summary>
    /// Takes effect at once when ModeZ is on; otherwise the level is only stored for the next
    /// F(true), which scales it the same way.
    /// </summary>
    public void e(int level){
        modeZLevel=level;
        if (compressor!=null){
            compressor.r((int)(modeZLevel/9.0*6.0));
        }
    }

    public long L(){
        long result=restartOffset;
        return result;
    }

    public void s(long offset){
        restartOffset=offset;
    }

    /// <summary>
    /// Must run before any transfer: it sets state 1 and starts Run. Passive mode calls Hz(true),
    /// which n() later reverses with Hz(false); active mode calls t(true,false) instead. If setup
    /// throws dWA, the thread is dropped unstarted and the error is rethrown.
    /// </summary>
    public void n(bool passive){
        passiveMode=passive;
        state=1;
        try{
            workerThread=new Thread(this.Run);
            workerThread.IsBackground=false;
            if (passiveMode){
                Kf(false);
                this.Hz(true);
            } else {
                Kf(false);
                t(true,false);
            }
            workerThread.Start();
        } catch(dWA e){
            workerThread=null;
            throw e;
        }
    }

    /// <summary>
    /// When already connected (state 3) the data is ready to send at once (5). Otherwise it waits
    /// in 4 until SK moves it to 5.
    /// </summary>
    public override void ly(byte[] data){
        pendingData=data;
        state=state!=3?4:5;
    }

    /// <summary>
    /// Same pattern for receiving: state 3 becomes 7 and receiving starts now. Any other state
    /// becomes 6, and SK starts receiving on connect.
    /// </summary>
    public void e(){
        state=state!=3?6:7;
        if (state==7){
            StartReceiving();
        }
    }

    /// <summary>
    /// Repeat calls do nothing because of the controller null check. Failures while closing the
    /// streams are swallowed, and the references are cleared even then. State 8 ends Run's loop.
    /// </summary>
    public void n(){
        if(controller!=null){
            this.LogDebug("Destroying the DI immediately. Closing input and output stream.");
            if (base.F()){
                this.Hz(false);
                this.LogDebug("Destroying the DI immediately. Stop listening for DI.");
            }
            controller=null;
            state=8;
            KC(false);
            if (sendStream!=null){
                try {
                    try {
                        sendStream.ffC();
                    } catch(Exception){
                    }
                } finally {
                    sendStream=null;
                }
            }
            if (receiveStream!=null){
                try {
                    try {
                        receiveStream.ffC();
                    } catch(Exception){
                    }
                } finally {
                    receiveStream=null;
                }
            }
        }
    }

    public bool b(){
        bool result=state==0;
        return result;
    }

    public bool c(){
        bool result=state==3||state==2;
        return result;
    }

    public bool D(){
        bool result=state==5;
        return result;
    }

    public void w(AFz stream){
        sendStream=stream;
    }

    public void D(AFz stream){
        receiveStream=stream;
    }

    /// <summary>
    /// On a null error this takes egi and calls IMp.t and IMp.r on it. Run holds the same egi lock
    /// for its whole loop.
    /// </summary>
    public override void Kd(dWA error){
        base.Kd(error);
        if (error==null){
          lock(egi){
            IMp.t(egi);
            IMp.r(egi,1);
          }
        }
    }

    public override void lg(Exception error){
        if (error!=null&&controller!=null){
            controller.lg(error);
        }
    }

    protected internal override bool ffB(){
        bool result=!this.xK();
        return result;
    }

    /// <summary>
    /// Picks the address to record. If the socket's address matches controller.PY(), differs from
    /// controller.xl(), and controller.HA() is true, controller.xl() is used instead of the
    /// socket's own address.
    /// </summary>
    protected internal override bool zC(Socket socket){
        this.LogDebug("Begin registerSocket");
        string address=IMp.G(socket);
        if (address.Equals(controller.PY())&&!address.Equals(controller.xl())&&controller.HA()){
            this.lz(controller.xl());
        }else{
            this.lz(address);
        }
        this.eK(IMp.h(socket)); 
        this.e(false);
        ea(socket);
        t(true,false);
        this.LogDebug("End registerSocket");
        bool result=true;
        return result;
    }

    /// <summary>
    /// Leaves states 4 and 6 alone so a queued send or receive request is not lost. Any other state
    /// becomes 2.
    /// </summary>
    protected internal override void Kg(object value){
        if (state!=4&&state!=6){
            state=2;
        }
    }

    /// <summary>
    /// Code 0 promotes pending requests: 6 goes to 7 and receiving starts here, 4 goes to 5 for Run
    /// to send, and anything else goes to 3. A nonzero code moves to 8, which ends Run's loop.
    /// </summary>
    public override void SK(int code,string message){
        if (code==0){
            if (state==6){
                state=7;
            }else if (state==4){
                state=5;
            }else{
                state=3;
            }
            this.LogVerbose("DI connected.");
            if (state==7){
                StartReceiving();
            }
            lock(egi){
                IMp.t(egi);
            }
        }else{
            this.LogVerbose("DI failed to connect. "+message);
            state=8;
        }
    }

    /// <summary>
    /// Ends an active receive by closing receiveStream and reporting direction 0 with the stored
    /// error. This happens before n(), which clears the controller that A reports through.
    /// </summary>
    public override void Sz(int code,string message){
        if (compressor!=null){
            compressor.c();
            compressor=null;
        }
        if (state==7){
            try {
                if (receiveStream!=null){
                    receiveStream.ffC();
                }
            } catch(IOException){
                this.N(305,"Filed to close receiving file stream.");
            }
            receiveStream=null;
            A(0,errorCode,errorMessage);
        }
        state=8;
        this.LogVerbose("DI disconnected.");
        n();
        lock(egi){
            IMp.t(egi);
        }
    }

    /// <summary>
    /// Does nothing unless receiving (state 7). With ModeZ on, each chunk is passed through
    /// compressor.r. The chunk is then counted, written, and reported with the running total.
    /// </summary>
    public override void Sx(byte[] data,bool last){
        if (state==7){
            if (compressor!=null){
                data = compressor.r(data,0,data.Length);  
            }
            transferredBytes += data.Length;
            try{  
                receiveStream.UU(data,0,data.Length);
                j(0,transferredBytes,data);
            } catch(IOException e){
                string detail=$"Can't write to LocalFile: {dWA.F(e)}";
                errorCode=206;
                errorMessage="Error on receiving data: "+detail;
                this.N(errorCode,errorMessage);
            } finally {
                // Only an error ends the transfer here; a clean chunk leaves the stream open for
                // the next one. Reporting comes before n() because n() nulls the controller.
                if (errorCode!=0){
                    try{
                        receiveStream.ffC();
                    } catch(IOException){
                        this.N(305,"Filed to close receiving file stream.");
                    }
                    receiveStream=null;
                    A(0,errorCode,errorMessage);
                    n();
                }
            }
        }
    }

    /// <summary>
    /// Code 10053 is only logged at Info level. Every other code goes to controller.F.
    /// </summary>
    public override void N(int code,string message){
        if (code==10053){
            LogInfo(message);
        }else{
            if (controller!=null){
                controller.F(this,code,message);
            }
        }
    }

    public override void lE(int code){
        base.lE(code);
        if (controller!=null){
            controller.A(this,code);
        }
    }

    public override void W(string message){
        if (controller!=null){
            controller.L(this,message);
        }
    }

    public override void aN(int level,string message,string category){
        if (controller!=null){
            controller.F(this,level,message,category);
        }
    }

    /// <summary>
    /// Direction 0 means receiving and 1 means sending, matching the o, j and A calls in
    /// StartReceiving, Sx and Run.
    /// </summary>
    public void o(int direction){
        if (controller!=null){
            controller.He(direction);
        }
    }

    public void j(int direction,long bytes,byte[] data){
        if (controller!=null){
            controller.V(direction,bytes,data);
        }
    }

    public void A(int direction,int code,string message){
        if (controller!=null){
            controller.D(direction,code,message);
        }
    }

    private void LogInfo(string message){
        aN(1,message,"Info");
    }

    private void LogVerbose(string message){
        aN(2,message,"Verb");
    }

    private void LogDebug(string message){
        aN(3,message,"Debug");
    }

    /// <summary>
    /// Called from e() or SK once state is 7. It reports direction 0 to the controller, then calls
    /// Kf(true); n(bool) had called Kf(false).
    /// </summary>
    private void StartReceiving(){
        this.LogVerbose("DI starting to receive data.");
        if (compressor!=null){
            this.LogDebug("DI ModeZ enabled for receiving file. ModeZLevel = "+t());
        }
        o(0);
        Kf(true);
    }

    /// <summary>
    /// Holds egi for the whole loop. On each pass, state 5 sends pendingData or streams sendStream,
    /// state 7 calls xU until receiving ends, and other states call xU. The loop continues until
    /// state is 8, the controller is gone, or controller.xK() is false.
    /// </summary>
    private void Run(){
      lock(egi){
        this.LogDebug("DI starting connection...");
        // A restart offset makes progress totals count from that position: with offset 1000, a
        // first 500-byte chunk reports 1500.
        if (restartOffset>0){
            transferredBytes=restartOffset;
        }
        do {
            switch (state){
            case 8:
                break;
            case 5:
                if (pendingData!=null){
                    try {
                        try {
                            this.LogVerbose("DI starting to send data. data is "+pendingData.Length+" bytes");
                            this.LogDebug("DI send data:\r\n"+IMF.De(pendingData));
                            if (compressor!=null){
                                this.LogDebug("DI ModeZ enabled for sending data. ModeZLevel = "+t());
                                byte[] bytes = compressor.F(pendingData,0,pendingData.Length);
                                h(bytes,0,bytes.Length,3);  
                            } else  {
                                h(pendingData,0,pendingData.Length,3);
                            }
                            this.LogDebug("DI finished sending data.");
                        } catch(Exception e){
                            errorCode=204;
                            errorMessage="Error on sending data: "+dWA.F(e);
                            this.N(errorCode,errorMessage);
                        }
                    } finally {
                        // Pending data is sent only once. n() then tears down, which nulls the
                        // controller and so ends the loop.
                        pendingData=null;
                        n();
                    }
                }else if (sendStream!=null){
                    errorCode=0;
                    errorMessage="";
                    try {
                        // Chunk size comes from WZ(), falling back to 65536 when WZ() returns 0.
                        byte[] bytes = new byte[WZ()==0?65536:WZ()];
                        int offset = 0;
                        o(1);
                        this.LogVerbose("DI starting to send file.");
                        if (compressor!=null){
                            this.LogDebug("DI ModeZ enabled for sending file. ModeZLevel = "+t());
                        }
                        // Stops when n() has cleared sendStream, when a read returns 0 or less, or
                        // when xK() turns false.
                        while (sendStream!=null&&(offset=sendStream.Ua(bytes,0,bytes.Length))>0&&this.xK()){
                            if (compressor!=null){
                                byte[] compressed = compressor.F(bytes,0,offset); 
                                h(compressed,0,compressed.Length,3);
                            } else {
                                h(bytes,0,offset,3);
                            }
                            // Counts the uncompressed bytes read, not the bytes written after
                            // compression.
                            transferredBytes += offset;
                            j(1,transferredBytes,Adv.efw);
                        }
                        // Data was still being read when the connection went away, so this is
                        // recorded as error 204 rather than success.
                        if (offset>0&&!this.xK()){
                            errorCode=204;
                            errorMessage="Error on sending data: connection closed before the file was sent.";
                        }
                    } catch(dWA e){
                        // Keeps an earlier code if one was set; otherwise takes the code and
                        // message from the exception.
                        if (errorCode==0){
                            errorCode=e.fIl();
                            errorMessage=e.fIK();
                        }
                    } catch(IOException e){
                        errorCode=303;
                        errorMessage="Could not read LocalFile: "+dWA.F(e);
                    } catch(Exception e){
                        errorCode=204;
                        errorMessage="Could not read LocalFile: "+dWA.F(e);
                    } finally {
                        // Every outcome closes the stream, reports direction 1 with the final code
                        // (0 on success), and calls n(), in that order because n() nulls the
                        // controller.
                        if (errorCode!=0){
                            this.N(errorCode,errorMessage);
                        }
                        this.LogVerbose("DI finished sending file."+(errorCode==0?"":"Error: "+errorMessage));
                        try {
                            if (sendStream!=null){
                                sendStream.ffC();
                            }
                        } catch(IOException){
                            this.N(305,"Failed to close sending file stream.");
                        }
                        sendStream=null;
                        A(1,errorCode,errorMessage);
                        n();
                    }

                }else  {
                    this.xU(); 
                }
                break;
            case 7:
                // Data arrives through Sx callbacks; this only keeps calling xU until the state
                // leaves 7.
                while (state==7){
                    this.xU();
                }
                break;
            default:
                this.xU();
                break;
            }
        } while (state!=8&&controller!=null&&controller.xK());
        // Ending with any state other than 8 is recorded as error 211. The code and message are
        // only stored here.
        if (state!=8){
            errorCode=211;
            errorMessage="PI disconnected";
        }
        this.LogVerbose("DI exit.");
        n();
        workerThread=null;
        // Resetting to 0 makes b() true again, and clearing the offset means the next n(bool)
        // starts from zero.
        state=0;
        restartOffset=0;
      }
    }
}
}
