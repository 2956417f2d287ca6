/*
 * Implements the server side of one TDS client connection. Incoming bytes are buffered, split into
 * SMP frames and TDS messages, and driven through a state machine that runs pre-login, the TLS
 * handshake, login and then request handling. Requests are dispatched by packet type to SQL batch,
 * RPC, transaction and attention handlers, which write results through handler objects and a
 * shared request sink. Outgoing data flows through TransmitBuffered or SendPacket into
 * SendTdsPacket, which frames it, applies the SMP send window when MARS is on, and passes it to
 * ProcessResponse for buffering and socket writes. Start or Initialize must run before any data
 * arrives, and any reported error ends the connection.
 */
using System;
using System.IO;
using System.Net.Sockets;
namespace App.Buffering
{
  internal sealed class TdsConnection:TdsConnectionBase
  {
    /// <summary>
    /// Stores the host only when options also implements ITdsHost; otherwise host stays null.
    /// Whether a socket is present decides if ProcessResponse writes to it or only notifies the
    /// host. State starts at 0, which HandleMessage does not accept, so Start or Initialize must
    /// run first. Outgoing packet numbering starts at 1.
    /// </summary>
    public TdsConnection(ServerOptions options, Socket socket, string name):base(options, socket, name, name)
    {
      if(options is ITdsHost)
        host=(ITdsHost)options;
      
      this.hasSocket = (socket != null);
      state=0; inputBuffer=new PacketBuffer(); tlsHandler=null; packetBuffer=new PacketBuffer(); packetId=1; preparedStatement=null; marsEnabled=false; smpSession=null;
    }
    /// <summary>
    /// Begins a plain connection at state 1, so the first message must be the pre-login packet,
    /// with MARS off until the client asks for it.
    /// </summary>
    public bool Start(int level)
    {
      bool b = Initialize(level, 1, false);
      return b;
    }
    /// <summary>
    /// Builds a fresh session with the default TDS version and a 4096-byte packet size that login
    /// may later change. When a host is present, the session's program name, server version,
    /// encryption, options and variables are copied from it. Also creates the statement cache,
    /// fragment assembler, request sink, cursor table and response buffer that later handlers rely
    /// on. initialState chooses where the message state machine starts; Start passes 1, meaning
    /// pre-login. Always returns true.
    /// </summary>
    public bool Initialize(int level, int initialState, bool mars)
    {
      traceLevel=level;
      
      state=initialState;
      
      session=new SessionContext();
      session.TdsVersion=TdsPacketFactory.DefaultTdsVersion;
      session.PacketSize=4096;
      if(host!=null)
      {
        ConnectionInfo info=host.GetConnectionInfo();
        session.ProgramName=info.Name;
        session.ServerVersion=info.Version;
        session.Encryption=info.Encryption;
        session.Options=host.GetOptions();
        session.Variables=host.GetVariables();
      }
      session.StartTime=DateTime.Now;
      session.Properties=new ConnectionProperties();
      
      statementCache=new StatementCache(session);
      
      fragments=new FragmentAssembler();
      
      requestSink=new RequestSink(this);
      
      marsEnabled=mars;
      cursors=new CursorTable();
      
      responseBuffer=new PacketBuffer();
      return true;
    }

    /// <summary>
    /// Closes the prepared statement, input buffer, TLS handler, statement cache and cursor table.
    /// A failure in one close is ignored so the others still run. Each field is nulled, so a second
    /// call does nothing.
    /// </summary>
    public void ReleaseResources()
    {
      if(preparedStatement!=null)
      {
        try
        {
          preparedStatement.Close();
        }
        catch(Exception)
        {
        }
        preparedStatement=null;
      }
      if(inputBuffer!=null)
      {
        try
        {
          inputBuffer.Close();
        }
        catch(IOException)
        {
        }
        inputBuffer=null;
      }
      if(tlsHandler!=null)
      {
        try
        {
          tlsHandler.Close();
        }
        catch(Exception)
        {
        }
        tlsHandler=null;
      }
      if(statementCache!=null)
      {
        try
        {
          statementCache.Close();
        }
        catch(Exception)
        {
        }
        statementCache=null;
      }
      if(cursors!=null)
      {
        try
        {
          cursors.Close();
        }
        catch(Exception)
        {
        }
        cursors=null;
      }
    }

    public void SetSpid(short value)
    {
      spid=value;
      session.Variables.Set("@@SPID", (object)value);
    }
    public override void OnWarning(int code, string text)
    {
      host.NotifyWarning(getConn(), code, text);
    }
    /// <summary>
    /// Notifies the host, then forces everything waiting in responseBuffer out by calling
    /// ProcessResponse with no new data and flush set. Because quiet is true, a send failure is
    /// neither traced nor turned into a disconnect.
    /// </summary>
    public override void SendResponse()
    {
      host.NotifyFlush(getConn());
      byte[] d = responseBuffer.ToArray();
      ProcessResponse(null, 0, 0, true, true);
    }
    /// <summary>
    /// Entry point for incoming bytes, both raw socket data and the decrypted data HandleMessage
    /// feeds back. The bytes are appended to inputBuffer and consumed in a loop until the buffer is
    /// empty or more bytes are needed. syncRoot is static, so all connections share one lock. C#
    /// lock is reentrant, so the nested call made from HandleMessage in state 4 does not deadlock.
    /// </summary>
    public override void OnReceive(byte[] d, bool fromTls)
    {
      lock(syncRoot)
      {
        host.NotifyReceived(getConn(), d);
        AppendInput(d, false);
        while(HasPendingInput())
        {
          // While the TLS handshake is finishing, the received chunk itself becomes one message
          // and the input buffer is cleared, because these bytes go straight to the TLS handler
          // rather than through TDS framing.
          if(state==4)
          {
            TdsMessage message=new TdsMessage();
            message.Data=d;
            AppendInput(null, true);
            HandleMessage(message);
          }
          else
          {
            RequestEnvelope request = ReadRequest();
            // Kind 1 is a handled SMP frame, 2 a complete TDS message and 4 an incomplete frame
            // that needs more bytes. Any other kind, including a kind left at 0 after a caught
            // parse error, falls through to the packet parsing error, which ends the connection.
            switch (request.Kind)
            {
            case 1:
              continue;
            case 2:
              HandleMessage(request.Message);
              continue;
            case 4:
              return;
            }
            
            Trace(1, 10000, "Packet parsing error", null, null);
            SendError(16, TdsErrors.InvalidPacket);
            return;
          }
        }
      }
    }
    /// <summary>
    /// Tells the host first, then closes TLS and releases resources, swallowing any exception so
    /// the disconnect always completes.
    /// </summary>
    public override void OnDisconnect(int code, string reason)
    {
      host.NotifyDisconnected(getConn(), code, reason);
      
      try
      {
        if(tlsHandler!=null)
          tlsHandler.Close();
      }
      catch(Exception)
      {
      }
      
      try
      {
        ReleaseResources();
      }
      catch(Exception)
      {
      }
    }
    internal SessionContext GetSessionContext()
    {
      return session;
    }
    /// <summary>
    /// Appends data to responseBuffer and sends the whole buffer only when flush is set or the
    /// buffer has reached 5242880 bytes, so small writes are batched until a flush. The buffer is
    /// copied and reset under its lock before sending, so writers can keep appending during the
    /// socket write. quiet suppresses tracing and disconnecting on hard send failures.
    /// </summary>
    internal void ProcessResponse(byte[] d, int offset, int count, bool quiet, bool flush)
    {
      Trace(3, 0, "TDS Response: ", null, d);
      
      if(d!=null && count>0)
        lock(responseBuffer) responseBuffer.Write(d, offset, count);
      
      if(responseBuffer.GetLength()>=5242880)
        flush=true;
      
      if(flush)
      {
        lock(responseBuffer)
        {
          d=responseBuffer.ToArray();
          responseBuffer.Reset();
        }
        try
        {
          if(d!=null && d.Length>0)
          {
            if(hasSocket)
            {
              SendToSocket(d);
            }
            // The host is notified of every flushed block, even when no socket is attached.
            host.NotifySent(getConn(), d);
          }
        }
        catch(ConnectionException exp)
        {
          // For codes 10035 and 135 the send counts as partial: GetSentCount gives the number of
          // bytes already sent, and the remaining tail is written back into responseBuffer for the
          // next flush. For example, if 1000 bytes were flushed and 600 sent, bytes 600 through
          // 999 are kept. Any other code disconnects unless quiet is set.
          int r=exp.GetCode();
          if(r==10035 || r==135)
          {
            int p=GetSentCount();
            lock(responseBuffer) responseBuffer.Write(d, p, d.Length-p);
          }
          else
          {
            if(quiet==false)
            {
              Trace(1, 10000, ConnectionException.GetMessage(exp), null, null);
              try
              {
                Disconnect();
              }
              catch(Exception)
              {
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Sends one complete message as a single packet with status 3, the whole array as payload and
    /// no holding, which also flushes the response buffer.
    /// </summary>
    internal void SendPacket(short id, short type, byte[] data)
    {
      SendTdsPacket(id, type, data, -1, 3, false);
    }
    /// <summary>
    /// Cuts a result stream into packets. Data is appended to packetBuffer and sent in payloads of
    /// PacketSize minus 8 bytes, each with the caller's status. With the default size of 4096 the
    /// limit is 4088, so 10000 bytes with status 3 go out as 4088, 4088 and a final 1824. Without
    /// status 3, a remainder below the limit stays buffered for the next call. Returns true as soon
    /// as SendTdsPacket reports that the SMP window held a packet, leaving the rest in
    /// packetBuffer.
    /// </summary>
    internal bool TransmitBuffered(short type, byte[] d, int status, bool hold)
    {
      int max=(int)session.PacketSize-8;
      
      try
      {
        if(d!=null && d.Length>0)
          packetBuffer.Write(d);
      }
      catch(IOException exp)
      {
        Trace(1, 10000, ConnectionException.GetMessage(exp), null, null);
      }
      
      while(true)
      {
        int length=(int)packetBuffer.GetLength();
        
        if(length>=max)
        {
          byte[] c=packetBuffer.ToArray();
          // packetId is a short that counts from 1 to 255 and wraps back to 1, so each outgoing
          // packet of a response gets the next id.
          short id=packetId++;
          bool sent = SendTdsPacket(id, type, c, max, status, hold);
          
          if(packetId==256)
            packetId=1;
          
          // Only the first max bytes were sent; the rest of the copy is written back so the next
          // pass works on the remainder.
          packetBuffer.Reset();
          packetBuffer.Write(c, max, c.Length-max);
          if(sent)
          {
            return true;
          }
        }
        else
        {
          if(status==3)
          {
            byte[] c=packetBuffer.ToArray();
            short id=packetId++;
            bool sent=SendTdsPacket(id, type, c, c.Length, 3, hold);
            
            if(packetId==256)
              packetId=1;
            
            packetBuffer.Reset();
            if(sent)
              return true;
          }
          break;
        }
      }
      
      return false;
    }
    internal ISchemaSource GetStatement(string name)
    {
      ISchemaSource b=statementCache.GetSource(name);
      return b;
    }
    /// <summary>
    /// Finds the database a statement should run in: first the database part of the statement's
    /// target object, then the session's current database. A statement with no target object is
    /// treated as optional and may get null. It throws DatabaseRequired only when neither source
    /// yields a database and optional is false. A target that fails to parse is traced and falls
    /// back to the session database.
    /// </summary>
    internal string ResolveSqlName(SqlCommandText command, bool optional)
    {
      string s=null;
      
      if(command!=null)
      {
        SqlNode node=command.GetRoot();
        if(node!=null)
        {
          if(node.ObjectName!=null && node.ObjectName.Length>0)
          {
            try
            {
              RequestContext2 target=SqlCommandText.ParseTarget(node.ObjectName);
              s=target.Database;
            }
            catch(Exception exp)
            {
              Trace(1, 10001, ConnectionException.GetMessage(exp), null, null);
            }
          }
          else
          {
            optional=true;
          }
        }
      }
      
      if(s!=null && s.Length>0)
      {
        return s;
      }
      else
      {
        if(session.Database!=null)
        {
          return session.Database;
        }
        else
        {
          if(optional)
          {
            return null;
          }
          
          throw new TdsException(16, TdsErrors.DatabaseRequired);
        }
      }
    }
    
    private ITdsHost host;
    
    /// <summary>
    /// Message state: 1 pre-login, 2 TLS hello, 3 TLS key exchange, 4 waiting for application data,
    /// 5 login, 6 requests. Any other value makes HandleMessage report an invalid state.
    /// </summary>
    private int state;
    /// <summary>
    /// Received bytes not yet consumed as SMP frames or TDS messages; ReadRequest cuts consumed
    /// bytes off the front.
    /// </summary>
    private PacketBuffer inputBuffer;
    private TlsHandler tlsHandler;
    private SessionContext session;
    private StatementCache statementCache;
    private IRequestSink requestSink;
    /// <summary>
    /// Outgoing payload that TransmitBuffered has not yet cut into full packets.
    /// </summary>
    private PacketBuffer packetBuffer;
    /// <summary>
    /// Id for the next outgoing packet; HandleMessage resets it to the id of each incoming request.
    /// </summary>
    private short packetId;
    /// <summary>
    /// The single prepared statement of this connection; preparing or executing new SQL replaces
    /// it.
    /// </summary>
    private PreparedStatement preparedStatement;
    private bool marsEnabled;
    /// <summary>
    /// MARS session state, created by a SYN or by the first DATA frame and dropped by FIN; it stays
    /// null while MARS is unused.
    /// </summary>
    private SmpSession smpSession;
    private short spid;
    private int traceLevel;
    private TransactionManager transaction;
    private FragmentAssembler fragments;
    private CursorTable cursors;
    /// <summary>
    /// Framed packets waiting for ProcessResponse to write them to the socket.
    /// </summary>
    private PacketBuffer responseBuffer;
    private bool hasSocket;
    /// <summary>
    /// Static, so one lock object is shared by every connection instance.
    /// </summary>
    private static object syncRoot = new object();
    /// <summary>
    /// Builds a TDS packet from the first length bytes of d, where -1 means all of them. Status 3
    /// is written into the header as 1 and every other status as 0, together with this connection's
    /// spid and the given id. Without an SMP session the packet goes straight to ProcessResponse.
    /// Data is flushed only when bit 2 of status is set, so 3 flushes and 1 leaves it buffered.
    /// Returns true only when the packet was held back as PendingData.
    /// </summary>
    private bool SendTdsPacket(short id, short type, byte[] d, int length, int status, bool hold)
    {
      bool b=false;
      
      if(d==null)
        return b;
      
      short c=0;
      if(status==3)
        c=1;
      if(length==-1)
        length=d.Length;
      byte[] a;
      a=TdsPacketFactory.CreatePacket(type, c, this.spid, id, d, length);
      
      // Three cases follow from the SMP window. If the sent sequence exactly equals the window and
      // hold is false, the raw packet is queued for FlushSmpQueue. If the window is full and hold
      // is true, it becomes PendingData, status switches to 2 to flush what is buffered, and true
      // tells the caller to stop. Otherwise it is wrapped as a DATA frame with the next sequence
      // number, so SentSeq 3 with SendWindow 5 sends frame 4.
      if(marsEnabled && smpSession!=null)
      {
        if(smpSession.SentSeq==smpSession.SendWindow && !hold)
        {
          smpSession.Queue.Add(a);
          a=new byte[0];
        }
        else if(smpSession.SentSeq>=smpSession.SendWindow && hold)
        {
          b=true;
          status = 2;
          smpSession.PendingData = new byte[a.Length];
          Clock.Copy(a, 0, smpSession.PendingData, 0, a.Length);
          a=new byte[0];
        }
        else
        {
          a=SmpCodec.Encode((byte)SmpCodec.DataFlag, (short)smpSession.Sid, (int)smpSession.SentSeq+1, (int)smpSession.ReceiveWindow, a, a.Length);
          smpSession.SentSeq++;
        }
      }
      
      ProcessResponse(a, 0, a.Length, false, ((status&2)>0));
      
      return b;
    }
    
    /// <summary>
    /// Runs one complete message through the connection state machine, advancing state only when
    /// the step for the current state succeeds. Each failure goes through SendError, which also
    /// disconnects, so a failed step never leaves the connection in a later state.
    /// </summary>
    private void HandleMessage(TdsMessage s)
    {
      TdsException exp;
      
      if(s==null) {
        return;
      }
      
      if(s.Header==null)
      {
        SendError(16, TdsErrors.InvalidPacket);
        return;
      }
      
      // Responses start numbering from the incoming packet's id, and each message gets a fresh
      // RequestInfo.
      packetId=s.Header.PacketId;
      session.Request=new RequestInfo();
      switch(state)
      {
      case 1:
        Trace(2, 0, "Connection: PreLogin", null, null);
        try
        {
          HandlePreLogin(s);
          state=2;
        }
        catch(TdsException exp0)
        {
          exp=exp0;
          SendError(exp.GetCode(), ConnectionException.GetMessage(exp));
        }
        return;
      case 2:
        Trace(2, 0, "Connection: TLS Negotiation Hello", null, null);
        // TLS needs a server certificate from the host; without one the connection is closed with
        // an error.
        ServerCertificate certificate=host.GetCertificate();
        
        if(certificate==null)
        {
          SendError(19, "The ssl-cert is required.");
          return;
        }
        tlsHandler=new TlsHandler(this);
        tlsHandler.SetCertificate(certificate);
        try
        {
          tlsHandler.Process(s.Data);
          state=3;
        }
        catch(ConnectionException exp1)
        {
          SendError(exp1.GetCode(), ConnectionException.GetMessage(exp1));
        }
        return;
      case 3:
        Trace(2, 0, "Connection: TLS Key Exchange", null, null);
        if(tlsHandler == null)
          SendError(16, TdsErrors.TlsNotInitialized);
        else
        {
          try
          {
            tlsHandler.Process(s.Data);
            state=4;
          }
          catch(ConnectionException exp2)
          {
            SendError(exp2.GetCode(), ConnectionException.GetMessage(exp2));
          }
        }
        return;
      case 4:
        Trace(2, 0, "Connection: Application Data", null, null);
        if (tlsHandler == null)
          SendError(16, TdsErrors.TlsNotInitialized);
        else
        {
          try
          {
            tlsHandler.Process(s.Data);
          }
          catch(ConnectionException exp4)
          {
            SendError(exp4.GetCode(), ConnectionException.GetMessage(exp4));
          }
          // After this handshake step, any decrypted application data is treated as the login
          // packet. State moves to 5 and the plaintext is fed back through OnReceive, so it is
          // parsed and handled as a normal message. No plaintext means the handshake is reported
          // as failed.
          byte[] v = tlsHandler.ReadApplicationData();
          if(v!=null)
          {
            state=5;
            OnReceive(v, true);
          }
          else
          {
            SendError(16, TdsErrors.TlsHandshakeFailed);
          }
        }
        return;
      case 5:
        Trace(2, 0, "Connection: Login", null, null);
        try
        {
          HandleLogin(s);
          state=6;
        }
        catch(TdsException exp3)
        {
          exp=exp3;
          SendError(exp.GetCode(), ConnectionException.GetMessage(exp));
        }
        return;
      case 6:
        // A message that is not end-of-message, or any message while earlier fragments are
        // pending, goes to the assembler. Only the end-of-message part triggers assembly, and the
        // combined message is then dispatched below. Until then the method returns without a
        // reply.
        if(!s.IsEndOfMessage() || fragments.HasPending())
        {
          fragments.Add(s);
          Trace(3, 20000, "Fragment: ", null, s.Data);
          bool complete=false;
          if(s.IsEndOfMessage())
          {
            try
            {
              s=fragments.Assemble();
              complete=true;
            }
            catch(TdsException exp5)
            {
              exp=exp5;
              SendError(exp.GetCode(), TdsErrors.FragmentError + ConnectionException.GetMessage(exp));
            }
          }
          
          if(complete == false)
          {
            return;
          }
        }
        try
        {
          // Dispatches by TDS packet type: 1 SQL batch, 3 RPC, 14 transaction request, 6
          // attention; any other type is rejected.
          if(s.Header.Type==1)
            HandleSqlBatch(s);
          else if(s.Header.Type==3)
            HandleRpc(s);
          else if(s.Header.Type==14)
            HandleTransaction(s);
          else if(s.Header.Type==6)
            HandleAttention();
          else
            SendError(16, TdsErrors.UnsupportedType(""+s.Header.Type));
        }
        catch(TdsException exp7)
        {
          exp=exp7;
          SendError(exp.GetCode(), ConnectionException.GetMessage(exp));
        }
        return;
      }
      
      SendError(16, TdsErrors.InvalidState(s.Header.Type));
    }
    /// <summary>
    /// Accepts only packet type 18. MARS is enabled exactly when the client's pre-login Mars option
    /// is 1. That decision is echoed in the reply along with the server version and encryption
    /// setting, sent as a type 4 packet with id 1.
    /// </summary>
    private void HandlePreLogin(TdsMessage s)
    {
      TdsPacketReader m;
      
      if(s.Header.Type!=18)
      {
        throw new TdsException(16, TdsErrors.UnexpectedType(18, s.Header.Type));
      }
      
      m=new TdsPacketReader(s.Data);
      session.PreLogin=TdsPacketFactory.ReadPreLogin(m);
      
      marsEnabled=(session.PreLogin.Mars==1);
      PacketWriter t=new PacketWriter();
      TdsPacketFactory.WritePreLogin(t, session.ServerVersion, session.Encryption, marsEnabled);
      SendPacket((short)1, (short)4, t.ToArray());
    }
    /// <summary>
    /// Accepts only packet type 16 and passes the credentials to the host. Builds one reply stream
    /// holding environment changes for database, collation and language, an informational message,
    /// the login acknowledgement, an optional packet size change and a final DONE token.
    /// </summary>
    private void HandleLogin(TdsMessage s)
    {
      TdsPacketReader m;
      LoginRecord d;
      PacketWriter t;
      
      if (s.Header.Type != 16)
      {
        throw new TdsException(16, TdsErrors.UnexpectedType(16, s.Header.Type));
      }
      
      m=new TdsPacketReader(s.Data);
      d = TdsPacketFactory.ReadLogin(m);
      
      host.OnLogin(d.UserName, d.Password);
      Trace(2, 0, LoginFormatter.Format(d.UserName), null, null);
      
      // The session keeps the lower of the server's and client's TDS versions: an older client
      // version lowers it and a newer one leaves it unchanged.
      if(d.TdsVersion<session.TdsVersion)
      {
        session.TdsVersion=d.TdsVersion;
      }
      t=new PacketWriter();
      // The old database is read before ChangeDatabase so that the environment change reports both
      // the old and the new name.
      String n=session.Database;
      if(d.Database!=null)
      {
        ChangeDatabase(d.Database);
      }
      TdsPacketFactory.WriteEnvChange(t, 1, n, session.Database);
      String l=session.Language;
      session.Collation=Collation.FromValue(38735446068L);
      session.Properties.Set("COLLATIONNAME", session.Collation.GetName());
      session.Language="us_english";
      TdsPacketFactory.WriteEnvChangeBinary(t, 7, null, session.Collation.ToBytes());
      TdsPacketFactory.WriteEnvChange(t, 2, l, session.Language);
      TdsPacketFactory.WriteInfo(t, session.TdsVersion, 5703, 1, 0, "Changed language setting to "+session.Language, session.ServerName, null, 1);
      TdsPacketFactory.WriteLoginAck(t, session.TdsVersion, 1, session.ProgramName, session.ServerVersion);
      // Only sizes from 512 to 32767 are accepted; any other request keeps the current size with
      // no notice. For example, a client asking for 8192 while the session has 4096 gets an
      // environment change from 4096 to 8192, and TransmitBuffered then cuts payloads at 8184
      // bytes.
      if(d.PacketSize>=512 && d.PacketSize<=32767)
      {
        long j=session.PacketSize;
        if(j!=d.PacketSize)
        {
          session.PacketSize=d.PacketSize;
          TdsPacketFactory.WriteEnvChange(t, 4, ""+j, ""+session.PacketSize);
        }
      }
      
      TdsPacketFactory.WriteDone(t, session.TdsVersion, (short)0, (short)0, 0L);
      SendPacket((short)1, (short)4, t.ToArray());
    }
    /// <summary>
    /// Splits the batch text into statements and runs each, in order, through ExecuteStatement with
    /// a handler chosen by CreateHandler. A split failure is traced and rethrown as a TdsException
    /// with code 16; HandleMessage then reports it, which ends the connection.
    /// </summary>
    private void HandleSqlBatch(TdsMessage s)
    {
      string sqlStr=null;
      TdsPacketReader m = new TdsPacketReader(s.Data);
      SqlBatch d = TdsPacketFactory.ReadSqlBatch(m);
      sqlStr=d.Text;
      
      Trace(2, 0, "SQL Batch: {0}", new string [] { sqlStr }, null);
      
      SqlCommandText[] b=null;
      try
      {
        b=SqlCommandText.SplitBatch(sqlStr);
      }
      catch(Exception exp)
      {
        Trace(1, 10001, ConnectionException.GetMessage(exp), null, null);
        throw new TdsException(16, ConnectionException.GetMessage(exp));
      }
      int c = 0;
      for (int i = 0; i < b.Length; ++i)
        {
          c += ExecuteStatement(requestSink, b[i]);
        }
    }
    /// <summary>
    /// Decodes an RPC request, turning any decode failure into a TdsException with code 10001. At
    /// trace level 2 or above it logs the procedure name or id and every parameter, printing null
    /// values as &lt;NULL&gt;. Known procedure ids go to the prepare, execute, cursor and
    /// executesql helpers. Any other request is parsed from its procedure name and run by an
    /// RpcHandler.
    /// </summary>
    private void HandleRpc(TdsMessage s)
    {
      CommandHandler2 b=null;
      TdsPacketReader m = new TdsPacketReader(s.Data);
      RpcRequest d = null;
      
      try
      {
        d = TdsPacketFactory.ReadRpc(m, session.TdsVersion);
      }
      catch(Exception exp)
      {
        throw new TdsException(10001, ConnectionException.GetMessage(exp));
      }
      
      if(traceLevel >= 2)
        {
          if(d.ProcedureName!=null)
          {
            Trace(2, 6, "RPCBatch: {0}", new string [] { d.ProcedureName }, null);
          }
          else
          {
            Trace(2, 6, "RPCBatch: {0}", new string [] { ""+d.ProcedureId }, null);
          }
          if(d.Parameters!=null)
          {
            RpcParameter[] g=d.Parameters;
            for (int h = 0; h < g.Length; ++h)
            {
              RpcParameter parameter = g[h];  
                Trace(2, 6, "Parameter: {0} - {1}", new string [] { parameter.Name, parameter.Value==null?"<NULL>":parameter.Value.ToString()}, null);
            }
          }
        }
      string e;
      string f;
      switch(d.ProcedureId)
      {
      // Ids 11 and 13 read parameters 1 and 2 as strings, and parameter 2 is the SQL text. A
      // missing parameter or a non-string value becomes a TdsException with code 16.
      case 11:
        e=null;
        f=null;
        try
        {
          e=(string)d.Parameters[1].Value;
          f=(string)d.Parameters[2].Value;
        }
        catch(Exception exp)
        {
          throw new TdsException(16, ConnectionException.GetMessage(exp));
        }
        Prepare(requestSink, e, f);
        break;
      case 15:
        
        try
          {
            Unprepare(requestSink);
          }
          catch(Exception exp)
          {
            throw new TdsException(16, ConnectionException.GetMessage(exp));
          }
        break;
      case 13:
        e=null;
        f=null;
        try
        {
          e=(string)d.Parameters[1].Value;
          f=(string)d.Parameters[2].Value;
        }
        catch(Exception exp)
        {
          throw new TdsException(16, ConnectionException.GetMessage(exp));
        }
        PrepareExecute(requestSink, e, f);
        break;
      // Id 12 reruns the current prepared statement with the option taken from the request.
      case 12:
        bool option = d.GetOption();
        Execute(requestSink, option);
        break;
      case 1:
        CursorOperation(requestSink, d.Parameters);
        break;
      case 2:
        CursorOpen(requestSink, d.Parameters);
        break;
      case 9:
        CursorClose(requestSink, d.Parameters);
        break;
      case 10:
        ExecuteSql(requestSink, d.Parameters);
        break;
      default:
        SqlCommandText command=null;
        try
        {
          command=SqlCommandText.FromProcedure(d.ProcedureName);
        }
        catch(Exception exp)
        {
          throw new TdsException(16, ConnectionException.GetMessage(exp));
        }
        b=new RpcHandler(session);
        b.Execute(requestSink, command, d.Parameters);
        
        break;
      }
    }
    /// <summary>
    /// Replaces the connection's prepared statement. The old one is closed, with failures ignored.
    /// The SQL text is then parsed, its database resolved by ResolveSqlName (which throws when none
    /// is found), the schema source fetched from the cache, and a new PreparedStatement prepared.
    /// Null SQL text is rejected as unsupported. Every failure surfaces as a TdsException with code
    /// 16.
    /// </summary>
    private void Prepare(IRequestSink s, string t, string d)
    {
      if (preparedStatement!=null)
      {
        try
        {
          preparedStatement.Close();
        }
        catch(Exception)
        {
        }
        preparedStatement=null;
      }
      
      if (d!=null)
      {
        SqlCommandText m=null;
        ISchemaSource c=null;
        try
        {
          m=SqlCommandText.Parse(d);
          c=statementCache.GetSource(ResolveSqlName(m, false));
        }
        catch(Exception exp1)
        {
          throw new TdsException(16, ConnectionException.GetMessage(exp1));
        }
        
        try
        {
          preparedStatement=new PreparedStatement(session, c);
          preparedStatement.Prepare(s, m, null);
        }
        catch(Exception exp0)
        {
          throw new TdsException(16, ConnectionException.GetMessage(exp0));
        }
      }
      else
      {
        throw new TdsException(16, TdsErrors.UnsupportedStatement("<NULL>"));
      }
    }
    /// <summary>
    /// Unprepares and closes the current statement, ignoring failures, and always clears the field
    /// afterwards; with no prepared statement the request is rejected.
    /// </summary>
    private void Unprepare(IRequestSink s)
    {
      if(preparedStatement != null)
      {
        try
        {
          preparedStatement.Unprepare(s);
          preparedStatement.Close();
        }
        catch(Exception)
        {
        }
        preparedStatement=null;
      }
      else
      {
        throw new TdsException(16, TdsErrors.NoPreparedStatement("sp_unprepare"));
      }
    }
    /// <summary>
    /// Works like Prepare, except that the new statement is executed at once rather than only
    /// prepared, and it stays stored for later execute requests.
    /// </summary>
    private void PrepareExecute(IRequestSink s, string t, string d)
    {
      if(preparedStatement != null)
      {
        try
        {
          preparedStatement.Close();
        }
        catch(Exception)
        {
        }
      }
      
      if(d!=null)
      {
        SqlCommandText m=null;
        ISchemaSource c=null;
        try
        {
          m=SqlCommandText.Parse(d);
          c=statementCache.GetSource(ResolveSqlName(m, false));
        }
        catch(Exception exp1)
        {
          throw new TdsException(16, ConnectionException.GetMessage(exp1));
        }
        
        try
        {
          preparedStatement=new PreparedStatement(session, c);
          preparedStatement.Execute(s, m, null);
        }
        catch(Exception exp0)
        {
          throw new TdsException(16, ConnectionException.GetMessage(exp0));
        }
      }
      else
      {
        throw new TdsException(16, TdsErrors.UnsupportedStatement("<NULL>"));
      }
    }
    private void ExecuteSql(IRequestSink s, RpcParameter[] r)
    {
      string g=null;
      string p=null;
      
      try
      {
        p=(string)r[0].Value;
        g=(string)r[1].Value;
        
        string[] names=ParseParameterNames(g);
        RpcParameter[] parameters = new RpcParameter[r.Length - 2];
        int u = 0; while (u < parameters.Length)  { parameters[u] = new RpcParameter(); parameters[u].Name = names[u]; parameters[u].Value = r[u + 2].Value; u++; };
        if(p!=null)
        {
          SqlCommandText m=null;
          ISchemaSource c=null;
          
          m=SqlCommandText.Parse(p);
          c=statementCache.GetSource(ResolveSqlName(m, false));
          
          preparedStatement=new PreparedStatement(session, c);
          preparedStatement.Execute(s, m, parameters);
        }
        else
        {
          throw new TdsException(16, TdsErrors.UnsupportedStatement("<NULL>"));
        }
      }
      catch(Exception exp)
      {
        throw new TdsException(16, ConnectionException.GetMessage(exp));
      }
    }
    /// <summary>
    /// Runs the stored prepared statement's own command again after setting its mode from c; with
    /// no prepared statement the request is rejected.
    /// </summary>
    private void Execute(IRequestSink s, bool c)
    {
      SqlCommandText m;
      if(preparedStatement != null)
      {
        try
        {
          m=preparedStatement.GetCommand();
          preparedStatement.SetMode(c);
          
          preparedStatement.Execute(s, m, null);
        }
        catch(Exception exp)
        {
          throw new TdsException(16, ConnectionException.GetMessage(exp));
        }
      }
      else
      {
        throw new TdsException(16, TdsErrors.NoPreparedStatement("sp_exec"));
      }
    }
    /// <summary>
    /// Opens a cursor built from the RPC parameters and registers it in the cursor table, where
    /// CursorOperation and CursorClose look it up by id.
    /// </summary>
    private void CursorOpen(IRequestSink s, RpcParameter[] q)
    {
      CursorHandle cursor = new CursorHandle(s, q);
      cursor.Open();
      cursors.Add(cursor);
    }
    /// <summary>
    /// The first parameter holds the cursor id as an int. More than one parameter or a null id is
    /// rejected, and an id not found in the table raises an error.
    /// </summary>
    private void CursorClose(IRequestSink s, RpcParameter[] q)
    {
      if (!(q.Length <= 1 && q[0].Value != null))
        throw new TdsException(16, "CursorClose invalid");
      int id = (int)q[0].Value;
      CursorHandle cursor = cursors.Find(id);
      if (cursor != null)
        cursor.Close();
      else
        throw new TdsException(16, "Unable to find cursor.");
    }
    /// <summary>
    /// Needs at least one parameter whose value is a non-null int cursor id; the whole parameter
    /// array is then passed to the matching cursor.
    /// </summary>
    private void CursorOperation(IRequestSink s, RpcParameter[] q)
    {
      if (!(q.Length != 0 && q[0].Value != null))
        throw new TdsException(16, "Cursor operation invalid");
      int id = (int)q[0].Value;
      CursorHandle cursor = cursors.Find(id);
      if (cursor != null)
        cursor.Execute(q);
      else
        throw new TdsException(16, "Unable to find cursor.");
    }
    /// <summary>
    /// Handles transaction manager requests. Type 5 begins a transaction and is allowed only when
    /// none is active. Types 7 and 8 commit or roll back, but only when the request's id matches
    /// the active transaction; the field is then cleared so another can begin. Any other type is
    /// invalid.
    /// </summary>
    private void HandleTransaction(TdsMessage s)
    {
      TdsPacketReader m = new TdsPacketReader(s.Data);
      TransactionRequest d = TdsPacketFactory.ReadTransactionRequest(m, session.TdsVersion);
      
      switch(d.Type)
      {
      case 5:
        if(transaction!=null)
          throw new TdsException(16, TdsErrors.TransactionActive());
        
        transaction=new TransactionManager(requestSink);
        transaction.Begin();
        break;
      case 7:
        if(transaction!=null && transaction.GetId()==d.Transaction.Id)
          {
            transaction.Commit();
            transaction=null;
          }
        else
          {
            throw new TdsException(16, TdsErrors.UnknownTransaction(d.Transaction.Id));
          }
        break;
      case 8:
        if(transaction!=null && transaction.GetId()==d.Transaction.Id)
          {
            transaction.Rollback();
            transaction=null;
          }
        else
          {
            throw new TdsException(16, TdsErrors.UnknownTransaction(d.Transaction.Id));
          }
        break;
      default:
        throw new TdsException(16, TdsErrors.InvalidTransactionRequest);
      }
    }
    /// <summary>
    /// Cancels the current request. With an SMP session it drops the pending task and any queued
    /// outgoing packets. It then discards partial output in packetBuffer and sends a DONE token
    /// with the shown status values as a type 4 packet.
    /// </summary>
    private void HandleAttention()
    {
      PacketWriter s;
      if(smpSession!=null)
      {
        if(requestSink.GetPendingTask()!=null)
          requestSink.SetPendingTask(null);
        if(smpSession.Queue.Count() != 0)
          smpSession.Queue = new ObjectList();
      }
      packetBuffer.Reset();
      s = new PacketWriter();
      TdsPacketFactory.WriteDone(s, session.TdsVersion, (short)32, (short)253, 0L);
      SendPacket((short)1, (short)4, s.ToArray());
      s.Close();
    }
    /// <summary>
    /// Parses an SMP frame from the start of the buffer. Fewer than 16 bytes gives null. A header
    /// announcing a payload longer than the bytes buffered also gives null, meaning wait for more
    /// input: a Length of 100 with 60 bytes buffered returns null.
    /// </summary>
    private SmpPacket ParseSmpPacket(byte[] d)
    {
      SmpPacket m=null;
      if(d.Length>=16)
      {
        SmpPacket s;
        s=SmpCodec.ParseHeader(d);
        if(s.HasPayload())
        {
          if(d.Length<s.Length)
          {
            return null;
          }
          SmpCodec.ReadPayload(s, d);
        }
        m=s;
      }
      return m;
    }
    /// <summary>
    /// Takes the next unit from inputBuffer and cuts the consumed bytes off its front: 16 for an
    /// SMP header plus the TDS message length. A 16-byte header carrying a 200-byte message removes
    /// 216 bytes and keeps the rest for the next loop pass in OnReceive.
    /// </summary>
    private RequestEnvelope ReadRequest()
    {
      RequestEnvelope r=new RequestEnvelope();
      
      r.Kind=0;
      byte[] b=null;
      byte[] c;
      int consumed=0;
      byte[] a;
      byte[] d;
      byte[] e;
      // SMP framing is checked only once requests begin at state 6, and only when pre-login
      // enabled MARS.
      if(marsEnabled && state==6)
      {
        b=inputBuffer.ToArray();
        if(SmpCodec.IsSmp(b))
        {
          r.Kind=1;
          try
          {
            r.SmpPacket=ParseSmpPacket(b);
            if(r.SmpPacket!=null)
            {
              if(traceLevel>=2)
              {
                Trace(3, 0, "SMP Request Raw: ", null, r.SmpPacket.Raw);
                Trace(2, 0, "SMP Request: {0}", new string [] { ""+r.SmpPacket.Flags }, null);
              }
              HandleSmpPacket(r.SmpPacket);
            }
            else
            {
              Trace(2, 0, "TDS Request Raw(Fragment): ", null, b);
              r.Kind=4;
              return r;
            }
          }
          catch(Exception exp)
          {
            SendError(1, ConnectionException.GetMessage(exp));
          }
        }
      }
      
      c=null;
      consumed=0;
      // A parsed SMP frame always consumes its 16-byte header; only a DATA frame supplies a
      // payload to parse as TDS.
      if(r.Kind==1 && r.SmpPacket!=null)
      {
        consumed+=16;
        if((r.SmpPacket.Flags & SmpCodec.DataFlag)>0)
        {
          c=r.SmpPacket.Payload;
        }
      }
      
      if(b==null)
      {
        b=inputBuffer.ToArray();
      }
      
      // A TDS message is parsed only when no SMP frame was found or the frame carried data. Eight
      // bytes or fewer are treated as a fragment that needs more input.
      if(r.Kind==0 || (r.Kind==1 && c!=null))
      {
        a=c==null?b:c;
        if(a.Length>8)
        {
          try
          {
            r.Message=TdsPacketFactory.ParseMessage(a);
            if(r.Message!=null)
            {
              r.Kind=2;
              if(traceLevel>=2)
              {
                Trace(3, 0, "TDS Request Raw: ", null, a);
                Trace(2, 0, "TDS Request: {0} ", new string [] { ""+r.Message.Header.Length }, null);
              }
            }
            else
            {
              Trace(2, 0, "TDS Request Raw(Fragment): ", null, a);
              r.Kind=4;
            }
          }
          catch(TdsException exp)
          {
            SendError(exp.GetCode(), ConnectionException.GetMessage(exp));
          }
        }
        else
        {
          Trace(2, 0, "TDS Request Raw(Fragment): ", null, a);
          r.Kind=4;
        }
      }
      
      if(r.Kind==2 && r.Message!=null)
      {
        consumed+=r.Message.Header.Length;
      }
      
      if(consumed>0)
      {
        d=new byte[consumed];
        e=new byte[b.Length-consumed];
        Clock.Copy(b, 0, d, 0, consumed);
        Clock.Copy(b, consumed, e, 0, b.Length-consumed);
        AppendInput(e, true);
      }
      return r;
    }
    /// <summary>
    /// Updates MARS session state from one SMP frame. SYN starts a new session. A DATA frame with
    /// no prior SYN starts one too, seeding SentSeq from the frame's sequence number and
    /// ReceiveWindow from its window. An ACK with no session is an error, and FIN drops the
    /// session.
    /// </summary>
    private void HandleSmpPacket(SmpPacket s)
    {
      if((s.Flags & SmpCodec.SynFlag)>0)
      {
        smpSession=new SmpSession();
        smpSession.Reset();
        smpSession.Sid = s.Sid;
      }
      else if(((s.Flags & SmpCodec.DataFlag)>0 || (s.Flags & SmpCodec.AckFlag)>0))
      {
        if(smpSession==null)
        {
          if((s.Flags & SmpCodec.DataFlag)>0)
          {
            smpSession=new SmpSession();
            smpSession.Reset();
            smpSession.Sid=s.Sid;
            smpSession.SentSeq=s.SeqNum-1;
            smpSession.ReceiveWindow=s.Window;
          }
          else
          {
            Trace(1, 0, "The SYN SMP packet is missed ", null, null);
            throw new SmpException(2, SmpErrors.MissingSyn);
          }
        }
        
        // Each DATA frame raises ReceiveWindow by one. LastReceivedSeq advances only for the frame
        // directly after the last one, so out-of-order frames leave it unchanged.
        if((s.Flags & SmpCodec.DataFlag)>0)
        {
          smpSession.ReceiveWindow++;
          if(s.SeqNum==smpSession.LastReceivedSeq + 1)
            smpSession.LastReceivedSeq=s.SeqNum;
        }
        
        // SendWindow only grows; a smaller window from the peer is ignored.
        if(s.Window>smpSession.SendWindow)
          smpSession.SendWindow=s.Window;
        // If a task was suspended by a full window, the held PendingData is sent first with the
        // next sequence number and the task then resumes. A TdsException from the task clears it
        // before being rethrown. With no pending task, queued packets are flushed instead.
        if(requestSink.HasPendingTask())
        {
          if(smpSession.PendingData!=null)
          {
            byte[] d=smpSession.PendingData;
            smpSession.SentSeq++;
            d=SmpCodec.Encode((byte)SmpCodec.DataFlag, (short)smpSession.Sid, (int)smpSession.SentSeq, (int)smpSession.ReceiveWindow, d, d.Length);
            ProcessResponse(d, 0, d.Length, false, false);
            smpSession.PendingData=null;
          }
          
          PendingTask u=requestSink.GetPendingTask();
          try
          {
            u.Resume(requestSink);
          }
          catch(TdsException exp)
          {
            requestSink.SetPendingTask(null);
            throw exp;
          }
        }
        else
        {
          FlushSmpQueue();
        }
      }
      else if((s.Flags & SmpCodec.FinFlag)>0)
      {
        smpSession=null;
      }
    }
    /// <summary>
    /// Sends queued packets from the front while SentSeq is below SendWindow, wrapping each as a
    /// DATA frame with the next sequence number. It flushes once and then removes the sent packets
    /// from the queue. For example, SentSeq 4, SendWindow 6 and three queued packets send frames 5
    /// and 6 and leave one queued.
    /// </summary>
    private void FlushSmpQueue()
    {
      if(smpSession.Queue.Count() > 0)
      {
        long j=smpSession.Queue.Count();
        int sent=0;
        int index=0;
        for(; index<j; index++)
        {
          if(smpSession.SentSeq >= smpSession.SendWindow)
          {
            break;
          }
          object o = smpSession.Queue.Get(index);
          smpSession.SentSeq++;
          
          byte[] a=(byte[])o;
          
          a=SmpCodec.Encode((byte)SmpCodec.DataFlag, (short)smpSession.Sid, (int)smpSession.SentSeq, (int)smpSession.ReceiveWindow, a, a.Length);
          ProcessResponse(a, 0, a.Length, false, false);
          sent++;
        }
        ProcessResponse(null, 0, 0, false, true);
        for(index=0; index<sent; index++)
        {
          smpSession.Queue.RemoveAt(0);
        }
      }
    }
    private bool HasPendingInput()
    {
      bool s = inputBuffer.GetLength()>0;
      return s;
    }
    /// <summary>
    /// With reset the buffer is cleared first, so passing the remaining bytes replaces the contents
    /// and passing null just empties it. A write failure is reported, which disconnects.
    /// </summary>
    private void AppendInput(byte[] d, bool reset)
    {
      if(reset)
      {
        inputBuffer.Reset();
      }
      try
      {
        if(d!=null)
          inputBuffer.Write(d);
      }
      catch(IOException exp)
      {
        SendError(16, ConnectionException.GetMessage(exp));
      }
    }
    /// <summary>
    /// Every reported error ends the connection: the error token is sent as a type 4 packet and
    /// then the connection is disconnected, with failures in either step ignored. Tracing is
    /// skipped when there is no host, because Trace calls it.
    /// </summary>
    private void SendError(int code, string d)
    {
      PacketWriter r;
      
      int t=0;
      byte m=1;
      
      if(host!=null)
        Trace(1, code, d, null, null);
      
      try
      {
        r=new PacketWriter();
        TdsPacketFactory.WriteError(r, session.TdsVersion, t, m, (byte)code, d, session.ServerName, (string)null, 1);
        SendPacket((short)1, (short)4, r.ToArray());
      }
      catch(Exception)
      {
      }
      
      try
      {
        Disconnect();
      }
      catch(Exception)
      {
      }
    }
    /// <summary>
    /// Passes a message to the host only when level is at or below the configured trace level;
    /// calls here use 1 for errors, 2 for protocol flow and 3 for raw bytes.
    /// </summary>
    private void Trace(int level, int code, string text, string[] args, byte[] data)
    {
      if(traceLevel>=level)
        host.Trace(level, getConn(), code, text, args, data);
    }
    /// <summary>
    /// The statement cache lookup only surfaces problems in the trace; the session switches to the
    /// new name even when the lookup fails.
    /// </summary>
    private void ChangeDatabase(string b)
    {
      try
      {
        statementCache.GetSource(b);
      }
      catch(Exception exp)
      {
        Trace(1, 10000, ConnectionException.GetMessage(exp), null, null);
      }
      session.Database=b;
    }
    private bool IsSystemTable(RequestContext2 s)
    {
      
      bool v;
      if(s!=null && s.Matches(null, null, SystemTableHandler.TableName))
      {
        v=true;
      }
      else
      {
        v=false;
      }
      
      return v;
    }
    /// <summary>
    /// A null target counts as empty, as does one that matches an empty table name.
    /// </summary>
    private bool IsEmptyTarget(RequestContext2 s)
    {
      bool v;
      if(s==null || s.Matches(null, null, ""))
      {
        v=true;
      }
      else
      {
        v=false;
      }
      
      return v;
    }
    /// <summary>
    /// Each statement counts as 1; the handler writes its results through the sink.
    /// </summary>
    private int ExecuteStatement(IRequestSink s, SqlCommandText u)
    {
      CommandHandler2 y=this.CreateHandler(u);
      
      y.Execute(s, u, null);
      int r=1;
      return r;
    }
    /// <summary>
    /// Chooses a handler from the statement's root node. A constant SELECT, SET and DECLARE use
    /// ScalarHandler. A SELECT on the system table uses SystemTableHandler, one with no target
    /// EmptyHandler, and any other QueryHandler. EXEC uses ProcedureHandler, and other statements
    /// are rejected with their text in the message.
    /// </summary>
    private CommandHandler2 CreateHandler(SqlCommandText m)
    {
      CommandHandler2 y;
      SqlNode n=m.GetRoot();
      if(n is SelectNode)
      {
        SelectNode v = (SelectNode)n;
        if(v.IsConstant)
        {
          y=new ScalarHandler(session);
        }
        else
        {
          RequestContext2 r=null;
          try
          {
            r=SqlCommandText.ParseTarget(v.ObjectName);
          }
          catch(Exception exp)
          {
            throw new TdsException(16, ConnectionException.GetMessage(exp));
          }
          if(IsSystemTable(r))
          {
            y=new SystemTableHandler(session);
          }
          else if(IsEmptyTarget(r))
          {
            y=new EmptyHandler();
          }
          else
          {
            try
            {
              y=new QueryHandler();
            }
            catch(Exception exp)
            {
              throw new TdsException(16, ConnectionException.GetMessage(exp));
            }
          }
        }
      }
      else if(n is SetNode )
      {
        y=new ScalarHandler(session);
      }
      else if (n is DeclareNode ) {
        y=new ScalarHandler(session);
      }
      else if(n is ExecNode )
      {
        y=new ProcedureHandler(session);
      }
      else
      {
        throw new TdsException(16, TdsErrors.UnsupportedStatement(m.GetText()));
      }
      return y;
    }
    private static string[] ParseParameterNames(string s)
    {
      string[] r;
      if(s==null || s.Length==0)
      {
        r=null;
      }
      else
      {
        r=ValueHelper.Split(s, ",");
        
        int i=0;
        while(i<r.Length)
        {
          
          int pos = r[i].IndexOf(" ");
          if(pos > 0)
          {
            r[i]=r[i].Substring(0, pos);
            if(r[i].StartsWith("@"))
            {
              r[i]=r[i].Substring(1);
            }
          }
          i++;
        }
      }
      return r;
    }
  }
}
