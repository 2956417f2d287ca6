/*
 * Wraps a Yub instance: the constructor creates it and loads defaults, including comma-separated
 * lists of signature, group and curve names. Setters, sends and F() then delegate to it and turn a
 * YKM into YSF. Callback methods relay to an optional WWE listener and do nothing without one, and
 * Dispose releases the Yub.
 */
namespace ruo200u {
using System;

class YSz : YFS, ut, IDisposable {

    private Yub impl = null;

    private WWE onTcpClientEvent = null;

    public YSz() : this(null) { }

    public YSz(WWE listener) : this(listener, null) { }

    public YSz(WWE listener, object entity) : base() {
        
        this.onTcpClientEvent = listener;
        
        try {
            // entity falls back to this object. A swallowed YKM skips the defaults after the
            // failing call, and impl stays null if Yub construction failed.
            this.impl = new Yub(this, entity == null ? this : entity);
            
            this.impl.S(true);
            this.impl.p(false);
            // p later replaces this "*" default, and K replaces the 65535 default set below.
            this.impl.K("*");
            this.impl.G(65535);
            this.impl.F("sha1-rsa,sha1-dsa,sha1-ecdsa,sha224-rsa,sha224-dsa,sha224-ecdsa,sha256-rsa,sha256-dsa,sha256-ecdsa,sha384-rsa,sha384-dsa,sha384-ecdsa,sha512-rsa,sha512-dsa,sha512-ecdsa");
            this.impl.N("ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1");
            this.impl.M("ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072");
            this.impl.e("rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512");
            this.impl.i("ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192");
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
    /// S(bool) reaches impl.S with a bool, a different overload from the S(byte[], int, int) send
    /// further down.
    /// </summary>
    public void S(bool val) {
        try {
            this.impl.S(val);
        } catch(YKM e) {
            throw new YSF(e);
        }
    }

    /// <summary>
    /// Builds one WOE from the four values and hands it to impl.D.
    /// </summary>
    public void M(int certificateFormat, string certificate, string privateKey, string password) {
        try {
            this.impl.D(new WOE(certificateFormat, certificate, privateKey, password));
        } catch(YKM e) {
            throw new YSF(e);
        }
    }

    public void p(string val) {
        try {
            this.impl.K(val);
        } catch(YKM e) {
            throw new YSF(e);
        }
    }

    public void K(int val) {
        try {
            this.impl.G(val);
        } catch(YKM e) {
            throw new YSF(e);
        }
    }

    public string F(string name) {
        try {
            return ((WQt)this.impl).e(name);
        } catch(YKM e) {
            throw new YSF(e);
        }
    }

    /// <summary>
    /// L and S both pass val, off and len to impl.S; L also passes flags, which selects the
    /// four-argument overload.
    /// </summary>
    public void L(byte[] val, int off, int len, int flags) {
        try {
            this.impl.S(val, off, len, flags);
        } catch(YKM e) {
            throw new YSF(e);
        }
    }

    public void S(byte[] val, int off, int len) {
        try {
            this.impl.S(val, off, len);
        } catch(YKM e) {
            throw new YSF(e);
        }
    }

    /// <summary>
    /// F() with no arguments calls impl.p and is unrelated to the F(string) lookup above despite
    /// the shared name.
    /// </summary>
    public void F() {
        try {
            this.impl.p();
        } catch(YKM e) {
            throw new YSF(e);
        }
    }

    /// <summary>
    /// Each relay below forwards its arguments unchanged to the matching WWE method, and only when
    /// a listener exists.
    /// </summary>
    public virtual void Uy(byte[] val, int off, int len){
        if ( this.onTcpClientEvent != null ) {
            this.onTcpClientEvent.wh(val, off, len);
        }
    }

    public virtual void yn(int connectionId, string status){
        if ( this.onTcpClientEvent != null ) {
            this.onTcpClientEvent.PV(connectionId, status);
        }
    }

    /// <summary>
    /// cancel is the caller's array, so any element the listener sets is seen by the caller; h
    /// below works the same way.
    /// </summary>
    public virtual void hf(byte[] data, string first, string second, string third, bool[] cancel){
        if ( this.onTcpClientEvent != null ) {
            this.onTcpClientEvent.z(data, first, second, third, cancel);
        }
    }

    public virtual void QA(){
        if ( this.onTcpClientEvent != null ) {
            this.onTcpClientEvent.Xz();
        }
    }

    public virtual void UA(byte[] val, int off, int len){
        if ( this.onTcpClientEvent != null ) {
            this.onTcpClientEvent.wV(val, off, len);
        }
    }

    public virtual void Qn(){
        if ( this.onTcpClientEvent != null ) {
            this.onTcpClientEvent.oI();
        }
    }

    public virtual void h(byte[] data, string first, string second, string third, bool[] cancel){
        if ( this.onTcpClientEvent != null ) {
            this.onTcpClientEvent.hI(data, first, second, third, cancel);
        }
    }

    public virtual void U(string text){
        if ( this.onTcpClientEvent != null ) {
            this.onTcpClientEvent.XP(text);
        }
    }

}

}
