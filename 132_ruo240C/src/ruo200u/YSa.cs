/*
 * Wraps a YHC instance: the constructor creates it and applies defaults. Setters and O() delegate
 * to it and rethrow YKM as YSO. Callback methods relay to an optional Qd listener. R and S give
 * indexed access to strings read from the entries of impl.G().
 */
namespace ruo200u {
using System;
using System.IO;

class YSa : YvF, YHl, IDisposable {

    private YHC impl = null;

    private Qd onSslEvent = null;

    public YSa() : this(null) { }

    public YSa(Qd listener) : this(listener, null) { }

    public YSa(Qd listener, object entity) : base() {
        
        this.onSslEvent = listener;
        
        try {
            // entity falls back to this object, and a YKM during setup is swallowed. That skips
            // the later defaults and leaves impl null if YHC construction failed.
            this.impl = new YHC(this, entity == null ? this : entity);
            
            this.impl.Ek("");
            this.impl.v(4);
            this.impl.q("");
            ((Ybj)this.impl).R("");
            this.impl.W("");
            this.impl.Y(true);
            this.impl.c(true);
        } catch(YKM) {
        }
        
    }

    public void Dispose() {
        
        if (this.impl != null) {
            this.impl.Dispose();
            this.impl = null;
        }
    }

    public int R() {
        // R counts the entries of impl.G(); S reads the entry at index, valid from 0 to R()-1,
        // cast to YHd.
        int ret = this.impl.G().Count;

        return ret;
    }

    public string S(int index) {
        string ret = ((YHd)this.impl.G()[index]).i();

        return ret;
    }

    public string W() {
        string ret = this.impl.H();

        return ret;
    }

    public string p(string name) {
        try {
            return ((WQt)this.impl).e(name);
        } catch(YKM e) {
            throw new YSO(e);
        }
    }

    public void K(string val) {
        try {
            ((Ybj)this.impl).W(val);
        } catch(YKM e) {
            throw new YSO(e);
        }
    }

    public void O() {
        try {
            this.impl.zJ();
        } catch(YKM e) {
            throw new YSO(e);
        }
    }

    /// <summary>
    /// The Stream must actually be a WOF; any other Stream fails the cast with
    /// InvalidCastException, which the YKM catch does not wrap.
    /// </summary>
    public void F(System.IO.Stream val) {
        try {
            this.impl.M((WOF)val);
        } catch(YKM e) {
            throw new YSO(e);
        }
    }

    /// <summary>
    /// Relays run only when a listener exists; cancel arrays are shared with the listener, so its
    /// writes reach the caller.
    /// </summary>
    public virtual void Ao(int connectionId, bool[] cancel){
        if ( this.onSslEvent != null ) {
            this.onSslEvent.CB(connectionId, cancel);
        }
    }

    public virtual void Ed(int connectionId){
        if ( this.onSslEvent != null ) {
            this.onSslEvent.kh(connectionId);
        }
    }

    public virtual void ho(string host, int port, int code, string description, bool[] cancel){
        if ( this.onSslEvent != null ) {
            this.onSslEvent.f(host, port, code, description, cancel);
        }
    }

    public virtual void AX(string[] certificates, bool[] cancel){
        if ( this.onSslEvent != null ) {
            this.onSslEvent.Cn(certificates, cancel);
        }
    }

    public virtual void Vg(byte[] sessionId, string ciphersuite, long creationTime, int lifetime){
        if ( this.onSslEvent != null ) {
            this.onSslEvent.hC(sessionId, ciphersuite, creationTime, lifetime);
        }
    }

}

}
