/*
 * Wraps two transports behind the shared Ksv surface: KsN drives a Gl socket client, and KsO
 * drives an NWC SSH client that can add a second NWz security layer through its nested SslHandler.
 * Callers set a transport up through setters such as TX, TB, Ta, Tl and TY, then call actions such
 * as ac, aF and aV. They send with TN or ld and receive bytes through callbacks that feed either a
 * KsG stream or a Kdt writer. Receive and host-key failures are kept in lastError for ai to return
 * instead of being thrown. The remaining classes hold packet fields tagged by a fixed type code,
 * map sort IDs or locale IDs to encodings, and look up collations by numeric ID.
 */
using System;
namespace ruo240C {
  ///<summary>TCP client wrapper.
  ///</summary>
  internal sealed class KsN: Gd, Ksv {
    ///<summary>Creates a new TCP client.
    ///</summary>
    public KsN(string host, int port) {
      // The Gl client is given this object as its event sink, so its callbacks (sl, w, sY, Q, sg,
      // sV, sP) land in the methods below.
      this.client = new Gl(((Gd)(this)));
      this.client.z("MaxLineLength=65536");
      this.client.z("InBufferSize=0x40000");
      // IPv6 is chosen only when the host text contains a colon; for example "::1" enables it,
      // while "localhost" or a null host disables it.
      bool check=host==null||!(host.IndexOf(":")>-1);
      if(!(check)) {
        this.client.z("UseIPv6=true");
      }
      else {
        this.client.z("UseIPv6=false");
      }
      this.client.z("SSLIncludeCertChain=1");
      // Security starts off, and only a later TK(true) turns it on.
      this.client.Q(false);
      this.client.L(host);
      this.client.E(port);
      this.client.f("NONE");
      this.bufferSize=(40960);
      mode=(0);
      // The label keeps this default until TR supplies an identifier.
      connectionLabel="ClientPort";
    }
    ///<summary>Sets the transport object.
    ///@param transport The Transport object.
    ///</summary>
    public void S(Gd transport) {
      this.transport=transport;
    }
    ///<summary>Sets up the connection with a configuration string.
    ///@param config A string containing connection properites.
    ///</summary>
    public string TX(string config) {
      // Passes the whole string to the client unchanged and returns whatever the client reports
      // for it.
      string result=this.client.z(config);
      return result;
    }
    ///<summary>Enables secure connections.
    ///@param enabled
    ///</summary>
    public void TK(bool enabled) {
      this.client.Q(enabled);
    }
    ///<summary>Sets the read timeout.
    ///@param readTo Timeout in milliseconds (0 for no timeout).
    ///</summary>
    public void Tw(int readTo) {
      // A zero value skips the call entirely, so the client keeps whatever read timeout it already
      // had rather than being set to zero.
      bool check=0!=readTo;
      if(check) {
        this.client.a(readTo);
      }
    }
    ///<summary>Sets up SOCKS connections.
    ///</summary>
    public void Pa(int type,string host,string user,string password) {
      this.client.j(type,host,user,password);
    }
    ///<summary>Sets the SSL server certificate.
    ///</summary>
    public void Tl(string certificate) {
      // The raw value is kept so that the certificate callback w can compare against it later
      // through RR.Q.
      serverCertificate=certificate;
      bool loaded=false;
      string encoded=null;
      // When UK.U accepts the value, it is first handed to client.t; a failure there is logged at
      // level 4 and rethrown wrapped, so the later steps never run.
      bool check=!UK.U(certificate);
      if(!(check)) {
        try {
          this.client.t(certificate);
          loaded=true;
        }catch (Exception ex) {
          check=log!=null;
          if(check) {
            log.R(4,OE.dh.Pi(connectionId).PB("SSLServerCert File"),UK.Io(ex));
          }
          throw new Exception("Set SSL server certificate failed: "+ex);
        }
      }
      {
        // The value is always converted with UK.PR, even after a successful client.t, because the
        // PEM check and the CA setting below both work on the converted text.
        encoded=UK.PR(certificate,false);
      }
      check=!UK.Eq(encoded);
      if(check) {
        int begin=encoded.IndexOf("-----BEGIN");
        check=-1!=begin;
        if(check) {
          // The search for the trailer starts five characters past the header, so a text that
          // contains "-----BEGIN" but no later "-----END" is rejected before anything is given to
          // the client.
          int end=encoded.IndexOf("-----END",begin+5);
          check=!(-1!=end);
          if(check) {
            throw new Exception("Invalid certificate, could not find trailer after -----BEGIN");
          }
        }
      }
      // client.V runs only when client.t did not already load the certificate and the converted
      // text is not empty.
      check=loaded||encoded==null||!(encoded.Length>0);
      if(!(check)) {
        try {
          this.client.V(9,encoded,"","*");
        }catch (Exception ex) {
          check=log!=null;
          if(check) {
            log.R(4,OE.dh.Pi(connectionId).PB("SSLServerCert Encoded"),UK.Io(ex));
          }
          throw new Exception("Set SSL server certificate failed: "+ex);
        }
      }
      try {
        // This step runs whether or not either load above succeeded; unlike those, a failure here
        // is only logged and the method returns normally.
        check=(encoded!=null)&&(encoded.Length>0);
        if(check) {
          this.client.z("SSLServerCACerts="+encoded);
        }
      }catch (Exception ex) {
        check=log!=null;
        if(check) {
          log.R(4,OE.dh.Pi(connectionId).PB("SSLServerCACert"),UK.Io(ex));
        }
      }
    }
    ///<summary>Sets the log.
    ///</summary>
    public void TY(tU log) {
      this.log=log;
    }
    ///<summary>Sets the SSL server authentication callback.
    ///</summary>
    public void TV(RG callback) {
      // Replaces the default RK.H callback; w consults it both before and after its own check.
      authCallback=callback;
    }
    ///<summary>Sets the location of the SSL certificate.
    ///</summary>
    public void Tg(string location) {
      this.certificateLocation=location;
    }
    ///<summary>Sets the connection identifier.
    ///</summary>
    public void TR(string id) {
      bool check=id!=null;
      if(check) {
        connectionId=id;
        // A null id leaves both the id and the label unchanged.
        connectionLabel="[Connection: "+id+"]";
      }
    }
    ///<summary>Sets the bulk receive stream.
    ///</summary>
    public void TM(KsG stream) {
      bulkStream=stream;
    }
    ///<summary>Sets a character outputstream for  bulk receive-direct.
    ///@param writer Character outputstream to receive the returned bulk
    ///</summary>
    public void TM(Kdt writer) {
      this.bulkWriter=writer;
    }
    ///<summary>Sends data.
    ///@param data The data to be sent.
    ///</summary>
    public void TN(byte[] data) {
      // Sends the whole array through ld, which skips null or empty input.
      this.ld(data,0,data.Length);
    }
    public void TF(string value) {
      this.client.f(value);
    }
    public void Tc(int value) {
      this.client.o(value);
    }
    public void Te(string value) {
      this.client.B(value);
    }
    public void To(int value) {
      this.client.j(value);
    }
    public void TJ(string value) {
      this.client.H(value);
    }
    public void Ti(string value) {
      this.client.u(value);
    }
    public void Tu(int value) {
      this.client.c(value);
    }
    public bool ag() {
      bool result=this.client.S();
      return result;
    }
    public void TT(bool value) {
      this.client.S(value);
    }
    public void aV() {
      this.client.E();
    }
    public int aR() {
      int result=this.client.W();
      return result;
    }
    public void aM() {
      this.client.v();
    }
    public void aN() {
      // Monitor.PulseAll must run inside a lock on the same object, or it throws; this wakes every
      // thread waiting on the client's monitor.
      lock(this.client) {
        System.Threading.Monitor.PulseAll(this.client);
      }
    }
    public void TB(string host) {
      this.client.L(host);
    }
    public void Ta(int port) {
      this.client.E(port);
    }
    public void aF() {
      this.client.j();
    }
    ///<summary>Not used.
    ///</summary>
    public void ac() {
    }
    public int ae() {
      int result=this.client.C();
      return result;
    }
    public void ao() {
      this.client.Dispose();
    }
    public string aJ() {
      string result=this.client.U();
      return result;
    }
    public tE ai() {
      tE result=lastError;
      return result;
    }
    ///<summary>Write data to the connection object's socket.
    ///@param data The data to write into the socket.
    ///@param offset The start location of data.
    ///@param length The amount of data to write.
    ///</summary>
    public void ld(byte[] data,int offset,int length) {
      // Null data or a zero length returns at once, without sending or logging.
      bool check=(data!=null)&&(length!=0);
      if(!(check)) {
        return;
      }
      this.client.A(data,offset,length);
      check=log!=null;
      if(check) {
        log.R(3,OE.dP.Pi(connectionId),"Send End.");
      }
    }
    ///<summary>Receives events regarding opening of a socket.
    ///@param port The port of the request
    ///@param statusMsg Message sent back from the server verifying connection
    ///</summary>
    public void sl(int port,string statusMsg) {
      bool check=log!=null;
      if(check) {
        log.R(2,OE.dK.Pi(connectionId),"Connected ("+port+" - "+statusMsg+")");
      }
    }
    ///<summary>Receives events regarding the server's encoded certificate,
    ///</summary>
    public void w(byte[] certEncoded,string subject,string issuer,string status,bool[] accept) {
      // The RR.Q check runs only when the callback's Q does not already approve and the client has
      // not already accepted; otherwise accept[0] stays as it is.
      bool check=authCallback.Q()||accept[0];
      if(!(check)) {
        try {
          // An exception here is logged at level 0 and swallowed, so accept[0] keeps its earlier
          // value.
          accept[0]=RR.Q(connectionId,UK.Et(serverCertificate),log,certEncoded,accept[0]);
        }catch (Exception ex) {
          check=log!=null;
          if(check) {
            log.R(0,OE.dh.Pi(connectionId),KaK.E(ex));
          }
        }
      }
      check=log!=null;
      if(check) {
        log.R(2,OE.dh.Pi(connectionId),"SSLServerAuthentication");
        log.R(3,OE.dh.Pi(connectionId),"CertEncoded: ");
        log.Y(3,OE.dh.Pi(connectionId),certEncoded,0,certEncoded.Length);
        log.R(3,OE.dh.Pi(connectionId),"Subject: "+subject);
        log.R(3,OE.dh.Pi(connectionId),"Issuer: "+issuer);
        log.R(3,OE.dh.Pi(connectionId),"Status: "+status);
        log.R(3,OE.dh.Pi(connectionId),"Accept: "+(accept[0]?"true":"false"));
      }
      // The callback always gets the last word, and it may overwrite accept[0] after the logging
      // above has already recorded the earlier decision.
      authCallback.w(log,certEncoded,this.client,accept);
    }
    ///<summary>Receives incoming data.
    ///@param readbuf Buffer containing the incoming data fragment.
    ///@param last Boolean indicating whether this is the last buffer of the
    ///</summary>
    public void sY(byte[] readbuf,bool last) {
      // A null buffer is ignored; otherwise the data goes to bulkStream if one is set, else to
      // bulkWriter, and never to both.
      bool check=!(readbuf==null);
      if(!(check)) {
        return;
      }
      check=bulkStream!=null;
      if(check) {
        try {
          bulkStream.W(readbuf);
        }catch (Exception ex) {
          check=log!=null;
          if(check) {
            log.R(0,OE.dK.Pi(connectionId),KYd.f(ex));
          }
          check=ex is tE;
          if(check) {
            // Receive errors are not rethrown from this event; they are stored as a tE, either the
            // original one or a new wrapper, for ai to return.
            lastError=((tE)ex);
          }
          else {
            lastError=new tE(null,UK.Io(ex),ex);
          }
        }
      }
      else {
        check=bulkWriter!=null;
        if(check) {
          try {
            // The length written comes from client.x() rather than readbuf.Length.
            bulkWriter.wQ(readbuf,0,this.client.x());
          }catch (Exception ex) {
            check=log!=null;
            if(check) {
              log.R(0,OE.dK.Pi(connectionId),KYd.f(ex));
            }
            check=ex is tE;
            if(check) {
              lastError=((tE)ex);
            }
            else {
              lastError=new tE(null,UK.Io(ex),ex);
            }
          }
        }
      }
    }
    ///<summary>Events regarding the status of the connection.
    ///@param url the URL of the request
    ///@param statusCode the status code of the response
    ///@param description a detailed description of the response
    ///</summary>
    public void Q(string url,int statusCode,string description) {
      bool check=log!=null;
      if(check) {
        log.R(2,OE.dh.Pi(connectionId),"ConnectionStatus: "+url+" ("+statusCode+" - "+description+")");
      }
    }
    ///<summary>Receives events regarding the closing of the connection.
    ///@param port The port of the request
    ///@param message Message sent back from the server verifying closing
    ///</summary>
    public void sg(int port,string message) {
      bool check;
      try {
        // A failure in the transport's handler is logged and dropped, so the disconnect is always
        // logged afterward.
        check=transport!=null;
        if(check) {
          transport.sg(port,message);
        }
      }catch (Exception ex) {
        check=log!=null;
        if(check) {
          log.R(0,OE.dh.Pi(connectionId),KYd.f(ex));
        }
      }
      check=log!=null;
      if(check) {
        log.R(2,OE.dh.Pi(connectionId),"Disconnected ("+port+" - "+message+")");
      }
    }
    ///<summary>Receives an error message regarding a socket error.
    ///@param port The port of the request
    ///@param message The error message
    ///</summary>
    public void sV(int port,string message) {
      bool check=log!=null;
      if(check) {
        log.R(0,OE.dh.Pi(connectionId),"Socket Error ("+port+" - "+message+")");
      }
    }
    public void u() {
    }
    ///<summary>Server authentication status.
    ///@param message The status message.
    ///</summary>
    public void sP(string message) {
      bool check=log!=null;
      if(check) {
        log.R(3,OE.dh.Pi(connectionId),"SSLStatus: "+message);
      }
    }
    /// <summary>
    /// client is created once in the constructor and never replaced; lastError is written only by
    /// sY and read by ai.
    /// </summary>
    private string serverCertificate;private string certificateLocation;private int bufferSize;private int mode;private KsG bulkStream;private Kdt bulkWriter;private string connectionLabel;private string connectionId;private Gd transport;private readonly Gl client;private tE lastError;private tU log=null;private RG authCallback=RK.H;
  }
  ///<summary>SSH tunnel client wrapper.
  ///</summary>
  internal sealed class KsO: Kst, Ksv {
    ///<summary>Creates a new SSH tunnel client.
    ///</summary>
    public KsO() {
      // The NWC client is given this object as its event sink, so channel and authentication
      // events arrive in the methods below.
      sshClient=(new NWC(((Kst)(this))));
    }
    public void A(string value) {
      sshClient.I(value);
    }
    public void L(int value) {
      sshClient.S(value);
    }
    public void C(string value) {
      sshClient.x(value);
    }
    public void f(string value) {
      sshClient.m(value);
    }
    public void E(string fingerprint) {
      sshFingerprint=fingerprint;
    }
    ///<summary>Sends data.
    ///</summary>
    public void TN(byte[] data) {
      this.ld(data,0,data.Length);
    }
    ///<summary>Not used.
    ///</summary>
    public void TF(string value) {
    }
    ///<summary>Not used.
    ///</summary>
    public void Tc(int value) {
    }
    public void Te(string value) {
      sshClient.O(value);
    }
    public void To(int value) {
      sshClient.A(value);
    }
    public void TJ(string value) {
      sshClient.n(value);
    }
    public void Ti(string value) {
      sshClient.U(value);
    }
    public void Tu(int value) {
      sshClient.f(value);
    }
    public bool ag() {
      bool result=sshClient.A();
      return result;
    }
    public void TT(bool value) {
      sshClient.E(value);
    }
    ///<summary>Sets the bulk receive stream.
    ///</summary>
    public void TM(KsG stream) {
      bulkStream=stream;
    }
    ///<summary>Sets a character outputstream for bulk receive-direct.
    ///@param writer Character outputstream to receive the returned bulk
    ///</summary>
    public void TM(Kdt writer) {
      bulkWriter=writer;
    }
    public void aV() {
      // The channel opened by ac is closed first when one exists; sshClient.L then runs whether or
      // not a channel exists.
      bool check=channelId!=null;
      if(check) {
        sshClient.z(channelId);
      }
      sshClient.L();
    }
    public int aR() {
      int result=sshClient.U();
      return result;
    }
    public void aM() {
      sshClient.C();
    }
    public void aN() {
      lock(sshClient) {
        System.Threading.Monitor.PulseAll(sshClient);
      }
    }
    ///<summary>Sets the remote host.
    ///</summary>
    public void TB(string host) {
      remoteHost=host;
    }
    ///<summary>Sets the remote port.
    ///</summary>
    public void Ta(int port) {
      remotePort=port;
    }
    public void aF() {
      // The handler is built only once, and it copies remoteHost, the proxy settings,
      // serverCertificate, logSslPackets and sslProtocols as it is built. Those setters must
      // therefore run before the first aF; later changes do not reach an existing handler.
      bool check=!(null==sslHandler);
      if(!(check)) {
        sslHandler=new SslHandler(this);
      }
      sslHandler.au();
    }
    ///<summary>Opens the tunnel channel.
    ///</summary>
    public void ac() {
      bool check=!(null==channelId);
      if(!(check)) {
        // The channel opens only once, using remoteHost and remotePort, so TB and Ta must come
        // before ac. The id stays null until then, and ld's direct path needs it.
        channelId=sshClient.y(remoteHost,remotePort,"127.0.0.1",0);
      }
    }
    ///<summary>Not used.
    ///</summary>
    public int ae() {
      int result=0;
      return result;
    }
    public void ao() {
      sshClient.Dispose();
    }
    ///<summary>Not used.
    ///</summary>
    public string aJ() {
      string result=null;
      return result;
    }
    public tE ai() {
      tE result=lastError;
      return result;
    }
    ///<summary>Sends data.
    ///@param data The data to be sent.
    ///</summary>
    public void ld(byte[] data,int offset,int length) {
      bool check=log!=null;
      if(check) {
        log.R(3,OE.dP.Pi(connectionId),"Send Begin.");
        log.R(3,OE.dP.Pi(connectionId),"Send Data Length: "+length);
        log.Y(5,OE.dP.Pi(connectionId),data,offset,length);
      }
      // After aF has run, every send goes through the handler's wrapping path. Before that, bytes
      // go straight into the SSH channel.
      check=sslHandler!=null;
      if(check) {
        sslHandler.E(data,offset,length);
      }
      else {
        sshClient.k(channelId,data,offset,length);
      }
    }
    ///<summary>Sets up the connection with a configuration string.
    ///@param config A string containing connection properites.
    ///</summary>
    public string TX(string config) {
      string result;
      // The flag is set whenever "LogSSLPackets" appears anywhere in the string, and it is never
      // cleared by this method.
      bool check=config==null||config.IndexOf("LogSSLPackets")==-1;
      if(!(check)) {
        logSslPackets=true;
      }
      check=config==null||config.IndexOf("SSLEnabledProtocols=")==-1;
      if(!(check)) {
        try {
          // KOR.j receives the config and the prefix length, and UK.Po also receives the current
          // value. A tE thrown while parsing is swallowed, so sslProtocols keeps its earlier
          // value.
          sslProtocols=UK.Po(KOR.j(config,"SSLEnabledProtocols=".Length),sslProtocols);
        }catch (tE) {
        }
        // A protocol setting is consumed here and never forwarded to sshClient; every other string
        // goes to sshClient.fE, and its result is returned.
        result="";
      }
      else {
        result=sshClient.fE(config);
      }
      return result;
    }
    ///<summary>Not used.
    ///</summary>
    public void TK(bool enabled) {
    }
    public void Tw(int readTo) {
      bool check=0!=readTo;
      if(check) {
        sshClient.D(readTo);
      }
    }
    ///<summary>Sets the firewall settings.
    ///</summary>
    public void Pa(int type,string host,string user,string password) {
      // These values are only stored, and SslHandler's constructor reads them later, so Pa must be
      // called before aF.
      proxyType=type;
      proxyHost=host;
      proxyUser=user;
      proxyPassword=password;
    }
    ///<summary>Sets the SSL server certificate.
    ///</summary>
    public void Tl(string certificate) {
      // The value is only stored; SslHandler's constructor and its certificate callback sd read
      // it.
      serverCertificate=(certificate);
    }
    public void t(int type,string host,string user,string password) {
      sshClient.A(type,host,user,password);
    }
    public void b(string value) {
      sshClient.C(value);
    }
    ///<summary>Sets the log.
    ///</summary>
    public void TY(tU log) {
      this.log=log;
    }
    ///<summary>Not used.
    ///</summary>
    public void Tg(string location) {
    }
    ///<summary>Sets the SSL server authentication callback.
    ///</summary>
    public void TV(RG callback) {
      authCallback=callback;
    }
    ///<summary>Sets the connection identifier.
    ///</summary>
    public void TR(string id) {
      bool check=id!=null;
      if(check) {
        connectionId=id;
      }
    }
    ///<summary>Events regarding the status of the channel.
    ///@param localPort
    ///@param status
    ///</summary>
    public void Ru(int localPort,string status) {
      bool check=log!=null;
      if(check) {
        log.R(2,OE.dh.Pi(connectionId),"Connected ("+localPort+" - "+status+")");
      }
    }
    ///<summary>Events regarding the status of the session.
    ///@param url
    ///@param statusCode
    ///@param description
    ///</summary>
    public void ls(string url,int statusCode,string description) {
      bool check=log!=null;
      if(check) {
        log.R(2,OE.dh.Pi(connectionId),"ConnectionStatus: "+url+" ("+statusCode+" - "+description+")");
      }
    }
    ///<summary>Events regarding the closing of the channel.
    ///@param port
    ///@param message
    ///</summary>
    public void RT(int port,string message) {
      bool check=log!=null;
      if(check) {
        log.R(2,OE.dh.Pi(connectionId),"Disconnected ("+port+" - "+message+")");
      }
    }
    ///<summary>Error conditions of the channel.
    ///@param port
    ///@param message
    ///</summary>
    public void RB(int port,string message) {
      bool check=log!=null;
      if(check) {
        log.R(0,OE.dh.Pi(connectionId),"Socket Error ("+port+" - "+message+")");
      }
    }
    ///<summary>SSL-specific status events.
    ///@param connectionID
    ///@param localPort
    ///@param status
    ///</summary>
    public void lP(int connectionID,string localPort,string status) {
      bool check=log!=null;
      if(check) {
        log.R(4,OE.dh.Pi(connectionId),status);
      }
    }
    ///<summary>Events regarding the closing of the channel.
    ///@param channel channel ID.
    ///</summary>
    public void TQ(string channel) {
      bool check=log!=null;
      if(check) {
        log.R(3,OE.dh.Pi(connectionId),"SSHChannelClosed: "+channel);
      }
    }
    ///<summary>Data from the channel.
    ///@param channel channel id
    ///@param channelData the buffer that contains the data
    ///</summary>
    public void Ra(string channel,byte[] channelData) {
      // Raw channel data is logged only when no handler is active; with a handler, the decrypted
      // bytes are logged in wN instead.
      bool check=(log!=null)&&(sslHandler==null);
      if(check) {
        log.R(4,OE.dK.Pi(connectionId),"SSHChannelData:["+channel+"]");
        log.R(4,OE.dK.Pi(connectionId),"Length: "+(channelData==null?0:channelData.Length));
        log.Y(5,OE.dK.Pi(connectionId),channelData,0,channelData.Length);
      }
      // With a handler, the bytes go to sslHandler.q for unwrapping; otherwise they go to
      // bulkStream or bulkWriter, and failures are only logged at level 4, not stored in
      // lastError.
      check=sslHandler!=null;
      if(check) {
        sslHandler.q(channelData,0,channelData.Length);
      }
      else {
        check=bulkStream!=null;
        if(check) {
          try {
            bulkStream.W(channelData);
          }catch (Exception ex) {
            if(log!=null) {
              log.R(4,OE.dK.Pi(connectionId),"SSHChannelData,"+UK.Io(ex));
            }
          }
        }
        else {
          check=bulkWriter!=null;
          if(check) {
            try {
              bulkWriter.wQ(channelData,0,channelData.Length);
            }catch (Exception ex) {
              if(log!=null) {
                log.R(4,OE.dK.Pi(connectionId),"SSHChannelData,"+UK.Io(ex));
              }
            }
          }
        }
      }
    }
    ///<summary>End of transmission condition
    ///@param channel channel id
    ///</summary>
    public void Th(string channel) {
      bool check=log!=null;
      if(check) {
        log.R(3,OE.dh.Pi(connectionId),"SSHChannelEOF:"+channel);
      }
    }
    ///<summary>Channel opened.
    ///@param channel channel id
    ///</summary>
    public void TZ(string channel) {
      bool check=log!=null;
      if(check) {
        log.R(3,OE.dh.Pi(connectionId),"SSHChannelOpened:"+channel);
      }
    }
    ///<summary>Requests an SSH Authentication type of none.
    ///</summary>
    public void PQ(string user,string service,byte[] data,bool[] cancel) {
    }
    ///<summary>Authentication failure condition.
    ///</summary>
    public void Bd(string methods) {
    }
    ///<summary>Requests an SSH Password Authentication.
    ///</summary>
    public void Ph(string user,string service,byte[] data,bool[] cancel) {
    }
    ///<summary>Requests public key authentication.
    ///</summary>
    public void lX(string user,string service,byte[] data) {
    }
    ///<summary>Sends all keyboard interactive authentication information.
    ///</summary>
    public void Bs(string[] responses) {
    }
    ///<summary>Request SSH Keyboard interactive authentication.
    ///</summary>
    public void ss(string name,string instructions,string language,string[] prompts,bool echo) {
    }
    ///<summary>Server host key authentication.
    ///</summary>
    public void w(byte[] hostKey,string fingerprint,string keyAlgorithm,string certSubject,string certIssuer,string status,bool[] accept) {
      // A null or empty fingerprint skips the check and falls through to acceptance.
      bool check=(sshFingerprint!=null)&&(sshFingerprint.Length>0);
      if(check) {
        // The wildcard "*" accepts any host key without comparing.
        check=UK.Xd("*",sshFingerprint);
        if(check) {
          accept[0]=true;
          return;
        }
        // A mismatch rejects the key and stores a GEE in lastError that quotes the server's
        // fingerprint, so ai can explain the failure.
        check=UK.Xd(sshFingerprint,fingerprint);
        if(!(check)) {
          lastError=(new GEE("SSHFingerprintCert",UK.KN("The sever’s host key does not match the RSA2 key fingerprint configured in the connection. The fingerprint of the key from the server is: <{0}>. Please set the fingerprint connection property appropriately to connect.",fingerprint)));
          accept[0]=false;
          return;
        }
      }
      // This is reached when no fingerprint is configured or the configured one matched.
      accept[0]=true;
    }
    ///<summary>SSH status events.
    ///</summary>
    public void BP(string message) {
      bool check=log!=null;
      if(check) {
        log.R(3,OE.dh.Pi(connectionId),"SSHStatus: "+message);
      }
    }
    /// <summary>
    /// Layers an NWz client over the SSH channel: outgoing bytes enter through E and leave through
    /// wF into the channel, and incoming channel bytes enter through q and come out through wN.
    /// </summary>
    private sealed class SslHandler: KWE {
      public SslHandler(KsO owner)
       : base() {
        this.owner=(owner);
        // The handler itself is the NWz event sink, so wN, wF, sd and the other callbacks below
        // are invoked by sslClient.
        sslClient=(new NWz(((KWE)(this)),(Object)this));
        sslClient.S(true);
        sslClient.A(owner.sslProtocols);
        sslClient.W("*");
        sslClient.f("HostName="+owner.remoteHost);
        sslClient.f("SSLIncludeCertChain=True");
        sslClient.f("ReuseSSLSession=False");
        bool check=owner.logSslPackets;
        if(check) {
          sslClient.f("LogSSLPackets=True");
        }
        // The proxy is applied only when UK.Eq reports that proxyHost has content, and it uses the
        // owner's values from Pa.
        check=UK.Eq(owner.proxyHost);
        if(!(check)) {
          sslClient.n(owner.proxyType,owner.proxyHost,owner.proxyUser,owner.proxyPassword);
        }
        // RR.j sets up sslClient with the owner's serverCertificate, log and connection id.
        RR.j(owner.serverCertificate,sslClient,owner.log,owner.connectionId);
      }
      public void au() {
        sslClient.v();
      }
      public void E(byte[] data,int offset,int length) {
        // Hands plaintext to sslClient; its wrapped output comes back through wF.
        sslClient.C(data,offset,length,1);
      }
      public void q(byte[] data,int offset,int length) {
        sslClient.G(data,offset,length);
      }
      ///<summary>Events regarding the SQL Server data, parsed
      ///out according to SSL layers.
      ///@param data SQL Server SSL Data into the driver
      ///@param offset where the data is offset from in the buffer
      ///@param length the length of the data.
      ///</summary>
      public void wN(byte[] data,int offset,int length) {
        // The decrypted data always goes to owner.bulkWriter and never to bulkStream, unlike the
        // direct path in Ra.
        bool check=this.owner.log!=null;
        if(check) {
          this.owner.log.R(4,OE.dK.Pi(this.owner.connectionId),"Length: "+length);
          this.owner.log.R(4,OE.dK.Pi(this.owner.connectionId),"SSHChannelData:["+this.owner.channelId+"]");
          this.owner.log.Y(5,OE.dK.Pi(this.owner.connectionId),data,offset,length);
        }
        try {
          this.owner.bulkWriter.wQ(data,offset,length);
        }catch (Exception ex) {
          check=this.owner.log!=null;
          if(check) {
            this.owner.log.R(4,OE.dK.Pi(this.owner.connectionId),"SSHChannelData,"+UK.Io(ex));
          }
        }
      }
      public void RF(int code,string description) {
        bool check=this.owner.log!=null;
        if(check) {
          this.owner.log.R(0,OE.dK.Pi(this.owner.connectionId),"SSL|Tls error with code "+code+", "+description);
        }
      }
      public void Z(byte[] certEncoded,string subject,string issuer,string status,bool[] accept) {
      }
      ///<summary>Indicates when the SQL Server handshake with SSL is complete
      ///</summary>
      public void BP() {
      }
      ///<summary>Sends the data to the server
      ///@param buffer Buffer containing the command to send to the
      ///@param offset Where the buffer is offset from in the byte array
      ///@param length Length of the buffer
      ///Sends the data through the tunnel channel
      ///</summary>
      public void wF(byte[] data,int offset,int length) {
        // sshClient.O takes a whole array without offset or length, so the slice is copied into an
        // array of exactly length bytes before it is written to the channel.
        byte[] copy=(new byte[length]);
        KtU.I(data,offset,copy,0,length);
        this.owner.sshClient.O(this.owner.channelId,copy);
      }
      public void BX() {
      }
      public void sd(byte[] certEncoded,string subject,string issuer,string status,bool[] accept) {
        bool check;
        try {
          // The callback's Q or an earlier acceptance wins first; only then does RR.Y compare
          // against the configured serverCertificate.
          accept[0]=this.owner.authCallback.Q()||accept[0];
          if(!(accept[0])) {
            accept[0]=RR.Y(UK.Et(this.owner.serverCertificate),this.owner.log,certEncoded,accept[0]);
          }
        }catch (tE ex) {
          check=this.owner.log!=null;
          if(check) {
            this.owner.log.R(0,OE.dK.Pi(this.owner.connectionId),KaK.E(ex));
          }
          // A tE during the check always rejects the certificate, unlike KsN.w, which leaves
          // accept[0] unchanged.
          accept[0]=false;
        }
        // The callback can still override accept[0] after the checks above.
        this.owner.authCallback.w(this.owner.log,certEncoded,sslClient,accept);
        check=this.owner.log!=null;
        if(check) {
          this.owner.log.R(2,OE.dK.Pi(this.owner.connectionId),"SSLServerAuthentication");
          check=UK.Eq(this.owner.serverCertificate);
          if(!(check)) {
            this.owner.log.R(3,OE.dK.Pi(this.owner.connectionId),"User Authorized SSL Cert: ["+this.owner.serverCertificate+"]");
          }
          this.owner.log.R(3,OE.dK.Pi(this.owner.connectionId),"Server Cert: ["+UK.Ij(certEncoded)+"]");
          this.owner.log.R(3,OE.dK.Pi(this.owner.connectionId),"Subject: "+subject);
          this.owner.log.R(3,OE.dK.Pi(this.owner.connectionId),"Issuer: "+issuer);
          this.owner.log.R(3,OE.dK.Pi(this.owner.connectionId),"Status: "+status);
          this.owner.log.R(3,OE.dK.Pi(this.owner.connectionId),"Accept: "+(accept[0]?"true":"false"));
        }
      }
      ///<summary>Determines the connection's SSL state
      ///@param statusDescription String indicating the current connection's
      ///</summary>
      public void uc(string statusDescription) {
        bool check=this.owner.log!=null;
        if(check) {
          this.owner.log.R(3,OE.dh.Pi(this.owner.connectionId),"fireSSLStatus:"+statusDescription);
        }
      }
      private KsO owner;private readonly NWz sslClient;
    }
    /// <summary>
    /// sshClient is fixed for the object's life. channelId stays null until ac, and sslHandler
    /// stays null until aF; both decide how ld and Ra route data.
    /// </summary>
    private readonly NWC sshClient;private KsG bulkStream;private Kdt bulkWriter;private tU log;private string channelId;private string connectionId;private string remoteHost;private int remotePort;private string sshFingerprint;private tE lastError;private int proxyType;private string proxyHost;private string proxyUser;private string proxyPassword;private string serverCertificate;private bool logSslPackets;private SslHandler sslHandler;private RG authCallback=RK.H;private int sslProtocols=(4032);
  }
  ///<summary>Stores return information about expected result sets for a prepared statement.
  ///</summary>
  internal sealed class Ksm {
    public Ksm() {
    }
    /// <summary>
    /// KsF reads Q through H, K through v and F through G; e starts as an empty string rather than
    /// null.
    /// </summary>
    public int Q;
    public int K;
    public int F;
    public string e="";
  }
  ///<summary>Represents a client resultInfo protocol packet.
  ///</summary>
  internal abstract class KsJ {
    protected KsJ(int type) {
      Y=type;
    }
    public readonly int Y;
  }
  ///<summary>Represents a client fetch result protocol packet.
  ///</summary>
  internal sealed class KsF: KsJ {
    /// <summary>
    /// The packet is tagged with type code 165 through KsJ.Y, and it keeps the caller's array
    /// itself, not a copy.
    /// </summary>
    public KsF(Ksm[] items)
      : base(165) {
      this.items=items;
    }
    ///<summary>Gets the size of the ksmArray.
    ///</summary>
    public int t() {
      // Throws if the array passed in was null, and indexes beyond the array throw
      // IndexOutOfRangeException in the accessors below.
      int result=items.Length;
      return result;
    }
    public int H(int index) {
      int result=items[index].Q;
      return result;
    }
    public int v(int index) {
      int result=items[index].K;
      return result;
    }
    public int G(int index) {
      int result=items[index].F;
      return result;
    }
    private readonly Ksm[] items;
  }
  ///<summary>Represents a client statement handle request.
  ///</summary>
  internal class KsE {
    /// <summary>
    /// Everything passed in is fixed in readonly fields, while the public fields after them stay
    /// writable, with N starting at -1 and A, U and T starting at zero or false.
    /// </summary>
    public KsE(long handle,int kind,RHU owner,string[] names,string text)
      : base() {
      this.H=handle;
      this.L=kind;
      this.h=owner;
      this.t=names;
      this.g=text;
    }
    public readonly long H;public readonly int L;public readonly RHU h;public readonly string[] t;public readonly string g;public int A=0;public string[] K;public bool T=false;public byte[] m;public byte[] dlj=null;public int N=-1;public int U=0;
  }
  ///<summary>Represents a close statement request from client.
  ///</summary>
  internal sealed class KsP: KsJ {
    /// <summary>
    /// Tagged with type code 254; its own long Y hides the int Y inherited from KsJ, so code that
    /// sees this object as KsJ reads the type code instead of the handle.
    /// </summary>
    public KsP(int first,int second,long handle)
      : base(254) {
      V=first;
      j=second;
      Y=handle;
    }
    public readonly int V;public readonly int j;public readonly long Y;
  }
  ///<summary>Respresents the packet sent back from the client to indicate 
  ///the client is finished with the current operation.
  ///</summary>
  internal sealed class Ksi: KsJ {
    /// <summary>
    /// Tagged with type code 210; both arrays are kept by reference, so later changes by the caller
    /// show through.
    /// </summary>
    public Ksi(bool[] flags,object[] values)
      : base(210) {
      this.H=flags;
      dlk=values;
    }
    public readonly bool[] H;public readonly object[] dlk;
  }
  ///<summary>Represents a client redirect packet to a new port/address.
  ///</summary>
  internal sealed class KsY {
    public KsY(int protocol,int port,string server) {
      a=protocol;
      O=port;
      this.r=server;
    }
    /// <summary>
    /// Builds a comma-separated key=value text from the port, server and protocol fields; a null
    /// server appears as an empty value.
    /// </summary>
    public override string ToString() {
      return("Port="+O+",AlternateServer="+this.r+",Protocol="+a+"");
    }
    public readonly int a;public readonly int O;public readonly string r;
  }
  ///<summary>Represents the error protocol packet.
  ///</summary>
  internal sealed class KsW: KsJ {
    private KsW()
      : base(209) {
    }
    /// <summary>
    /// A single shared instance tagged with type code 209; the private constructor makes it the
    /// only way to get this packet.
    /// </summary>
    public static KsW V=(new KsW());
  }
  internal class Ksx {
    public static string c="Expects SYN packet.";
  }
  internal class KsC {
  }
  ///<summary>Serves as a container for flags used during the session authentication handshake.
  ///@see KsC
  ///</summary>
  internal class KsB {
    /// <summary>
    /// Each value is a distinct power of two, so several flags can be combined with bitwise OR and
    /// tested with AND; for example, 1 | 4 gives 5.
    /// </summary>
    public static long P=1L;
    public static long k=2L;
    public static long s=4L;
    public static long V=8L;
  }
  ///<summary>Used for synchronizing transaction events.
  ///</summary>
  internal class Kss {
    public Kss() {
    }
    /// <summary>
    /// Shared lock object, with a KtE list of KqU kept next to it on the same instance.
    /// </summary>
    public readonly object c=(new Object());
    public readonly KtE<KqU> L=(new KtE<KqU>());
  }
  ///<summary>Represents an array used to store prepared paramValues.
  ///</summary>
  internal sealed class Ksz {
    /// <summary>
    /// Starts as an empty array, never null, so KqH.p returns a usable array for a fresh Ksz.
    /// </summary>
    public string[] o=new string[0];
  }
  internal sealed class KqH: KsJ {
    public KqH(Ksz[] values)
      : base(164) {
      this.values=values;
    }
    public string[] p(int index) {
      // Returns the stored array itself, so a caller that changes its elements changes the
      // packet's values.
      string[] result=values[index].o;
      return result;
    }
    private readonly Ksz[] values;
  }
  ///<summary>Character set crossmapping wrapper.
  ///</summary>
  internal class Kqv {
    ///<summary>Gets an encoding by ANSI/KsML code.
    ///</summary>
    public static System.Text.Encoding m(int sortId,int lcid) {
      // A sort id of zero means none was given, so the encoding comes from the locale id instead;
      // any other value goes through the sort-id table alone, even when it is unmapped.
      System.Text.Encoding result=((sortId==0)?FromLcid(lcid):FromSortId(sortId));
      return result;
    }
    ///<summary>Gets an encoding by KsML code.
    ///</summary>
    private static System.Text.Encoding FromSortId(int sortId) {
      System.Text.Encoding result;
      int code=sortId;
      // Groups of sort ids share one Windows code page; for example, 51 and 183 both give code
      // page 1252, and 193 gives 932.
      switch (code) {
      case 30:
      case 31:
      case 32:
      case 33:
      case 34:
      case 35:
      {
        result=System.Text.Encoding.GetEncoding(437);
        break;
      }
      case 40:
      case 41:
      case 42:
      case 43:
      case 44:
      case 45:
      case 49:
      case 55:
      case 56:
      case 57:
      case 58:
      case 59:
      case 60:
      case 61:
      {
        result=System.Text.Encoding.GetEncoding(850);
        break;
      }
      case 50:
      case 51:
      case 52:
      case 53:
      case 54:
      case 71:
      case 72:
      case 73:
      case 74:
      case 75:
      case 183:
      case 184:
      case 185:
      case 186:
      case 210:
      case 211:
      case 212:
      case 213:
      case 214:
      case 215:
      case 216:
      case 217:
      {
        result=System.Text.Encoding.GetEncoding(1252);
        break;
      }
      case 80:
      case 81:
      case 82:
      case 83:
      case 84:
      case 85:
      case 86:
      case 87:
      case 88:
      case 89:
      case 90:
      case 91:
      case 92:
      case 93:
      case 94:
      case 95:
      case 96:
      case 97:
      case 98:
      {
        result=System.Text.Encoding.GetEncoding(1250);
        break;
      }
      case 104:
      case 105:
      case 106:
      case 107:
      case 108:
      {
        result=System.Text.Encoding.GetEncoding(1251);
        break;
      }
      case 112:
      case 113:
      case 114:
      case 120:
      case 121:
      case 122:
      case 124:
      {
        result=System.Text.Encoding.GetEncoding(1253);
        break;
      }
      case 128:
      case 129:
      case 130:
      {
        result=System.Text.Encoding.GetEncoding(1254);
        break;
      }
      case 136:
      case 137:
      case 138:
      {
        result=System.Text.Encoding.GetEncoding(1255);
        break;
      }
      case 144:
      case 145:
      case 146:
      {
        result=System.Text.Encoding.GetEncoding(1256);
        break;
      }
      case 152:
      case 153:
      case 154:
      case 155:
      case 156:
      case 157:
      case 158:
      case 159:
      case 160:
      {
        result=System.Text.Encoding.GetEncoding(1257);
        break;
      }
      case 192:
      case 193:
      case 200:
      {
        result=System.Text.Encoding.GetEncoding(932);
        break;
      }
      case 194:
      case 195:
      case 201:
      {
        result=System.Text.Encoding.GetEncoding(949);
        break;
      }
      case 196:
      case 197:
      case 202:
      {
        result=System.Text.Encoding.GetEncoding(950);
        break;
      }
      case 198:
      case 199:
      case 203:
      {
        result=System.Text.Encoding.GetEncoding(936);
        break;
      }
      case 204:
      case 205:
      case 206:
      {
        result=System.Text.Encoding.GetEncoding(874);
        break;
      }
      // Unmapped sort ids give null rather than a default, so callers of m must handle a null
      // encoding.
      default:
      {
        result=null;
        break;
      }
      }
      return result;
    }
    ///<summary>Gets an encoding by ANSI code.
    ///</summary>
    private static System.Text.Encoding FromLcid(int lcid) {
      try {
        // Culture lookup by id goes through the culture's ANSI code page; an unknown id makes
        // GetCultureInfo throw CultureNotFoundException, which derives from ArgumentException and
        // is caught below.
        return System.Text.Encoding.GetEncoding(System.Globalization.CultureInfo.GetCultureInfo(lcid).TextInfo.ANSICodePage);
      }catch (ArgumentException) {
        int code=lcid;
        switch (code) {
        // Id 2087 falls back to the ANSI code page of culture 1063.
        case 2087:
          return System.Text.Encoding.GetEncoding(System.Globalization.CultureInfo.GetCultureInfo(1063).TextInfo.ANSICodePage);
        case 66564:
        case 66577:
        case 66578:
        case 67588:
        case 68612:
        case 69636:
        case 70660:
          // Masking with 32767 keeps the low 15 bits; for example, 66564 & 32767 is 1028, whose
          // culture supplies the code page. Any other failing id returns null.
          return System.Text.Encoding.GetEncoding(System.Globalization.CultureInfo.GetCultureInfo(lcid&32767).TextInfo.ANSICodePage);
        }
        return null;
      }
    }
    /// <summary>
    /// Fixed encodings: ASCII, UTF-16 little-endian (the .NET Unicode encoding) and UTF-8.
    /// </summary>
    public static System.Text.Encoding t=System.Text.Encoding.ASCII;
    public static System.Text.Encoding l=System.Text.Encoding.Unicode;
    public static System.Text.Encoding U=System.Text.Encoding.UTF8;
  }
  ///<summary>Information and utility methods for the client collation
  ///packet.
  ///</summary>
  internal class KqG {
    /// <summary>
    /// Equals the id of defaultCollation below.
    /// </summary>
    public static long u=38735446068L;
    ///<summary>Gets a collation by ID
    ///</summary>
    public static KzR BX(long id) {
      // Linear search by id over the known list; the first match is returned as the shared
      // instance.
      for(int i=0;i<knownCollations.Length;i++) {
        if(id==knownCollations[i].v()) {
          return knownCollations[i];
        }
      }
      // Unknown ids get a new KzR, and that is used unless its b() is null, in which case the
      // default collation is returned.
      KzR collation=(new KzR("UnKnown Name",id));
      if(collation.b()==null) {
        collation=(defaultCollation);
      }
      KzR result=collation;
      return(result);
    }
    private static KzR defaultCollation=(new KzR("SQL_Latin1_General_CP1_CI_AS",38735446068L));
    /// <summary>
    /// Static fields initialise in textual order, so defaultCollation must stay declared above this
    /// array, or the array's first entry would be null and BX would fail on it.
    /// </summary>
    private static KzR[] knownCollations=new KzR[]{defaultCollation,(new KzR("SQL_Latin1_General_CP1_CI_AI",38737543222L)),(new KzR("Japanese_CI_AS",73095184384L)),(new KzR("Japanese_CI_AI",73097281536L)),(new KzR("Latin1_General_CI_AS",38735446016L)),(new KzR("Latin1_General_CI_AI",38737543168L)),(new KzR("SQL_Latin1_General_CP850_CI_AS",38735446058L)),(new KzR("Latin1_General_100_CI_AS",38735454208L))};
  }
}
