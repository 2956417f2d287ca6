/*
 * Wraps a Yua instance behind a small set of methods. Setters and j() delegate to it and rethrow
 * any YKM as YSF, while getters read its values directly. The relay methods forward notifications
 * to an optional YCK listener. The constructor creates the Yua and applies a fixed set of
 * defaults, and Dispose releases it.
 */
namespace ruo200u {
using System;

class YCu : YFd, IDisposable {

    
    private Yua impl = null;
    
    /// <summary>
    /// Listener for the relay methods below; when it is null, every notification is dropped.
    /// </summary>
    private YCK info = null;

    public YCu() : this(null) { }

    public YCu(YCK listener) : this(listener, null) { }

    public YCu(YCK listener, object entity) : base() {
        
        info=listener;
        
        try {
            // The entity argument falls back to this object when null. Any YKM thrown here or by
            // the defaults below is swallowed. The defaults after a failing call are then not
            // applied, and if Yua construction itself fails, impl stays null.
            this.impl = new Yua(this, entity == null ? this : entity);
            
            this.impl.v(true);
            this.impl.T("");
            this.impl.Y("");
            this.impl.W("");
            this.impl.q("");
            this.impl.a(false);
            this.impl.e(true);
            this.impl.G("");
            this.impl.Tv("");
            this.impl.F("");
            this.impl.TT("");
            this.impl.Z("");
        } catch(YKM) {
        }
        
    }

    public void Dispose() {
        
        // Setting impl to null makes a second Dispose call do nothing.
        if (this.impl != null) {
            this.impl.Dispose();
            this.impl = null;
        }
    }

    /// <summary>
    /// Setters and j() convert a YKM from impl into YSF; the getters O, K, F, S and T have no such
    /// handling, so any exception there reaches the caller unchanged.
    /// </summary>
    public void S(bool val) {
        try {
            this.impl.v(val);
        } catch(YKM e) {
            throw new YSF(e);
        }
    }

    public void p(string val) {
        try {
            this.impl.T(val);
        } catch(YKM e) {
            throw new YSF(e);
        }
    }

    public int O() {
        // O counts the entries of impl.i(); K and F take indexes from 0 to O()-1 into that same
        // list.
        int ret = this.impl.i().Count;

        return ret;
    }

    public string K(int index) {
        // Each entry is cast to Yuz; K returns its F() value and F returns its G() value for the
        // same index.
        string ret = ((Yuz)this.impl.i()[index]).F();

        return ret;
    }

    public string F(int index) {
        string ret = ((Yuz)this.impl.i()[index]).G();

        return ret;
    }

    public string S() {
        string ret = this.impl.N();

        return ret;
    }

    public void N(string val) {
        try {
            this.impl.F(val);
        } catch(YKM e) {
            throw new YSF(e);
        }
    }

    public string T() {
        string ret = this.impl.e();

        return ret;
    }

    public void j() {
        try {
            this.impl.D();
        } catch(YKM e) {
            throw new YSF(e);
        }
    }

    /// <summary>
    /// Each relay method checks the listener on every call and otherwise does nothing. Because they
    /// are virtual, a subclass can override them to handle notifications without a listener.
    /// </summary>
    public virtual void mr(string text){
        bool fireEvent = info != null;
        
        if ( fireEvent ) {
            info.a(text);
        }
    }

    public virtual void mm(string text){
        bool fireEvent = info != null;
        
        if ( fireEvent ) {
            info.L(text);
        }
    }

    public virtual void VU(string first, string second, string third, bool flag){
        bool fireEvent = info != null;
        
        if ( fireEvent ) {
            info.W(first, second, third, flag);
        }
    }

    public virtual void mg(string text){
        bool fireEvent = info != null;
        
        if ( fireEvent ) {
            info.r(text);
        }
    }

    public virtual void yB(int code, string text){
        bool fireEvent = info != null;
        
        if ( fireEvent ) {
            info.B(code, text);
        }
    }

    public virtual void yf(string name, string[] values){
        bool fireEvent = info != null;
        
        if ( fireEvent ) {
            info.K(name, values);
        }
    }

    public virtual void mQ(string text){
        bool fireEvent = info != null;
        
        if ( fireEvent ) {
            info.H(text);
        }
    }

    public virtual void mE(string text){
        bool fireEvent = info != null;
        
        if ( fireEvent ) {
            info.F(text);
        }
    }

    public virtual void mz(string text){
        bool fireEvent = info != null;
        
        if ( fireEvent ) {
            info.E(text);
        }
    }

    public virtual void yl(string name, string value){
        bool fireEvent = info != null;
        
        if ( fireEvent ) {
            info.M(name, value);
        }
    }

    public virtual void Vs(string first, string second, string third, bool flag){
        bool fireEvent = info != null;
        
        if ( fireEvent ) {
            info.C(first, second, third, flag);
        }
    }

    public virtual void yd(string name, string value){
        bool fireEvent = info != null;
        
        if ( fireEvent ) {
            info.I(name, value);
        }
    }

    public virtual void gI(string text){
        bool fireEvent = info != null;
        
        if ( fireEvent ) {
            info.T(text);
        }
    }

}

}
