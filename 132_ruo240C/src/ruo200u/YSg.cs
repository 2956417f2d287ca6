/*
 * Wraps a Ybg kept in the inherited field q and exposes setters that delegate to it, to its dM()
 * object, or to its WQa.le() object. A YKM from these calls is rethrown as YSt. Several setters
 * come in pairs: a numeric one and a string one that maps a name to a code and calls the numeric
 * one, so both paths reach the same underlying setter. Callbacks go to an optional uEK listener,
 * and Dispose releases q and nulls it.
 */
namespace ruo200u {
using System;

class YSg : Ybp, Ybu, ut, IDisposable {
    
    private uEK onHttpEvent = null;

    public YSg() : this(null) { }

    public YSg(uEK listener) : this(listener, null) { }

    public YSg(uEK listener, object entity) : base() {
        
        // q ends up null if the Ybg constructor throws, because that YKM is swallowed below.
        q = null;
        this.onHttpEvent = listener;
        
        try {
            // entity falls back to this object; a YKM from any default setter stops the remaining
            // defaults from being applied.
            q = new Ybg(this, entity == null ? this : entity);
            
            q.q("");
            q.N(0);
            q.v("");
            q.M(0);
            q.Pa(0);
            q.W("");
            ((YRd)q).G(false);
            // Default for q.Z; lN replaces it later.
            q.Z("us-east-1");
            q.qA("");
            // Default of 60 for q.Jy; li replaces it later.
            q.Jy(60);
        } catch(YKM) {
        }
        
    }

    public void Dispose() {
        
        if (q != null) {
            q.Dispose();
            // Nulling q makes a repeated Dispose call do nothing.
            q = null;
        }
    }

    public void S(string val) {
        try {
            q.v(val);
        } catch(YKM e) {
            throw new YSt(e);
        }
    }

    /// <summary>
    /// Forwards the code to dM().N; K below maps names to the codes it accepts.
    /// </summary>
    public void p(int val) {
        try {
            q.dM().N(val);
        } catch(YKM e) {
            throw new YSt(e);
        }
    }

    /// <summary>
    /// The name lookup is case-insensitive through ToUpper; for example, "socks4a" becomes
    /// "SOCKS4A" and calls p(10). The codes are not contiguous: 0 to 3, then 10. A null or unknown
    /// name throws a YKM inside the try, which is wrapped as YSt. A YSt raised by p itself is not a
    /// YKM and passes through unchanged.
    /// </summary>
    public void K(string val) {
        try {
            //assume it's an enum constant name
            if (val == null) {
                throw new YKM("The Enum string value can't be null.");
            }
            switch (val.ToUpper()) {
                case "NONE": 
                    p(0);
                    break;
                case "TUNNEL": 
                    p(1);
                    break;
                case "SOCKS4": 
                    p(2);
                    break;
                case "SOCKS5": 
                    p(3);
                    break;
                case "SOCKS4A": 
                    p(10);
                    break;
                default: 
                    throw new YKM("The Enum string value '" + val + "' is invalid.");
            }
        } catch(YKM e) {
            throw new YSt(e);
        }
    }

    public void F(string val) {
        try {
            q.dM().p(val);
        } catch(YKM e) {
            throw new YSt(e);
        }
    }

    public void N(string val) {
        try {
            q.dM().K(val);
        } catch(YKM e) {
            throw new YSt(e);
        }
    }

    public void M(int val) {
        try {
            q.dM().F(val);
        } catch(YKM e) {
            throw new YSt(e);
        }
    }

    public void e(string val) {
        try {
            q.dM().M(val);
        } catch(YKM e) {
            throw new YSt(e);
        }
    }

    /// <summary>
    /// Returns whatever q.D() gives, with no YKM handling; the i(byte[]) overload below sets the
    /// value through q.j instead.
    /// </summary>
    public byte[] i() {
        byte[] val = q.D();

        return val;
    }

    public void i(byte[] val) {
        try {
            q.j(val);
        } catch(YKM e) {
            throw new YSt(e);
        }
    }

    /// <summary>
    /// This is the same YRd.G setter that the constructor defaults to false.
    /// </summary>
    public void G(bool val) {
        try {
            ((YRd)q).G(val);
        } catch(YKM e) {
            throw new YSt(e);
        }
    }

    /// <summary>
    /// D and the setters R, W, O, lS, lp and lF all target the object returned by ((WQa)q).le().
    /// </summary>
    public void D(int val) {
        try {
            ((WQa)q).le().p(val);
        } catch(YKM e) {
            throw new YSt(e);
        }
    }

    /// <summary>
    /// Maps BASIC to 0, DIGEST to 1, PROPRIETARY to 2, NONE to 3, NTLM to 4 and NEGOTIATE to 5
    /// through D. NONE is 3 here, not 0 as in K.
    /// </summary>
    public void x(string val) {
        try {
            //assume it's an enum constant name
            if (val == null) {
                throw new YKM("The Enum string value can't be null.");
            }
            switch (val.ToUpper()) {
                case "BASIC": 
                    D(0);
                    break;
                case "DIGEST": 
                    D(1);
                    break;
                case "PROPRIETARY": 
                    D(2);
                    break;
                case "NONE": 
                    D(3);
                    break;
                case "NTLM": 
                    D(4);
                    break;
                case "NEGOTIATE": 
                    D(5);
                    break;
                default: 
                    throw new YKM("The Enum string value '" + val + "' is invalid.");
            }
        } catch(YKM e) {
            throw new YSt(e);
        }
    }

    public void R(bool val) {
        try {
            ((WQa)q).le().x(val);
        } catch(YKM e) {
            throw new YSt(e);
        }
    }

    public void W(string val) {
        try {
            ((WQa)q).le().F(val);
        } catch(YKM e) {
            throw new YSt(e);
        }
    }

    public void O(int val) {
        try {
            ((WQa)q).le().N(val);
        } catch(YKM e) {
            throw new YSt(e);
        }
    }

    public void lS(string val) {
        try {
            ((WQa)q).le().M(val);
        } catch(YKM e) {
            throw new YSt(e);
        }
    }

    public void lp(int val) {
        try {
            ((WQa)q).le().e(val);
        } catch(YKM e) {
            throw new YSt(e);
        }
    }

    /// <summary>
    /// For example, "never" becomes "NEVER" and calls lp(2); the codes run from 0 to 3.
    /// </summary>
    public void lK(string val) {
        try {
            //assume it's an enum constant name
            if (val == null) {
                throw new YKM("The Enum string value can't be null.");
            }
            switch (val.ToUpper()) {
                case "AUTOMATIC": 
                    lp(0);
                    break;
                case "ALWAYS": 
                    lp(1);
                    break;
                case "NEVER": 
                    lp(2);
                    break;
                case "TUNNEL": 
                    lp(3);
                    break;
                default: 
                    throw new YKM("The Enum string value '" + val + "' is invalid.");
            }
        } catch(YKM e) {
            throw new YSt(e);
        }
    }

    public void lF(string val) {
        try {
            ((WQa)q).le().i(val);
        } catch(YKM e) {
            throw new YSt(e);
        }
    }

    /// <summary>
    /// Replaces the Z value that the constructor set.
    /// </summary>
    public void lN(string val) {
        try {
            q.Z(val);
        } catch(YKM e) {
            throw new YSt(e);
        }
    }

    public void lM(int val) {
        try {
            q.qr(val);
        } catch(YKM e) {
            throw new YSt(e);
        }
    }

    /// <summary>
    /// Ten named values map to 0 through 9, and CUSTOM jumps to 255. For example, "custom" calls
    /// lM(255), which forwards to q.qr.
    /// </summary>
    public void le(string val) {
        try {
            //assume it's an enum constant name
            if (val == null) {
                throw new YKM("The Enum string value can't be null.");
            }
            switch (val.ToUpper()) {
                case "AMAZON_S3": 
                    lM(0);
                    break;
                case "DIGITAL_OCEAN": 
                    lM(1);
                    break;
                case "GOOGLE_STORAGE": 
                    lM(2);
                    break;
                case "WASABI": 
                    lM(3);
                    break;
                case "BACKBLAZE_B2": 
                    lM(4);
                    break;
                case "HUAWEI": 
                    lM(5);
                    break;
                case "ALIBABA": 
                    lM(6);
                    break;
                case "IBM": 
                    lM(7);
                    break;
                case "ORACLE": 
                    lM(8);
                    break;
                case "LINODE": 
                    lM(9);
                    break;
                case "CUSTOM": 
                    lM(255);
                    break;
                default: 
                    throw new YKM("The Enum string value '" + val + "' is invalid.");
            }
        } catch(YKM e) {
            throw new YSt(e);
        }
    }

    public void li(int val) {
        try {
            q.Jy(val);
        } catch(YKM e) {
            throw new YSt(e);
        }
    }

    /// <summary>
    /// The WQt cast is a runtime cast; a failure raises InvalidCastException, which falls outside
    /// the YKM catch.
    /// </summary>
    public string lG(string name) {
        try {
            return ((WQt)q).e(name);
        } catch(YKM e) {
            throw new YSt(e);
        }
    }

    public void lD(string val) {
        try {
            q.qS(val);
        } catch(YKM e) {
            throw new YSt(e);
        }
    }

    public string b() {
        try {
            return q.li();
        } catch(YKM e) {
            throw new YSt(e);
        }
    }

    public void lx(string val) {
        try {
            q.qv(val);
        } catch(YKM e) {
            throw new YSt(e);
        }
    }

    /// <summary>
    /// Each relay below calls the matching uEK method with unchanged arguments, and only when a
    /// listener was given.
    /// </summary>
    public virtual void Vf(string first, string second, string third, string fourth){
        if ( this.onHttpEvent != null ) {
            this.onHttpEvent.hw(first, second, third, fourth);
        }
    }

    public virtual void EU(int connectionId){
        if ( this.onHttpEvent != null ) {
            this.onHttpEvent.PI(connectionId);
        }
    }

    public virtual void yz(int connectionId, string status){
        if ( this.onHttpEvent != null ) {
            this.onHttpEvent.Co(connectionId, status);
        }
    }

    /// <summary>
    /// cancel, like action in h below, is the caller's array, so elements the listener sets are
    /// seen after the call returns.
    /// </summary>
    public virtual void Ut(int connectionId, int responseCode, bool[] cancel){
        if ( this.onHttpEvent != null ) {
            this.onHttpEvent.VX(connectionId, responseCode, cancel);
        }
    }

    public virtual void AI(string name, string value){
        if ( this.onHttpEvent != null ) {
            this.onHttpEvent.Ct(name, value);
        }
    }

    public virtual void UX(int code, string name, string id){
        if ( this.onHttpEvent != null ) {
            this.onHttpEvent.Vo(code, name, id);
        }
    }

    public virtual void AP(string name, string value){
        if ( this.onHttpEvent != null ) {
            this.onHttpEvent.CJ(name, value);
        }
    }

    /// <summary>
    /// The eleven parameters are passed positionally, so their order must match uEK.I exactly,
    /// since several are adjacent strings.
    /// </summary>
    public virtual void C(string first, string second, string third, long size, string fifth, string sixth, string seventh, string eighth, string ninth, bool firstFlag, bool secondFlag) {
        if ( this.onHttpEvent != null ) {
            this.onHttpEvent.I(first, second, third, size, fifth, sixth, seventh, eighth, ninth, firstFlag, secondFlag);
        }
    }

    public virtual void k(int code, string first, string second, long size, string fourth, string fifth, string sixth) {
        if ( this.onHttpEvent != null ) {
            this.onHttpEvent.C(code, first, second, size, fourth, fifth, sixth);
        }
    }

    public virtual void Ay(string name, string value){
        if ( this.onHttpEvent != null ) {
            this.onHttpEvent.Cr(name, value);
        }
    }

    public virtual void Vn(int connectionId, long first, long second, int percent){
        if ( this.onHttpEvent != null ) {
            this.onHttpEvent.hU(connectionId, first, second, percent);
        }
    }

    public virtual void h(byte[] data, string tableName, string name, string id, bool[] action){
        if ( this.onHttpEvent != null ) {
            this.onHttpEvent.l(data, tableName, name, id, action);
        }
    }

    public virtual void U(string name){
        if ( this.onHttpEvent != null ) {
            this.onHttpEvent.Ph(name);
        }
    }

    public virtual void Es(int level){
        if ( this.onHttpEvent != null ) {
            this.onHttpEvent.PV(level);
        }
    }

    public virtual void VB(int code, long rowNumber, int columns, byte[] data){
        if ( this.onHttpEvent != null ) {
            this.onHttpEvent.hs(code, rowNumber, columns, data);
        }
    }

}

}
