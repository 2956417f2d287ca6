/*
 * Wraps an fcR instance held in egl behind setters that take strings and numbers, and relays a set
 * of callbacks to an optional VG listener. The constructor creates egl, passing either the given
 * owner or the connection itself, and writes a baseline configuration. Each setter then overwrites
 * one value on egl or on the objects returned by egl.Eh() and egl.HE(), turning the library's
 * FrameWriteException into Rxz. The name-based setters upper-case a name, pick an integer code and
 * pass it to a numeric setter. Dispose releases and clears egl, after which no other member may be
 * used.
 */
using System;
using TD.SandardHttp;
using TD.SandardHttp.Http;
using TD.SandardHttp.Connector;

namespace ApiScript.Translation {
    internal class ServiceConnection : wLS, wLL, wLD, HS, IDisposable {

        /// <summary>
        /// Null when no listener is given, in which case every Forward method does nothing.
        /// </summary>
        private VG listener;

        /// <summary>
        /// Chains to the two-argument constructor with both listener and owner null.
        /// </summary>
        public ServiceConnection() 
            : this((VG) null) {
        }

        public ServiceConnection(VG listener)
            : this(listener, (object) null) {
        }

        /// <summary>
        /// When owner is null, the connection passes itself to fcR as the owner.
        /// </summary>
        public ServiceConnection(VG listener, object owner) {
            this.egl = (fcR) null;
            this.listener = (VG) null;
            this.listener = listener;
            // Several baseline values go through the same egl calls as public setters: b as
            // SetRegion with "us-east-1", i as SetUseProxy with false, t as SetProxyServer with an
            // empty string, and TI as SetTimeout with 60. A FrameWriteException anywhere in this
            // block is swallowed, so construction does not fail from it. egl then keeps whatever
            // was written before the throw, or stays null if fcR's constructor threw.
            try {
                this.egl = new fcR(this, owner == null ? this : owner);
                this.egl.d("");
                this.egl.s(0);
                this.egl.t("");
                this.egl.f(0);
                this.egl.tn(0);
                ((ccz) this.egl).L("");
                this.egl.i(false);
                this.egl.b("us-east-1");
                this.egl.gd("");
                this.egl.EH(0);
                this.egl.TI(60);
            }
            catch (FrameWriteException) {
            }
        }

        /// <summary>
        /// May be called more than once: the first call disposes egl and clears it, and later calls
        /// return at the null check. Every other member uses egl without a null check, so none of
        /// them may be called after this.
        /// </summary>
        public void Dispose() {
            if (this.egl == null)
                return;
            this.egl.Dispose();
            this.egl = (fcR) null;
        }

        /// <summary>
        /// Each setter follows one pattern: write the value to egl or a sub-object, and rethrow any
        /// FrameWriteException as an Rxz wrapping the original. Callers therefore handle only Rxz.
        /// </summary>
        public void SetProxyServer(string value) {
            try {
                this.egl.t(value);
            }
            catch (FrameWriteException ex) {
                throw new Rxz(ex);
            }
        }

        public void SetProxyPort(int value) {
            try {
                // Port, user, password, timeout and domain are written to the object returned by
                // egl.Eh(), which is fetched anew on each call.
                this.egl.Eh().f(value);
            }
            catch (FrameWriteException ex) {
                throw new Rxz(ex);
            }
        }

        /// <summary>
        /// Matching ignores case because the value is upper-cased first. For example, "socks4a"
        /// becomes "SOCKS4A" and selects 10, while NONE, TUNNEL, SOCKS4 and SOCKS5 select 0 to 3.
        /// </summary>
        public void SetProxyType(string value) {
            try {
                // A null value is thrown as FrameWriteException inside the try, so the catch below
                // turns it into Rxz like any other bad name.
                if (value == null)
                    throw new FrameWriteException("The Enum string value can't be null.");
                switch (value.ToUpper()) {
                    case "NONE":
                        this.SetProxyPort(0);
                        break;
                    case "TUNNEL":
                        this.SetProxyPort(1);
                        break;
                    case "SOCKS4":
                        this.SetProxyPort(2);
                        break;
                    case "SOCKS5":
                        this.SetProxyPort(3);
                        break;
                    case "SOCKS4A":
                        this.SetProxyPort(10);
                        break;
                    // Any unlisted name throws, and the caller receives an Rxz whose inner message
                    // carries the rejected value.
                    default:
                        throw new FrameWriteException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (FrameWriteException ex) {
                throw new Rxz(ex);
            }
        }

        public void SetProxyUser(string value) {
            try {
                this.egl.Eh().o(value);
            }
            catch (FrameWriteException ex) {
                throw new Rxz(ex);
            }
        }

        public void SetProxyPassword(string value) {
            try {
                this.egl.Eh().K(value);
            }
            catch (FrameWriteException ex) {
                throw new Rxz(ex);
            }
        }

        public void SetProxyTimeout(int value) {
            try {
                this.egl.Eh().Q(value);
            }
            catch (FrameWriteException ex) {
                throw new Rxz(ex);
            }
        }

        public void SetProxyDomain(string value) {
            try {
                this.egl.Eh().n(value);
            }
            catch (FrameWriteException ex) {
                throw new Rxz(ex);
            }
        }

        /// <summary>
        /// Unlike the setters, this getter has no try/catch, so an exception from egl.X() reaches
        /// the caller unwrapped.
        /// </summary>
        public byte[] GetProxyBypass() {
            byte[] value = this.egl.X();
            return value;
        }

        public void SetProxyCertificate(byte[] value) {
            try {
                this.egl.E(value);
            }
            catch (FrameWriteException ex) {
                throw new Rxz(ex);
            }
        }

        public void SetUseProxy(bool value) {
            try {
                this.egl.i(value);
            }
            catch (FrameWriteException ex) {
                throw new Rxz(ex);
            }
        }

        /// <summary>
        /// Authentication, connection persistence, session, retry and cache settings are all
        /// written to the object returned by egl.HE().
        /// </summary>
        public void SetAuthMethod(int value) {
            try {
                this.egl.HE().c(value);
            }
            catch (FrameWriteException ex) {
                throw new Rxz(ex);
            }
        }

        /// <summary>
        /// Names map case-insensitively to SetAuthMethod codes: BASIC 0, DIGEST 1, PROPRIETARY 2,
        /// NONE 3, NTLM 4 and NEGOTIATE 5. For example, "Ntlm" upper-cases to "NTLM" and yields 4.
        /// </summary>
        public void SetAuthType(string value) {
            try {
                if (value == null)
                    throw new FrameWriteException("The Enum string value can't be null.");
                switch (value.ToUpper()) {
                    case "BASIC":
                        this.SetAuthMethod(0);
                        break;
                    case "DIGEST":
                        this.SetAuthMethod(1);
                        break;
                    case "PROPRIETARY":
                        this.SetAuthMethod(2);
                        break;
                    case "NONE":
                        this.SetAuthMethod(3);
                        break;
                    case "NTLM":
                        this.SetAuthMethod(4);
                        break;
                    case "NEGOTIATE":
                        this.SetAuthMethod(5);
                        break;
                    default:
                        throw new FrameWriteException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (FrameWriteException ex) {
                throw new Rxz(ex);
            }
        }

        public void SetPersistConnection(bool value) {
            try {
                this.egl.HE().j(value);
            }
            catch (FrameWriteException ex) {
                throw new Rxz(ex);
            }
        }

        public void SetSessionName(string value) {
            try {
                this.egl.HE().w(value);
            }
            catch (FrameWriteException ex) {
                throw new Rxz(ex);
            }
        }

        public void SetRetryCount(int value) {
            try {
                this.egl.HE().n(value);
            }
            catch (FrameWriteException ex) {
                throw new Rxz(ex);
            }
        }

        public void SetCachePath(string value) {
            try {
                this.egl.HE().t(value);
            }
            catch (FrameWriteException ex) {
                throw new Rxz(ex);
            }
        }

        public void SetCacheMode(int value) {
            try {
                this.egl.HE().P(value);
            }
            catch (FrameWriteException ex) {
                throw new Rxz(ex);
            }
        }

        /// <summary>
        /// AUTOMATIC, ALWAYS, NEVER and TUNNEL map to 0 to 3, and the code is applied with
        /// SetCacheMode.
        /// </summary>
        public void SetCacheModeName(string value) {
            try {
                if (value == null)
                    throw new FrameWriteException("The Enum string value can't be null.");
                switch (value.ToUpper()) {
                    case "AUTOMATIC":
                        this.SetCacheMode(0);
                        break;
                    case "ALWAYS":
                        this.SetCacheMode(1);
                        break;
                    case "NEVER":
                        this.SetCacheMode(2);
                        break;
                    case "TUNNEL":
                        this.SetCacheMode(3);
                        break;
                    default:
                        throw new FrameWriteException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (FrameWriteException ex) {
                throw new Rxz(ex);
            }
        }

        public void SetCacheLocation(string value) {
            try {
                this.egl.HE().s(value);
            }
            catch (FrameWriteException ex) {
                throw new Rxz(ex);
            }
        }

        public void SetRegion(string value) {
            try {
                this.egl.b(value);
            }
            catch (FrameWriteException ex) {
                throw new Rxz(ex);
            }
        }

        /// <summary>
        /// Writes an integer code through egl.gP. SetProviderByName is the name-based way to reach
        /// it.
        /// </summary>
        public void SetRegionCode(int value) {
            try {
                this.egl.gP(value);
            }
            catch (FrameWriteException ex) {
                throw new Rxz(ex);
            }
        }

        /// <summary>
        /// Codes run from 0 to 12 in case order, AMAZON_S3 through OORT_DSS, while CUSTOM jumps to
        /// 255. For example, "wasabi" gives 3 and "custom" gives 255.
        /// </summary>
        public void SetProviderByName(string value) {
            try {
                if (value == null)
                    throw new FrameWriteException("The Enum string value can't be null.");
                switch (value.ToUpper()) {
                    case "AMAZON_S3":
                        this.SetRegionCode(0);
                        break;
                    case "DIGITAL_OCEAN":
                        this.SetRegionCode(1);
                        break;
                    case "GOOGLE_STORAGE":
                        this.SetRegionCode(2);
                        break;
                    case "WASABI":
                        this.SetRegionCode(3);
                        break;
                    case "BACKBLAZE_B2":
                        this.SetRegionCode(4);
                        break;
                    case "HUAWEI":
                        this.SetRegionCode(5);
                        break;
                    case "ALIBABA":
                        this.SetRegionCode(6);
                        break;
                    case "IBM":
                        this.SetRegionCode(7);
                        break;
                    case "ORACLE":
                        this.SetRegionCode(8);
                        break;
                    case "LINODE":
                        this.SetRegionCode(9);
                        break;
                    case "CLOUDFLARE_R2":
                        this.SetRegionCode(10);
                        break;
                    case "SEAGATE_LYVE_CLOUD":
                        this.SetRegionCode(11);
                        break;
                    case "OORT_DSS":
                        this.SetRegionCode(12);
                        break;
                    case "CUSTOM":
                        this.SetRegionCode(255);
                        break;
                    default:
                        throw new FrameWriteException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (FrameWriteException ex) {
                throw new Rxz(ex);
            }
        }

        /// <summary>
        /// Both query setters build a new cqS and hand it to egl.TF. Here it is built from the raw
        /// string; SetQueryParts builds it from a code and three strings.
        /// </summary>
        public void SetQuery(string value) {
            try {
                this.egl.TF(new cqS(value));
            }
            catch (FrameWriteException ex) {
                throw new Rxz(ex);
            }
        }

        public void SetQueryParts(int code, string arg1, string arg2, string arg3) {
            try {
                this.egl.TF(new cqS(code, arg1, arg2, arg3));
            }
            catch (FrameWriteException ex) {
                throw new Rxz(ex);
            }
        }

        /// <summary>
        /// Replaces the timeout of 60 that the constructor writes.
        /// </summary>
        public void SetTimeout(int value) {
            try {
                this.egl.TI(value);
            }
            catch (FrameWriteException ex) {
                throw new Rxz(ex);
            }
        }

        /// <summary>
        /// Returns whatever egl.TS gives for the value, wrapping a FrameWriteException as Rxz like
        /// the setters do.
        /// </summary>
        public string ReadConfigValue(string value) {
            try {
                return this.egl.TS(value);
            }
            catch (FrameWriteException ex) {
                throw new Rxz(ex);
            }
        }

        public void SetFilePath(string value) {
            try {
                this.egl.gh(value);
            }
            catch (FrameWriteException ex) {
                throw new Rxz(ex);
            }
        }

        public string GetServerName() {
            try {
                return this.egl.ew();
            }
            catch (FrameWriteException ex) {
                throw new Rxz(ex);
            }
        }

        public void SetCustomHeader(string value) {
            try {
                this.egl.gj(value);
            }
            catch (FrameWriteException ex) {
                throw new Rxz(ex);
            }
        }

        /// <summary>
        /// Each Forward method passes its arguments unchanged and in the same order to one listener
        /// method. It returns without effect when there is no listener, and being virtual, it can
        /// be overridden by a subclass.
        /// </summary>
        public virtual void ForwardSetCredentials(string arg1, string arg2, string arg3, string arg4) {
            if (this.listener == null)
                return;
            this.listener.Hl(arg1, arg2, arg3, arg4);
        }

        public virtual void ForwardSetRetries(int arg1) {
            if (this.listener == null)
                return;
            this.listener.OF(arg1);
        }

        public virtual void ForwardSetHeader(int arg1, string arg2) {
            if (this.listener == null)
                return;
            this.listener.kW(arg1, arg2);
        }

        public virtual void ForwardSetFlags(int arg1, int arg2, bool[] arg3) {
            if (this.listener == null)
                return;
            this.listener.SR(arg1, arg2, arg3);
        }

        public virtual void ForwardSetBucket(string arg1, string arg2) {
            if (this.listener == null)
                return;
            this.listener.kR(arg1, arg2);
        }

        public virtual void ForwardSetRegion(int arg1, string arg2, string arg3) {
            if (this.listener == null)
                return;
            this.listener.Sp(arg1, arg2, arg3);
        }

        public virtual void ForwardSetKey(string arg1, string arg2) {
            if (this.listener == null)
                return;
            this.listener.kp(arg1, arg2);
        }

        public virtual void ForwardSetFullOptions(string arg1, string arg2, string arg3, long arg4, string arg5, string arg6, string arg7, string arg8, string arg9, bool arg10, bool arg11) {
            if (this.listener == null)
                return;
            this.listener.e(arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9, arg10, arg11);
        }

        public virtual void ForwardSetOptions(int arg1, string arg2, string arg3, long arg4, string arg5, string arg6, string arg7) {
            if (this.listener == null)
                return;
            this.listener.S(arg1, arg2, arg3, arg4, arg5, arg6, arg7);
        }

        public virtual void ForwardSetEndpoint(string arg1, string arg2) {
            if (this.listener == null)
                return;
            this.listener.kB(arg1, arg2);
        }

        public virtual void ForwardSetLimits(int arg1, long arg2, long arg3, int arg4) {
            if (this.listener == null)
                return;
            this.listener.Hg(arg1, arg2, arg3, arg4);
        }

        public virtual void ForwardSetContent(byte[] arg1, string arg2, string arg3, string arg4, bool[] arg5) {
            if (this.listener == null)
                return;
            this.listener.B(arg1, arg2, arg3, arg4, arg5);
        }

        public virtual void ForwardSetName(string arg1) {
            if (this.listener == null)
                return;
            this.listener.OW(arg1);
        }

        public virtual void ForwardSetMode(int arg1) {
            if (this.listener == null)
                return;
            this.listener.OR(arg1);
        }

        public virtual void ForwardSetPayload(int arg1, long arg2, int arg3, byte[] arg4) {
            if (this.listener == null)
                return;
            this.listener.Hx(arg1, arg2, arg3, arg4);
        }
    }
    /// <summary>
    /// Takes a VM listener, casts it to VG and passes it to the base constructor. The parameterless
    /// constructor reaches the base chain with a null listener, so the connection becomes its own
    /// owner.
    /// </summary>
    [Obsolete]
    internal class LegacyServiceConnection : ServiceConnection {
        [Obsolete]
        public LegacyServiceConnection() {
        }
        [Obsolete]
        public LegacyServiceConnection(VM listener)
            : base((VG) listener) {
        }
    }
}
