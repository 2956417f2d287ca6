/*
 * Wraps a YRn instance with configuration setters, a few getters and actions, and relays callbacks
 * to an optional WXd listener. The constructor creates the YRn and loads defaults, including
 * comma-separated algorithm lists, and later setters overwrite individual values. A YKM raised by
 * YRn is rethrown as YSp, which keeps the YKM's message and code. Dispose releases the YRn and
 * clears the reference.
 */
namespace ruo200u {
using System;

class YSQ : YiO, YRC, IDisposable {

    private YRn impl = null;

    private WXd onSshEvent = null;

    public YSQ() : this(null) { }

    public YSQ(WXd listener) : this(listener, null) { }

    public YSQ(WXd listener, object entity) : base() {
        
        this.onSshEvent = listener;
        
        try {
            // entity falls back to this object. A YKM from construction or any default setter is
            // swallowed, which skips the remaining defaults; impl stays null if YRn construction
            // itself failed.
            this.impl = new YRn(this, entity == null ? this : entity);
            
            this.impl.JJ(0);
            // This is the same code that i("PASSWORD") passes through e(), so the default
            // corresponds to that name.
            this.impl.F(2);
            ((YRv)this.impl).c("none,zlib");
            // Each algorithm list is one comma-separated string handed to YRn as written; this
            // wrapper does no parsing or checking of it.
            this.impl.i("aes256-ctr,aes192-ctr,aes128-ctr,aes256-cbc,aes192-cbc,aes128-cbc,3des-ctr,3des-cbc,blowfish-cbc,arcfour256,arcfour128,arcfour,cast128-cbc,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com");
            this.impl.G("");
            this.impl.u("curve25519-sha256,curve25519-sha256@libssh.org,diffie-hellman-group14-sha1,diffie-hellman-group1-sha1,diffie-hellman-group14-sha256,diffie-hellman-group-exchange-sha256,diffie-hellman-group-exchange-sha1,ecdh-sha2-nistp256,diffie-hellman-group16-sha512,diffie-hellman-group18-sha512,ecdh-sha2-nistp384,ecdh-sha2-nistp521");
            this.impl.O("hmac-sha2-256,hmac-sha2-512,hmac-sha1,hmac-md5,hmac-ripemd160,hmac-sha1-96,hmac-md5-96,hmac-sha2-256-96,hmac-sha2-512-96,hmac-ripemd160-96,hmac-sha2-256-etm@openssh.com,hmac-sha2-512-etm@openssh.com");
            this.impl.D("");
            ((YRv)this.impl).R(22);
            ((YRv)this.impl).p("ssh-ed25519,ecdsa-sha2-nistp256,ecdsa-sha2-nistp384,ecdsa-sha2-nistp521,ssh-rsa,ssh-dss,x509v3-sign-rsa,x509v3-sign-dss");
            this.impl.p("");
            this.impl.Jy(60);
        } catch(YKM) {
        }
        
    }

    public void Dispose() {
        
        if (this.impl != null) {
            this.impl.Dispose();
            this.impl = null;
        }
    }

    /// <summary>
    /// Looks up channelId in the collection returned by YRv.O() and casts the value to Yil. It then
    /// hands it the result of YKd.L over val, off and len. Only YKM failures are converted to YSp.
    /// </summary>
    public void L(Object channelId, byte[] val, int off, int len) {
        try {
            ((Yil)((YRv)this.impl).O()[channelId]).H(YKd.L(val, off, len));
        } catch(YKM e) {
            throw new YSp(e);
        }
    }

    public bool hIl() {
        bool ret = this.impl.dR();

        return ret;
    }

    public void S(bool val) {
        try {
            this.impl.Jr(val);
        } catch(YKM e) {
            throw new YSp(e);
        }
    }

    /// <summary>
    /// p, K, F, N and M all forward to the object returned by dM(), each to a different setter on
    /// it.
    /// </summary>
    public void p(int val) {
        try {
            this.impl.dM().N(val);
        } catch(YKM e) {
            throw new YSp(e);
        }
    }

    public void K(string val) {
        try {
            this.impl.dM().p(val);
        } catch(YKM e) {
            throw new YSp(e);
        }
    }

    public void F(string val) {
        try {
            this.impl.dM().K(val);
        } catch(YKM e) {
            throw new YSp(e);
        }
    }

    public void N(int val) {
        try {
            this.impl.dM().F(val);
        } catch(YKM e) {
            throw new YSp(e);
        }
    }

    public void M(string val) {
        try {
            this.impl.dM().M(val);
        } catch(YKM e) {
            throw new YSp(e);
        }
    }

    /// <summary>
    /// Forwards straight to impl.F, the same call the constructor makes with 2; i below funnels
    /// names into it.
    /// </summary>
    public void e(int val) {
        try {
            this.impl.F(val);
        } catch(YKM e) {
            throw new YSp(e);
        }
    }

    /// <summary>
    /// Upper-cases the name and maps it to a code; for example, "public_key" becomes "PUBLIC_KEY"
    /// and calls e(3). A null or unknown name raises a YKM inside the try, which the catch wraps as
    /// YSp. A YSp thrown by e itself is not a YKM and passes through unchanged.
    /// </summary>
    public void i(string val) {
        try {
            //assume it's an enum constant name
            if (val == null) {
                throw new YKM("The Enum string value can't be null.");
            }
            switch (val.ToUpper()) {
                case "NONE": 
                    e(0);
                    break;
                case "MULTI_FACTOR": 
                    e(1);
                    break;
                case "PASSWORD": 
                    e(2);
                    break;
                case "PUBLIC_KEY": 
                    e(3);
                    break;
                case "KEYBOARD_INTERACTIVE": 
                    e(4);
                    break;
                case "GSSAPIWITH_MIC": 
                    e(5);
                    break;
                case "CUSTOM": 
                    e(6);
                    break;
                default: 
                    throw new YKM("The Enum string value '" + val + "' is invalid.");
            }
        } catch(YKM e) {
            throw new YSp(e);
        }
    }

    /// <summary>
    /// The four values are packed into one WOE and handed to impl.q in a single call.
    /// </summary>
    public void j(int certificateFormat, string certificate, string privateKey, string password) {
        try {
            this.impl.q(new WOE(certificateFormat, certificate, privateKey, password));
        } catch(YKM e) {
            throw new YSp(e);
        }
    }

    public void G(string val) {
        try {
            this.impl.G(val);
        } catch(YKM e) {
            throw new YSp(e);
        }
    }

    public void D(string val) {
        try {
            this.impl.D(val);
        } catch(YKM e) {
            throw new YSp(e);
        }
    }

    /// <summary>
    /// This is the same YRv.R setter the constructor calls with 22.
    /// </summary>
    public void x(int val) {
        try {
            ((YRv)this.impl).R(val);
        } catch(YKM e) {
            throw new YSp(e);
        }
    }

    /// <summary>
    /// Replaces the empty-string default that the constructor gave impl.p.
    /// </summary>
    public void R(string val) {
        try {
            this.impl.p(val);
        } catch(YKM e) {
            throw new YSp(e);
        }
    }

    /// <summary>
    /// hId and hIl read values straight from impl without converting failures.
    /// </summary>
    public int hId() {
        int ret = this.impl.u();

        return ret;
    }

    /// <summary>
    /// Overrides the constructor's default of 60 passed to impl.Jy.
    /// </summary>
    public void W(int val) {
        try {
            this.impl.Jy(val);
        } catch(YKM e) {
            throw new YSp(e);
        }
    }

    public void O(string val) {
        try {
            this.impl.nR(val);
        } catch(YKM e) {
            throw new YSp(e);
        }
    }

    /// <summary>
    /// The casts to WQt here and to WQg in hIX are runtime casts; an InvalidCastException from them
    /// is not a YKM and is not wrapped.
    /// </summary>
    public string lS(string name) {
        try {
            return ((WQt)this.impl).e(name);
        } catch(YKM e) {
            throw new YSp(e);
        }
    }

    public void hIX() {
        try {
            ((WQg)this.impl).c();
        } catch(YKM e) {
            throw new YSp(e);
        }
    }

    /// <summary>
    /// Passes name, type, host and port to impl.F and returns its string result; only YKM is
    /// converted to YSp.
    /// </summary>
    public string q(string name, int type, string host, int port) {
        try {
            return this.impl.F(name, type, host, port);
        } catch(YKM e) {
            throw new YSp(e);
        }
    }

    public void M(string hostname, byte[] data) {
        try {
            this.impl.b(hostname, data);
        } catch(YKM e) {
            throw new YSp(e);
        }
    }

    public void hIo() {
        try {
            this.impl.lS();
        } catch(YKM e) {
            throw new YSp(e);
        }
    }

    /// <summary>
    /// Each relay method below forwards its arguments unchanged to the matching WXd method, and
    /// only when a listener was supplied; with none, the call has no effect.
    /// </summary>
    public virtual void An(int code, string text){
        if ( this.onSshEvent != null ) {
            this.onSshEvent.PA(code, text);
        }
    }

    public virtual void UJ(string user, int channelId, string message){
        if ( this.onSshEvent != null ) {
            this.onSshEvent.wB(user, channelId, message);
        }
    }

    public virtual void AB(int code, string text){
        if ( this.onSshEvent != null ) {
            this.onSshEvent.Pn(code, text);
        }
    }

    public virtual void Af(int code, string text){
        if ( this.onSshEvent != null ) {
            this.onSshEvent.PB(code, text);
        }
    }

    public virtual void Ul(int code, string first, string second){
        if ( this.onSshEvent != null ) {
            this.onSshEvent.wf(code, first, second);
        }
    }

    public virtual void En(string text){
        if ( this.onSshEvent != null ) {
            this.onSshEvent.od(text);
        }
    }

    public virtual void Al(string name, byte[] data){
        if ( this.onSshEvent != null ) {
            this.onSshEvent.Pf(name, data);
        }
    }

    public virtual void El(string text){
        if ( this.onSshEvent != null ) {
            this.onSshEvent.oX(text);
        }
    }

    public virtual void EB(string text){
        if ( this.onSshEvent != null ) {
            this.onSshEvent.oo(text);
        }
    }

    /// <summary>
    /// The cancel array is passed by reference, so any element the listener writes is visible to
    /// the code that raised the notification; Vm and U below behave the same way.
    /// </summary>
    public virtual void Vr(string user, string algorithm, byte[] data, bool[] cancel){
        if ( this.onSshEvent != null ) {
            this.onSshEvent.hr(user, algorithm, data, cancel);
        }
    }

    public virtual void Ef(string text){
        if ( this.onSshEvent != null ) {
            this.onSshEvent.ot(text);
        }
    }

    public virtual void Vm(string user, string algorithm, byte[] data, bool[] cancel){
        if ( this.onSshEvent != null ) {
            this.onSshEvent.hm(user, algorithm, data, cancel);
        }
    }

    public virtual void Ur(string first, string second, byte[] data){
        if ( this.onSshEvent != null ) {
            this.onSshEvent.wl(first, second, data);
        }
    }

    public virtual void EV(string[] values){
        if ( this.onSshEvent != null ) {
            this.onSshEvent.oJ(values);
        }
    }

    public virtual void hd(string user, string name, string instructions, string[] prompts, bool echo){
        if ( this.onSshEvent != null ) {
            this.onSshEvent.hh(user, name, instructions, prompts, echo);
        }
    }

    public virtual void U(byte[] data, string first, string second, string third, string fourth, string fifth, bool[] cancel){
        if ( this.onSshEvent != null ) {
            this.onSshEvent.w(data, first, second, third, fourth, fifth, cancel);
        }
    }

    public virtual void Eh(string text){
        if ( this.onSshEvent != null ) {
            this.onSshEvent.@or(text);
        }
    }

}

}
