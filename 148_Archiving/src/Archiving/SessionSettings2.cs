/*
 * Exposes the settings and operations of one EngineInfoProvider, created in the constructor, as
 * Get, Set and Is methods, and forwards events to an optional IBufferWriter listener. Most plain
 * getters return the engine's value directly and let any exception pass, while setters and the
 * enum-name helpers catch EdiException and rethrow it wrapped in a ClientException. Options coded
 * as integers have paired name methods that map codes to upper-case names and back, and reject
 * unknown codes or names. The proxy object, the proxy-auth object and three key objects are
 * reached through the engine and can be null, so each has an Is...Missing check to call before its
 * other accessors. Dispose releases the engine, after which only SetListener and the Raise methods
 * still work.
 */
using System;

namespace Archiving {

    /// <summary>
    /// Keeps just two fields, the engine and the listener, so every value a getter returns is read
    /// from the engine at the moment of the call. The class holds no copies of settings.
    /// </summary>
    internal class SessionSettings2 : ISessionOptions, ISecureClient, IDisposable {
        /// <summary>
        /// Created once in the constructor and set to null by Dispose. Every engine-backed member
        /// except Dispose dereferences it with no null check, so those members need an instance
        /// that has not been disposed.
        /// </summary>
        private EngineInfoProvider engine = null;
        /// <summary>
        /// Optional event sink; while it is null, the Raise methods do nothing. It is set at
        /// construction or replaced later by SetListener, and this class never disposes it.
        /// </summary>
        private IBufferWriter listener = null;

        /// <summary>
        /// Chains to the one-argument constructor with a null sink, which in turn passes a null
        /// owner, so the engine is built with this instance as its owner and no events are
        /// forwarded until SetListener supplies a sink.
        /// </summary>
        public SessionSettings2() : this((IBufferWriter)null) {
        }

        /// <summary>
        /// Passes a null owner on, so the three-argument constructor puts this instance in its
        /// place.
        /// </summary>
        public SessionSettings2(IBufferWriter sink) : this(sink, (Object)null) {
        }

        /// <summary>
        /// Stores the sink, builds the engine, then applies starting values. The engine always gets
        /// this instance as its first argument, and also as its second argument whenever owner is
        /// null; an explicit owner replaces only the second argument.
        /// </summary>
        public SessionSettings2(IBufferWriter sink, Object owner) {
            // Assigned before the engine is created, so the sink is in place even if building the
            // engine fails below.
            listener = sink;
            // If the engine constructor or any of the calls below throws an EdiException, the
            // empty catch discards it: the instance is still built, the calls after the failing
            // one are skipped, and if the engine constructor itself threw, engine stays null.
            try {
                // This instance goes in as the first argument; the owner argument falls back to
                // this instance when the caller gave none.
                engine
                 = new EngineInfoProvider(this, owner == null ? this : owner);
                // These thirteen calls are the same ones made by SetHost, SetEnabled, SetPassword,
                // SetAuthMode, SetRedirectPolicy, SetBannerText, SetRealm, SetUserAgent,
                // SetSslProvider, SetTimeout, SetMaxDataSize, SetServerName and SetSignature, in
                // that order, so they give a new instance its starting values: string options
                // empty, enabled true, auth mode code 0 (named BASIC by GetAuthModeName), redirect
                // policy 0 (NEVER), SSL provider 0 (AUTOMATIC), timeout 60 and max data size 0.
                engine.Ox("");
                // The only boolean among the starting values; enabled starts as true.
                engine.jY(true);
                engine.dWz("");
                // Auth mode and redirect policy both start at code 0.
                engine.OO(0);
                engine.Ou(0);
                engine.dWE("");
                engine.dWv("");
                engine.dWu("");
                // SSL provider code 0, which GetSslProviderName names AUTOMATIC.
                engine.su(0);
                // Timeout starts at 60; this class exposes no getter for it, only SetTimeout.
                engine.ddE(60);
                // A long zero, matching the long parameter of SetMaxDataSize.
                engine.OB(0L);
                engine.jS("");
                engine.dWp("");
            } catch (EdiException) {
            }
        }

        /// <summary>
        /// Safe to call more than once: the first call disposes the engine and clears the field,
        /// and later calls find null and return. The listener is left in place, so Raise methods
        /// still forward after disposal, while any engine-backed member would hit a null engine.
        /// </summary>
        public void Dispose() {
            bool isDisposed = engine == null;
            if (!isDisposed) {
                engine.Dispose();
                // Clearing the field is what turns a second Dispose into a no-op.
                engine = null;
            }
        }

        /// <summary>
        /// Replaces the sink used by every Raise method; passing null turns forwarding off. The
        /// engine is not called here, so this works even after Dispose.
        /// </summary>
        public void SetListener(IBufferWriter sink) {
            listener = sink;
        }

        /// <summary>
        /// Returns the engine's value unchanged. Like the other plain getters, it has no try block,
        /// so an exception from the engine reaches the caller as it is rather than wrapped in a
        /// ClientException.
        /// </summary>
        public virtual String GetHost() {
            String result = engine.bU();
            return result;
        }

        /// <summary>
        /// Setters share one pattern: make one engine call and turn an EdiException into a
        /// ClientException that wraps it, so callers only need to catch ClientException for errors
        /// the engine reports. The constructor starts the host as an empty string through this same
        /// call.
        /// </summary>
        public virtual void SetHost(String value) {
            try {
                engine.Ox(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Reads the engine's enabled flag, which the constructor starts as true through
        /// SetEnabled's call.
        /// </summary>
        public virtual bool IsEnabled() {
            bool result = engine.bm();
            return result;
        }

        /// <summary>
        /// Follows the setter pattern; false and true are both passed on unchecked.
        /// </summary>
        public virtual void SetEnabled(bool value)
        {
            try
            {
                engine.jY(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter; SetUserName writes through a different, BaseConnection-typed view of the
        /// engine.
        /// </summary>
        public virtual String GetUserName()
        {
            String result = engine.zW();
            return result;
        }

        /// <summary>
        /// Unlike the other setters, this one casts engine to BaseConnection before the call. A
        /// failing cast raises InvalidCastException, which the EdiException catch does not handle,
        /// so that error would not be wrapped.
        /// </summary>
        public virtual void SetUserName(String value)
        {
            try
            {
                ((BaseConnection)engine).n(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter; the constructor passes an empty string through SetPassword's engine call.
        /// </summary>
        public virtual String GetPassword()
        {
            String result = engine.vQ();
            return result;
        }

        /// <summary>
        /// Same engine call the constructor uses to start the password as empty.
        /// </summary>
        public virtual void SetPassword(String value)
        {
            try
            {
                engine.dWz(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Returns the raw integer code; GetAuthModeName turns it into a name and accepts only
        /// codes 0 to 6.
        /// </summary>
        public virtual int GetAuthMode()
        {
            int result = engine.bQ();
            return result;
        }

        /// <summary>
        /// Maps the code from GetAuthMode to its upper-case name; for example 4 gives NTLM and 6
        /// gives OAUTH. Any other code, such as 7 or -1, reaches the default case, and its
        /// EdiException is caught at the end and rethrown as a ClientException, so callers see a
        /// ClientException for an unknown code.
        /// </summary>
        public virtual String GetAuthModeName()
        {
            try
            {
                var value = GetAuthMode();
                switch (value)
                {
                    case 0:
                        return "BASIC";
                    case 1:
                        return "DIGEST";
                    case 2:
                        return "PROPRIETARY";
                    case 3:
                        return "NONE";
                    case 4:
                        return "NTLM";
                    case 5:
                        return "NEGOTIATE";
                    case 6:
                        return "OAUTH";
                    default:
                        // Thrown inside the try, so the catch below wraps it into a
                        // ClientException the same way as an engine error.
                        throw new EdiException("The Enum value '" + value + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Passes the code to the engine with no range check here. The string overload calls this
        /// one after mapping a name, so both overloads end in the same engine call.
        /// </summary>
        public virtual void SetAuthMode(int value)
        {
            try
            {
                engine.OO(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Inverse of GetAuthModeName. Matching ignores case because the value is upper-cased
        /// first, so 'ntlm' and 'Ntlm' both select 4. A null or unknown name raises an EdiException
        /// that the catch wraps into a ClientException, and in both cases the engine is not called.
        /// </summary>
        public virtual void SetAuthMode(String value)
        {
            try
            {
                // Checked first because value.ToUpper() on null would throw a
                // NullReferenceException, which the EdiException catch would not wrap.
                if (value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                // Each case calls SetAuthMode(int), so the string and integer forms cannot drift
                // apart in how they reach the engine.
                switch (value.ToUpper())
                {
                    case "BASIC":
                        SetAuthMode(0);
                        break;
                    case "DIGEST":
                        SetAuthMode(1);
                        break;
                    case "PROPRIETARY":
                        SetAuthMode(2);
                        break;
                    case "NONE":
                        SetAuthMode(3);
                        break;
                    case "NTLM":
                        SetAuthMode(4);
                        break;
                    case "NEGOTIATE":
                        SetAuthMode(5);
                        break;
                    case "OAUTH":
                        SetAuthMode(6);
                        break;
                    default:
                        // The message quotes the caller's own spelling, not the upper-cased form.
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter for a flag the constructor does not set, so until SetKeepAlive is called it
        /// holds whatever value the engine starts with.
        /// </summary>
        public virtual bool IsKeepAlive()
        {
            bool result = engine.po();
            return result;
        }

        /// <summary>
        /// Not among the constructor's starting values; this is the only place this class changes
        /// it.
        /// </summary>
        public virtual void SetKeepAlive(bool value)
        {
            try
            {
                engine.dWd(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter; the domain is not among the constructor's starting values either.
        /// </summary>
        public virtual String GetDomain()
        {
            String result = engine.vN();
            return result;
        }

        /// <summary>
        /// Setter pattern; an empty or null domain is passed on unchecked.
        /// </summary>
        public virtual void SetDomain(String value)
        {
            try
            {
                engine.dWo(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Empties the header collection the engine returns. This method and AddHeader have no try
        /// block, so their exceptions are not wrapped. Every header accessor below indexes this
        /// same collection, so an index used before clearing is no longer valid.
        /// </summary>
        public void ClearHeaders()
        {
            engine.RO().Clear();
        }

        /// <summary>
        /// Appends a new AttributeItem built from name and value. Nothing here looks for an
        /// existing entry with the same name, so adding a name twice keeps both entries.
        /// </summary>
        public void AddHeader(String name, String value)
        {
            engine.RO().Add(new AttributeItem(name, value));
        }

        /// <summary>
        /// Each header accessor takes a position in the engine's collection and casts that entry to
        /// AttributeItem. An index outside the collection, or an entry of another type, throws from
        /// the indexer or the cast, and getters pass that exception through unwrapped.
        /// </summary>
        public virtual String GetHeaderName(int i)
        {
            String result = ((AttributeItem)engine.RO()[i]).P();
            return result;
        }

        public virtual String GetHeaderValue(int i)
        {
            // Same index and cast as GetHeaderName, reading a different member of the entry.
            String result = ((AttributeItem)engine.RO()[i]).s();
            return result;
        }

        public virtual String GetHeaderComment(int i)
        {
            // Same lookup as the other header getters; the value comes straight from the entry.
            String result = ((AttributeItem)engine.RO()[i]).A();
            return result;
        }

        /// <summary>
        /// Only an EdiException from the entry is wrapped. An out-of-range index or a failed cast
        /// is not an EdiException, so it passes through the catch unchanged.
        /// </summary>
        public virtual void SetHeaderName(int i, String value)
        {
            try
            {
                ((AttributeItem)engine.RO()[i]).U(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain read from the indexed entry; no name mapping is applied to this string.
        /// </summary>
        public virtual String GetHeaderKind(int i)
        {
            String result = ((AttributeItem)engine.RO()[i]).G();
            return result;
        }

        /// <summary>
        /// Boolean read from the indexed entry, with the same index rules as the other header
        /// getters.
        /// </summary>
        public virtual bool IsHeaderHidden(int i)
        {
            bool result = ((AttributeItem)engine.RO()[i]).O();
            return result;
        }

        /// <summary>
        /// Plain read from the indexed entry.
        /// </summary>
        public virtual String GetHeaderText(int i)
        {
            String result = ((AttributeItem)engine.RO()[i]).n();
            return result;
        }

        /// <summary>
        /// Same wrapping rule as SetHeaderName: only an EdiException from the entry becomes a
        /// ClientException.
        /// </summary>
        public virtual void SetHeaderText(int i, String value)
        {
            try
            {
                ((AttributeItem)engine.RO()[i]).r(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Hands the engine a new ResetRequest; an EdiException is wrapped as in the setters.
        /// </summary>
        public virtual void ResetProxy()
        {
            try
            {
                engine.wR(new ResetRequest());
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Every proxy accessor below reaches its object through the same engine call and uses it
        /// without a null check, so when this returns true those accessors throw a
        /// NullReferenceException. Call this first. It is one of the few getters that wraps an
        /// EdiException.
        /// </summary>
        public virtual bool IsProxyMissing()
        {
            try
            {
                return engine.Uy() == null;
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Dereferences the proxy object directly, so a missing proxy gives a
        /// NullReferenceException here.
        /// </summary>
        public virtual bool IsProxyActive()
        {
            bool result = engine.Uy().M();
            return result;
        }

        /// <summary>
        /// Even inside the try, a missing proxy object gives a NullReferenceException, which the
        /// catch does not wrap.
        /// </summary>
        public virtual void SetProxyEnabled(bool value)
        {
            try
            {
                engine.Uy().D(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Returns the raw code; the only codes GetProxyTypeName knows are 0, 1, 2, 3 and 10.
        /// </summary>
        public virtual int GetProxyType()
        {
            int result = engine.Uy().K();
            return result;
        }

        /// <summary>
        /// Codes are not contiguous: 0 to 3 map to NONE, TUNNEL, SOCKS4 and SOCKS5, and SOCKS4A is
        /// 10. A code from 4 to 9, or any other code outside the table, falls to the default and
        /// ends as a ClientException.
        /// </summary>
        public virtual String GetProxyTypeName()
        {
            try
            {
                var value = GetProxyType();
                switch (value)
                {
                    case 0:
                        return "NONE";
                    case 1:
                        return "TUNNEL";
                    case 2:
                        return "SOCKS4";
                    case 3:
                        return "SOCKS5";
                    case 10:
                        return "SOCKS4A";
                    default:
                        throw new EdiException("The Enum value '" + value + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// No range check here, so a code such as 5 is passed to the proxy object even though
        /// GetProxyTypeName has no name for it.
        /// </summary>
        public virtual void SetProxyType(int value)
        {
            try
            {
                engine.Uy().K(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Upper-cases the name before matching, so 'socks4a' sends 10. A null or unknown name
        /// becomes a wrapped EdiException before the proxy object is reached.
        /// </summary>
        public virtual void SetProxyType(String value)
        {
            try
            {
                if (value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper())
                {
                    case "NONE":
                        SetProxyType(0);
                        break;
                    case "TUNNEL":
                        SetProxyType(1);
                        break;
                    case "SOCKS4":
                        SetProxyType(2);
                        break;
                    case "SOCKS5":
                        SetProxyType(3);
                        break;
                    case "SOCKS4A":
                        SetProxyType(10);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter on the proxy object; needs IsProxyMissing to be false.
        /// </summary>
        public virtual String GetProxyHost()
        {
            String result = engine.Uy().f();
            return result;
        }

        /// <summary>
        /// Setter pattern on the proxy object; the host string is passed on unchecked.
        /// </summary>
        public virtual void SetProxyHost(String value)
        {
            try
            {
                engine.Uy().n(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter on the proxy object.
        /// </summary>
        public virtual String GetProxyUser()
        {
            String result = engine.Uy().L();
            return result;
        }

        /// <summary>
        /// Setter pattern on the proxy object.
        /// </summary>
        public virtual void SetProxyUser(String value)
        {
            try
            {
                engine.Uy().G(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Returns the port as the proxy object holds it; no default is set by the constructor.
        /// </summary>
        public virtual int GetProxyPort()
        {
            int result = engine.Uy().t();
            return result;
        }

        /// <summary>
        /// No range check on the port here; any int, including 0 or a negative value, is passed on.
        /// </summary>
        public virtual void SetProxyPort(int value)
        {
            try
            {
                engine.Uy().c(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Returns the proxy password as the proxy object holds it.
        /// </summary>
        public virtual String GetProxyPassword()
        {
            String result = engine.Uy().b();
            return result;
        }

        /// <summary>
        /// Setter pattern on the proxy object; null is passed on as is.
        /// </summary>
        public virtual void SetProxyPassword(String value)
        {
            try
            {
                engine.Uy().I(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Raw code; the constructor starts it at 0 through SetRedirectPolicy's engine call.
        /// </summary>
        public virtual int GetRedirectPolicy()
        {
            int result = engine.Rn();
            return result;
        }

        /// <summary>
        /// Three codes: 0 NEVER, 1 ALWAYS, 2 SAME_SCHEME. A new instance therefore reports NEVER
        /// unless the constructor's starting calls failed. Any other code ends as a
        /// ClientException.
        /// </summary>
        public virtual String GetRedirectPolicyName()
        {
            try
            {
                var value = GetRedirectPolicy();
                switch (value)
                {
                    case 0:
                        return "NEVER";
                    case 1:
                        return "ALWAYS";
                    case 2:
                        return "SAME_SCHEME";
                    default:
                        throw new EdiException("The Enum value '" + value + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Same engine call the constructor uses with 0; no range check here.
        /// </summary>
        public virtual void SetRedirectPolicy(int value)
        {
            try
            {
                engine.Ou(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Upper-cases before matching, so 'same_scheme' selects 2; the underscore is part of the
        /// name and must be present.
        /// </summary>
        public virtual void SetRedirectPolicy(String value)
        {
            try
            {
                if (value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper())
                {
                    case "NEVER":
                        SetRedirectPolicy(0);
                        break;
                    case "ALWAYS":
                        SetRedirectPolicy(1);
                        break;
                    case "SAME_SCHEME":
                        SetRedirectPolicy(2);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter; none of the three directory options are set by the constructor.
        /// </summary>
        public virtual String GetTempDirectory()
        {
            String result = engine.bs();
            return result;
        }

        /// <summary>
        /// Setter pattern; the path is passed on without checking that it exists.
        /// </summary>
        public virtual void SetTempDirectory(String value)
        {
            try
            {
                engine.OI(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter for the cache directory.
        /// </summary>
        public virtual String GetCacheDirectory()
        {
            String result = engine.RA();
            return result;
        }

        /// <summary>
        /// Setter pattern; no check on the path here.
        /// </summary>
        public virtual void SetCacheDirectory(String value)
        {
            try
            {
                engine.OH(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter for the working directory.
        /// </summary>
        public virtual String GetWorkingDirectory()
        {
            String result = engine.RD();
            return result;
        }

        /// <summary>
        /// Setter pattern; no check on the path here.
        /// </summary>
        public virtual void SetWorkingDirectory(String value)
        {
            try
            {
                engine.Ow(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// This class has no setter for this flag; it only reads it.
        /// </summary>
        public virtual bool IsVerbose()
        {
            bool result = engine.bT();
            return result;
        }

        /// <summary>
        /// Plain getter for the log file path.
        /// </summary>
        public virtual String GetLogFile()
        {
            String result = engine.bf();
            return result;
        }

        /// <summary>
        /// Setter pattern; the file is not opened or checked here.
        /// </summary>
        public virtual void SetLogFile(String value)
        {
            try
            {
                engine.Oa(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter; the constructor starts the banner as an empty string through
        /// SetBannerText's call.
        /// </summary>
        public virtual String GetBannerText()
        {
            String result = engine.vh();
            return result;
        }

        /// <summary>
        /// Same engine call the constructor uses with an empty string.
        /// </summary>
        public virtual void SetBannerText(String value)
        {
            try
            {
                engine.dWE(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter; the constructor does not set this value.
        /// </summary>
        public virtual String GetMessageOfDay()
        {
            String result = engine.pY();
            return result;
        }

        /// <summary>
        /// Setter pattern for the message of the day.
        /// </summary>
        public virtual void SetMessageOfDay(String value)
        {
            try
            {
                engine.ddv(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter for the locale string.
        /// </summary>
        public virtual String GetLocale()
        {
            String result = engine.vC();
            return result;
        }

        /// <summary>
        /// Setter pattern; the locale string is passed on without validation here.
        /// </summary>
        public virtual void SetLocale(String value)
        {
            try
            {
                engine.dim(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Count of the engine's parameter collection. The parameter accessors below index the same
        /// collection, and this class has no method that adds entries to it or clears it.
        /// </summary>
        public int GetParameterCount()
        {
            int result = engine.RG().Count;
            return result;
        }

        /// <summary>
        /// Parameter entries are cast to AttachmentItem, not to AttributeItem as header entries
        /// are, so the two collections hold different item types. A bad index or a failed cast
        /// passes through unwrapped.
        /// </summary>
        public virtual String GetParameterName(int i)
        {
            String result = ((AttachmentItem)engine.RG()[i]).G();
            return result;
        }

        /// <summary>
        /// Only an EdiException from the entry is wrapped; an index or cast failure passes through
        /// the catch unchanged.
        /// </summary>
        public virtual void SetParameterName(int i, String value)
        {
            try
            {
                ((AttachmentItem)engine.RG()[i]).A(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Same index and cast as GetParameterName, reading the value member.
        /// </summary>
        public virtual String GetParameterValue(int i)
        {
            String result = ((AttachmentItem)engine.RG()[i]).r();
            return result;
        }

        /// <summary>
        /// Same wrapping rule as SetParameterName.
        /// </summary>
        public virtual void SetParameterValue(int i, String value)
        {
            try
            {
                ((AttachmentItem)engine.RG()[i]).b(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter; the constructor starts the realm as an empty string through SetRealm's
        /// call.
        /// </summary>
        public virtual String GetRealm()
        {
            String result = engine.vu();
            return result;
        }

        /// <summary>
        /// Same engine call the constructor uses with an empty string.
        /// </summary>
        public virtual void SetRealm(String value)
        {
            try
            {
                engine.dWv(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Returns the engine's array with no Clone, unlike the key-material methods below, which
        /// clone their inputs.
        /// </summary>
        public virtual byte[] GetKeyData()
        {
            byte[] result = engine.bO();
            return result;
        }

        /// <summary>
        /// Passes the caller's array without the Clone that the AddClientKey and AddServerKey
        /// overloads apply, so this class makes no copy of its own.
        /// </summary>
        public virtual void SetKeyData(byte[] value)
        {
            try
            {
                engine.jn(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Takes an array with an offset and length. The three values go to ByteConverter.BQ, and
        /// its result is what the engine receives through the same call as the one-argument
        /// overload.
        /// </summary>
        public virtual void SetKeyData(byte[] value, int off, int length)
        {
            try
            {
                engine.jn(ByteConverter.BQ(value, off, length));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Turns the string into the input for SetKeyData's engine call by passing it to
        /// TextCodec2.V together with a value read from the engine at call time, so the result
        /// depends on that engine value when this runs.
        /// </summary>
        public virtual void SetKeyFromString(String value)
        {
            try
            {
                engine.jn(TextCodec2.V(value, engine.ov()));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter for the passphrase.
        /// </summary>
        public virtual String GetKeyPassphrase()
        {
            String result = engine.bi();
            return result;
        }

        /// <summary>
        /// Setter pattern; the passphrase is passed on as given.
        /// </summary>
        public virtual void SetKeyPassphrase(String value)
        {
            try
            {
                engine.Ok(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Sends an AuthorizationEntry built with no arguments through the same engine call the
        /// AddEndpoint overloads use; the three methods differ only in the entry they construct.
        /// </summary>
        public virtual void ClearEndpoints()
        {
            try
            {
                engine.jP(new AuthorizationEntry());
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Builds the entry from host and port only; the port is not range-checked here.
        /// </summary>
        public virtual void AddEndpoint(String value, int port)
        {
            try
            {
                engine.jP(new AuthorizationEntry(value, port));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Same engine call as the two-argument overload; user and password travel inside the
        /// entry.
        /// </summary>
        public virtual void AddEndpoint(String value, int port, String user, String password)
        {
            try
            {
                engine.jP(new AuthorizationEntry(value, port, user, password));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Guard for every proxy-auth accessor below, which use this object without a null check.
        /// It also guards GetProxyUsage and SetProxyUsage, because they live on the same object.
        /// </summary>
        public virtual bool IsProxyAuthMissing()
        {
            try
            {
                return engine.bP() == null;
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Raw code from the proxy-auth object; GetProxyAuthModeName knows codes 0 to 5.
        /// </summary>
        public virtual int GetProxyAuthMode()
        {
            int result = engine.bP().n();
            return result;
        }

        /// <summary>
        /// Same table as GetAuthModeName but without OAUTH: code 6 is not accepted here and ends as
        /// a ClientException.
        /// </summary>
        public virtual String GetProxyAuthModeName()
        {
            try
            {
                var value = GetProxyAuthMode();
                switch (value)
                {
                    case 0:
                        return "BASIC";
                    case 1:
                        return "DIGEST";
                    case 2:
                        return "PROPRIETARY";
                    case 3:
                        return "NONE";
                    case 4:
                        return "NTLM";
                    case 5:
                        return "NEGOTIATE";
                    default:
                        throw new EdiException("The Enum value '" + value + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// No range check; a code such as 6 is passed on even though GetProxyAuthModeName has no
        /// name for it.
        /// </summary>
        public virtual void SetProxyAuthMode(int value)
        {
            try
            {
                engine.bP().U(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// 'OAUTH' is rejected here, although SetAuthMode(String) accepts it; 'negotiate'
        /// upper-cases and selects 5.
        /// </summary>
        public virtual void SetProxyAuthMode(String value)
        {
            try
            {
                if (value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper())
                {
                    case "BASIC":
                        SetProxyAuthMode(0);
                        break;
                    case "DIGEST":
                        SetProxyAuthMode(1);
                        break;
                    case "PROPRIETARY":
                        SetProxyAuthMode(2);
                        break;
                    case "NONE":
                        SetProxyAuthMode(3);
                        break;
                    case "NTLM":
                        SetProxyAuthMode(4);
                        break;
                    case "NEGOTIATE":
                        SetProxyAuthMode(5);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Boolean read from the proxy-auth object; needs IsProxyAuthMissing to be false.
        /// </summary>
        public virtual bool IsProxyAuthEnabled()
        {
            bool result = engine.bP().w();
            return result;
        }

        /// <summary>
        /// Setter pattern on the proxy-auth object.
        /// </summary>
        public virtual void SetProxyAuthEnabled(bool value)
        {
            try
            {
                engine.bP().q(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter on the proxy-auth object.
        /// </summary>
        public virtual String GetProxyAuthUser()
        {
            String result = engine.bP().X();
            return result;
        }

        /// <summary>
        /// Setter pattern on the proxy-auth object.
        /// </summary>
        public virtual void SetProxyAuthUser(String value)
        {
            try
            {
                engine.bP().K(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Raw integer with no name table in this class.
        /// </summary>
        public virtual int GetProxyAuthLevel()
        {
            int result = engine.bP().U();
            return result;
        }

        /// <summary>
        /// No range check here; the value goes straight to the proxy-auth object.
        /// </summary>
        public virtual void SetProxyAuthLevel(int value)
        {
            try
            {
                engine.bP().s(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter on the proxy-auth object.
        /// </summary>
        public virtual String GetProxyAuthPassword()
        {
            String result = engine.bP().K();
            return result;
        }

        /// <summary>
        /// Setter pattern; the password is passed on as given.
        /// </summary>
        public virtual void SetProxyAuthPassword(String value)
        {
            try
            {
                engine.bP().H(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read from the proxy-auth object, not from the proxy object, so IsProxyAuthMissing is the
        /// check that guards it.
        /// </summary>
        public virtual int GetProxyUsage()
        {
            int result = engine.bP().t();
            return result;
        }

        /// <summary>
        /// Codes 0 AUTOMATIC, 1 ALWAYS, 2 NEVER, 3 TUNNEL. ALWAYS is 1 and NEVER is 2 here, while
        /// the redirect-policy table has NEVER at 0 and ALWAYS at 1, so codes cannot be carried
        /// from one option to the other.
        /// </summary>
        public virtual String GetProxyUsageName()
        {
            try
            {
                var value = GetProxyUsage();
                switch (value)
                {
                    case 0:
                        return "AUTOMATIC";
                    case 1:
                        return "ALWAYS";
                    case 2:
                        return "NEVER";
                    case 3:
                        return "TUNNEL";
                    default:
                        throw new EdiException("The Enum value '" + value + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// No range check; the code goes to the proxy-auth object.
        /// </summary>
        public virtual void SetProxyUsage(int value)
        {
            try
            {
                engine.bP().M(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Upper-cases before matching, so 'tunnel' selects 3; TUNNEL here is code 3, while in the
        /// proxy-type table it is code 1.
        /// </summary>
        public virtual void SetProxyUsage(String value)
        {
            try
            {
                if (value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper())
                {
                    case "AUTOMATIC":
                        SetProxyUsage(0);
                        break;
                    case "ALWAYS":
                        SetProxyUsage(1);
                        break;
                    case "NEVER":
                        SetProxyUsage(2);
                        break;
                    case "TUNNEL":
                        SetProxyUsage(3);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter on the proxy-auth object.
        /// </summary>
        public virtual String GetProxyAuthRealm()
        {
            String result = engine.bP().O();
            return result;
        }

        /// <summary>
        /// Setter pattern on the proxy-auth object.
        /// </summary>
        public virtual void SetProxyAuthRealm(String value)
        {
            try
            {
                engine.bP().b(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter; the constructor starts the user agent as an empty string.
        /// </summary>
        public virtual String GetUserAgent()
        {
            String result = engine.vT();
            return result;
        }

        /// <summary>
        /// Same engine call the constructor uses with an empty string.
        /// </summary>
        public virtual void SetUserAgent(String value)
        {
            try
            {
                engine.dWu(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter; not set by the constructor.
        /// </summary>
        public virtual String GetAcceptLanguage()
        {
            String result = engine.bY();
            return result;
        }

        /// <summary>
        /// Setter pattern; the value is passed on as given.
        /// </summary>
        public virtual void SetAcceptLanguage(String value)
        {
            try
            {
                engine.Or(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Adds a KeyMaterial built with no arguments through the engine call that every
        /// AddClientKey overload uses; the AddServerKey overloads use a different engine call for
        /// the same KeyMaterial forms.
        /// </summary>
        public virtual void AddEmptyClientKey()
        {
            try
            {
                engine.ddY(new KeyMaterial());
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Only the path goes into the KeyMaterial; the file is not opened here.
        /// </summary>
        public virtual void AddClientKey(String filepath)
        {
            try
            {
                engine.ddY(new KeyMaterial(filepath));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Clones a non-null array before building the KeyMaterial, so the caller can reuse or
        /// change its array afterwards without affecting what was handed over. Null is passed on as
        /// null.
        /// </summary>
        public virtual void AddClientKey(byte[] value)
        {
            try
            {
                engine.ddY(new KeyMaterial(value != null ? (byte[])value.Clone() : null));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// The four values go to the KeyMaterial constructor unchecked.
        /// </summary>
        public virtual void AddClientKey(int certencoding, String store, String subject, String configurationstring)
        {
            try
            {
                engine.ddY(new KeyMaterial(certencoding, store, subject, configurationstring));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Same as the four-argument form plus securityproperties.
        /// </summary>
        public virtual void AddClientKey(int certencoding, String store, String subject, String configurationstring, String securityproperties)
        {
            try
            {
                engine.ddY(new KeyMaterial(certencoding, store, subject, configurationstring, securityproperties));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Only the configuration bytes are cloned; the strings are passed as given.
        /// </summary>
        public virtual void AddClientKey(int certencoding, String store, String subject, byte[] configurationstream)
        {
            try
            {
                engine.ddY(new KeyMaterial(certencoding, store, subject, configurationstream != null ? (byte[])configurationstream.Clone() : null));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// The store bytes are cloned when non-null; subject and configurationstring are passed as
        /// given.
        /// </summary>
        public virtual void AddClientKey(int certencoding, byte[] storeb, String subject, String configurationstring)
        {
            try
            {
                engine.ddY(new KeyMaterial(certencoding, storeb != null ? (byte[])storeb.Clone() : null, subject, configurationstring));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Clones the store bytes and adds securityproperties as a fifth argument.
        /// </summary>
        public virtual void AddClientKey(int certencoding, byte[] storeb, String subject, String configurationstring, String securityproperties)
        {
            try
            {
                engine.ddY(new KeyMaterial(certencoding, storeb != null ? (byte[])storeb.Clone() : null, subject, configurationstring, securityproperties));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Clones both arrays separately; either may be null and is then passed as null.
        /// </summary>
        public virtual void AddClientKey(int certencoding, byte[] storeb, String subject, byte[] configurationstream)
        {
            try
            {
                engine.ddY(new KeyMaterial(certencoding, storeb != null ? (byte[])storeb.Clone() : null, subject, configurationstream != null ? (byte[])configurationstream.Clone() : null));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Every client-key accessor below starts from the same engine call and uses the result
        /// with no null check, so test this first. It wraps an EdiException, unlike the plain
        /// getters.
        /// </summary>
        public virtual bool IsClientKeyMissing()
        {
            try
            {
                return engine.pu() == null;
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter on the client-key object.
        /// </summary>
        public virtual String GetClientKeyName()
        {
            String result = engine.pu().dWW();
            return result;
        }

        /// <summary>
        /// Returned without a Clone, while SetClientKeyData clones what it receives.
        /// </summary>
        public virtual byte[] GetClientKeyData()
        {
            byte[] result = engine.pu().ddu();
            return result;
        }

        /// <summary>
        /// Clones a non-null array so the key object never receives the caller's own array; null
        /// passes through.
        /// </summary>
        public virtual void SetClientKeyData(byte[] value)
        {
            try
            {
                engine.pu().K(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Offset form: ByteConverter.BQ builds the array from the three arguments, and no extra
        /// Clone is made.
        /// </summary>
        public virtual void SetClientKeyData(byte[] value, int off, int length)
        {
            try
            {
                engine.pu().K(ByteConverter.BQ(value, off, length));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// The string form goes through ByteConverter.sQ into the same key-object call as the byte
        /// overloads.
        /// </summary>
        public virtual void SetClientKeyData(String value)
        {
            try
            {
                engine.pu().K(ByteConverter.sQ(value));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter on the client-key object.
        /// </summary>
        public virtual String GetClientKeyIssuer()
        {
            String result = engine.pu().dWi();
            return result;
        }

        /// <summary>
        /// Plain getter; SetClientKeyThumbprint writes through a different member.
        /// </summary>
        public virtual String GetClientKeyThumbprint()
        {
            String result = engine.pu().dWm();
            return result;
        }

        /// <summary>
        /// Setter pattern on the client-key object; the thumbprint string is not checked here.
        /// </summary>
        public virtual void SetClientKeyThumbprint(String value)
        {
            try
            {
                engine.pu().y(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter on the client-key object; this class has no setter for it.
        /// </summary>
        public virtual String GetClientKeyAlgorithm()
        {
            String result = engine.pu().dih();
            return result;
        }

        /// <summary>
        /// Plain getter; read only in this class.
        /// </summary>
        public virtual String GetClientKeyFormat()
        {
            String result = engine.pu().dik();
            return result;
        }

        /// <summary>
        /// Plain getter; read only in this class.
        /// </summary>
        public virtual String GetClientKeyKind()
        {
            String result = engine.pu().diR();
            return result;
        }

        /// <summary>
        /// Plain getter; read only in this class.
        /// </summary>
        public virtual String GetClientKeySerial()
        {
            String result = engine.pu().dWR();
            return result;
        }

        /// <summary>
        /// Plain getter returning a string, even though the AddClientKey overloads take the
        /// encoding as an int.
        /// </summary>
        public virtual String GetClientKeyEncoding()
        {
            String result = engine.pu().dWB();
            return result;
        }

        /// <summary>
        /// Boolean read from the client-key object.
        /// </summary>
        public virtual bool IsClientKeyFlagged()
        {
            bool result = engine.pu().dWS();
            return result;
        }

        /// <summary>
        /// Plain getter on the client-key object.
        /// </summary>
        public virtual String GetClientKeyLabel()
        {
            String result = engine.pu().dWl();
            return result;
        }

        /// <summary>
        /// Plain getter on the client-key object.
        /// </summary>
        public virtual String GetClientKeyAlias()
        {
            String result = engine.pu().dWN();
            return result;
        }

        /// <summary>
        /// Plain getter; SetClientKeyPath changes it.
        /// </summary>
        public virtual String GetClientKeyPath()
        {
            String result = engine.pu().dWx();
            return result;
        }

        /// <summary>
        /// Setter pattern; the path is not opened or checked here.
        /// </summary>
        public virtual void SetClientKeyPath(String value)
        {
            try
            {
                engine.pu().j(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Raw integer from the client-key object, with no name table in this class.
        /// </summary>
        public virtual int GetClientKeyFlags()
        {
            int result = engine.pu().dWY();
            return result;
        }

        /// <summary>
        /// Plain getter on the client-key object.
        /// </summary>
        public virtual String GetClientKeyDescription()
        {
            String result = engine.pu().dWa();
            return result;
        }

        /// <summary>
        /// Plain getter on the client-key object.
        /// </summary>
        public virtual String GetClientKeyTag()
        {
            String result = engine.pu().dWF();
            return result;
        }

        /// <summary>
        /// Blob and Data are separate members of the key object, each with a getter and three
        /// setter overloads of the same shape; this one returns the array without a Clone.
        /// </summary>
        public virtual byte[] GetClientKeyBlob()
        {
            byte[] result = engine.pu().ddS();
            return result;
        }

        /// <summary>
        /// Clones a non-null array, as SetClientKeyData does.
        /// </summary>
        public virtual void SetClientKeyBlob(byte[] value)
        {
            try
            {
                engine.pu().H(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Offset form routed through ByteConverter.BQ.
        /// </summary>
        public virtual void SetClientKeyBlob(byte[] value, int off, int length)
        {
            try
            {
                engine.pu().H(ByteConverter.BQ(value, off, length));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// String form routed through ByteConverter.sQ.
        /// </summary>
        public virtual void SetClientKeyBlob(String value)
        {
            try
            {
                engine.pu().H(ByteConverter.sQ(value));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter for the key password.
        /// </summary>
        public virtual String GetClientKeyPassword()
        {
            String result = engine.pu().ddB();
            return result;
        }

        /// <summary>
        /// Setter pattern; the password is passed on as given.
        /// </summary>
        public virtual void SetClientKeyPassword(String value)
        {
            try
            {
                engine.pu().X(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Raw store-type code; GetClientKeyStoreTypeName knows 0 to 23 and 99.
        /// </summary>
        public virtual int GetClientKeyStoreType()
        {
            int result = engine.pu().ddN();
            return result;
        }

        /// <summary>
        /// Codes 0 to 23 map in order from USER to PKCS11, and AUTO jumps to 99; for example 14
        /// gives PPKFILE. A code from 24 to 98, or below 0, ends as a ClientException.
        /// </summary>
        public virtual String GetClientKeyStoreTypeName()
        {
            try
            {
                var value = GetClientKeyStoreType();
                switch (value)
                {
                    case 0:
                        return "USER";
                    case 1:
                        return "MACHINE";
                    case 2:
                        return "PFXFILE";
                    case 3:
                        return "PFXBLOB";
                    case 4:
                        return "JKSFILE";
                    case 5:
                        return "JKSBLOB";
                    case 6:
                        return "PEMKEY_FILE";
                    case 7:
                        return "PEMKEY_BLOB";
                    case 8:
                        return "PUBLIC_KEY_FILE";
                    case 9:
                        return "PUBLIC_KEY_BLOB";
                    case 10:
                        return "SSHPUBLIC_KEY_BLOB";
                    case 11:
                        return "P7BFILE";
                    case 12:
                        return "P7BBLOB";
                    case 13:
                        return "SSHPUBLIC_KEY_FILE";
                    case 14:
                        return "PPKFILE";
                    case 15:
                        return "PPKBLOB";
                    case 16:
                        return "XMLFILE";
                    case 17:
                        return "XMLBLOB";
                    case 18:
                        return "JWKFILE";
                    case 19:
                        return "JWKBLOB";
                    case 20:
                        return "SECURITY_KEY";
                    case 21:
                        return "BCFKSFILE";
                    case 22:
                        return "BCFKSBLOB";
                    case 23:
                        return "PKCS11";
                    case 99:
                        return "AUTO";
                    default:
                        throw new EdiException("The Enum value '" + value + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// No range check; the code goes to the client-key object as given.
        /// </summary>
        public virtual void SetClientKeyStoreType(int value)
        {
            try
            {
                engine.pu().n(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Upper-cases before matching, so 'pemkey_file' sends 6 and 'auto' sends 99; underscores
        /// must appear exactly as in the case labels.
        /// </summary>
        public virtual void SetClientKeyStoreType(String value)
        {
            try
            {
                if (value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper())
                {
                    case "USER":
                        SetClientKeyStoreType(0);
                        break;
                    case "MACHINE":
                        SetClientKeyStoreType(1);
                        break;
                    case "PFXFILE":
                        SetClientKeyStoreType(2);
                        break;
                    case "PFXBLOB":
                        SetClientKeyStoreType(3);
                        break;
                    case "JKSFILE":
                        SetClientKeyStoreType(4);
                        break;
                    case "JKSBLOB":
                        SetClientKeyStoreType(5);
                        break;
                    case "PEMKEY_FILE":
                        SetClientKeyStoreType(6);
                        break;
                    case "PEMKEY_BLOB":
                        SetClientKeyStoreType(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        SetClientKeyStoreType(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        SetClientKeyStoreType(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        SetClientKeyStoreType(10);
                        break;
                    case "P7BFILE":
                        SetClientKeyStoreType(11);
                        break;
                    case "P7BBLOB":
                        SetClientKeyStoreType(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        SetClientKeyStoreType(13);
                        break;
                    case "PPKFILE":
                        SetClientKeyStoreType(14);
                        break;
                    case "PPKBLOB":
                        SetClientKeyStoreType(15);
                        break;
                    case "XMLFILE":
                        SetClientKeyStoreType(16);
                        break;
                    case "XMLBLOB":
                        SetClientKeyStoreType(17);
                        break;
                    case "JWKFILE":
                        SetClientKeyStoreType(18);
                        break;
                    case "JWKBLOB":
                        SetClientKeyStoreType(19);
                        break;
                    case "SECURITY_KEY":
                        SetClientKeyStoreType(20);
                        break;
                    case "BCFKSFILE":
                        SetClientKeyStoreType(21);
                        break;
                    case "BCFKSBLOB":
                        SetClientKeyStoreType(22);
                        break;
                    case "PKCS11":
                        SetClientKeyStoreType(23);
                        break;
                    case "AUTO":
                        SetClientKeyStoreType(99);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter on the client-key object.
        /// </summary>
        public virtual String GetClientKeyOwner()
        {
            String result = engine.pu().dWh();
            return result;
        }

        /// <summary>
        /// Setter pattern on the client-key object.
        /// </summary>
        public virtual void SetClientKeyOwner(String value)
        {
            try
            {
                engine.pu().U(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter; read only in this class.
        /// </summary>
        public virtual String GetClientKeyIssuerName()
        {
            String result = engine.pu().dda();
            return result;
        }

        /// <summary>
        /// Plain getter; read only in this class.
        /// </summary>
        public virtual String GetClientKeyAuthority()
        {
            String result = engine.pu().dWo();
            return result;
        }

        /// <summary>
        /// Plain getter; read only in this class.
        /// </summary>
        public virtual String GetClientKeySource()
        {
            String result = engine.pu().dWp();
            return result;
        }

        /// <summary>
        /// Plain getter, separate from the note, which has its own setter.
        /// </summary>
        public virtual String GetClientKeyComment()
        {
            String result = engine.pu().dWv();
            return result;
        }

        /// <summary>
        /// Plain getter; SetClientKeyNote changes it.
        /// </summary>
        public virtual String GetClientKeyNote()
        {
            String result = engine.pu().dWz();
            return result;
        }

        /// <summary>
        /// Setter pattern on the client-key object.
        /// </summary>
        public virtual void SetClientKeyNote(String value)
        {
            try
            {
                engine.pu().b(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Raw integer from the client-key object.
        /// </summary>
        public virtual int GetClientKeyIndex()
        {
            int result = engine.pu().dim();
            return result;
        }

        /// <summary>
        /// No range check on the index here.
        /// </summary>
        public virtual void SetClientKeyIndex(int value)
        {
            try
            {
                engine.pu().nV(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter; read only in this class.
        /// </summary>
        public virtual String GetClientKeyDisplayName()
        {
            String result = engine.pu().did();
            return result;
        }

        /// <summary>
        /// Server-key counterpart of AddEmptyClientKey, using the engine call shared by every
        /// AddServerKey overload.
        /// </summary>
        public virtual void AddEmptyServerKey()
        {
            try
            {
                engine.sQ(new KeyMaterial());
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Path only; nothing is read from the file here.
        /// </summary>
        public virtual void AddServerKey(String filepath)
        {
            try
            {
                engine.sQ(new KeyMaterial(filepath));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Clones a non-null array before it goes into the KeyMaterial; null stays null.
        /// </summary>
        public virtual void AddServerKey(byte[] value)
        {
            try
            {
                engine.sQ(new KeyMaterial(value != null ? (byte[])value.Clone() : null));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Values go to the KeyMaterial constructor unchecked.
        /// </summary>
        public virtual void AddServerKey(int certencoding, String store, String subject, String configurationstring)
        {
            try
            {
                engine.sQ(new KeyMaterial(certencoding, store, subject, configurationstring));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Adds securityproperties as a fifth argument.
        /// </summary>
        public virtual void AddServerKey(int certencoding, String store, String subject, String configurationstring, String securityproperties)
        {
            try
            {
                engine.sQ(new KeyMaterial(certencoding, store, subject, configurationstring, securityproperties));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Clones only the configuration bytes.
        /// </summary>
        public virtual void AddServerKey(int certencoding, String store, String subject, byte[] configurationstream)
        {
            try
            {
                engine.sQ(new KeyMaterial(certencoding, store, subject, configurationstream != null ? (byte[])configurationstream.Clone() : null));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Clones only the store bytes.
        /// </summary>
        public virtual void AddServerKey(int certencoding, byte[] storeb, String subject, String configurationstring)
        {
            try
            {
                engine.sQ(new KeyMaterial(certencoding, storeb != null ? (byte[])storeb.Clone() : null, subject, configurationstring));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Clones the store bytes; the three strings are passed as given.
        /// </summary>
        public virtual void AddServerKey(int certencoding, byte[] storeb, String subject, String configurationstring, String securityproperties)
        {
            try
            {
                engine.sQ(new KeyMaterial(certencoding, storeb != null ? (byte[])storeb.Clone() : null, subject, configurationstring, securityproperties));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Clones each non-null array separately.
        /// </summary>
        public virtual void AddServerKey(int certencoding, byte[] storeb, String subject, byte[] configurationstream)
        {
            try
            {
                engine.sQ(new KeyMaterial(certencoding, storeb != null ? (byte[])storeb.Clone() : null, subject, configurationstream != null ? (byte[])configurationstream.Clone() : null));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Guard for every server-key accessor below, all of which use the object without a null
        /// check.
        /// </summary>
        public virtual bool IsServerKeyMissing()
        {
            try
            {
                return engine.UJ() == null;
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter on the server-key object.
        /// </summary>
        public virtual String GetServerKeyName()
        {
            String result = engine.UJ().dWW();
            return result;
        }

        /// <summary>
        /// Returned without a Clone.
        /// </summary>
        public virtual byte[] GetServerKeyData()
        {
            byte[] result = engine.UJ().ddu();
            return result;
        }

        /// <summary>
        /// Clones a non-null array before it reaches the server-key object.
        /// </summary>
        public virtual void SetServerKeyData(byte[] value)
        {
            try
            {
                engine.UJ().K(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Offset form routed through ByteConverter.BQ.
        /// </summary>
        public virtual void SetServerKeyData(byte[] value, int off, int length)
        {
            try
            {
                engine.UJ().K(ByteConverter.BQ(value, off, length));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// String form routed through ByteConverter.sQ.
        /// </summary>
        public virtual void SetServerKeyData(String value)
        {
            try
            {
                engine.UJ().K(ByteConverter.sQ(value));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter on the server-key object.
        /// </summary>
        public virtual String GetServerKeyIssuer()
        {
            String result = engine.UJ().dWi();
            return result;
        }

        /// <summary>
        /// Plain getter; SetServerKeyThumbprint writes it.
        /// </summary>
        public virtual String GetServerKeyThumbprint()
        {
            String result = engine.UJ().dWm();
            return result;
        }

        /// <summary>
        /// Setter pattern on the server-key object.
        /// </summary>
        public virtual void SetServerKeyThumbprint(String value)
        {
            try
            {
                engine.UJ().y(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read-only in this class, like the other server-key getters that have no setter.
        /// </summary>
        public virtual String GetServerKeyAlgorithm()
        {
            String result = engine.UJ().dih();
            return result;
        }

        /// <summary>
        /// Plain getter; read only.
        /// </summary>
        public virtual String GetServerKeyFormat()
        {
            String result = engine.UJ().dik();
            return result;
        }

        /// <summary>
        /// Plain getter; read only.
        /// </summary>
        public virtual String GetServerKeyKind()
        {
            String result = engine.UJ().diR();
            return result;
        }

        /// <summary>
        /// Plain getter; read only.
        /// </summary>
        public virtual String GetServerKeySerial()
        {
            String result = engine.UJ().dWR();
            return result;
        }

        /// <summary>
        /// Plain getter returning a string.
        /// </summary>
        public virtual String GetServerKeyEncoding()
        {
            String result = engine.UJ().dWB();
            return result;
        }

        /// <summary>
        /// Boolean read from the server-key object.
        /// </summary>
        public virtual bool IsServerKeyFlagged()
        {
            bool result = engine.UJ().dWS();
            return result;
        }

        /// <summary>
        /// Plain getter on the server-key object.
        /// </summary>
        public virtual String GetServerKeyLabel()
        {
            String result = engine.UJ().dWl();
            return result;
        }

        /// <summary>
        /// Plain getter on the server-key object.
        /// </summary>
        public virtual String GetServerKeyAlias()
        {
            String result = engine.UJ().dWN();
            return result;
        }

        /// <summary>
        /// Plain getter; SetServerKeyPath changes it.
        /// </summary>
        public virtual String GetServerKeyPath()
        {
            String result = engine.UJ().dWx();
            return result;
        }

        /// <summary>
        /// Setter pattern; the path is not checked here.
        /// </summary>
        public virtual void SetServerKeyPath(String value)
        {
            try
            {
                engine.UJ().j(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Raw integer with no name table.
        /// </summary>
        public virtual int GetServerKeyFlags()
        {
            int result = engine.UJ().dWY();
            return result;
        }

        /// <summary>
        /// Plain getter on the server-key object.
        /// </summary>
        public virtual String GetServerKeyDescription()
        {
            String result = engine.UJ().dWa();
            return result;
        }

        /// <summary>
        /// Plain getter on the server-key object.
        /// </summary>
        public virtual String GetServerKeyTag()
        {
            String result = engine.UJ().dWF();
            return result;
        }

        /// <summary>
        /// Returned without a Clone.
        /// </summary>
        public virtual byte[] GetServerKeyBlob()
        {
            byte[] result = engine.UJ().ddS();
            return result;
        }

        /// <summary>
        /// Clones a non-null array, as the data setter does.
        /// </summary>
        public virtual void SetServerKeyBlob(byte[] value)
        {
            try
            {
                engine.UJ().H(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Offset form routed through ByteConverter.BQ.
        /// </summary>
        public virtual void SetServerKeyBlob(byte[] value, int off, int length)
        {
            try
            {
                engine.UJ().H(ByteConverter.BQ(value, off, length));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// String form routed through ByteConverter.sQ.
        /// </summary>
        public virtual void SetServerKeyBlob(String value)
        {
            try
            {
                engine.UJ().H(ByteConverter.sQ(value));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter for the server-key password.
        /// </summary>
        public virtual String GetServerKeyPassword()
        {
            String result = engine.UJ().ddB();
            return result;
        }

        /// <summary>
        /// Setter pattern; the password is passed on as given.
        /// </summary>
        public virtual void SetServerKeyPassword(String value)
        {
            try
            {
                engine.UJ().X(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Raw code; the name table below matches the client-key one.
        /// </summary>
        public virtual int GetServerKeyStoreType()
        {
            int result = engine.UJ().ddN();
            return result;
        }

        /// <summary>
        /// Same 25-entry table as the client key: 0 to 23 and then 99 for AUTO. A code of 24, for
        /// example, ends as a ClientException.
        /// </summary>
        public virtual String GetServerKeyStoreTypeName()
        {
            try
            {
                var value = GetServerKeyStoreType();
                switch (value)
                {
                    case 0:
                        return "USER";
                    case 1:
                        return "MACHINE";
                    case 2:
                        return "PFXFILE";
                    case 3:
                        return "PFXBLOB";
                    case 4:
                        return "JKSFILE";
                    case 5:
                        return "JKSBLOB";
                    case 6:
                        return "PEMKEY_FILE";
                    case 7:
                        return "PEMKEY_BLOB";
                    case 8:
                        return "PUBLIC_KEY_FILE";
                    case 9:
                        return "PUBLIC_KEY_BLOB";
                    case 10:
                        return "SSHPUBLIC_KEY_BLOB";
                    case 11:
                        return "P7BFILE";
                    case 12:
                        return "P7BBLOB";
                    case 13:
                        return "SSHPUBLIC_KEY_FILE";
                    case 14:
                        return "PPKFILE";
                    case 15:
                        return "PPKBLOB";
                    case 16:
                        return "XMLFILE";
                    case 17:
                        return "XMLBLOB";
                    case 18:
                        return "JWKFILE";
                    case 19:
                        return "JWKBLOB";
                    case 20:
                        return "SECURITY_KEY";
                    case 21:
                        return "BCFKSFILE";
                    case 22:
                        return "BCFKSBLOB";
                    case 23:
                        return "PKCS11";
                    case 99:
                        return "AUTO";
                    default:
                        throw new EdiException("The Enum value '" + value + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// No range check; the code goes to the server-key object as given.
        /// </summary>
        public virtual void SetServerKeyStoreType(int value)
        {
            try
            {
                engine.UJ().n(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Upper-cases before matching, so 'jwkblob' sends 19; null or an unknown name is wrapped
        /// before the key object is reached.
        /// </summary>
        public virtual void SetServerKeyStoreType(String value)
        {
            try
            {
                if (value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper())
                {
                    case "USER":
                        SetServerKeyStoreType(0);
                        break;
                    case "MACHINE":
                        SetServerKeyStoreType(1);
                        break;
                    case "PFXFILE":
                        SetServerKeyStoreType(2);
                        break;
                    case "PFXBLOB":
                        SetServerKeyStoreType(3);
                        break;
                    case "JKSFILE":
                        SetServerKeyStoreType(4);
                        break;
                    case "JKSBLOB":
                        SetServerKeyStoreType(5);
                        break;
                    case "PEMKEY_FILE":
                        SetServerKeyStoreType(6);
                        break;
                    case "PEMKEY_BLOB":
                        SetServerKeyStoreType(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        SetServerKeyStoreType(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        SetServerKeyStoreType(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        SetServerKeyStoreType(10);
                        break;
                    case "P7BFILE":
                        SetServerKeyStoreType(11);
                        break;
                    case "P7BBLOB":
                        SetServerKeyStoreType(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        SetServerKeyStoreType(13);
                        break;
                    case "PPKFILE":
                        SetServerKeyStoreType(14);
                        break;
                    case "PPKBLOB":
                        SetServerKeyStoreType(15);
                        break;
                    case "XMLFILE":
                        SetServerKeyStoreType(16);
                        break;
                    case "XMLBLOB":
                        SetServerKeyStoreType(17);
                        break;
                    case "JWKFILE":
                        SetServerKeyStoreType(18);
                        break;
                    case "JWKBLOB":
                        SetServerKeyStoreType(19);
                        break;
                    case "SECURITY_KEY":
                        SetServerKeyStoreType(20);
                        break;
                    case "BCFKSFILE":
                        SetServerKeyStoreType(21);
                        break;
                    case "BCFKSBLOB":
                        SetServerKeyStoreType(22);
                        break;
                    case "PKCS11":
                        SetServerKeyStoreType(23);
                        break;
                    case "AUTO":
                        SetServerKeyStoreType(99);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter on the server-key object.
        /// </summary>
        public virtual String GetServerKeyOwner()
        {
            String result = engine.UJ().dWh();
            return result;
        }

        /// <summary>
        /// Setter pattern on the server-key object.
        /// </summary>
        public virtual void SetServerKeyOwner(String value)
        {
            try
            {
                engine.UJ().U(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter; read only.
        /// </summary>
        public virtual String GetServerKeyIssuerName()
        {
            String result = engine.UJ().dda();
            return result;
        }

        /// <summary>
        /// Plain getter; read only.
        /// </summary>
        public virtual String GetServerKeyAuthority()
        {
            String result = engine.UJ().dWo();
            return result;
        }

        /// <summary>
        /// Plain getter; read only.
        /// </summary>
        public virtual String GetServerKeySource()
        {
            String result = engine.UJ().dWp();
            return result;
        }

        /// <summary>
        /// Plain getter, separate from the note.
        /// </summary>
        public virtual String GetServerKeyComment()
        {
            String result = engine.UJ().dWv();
            return result;
        }

        /// <summary>
        /// Plain getter; SetServerKeyNote changes it.
        /// </summary>
        public virtual String GetServerKeyNote()
        {
            String result = engine.UJ().dWz();
            return result;
        }

        /// <summary>
        /// Setter pattern on the server-key object.
        /// </summary>
        public virtual void SetServerKeyNote(String value)
        {
            try
            {
                engine.UJ().b(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Raw integer from the server-key object.
        /// </summary>
        public virtual int GetServerKeyIndex()
        {
            int result = engine.UJ().dim();
            return result;
        }

        /// <summary>
        /// No range check on the index here.
        /// </summary>
        public virtual void SetServerKeyIndex(int value)
        {
            try
            {
                engine.UJ().nV(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter; read only.
        /// </summary>
        public virtual String GetServerKeyDisplayName()
        {
            String result = engine.UJ().did();
            return result;
        }

        /// <summary>
        /// Raw code; the constructor starts it at 0 through SetSslProvider's engine call.
        /// </summary>
        public virtual int GetSslProvider()
        {
            int result = engine.Uw();
            return result;
        }

        /// <summary>
        /// Three codes: 0 AUTOMATIC, 1 PLATFORM, 2 INTERNAL. Anything else ends as a
        /// ClientException.
        /// </summary>
        public virtual String GetSslProviderName()
        {
            try
            {
                var value = GetSslProvider();
                switch (value)
                {
                    case 0:
                        return "AUTOMATIC";
                    case 1:
                        return "PLATFORM";
                    case 2:
                        return "INTERNAL";
                    default:
                        throw new EdiException("The Enum value '" + value + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Same engine call the constructor uses with 0; no range check.
        /// </summary>
        public virtual void SetSslProvider(int value)
        {
            try
            {
                engine.su(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Upper-cases before matching, so 'platform' selects 1.
        /// </summary>
        public virtual void SetSslProvider(String value)
        {
            try
            {
                if (value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper())
                {
                    case "AUTOMATIC":
                        SetSslProvider(0);
                        break;
                    case "PLATFORM":
                        SetSslProvider(1);
                        break;
                    case "INTERNAL":
                        SetSslProvider(2);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Guard for the CA-key accessors below. This class has no method that adds a CA key, so
        /// whether one exists depends only on the engine.
        /// </summary>
        public virtual bool IsCaKeyMissing()
        {
            try
            {
                return engine.UM() == null;
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter on the CA-key object.
        /// </summary>
        public virtual String GetCaKeyName()
        {
            String result = engine.UM().dWW();
            return result;
        }

        /// <summary>
        /// Returned without a Clone.
        /// </summary>
        public virtual byte[] GetCaKeyData()
        {
            byte[] result = engine.UM().ddu();
            return result;
        }

        /// <summary>
        /// Clones a non-null array before it reaches the CA-key object.
        /// </summary>
        public virtual void SetCaKeyData(byte[] value)
        {
            try
            {
                engine.UM().K(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Offset form routed through ByteConverter.BQ.
        /// </summary>
        public virtual void SetCaKeyData(byte[] value, int off, int length)
        {
            try
            {
                engine.UM().K(ByteConverter.BQ(value, off, length));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// String form routed through ByteConverter.sQ.
        /// </summary>
        public virtual void SetCaKeyData(String value)
        {
            try
            {
                engine.UM().K(ByteConverter.sQ(value));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter on the CA-key object.
        /// </summary>
        public virtual String GetCaKeyIssuer()
        {
            String result = engine.UM().dWi();
            return result;
        }

        /// <summary>
        /// Plain getter; SetCaKeyThumbprint writes it.
        /// </summary>
        public virtual String GetCaKeyThumbprint()
        {
            String result = engine.UM().dWm();
            return result;
        }

        /// <summary>
        /// Setter pattern on the CA-key object.
        /// </summary>
        public virtual void SetCaKeyThumbprint(String value)
        {
            try
            {
                engine.UM().y(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter; read only.
        /// </summary>
        public virtual String GetCaKeyAlgorithm()
        {
            String result = engine.UM().dih();
            return result;
        }

        /// <summary>
        /// Plain getter; read only.
        /// </summary>
        public virtual String GetCaKeyFormat()
        {
            String result = engine.UM().dik();
            return result;
        }

        /// <summary>
        /// Plain getter; read only.
        /// </summary>
        public virtual String GetCaKeyKind()
        {
            String result = engine.UM().diR();
            return result;
        }

        /// <summary>
        /// Plain getter; read only.
        /// </summary>
        public virtual String GetCaKeySerial()
        {
            String result = engine.UM().dWR();
            return result;
        }

        /// <summary>
        /// Plain getter returning a string.
        /// </summary>
        public virtual String GetCaKeyEncoding()
        {
            String result = engine.UM().dWB();
            return result;
        }

        /// <summary>
        /// Boolean read from the CA-key object.
        /// </summary>
        public virtual bool IsCaKeyFlagged()
        {
            bool result = engine.UM().dWS();
            return result;
        }

        /// <summary>
        /// Plain getter on the CA-key object.
        /// </summary>
        public virtual String GetCaKeyLabel()
        {
            String result = engine.UM().dWl();
            return result;
        }

        /// <summary>
        /// Plain getter on the CA-key object.
        /// </summary>
        public virtual String GetCaKeyAlias()
        {
            String result = engine.UM().dWN();
            return result;
        }

        /// <summary>
        /// Plain getter; SetCaKeyPath changes it.
        /// </summary>
        public virtual String GetCaKeyPath()
        {
            String result = engine.UM().dWx();
            return result;
        }

        /// <summary>
        /// Setter pattern; the path is not checked here.
        /// </summary>
        public virtual void SetCaKeyPath(String value)
        {
            try
            {
                engine.UM().j(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Raw integer with no name table.
        /// </summary>
        public virtual int GetCaKeyFlags()
        {
            int result = engine.UM().dWY();
            return result;
        }

        /// <summary>
        /// Plain getter on the CA-key object.
        /// </summary>
        public virtual String GetCaKeyDescription()
        {
            String result = engine.UM().dWa();
            return result;
        }

        /// <summary>
        /// Plain getter on the CA-key object.
        /// </summary>
        public virtual String GetCaKeyTag()
        {
            String result = engine.UM().dWF();
            return result;
        }

        /// <summary>
        /// Returned without a Clone.
        /// </summary>
        public virtual byte[] GetCaKeyBlob()
        {
            byte[] result = engine.UM().ddS();
            return result;
        }

        /// <summary>
        /// Clones a non-null array before it reaches the CA-key object.
        /// </summary>
        public virtual void SetCaKeyBlob(byte[] value)
        {
            try
            {
                engine.UM().H(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Offset form routed through ByteConverter.BQ.
        /// </summary>
        public virtual void SetCaKeyBlob(byte[] value, int off, int length)
        {
            try
            {
                engine.UM().H(ByteConverter.BQ(value, off, length));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// String form routed through ByteConverter.sQ.
        /// </summary>
        public virtual void SetCaKeyBlob(String value)
        {
            try
            {
                engine.UM().H(ByteConverter.sQ(value));
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter for the CA-key password.
        /// </summary>
        public virtual String GetCaKeyPassword()
        {
            String result = engine.UM().ddB();
            return result;
        }

        /// <summary>
        /// Setter pattern; the password is passed on as given.
        /// </summary>
        public virtual void SetCaKeyPassword(String value)
        {
            try
            {
                engine.UM().X(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Raw code; same table as the client and server keys.
        /// </summary>
        public virtual int GetCaKeyStoreType()
        {
            int result = engine.UM().ddN();
            return result;
        }

        /// <summary>
        /// Third copy of the store-type table. The codes live in six switch blocks, a name reader
        /// and a string setter for each of the client, server and CA keys, so a change to a code
        /// must be made in all six.
        /// </summary>
        public virtual String GetCaKeyStoreTypeName()
        {
            try
            {
                var value = GetCaKeyStoreType();
                switch (value)
                {
                    case 0:
                        return "USER";
                    case 1:
                        return "MACHINE";
                    case 2:
                        return "PFXFILE";
                    case 3:
                        return "PFXBLOB";
                    case 4:
                        return "JKSFILE";
                    case 5:
                        return "JKSBLOB";
                    case 6:
                        return "PEMKEY_FILE";
                    case 7:
                        return "PEMKEY_BLOB";
                    case 8:
                        return "PUBLIC_KEY_FILE";
                    case 9:
                        return "PUBLIC_KEY_BLOB";
                    case 10:
                        return "SSHPUBLIC_KEY_BLOB";
                    case 11:
                        return "P7BFILE";
                    case 12:
                        return "P7BBLOB";
                    case 13:
                        return "SSHPUBLIC_KEY_FILE";
                    case 14:
                        return "PPKFILE";
                    case 15:
                        return "PPKBLOB";
                    case 16:
                        return "XMLFILE";
                    case 17:
                        return "XMLBLOB";
                    case 18:
                        return "JWKFILE";
                    case 19:
                        return "JWKBLOB";
                    case 20:
                        return "SECURITY_KEY";
                    case 21:
                        return "BCFKSFILE";
                    case 22:
                        return "BCFKSBLOB";
                    case 23:
                        return "PKCS11";
                    case 99:
                        return "AUTO";
                    default:
                        throw new EdiException("The Enum value '" + value + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// No range check; the code goes to the CA-key object as given.
        /// </summary>
        public virtual void SetCaKeyStoreType(int value)
        {
            try
            {
                engine.UM().n(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Upper-cases before matching, so 'pfxfile' sends 2.
        /// </summary>
        public virtual void SetCaKeyStoreType(String value)
        {
            try
            {
                if (value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper())
                {
                    case "USER":
                        SetCaKeyStoreType(0);
                        break;
                    case "MACHINE":
                        SetCaKeyStoreType(1);
                        break;
                    case "PFXFILE":
                        SetCaKeyStoreType(2);
                        break;
                    case "PFXBLOB":
                        SetCaKeyStoreType(3);
                        break;
                    case "JKSFILE":
                        SetCaKeyStoreType(4);
                        break;
                    case "JKSBLOB":
                        SetCaKeyStoreType(5);
                        break;
                    case "PEMKEY_FILE":
                        SetCaKeyStoreType(6);
                        break;
                    case "PEMKEY_BLOB":
                        SetCaKeyStoreType(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        SetCaKeyStoreType(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        SetCaKeyStoreType(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        SetCaKeyStoreType(10);
                        break;
                    case "P7BFILE":
                        SetCaKeyStoreType(11);
                        break;
                    case "P7BBLOB":
                        SetCaKeyStoreType(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        SetCaKeyStoreType(13);
                        break;
                    case "PPKFILE":
                        SetCaKeyStoreType(14);
                        break;
                    case "PPKBLOB":
                        SetCaKeyStoreType(15);
                        break;
                    case "XMLFILE":
                        SetCaKeyStoreType(16);
                        break;
                    case "XMLBLOB":
                        SetCaKeyStoreType(17);
                        break;
                    case "JWKFILE":
                        SetCaKeyStoreType(18);
                        break;
                    case "JWKBLOB":
                        SetCaKeyStoreType(19);
                        break;
                    case "SECURITY_KEY":
                        SetCaKeyStoreType(20);
                        break;
                    case "BCFKSFILE":
                        SetCaKeyStoreType(21);
                        break;
                    case "BCFKSBLOB":
                        SetCaKeyStoreType(22);
                        break;
                    case "PKCS11":
                        SetCaKeyStoreType(23);
                        break;
                    case "AUTO":
                        SetCaKeyStoreType(99);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter on the CA-key object.
        /// </summary>
        public virtual String GetCaKeyOwner()
        {
            String result = engine.UM().dWh();
            return result;
        }

        /// <summary>
        /// Setter pattern on the CA-key object.
        /// </summary>
        public virtual void SetCaKeyOwner(String value)
        {
            try
            {
                engine.UM().U(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter; read only.
        /// </summary>
        public virtual String GetCaKeyIssuerName()
        {
            String result = engine.UM().dda();
            return result;
        }

        /// <summary>
        /// Plain getter; read only.
        /// </summary>
        public virtual String GetCaKeyAuthority()
        {
            String result = engine.UM().dWo();
            return result;
        }

        /// <summary>
        /// Plain getter; read only.
        /// </summary>
        public virtual String GetCaKeySource()
        {
            String result = engine.UM().dWp();
            return result;
        }

        /// <summary>
        /// Plain getter, separate from the note.
        /// </summary>
        public virtual String GetCaKeyComment()
        {
            String result = engine.UM().dWv();
            return result;
        }

        /// <summary>
        /// Plain getter; SetCaKeyNote changes it.
        /// </summary>
        public virtual String GetCaKeyNote()
        {
            String result = engine.UM().dWz();
            return result;
        }

        /// <summary>
        /// Setter pattern on the CA-key object.
        /// </summary>
        public virtual void SetCaKeyNote(String value)
        {
            try
            {
                engine.UM().b(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Raw integer from the CA-key object.
        /// </summary>
        public virtual int GetCaKeyIndex()
        {
            int result = engine.UM().dim();
            return result;
        }

        /// <summary>
        /// No range check on the index here.
        /// </summary>
        public virtual void SetCaKeyIndex(int value)
        {
            try
            {
                engine.UM().nV(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter; read only.
        /// </summary>
        public virtual String GetCaKeyDisplayName()
        {
            String result = engine.UM().did();
            return result;
        }

        /// <summary>
        /// Read-only in this class; there is no matching setter.
        /// </summary>
        public virtual String GetLocalDirectory()
        {
            String result = engine.bz();
            return result;
        }

        /// <summary>
        /// Read-only in this class; there is no matching setter.
        /// </summary>
        public virtual int GetBufferSize()
        {
            int result = engine.pd();
            return result;
        }

        /// <summary>
        /// This class has no getter for the timeout; the constructor sets it to 60 through this
        /// same engine call.
        /// </summary>
        public virtual void SetTimeout(int value)
        {
            try
            {
                engine.ddE(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read-only in this class.
        /// </summary>
        public virtual int GetPortNumber()
        {
            int result = engine.j();
            return result;
        }

        /// <summary>
        /// Returns the engine's array without a Clone.
        /// </summary>
        public virtual byte[] GetSessionToken()
        {
            byte[] result = engine.RU();
            return result;
        }

        /// <summary>
        /// Plain getter; the constructor starts the value at 0.
        /// </summary>
        public virtual long GetMaxDataSize()
        {
            long result = engine.RP();
            return result;
        }

        /// <summary>
        /// Same engine call the constructor uses with 0L; no range check, so a negative value is
        /// passed on.
        /// </summary>
        public virtual void SetMaxDataSize(long value)
        {
            try
            {
                engine.OB(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read-only in this class.
        /// </summary>
        public virtual String GetStatusMessage()
        {
            String result = engine.Rs();
            return result;
        }

        /// <summary>
        /// Read-only in this class.
        /// </summary>
        public virtual String GetHelloMessage()
        {
            String result = engine.bx();
            return result;
        }

        /// <summary>
        /// Write-only in this class; the constructor passes an empty string through this call.
        /// </summary>
        public virtual void SetServerName(String value)
        {
            try
            {
                engine.jS(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read-only in this class.
        /// </summary>
        public virtual String GetCharsetName()
        {
            String result = engine.bh();
            return result;
        }

        /// <summary>
        /// Write-only in this class.
        /// </summary>
        public virtual void SetPrefix(String value)
        {
            try
            {
                engine.jq(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter; not set by the constructor.
        /// </summary>
        public virtual int GetRetryCount()
        {
            int result = engine.bn();
            return result;
        }

        /// <summary>
        /// No range check; zero or a negative count is passed on.
        /// </summary>
        public virtual void SetRetryCount(int value)
        {
            try
            {
                engine.jd(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter for the request line.
        /// </summary>
        public virtual String GetRequestLine()
        {
            String result = engine.bD();
            return result;
        }

        /// <summary>
        /// Setter pattern; the string is passed on as given.
        /// </summary>
        public virtual void SetRequestLine(String value)
        {
            try
            {
                engine.jG(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter for the response text.
        /// </summary>
        public virtual String GetResponseText()
        {
            String result = engine.bl();
            return result;
        }

        /// <summary>
        /// Setter pattern; the string is passed on as given.
        /// </summary>
        public virtual void SetResponseText(String value)
        {
            try
            {
                engine.jV(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Plain getter; the constructor passes an empty string through SetSignature's call.
        /// </summary>
        public virtual String GetSignature()
        {
            String result = engine.vE();
            return result;
        }

        /// <summary>
        /// The last of the constructor's thirteen starting calls uses this same engine call.
        /// </summary>
        public virtual void SetSignature(String value)
        {
            try
            {
                engine.dWp(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Passes name and value together in one engine call; neither is checked here.
        /// </summary>
        public virtual void SetCustomValue(String name, String value)
        {
            try
            {
                engine.Ba(name, value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// One engine call with no arguments; an EdiException is wrapped.
        /// </summary>
        public virtual void ResetSession()
        {
            try
            {
                engine.P();
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Unlike the plain getters, this lookup wraps an EdiException into a ClientException.
        /// </summary>
        public virtual String GetPasswordFor(String name)
        {
            try
            {
                return engine.ddB(name);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// One engine call with no arguments; an EdiException is wrapped.
        /// </summary>
        public virtual void FlushSession()
        {
            try
            {
                engine.pJ();
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// The name is passed on without a null check.
        /// </summary>
        public virtual void RemoveEntry(String name)
        {
            try
            {
                engine.c(name);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Wrapped engine call; the key object's own accessors are not touched here.
        /// </summary>
        public virtual void ClearClientKeyList()
        {
            try
            {
                engine.px();
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Server-side counterpart of ClearClientKeyList, using a different engine call.
        /// </summary>
        public virtual void ClearServerKeyList()
        {
            try
            {
                engine.ph();
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// The text is passed on as given; AppendLine uses a different engine call for the same
        /// argument.
        /// </summary>
        public virtual void AppendText(String text)
        {
            try
            {
                engine.r(text);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Separate engine call from AppendText; the text is passed on as given.
        /// </summary>
        public virtual void AppendLine(String text)
        {
            try
            {
                engine.w(text);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Wrapped engine call with no arguments.
        /// </summary>
        public virtual void ClearClientKeyCache()
        {
            try
            {
                engine.pi();
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// The path is passed on; the file is not opened by this class.
        /// </summary>
        public virtual void OpenFile(String filepath)
        {
            try
            {
                engine.G(filepath);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// The path is passed on without checking it.
        /// </summary>
        public virtual void SetDestination(String filepath)
        {
            try
            {
                engine.dWC(filepath);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Wrapped engine call with no arguments.
        /// </summary>
        public virtual void ClearClientKeyLabels()
        {
            try
            {
                engine.pR();
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Wrapped engine call with no arguments.
        /// </summary>
        public virtual void ClearState()
        {
            try
            {
                engine.vl();
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Casts the Stream to NativeStream. A stream of any other type raises
        /// InvalidCastException, which the catch does not wrap; a null stream casts to null and is
        /// passed on.
        /// </summary>
        public virtual void SetClientKeyStream(System.IO.Stream value)
        {
            try
            {
                engine.dWx((NativeStream)value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Same cast rule as SetClientKeyStream, but through the server-side engine call.
        /// </summary>
        public virtual void SetServerKeyStream(System.IO.Stream value)
        {
            try
            {
                engine.dWJ((NativeStream)value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// The Raise methods forward their arguments in the same order to the listener and drop the
        /// event when there is none. None of them catch exceptions, so an exception from the
        /// listener reaches whoever raised the event.
        /// </summary>
        public virtual void RaiseLog(int i, String value)
        {
            if (listener != null)
            {
                listener.dk(i, value);
            }
        }

        /// <summary>
        /// Forwards name, code and text as received.
        /// </summary>
        public virtual void RaiseProgress(String name, int code, String text)
        {
            if (listener != null)
            {
                listener.u(name, code, text);
            }
        }

        /// <summary>
        /// Forwards the warning code and text as received.
        /// </summary>
        public virtual void RaiseWarning(int i, String value)
        {
            if (listener != null)
            {
                listener.dR(i, value);
            }
        }

        /// <summary>
        /// Forwards the single code.
        /// </summary>
        public virtual void RaiseStatusCode(int code)
        {
            if (listener != null)
            {
                listener.hE(code);
            }
        }

        /// <summary>
        /// Forwards code and text as received.
        /// </summary>
        public virtual void RaiseReply(int code, String text)
        {
            if (listener != null)
            {
                listener.dT(code, text);
            }
        }

        /// <summary>
        /// Forwards name and text as received.
        /// </summary>
        public virtual void RaiseCommand(String name, String text)
        {
            if (listener != null)
            {
                listener.dl(name, text);
            }
        }

        /// <summary>
        /// Forwards the code and both strings in their given order.
        /// </summary>
        public virtual void RaiseDetail(int code, String text, String text2)
        {
            if (listener != null)
            {
                listener.C(code, text, text2);
            }
        }

        /// <summary>
        /// The bool array is passed by reference, so any entry the listener changes is seen by the
        /// caller after this returns.
        /// </summary>
        public virtual void RaiseFlags(String value, bool[] option)
        {
            if (listener != null)
            {
                listener.dS(value, option);
            }
        }

        /// <summary>
        /// String form of the request event; the final bool is passed by value, so the listener
        /// cannot change it for the caller.
        /// </summary>
        public virtual void RaiseRequest(String value, String value2, String value3, String value4, String value5, bool value6)
        {
            if (listener != null)
            {
                listener.W(value, value2, value3, value4, value5, value6);
            }
        }

        /// <summary>
        /// Byte form of the request event. Both the byte array and the bool array are passed
        /// without copying, so listener changes to either are seen by the caller.
        /// </summary>
        public virtual void RaiseRequest(byte[] value, String value2, String value3, String value4, bool[] option)
        {
            if (listener != null)
            {
                listener.F(value, value2, value3, value4, option);
            }
        }

        /// <summary>
        /// Forwards the message string.
        /// </summary>
        public virtual void RaiseMessage(String value)
        {
            if (listener != null)
            {
                listener.hu(value);
            }
        }

        /// <summary>
        /// Forwards the single code.
        /// </summary>
        public virtual void RaiseCode(int code)
        {
            if (listener != null)
            {
                listener.hC(code);
            }
        }

        /// <summary>
        /// Forwards the three values in their given order.
        /// </summary>
        public virtual void RaiseAlert(String value, int value2, String name)
        {
            if (listener != null)
            {
                listener.J(value, value2, name);
            }
        }

        /// <summary>
        /// Forwards the transfer position and data. The byte array is handed over without a copy,
        /// and offset is a long, so positions past the int range are passed on intact.
        /// </summary>
        public virtual void RaiseTransfer(int docId, long offset, int cbsize, byte[] value)
        {
            if (listener != null)
            {
                listener.F(docId, offset, cbsize, value);
            }
        }
    }
}
