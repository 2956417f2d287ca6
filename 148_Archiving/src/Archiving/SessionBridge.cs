/*
 * Wraps one DavClient behind a flat set of get and set methods and passes event callbacks on to an
 * optional SessionListener. The constructor creates the client, giving it this bridge and an owner
 * (the bridge itself when none is passed), then writes a fixed set of starting values. Setters,
 * translation methods and operations catch EdiException from the client and rethrow it wrapped in
 * ClientException, while getters that only read a value let every exception through unchanged.
 * Enumerated settings live on the client as ints; the ...Name getters and the string Set...
 * overloads translate them to and from upper-case names, and the certificate store types share one
 * lookup table. Members for the firewall, proxy entry and certificates first fetch an object from
 * the client and call into it, so that object must exist before they are used, which the ...Unset
 * and ...Missing methods let a caller test.
 */
namespace Archiving
{
    using System;
    using System.IO;

    /// <summary>
    /// Holds one DavClient and at most one listener for its whole life. Most public members come in
    /// pairs that share a name: the parameterless form reads a value and the one-argument form
    /// writes it, so Username() reads and Username(value) writes.
    /// </summary>
    internal class SessionBridge : SessionBase3, ISecureClient, IDisposable
    {
        /// <summary>
        /// Index in this array is the numeric store type used by the client, so USER is 0, PFXFILE
        /// is 2 and PKCS11 is 23 (24 entries). Inserting or reordering entries shifts every later
        /// number and changes how existing values are named. The value 99 ("AUTO") is handled
        /// outside the array by both lookup methods.
        /// </summary>
        private static readonly string[] CertificateStoreTypes =
        {
            "USER", "MACHINE", "PFXFILE", "PFXBLOB", "JKSFILE", "JKSBLOB",
            "PEMKEY_FILE", "PEMKEY_BLOB", "PUBLIC_KEY_FILE", "PUBLIC_KEY_BLOB",
            "SSHPUBLIC_KEY_BLOB", "P7BFILE", "P7BBLOB", "SSHPUBLIC_KEY_FILE",
            "PPKFILE", "PPKBLOB", "XMLFILE", "XMLBLOB", "JWKFILE", "JWKBLOB",
            "SECURITY_KEY", "BCFKSFILE", "BCFKSBLOB", "PKCS11"
        };

        /// <summary>
        /// Created in the constructor and set to null by Dispose. Every member except the Notify
        /// methods dereferences it without a null check, so after Dispose those members throw
        /// NullReferenceException.
        /// </summary>
        private DavClient client = null;
        /// <summary>
        /// Assigned only in the constructor and may be null; each Notify method checks it on every
        /// call instead of requiring one.
        /// </summary>
        private SessionListener listener = null;

        /// <summary>
        /// Chains down with no listener, so every Notify method becomes a no-op for this instance.
        /// </summary>
        public SessionBridge() : this((SessionListener)null)
        {
        }

        /// <summary>
        /// Passes a null owner, which the three-argument constructor replaces with this bridge.
        /// </summary>
        public SessionBridge(SessionListener listener) : this(listener, (object)null)
        {
        }

        /// <summary>
        /// Builds the client and writes its starting values in a fixed order. These values are what
        /// the getters report before any setter runs, for example Username() gives "",
        /// AuthenticationMethodName() gives "BASIC", DepthName() gives "UNSPECIFIED",
        /// RedirectPolicyName() gives "NEVER" and StoreLocationName() gives "AUTOMATIC".
        /// </summary>
        public SessionBridge(SessionListener listener, object owner)
        {
            // Stored before the try block, so the listener is in place even when the catch below
            // swallows a failure.
            this.listener = listener;
            // An EdiException from any step ends the sequence silently: steps after the failing
            // one are skipped, and if the DavClient constructor itself throws, client stays null.
            try
            {
                // The bridge is always the first argument; the second is the caller's owner, or
                // the bridge again when owner is null.
                client = new DavClient(this, owner == null ? this : owner);
                client.SetUser("");
                client.SetPassword("");
                // Scheme 0 is the value AuthenticationMethodName reports as "BASIC".
                client.SetAuthScheme(0);
                client.SetDepth(0);
                client.SetRedirectPolicy(0);
                client.SetIfHeader("");
                // The lock owner, scope, timeout, token and type written here are the values later
                // read and written by Charset, UserAgent, Timeout, Referer and Origin
                // respectively.
                client.SetLockOwner("");
                client.SetLockScope("");
                client.SetLockTimeout(0);
                client.SetLockToken("");
                // The only non-empty string default, so Origin() returns "write" on a new bridge.
                client.SetLockType("write");
                client.SetHostName("");
                client.SetStoreLocation(0);
                // IdleTimeout() reports 60 until changed.
                client.SetIdleTimeout(60);
                client.SetContentLength(0L);
                // The base URL is the value that ResponseStatus reads and ScriptBody writes, so
                // ResponseStatus() gives "" after construction.
                client.SetBaseUrl("");
            }
            catch (EdiException)
            {
            }
        }

        /// <summary>
        /// Releases the client once; a second call finds client null and does nothing.
        /// </summary>
        public void Dispose()
        {
            if (client != null)
            {
                client.Dispose();
                // Clearing the field is what makes repeated Dispose calls harmless.
                client = null;
            }
        }

        /// <summary>
        /// Turns a numeric store type into its table name. Example: 2 gives "PFXFILE", 23 gives
        /// "PKCS11", 99 gives "AUTO", and 24 or -1 throw.
        /// </summary>
        private static string CertificateStoreTypeName(int value)
        {
            // Both bounds are checked so negative values fall through to the 99 test and then to
            // the throw.
            if (value >= 0 && value < CertificateStoreTypes.Length)
            {
                return CertificateStoreTypes[value];
            }
            // 99 is the only accepted value outside 0 to 23.
            if (value == 99)
            {
                return "AUTO";
            }
            // Thrown as EdiException so the public callers can wrap it in ClientException like any
            // client failure.
            throw new EdiException("The Enum value '" + value + "' is invalid.");
        }

        /// <summary>
        /// Inverse of CertificateStoreTypeName, ignoring letter case. Example: "jksblob" becomes
        /// "JKSBLOB", found at index 5, and 5 is returned; "Auto" returns 99; "PFX" throws.
        /// </summary>
        private static int CertificateStoreTypeValue(string value)
        {
            // Checked first because ToUpper on null would raise NullReferenceException, which the
            // callers do not catch.
            if (value == null)
            {
                throw new EdiException("The Enum string value can't be null.");
            }
            string upper = value.ToUpper();
            // Tested before the array search because "AUTO" is not an entry in the table.
            if (upper == "AUTO")
            {
                return 99;
            }
            // Array.IndexOf compares with string equality and returns -1 when the upper-cased name
            // is absent.
            int index = Array.IndexOf(CertificateStoreTypes, upper);
            if (index < 0)
            {
                throw new EdiException("The Enum string value '" + value + "' is invalid.");
            }
            // The array position is the numeric store type itself.
            return index;
        }

        /// <summary>
        /// Plain getter with no catch, so an EdiException from the client reaches the caller
        /// unwrapped.
        /// </summary>
        public virtual string Username()
        {
            return client.GetUser();
        }

        /// <summary>
        /// Every setter in this class follows this shape: pass the value straight through and turn
        /// an EdiException into ClientException.
        /// </summary>
        public virtual void Username(string value)
        {
            try
            {
                client.SetUser(value);
            }
            catch (EdiException ex)
            {
                // The new ClientException is built from the caught exception.
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the client's stored value as is; the constructor sets it to "".
        /// </summary>
        public virtual string Password()
        {
            return client.GetPassword();
        }

        public virtual void Password(string value)
        {
            try
            {
                client.SetPassword(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Numeric scheme as stored on the client, 0 to 6 for the names known to
        /// AuthenticationMethodName.
        /// </summary>
        public virtual int AuthenticationMethod()
        {
            return client.GetAuthScheme();
        }

        /// <summary>
        /// Maps the numeric scheme to a name. Example: after SetAuthenticationMethod(4) this
        /// returns "NTLM"; a stored 7 throws ClientException.
        /// </summary>
        public virtual string AuthenticationMethodName()
        {
            try
            {
                int value = AuthenticationMethod();
                switch (value)
                {
                    case 0: return "BASIC";
                    case 1: return "DIGEST";
                    case 2: return "PROPRIETARY";
                    case 3: return "NONE";
                    case 4: return "NTLM";
                    case 5: return "NEGOTIATE";
                    case 6: return "OAUTH";
                    // Thrown inside the try so the catch below converts it like a client error.
                    default: throw new EdiException("The Enum value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// No range check here; the number goes directly to SetAuthScheme and only the client
        /// decides whether it is acceptable.
        /// </summary>
        public virtual void SetAuthenticationMethod(int value)
        {
            try
            {
                client.SetAuthScheme(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Accepts the names AuthenticationMethodName produces, in any case, and stores their
        /// numbers. Example: "negotiate" becomes "NEGOTIATE", which stores 5.
        /// </summary>
        public virtual void SetAuthenticationMethod(string value)
        {
            try
            {
                // Without this test ToUpper would raise NullReferenceException, which escapes the
                // EdiException catch.
                if (value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper())
                {
                    // Each branch goes through the int overload, which performs its own wrapping
                    // of client errors.
                    case "BASIC": SetAuthenticationMethod(0); break;
                    case "DIGEST": SetAuthenticationMethod(1); break;
                    case "PROPRIETARY": SetAuthenticationMethod(2); break;
                    case "NONE": SetAuthenticationMethod(3); break;
                    case "NTLM": SetAuthenticationMethod(4); break;
                    case "NEGOTIATE": SetAuthenticationMethod(5); break;
                    case "OAUTH": SetAuthenticationMethod(6); break;
                    // The message quotes the caller's original text, not the upper-cased form.
                    default: throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Not set by the constructor, so it reports whatever the client starts with.
        /// </summary>
        public virtual bool KeepAlive()
        {
            return client.GetKeepAlive();
        }

        /// <summary>
        /// Forwards the flag to the client with the usual ClientException wrapping.
        /// </summary>
        public virtual void KeepAlive(bool value)
        {
            try
            {
                client.SetKeepAlive(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads entry index of the client's header collection and casts it to AttributeItem. A
        /// wrong element type raises InvalidCastException, and neither that nor an index error is
        /// caught here.
        /// </summary>
        public virtual string HeaderName(int index)
        {
            return ((AttributeItem)client.GetHeaders()[index]).GetName();
        }

        /// <summary>
        /// Same indexing and cast as HeaderName, returning the entry's value.
        /// </summary>
        public virtual string HeaderValue(int index)
        {
            return ((AttributeItem)client.GetHeaders()[index]).GetValue();
        }

        /// <summary>
        /// Header "type" is the entry's Kind.
        /// </summary>
        public virtual string HeaderType(int index)
        {
            return ((AttributeItem)client.GetHeaders()[index]).GetKind();
        }

        /// <summary>
        /// Changes the Kind of an existing header entry in place; it does not add entries.
        /// </summary>
        public virtual void HeaderType(int index, string value)
        {
            try
            {
                ((AttributeItem)client.GetHeaders()[index]).SetKind(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Read-only through this class.
        /// </summary>
        public virtual string HeaderFormat(int index)
        {
            return ((AttributeItem)client.GetHeaders()[index]).GetFormat();
        }

        /// <summary>
        /// Enabled state of the header entry, also read-only here.
        /// </summary>
        public virtual bool HeaderEnabled(int index)
        {
            return ((AttributeItem)client.GetHeaders()[index]).IsEnabled();
        }

        /// <summary>
        /// Raw text of the header entry.
        /// </summary>
        public virtual string HeaderRaw(int index)
        {
            return ((AttributeItem)client.GetHeaders()[index]).GetRaw();
        }

        /// <summary>
        /// Writes the Raw text of the existing entry at index.
        /// </summary>
        public virtual void HeaderRaw(int index, string value)
        {
            try
            {
                ((AttributeItem)client.GetHeaders()[index]).SetRaw(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Numeric depth, 0 to 3 for the names DepthName knows.
        /// </summary>
        public virtual int Depth()
        {
            return client.GetDepth();
        }

        /// <summary>
        /// Example: a stored 2 gives "IMMEDIATE_CHILDREN"; 4 throws ClientException.
        /// </summary>
        public virtual string DepthName()
        {
            try
            {
                int value = Depth();
                switch (value)
                {
                    case 0: return "UNSPECIFIED";
                    case 1: return "RESOURCE_ONLY";
                    case 2: return "IMMEDIATE_CHILDREN";
                    case 3: return "INFINITY";
                    default: throw new EdiException("The Enum value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passed through without a range check.
        /// </summary>
        public virtual void SetDepth(int value)
        {
            try
            {
                client.SetDepth(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Name to number, case-insensitive. Example: "infinity" stores 3.
        /// </summary>
        public virtual void SetDepth(string value)
        {
            try
            {
                // Guards the ToUpper call below, as in the other string setters.
                if (value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper())
                {
                    case "UNSPECIFIED": SetDepth(0); break;
                    case "RESOURCE_ONLY": SetDepth(1); break;
                    case "IMMEDIATE_CHILDREN": SetDepth(2); break;
                    case "INFINITY": SetDepth(3); break;
                    default: throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Installs a new ResetRequest as the client's firewall object. The Proxy members that
        /// follow all act on whatever GetFirewall returns, so after this call they read and write
        /// the new object.
        /// </summary>
        public virtual void ResetConnection()
        {
            try
            {
                client.SetFirewall(new ResetRequest());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// True when the client has no firewall object; the Proxy getters and setters dereference
        /// it and would throw NullReferenceException in that case.
        /// </summary>
        public virtual bool ProxyUnset()
        {
            try
            {
                return client.GetFirewall() == null;
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Dereferences the firewall object with no null check; call ProxyUnset first when it may
        /// be absent.
        /// </summary>
        public virtual bool ProxyEnabled()
        {
            return client.GetFirewall().IsEnabled();
        }

        /// <summary>
        /// Sets the enabled flag on the current firewall object.
        /// </summary>
        public virtual void ProxyEnabled(bool value)
        {
            try
            {
                client.GetFirewall().SetEnabled(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Numeric proxy type from the firewall object.
        /// </summary>
        public virtual int ProxyType()
        {
            return client.GetFirewall().GetProxyType();
        }

        /// <summary>
        /// The accepted numbers are 0 to 3 and 10; 4 to 9 have no name. Example: 10 gives
        /// "SOCKS4A", 7 throws ClientException.
        /// </summary>
        public virtual string ProxyTypeName()
        {
            try
            {
                int value = ProxyType();
                switch (value)
                {
                    case 0: return "NONE";
                    case 1: return "TUNNEL";
                    case 2: return "SOCKS4";
                    case 3: return "SOCKS5";
                    case 10: return "SOCKS4A";
                    default: throw new EdiException("The Enum value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The number goes to the firewall object unchanged, including values ProxyTypeName cannot
        /// name.
        /// </summary>
        public virtual void SetProxyType(int value)
        {
            try
            {
                client.GetFirewall().SetProxyType(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Name to number for the firewall type. Example: "socks5" stores 3.
        /// </summary>
        public virtual void SetProxyType(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper())
                {
                    case "NONE": SetProxyType(0); break;
                    case "TUNNEL": SetProxyType(1); break;
                    case "SOCKS4": SetProxyType(2); break;
                    case "SOCKS5": SetProxyType(3); break;
                    // SOCKS4A maps to 10, not 4, matching ProxyTypeName.
                    case "SOCKS4A": SetProxyType(10); break;
                    default: throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Host of the firewall object, distinct from Hostname, which reads the client's remote
        /// host.
        /// </summary>
        public virtual string ProxyHost()
        {
            return client.GetFirewall().GetHost();
        }

        public virtual void ProxyHost(string value)
        {
            try
            {
                client.GetFirewall().SetHost(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// User of the firewall object; ProxyUsername reads the separate proxy authorization entry.
        /// </summary>
        public virtual string ProxyUser()
        {
            return client.GetFirewall().GetUser();
        }

        public virtual void ProxyUser(string value)
        {
            try
            {
                client.GetFirewall().SetUser(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Port is a plain int; this class does no range check in either direction.
        /// </summary>
        public virtual int ProxyPort()
        {
            return client.GetFirewall().GetPort();
        }

        /// <summary>
        /// Passed to the firewall object unchanged.
        /// </summary>
        public virtual void ProxyPort(int value)
        {
            try
            {
                client.GetFirewall().SetPort(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Password of the firewall object, returned without any change.
        /// </summary>
        public virtual string ProxyPassword()
        {
            return client.GetFirewall().GetPassword();
        }

        public virtual void ProxyPassword(string value)
        {
            try
            {
                client.GetFirewall().SetPassword(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Numeric redirect policy, 0 to 2 for the names known to RedirectPolicyName.
        /// </summary>
        public virtual int RedirectPolicy()
        {
            return client.GetRedirectPolicy();
        }

        /// <summary>
        /// Example: the constructor's 0 gives "NEVER"; 2 gives "SAME_SCHEME"; 3 throws
        /// ClientException.
        /// </summary>
        public virtual string RedirectPolicyName()
        {
            try
            {
                int value = RedirectPolicy();
                switch (value)
                {
                    case 0: return "NEVER";
                    case 1: return "ALWAYS";
                    case 2: return "SAME_SCHEME";
                    default: throw new EdiException("The Enum value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Stored without checking against the three known values.
        /// </summary>
        public virtual void SetRedirectPolicy(int value)
        {
            try
            {
                client.SetRedirectPolicy(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Example: "same_scheme" becomes "SAME_SCHEME", which stores 2.
        /// </summary>
        public virtual void SetRedirectPolicy(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper())
                {
                    case "NEVER": SetRedirectPolicy(0); break;
                    case "ALWAYS": SetRedirectPolicy(1); break;
                    case "SAME_SCHEME": SetRedirectPolicy(2); break;
                    default: throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Read-only here and read directly from the client, not derived from RedirectPolicy in
        /// this class.
        /// </summary>
        public virtual bool AutoRedirect()
        {
            return client.GetAutoRedirect();
        }

        /// <summary>
        /// Backed by the client's If header value, so Accept(value) followed by Accept() returns
        /// value when the client keeps it unchanged.
        /// </summary>
        public virtual string Accept()
        {
            return client.GetIfHeader();
        }

        public virtual void Accept(string value)
        {
            try
            {
                client.SetIfHeader(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Read and written straight through to the client's content type.
        /// </summary>
        public virtual string ContentType()
        {
            return client.GetContentType();
        }

        public virtual void ContentType(string value)
        {
            try
            {
                client.SetContentType(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Backed by the client's lock owner, one of the lock settings set to "" in the
        /// constructor.
        /// </summary>
        public virtual string Charset()
        {
            return client.GetLockOwner();
        }

        public virtual void Charset(string value)
        {
            try
            {
                client.SetLockOwner(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Backed by the client's lock scope.
        /// </summary>
        public virtual string UserAgent()
        {
            return client.GetLockScope();
        }

        public virtual void UserAgent(string value)
        {
            try
            {
                client.SetLockScope(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Backed by the client's lock timeout, which starts at 0; this is separate from
        /// IdleTimeout.
        /// </summary>
        public virtual int Timeout()
        {
            return client.GetLockTimeout();
        }

        public virtual void Timeout(int value)
        {
            try
            {
                client.SetLockTimeout(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Backed by the client's lock token.
        /// </summary>
        public virtual string Referer()
        {
            return client.GetLockToken();
        }

        public virtual void Referer(string value)
        {
            try
            {
                client.SetLockToken(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Backed by the client's lock type, which the constructor sets to "write".
        /// </summary>
        public virtual string Origin()
        {
            return client.GetLockType();
        }

        public virtual void Origin(string value)
        {
            try
            {
                client.SetLockType(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads the prefix of entry index in the client's namespace collection, cast to
        /// NamespaceDeclaration.
        /// </summary>
        public virtual string ParameterName(int index)
        {
            return ((NamespaceDeclaration)client.GetNamespaces()[index]).GetPrefix();
        }

        /// <summary>
        /// Renames the prefix of an existing namespace entry; UpdateEntry is the member that passes
        /// a new prefix and URI pair to the client.
        /// </summary>
        public virtual void ParameterName(int index, string value)
        {
            try
            {
                ((NamespaceDeclaration)client.GetNamespaces()[index]).SetPrefix(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The parameter value is the namespace entry's URI.
        /// </summary>
        public virtual string ParameterValue(int index)
        {
            return ((NamespaceDeclaration)client.GetNamespaces()[index]).GetUri();
        }

        public virtual void ParameterValue(int index, string value)
        {
            try
            {
                ((NamespaceDeclaration)client.GetNamespaces()[index]).SetUri(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Request body as a string held by the client.
        /// </summary>
        public virtual string RequestBody()
        {
            return client.GetBody();
        }

        public virtual void RequestBody(string value)
        {
            try
            {
                client.SetBody(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Attachment entries are read by index from the client's attachment collection, cast to
        /// AttachmentItem.
        /// </summary>
        public virtual string AttachmentName(int index)
        {
            return ((AttachmentItem)client.GetAttachments()[index]).GetName();
        }

        public virtual void AttachmentName(int index, string value)
        {
            try
            {
                ((AttachmentItem)client.GetAttachments()[index]).SetName(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Path of the attachment at index.
        /// </summary>
        public virtual string AttachmentPath(int index)
        {
            return ((AttachmentItem)client.GetAttachments()[index]).GetPath();
        }

        public virtual void AttachmentPath(int index, string value)
        {
            try
            {
                ((AttachmentItem)client.GetAttachments()[index]).SetPath(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Backed by the client's host name; Hostname uses the separate remote host value.
        /// </summary>
        public virtual string Subject()
        {
            return client.GetHostName();
        }

        public virtual void Subject(string value)
        {
            try
            {
                client.SetHostName(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Recipient members index the client's property collection and cast each element to
        /// RecipientItem.
        /// </summary>
        public virtual string RecipientAddress(int index)
        {
            return ((RecipientItem)client.GetProperties()[index]).GetAddress();
        }

        public virtual void RecipientAddress(int index, string value)
        {
            try
            {
                ((RecipientItem)client.GetProperties()[index]).SetAddress(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string RecipientName(int index)
        {
            return ((RecipientItem)client.GetProperties()[index]).GetName();
        }

        public virtual void RecipientName(int index, string value)
        {
            try
            {
                ((RecipientItem)client.GetProperties()[index]).SetName(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string RecipientKind(int index)
        {
            return ((RecipientItem)client.GetProperties()[index]).GetKind();
        }

        public virtual void RecipientKind(int index, string value)
        {
            try
            {
                ((RecipientItem)client.GetProperties()[index]).SetKind(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Flags are an int on the recipient item, passed through without interpretation.
        /// </summary>
        public virtual int RecipientFlags(int index)
        {
            return ((RecipientItem)client.GetProperties()[index]).GetFlags();
        }

        public virtual void RecipientFlags(int index, int value)
        {
            try
            {
                ((RecipientItem)client.GetProperties()[index]).SetFlags(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Group has no setter in this class.
        /// </summary>
        public virtual string RecipientGroup(int index)
        {
            return ((RecipientItem)client.GetProperties()[index]).GetGroup();
        }

        /// <summary>
        /// Note text of the recipient at index.
        /// </summary>
        public virtual string RecipientNote(int index)
        {
            return ((RecipientItem)client.GetProperties()[index]).GetNote();
        }

        public virtual void RecipientNote(int index, string value)
        {
            try
            {
                ((RecipientItem)client.GetProperties()[index]).SetNote(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes a new default AuthorizationEntry to SetProxy. All ProxyAuthentication members,
        /// ProxyUsername, ProxyRealm and ProxyDomain then act on whatever GetProxy returns.
        /// </summary>
        public virtual void AddProxyEndpoint()
        {
            try
            {
                client.SetProxy(new AuthorizationEntry());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Same as above but the entry is built with a server and port.
        /// </summary>
        public virtual void AddProxyEndpoint(string server, int port)
        {
            try
            {
                client.SetProxy(new AuthorizationEntry(server, port));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Builds the entry with server, port and credentials in one step.
        /// </summary>
        public virtual void AddProxyEndpoint(string server, int port, string user, string password)
        {
            try
            {
                client.SetProxy(new AuthorizationEntry(server, port, user, password));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// True when the client has no proxy authorization entry; the members below dereference it
        /// without checking.
        /// </summary>
        public virtual bool ProxyAuthenticationUnset()
        {
            try
            {
                return client.GetProxy() == null;
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual int ProxyAuthenticationMethod()
        {
            return client.GetProxy().GetAuthenticationMethod();
        }

        /// <summary>
        /// Only 0 to 5 are named here; unlike AuthenticationMethodName there is no "OAUTH", so a
        /// stored 6 throws ClientException.
        /// </summary>
        public virtual string ProxyAuthenticationMethodName()
        {
            try
            {
                int value = ProxyAuthenticationMethod();
                switch (value)
                {
                    case 0: return "BASIC";
                    case 1: return "DIGEST";
                    case 2: return "PROPRIETARY";
                    case 3: return "NONE";
                    case 4: return "NTLM";
                    case 5: return "NEGOTIATE";
                    default: throw new EdiException("The Enum value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Sets the method on the current proxy entry with no range check.
        /// </summary>
        public virtual void SetProxyAuthenticationMethod(int value)
        {
            try
            {
                client.GetProxy().SetAuthenticationMethod(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Example: "digest" stores 1 on the proxy entry; "oauth" is rejected.
        /// </summary>
        public virtual void SetProxyAuthenticationMethod(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper())
                {
                    case "BASIC": SetProxyAuthenticationMethod(0); break;
                    case "DIGEST": SetProxyAuthenticationMethod(1); break;
                    case "PROPRIETARY": SetProxyAuthenticationMethod(2); break;
                    case "NONE": SetProxyAuthenticationMethod(3); break;
                    case "NTLM": SetProxyAuthenticationMethod(4); break;
                    case "NEGOTIATE": SetProxyAuthenticationMethod(5); break;
                    default: throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Enabled flag of the proxy authorization entry, not of the firewall object read by
        /// ProxyEnabled.
        /// </summary>
        public virtual bool ProxyAuthenticationEnabled()
        {
            return client.GetProxy().IsEnabled();
        }

        public virtual void ProxyAuthenticationEnabled(bool value)
        {
            try
            {
                client.GetProxy().SetEnabled(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// User name of the proxy authorization entry; ProxyUser reads the firewall object instead.
        /// </summary>
        public virtual string ProxyUsername()
        {
            return client.GetProxy().GetUsername();
        }

        public virtual void ProxyUsername(string value)
        {
            try
            {
                client.GetProxy().SetUsername(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Level is an int stored on the proxy entry and passed through unchanged.
        /// </summary>
        public virtual int ProxyAuthenticationLevel()
        {
            return client.GetProxy().GetLevel();
        }

        public virtual void ProxyAuthenticationLevel(int value)
        {
            try
            {
                client.GetProxy().SetLevel(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Realm string of the proxy entry.
        /// </summary>
        public virtual string ProxyRealm()
        {
            return client.GetProxy().GetRealm();
        }

        public virtual void ProxyRealm(string value)
        {
            try
            {
                client.GetProxy().SetRealm(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Numeric usage of the proxy entry, 0 to 3 for the names known to
        /// ProxyAuthenticationUsageName.
        /// </summary>
        public virtual int ProxyAuthenticationUsage()
        {
            return client.GetProxy().GetUsage();
        }

        /// <summary>
        /// Example: 0 gives "AUTOMATIC", 3 gives "TUNNEL", 4 throws ClientException.
        /// </summary>
        public virtual string ProxyAuthenticationUsageName()
        {
            try
            {
                int value = ProxyAuthenticationUsage();
                switch (value)
                {
                    case 0: return "AUTOMATIC";
                    case 1: return "ALWAYS";
                    case 2: return "NEVER";
                    case 3: return "TUNNEL";
                    default: throw new EdiException("The Enum value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetProxyAuthenticationUsage(int value)
        {
            try
            {
                client.GetProxy().SetUsage(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Example: "never" stores 2.
        /// </summary>
        public virtual void SetProxyAuthenticationUsage(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper())
                {
                    case "AUTOMATIC": SetProxyAuthenticationUsage(0); break;
                    case "ALWAYS": SetProxyAuthenticationUsage(1); break;
                    case "NEVER": SetProxyAuthenticationUsage(2); break;
                    case "TUNNEL": SetProxyAuthenticationUsage(3); break;
                    default: throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Domain string of the proxy entry.
        /// </summary>
        public virtual string ProxyDomain()
        {
            return client.GetProxy().GetDomain();
        }

        public virtual void ProxyDomain(string value)
        {
            try
            {
                client.GetProxy().SetDomain(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Remote host of the client, independent of Subject and ProxyHost.
        /// </summary>
        public virtual string Hostname()
        {
            return client.GetRemoteHost();
        }

        public virtual void Hostname(string value)
        {
            try
            {
                client.SetRemoteHost(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Key members read entry index of the client's resource collection, cast to KeyDetails;
        /// all are read-only here.
        /// </summary>
        public virtual string KeyName(int index)
        {
            return ((KeyDetails)client.GetResources()[index]).GetName();
        }

        public virtual string KeyFormat(int index)
        {
            return ((KeyDetails)client.GetResources()[index]).GetFormat();
        }

        public virtual string KeyIssuer(int index)
        {
            return ((KeyDetails)client.GetResources()[index]).GetIssuer();
        }

        public virtual string KeyPath(int index)
        {
            return ((KeyDetails)client.GetResources()[index]).GetPath();
        }

        public virtual string KeySubject(int index)
        {
            return ((KeyDetails)client.GetResources()[index]).GetSubject();
        }

        public virtual string KeySerial(int index)
        {
            return ((KeyDetails)client.GetResources()[index]).GetSerial();
        }

        /// <summary>
        /// Each AddKey overload builds a new KeyMaterial and passes it to SetClientCertificate; the
        /// ClientCertificate members then read and change that object through GetClientCertificate.
        /// </summary>
        public virtual void AddKey()
        {
            try
            {
                client.SetClientCertificate(new KeyMaterial());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The string is passed as given; strings are immutable, so no copy is needed.
        /// </summary>
        public virtual void AddKey(string encoded)
        {
            try
            {
                client.SetClientCertificate(new KeyMaterial(encoded));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Byte arrays are cloned before being handed over, so changing the caller's array
        /// afterwards cannot alter the stored material; null is passed on as null.
        /// </summary>
        public virtual void AddKey(byte[] encoded)
        {
            try
            {
                client.SetClientCertificate(new KeyMaterial(encoded != null ? (byte[])encoded.Clone() : null));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// storeType is the numeric code from CertificateStoreTypes, for example 2 for PFXFILE; no
        /// name conversion happens here.
        /// </summary>
        public virtual void AddKey(int storeType, string store, string password, string subject)
        {
            try
            {
                client.SetClientCertificate(new KeyMaterial(storeType, store, password, subject));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Same as the four-argument form with one more string handed to KeyMaterial.
        /// </summary>
        public virtual void AddKey(int storeType, string store, string password, string subject, string extra)
        {
            try
            {
                client.SetClientCertificate(new KeyMaterial(storeType, store, password, subject, extra));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Store path as a string, encoded data as a cloned array.
        /// </summary>
        public virtual void AddKey(int storeType, string store, string password, byte[] encoded)
        {
            try
            {
                client.SetClientCertificate(new KeyMaterial(storeType, store, password, encoded != null ? (byte[])encoded.Clone() : null));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Store given as bytes; the array is cloned, the strings are passed as they are.
        /// </summary>
        public virtual void AddKey(int storeType, byte[] store, string password, string subject)
        {
            try
            {
                client.SetClientCertificate(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void AddKey(int storeType, byte[] store, string password, string subject, string extra)
        {
            try
            {
                client.SetClientCertificate(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject, extra));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Both arrays are cloned separately, and each null stays null.
        /// </summary>
        public virtual void AddKey(int storeType, byte[] store, string password, byte[] encoded)
        {
            try
            {
                client.SetClientCertificate(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, encoded != null ? (byte[])encoded.Clone() : null));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// True when no client certificate object exists; the ClientCertificate getters and setters
        /// below dereference it without a check.
        /// </summary>
        public virtual bool ClientCertificateMissing()
        {
            try
            {
                return client.GetClientCertificate() == null;
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Read directly from the client certificate object; exceptions are not wrapped.
        /// </summary>
        public virtual string ClientCertificateName()
        {
            return client.GetClientCertificate().GetName();
        }

        /// <summary>
        /// Returns the array from the certificate object without copying it in this method, unlike
        /// the setters, which clone their input.
        /// </summary>
        public virtual byte[] ClientCertificateBytes()
        {
            return client.GetClientCertificate().GetBytes();
        }

        public virtual void ClientCertificateBytes(byte[] value)
        {
            try
            {
                // Cloned on the way in for the same reason as in AddKey.
                client.GetClientCertificate().SetBytes(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes the result of ByteConverter.Slice over value, offset and length; bounds handling
        /// is left to that helper.
        /// </summary>
        public virtual void ClientCertificateBytes(byte[] value, int offset, int length)
        {
            try
            {
                client.GetClientCertificate().SetBytes(ByteConverter.Slice(value, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Converts the string with ByteConverter.FromString before storing.
        /// </summary>
        public virtual void ClientCertificateBytes(string value)
        {
            try
            {
                client.GetClientCertificate().SetBytes(ByteConverter.FromString(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string ClientCertificatePassword()
        {
            return client.GetClientCertificate().GetPassword();
        }

        /// <summary>
        /// Key password is read-only here; ClientCertificatePassword(value) sets only the store
        /// password.
        /// </summary>
        public virtual string ClientCertificateKeyPassword()
        {
            return client.GetClientCertificate().GetKeyPassword();
        }

        public virtual void ClientCertificatePassword(string value)
        {
            try
            {
                client.GetClientCertificate().SetPassword(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Store path of the certificate object.
        /// </summary>
        public virtual string ClientCertificatePath()
        {
            return client.GetClientCertificate().GetPath();
        }

        public virtual string ClientCertificatePrivateKeyPath()
        {
            return client.GetClientCertificate().GetPrivateKeyPath();
        }

        public virtual string ClientCertificateFileName()
        {
            return client.GetClientCertificate().GetFileName();
        }

        public virtual string ClientCertificateDirectory()
        {
            return client.GetClientCertificate().GetDirectory();
        }

        public virtual string ClientCertificateDescription()
        {
            return client.GetClientCertificate().GetDescription();
        }

        /// <summary>
        /// A single boolean flag, separate from the int returned by ClientCertificateFlags.
        /// </summary>
        public virtual bool ClientCertificateFlag()
        {
            return client.GetClientCertificate().GetFlag();
        }

        public virtual string ClientCertificateTag()
        {
            return client.GetClientCertificate().GetTag();
        }

        public virtual string ClientCertificateLabel()
        {
            return client.GetClientCertificate().GetLabel();
        }

        public virtual string ClientCertificateSubject()
        {
            return client.GetClientCertificate().GetSubject();
        }

        public virtual void ClientCertificateSubject(string value)
        {
            try
            {
                client.GetClientCertificate().SetSubject(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Integer flags of the certificate object.
        /// </summary>
        public virtual int ClientCertificateFlags()
        {
            return client.GetClientCertificate().GetFlags();
        }

        public virtual string ClientCertificateAlias()
        {
            return client.GetClientCertificate().GetAlias();
        }

        public virtual string ClientCertificateExpiry()
        {
            return client.GetClientCertificate().GetExpiry();
        }

        /// <summary>
        /// Serial as bytes, returned without copying in this method.
        /// </summary>
        public virtual byte[] ClientCertificateSerial()
        {
            return client.GetClientCertificate().GetSerial();
        }

        /// <summary>
        /// Serial setters accept a full array (cloned), a slice, or a string, matching the three
        /// Bytes setters.
        /// </summary>
        public virtual void ClientCertificateSerial(byte[] value)
        {
            try
            {
                client.GetClientCertificate().SetSerial(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void ClientCertificateSerial(byte[] value, int offset, int length)
        {
            try
            {
                client.GetClientCertificate().SetSerial(ByteConverter.Slice(value, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void ClientCertificateSerial(string value)
        {
            try
            {
                client.GetClientCertificate().SetSerial(ByteConverter.FromString(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string ClientCertificateIssuer()
        {
            return client.GetClientCertificate().GetIssuer();
        }

        public virtual void ClientCertificateIssuer(string value)
        {
            try
            {
                client.GetClientCertificate().SetIssuer(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Numeric store type, such as 4 for JKSFILE or 99 for AUTO.
        /// </summary>
        public virtual int ClientCertificateTypeId()
        {
            return client.GetClientCertificate().GetStoreType();
        }

        /// <summary>
        /// Example: a stored 16 gives "XMLFILE"; a number outside 0 to 23 other than 99 makes
        /// CertificateStoreTypeName throw, which becomes ClientException.
        /// </summary>
        public virtual string ClientCertificateType()
        {
            try
            {
                return CertificateStoreTypeName(ClientCertificateTypeId());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Numbers go to the certificate object without checking them against the table.
        /// </summary>
        public virtual void SetClientCertificateType(int value)
        {
            try
            {
                client.GetClientCertificate().SetStoreType(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Name to number through CertificateStoreTypeValue, then the int overload. Example:
        /// "ppkfile" stores 14.
        /// </summary>
        public virtual void SetClientCertificateType(string value)
        {
            try
            {
                SetClientCertificateType(CertificateStoreTypeValue(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string ClientCertificateCommonName()
        {
            return client.GetClientCertificate().GetCommonName();
        }

        public virtual void ClientCertificateCommonName(string value)
        {
            try
            {
                client.GetClientCertificate().SetCommonName(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string ClientCertificateUsage()
        {
            return client.GetClientCertificate().GetUsage();
        }

        public virtual string ClientCertificateProvider()
        {
            return client.GetClientCertificate().GetProvider();
        }

        public virtual string ClientCertificateContainer()
        {
            return client.GetClientCertificate().GetContainer();
        }

        public virtual string ClientCertificateAlgorithm()
        {
            return client.GetClientCertificate().GetAlgorithm();
        }

        public virtual string ClientCertificateHash()
        {
            return client.GetClientCertificate().GetHash();
        }

        public virtual void ClientCertificateHash(string value)
        {
            try
            {
                client.GetClientCertificate().SetHash(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Key length in the certificate object, an int passed through unchanged.
        /// </summary>
        public virtual int ClientCertificateLength()
        {
            return client.GetClientCertificate().GetKeyLength();
        }

        public virtual void ClientCertificateLength(int value)
        {
            try
            {
                client.GetClientCertificate().SetKeyLength(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Read-only here.
        /// </summary>
        public virtual string ClientCertificateSecret()
        {
            return client.GetClientCertificate().GetSecret();
        }

        /// <summary>
        /// Each SetKey overload mirrors an AddKey overload but passes the new KeyMaterial to
        /// SetServerCertificate; the ServerCertificate members then read and change it.
        /// </summary>
        public virtual void SetKey()
        {
            try
            {
                client.SetServerCertificate(new KeyMaterial());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetKey(string encoded)
        {
            try
            {
                client.SetServerCertificate(new KeyMaterial(encoded));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Cloned so later edits to the caller's array do not reach the stored material.
        /// </summary>
        public virtual void SetKey(byte[] encoded)
        {
            try
            {
                client.SetServerCertificate(new KeyMaterial(encoded != null ? (byte[])encoded.Clone() : null));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetKey(int storeType, string store, string password, string subject)
        {
            try
            {
                client.SetServerCertificate(new KeyMaterial(storeType, store, password, subject));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetKey(int storeType, string store, string password, string subject, string extra)
        {
            try
            {
                client.SetServerCertificate(new KeyMaterial(storeType, store, password, subject, extra));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Same argument layout as the matching AddKey overload, with encoded bytes cloned.
        /// </summary>
        public virtual void SetKey(int storeType, string store, string password, byte[] encoded)
        {
            try
            {
                client.SetServerCertificate(new KeyMaterial(storeType, store, password, encoded != null ? (byte[])encoded.Clone() : null));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetKey(int storeType, byte[] store, string password, string subject)
        {
            try
            {
                client.SetServerCertificate(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetKey(int storeType, byte[] store, string password, string subject, string extra)
        {
            try
            {
                client.SetServerCertificate(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject, extra));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Both arrays are cloned independently before the server certificate is replaced.
        /// </summary>
        public virtual void SetKey(int storeType, byte[] store, string password, byte[] encoded)
        {
            try
            {
                client.SetServerCertificate(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, encoded != null ? (byte[])encoded.Clone() : null));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// True when the client has no server certificate object; the ServerCertificate members
        /// dereference it directly.
        /// </summary>
        public virtual bool ServerCertificateMissing()
        {
            try
            {
                return client.GetServerCertificate() == null;
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string ServerCertificateName()
        {
            return client.GetServerCertificate().GetName();
        }

        /// <summary>
        /// Array returned without copying in this method.
        /// </summary>
        public virtual byte[] ServerCertificateBytes()
        {
            return client.GetServerCertificate().GetBytes();
        }

        /// <summary>
        /// Cloned before storing, like every whole-array certificate setter.
        /// </summary>
        public virtual void ServerCertificateBytes(byte[] value)
        {
            try
            {
                client.GetServerCertificate().SetBytes(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Slice of value chosen by offset and length, built by ByteConverter.Slice.
        /// </summary>
        public virtual void ServerCertificateBytes(byte[] value, int offset, int length)
        {
            try
            {
                client.GetServerCertificate().SetBytes(ByteConverter.Slice(value, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void ServerCertificateBytes(string value)
        {
            try
            {
                client.GetServerCertificate().SetBytes(ByteConverter.FromString(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string ServerCertificatePassword()
        {
            return client.GetServerCertificate().GetPassword();
        }

        /// <summary>
        /// Key password of the server certificate has no setter in this class.
        /// </summary>
        public virtual string ServerCertificateKeyPassword()
        {
            return client.GetServerCertificate().GetKeyPassword();
        }

        public virtual void ServerCertificatePassword(string value)
        {
            try
            {
                client.GetServerCertificate().SetPassword(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string ServerCertificatePath()
        {
            return client.GetServerCertificate().GetPath();
        }

        public virtual string ServerCertificatePrivateKeyPath()
        {
            return client.GetServerCertificate().GetPrivateKeyPath();
        }

        public virtual string ServerCertificateFileName()
        {
            return client.GetServerCertificate().GetFileName();
        }

        public virtual string ServerCertificateDirectory()
        {
            return client.GetServerCertificate().GetDirectory();
        }

        public virtual string ServerCertificateDescription()
        {
            return client.GetServerCertificate().GetDescription();
        }

        public virtual bool ServerCertificateFlag()
        {
            return client.GetServerCertificate().GetFlag();
        }

        public virtual string ServerCertificateTag()
        {
            return client.GetServerCertificate().GetTag();
        }

        public virtual string ServerCertificateLabel()
        {
            return client.GetServerCertificate().GetLabel();
        }

        public virtual string ServerCertificateSubject()
        {
            return client.GetServerCertificate().GetSubject();
        }

        public virtual void ServerCertificateSubject(string value)
        {
            try
            {
                client.GetServerCertificate().SetSubject(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual int ServerCertificateFlags()
        {
            return client.GetServerCertificate().GetFlags();
        }

        public virtual string ServerCertificateAlias()
        {
            return client.GetServerCertificate().GetAlias();
        }

        public virtual string ServerCertificateExpiry()
        {
            return client.GetServerCertificate().GetExpiry();
        }

        /// <summary>
        /// Serial of the server certificate as bytes.
        /// </summary>
        public virtual byte[] ServerCertificateSerial()
        {
            return client.GetServerCertificate().GetSerial();
        }

        public virtual void ServerCertificateSerial(byte[] value)
        {
            try
            {
                client.GetServerCertificate().SetSerial(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void ServerCertificateSerial(byte[] value, int offset, int length)
        {
            try
            {
                client.GetServerCertificate().SetSerial(ByteConverter.Slice(value, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void ServerCertificateSerial(string value)
        {
            try
            {
                client.GetServerCertificate().SetSerial(ByteConverter.FromString(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string ServerCertificateIssuer()
        {
            return client.GetServerCertificate().GetIssuer();
        }

        public virtual void ServerCertificateIssuer(string value)
        {
            try
            {
                client.GetServerCertificate().SetIssuer(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Numeric store type of the server certificate.
        /// </summary>
        public virtual int ServerCertificateTypeId()
        {
            return client.GetServerCertificate().GetStoreType();
        }

        /// <summary>
        /// Translated through the shared table; for example 99 gives "AUTO".
        /// </summary>
        public virtual string ServerCertificateType()
        {
            try
            {
                return CertificateStoreTypeName(ServerCertificateTypeId());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetServerCertificateType(int value)
        {
            try
            {
                client.GetServerCertificate().SetStoreType(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Example: "bcfksblob" resolves to 22 and is stored as that number.
        /// </summary>
        public virtual void SetServerCertificateType(string value)
        {
            try
            {
                SetServerCertificateType(CertificateStoreTypeValue(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string ServerCertificateCommonName()
        {
            return client.GetServerCertificate().GetCommonName();
        }

        public virtual void ServerCertificateCommonName(string value)
        {
            try
            {
                client.GetServerCertificate().SetCommonName(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string ServerCertificateUsage()
        {
            return client.GetServerCertificate().GetUsage();
        }

        public virtual string ServerCertificateProvider()
        {
            return client.GetServerCertificate().GetProvider();
        }

        public virtual string ServerCertificateContainer()
        {
            return client.GetServerCertificate().GetContainer();
        }

        public virtual string ServerCertificateAlgorithm()
        {
            return client.GetServerCertificate().GetAlgorithm();
        }

        public virtual string ServerCertificateHash()
        {
            return client.GetServerCertificate().GetHash();
        }

        public virtual void ServerCertificateHash(string value)
        {
            try
            {
                client.GetServerCertificate().SetHash(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Key length of the server certificate.
        /// </summary>
        public virtual int ServerCertificateLength()
        {
            return client.GetServerCertificate().GetKeyLength();
        }

        public virtual void ServerCertificateLength(int value)
        {
            try
            {
                client.GetServerCertificate().SetKeyLength(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string ServerCertificateSecret()
        {
            return client.GetServerCertificate().GetSecret();
        }

        /// <summary>
        /// Numeric store location, 0 to 2 for the names known to StoreLocationName; the constructor
        /// sets 0.
        /// </summary>
        public virtual int StoreLocation()
        {
            return client.GetStoreLocation();
        }

        /// <summary>
        /// Example: 1 gives "PLATFORM", 3 throws ClientException.
        /// </summary>
        public virtual string StoreLocationName()
        {
            try
            {
                int value = StoreLocation();
                switch (value)
                {
                    case 0: return "AUTOMATIC";
                    case 1: return "PLATFORM";
                    case 2: return "INTERNAL";
                    default: throw new EdiException("The Enum value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetStoreLocation(int value)
        {
            try
            {
                client.SetStoreLocation(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Example: "internal" stores 2.
        /// </summary>
        public virtual void SetStoreLocation(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper())
                {
                    case "AUTOMATIC": SetStoreLocation(0); break;
                    case "PLATFORM": SetStoreLocation(1); break;
                    case "INTERNAL": SetStoreLocation(2); break;
                    default: throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// True when the client has no trusted certificate object; the TrustedCertificate members
        /// dereference it without a check.
        /// </summary>
        public virtual bool TrustedCertificateMissing()
        {
            try
            {
                return client.GetTrustedCertificate() == null;
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string TrustedCertificateName()
        {
            return client.GetTrustedCertificate().GetName();
        }

        /// <summary>
        /// Array returned as the trusted certificate object supplies it.
        /// </summary>
        public virtual byte[] TrustedCertificateBytes()
        {
            return client.GetTrustedCertificate().GetBytes();
        }

        /// <summary>
        /// Input cloned before storing.
        /// </summary>
        public virtual void TrustedCertificateBytes(byte[] value)
        {
            try
            {
                client.GetTrustedCertificate().SetBytes(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Bounds of the slice are handled by ByteConverter.Slice.
        /// </summary>
        public virtual void TrustedCertificateBytes(byte[] value, int offset, int length)
        {
            try
            {
                client.GetTrustedCertificate().SetBytes(ByteConverter.Slice(value, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void TrustedCertificateBytes(string value)
        {
            try
            {
                client.GetTrustedCertificate().SetBytes(ByteConverter.FromString(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string TrustedCertificatePassword()
        {
            return client.GetTrustedCertificate().GetPassword();
        }

        /// <summary>
        /// Key password of the trusted certificate is read-only here.
        /// </summary>
        public virtual string TrustedCertificateKeyPassword()
        {
            return client.GetTrustedCertificate().GetKeyPassword();
        }

        public virtual void TrustedCertificatePassword(string value)
        {
            try
            {
                client.GetTrustedCertificate().SetPassword(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string TrustedCertificatePath()
        {
            return client.GetTrustedCertificate().GetPath();
        }

        public virtual string TrustedCertificatePrivateKeyPath()
        {
            return client.GetTrustedCertificate().GetPrivateKeyPath();
        }

        public virtual string TrustedCertificateFileName()
        {
            return client.GetTrustedCertificate().GetFileName();
        }

        public virtual string TrustedCertificateDirectory()
        {
            return client.GetTrustedCertificate().GetDirectory();
        }

        public virtual string TrustedCertificateDescription()
        {
            return client.GetTrustedCertificate().GetDescription();
        }

        public virtual bool TrustedCertificateFlag()
        {
            return client.GetTrustedCertificate().GetFlag();
        }

        public virtual string TrustedCertificateTag()
        {
            return client.GetTrustedCertificate().GetTag();
        }

        public virtual string TrustedCertificateLabel()
        {
            return client.GetTrustedCertificate().GetLabel();
        }

        public virtual string TrustedCertificateSubject()
        {
            return client.GetTrustedCertificate().GetSubject();
        }

        public virtual void TrustedCertificateSubject(string value)
        {
            try
            {
                client.GetTrustedCertificate().SetSubject(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual int TrustedCertificateFlags()
        {
            return client.GetTrustedCertificate().GetFlags();
        }

        public virtual string TrustedCertificateAlias()
        {
            return client.GetTrustedCertificate().GetAlias();
        }

        public virtual string TrustedCertificateExpiry()
        {
            return client.GetTrustedCertificate().GetExpiry();
        }

        /// <summary>
        /// Serial of the trusted certificate as bytes.
        /// </summary>
        public virtual byte[] TrustedCertificateSerial()
        {
            return client.GetTrustedCertificate().GetSerial();
        }

        public virtual void TrustedCertificateSerial(byte[] value)
        {
            try
            {
                client.GetTrustedCertificate().SetSerial(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void TrustedCertificateSerial(byte[] value, int offset, int length)
        {
            try
            {
                client.GetTrustedCertificate().SetSerial(ByteConverter.Slice(value, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void TrustedCertificateSerial(string value)
        {
            try
            {
                client.GetTrustedCertificate().SetSerial(ByteConverter.FromString(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string TrustedCertificateIssuer()
        {
            return client.GetTrustedCertificate().GetIssuer();
        }

        public virtual void TrustedCertificateIssuer(string value)
        {
            try
            {
                client.GetTrustedCertificate().SetIssuer(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Numeric store type of the trusted certificate.
        /// </summary>
        public virtual int TrustedCertificateTypeId()
        {
            return client.GetTrustedCertificate().GetStoreType();
        }

        /// <summary>
        /// Named through the same table as the client and server certificates.
        /// </summary>
        public virtual string TrustedCertificateType()
        {
            try
            {
                return CertificateStoreTypeName(TrustedCertificateTypeId());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetTrustedCertificateType(int value)
        {
            try
            {
                client.GetTrustedCertificate().SetStoreType(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Example: "p7bblob" resolves to 12.
        /// </summary>
        public virtual void SetTrustedCertificateType(string value)
        {
            try
            {
                SetTrustedCertificateType(CertificateStoreTypeValue(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string TrustedCertificateCommonName()
        {
            return client.GetTrustedCertificate().GetCommonName();
        }

        public virtual void TrustedCertificateCommonName(string value)
        {
            try
            {
                client.GetTrustedCertificate().SetCommonName(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string TrustedCertificateUsage()
        {
            return client.GetTrustedCertificate().GetUsage();
        }

        public virtual string TrustedCertificateProvider()
        {
            return client.GetTrustedCertificate().GetProvider();
        }

        public virtual string TrustedCertificateContainer()
        {
            return client.GetTrustedCertificate().GetContainer();
        }

        public virtual string TrustedCertificateAlgorithm()
        {
            return client.GetTrustedCertificate().GetAlgorithm();
        }

        public virtual string TrustedCertificateHash()
        {
            return client.GetTrustedCertificate().GetHash();
        }

        public virtual void TrustedCertificateHash(string value)
        {
            try
            {
                client.GetTrustedCertificate().SetHash(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Key length of the trusted certificate.
        /// </summary>
        public virtual int TrustedCertificateLength()
        {
            return client.GetTrustedCertificate().GetKeyLength();
        }

        public virtual void TrustedCertificateLength(int value)
        {
            try
            {
                client.GetTrustedCertificate().SetKeyLength(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string TrustedCertificateSecret()
        {
            return client.GetTrustedCertificate().GetSecret();
        }

        /// <summary>
        /// Read-only here.
        /// </summary>
        public virtual string LocalPath()
        {
            return client.GetLocalPath();
        }

        /// <summary>
        /// Starts at 60, the value written in the constructor.
        /// </summary>
        public virtual int IdleTimeout()
        {
            return client.GetIdleTimeout();
        }

        public virtual void IdleTimeout(int value)
        {
            try
            {
                client.SetIdleTimeout(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Response bytes returned without copying in this method.
        /// </summary>
        public virtual byte[] ResponseBytes()
        {
            return client.GetResponseBytes();
        }

        /// <summary>
        /// A long, starting at 0 from the constructor.
        /// </summary>
        public virtual long ContentLength()
        {
            return client.GetContentLength();
        }

        public virtual void ContentLength(long value)
        {
            try
            {
                client.SetContentLength(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Response text as held by the client.
        /// </summary>
        public virtual string ResponseText()
        {
            return client.GetResponseText();
        }

        /// <summary>
        /// Returns the client's base URL, the same value ScriptBody writes, so ResponseStatus()
        /// gives back what ScriptBody(value) stored when the client keeps it unchanged.
        /// </summary>
        public virtual string ResponseStatus()
        {
            return client.GetBaseUrl();
        }

        /// <summary>
        /// Writes the client's base URL.
        /// </summary>
        public virtual void ScriptBody(string value)
        {
            try
            {
                client.SetBaseUrl(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Operation members from here on each make one client call and wrap its EdiException; this
        /// one passes name and value to AddEntry.
        /// </summary>
        public virtual void AddEntry(string name, string value)
        {
            try
            {
                client.AddEntry(name, value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes prefix and uri to the client's AddNamespace.
        /// </summary>
        public virtual void UpdateEntry(string prefix, string uri)
        {
            try
            {
                client.AddNamespace(prefix, uri);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the client's string for name, wrapped like a setter because it can fail.
        /// </summary>
        public virtual string GetEntry(string name)
        {
            try
            {
                return client.GetEntry(name);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Argument order is kept: source first, destination second, as CopyResource receives them.
        /// </summary>
        public virtual void InsertEntry(string source, string destination)
        {
            try
            {
                client.CopyResource(source, destination);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls DeleteResource on the given URL.
        /// </summary>
        public virtual void RemoveEntry(string url)
        {
            try
            {
                client.DeleteResource(url);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls the client's ClearEntries with no arguments.
        /// </summary>
        public virtual void ClearEntries()
        {
            try
            {
                client.ClearEntries();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls FindProperties on the URL; nothing is returned to the caller here.
        /// </summary>
        public virtual void DeleteEntry(string url)
        {
            try
            {
                client.FindProperties(url);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls ListPropertyNames on the URL.
        /// </summary>
        public virtual void DeleteItem(string url)
        {
            try
            {
                client.ListPropertyNames(url);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the client's property value for name.
        /// </summary>
        public virtual string GetItem(string name)
        {
            try
            {
                return client.GetPropertyValue(name);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls GetResource on the URL without returning anything.
        /// </summary>
        public virtual void DiscardItem(string url)
        {
            try
            {
                client.GetResource(url);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls the client's Flush.
        /// </summary>
        public virtual void Flush()
        {
            try
            {
                client.Flush();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls FindAllProperties on the URL.
        /// </summary>
        public virtual void DeleteFolder(string url)
        {
            try
            {
                client.FindAllProperties(url);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls LockResource on the URL; the lock owner, scope, timeout, token and type on the
        /// client are the values set through Charset, UserAgent, Timeout, Referer and Origin.
        /// </summary>
        public virtual void OpenFile(string url)
        {
            try
            {
                client.LockResource(url);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls CreateCollection on the URL.
        /// </summary>
        public virtual void CloseFile(string url)
        {
            try
            {
                client.CreateCollection(url);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls MoveResource with source then destination.
        /// </summary>
        public virtual void SetOption(string source, string destination)
        {
            try
            {
                client.MoveResource(source, destination);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls PatchProperties on the URL.
        /// </summary>
        public virtual void DeleteOption(string url)
        {
            try
            {
                client.PatchProperties(url);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// data is passed to PutResource as is; unlike the certificate setters this method does not
        /// clone it.
        /// </summary>
        public virtual void WriteBytes(string url, byte[] data)
        {
            try
            {
                client.PutResource(url, data);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls QueryResource on the URL.
        /// </summary>
        public virtual void LoadFile(string url)
        {
            try
            {
                client.QueryResource(url);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls the client's Reset; unlike Dispose it keeps the client, so the bridge remains
        /// usable.
        /// </summary>
        public virtual void Close()
        {
            try
            {
                client.Reset();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Casts the stream to NativeStream; any other stream type raises InvalidCastException,
        /// which is not caught, while null casts to null and is passed on.
        /// </summary>
        public virtual void UploadStream(Stream stream)
        {
            try
            {
                client.OnResourceAttached((NativeStream)stream);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls SetProperty with name and value.
        /// </summary>
        public virtual void ReplaceEntry(string name, string value)
        {
            try
            {
                client.SetProperty(name, value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Same cast rule as UploadStream before calling OnResourceDetached.
        /// </summary>
        public virtual void DownloadStream(Stream stream)
        {
            try
            {
                client.OnResourceDetached((NativeStream)stream);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls UnlockResource on the URL.
        /// </summary>
        public virtual void AddFolder(string url)
        {
            try
            {
                client.UnlockResource(url);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Each Notify method passes its arguments unchanged to the listener method of matching
        /// shape, and does nothing when no listener was given.
        /// </summary>
        public virtual void NotifyStatus(int code, string text)
        {
            // Checked on every call because listener may be null from the shorter constructors.
            if (this.listener != null)
            {
                this.listener.OnStatus(code, text);
            }
        }

        public virtual void NotifyProgress(string name, int code, string text)
        {
            if (this.listener != null)
            {
                this.listener.OnProgress(name, code, text);
            }
        }

        /// <summary>
        /// The six strings are passed in the same order they arrive.
        /// </summary>
        public virtual void NotifyCompleted(string first, string second, string third, string fourth, string fifth, string sixth)
        {
            if (this.listener != null)
            {
                this.listener.OnCompleted(first, second, third, fourth, fifth, sixth);
            }
        }

        public virtual void NotifyHeader(int code, string text)
        {
            if (this.listener != null)
            {
                this.listener.OnHeader(code, text);
            }
        }

        /// <summary>
        /// Only the code is forwarded.
        /// </summary>
        public virtual void NotifyClosed(int code)
        {
            if (this.listener != null)
            {
                this.listener.OnClosed(code);
            }
        }

        public virtual void NotifyError(int code, string text)
        {
            if (this.listener != null)
            {
                this.listener.OnError(code, text);
            }
        }

        public virtual void NotifyRedirect(string location, string text)
        {
            if (this.listener != null)
            {
                this.listener.OnRedirect(location, text);
            }
        }

        public virtual void NotifyAuthentication(int code, string name, string text)
        {
            if (this.listener != null)
            {
                this.listener.OnAuthentication(code, name, text);
            }
        }

        /// <summary>
        /// accept is passed by reference, so values the listener writes into the array are visible
        /// to the caller after this returns.
        /// </summary>
        public virtual void NotifyCertificate(string text, bool[] accept)
        {
            if (this.listener != null)
            {
                this.listener.OnCertificate(text, accept);
            }
        }

        public virtual void NotifyCookie(string name, string value)
        {
            if (this.listener != null)
            {
                this.listener.OnCookie(name, value);
            }
        }

        /// <summary>
        /// Five strings and a flag are forwarded in order.
        /// </summary>
        public virtual void NotifyRequest(string first, string second, string third, string fourth, string fifth, bool flag)
        {
            if (this.listener != null)
            {
                this.listener.OnRequest(first, second, third, fourth, fifth, flag);
            }
        }

        /// <summary>
        /// data is forwarded without copying, and accept carries listener writes back to the
        /// caller.
        /// </summary>
        public virtual void NotifyBody(byte[] data, string first, string second, string third, bool[] accept)
        {
            if (this.listener != null)
            {
                this.listener.OnBody(data, first, second, third, accept);
            }
        }

        public virtual void NotifyMessage(string text)
        {
            if (this.listener != null)
            {
                this.listener.OnMessage(text);
            }
        }

        public virtual void NotifyCode(int code)
        {
            if (this.listener != null)
            {
                this.listener.OnCode(code);
            }
        }

        public virtual void NotifyStream(string name, int code, string text)
        {
            if (this.listener != null)
            {
                this.listener.OnStream(name, code, text);
            }
        }

        /// <summary>
        /// direction, total, percent and data are forwarded unchanged; data is the same array the
        /// caller passed.
        /// </summary>
        public virtual void NotifyChunk(int direction, long total, int percent, byte[] data)
        {
            if (this.listener != null)
            {
                this.listener.OnChunk(direction, total, percent, data);
            }
        }
    }
}
