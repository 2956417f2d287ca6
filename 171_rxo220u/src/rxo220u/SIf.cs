/*
 * Wraps an AVc SFTP client behind simple setter and action methods, turning Adl exceptions into
 * AtZ so callers see one exception type. The constructor sets defaults: port 22, timeout 60,
 * compression and cipher lists, and empty strings for host, user, password and paths. Events
 * raised by AVc come back through the virtual methods at the end, each forwarded to the optional
 * SeW callback. The client is created once and released by Dispose. After that the field is null,
 * and any method that reaches it throws NullReferenceException.
 */
namespace rxo220u {
  internal class SIf:SIR, SIe, System.IDisposable {
    /// <summary>
    /// Stays null if the AVc constructor throws Adl. Dispose sets it back to null.
    /// </summary>
    private AVc client = null;
    /// <summary>
    /// May be null; every event forwarder below checks it before use.
    /// </summary>
    private SeW callback = null;
    public SIf():this((SeW)null) {
    }
    public SIf(SeW callback):this(callback,(object)null) {
    }
    public SIf(SeW callback,object owner):base() {
      this.callback=callback;
      // Any Adl thrown during setup is swallowed, so construction can finish with a partly
      // configured client, or with a null one if AVc itself failed.
      try {
        // The owner argument is passed to AVc alongside this instance; this instance takes its
        // place when owner is null.
        client=new AVc (this,owner==null?this:owner);
        client.m("");
        client.Qe(0);
        client.d(false);
        client.b("");
        client.LQ("");
        client.j(2);
        ((AQZ)client).U("none,zlib");
        // Ciphers are listed in preference order, from AES-CTR first to the GCM and ChaCha20 modes
        // last.
        client.S("aes256-ctr,aes192-ctr,aes128-ctr,aes256-cbc,aes192-cbc,aes128-cbc,3des-ctr,3des-cbc,blowfish-cbc,arcfour256,arcfour128,arcfour,cast128-cbc,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com");
        ((AQZ)client).n("");
        ((AVY)client).w("");
        client.w(22);
        client.A("");
        client.E(0L);
        client.PX(60);
      }
      catch(Adl) {
      }
    }
    /// <summary>
    /// Free resources allocated by this object
    /// </summary>
    public void Dispose() {
      // Calling Dispose again does nothing, because the field is cleared after the first release.
      bool isNull=client==null;
      if (!isNull) {
        client.Dispose();
        client=null;
      }
    }
    /// <summary>
    /// Choose another callback
    /// </summary>
    /// <param name="callback">The callback
    /// </param>
    public void q(SeW callback) {
      // The new callback receives events raised afterwards. Passing null silences them.
      this.callback=callback;
    }
    public int BB() {
      // Counts the host-key entries in client.q(). The accessors below cast entries to WZf, so the
      // index must be between 0 and BB()-1.
      int count=client.q().Count;
      return count;
    }
    public string ca(int index) {
      string algorithm=((WZf)client.q()[index]).A();
      return algorithm;
    }
    public string T(int index) {
      string fingerprint=((WZf)client.q()[index]).T();
      return fingerprint;
    }
    public bool cy(int index) {
      bool accepted=((WZf)client.q()[index]).U();
      return accepted;
    }
    public void BM() {
      try {
        // Each call passes a new WZZ instance.
        client.XX(new WZZ());
      }
      catch(Adl ex) {
        throw new AtZ(ex);
      }
    }
    public void FF(int size) {
      try {
        // This and the next four setters act on the object returned by client.Xa(), wrapping Adl
        // the same way.
        client.Xa().V(size);
      }
      catch(Adl ex) {
        throw new AtZ(ex);
      }
    }
    public void Fc(string value) {
      try {
        client.Xa().K(value);
      }
      catch(Adl ex) {
        throw new AtZ(ex);
      }
    }
    public void FB(string value) {
      try {
        client.Xa().f(value);
      }
      catch(Adl ex) {
        throw new AtZ(ex);
      }
    }
    public void Ft(int value) {
      try {
        client.Xa().j(value);
      }
      catch(Adl ex) {
        throw new AtZ(ex);
      }
    }
    public void FP(string value) {
      try {
        client.Xa().p(value);
      }
      catch(Adl ex) {
        throw new AtZ(ex);
      }
    }
    public void V(bool value) {
      try {
        client.d(value);
      }
      catch(Adl ex) {
        throw new AtZ(ex);
      }
    }
    public void cr(string path) {
      try {
        client.b(path);
      }
      catch(Adl ex) {
        throw new AtZ(ex);
      }
    }
    public void co(string value) {
      try {
        client.LQ(value);
      }
      catch(Adl ex) {
        throw new AtZ(ex);
      }
    }
    public void q(int keyType,string keyFile,string password,string subject) {
      try {
        // Type, file, password and subject are combined into one WkR before being handed to ww.
        client.ww(new WkR(keyType,keyFile,password,subject));
      }
      catch(Adl ex) {
        throw new AtZ(ex);
      }
    }
    public void E(string host) {
      try {
        ((AQZ)client).n(host);
      }
      catch(Adl ex) {
        throw new AtZ(ex);
      }
    }
    public void S(string password) {
      try {
        ((AVY)client).w(password);
      }
      catch(Adl ex) {
        throw new AtZ(ex);
      }
    }
    public void C(int port) {
      try {
        client.w(port);
      }
      catch(Adl ex) {
        throw new AtZ(ex);
      }
    }
    public void b(string user) {
      try {
        client.A(user);
      }
      catch(Adl ex) {
        throw new AtZ(ex);
      }
    }
    public void h(int timeout) {
      try {
        client.PX(timeout);
      }
      catch(Adl ex) {
        throw new AtZ(ex);
      }
    }
    public string cW(string setting) {
      try {
        // Passes the configuration string to the client and returns the client's reply.
        return ((WfG)client).h(setting);
      }
      catch(Adl ex) {
        throw new AtZ(ex);
      }
    }
    public void n(string path) {
      try {
        client.Lv(path);
      }
      catch(Adl ex) {
        throw new AtZ(ex);
      }
    }
    public void BJ() {
      try {
        client.R();
      }
      catch(Adl ex) {
        throw new AtZ(ex);
      }
    }
    public void Bt() {
      try {
        client.gs();
      }
      catch(Adl ex) {
        throw new AtZ(ex);
      }
    }
    public void Bc() {
      try {
        client.f();
      }
      catch(Adl ex) {
        throw new AtZ(ex);
      }
    }
    public void G(System.IO.Stream stream) {
      try {
        // The stream must be a Wkt. Otherwise the cast throws InvalidCastException, which is not
        // caught here and so is not converted to AtZ.
        client.LG((Wkt)stream);
      }
      catch(Adl ex) {
        throw new AtZ(ex);
      }
    }
    public void f(System.IO.Stream stream) {
      try {
        // Same Wkt cast requirement as G.
        client.Lu((Wkt)stream);
      }
      catch(Adl ex) {
        throw new AtZ(ex);
      }
    }
    public void BF() {
      try {
        client.Y();
      }
      catch(Adl ex) {
        throw new AtZ(ex);
      }
    }
    public virtual void eH(int type,string name) {
      // Every event method from here down does nothing without a callback; otherwise it passes its
      // arguments unchanged to the matching SeW method.
      bool noCallback=callback==null;
      if (!noCallback) {
        callback.u(type,name);
      }
    }
    public virtual void IQ(string path,int len,string str) {
      bool noCallback=callback==null;
      if (!noCallback) {
        callback.e(path,len,str);
      }
    }
    public virtual void o(string filename,string longname,bool attrib,long fsize,string ownergroup,bool attachme) {
      bool noCallback=callback==null;
      if (!noCallback) {
        callback.v(filename,longname,attrib,fsize,ownergroup,attachme);
      }
    }
    public virtual void ey(int type,string name) {
      bool noCallback=callback==null;
      if (!noCallback) {
        callback.k(type,name);
      }
    }
    public virtual void Ig(int type,string name,string dev) {
      bool noCallback=callback==null;
      if (!noCallback) {
        callback.IZ(type,name,dev);
      }
    }
    public virtual void WN(int type,string name,string dev,string extra) {
      bool noCallback=callback==null;
      if (!noCallback) {
        callback.We(type,name,dev,extra);
      }
    }
    public virtual void IP(int type,string name,string fifo) {
      bool noCallback=callback==null;
      if (!noCallback) {
        callback.o(type,name,fifo);
      }
    }
    public virtual void cM(string[] values) {
      bool noCallback=callback==null;
      if (!noCallback) {
        callback.cJ(values);
      }
    }
    public virtual void P(string algorithm,string blob,string data,string[] sig,bool hasSig) {
      bool noCallback=callback==null;
      if (!noCallback) {
        callback.Q(algorithm,blob,data,sig,hasSig);
      }
    }
    public virtual void y(byte[] pubKeyData,string algorithm,string blob,string data,string sig,string sigAlg,bool[] allow) {
      bool noCallback=callback==null;
      if (!noCallback) {
        callback.N(pubKeyData,algorithm,blob,data,sig,sigAlg,allow);
      }
    }
    public virtual void ck(string username) {
      bool noCallback=callback==null;
      if (!noCallback) {
        callback.cF(username);
      }
    }
    public virtual void IX(int reason,string desc,string lang) {
      bool noCallback=callback==null;
      if (!noCallback) {
        callback.HL(reason,desc,lang);
      }
    }
    public virtual void a(int srccode,string ip,string msg,long line,int top,byte[] type,bool[] handled) {
      // Arrays such as handled are shared with the callback, so values it writes into them are
      // visible to the caller.
      bool noCallback=callback==null;
      if (!noCallback) {
        callback.e(srccode,ip,msg,line,top,type,handled);
      }
    }
  }
}
