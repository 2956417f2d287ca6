/*
 * Wraps a single BoxFileClient behind a flat API of getters, setters and actions, and relays that
 * client's event callbacks to an optional BoxFileEventSink. Most members reach one object held by
 * the client and read or write one field on it. That object may be the one GetFirstName returns,
 * the firewall, the upload session, the HTTP proxy entry, one of the accepted, client or server
 * certificate slots, or an entry of an indexed collection. Setters and actions catch EdiException
 * and rethrow it wrapped in ClientException, while the plain getters have no try block. Integer
 * codes have string twins that translate through fixed switch tables in both directions. The
 * client is created once in the constructor, shared by every member, and released by Dispose.
 */
using System;
using Archiving;

namespace Archiving
{
    /// <summary>
    /// Passes itself to BoxFileClient as the first constructor argument and implements the callback
    /// interfaces, so the On* methods at the end of the class can forward notifications to the sink
    /// supplied at construction.
    /// </summary>
    class SessionClient : IBoxCallbacks, IBlobRequestTarget, ISecureClient, IDisposable
    {
        /// <summary>
        /// Chains to the one-argument constructor with a null sink, so every On* callback on this
        /// instance finds no sink and does nothing.
        /// </summary>
        public SessionClient() : this((BoxFileEventSink)null)
        { }

        /// <summary>
        /// Chains to the main constructor with a null owner, which that constructor replaces with
        /// this instance.
        /// </summary>
        public SessionClient(BoxFileEventSink eventSink) : this(eventSink, null)
        { }

        /// <summary>
        /// The one inner client used by all members. It stays null if its own constructor throws
        /// EdiException, and Dispose sets it back to null; every member except Dispose uses it
        /// without a null check.
        /// </summary>
        BoxFileClient client;
        /// <summary>
        /// Optional receiver of forwarded callbacks, set once in the constructor. Each On* method
        /// tests it for null, so a missing sink just drops the notification.
        /// </summary>
        BoxFileEventSink events;
        /// <summary>
        /// Stores the sink before the client exists. Then it creates the client with this instance
        /// as callback target, plus the owner, or this instance again when owner is null, and
        /// finally applies the defaults in a fixed order.
        /// </summary>
        public SessionClient(BoxFileEventSink eventSink, object owner){
            events = eventSink;
            // Any EdiException from creating the client or from one of the defaults is swallowed
            // by the empty catch below. A failure partway leaves the later defaults unapplied, and
            // a failure in the BoxFileClient constructor leaves client null.
            try{
                client = new BoxFileClient(this, owner == null ? this : owner);
                client.SetAccessToken("");
                // The defaults include cipher code 0, which GetCipherName reports as AES, and SSL
                // provider 0, which GetSslProvider reports as AUTOMATIC.
                client.SetCipherCode(0);
                client.SetLocalFile("");
                // Overwrite starts false, and the timeout starts at 60, the number
                // GetRequestTimeout returns until SetRequestTimeout changes it.
                client.SetOverwrite(false);
                client.SetSslProvider(0);
                client.SetTimeout(60);
            }catch(EdiException){
            }
        }

        /// <summary>
        /// Disposes the inner client once and clears the field, so a second Dispose finds null and
        /// returns without doing anything. The events field is left as it was.
        /// </summary>
        public void Dispose(){
            if( client != null ){
                client.Dispose();
                client = null;
            }
        }

        /// <summary>
        /// Returns true when the client's GetFirstName yields null. The getters from GetHost down
        /// to GetBytesReceived call members on that object directly, so this is the check to make
        /// before using them.
        /// </summary>
        public virtual bool HasNoSession() {
            try {
                return(client.GetFirstName() == null); 
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Reads the host from the object GetFirstName returns. Like the other plain getters, it
        /// has no try block, so an EdiException reaches the caller unwrapped instead of as
        /// ClientException.
        /// </summary>
        public virtual string GetHost() {
            String result = client.GetFirstName().GetHost();
            return result;
        }

        /// <summary>
        /// Reads the user name from the same GetFirstName object as GetHost; this group of
        /// accessors has no setters.
        /// </summary>
        public virtual string GetUser() {
            String result = client.GetFirstName().GetUser();
            return result;
        }

        /// <summary>
        /// Returns the password string held by the GetFirstName object as is. It is not masked or
        /// copied here.
        /// </summary>
        public virtual string GetPassword() {
            String result = client.GetFirstName().GetPassword();
            return result;
        }

        /// <summary>
        /// Returns the certificate text from the GetFirstName object; it is unrelated to the three
        /// certificate slots handled further down.
        /// </summary>
        public virtual string GetCertificate() {
            String result = client.GetFirstName().GetCertificate();
            return result;
        }

        /// <summary>
        /// Returns the key path string from the GetFirstName object with no transformation.
        /// </summary>
        public virtual string GetKeyPath() {
            String result = client.GetFirstName().GetKeyPath();
            return result;
        }

        /// <summary>
        /// Returns the fingerprint string as the GetFirstName object reports it.
        /// </summary>
        public virtual string GetFingerprint() {
            String result = client.GetFirstName().GetFingerprint();
            return result;
        }

        /// <summary>
        /// Returns the passphrase exactly as stored on the GetFirstName object.
        /// </summary>
        public virtual string GetPassphrase() {
            String result = client.GetFirstName().GetPassphrase();
            return result;
        }

        /// <summary>
        /// Returns the description string from the GetFirstName object.
        /// </summary>
        public virtual string GetDescription() {
            String result = client.GetFirstName().GetDescription();
            return result;
        }

        /// <summary>
        /// Returns the raw number that GetStatusName translates. Values outside 0 to 2 pass through
        /// here unchecked; only the name lookup rejects them.
        /// </summary>
        public virtual int GetStatusCode() {
            int result = client.GetFirstName().GetStatusCode();
            return result;
        }

        /// <summary>
        /// Maps the code through a fixed table: 0 USER, 1 COADMIN, 2 ADMIN. Any other value, for
        /// example 5, falls out of the switch and throws an EdiException that names '5', and the
        /// catch below turns it into a ClientException. An EdiException raised by GetStatusCode
        /// itself is wrapped the same way.
        /// </summary>
        public virtual string GetStatusName() {
            int code = 0;
            try {
                code = this.GetStatusCode();
                switch (code) {
                case 0:
                    return "USER";
                case 1:
                    return "COADMIN";
                case 2:
                    return "ADMIN";
                }
                // Reached only when no case returned, so this line turns an unlisted code into the
                // error path.
                throw new EdiException("The Enum value '" + (code) + "' is invalid.");
            }
            catch(EdiException ex){
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the raw activity number that GetActivityName translates, read from the
        /// GetFirstName object.
        /// </summary>
        public virtual int GetActivityState() {
            int result = client.GetFirstName().GetActivityState();
            return result;
        }

        /// <summary>
        /// Four names for codes 0 to 3: ACTIVE, INACTIVE, NO_DELETE_OR_EDIT and
        /// NO_DELETE_EDIT_OR_UPLOAD. A code of 4 or of -1 ends in a ClientException carrying the
        /// EdiException built below.
        /// </summary>
        public virtual string GetActivityName() {
            int code = 0;
            try {
                code = GetActivityState();
                switch (code) {
                case 0:
                    return "ACTIVE";
                case 1:
                    return "INACTIVE";
                case 2:
                    return "NO_DELETE_OR_EDIT";
                case 3:
                    return "NO_DELETE_EDIT_OR_UPLOAD";
                }
                throw new EdiException("The Enum value '" + (code) + "' is invalid.");
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the last-modified value as the string the GetFirstName object holds; no date
        /// parsing happens here.
        /// </summary>
        public virtual string GetLastModified() {
            String result = client.GetFirstName().GetLastModified();
            return result;
        }

        /// <summary>
        /// Returns the sent byte count as a long from the GetFirstName object.
        /// </summary>
        public virtual long GetBytesSent() {
            long result = client.GetFirstName().GetBytesSent();
            return result;
        }

        /// <summary>
        /// Counterpart of GetBytesSent for received bytes, also a long read straight through.
        /// </summary>
        public virtual long GetBytesReceived() {
            long result = client.GetFirstName().GetBytesReceived();
            return result;
        }

        /// <summary>
        /// Returns what the client's GetAccessToken reports. This is the same field the constructor
        /// initialises and SetWorkingDirectory writes through SetAccessToken.
        /// </summary>
        public virtual string GetWorkingDirectory() {
            String result = client.GetAccessToken();
            return result;
        }

        /// <summary>
        /// Writes the value through the client's SetAccessToken, the field GetWorkingDirectory
        /// reads back.
        /// </summary>
        public virtual void SetWorkingDirectory(string value) {
            try {
                client.SetAccessToken(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Casts the client to ChannelCore to read its state. If the client is not a ChannelCore,
        /// the cast throws InvalidCastException, which is not wrapped.
        /// </summary>
        public virtual int GetChannelState() {
            int result = ((ChannelCore) client).GetState();
            return result;
        }

        /// <summary>
        /// Returns the client's download type number, which GetContentName translates and both
        /// SetContentKind overloads write.
        /// </summary>
        public virtual int GetContentKind() {
            int result = client.GetDownloadType();
            return result;
        }

        /// <summary>
        /// Two valid codes: 0 FILE_CONTENT and 1 FILE_THUMBNAIL. Any other number, such as 2, is
        /// reported as a ClientException.
        /// </summary>
        public virtual string GetContentName() {
            int code = 0;
            try {
                code = this.GetContentKind();
                switch (code) {
                case 0:
                    return "FILE_CONTENT";
                case 1:
                    return "FILE_THUMBNAIL";
                }
                throw new EdiException("The Enum value '" + (code) + "' is invalid.");
            }
            catch(EdiException ex){
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Stores the number as given. No range check is done here, so only GetContentName later
        /// treats codes other than 0 and 1 as errors.
        /// </summary>
        public virtual void SetContentKind(int value) {
            try {
                client.SetDownloadType(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// The name is upper-cased before matching, so any letter case works: 'file_thumbnail'
        /// becomes FILE_THUMBNAIL and stores 1. A null or unknown name throws EdiException here,
        /// and the catch rewraps it as ClientException; the int overload wraps its own failures.
        /// </summary>
        public virtual void SetContentKind(string value) {
            try {
                if (value == null) {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper()) {
                case "FILE_CONTENT":
                    SetContentKind(0);
                    break;
                case "FILE_THUMBNAIL":
                    SetContentKind(1);
                    break;
                default:
                    throw new EdiException("The Enum string value '" + (value) + "' is invalid.");
                }
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the client's cipher number. The constructor sets it to 0, and GetCipherName
        /// reads it.
        /// </summary>
        public virtual int GetCipherCode() {
            int result = client.GetCipherCode();
            return result;
        }

        /// <summary>
        /// Thirteen names for codes 0 to 12, from AES at 0 to XSALSA_20 at 12. For example, 8 gives
        /// TRIPLE_DES, while 13 or -1 becomes a ClientException.
        /// </summary>
        public virtual string GetCipherName() {
            int code = 0;
            try {
                code = this.GetCipherCode();
                switch (code) {
                case 0:
                    return "AES";
                case 1:
                    return "BLOWFISH";
                case 2:
                    return "CAST";
                case 3:
                    return "DES";
                case 4:
                    return "IDEA";
                case 5:
                    return "RC2";
                case 6:
                    return "RC4";
                case 7:
                    return "TEA";
                case 8:
                    return "TRIPLE_DES";
                case 9:
                    return "TWOFISH";
                case 10:
                    return "RIJNDAEL";
                case 11:
                    return "CHA_CHA";
                case 12:
                    return "XSALSA_20";
                }
                throw new EdiException("The Enum value '" + (code) + "' is invalid.");
            }
            catch(EdiException ex){
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Writes the cipher number through the client's SetCipherCode without checking it against
        /// the table in GetCipherName.
        /// </summary>
        public virtual void SetCipher(int value) {
            try {
                client.SetCipherCode(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Inverse of GetCipherName: each name maps to the same number it is reported under, so
        /// 'rijndael' upper-cases to RIJNDAEL and stores 10. Names outside the thirteen listed
        /// throw and are wrapped.
        /// </summary>
        public virtual void SetCipher(string value) {
            try {
                if (value == null) {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper()) {
                case "AES":
                    SetCipher(0);
                    break;
                case "BLOWFISH":
                    SetCipher(1);
                    break;
                case "CAST":
                    SetCipher(2);
                    break;
                case "DES":
                    SetCipher(3);
                    break;
                case "IDEA":
                    SetCipher(4);
                    break;
                case "RC2":
                    SetCipher(5);
                    break;
                case "RC4":
                    SetCipher(6);
                    break;
                case "TEA":
                    SetCipher(7);
                    break;
                case "TRIPLE_DES":
                    SetCipher(8);
                    break;
                case "TWOFISH":
                    SetCipher(9);
                    break;
                case "RIJNDAEL":
                    SetCipher(10);
                    break;
                case "CHA_CHA":
                    SetCipher(11);
                    break;
                case "XSALSA_20":
                    SetCipher(12);
                    break;
                default:
                    throw new EdiException("The Enum string value '" + (value) + "' is invalid.");
                }
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the client's cipher password string unchanged.
        /// </summary>
        public virtual string GetCipherPassword() {
            String result = client.GetCipherPassword();
            return result;
        }

        /// <summary>
        /// Passes the password to the client's SetCipherPassword; an EdiException from it comes
        /// back as ClientException.
        /// </summary>
        public virtual void SetCipherPassword(string value) {
            try {
                client.SetCipherPassword(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Hands a newly built ResetRequest to the client's Disconnect on every call; no request
        /// object is reused between calls.
        /// </summary>
        public virtual void Disconnect() {
            try {
                client.Disconnect(new ResetRequest());
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns true when GetFirewall yields null. The members from IsCompressed through
        /// SetProxyPassword all call straight into that object, so they need it to be present.
        /// </summary>
        public virtual bool HasNoProxy() {
            try {
                return(client.GetFirewall() == null); 
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Reads GetAutoDetect on the firewall object; SetCompressed writes the same flag.
        /// </summary>
        public virtual bool IsCompressed() {
            bool result = client.GetFirewall().GetAutoDetect();
            return result;
        }

        /// <summary>
        /// Sets the firewall object's auto-detect flag, the value IsCompressed reads.
        /// </summary>
        public virtual void SetCompressed(bool value) {
            try {
                client.GetFirewall().SetAutoDetect(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the firewall object's GetFirewallType number, which GetProxyCode translates. The
        /// client's own timeout is read by GetRequestTimeout instead.
        /// </summary>
        public virtual int GetTimeout() {
            int result = client.GetFirewall().GetFirewallType();
            return result;
        }

        /// <summary>
        /// The table has a gap: 0 NONE, 1 TUNNEL, 2 SOCKS4, 3 SOCKS5, then 10 SOCKS4A. Codes 4 to 9
        /// are not listed, so a value of 7 throws an EdiException naming '7' and leaves as
        /// ClientException.
        /// </summary>
        public virtual string GetProxyCode() {
            int code = 0;
            try {
                code = GetTimeout();
                switch (code) {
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
                }
                throw new EdiException("The Enum value '" + (code) + "' is invalid.");
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Writes the firewall type number as given; no range check is made here.
        /// </summary>
        public virtual void SetProxyType(int value) {
            try {
                client.GetFirewall().SetFirewallType(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// 'socks4a' upper-cases to SOCKS4A and stores 10, matching the jump in GetProxyCode's
        /// table; any unlisted name is rejected before anything is written.
        /// </summary>
        public virtual void SetProxyType(string value) {
            try {
                if (value == null) {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper()) {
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
                    throw new EdiException("The Enum string value '" + (value) + "' is invalid.");
                }
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Reads the host from the firewall object; it needs HasNoProxy to be false, like its
        /// siblings.
        /// </summary>
        public virtual string GetProxyHost() {
            String result = client.GetFirewall().GetHost();
            return result;
        }

        /// <summary>
        /// Writes the firewall host; failures of type EdiException surface as ClientException.
        /// </summary>
        public virtual void SetProxyHost(string value) {
            try {
                client.GetFirewall().SetHost(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the firewall object's user name.
        /// </summary>
        public virtual string GetProxyUser() {
            String result = client.GetFirewall().GetUser();
            return result;
        }

        /// <summary>
        /// Sets the firewall user; the firewall object itself must already exist.
        /// </summary>
        public virtual void SetProxyUser(string value) {
            try {
                client.GetFirewall().SetUser(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the firewall port as an int exactly as stored.
        /// </summary>
        public virtual int GetProxyPort() {
            int result = client.GetFirewall().GetPort();
            return result;
        }

        /// <summary>
        /// Writes the port number without any range check in this class.
        /// </summary>
        public virtual void SetProxyPort(int value) {
            try {
                client.GetFirewall().SetPort(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the firewall password string held by the firewall object.
        /// </summary>
        public virtual string GetProxyPassword() {
            String result = client.GetFirewall().GetPassword();
            return result;
        }

        /// <summary>
        /// Writes the firewall password through the firewall object.
        /// </summary>
        public virtual void SetProxyPassword(string value) {
            try {
                client.GetFirewall().SetPassword(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reports the client's IsConnected value directly, without a try block.
        /// </summary>
        public virtual bool IsConnected() {
            bool result = client.IsConnected();
            return result;
        }

        /// <summary>
        /// Returns the client's local file setting, which the constructor initialises.
        /// </summary>
        public virtual string GetLocalFile() {
            String result = client.GetLocalFile();
            return result;
        }

        /// <summary>
        /// Passes the path to the client's SetLocalFile; this class does not check whether the file
        /// exists.
        /// </summary>
        public virtual void SetLocalFile(string value) {
            try {
                client.SetLocalFile(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the client's local host setting.
        /// </summary>
        public virtual string GetLocalHost() {
            String result = client.GetLocalHost();
            return result;
        }

        /// <summary>
        /// Writes the local host through the client.
        /// </summary>
        public virtual void SetLocalHost(string value) {
            try {
                client.SetLocalHost(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Takes the entry at index from the collection GetCurrentName returns and casts it to
        /// MetadataOperation. The index must address an existing entry, and neither a bad index nor
        /// a failed cast is turned into ClientException.
        /// </summary>
        public virtual string GetMetadataKey(int index) {
            string value= ((MetadataOperation) client.GetCurrentName()[index]).GetKey();
            return value;
        }

        /// <summary>
        /// Sets the key on the indexed metadata entry. Only EdiException is caught, so an
        /// out-of-range index or a wrong entry type escapes with its own exception.
        /// </summary>
        public virtual void SetMetadataKey(int index, string value) {
            try {
                ((MetadataOperation) client.GetCurrentName()[index]).SetKey(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads the operation string of the indexed metadata entry.
        /// </summary>
        public virtual string GetMetadataOperation(int index) {
            string value= ((MetadataOperation) client.GetCurrentName()[index]).GetOperation();
            return value;
        }

        /// <summary>
        /// Writes the operation string on the metadata entry at index.
        /// </summary>
        public virtual void SetMetadataOperation(int index, string value) {
            try {
                ((MetadataOperation) client.GetCurrentName()[index]).SetOperation(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the numeric operation code of the indexed entry; the two operation accessors
        /// above and this pair are separate setters on the entry.
        /// </summary>
        public virtual int GetMetadataOpCode(int index) {
            int value= ((MetadataOperation) client.GetCurrentName()[index]).GetOpCode();
            return value;
        }

        /// <summary>
        /// Writes the numeric operation code at index with no range check here.
        /// </summary>
        public virtual void SetMetadataOpCode(int index, int value) {
            try {
                ((MetadataOperation) client.GetCurrentName()[index]).SetOpCode(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the path field of the indexed metadata entry.
        /// </summary>
        public virtual string GetMetadataPath(int index) {
            string value= ((MetadataOperation) client.GetCurrentName()[index]).GetPath();
            return value;
        }

        /// <summary>
        /// Sets the path on the metadata entry at index.
        /// </summary>
        public virtual void SetMetadataPath(int index, string value) {
            try {
                ((MetadataOperation) client.GetCurrentName()[index]).SetPath(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads the scope string of the entry at index.
        /// </summary>
        public virtual string GetMetadataScope(int index) {
            string value= ((MetadataOperation) client.GetCurrentName()[index]).GetScope();
            return value;
        }

        /// <summary>
        /// Writes the scope of the indexed metadata entry.
        /// </summary>
        public virtual void SetMetadataScope(int index, string value) {
            try {
                ((MetadataOperation) client.GetCurrentName()[index]).SetScope(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads the template string of the entry at index.
        /// </summary>
        public virtual string GetMetadataTemplate(int index) {
            string value= ((MetadataOperation) client.GetCurrentName()[index]).GetTemplate();
            return value;
        }

        /// <summary>
        /// Writes the template of the indexed metadata entry.
        /// </summary>
        public virtual void SetMetadataTemplate(int index, string value) {
            try {
                ((MetadataOperation) client.GetCurrentName()[index]).SetTemplate(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the value string of the metadata entry at index.
        /// </summary>
        public virtual string GetMetadataValue(int index) {
            string value= ((MetadataOperation) client.GetCurrentName()[index]).GetValue();
            return value;
        }

        /// <summary>
        /// Writes the value string on the indexed entry.
        /// </summary>
        public virtual void SetMetadataValue(int index, string value) {
            try {
                ((MetadataOperation) client.GetCurrentName()[index]).SetValue(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the value type number of the entry at index, an int with no translation table in
        /// this class.
        /// </summary>
        public virtual int GetMetadataValueType(int index) {
            int value= ((MetadataOperation) client.GetCurrentName()[index]).GetValueType();
            return value;
        }

        /// <summary>
        /// Writes the value type number on the indexed metadata entry.
        /// </summary>
        public virtual void SetMetadataValueType(int index, int value) {
            try {
                ((MetadataOperation) client.GetCurrentName()[index]).SetValueType(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns true when GetUploadSession yields null. Every OAuth member below calls through
        /// that object, so this is their precondition.
        /// </summary>
        public virtual bool HasNoOAuth() {
            try {
                return(client.GetUploadSession() == null); 
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the access token held by the upload session object. This is a different value
        /// from the one GetWorkingDirectory reads from the client.
        /// </summary>
        public virtual string GetOAuthAccessToken() {
            String result = client.GetUploadSession().GetAccessToken();
            return result;
        }

        /// <summary>
        /// Stores the access token on the upload session object.
        /// </summary>
        public virtual void SetOAuthAccessToken(string value) {
            try {
                client.GetUploadSession().SetAccessToken(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the authorization code field of the upload session.
        /// </summary>
        public virtual string GetOAuthAuthorizationCode() {
            String result = client.GetUploadSession().GetAuthorizationCode();
            return result;
        }

        /// <summary>
        /// Writes the authorization code on the upload session.
        /// </summary>
        public virtual void SetOAuthAuthorizationCode(string value) {
            try {
                client.GetUploadSession().SetAuthorizationCode(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the scope string of the upload session.
        /// </summary>
        public virtual string GetOAuthScope() {
            String result = client.GetUploadSession().GetScope();
            return result;
        }

        /// <summary>
        /// Writes the scope string on the upload session.
        /// </summary>
        public virtual void SetOAuthScope(string value) {
            try {
                client.GetUploadSession().SetScope(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the client id stored on the upload session.
        /// </summary>
        public virtual string GetOAuthClientId() {
            String result = client.GetUploadSession().GetClientId();
            return result;
        }

        /// <summary>
        /// Writes the client id on the upload session.
        /// </summary>
        public virtual void SetOAuthClientId(string value) {
            try {
                client.GetUploadSession().SetClientId(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the profile number that GetOAuthClientProfile translates.
        /// </summary>
        public virtual int GetOAuthClientProfileCode() {
            int result = client.GetUploadSession().GetClientProfile();
            return result;
        }

        /// <summary>
        /// Only two codes are named: 0 APPLICATION and 1 WEB. A stored 2 is reported as a
        /// ClientException.
        /// </summary>
        public virtual string GetOAuthClientProfile() {
            int code = 0;
            try {
                code = GetOAuthClientProfileCode();
                switch (code) {
                case 0:
                    return "APPLICATION";
                case 1:
                    return "WEB";
                }
                throw new EdiException("The Enum value '" + (code) + "' is invalid.");
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Writes the profile number on the upload session without checking it.
        /// </summary>
        public virtual void SetOAuthClientProfile(int value) {
            try {
                client.GetUploadSession().SetClientProfile(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// 'web' upper-cases to WEB and stores 1; null or any other name is rejected before the
        /// session is touched.
        /// </summary>
        public virtual void SetOAuthClientProfile(string value) {
            try {
                if (value == null) {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper()) {
                case "APPLICATION":
                    SetOAuthClientProfile(0);
                    break;
                case "WEB":
                    SetOAuthClientProfile(1);
                    break;
                default:
                    throw new EdiException("The Enum string value '" + (value) + "' is invalid.");
                }
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the client secret as stored on the upload session; it is not masked here.
        /// </summary>
        public virtual string GetOAuthClientSecret() {
            String result = client.GetUploadSession().GetClientSecret();
            return result;
        }

        /// <summary>
        /// Writes the client secret on the upload session.
        /// </summary>
        public virtual void SetOAuthClientSecret(string value) {
            try {
                client.GetUploadSession().SetClientSecret(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the grant type number that GetOAuthGrantType translates.
        /// </summary>
        public virtual int GetOAuthGrantTypeCode() {
            int result = client.GetUploadSession().GetGrantType();
            return result;
        }

        /// <summary>
        /// Four named codes: 0 AUTHORIZATION_CODE, 1 IMPLICIT, 2 PASSWORD and 3 CLIENT_CREDENTIALS.
        /// A code of 4 ends in a ClientException.
        /// </summary>
        public virtual string GetOAuthGrantType() {
            int code = 0;
            try {
                code = GetOAuthGrantTypeCode();
                switch (code) {
                case 0:
                    return "AUTHORIZATION_CODE";
                case 1:
                    return "IMPLICIT";
                case 2:
                    return "PASSWORD";
                case 3:
                    return "CLIENT_CREDENTIALS";
                }
                throw new EdiException("The Enum value '" + (code) + "' is invalid.");
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Writes the grant type number as given.
        /// </summary>
        public virtual void SetOAuthGrantType(int value) {
            try {
                client.GetUploadSession().SetGrantType(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// 'client_credentials' upper-cases and stores 3. Each name maps to the number
        /// GetOAuthGrantType reports it under.
        /// </summary>
        public virtual void SetOAuthGrantType(string value) {
            try {
                if (value == null) {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper()) {
                case "AUTHORIZATION_CODE":
                    SetOAuthGrantType(0);
                    break;
                case "IMPLICIT":
                    SetOAuthGrantType(1);
                    break;
                case "PASSWORD":
                    SetOAuthGrantType(2);
                    break;
                case "CLIENT_CREDENTIALS":
                    SetOAuthGrantType(3);
                    break;
                default:
                    throw new EdiException("The Enum string value '" + (value) + "' is invalid.");
                }
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the refresh token held by the upload session.
        /// </summary>
        public virtual string GetOAuthRefreshToken() {
            String result = client.GetUploadSession().GetRefreshToken();
            return result;
        }

        /// <summary>
        /// Writes the refresh token on the upload session.
        /// </summary>
        public virtual void SetOAuthRefreshToken(string value) {
            try {
                client.GetUploadSession().SetRefreshToken(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the return URL string of the upload session.
        /// </summary>
        public virtual string GetOAuthReturnUrl() {
            String result = client.GetUploadSession().GetReturnUrl();
            return result;
        }

        /// <summary>
        /// Writes the return URL on the upload session.
        /// </summary>
        public virtual void SetOAuthReturnUrl(string value) {
            try {
                client.GetUploadSession().SetReturnUrl(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the server authorization URL of the upload session.
        /// </summary>
        public virtual string GetOAuthServerAuthUrl() {
            String result = client.GetUploadSession().GetServerAuthUrl();
            return result;
        }

        /// <summary>
        /// Writes the server authorization URL.
        /// </summary>
        public virtual void SetOAuthServerAuthUrl(string value) {
            try {
                client.GetUploadSession().SetServerAuthUrl(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the server token URL of the upload session.
        /// </summary>
        public virtual string GetOAuthServerTokenUrl() {
            String result = client.GetUploadSession().GetServerTokenUrl();
            return result;
        }

        /// <summary>
        /// Writes the server token URL on the upload session.
        /// </summary>
        public virtual void SetOAuthServerTokenUrl(string value) {
            try {
                client.GetUploadSession().SetServerTokenUrl(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Read-only here: this class offers no setter for the web auth URL, which comes from the
        /// upload session object.
        /// </summary>
        public virtual string GetOAuthWebAuthUrl() {
            String result = client.GetUploadSession().GetWebAuthUrl();
            return result;
        }

        /// <summary>
        /// Returns the client's extra header text as one string.
        /// </summary>
        public virtual string GetOtherHeaders() {
            String result = client.GetOtherHeaders();
            return result;
        }

        /// <summary>
        /// Replaces the client's extra header text with the given string.
        /// </summary>
        public virtual void SetOtherHeaders(string value) {
            try {
                client.SetOtherHeaders(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the overwrite flag, which the constructor sets to false.
        /// </summary>
        public virtual bool GetOverwrite() {
            bool result = client.GetOverwrite();
            return result;
        }

        /// <summary>
        /// Writes the overwrite flag through the client.
        /// </summary>
        public virtual void SetOverwrite(bool value) {
            try {
                client.SetOverwrite(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Takes the entry at index from GetAttachments, casts it to AttachmentItem and returns its
        /// name. The index must be in range for that collection.
        /// </summary>
        public virtual string GetAttachmentName(int index) {
            string value= ((AttachmentItem) client.GetAttachments()[index]).GetName();
            return value;
        }

        /// <summary>
        /// Sets the name of the attachment entry at index; only EdiException is wrapped.
        /// </summary>
        public virtual void SetAttachmentName(int index, string value) {
            try {
                ((AttachmentItem) client.GetAttachments()[index]).SetName(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the value string of the indexed attachment entry.
        /// </summary>
        public virtual string GetAttachmentValue(int index) {
            string value= ((AttachmentItem) client.GetAttachments()[index]).GetValue();
            return value;
        }

        /// <summary>
        /// Writes the value of the attachment entry at index.
        /// </summary>
        public virtual void SetAttachmentValue(int index, string value) {
            try {
                ((AttachmentItem) client.GetAttachments()[index]).SetValue(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Installs an AuthorizationEntry built by its parameterless constructor as the HTTP proxy,
        /// replacing whatever entry the client held.
        /// </summary>
        public virtual void ResetHttpProxy() {
            try {
                client.SetHttpProxy(new AuthorizationEntry());
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Builds a proxy entry from server and port only and hands it to the client.
        /// </summary>
        public virtual void SetHttpProxy(string server, int port) {
            try {
                client.SetHttpProxy(new AuthorizationEntry(server, port));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Same as the two-argument form, but the entry also carries a user and password.
        /// </summary>
        public virtual void SetHttpProxy(string server, int port, string user, string password) {
            try {
                client.SetHttpProxy(new AuthorizationEntry(server, port, user, password));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns true when GetHttpProxy yields null. The HTTP proxy getters and setters below
        /// call into that entry directly.
        /// </summary>
        public virtual bool HasNoHttpProxy() {
            try {
                return(client.GetHttpProxy() == null); 
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the auth scheme number that GetHttpProxyAuthScheme translates.
        /// </summary>
        public virtual int GetHttpProxyAuthCode() {
            int result = client.GetHttpProxy().GetAuthScheme();
            return result;
        }

        /// <summary>
        /// Codes 0 to 5 map to BASIC, DIGEST, PROPRIETARY, NONE, NTLM and NEGOTIATE. NONE is code
        /// 3, not 0, and a code of 6 becomes a ClientException.
        /// </summary>
        public virtual string GetHttpProxyAuthScheme() {
            int code = 0;
            try {
                code = GetHttpProxyAuthCode();
                switch (code) {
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
                }
                throw new EdiException("The Enum value '" + (code) + "' is invalid.");
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Writes the auth scheme number on the HTTP proxy entry unchecked.
        /// </summary>
        public virtual void SetHttpProxyAuthScheme(int value) {
            try {
                client.GetHttpProxy().SetAuthScheme(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// 'ntlm' upper-cases and stores 4, and 'none' stores 3. Unknown or null names throw before
        /// the proxy entry is changed.
        /// </summary>
        public virtual void SetHttpProxyAuthScheme(string value) {
            try {
                if (value == null) {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper()) {
                case "BASIC":
                    SetHttpProxyAuthScheme(0);
                    break;
                case "DIGEST":
                    SetHttpProxyAuthScheme(1);
                    break;
                case "PROPRIETARY":
                    SetHttpProxyAuthScheme(2);
                    break;
                case "NONE":
                    SetHttpProxyAuthScheme(3);
                    break;
                case "NTLM":
                    SetHttpProxyAuthScheme(4);
                    break;
                case "NEGOTIATE":
                    SetHttpProxyAuthScheme(5);
                    break;
                default:
                    throw new EdiException("The Enum string value '" + (value) + "' is invalid.");
                }
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Reads the auto-detect flag of the HTTP proxy entry. This is separate from the firewall
        /// flag that IsCompressed reads.
        /// </summary>
        public virtual bool GetHttpProxyAutoDetect() {
            bool result = client.GetHttpProxy().GetAutoDetect();
            return result;
        }

        /// <summary>
        /// Writes the HTTP proxy entry's auto-detect flag.
        /// </summary>
        public virtual void SetHttpProxyAutoDetect(bool value) {
            try {
                client.GetHttpProxy().SetAutoDetect(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the password held by the HTTP proxy entry.
        /// </summary>
        public virtual string GetHttpProxyPassword() {
            String result = client.GetHttpProxy().GetPassword();
            return result;
        }

        /// <summary>
        /// Writes the password on the HTTP proxy entry.
        /// </summary>
        public virtual void SetHttpProxyPassword(string value) {
            try {
                client.GetHttpProxy().SetPassword(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the HTTP proxy port number.
        /// </summary>
        public virtual int GetHttpProxyPort() {
            int result = client.GetHttpProxy().GetPort();
            return result;
        }

        /// <summary>
        /// Writes the HTTP proxy port with no range check here.
        /// </summary>
        public virtual void SetHttpProxyPort(int value) {
            try {
                client.GetHttpProxy().SetPort(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the server name of the HTTP proxy entry.
        /// </summary>
        public virtual string GetHttpProxyServer() {
            String result = client.GetHttpProxy().GetServer();
            return result;
        }

        /// <summary>
        /// Writes the server name of the HTTP proxy entry.
        /// </summary>
        public virtual void SetHttpProxyServer(string value) {
            try {
                client.GetHttpProxy().SetServer(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the SSL mode number that GetHttpProxySsl translates.
        /// </summary>
        public virtual int GetHttpProxySslCode() {
            int result = client.GetHttpProxy().GetSsl();
            return result;
        }

        /// <summary>
        /// 0 AUTOMATIC, 1 ALWAYS, 2 NEVER, 3 TUNNEL. TUNNEL is 3 here but 1 in the firewall table
        /// of GetProxyCode, so the same name stands for different numbers per property.
        /// </summary>
        public virtual string GetHttpProxySsl() {
            int code = 0;
            try {
                code = GetHttpProxySslCode();
                switch (code) {
                case 0:
                    return "AUTOMATIC";
                case 1:
                    return "ALWAYS";
                case 2:
                    return "NEVER";
                case 3:
                    return "TUNNEL";
                }
                throw new EdiException("The Enum value '" + (code) + "' is invalid.");
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Writes the HTTP proxy SSL number as given.
        /// </summary>
        public virtual void SetHttpProxySsl(int value) {
            try {
                client.GetHttpProxy().SetSsl(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// 'always' upper-cases and stores 1; any name other than the four listed is rejected.
        /// </summary>
        public virtual void SetHttpProxySsl(string value) {
            try {
                if (value == null) {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper()) {
                case "AUTOMATIC":
                    SetHttpProxySsl(0);
                    break;
                case "ALWAYS":
                    SetHttpProxySsl(1);
                    break;
                case "NEVER":
                    SetHttpProxySsl(2);
                    break;
                case "TUNNEL":
                    SetHttpProxySsl(3);
                    break;
                default:
                    throw new EdiException("The Enum string value '" + (value) + "' is invalid.");
                }
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the user name of the HTTP proxy entry.
        /// </summary>
        public virtual string GetHttpProxyUser() {
            String result = client.GetHttpProxy().GetUser();
            return result;
        }

        /// <summary>
        /// Writes the user name on the HTTP proxy entry.
        /// </summary>
        public virtual void SetHttpProxyUser(string value) {
            try {
                client.GetHttpProxy().SetUser(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Takes the entry at index from GetQueryParameters, casts it to HeaderEntry and returns
        /// its name.
        /// </summary>
        public virtual string GetQueryParamName(int index) {
            string value= ((HeaderEntry) client.GetQueryParameters()[index]).GetName();
            return value;
        }

        /// <summary>
        /// Renames the query parameter at index; an invalid index or entry type is not wrapped.
        /// </summary>
        public virtual void SetQueryParamName(int index, string value) {
            try {
                ((HeaderEntry) client.GetQueryParameters()[index]).SetName(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the value of the query parameter at index.
        /// </summary>
        public virtual string GetQueryParamValue(int index) {
            string value= ((HeaderEntry) client.GetQueryParameters()[index]).GetValue();
            return value;
        }

        /// <summary>
        /// Writes the value of the query parameter at index.
        /// </summary>
        public virtual void SetQueryParamValue(int index, string value) {
            try {
                ((HeaderEntry) client.GetQueryParameters()[index]).SetValue(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the array the client gives back; no copy is made in this method.
        /// </summary>
        public virtual byte[] GetBody() {
            byte[] result = client.GetBody();
            return result;
        }

        /// <summary>
        /// Passes the caller's array to the client directly, without the Clone used by the
        /// certificate setters further down.
        /// </summary>
        public virtual void SetBody(byte[] data) {
            try {
                client.SetBody(data);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Hands the array, offset and length to ByteConverter.CopyRange and stores its result. Any
        /// range checking happens in that helper, and exceptions other than EdiException are not
        /// wrapped.
        /// </summary>
        public virtual void SetBody(byte[] data, int offset, int length) {
            try {
                client.SetBody(ByteConverter.CopyRange(data, offset, length));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Encodes the text with TextCodec2 using whatever code page the client's GetCodePage
        /// returns at the time of the call, then stores the bytes as the body.
        /// </summary>
        public virtual void SetBody(string data) {
            try {
                client.SetBody(TextCodec2.GetBytes(data, client.GetCodePage()));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the string produced by the client's ConfigureSecondaryWriter.
        /// </summary>
        public virtual string GetResourceMarker() {
            String result = client.ConfigureSecondaryWriter();
            return result;
        }

        /// <summary>
        /// Writes the value through the client's SetPageMarker.
        /// </summary>
        public virtual void SetResourceMarker(string value) {
            try {
                client.SetPageMarker(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Takes the entry at index from GetCurrentText and casts it to BoxResource; this cast
        /// pattern is shared by every resource accessor below.
        /// </summary>
        public virtual string GetResourceCreatedTime(int index) {
            string value= ((BoxResource) client.GetCurrentText()[index]).GetCreatedTime();
            return value;
        }

        /// <summary>
        /// Returns the deleted time string of the resource at index; there is no setter for it.
        /// </summary>
        public virtual string GetResourceDeletedTime(int index) {
            string value= ((BoxResource) client.GetCurrentText()[index]).GetDeletedTime();
            return value;
        }

        /// <summary>
        /// Returns the description of the resource at index.
        /// </summary>
        public virtual string GetResourceDescription(int index) {
            string value= ((BoxResource) client.GetCurrentText()[index]).GetDescription();
            return value;
        }

        /// <summary>
        /// Sets the description of the resource entry at index, one of the few resource fields with
        /// a setter.
        /// </summary>
        public virtual void SetResourceDescription(int index, string value) {
            try {
                ((BoxResource) client.GetCurrentText()[index]).SetDescription(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the ETag string of the indexed resource; it is read-only here.
        /// </summary>
        public virtual string GetResourceETag(int index) {
            string value= ((BoxResource) client.GetCurrentText()[index]).GetETag();
            return value;
        }

        /// <summary>
        /// Returns the id of the resource at index.
        /// </summary>
        public virtual string GetResourceId(int index) {
            string value= ((BoxResource) client.GetCurrentText()[index]).GetId();
            return value;
        }

        /// <summary>
        /// Returns the lock expiration string of the indexed resource.
        /// </summary>
        public virtual string GetResourceLockExpiration(int index) {
            string value= ((BoxResource) client.GetCurrentText()[index]).GetLockExpiration();
            return value;
        }

        /// <summary>
        /// Writes the lock expiration string on the resource at index.
        /// </summary>
        public virtual void SetResourceLockExpiration(int index, string value) {
            try {
                ((BoxResource) client.GetCurrentText()[index]).SetLockExpiration(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the lock id of the indexed resource; it has no setter here.
        /// </summary>
        public virtual string GetResourceLockId(int index) {
            string value= ((BoxResource) client.GetCurrentText()[index]).GetLockId();
            return value;
        }

        /// <summary>
        /// Returns the modified time string of the resource at index.
        /// </summary>
        public virtual string GetResourceModifiedTime(int index) {
            string value= ((BoxResource) client.GetCurrentText()[index]).GetModifiedTime();
            return value;
        }

        /// <summary>
        /// Returns the name of the resource at index.
        /// </summary>
        public virtual string GetResourceName(int index) {
            string value= ((BoxResource) client.GetCurrentText()[index]).GetName();
            return value;
        }

        /// <summary>
        /// Writes a new name on the indexed resource entry.
        /// </summary>
        public virtual void SetResourceName(int index, string value) {
            try {
                ((BoxResource) client.GetCurrentText()[index]).SetName(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the owner id of the resource at index.
        /// </summary>
        public virtual string GetResourceOwnerId(int index) {
            string value= ((BoxResource) client.GetCurrentText()[index]).GetOwnerId();
            return value;
        }

        /// <summary>
        /// Returns the parent id of the indexed resource.
        /// </summary>
        public virtual string GetResourceParentId(int index) {
            string value= ((BoxResource) client.GetCurrentText()[index]).GetParentId();
            return value;
        }

        /// <summary>
        /// Writes the parent id on the resource entry at index.
        /// </summary>
        public virtual void SetResourceParentId(int index, string value) {
            try {
                ((BoxResource) client.GetCurrentText()[index]).SetParentId(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the path string of the resource at index.
        /// </summary>
        public virtual string GetResourcePath(int index) {
            string value= ((BoxResource) client.GetCurrentText()[index]).GetPath();
            return value;
        }

        /// <summary>
        /// Returns the permissions number of the indexed resource; this class has no name table for
        /// it.
        /// </summary>
        public virtual int GetResourcePermissions(int index) {
            int value= ((BoxResource) client.GetCurrentText()[index]).GetPermissions();
            return value;
        }

        /// <summary>
        /// Returns the shared flag of the resource at index.
        /// </summary>
        public virtual bool IsResourceShared(int index) {
            bool value= ((BoxResource) client.GetCurrentText()[index]).IsShared();
            return value;
        }

        /// <summary>
        /// Returns the size of the indexed resource as a long.
        /// </summary>
        public virtual long GetResourceSize(int index) {
            long value= ((BoxResource) client.GetCurrentText()[index]).GetSize();
            return value;
        }

        /// <summary>
        /// Returns the shared link access number, which has no name table in this class.
        /// </summary>
        public virtual int GetResourceSharedLinkAccess(int index) {
            int value= ((BoxResource) client.GetCurrentText()[index]).GetSharedLinkAccess();
            return value;
        }

        /// <summary>
        /// Writes the shared link access number on the resource at index.
        /// </summary>
        public virtual void SetResourceSharedLinkAccess(int index, int value) {
            try {
                ((BoxResource) client.GetCurrentText()[index]).SetSharedLinkAccess(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the shared link password of the indexed resource.
        /// </summary>
        public virtual string GetResourceSharedLinkPassword(int index) {
            string value= ((BoxResource) client.GetCurrentText()[index]).GetSharedLinkPassword();
            return value;
        }

        /// <summary>
        /// Writes the shared link password on the resource at index.
        /// </summary>
        public virtual void SetResourceSharedLinkPassword(int index, string value) {
            try {
                ((BoxResource) client.GetCurrentText()[index]).SetSharedLinkPassword(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the can-download flag of the indexed resource's shared link.
        /// </summary>
        public virtual bool GetResourceSharedLinkCanDownload(int index) {
            bool value= ((BoxResource) client.GetCurrentText()[index]).GetSharedLinkCanDownload();
            return value;
        }

        /// <summary>
        /// Returns the shared link URL of the resource at index.
        /// </summary>
        public virtual string GetResourceSharedLinkUrl(int index) {
            string value= ((BoxResource) client.GetCurrentText()[index]).GetSharedLinkUrl();
            return value;
        }

        /// <summary>
        /// Returns the resource type number of the entry at index.
        /// </summary>
        public virtual int GetResourceType(int index) {
            int value= ((BoxResource) client.GetCurrentText()[index]).GetResourceType();
            return value;
        }

        /// <summary>
        /// Returns the version id of the resource at index.
        /// </summary>
        public virtual string GetResourceVersionId(int index) {
            string value= ((BoxResource) client.GetCurrentText()[index]).GetVersionId();
            return value;
        }

        /// <summary>
        /// Returns the client's resume URL string.
        /// </summary>
        public virtual string GetResumeUrl() {
            String result = client.GetResumeUrl();
            return result;
        }

        /// <summary>
        /// Passes the value to the client's MatchesPath, the only client call this setter makes.
        /// </summary>
        public virtual void SetResumeUrl(string value) {
            try {
                client.MatchesPath(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the client's search offset, kept as a string.
        /// </summary>
        public virtual string GetSearchOffset() {
            String result = client.GetSearchOffset();
            return result;
        }

        /// <summary>
        /// Writes the search offset string through the client.
        /// </summary>
        public virtual void SetSearchOffset(string value) {
            try {
                client.SetSearchOffset(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Installs a KeyMaterial built by its parameterless constructor as the accepted
        /// certificate, giving the SetAcceptedCert* field setters an object to act on.
        /// </summary>
        public virtual void CreateEmptyBuffer() {
            try {
                client.SetAcceptedCertificate(new KeyMaterial());
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Builds the accepted certificate from one encoded string and installs it.
        /// </summary>
        public virtual void SetAcceptedCertificate(string encoded) {
            try {
                client.SetAcceptedCertificate(new KeyMaterial(encoded));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Clones the caller's array before handing it to KeyMaterial, so later edits to that array
        /// do not reach the installed certificate. A null array is passed on as null instead of
        /// failing on Clone.
        /// </summary>
        public virtual void SetAcceptedCertificate(byte[] encoded) {
            try {
                client.SetAcceptedCertificate(new KeyMaterial(encoded == null ? null : (byte[]) encoded.Clone()));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// storeType uses the numbers that GetAcceptedCertStoreType names, for example 2 for
        /// PFXFILE or 99 for AUTO; store and subject are passed as strings.
        /// </summary>
        public virtual void SetAcceptedCertificate(int storeType, string store, string storePassword, string subject) {
            try {
                client.SetAcceptedCertificate(new KeyMaterial(storeType, store, storePassword, subject));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Same as the four-argument string-store form, with an extra configuration string passed
        /// to KeyMaterial.
        /// </summary>
        public virtual void SetAcceptedCertificate(int storeType, string store, string storePassword, string subject, string configuration) {
            try {
                client.SetAcceptedCertificate(new KeyMaterial(storeType, store, storePassword, subject, configuration));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// The store is a string, and the encoded bytes are cloned, or stay null, before the
        /// KeyMaterial is built.
        /// </summary>
        public virtual void SetAcceptedCertificate(int storeType, string store, string storePassword, byte[] encoded) {
            try {
                client.SetAcceptedCertificate(new KeyMaterial(storeType, store, storePassword, encoded == null ? null : (byte[]) encoded.Clone()));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// The store is given as bytes and is cloned, or kept null, so the installed certificate
        /// does not share the caller's array.
        /// </summary>
        public virtual void SetAcceptedCertificate(int storeType, byte[] store, string storePassword, string subject) {
            try {
                client.SetAcceptedCertificate(new KeyMaterial(storeType, store == null ? null : (byte[]) store.Clone(), storePassword, subject));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Byte store form with a configuration string; the store array is cloned first.
        /// </summary>
        public virtual void SetAcceptedCertificate(int storeType, byte[] store, string storePassword, string subject, string configuration) {
            try {
                client.SetAcceptedCertificate(new KeyMaterial(storeType, store == null ? null : (byte[]) store.Clone(), storePassword, subject, configuration));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Both arrays are cloned one by one, and each stays null when given null.
        /// </summary>
        public virtual void SetAcceptedCertificate(int storeType, byte[] store, string storePassword, byte[] encoded) {
            try {
                client.SetAcceptedCertificate(new KeyMaterial(storeType, store == null ? null : (byte[]) store.Clone(), storePassword, encoded == null ? null : (byte[]) encoded.Clone()));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns true when the client holds no accepted certificate. Every GetAcceptedCert* and
        /// SetAcceptedCert* member below calls into it directly.
        /// </summary>
        public virtual bool HasNoAcceptedCertificate() {
            try {
                return(client.GetAcceptedCertificate() == null); 
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the effective date string of the accepted certificate.
        /// </summary>
        public virtual string GetAcceptedCertEffectiveDate() {
            String result = client.GetAcceptedCertificate().GetEffectiveDate();
            return result;
        }

        /// <summary>
        /// Returns the encoded bytes as the certificate object hands them over; no copy is made
        /// here.
        /// </summary>
        public virtual byte[] GetAcceptedCertEncoded() {
            byte[] result = client.GetAcceptedCertificate().GetEncoded();
            return result;
        }

        /// <summary>
        /// Clones the bytes before storing them, and passes null on unchanged.
        /// </summary>
        public virtual void SetAcceptedCertEncoded(byte[] data) {
            try {
                client.GetAcceptedCertificate().SetEncoded(data == null ? null : (byte[]) data.Clone());
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Stores the result of ByteConverter.CopyRange over the given slice as the encoded
        /// certificate.
        /// </summary>
        public virtual void SetAcceptedCertEncoded(byte[] data, int offset, int length) {
            try {
                client.GetAcceptedCertificate().SetEncoded(ByteConverter.CopyRange(data, offset, length));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Converts the string to bytes with ByteConverter.ParseBytes before storing it as the
        /// encoded certificate.
        /// </summary>
        public virtual void SetAcceptedCertEncoded(string data) {
            try {
                client.GetAcceptedCertificate().SetEncoded(ByteConverter.ParseBytes(data));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the expiration date string of the accepted certificate.
        /// </summary>
        public virtual string GetAcceptedCertExpirationDate() {
            String result = client.GetAcceptedCertificate().GetExpirationDate();
            return result;
        }

        /// <summary>
        /// Returns the extended key usage text of the accepted certificate.
        /// </summary>
        public virtual string GetAcceptedCertExtendedKeyUsage() {
            String result = client.GetAcceptedCertificate().GetExtendedKeyUsage();
            return result;
        }

        /// <summary>
        /// Writes the extended key usage text on the accepted certificate.
        /// </summary>
        public virtual void SetAcceptedCertExtendedKeyUsage(string value) {
            try {
                client.GetAcceptedCertificate().SetExtendedKeyUsage(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the fingerprint string of the accepted certificate.
        /// </summary>
        public virtual string GetAcceptedCertFingerprint() {
            String result = client.GetAcceptedCertificate().GetFingerprint();
            return result;
        }

        /// <summary>
        /// Returns the SHA-1 fingerprint string that the accepted certificate reports.
        /// </summary>
        public virtual string GetAcceptedCertFingerprintSha1() {
            String result = client.GetAcceptedCertificate().GetFingerprintSha1();
            return result;
        }

        /// <summary>
        /// Returns the SHA-256 fingerprint string of the accepted certificate.
        /// </summary>
        public virtual string GetAcceptedCertFingerprintSha256() {
            String result = client.GetAcceptedCertificate().GetFingerprintSha256();
            return result;
        }

        /// <summary>
        /// Returns the issuer string of the accepted certificate.
        /// </summary>
        public virtual string GetAcceptedCertIssuer() {
            String result = client.GetAcceptedCertificate().GetIssuer();
            return result;
        }

        /// <summary>
        /// Returns the private key string exactly as the certificate object provides it.
        /// </summary>
        public virtual string GetAcceptedCertPrivateKey() {
            String result = client.GetAcceptedCertificate().GetPrivateKey();
            return result;
        }

        /// <summary>
        /// Reports whether the accepted certificate says a private key is available.
        /// </summary>
        public virtual bool IsAcceptedCertPrivateKeyAvailable() {
            bool result = client.GetAcceptedCertificate().IsPrivateKeyAvailable();
            return result;
        }

        /// <summary>
        /// Returns the private key container name of the accepted certificate.
        /// </summary>
        public virtual string GetAcceptedCertPrivateKeyContainer() {
            String result = client.GetAcceptedCertificate().GetPrivateKeyContainer();
            return result;
        }

        /// <summary>
        /// Returns the public key string of the accepted certificate.
        /// </summary>
        public virtual string GetAcceptedCertPublicKey() {
            String result = client.GetAcceptedCertificate().GetPublicKey();
            return result;
        }

        /// <summary>
        /// Returns the public key algorithm name of the accepted certificate.
        /// </summary>
        public virtual string GetAcceptedCertPublicKeyAlgorithm() {
            String result = client.GetAcceptedCertificate().GetPublicKeyAlgorithm();
            return result;
        }

        /// <summary>
        /// Writes the public key algorithm name on the accepted certificate.
        /// </summary>
        public virtual void SetAcceptedCertPublicKeyAlgorithm(string value) {
            try {
                client.GetAcceptedCertificate().SetPublicKeyAlgorithm(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the public key length number of the accepted certificate.
        /// </summary>
        public virtual int GetAcceptedCertPublicKeyLength() {
            int result = client.GetAcceptedCertificate().GetPublicKeyLength();
            return result;
        }

        /// <summary>
        /// Returns the serial number string of the accepted certificate.
        /// </summary>
        public virtual string GetAcceptedCertSerialNumber() {
            String result = client.GetAcceptedCertificate().GetSerialNumber();
            return result;
        }

        /// <summary>
        /// Returns the signature algorithm name of the accepted certificate.
        /// </summary>
        public virtual string GetAcceptedCertSignatureAlgorithm() {
            String result = client.GetAcceptedCertificate().GetSignatureAlgorithm();
            return result;
        }

        /// <summary>
        /// Returns the store bytes without copying them here.
        /// </summary>
        public virtual byte[] GetAcceptedCertStore() {
            byte[] result = client.GetAcceptedCertificate().GetStore();
            return result;
        }

        /// <summary>
        /// Clones the store bytes before storing them, and passes null through.
        /// </summary>
        public virtual void SetAcceptedCertStore(byte[] data) {
            try {
                client.GetAcceptedCertificate().SetStore(data == null ? null : (byte[]) data.Clone());
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Stores the slice that ByteConverter.CopyRange returns as the certificate store.
        /// </summary>
        public virtual void SetAcceptedCertStore(byte[] data, int offset, int length) {
            try {
                client.GetAcceptedCertificate().SetStore(ByteConverter.CopyRange(data, offset, length));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Parses the string with ByteConverter.ParseBytes and stores the resulting bytes as the
        /// store.
        /// </summary>
        public virtual void SetAcceptedCertStore(string data) {
            try {
                client.GetAcceptedCertificate().SetStore(ByteConverter.ParseBytes(data));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the store password as held by the accepted certificate.
        /// </summary>
        public virtual string GetAcceptedCertStorePassword() {
            String result = client.GetAcceptedCertificate().GetStorePassword();
            return result;
        }

        /// <summary>
        /// Writes the store password on the accepted certificate.
        /// </summary>
        public virtual void SetAcceptedCertStorePassword(string value) {
            try {
                client.GetAcceptedCertificate().SetStorePassword(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the store type number that GetAcceptedCertStoreType translates.
        /// </summary>
        public virtual int GetAcceptedCertStoreTypeCode() {
            int result = client.GetAcceptedCertificate().GetStoreType();
            return result;
        }

        /// <summary>
        /// Codes 0 to 23 are contiguous, from USER to PKCS11, and then AUTO sits at 99. Any code
        /// from 24 to 98, for example 50, is unlisted and ends in a ClientException.
        /// </summary>
        public virtual string GetAcceptedCertStoreType() {
            int code = 0;
            try {
                code = this.GetAcceptedCertStoreTypeCode();
                switch (code) {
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
                }
                throw new EdiException("The Enum value '" + (code) + "' is invalid.");
            }
            catch(EdiException ex){
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Writes the store type number unchecked; only the name lookup enforces the table.
        /// </summary>
        public virtual void SetAcceptedCertStoreType(int value) {
            try {
                client.GetAcceptedCertificate().SetStoreType(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// 'pkcs11' upper-cases and stores 23, and 'auto' stores 99. Null or an unlisted name is
        /// rejected before the certificate changes.
        /// </summary>
        public virtual void SetAcceptedCertStoreType(string value) {
            try {
                if (value == null) {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper()) {
                case "USER":
                    SetAcceptedCertStoreType(0);
                    break;
                case "MACHINE":
                    SetAcceptedCertStoreType(1);
                    break;
                case "PFXFILE":
                    SetAcceptedCertStoreType(2);
                    break;
                case "PFXBLOB":
                    SetAcceptedCertStoreType(3);
                    break;
                case "JKSFILE":
                    SetAcceptedCertStoreType(4);
                    break;
                case "JKSBLOB":
                    SetAcceptedCertStoreType(5);
                    break;
                case "PEMKEY_FILE":
                    SetAcceptedCertStoreType(6);
                    break;
                case "PEMKEY_BLOB":
                    SetAcceptedCertStoreType(7);
                    break;
                case "PUBLIC_KEY_FILE":
                    SetAcceptedCertStoreType(8);
                    break;
                case "PUBLIC_KEY_BLOB":
                    SetAcceptedCertStoreType(9);
                    break;
                case "SSHPUBLIC_KEY_BLOB":
                    SetAcceptedCertStoreType(10);
                    break;
                case "P7BFILE":
                    SetAcceptedCertStoreType(11);
                    break;
                case "P7BBLOB":
                    SetAcceptedCertStoreType(12);
                    break;
                case "SSHPUBLIC_KEY_FILE":
                    SetAcceptedCertStoreType(13);
                    break;
                case "PPKFILE":
                    SetAcceptedCertStoreType(14);
                    break;
                case "PPKBLOB":
                    SetAcceptedCertStoreType(15);
                    break;
                case "XMLFILE":
                    SetAcceptedCertStoreType(16);
                    break;
                case "XMLBLOB":
                    SetAcceptedCertStoreType(17);
                    break;
                case "JWKFILE":
                    SetAcceptedCertStoreType(18);
                    break;
                case "JWKBLOB":
                    SetAcceptedCertStoreType(19);
                    break;
                case "SECURITY_KEY":
                    SetAcceptedCertStoreType(20);
                    break;
                case "BCFKSFILE":
                    SetAcceptedCertStoreType(21);
                    break;
                case "BCFKSBLOB":
                    SetAcceptedCertStoreType(22);
                    break;
                case "PKCS11":
                    SetAcceptedCertStoreType(23);
                    break;
                case "AUTO":
                    SetAcceptedCertStoreType(99);
                    break;
                default:
                    throw new EdiException("The Enum string value '" + (value) + "' is invalid.");
                }
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the subject string of the accepted certificate.
        /// </summary>
        public virtual string GetAcceptedCertSubject() {
            String result = client.GetAcceptedCertificate().GetSubject();
            return result;
        }

        /// <summary>
        /// Writes the subject string on the accepted certificate.
        /// </summary>
        public virtual void SetAcceptedCertSubject(string value) {
            try {
                client.GetAcceptedCertificate().SetSubject(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the subject alternative names of the accepted certificate as one string.
        /// </summary>
        public virtual string GetAcceptedCertSubjectAltNames() {
            String result = client.GetAcceptedCertificate().GetSubjectAltNames();
            return result;
        }

        /// <summary>
        /// Returns the MD5 thumbprint string of the accepted certificate.
        /// </summary>
        public virtual string GetAcceptedCertThumbprintMd5() {
            String result = client.GetAcceptedCertificate().GetThumbprintMd5();
            return result;
        }

        /// <summary>
        /// Returns the SHA-1 thumbprint string of the accepted certificate.
        /// </summary>
        public virtual string GetAcceptedCertThumbprintSha1() {
            String result = client.GetAcceptedCertificate().GetThumbprintSha1();
            return result;
        }

        /// <summary>
        /// Returns the SHA-256 thumbprint string of the accepted certificate.
        /// </summary>
        public virtual string GetAcceptedCertThumbprintSha256() {
            String result = client.GetAcceptedCertificate().GetThumbprintSha256();
            return result;
        }

        /// <summary>
        /// Returns the usage text of the accepted certificate, which is separate from the numeric
        /// flags below.
        /// </summary>
        public virtual string GetAcceptedCertUsage() {
            String result = client.GetAcceptedCertificate().GetUsage();
            return result;
        }

        /// <summary>
        /// Writes the usage text on the accepted certificate.
        /// </summary>
        public virtual void SetAcceptedCertUsage(string value) {
            try {
                client.GetAcceptedCertificate().SetUsage(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the usage flags of the accepted certificate as a raw int.
        /// </summary>
        public virtual int GetAcceptedCertUsageFlags() {
            int result = client.GetAcceptedCertificate().GetUsageFlags();
            return result;
        }

        /// <summary>
        /// Writes the usage flags number on the accepted certificate.
        /// </summary>
        public virtual void SetAcceptedCertUsageFlags(int value) {
            try {
                client.GetAcceptedCertificate().SetUsageFlags(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the version number string of the accepted certificate.
        /// </summary>
        public virtual string GetAcceptedCertVersionNumber() {
            String result = client.GetAcceptedCertificate().GetVersionNumber();
            return result;
        }

        /// <summary>
        /// Installs a KeyMaterial built by its parameterless constructor as the client certificate,
        /// so the SetClientCert* field setters have an object to act on.
        /// </summary>
        public virtual void CreateEmptyPayload() {
            try {
                client.SetClientCertificate(new KeyMaterial());
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Builds the client certificate from one encoded string and installs it.
        /// </summary>
        public virtual void SetClientCertificate(string encoded) {
            try {
                client.SetClientCertificate(new KeyMaterial(encoded));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Clones the caller's bytes, or keeps null, before building the client certificate.
        /// </summary>
        public virtual void SetClientCertificate(byte[] encoded) {
            try {
                client.SetClientCertificate(new KeyMaterial(encoded == null ? null : (byte[]) encoded.Clone()));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// The store type number follows the GetClientCertStoreType table, for example 3 for
        /// PFXBLOB; store and subject are strings.
        /// </summary>
        public virtual void SetClientCertificate(int storeType, string store, string storePassword, string subject) {
            try {
                client.SetClientCertificate(new KeyMaterial(storeType, store, storePassword, subject));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Adds a configuration string to the string-store form of the client certificate.
        /// </summary>
        public virtual void SetClientCertificate(int storeType, string store, string storePassword, string subject, string configuration) {
            try {
                client.SetClientCertificate(new KeyMaterial(storeType, store, storePassword, subject, configuration));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// String store with encoded bytes; the bytes are cloned first.
        /// </summary>
        public virtual void SetClientCertificate(int storeType, string store, string storePassword, byte[] encoded) {
            try {
                client.SetClientCertificate(new KeyMaterial(storeType, store, storePassword, encoded == null ? null : (byte[]) encoded.Clone()));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Byte store is cloned, or kept null, before the client certificate is built.
        /// </summary>
        public virtual void SetClientCertificate(int storeType, byte[] store, string storePassword, string subject) {
            try {
                client.SetClientCertificate(new KeyMaterial(storeType, store == null ? null : (byte[]) store.Clone(), storePassword, subject));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Byte store plus a configuration string; the store array is copied by Clone.
        /// </summary>
        public virtual void SetClientCertificate(int storeType, byte[] store, string storePassword, string subject, string configuration) {
            try {
                client.SetClientCertificate(new KeyMaterial(storeType, store == null ? null : (byte[]) store.Clone(), storePassword, subject, configuration));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Clones both the store and the encoded arrays, each one only when it is not null.
        /// </summary>
        public virtual void SetClientCertificate(int storeType, byte[] store, string storePassword, byte[] encoded) {
            try {
                client.SetClientCertificate(new KeyMaterial(storeType, store == null ? null : (byte[]) store.Clone(), storePassword, encoded == null ? null : (byte[]) encoded.Clone()));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns true when no client certificate is set; all client certificate accessors below
        /// need one.
        /// </summary>
        public virtual bool HasNoClientCertificate() {
            try {
                return(client.GetClientCertificate() == null); 
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the effective date string of the client certificate.
        /// </summary>
        public virtual string GetClientCertEffectiveDate() {
            String result = client.GetClientCertificate().GetEffectiveDate();
            return result;
        }

        /// <summary>
        /// Returns the encoded bytes of the client certificate without a copy here.
        /// </summary>
        public virtual byte[] GetClientCertEncoded() {
            byte[] result = client.GetClientCertificate().GetEncoded();
            return result;
        }

        /// <summary>
        /// Stores a clone of the given bytes, or null, as the client certificate's encoding.
        /// </summary>
        public virtual void SetClientCertEncoded(byte[] data) {
            try {
                client.GetClientCertificate().SetEncoded(data == null ? null : (byte[]) data.Clone());
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Stores the slice that ByteConverter.CopyRange returns as the encoded client certificate.
        /// </summary>
        public virtual void SetClientCertEncoded(byte[] data, int offset, int length) {
            try {
                client.GetClientCertificate().SetEncoded(ByteConverter.CopyRange(data, offset, length));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Stores the bytes that ByteConverter.ParseBytes gets from the string.
        /// </summary>
        public virtual void SetClientCertEncoded(string data) {
            try {
                client.GetClientCertificate().SetEncoded(ByteConverter.ParseBytes(data));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the expiration date string of the client certificate.
        /// </summary>
        public virtual string GetClientCertExpirationDate() {
            String result = client.GetClientCertificate().GetExpirationDate();
            return result;
        }

        /// <summary>
        /// Returns the extended key usage text of the client certificate.
        /// </summary>
        public virtual string GetClientCertExtendedKeyUsage() {
            String result = client.GetClientCertificate().GetExtendedKeyUsage();
            return result;
        }

        /// <summary>
        /// Writes the extended key usage text on the client certificate.
        /// </summary>
        public virtual void SetClientCertExtendedKeyUsage(string value) {
            try {
                client.GetClientCertificate().SetExtendedKeyUsage(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the fingerprint string of the client certificate.
        /// </summary>
        public virtual string GetClientCertFingerprint() {
            String result = client.GetClientCertificate().GetFingerprint();
            return result;
        }

        /// <summary>
        /// Returns the SHA-1 fingerprint string of the client certificate.
        /// </summary>
        public virtual string GetClientCertFingerprintSha1() {
            String result = client.GetClientCertificate().GetFingerprintSha1();
            return result;
        }

        /// <summary>
        /// Returns the SHA-256 fingerprint string of the client certificate.
        /// </summary>
        public virtual string GetClientCertFingerprintSha256() {
            String result = client.GetClientCertificate().GetFingerprintSha256();
            return result;
        }

        /// <summary>
        /// Returns the issuer string of the client certificate.
        /// </summary>
        public virtual string GetClientCertIssuer() {
            String result = client.GetClientCertificate().GetIssuer();
            return result;
        }

        /// <summary>
        /// Returns the private key string exactly as the client certificate provides it.
        /// </summary>
        public virtual string GetClientCertPrivateKey() {
            String result = client.GetClientCertificate().GetPrivateKey();
            return result;
        }

        /// <summary>
        /// Reports whether the client certificate says a private key is available.
        /// </summary>
        public virtual bool IsClientCertPrivateKeyAvailable() {
            bool result = client.GetClientCertificate().IsPrivateKeyAvailable();
            return result;
        }

        /// <summary>
        /// Returns the private key container name of the client certificate.
        /// </summary>
        public virtual string GetClientCertPrivateKeyContainer() {
            String result = client.GetClientCertificate().GetPrivateKeyContainer();
            return result;
        }

        /// <summary>
        /// Returns the public key string of the client certificate.
        /// </summary>
        public virtual string GetClientCertPublicKey() {
            String result = client.GetClientCertificate().GetPublicKey();
            return result;
        }

        /// <summary>
        /// Returns the public key algorithm name of the client certificate.
        /// </summary>
        public virtual string GetClientCertPublicKeyAlgorithm() {
            String result = client.GetClientCertificate().GetPublicKeyAlgorithm();
            return result;
        }

        /// <summary>
        /// Writes the public key algorithm name on the client certificate.
        /// </summary>
        public virtual void SetClientCertPublicKeyAlgorithm(string value) {
            try {
                client.GetClientCertificate().SetPublicKeyAlgorithm(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the public key length of the client certificate.
        /// </summary>
        public virtual int GetClientCertPublicKeyLength() {
            int result = client.GetClientCertificate().GetPublicKeyLength();
            return result;
        }

        /// <summary>
        /// Returns the serial number string of the client certificate.
        /// </summary>
        public virtual string GetClientCertSerialNumber() {
            String result = client.GetClientCertificate().GetSerialNumber();
            return result;
        }

        /// <summary>
        /// Returns the signature algorithm name of the client certificate.
        /// </summary>
        public virtual string GetClientCertSignatureAlgorithm() {
            String result = client.GetClientCertificate().GetSignatureAlgorithm();
            return result;
        }

        /// <summary>
        /// Returns the store bytes of the client certificate without copying them here.
        /// </summary>
        public virtual byte[] GetClientCertStore() {
            byte[] result = client.GetClientCertificate().GetStore();
            return result;
        }

        /// <summary>
        /// Stores a clone of the store bytes, or null, on the client certificate.
        /// </summary>
        public virtual void SetClientCertStore(byte[] data) {
            try {
                client.GetClientCertificate().SetStore(data == null ? null : (byte[]) data.Clone());
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Stores the slice that ByteConverter.CopyRange returns as the client certificate store.
        /// </summary>
        public virtual void SetClientCertStore(byte[] data, int offset, int length) {
            try {
                client.GetClientCertificate().SetStore(ByteConverter.CopyRange(data, offset, length));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Stores the bytes parsed from the string as the client certificate store.
        /// </summary>
        public virtual void SetClientCertStore(string data) {
            try {
                client.GetClientCertificate().SetStore(ByteConverter.ParseBytes(data));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the store password of the client certificate.
        /// </summary>
        public virtual string GetClientCertStorePassword() {
            String result = client.GetClientCertificate().GetStorePassword();
            return result;
        }

        /// <summary>
        /// Writes the store password on the client certificate.
        /// </summary>
        public virtual void SetClientCertStorePassword(string value) {
            try {
                client.GetClientCertificate().SetStorePassword(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the store type number of the client certificate.
        /// </summary>
        public virtual int GetClientCertStoreTypeCode() {
            int result = client.GetClientCertificate().GetStoreType();
            return result;
        }

        /// <summary>
        /// Uses the same table as the accepted certificate: 0 USER through 23 PKCS11, then 99 AUTO.
        /// A value such as 24 is rejected with a ClientException.
        /// </summary>
        public virtual string GetClientCertStoreType() {
            int code = 0;
            try {
                code = this.GetClientCertStoreTypeCode();
                switch (code) {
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
                }
                throw new EdiException("The Enum value '" + (code) + "' is invalid.");
            }
            catch(EdiException ex){
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Writes the client certificate store type number as given.
        /// </summary>
        public virtual void SetClientCertStoreType(int value) {
            try {
                client.GetClientCertificate().SetStoreType(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// 'jwkblob' upper-cases and stores 19. Each name maps back to the number
        /// GetClientCertStoreType reports for it.
        /// </summary>
        public virtual void SetClientCertStoreType(string value) {
            try {
                if (value == null) {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper()) {
                case "USER":
                    SetClientCertStoreType(0);
                    break;
                case "MACHINE":
                    SetClientCertStoreType(1);
                    break;
                case "PFXFILE":
                    SetClientCertStoreType(2);
                    break;
                case "PFXBLOB":
                    SetClientCertStoreType(3);
                    break;
                case "JKSFILE":
                    SetClientCertStoreType(4);
                    break;
                case "JKSBLOB":
                    SetClientCertStoreType(5);
                    break;
                case "PEMKEY_FILE":
                    SetClientCertStoreType(6);
                    break;
                case "PEMKEY_BLOB":
                    SetClientCertStoreType(7);
                    break;
                case "PUBLIC_KEY_FILE":
                    SetClientCertStoreType(8);
                    break;
                case "PUBLIC_KEY_BLOB":
                    SetClientCertStoreType(9);
                    break;
                case "SSHPUBLIC_KEY_BLOB":
                    SetClientCertStoreType(10);
                    break;
                case "P7BFILE":
                    SetClientCertStoreType(11);
                    break;
                case "P7BBLOB":
                    SetClientCertStoreType(12);
                    break;
                case "SSHPUBLIC_KEY_FILE":
                    SetClientCertStoreType(13);
                    break;
                case "PPKFILE":
                    SetClientCertStoreType(14);
                    break;
                case "PPKBLOB":
                    SetClientCertStoreType(15);
                    break;
                case "XMLFILE":
                    SetClientCertStoreType(16);
                    break;
                case "XMLBLOB":
                    SetClientCertStoreType(17);
                    break;
                case "JWKFILE":
                    SetClientCertStoreType(18);
                    break;
                case "JWKBLOB":
                    SetClientCertStoreType(19);
                    break;
                case "SECURITY_KEY":
                    SetClientCertStoreType(20);
                    break;
                case "BCFKSFILE":
                    SetClientCertStoreType(21);
                    break;
                case "BCFKSBLOB":
                    SetClientCertStoreType(22);
                    break;
                case "PKCS11":
                    SetClientCertStoreType(23);
                    break;
                case "AUTO":
                    SetClientCertStoreType(99);
                    break;
                default:
                    throw new EdiException("The Enum string value '" + (value) + "' is invalid.");
                }
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the subject string of the client certificate.
        /// </summary>
        public virtual string GetClientCertSubject() {
            String result = client.GetClientCertificate().GetSubject();
            return result;
        }

        /// <summary>
        /// Writes the subject string on the client certificate.
        /// </summary>
        public virtual void SetClientCertSubject(string value) {
            try {
                client.GetClientCertificate().SetSubject(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the subject alternative names of the client certificate.
        /// </summary>
        public virtual string GetClientCertSubjectAltNames() {
            String result = client.GetClientCertificate().GetSubjectAltNames();
            return result;
        }

        /// <summary>
        /// Returns the MD5 thumbprint string of the client certificate.
        /// </summary>
        public virtual string GetClientCertThumbprintMd5() {
            String result = client.GetClientCertificate().GetThumbprintMd5();
            return result;
        }

        /// <summary>
        /// Returns the SHA-1 thumbprint string of the client certificate.
        /// </summary>
        public virtual string GetClientCertThumbprintSha1() {
            String result = client.GetClientCertificate().GetThumbprintSha1();
            return result;
        }

        /// <summary>
        /// Returns the SHA-256 thumbprint string of the client certificate.
        /// </summary>
        public virtual string GetClientCertThumbprintSha256() {
            String result = client.GetClientCertificate().GetThumbprintSha256();
            return result;
        }

        /// <summary>
        /// Returns the usage text of the client certificate.
        /// </summary>
        public virtual string GetClientCertUsage() {
            String result = client.GetClientCertificate().GetUsage();
            return result;
        }

        /// <summary>
        /// Writes the usage text on the client certificate.
        /// </summary>
        public virtual void SetClientCertUsage(string value) {
            try {
                client.GetClientCertificate().SetUsage(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the usage flags of the client certificate as a raw int.
        /// </summary>
        public virtual int GetClientCertUsageFlags() {
            int result = client.GetClientCertificate().GetUsageFlags();
            return result;
        }

        /// <summary>
        /// Writes the usage flags on the client certificate.
        /// </summary>
        public virtual void SetClientCertUsageFlags(int value) {
            try {
                client.GetClientCertificate().SetUsageFlags(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the version number string of the client certificate.
        /// </summary>
        public virtual string GetClientCertVersionNumber() {
            String result = client.GetClientCertificate().GetVersionNumber();
            return result;
        }

        /// <summary>
        /// Returns the client's SSL provider number, which the constructor sets to 0.
        /// </summary>
        public virtual int GetSslProviderCode() {
            int result = client.GetSslProvider();
            return result;
        }

        /// <summary>
        /// 0 AUTOMATIC, 1 PLATFORM, 2 INTERNAL. A fresh instance reports AUTOMATIC, and any code of
        /// 3 or more becomes a ClientException.
        /// </summary>
        public virtual string GetSslProvider() {
            int code = 0;
            try {
                code = this.GetSslProviderCode();
                switch (code) {
                case 0:
                    return "AUTOMATIC";
                case 1:
                    return "PLATFORM";
                case 2:
                    return "INTERNAL";
                }
                throw new EdiException("The Enum value '" + (code) + "' is invalid.");
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Writes the SSL provider number through the client without a range check.
        /// </summary>
        public virtual void SetSslProvider(int value) {
            try {
                client.SetSslProvider(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// 'platform' upper-cases and stores 1; only the three listed names are accepted.
        /// </summary>
        public virtual void SetSslProvider(string value) {
            try {
                if (value == null) {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper()) {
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
                    throw new EdiException("The Enum string value '" + (value) + "' is invalid.");
                }
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns true when the client holds no server certificate. This class has no method to
        /// install one, so the ServerCert field accessors act on whatever object the client
        /// provides.
        /// </summary>
        public virtual bool HasNoServerCertificate() {
            try {
                return(client.GetServerCertificate() == null); 
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the effective date string of the server certificate.
        /// </summary>
        public virtual string GetServerCertEffectiveDate() {
            String result = client.GetServerCertificate().GetEffectiveDate();
            return result;
        }

        /// <summary>
        /// Returns the encoded bytes of the server certificate without a copy here.
        /// </summary>
        public virtual byte[] GetServerCertEncoded() {
            byte[] result = client.GetServerCertificate().GetEncoded();
            return result;
        }

        /// <summary>
        /// Stores a clone of the bytes, or null, as the server certificate's encoding.
        /// </summary>
        public virtual void SetServerCertEncoded(byte[] data) {
            try {
                client.GetServerCertificate().SetEncoded(data == null ? null : (byte[]) data.Clone());
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Stores the slice that ByteConverter.CopyRange returns as the encoded server certificate.
        /// </summary>
        public virtual void SetServerCertEncoded(byte[] data, int offset, int length) {
            try {
                client.GetServerCertificate().SetEncoded(ByteConverter.CopyRange(data, offset, length));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Stores the bytes that ByteConverter.ParseBytes gets from the string on the server
        /// certificate.
        /// </summary>
        public virtual void SetServerCertEncoded(string data) {
            try {
                client.GetServerCertificate().SetEncoded(ByteConverter.ParseBytes(data));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the expiration date string of the server certificate.
        /// </summary>
        public virtual string GetServerCertExpirationDate() {
            String result = client.GetServerCertificate().GetExpirationDate();
            return result;
        }

        /// <summary>
        /// Returns the extended key usage text of the server certificate.
        /// </summary>
        public virtual string GetServerCertExtendedKeyUsage() {
            String result = client.GetServerCertificate().GetExtendedKeyUsage();
            return result;
        }

        /// <summary>
        /// Writes the extended key usage text on the server certificate.
        /// </summary>
        public virtual void SetServerCertExtendedKeyUsage(string value) {
            try {
                client.GetServerCertificate().SetExtendedKeyUsage(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the fingerprint string of the server certificate.
        /// </summary>
        public virtual string GetServerCertFingerprint() {
            String result = client.GetServerCertificate().GetFingerprint();
            return result;
        }

        /// <summary>
        /// Returns the SHA-1 fingerprint string of the server certificate.
        /// </summary>
        public virtual string GetServerCertFingerprintSha1() {
            String result = client.GetServerCertificate().GetFingerprintSha1();
            return result;
        }

        /// <summary>
        /// Returns the SHA-256 fingerprint string of the server certificate.
        /// </summary>
        public virtual string GetServerCertFingerprintSha256() {
            String result = client.GetServerCertificate().GetFingerprintSha256();
            return result;
        }

        /// <summary>
        /// Returns the issuer string of the server certificate.
        /// </summary>
        public virtual string GetServerCertIssuer() {
            String result = client.GetServerCertificate().GetIssuer();
            return result;
        }

        /// <summary>
        /// Returns the private key string that the server certificate object reports.
        /// </summary>
        public virtual string GetServerCertPrivateKey() {
            String result = client.GetServerCertificate().GetPrivateKey();
            return result;
        }

        /// <summary>
        /// Reports whether the server certificate says a private key is available.
        /// </summary>
        public virtual bool IsServerCertPrivateKeyAvailable() {
            bool result = client.GetServerCertificate().IsPrivateKeyAvailable();
            return result;
        }

        /// <summary>
        /// Returns the private key container name of the server certificate.
        /// </summary>
        public virtual string GetServerCertPrivateKeyContainer() {
            String result = client.GetServerCertificate().GetPrivateKeyContainer();
            return result;
        }

        /// <summary>
        /// Returns the public key string of the server certificate.
        /// </summary>
        public virtual string GetServerCertPublicKey() {
            String result = client.GetServerCertificate().GetPublicKey();
            return result;
        }

        /// <summary>
        /// Returns the public key algorithm name of the server certificate.
        /// </summary>
        public virtual string GetServerCertPublicKeyAlgorithm() {
            String result = client.GetServerCertificate().GetPublicKeyAlgorithm();
            return result;
        }

        /// <summary>
        /// Writes the public key algorithm name on the server certificate.
        /// </summary>
        public virtual void SetServerCertPublicKeyAlgorithm(string value) {
            try {
                client.GetServerCertificate().SetPublicKeyAlgorithm(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the public key length of the server certificate.
        /// </summary>
        public virtual int GetServerCertPublicKeyLength() {
            int result = client.GetServerCertificate().GetPublicKeyLength();
            return result;
        }

        /// <summary>
        /// Returns the serial number string of the server certificate.
        /// </summary>
        public virtual string GetServerCertSerialNumber() {
            String result = client.GetServerCertificate().GetSerialNumber();
            return result;
        }

        /// <summary>
        /// Returns the signature algorithm name of the server certificate.
        /// </summary>
        public virtual string GetServerCertSignatureAlgorithm() {
            String result = client.GetServerCertificate().GetSignatureAlgorithm();
            return result;
        }

        /// <summary>
        /// Returns the server certificate store bytes without a copy here.
        /// </summary>
        public virtual byte[] GetServerCertStore() {
            byte[] result = client.GetServerCertificate().GetStore();
            return result;
        }

        /// <summary>
        /// Stores a clone of the bytes, or null, as the server certificate store.
        /// </summary>
        public virtual void SetServerCertStore(byte[] data) {
            try {
                client.GetServerCertificate().SetStore(data == null ? null : (byte[]) data.Clone());
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Stores the slice that ByteConverter.CopyRange returns as the server certificate store.
        /// </summary>
        public virtual void SetServerCertStore(byte[] data, int offset, int length) {
            try {
                client.GetServerCertificate().SetStore(ByteConverter.CopyRange(data, offset, length));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Stores the bytes parsed from the string as the server certificate store.
        /// </summary>
        public virtual void SetServerCertStore(string data) {
            try {
                client.GetServerCertificate().SetStore(ByteConverter.ParseBytes(data));
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the store password of the server certificate.
        /// </summary>
        public virtual string GetServerCertStorePassword() {
            String result = client.GetServerCertificate().GetStorePassword();
            return result;
        }

        /// <summary>
        /// Writes the store password on the server certificate.
        /// </summary>
        public virtual void SetServerCertStorePassword(string value) {
            try {
                client.GetServerCertificate().SetStorePassword(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the store type number of the server certificate.
        /// </summary>
        public virtual int GetServerCertStoreTypeCode() {
            int result = client.GetServerCertificate().GetStoreType();
            return result;
        }

        /// <summary>
        /// Same table as the other two certificate slots, so 14 reads PPKFILE and 99 reads AUTO,
        /// while anything between 24 and 98 is reported as invalid.
        /// </summary>
        public virtual string GetServerCertStoreType() {
            int code = 0;
            try {
                code = GetServerCertStoreTypeCode();
                switch (code) {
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
                }
                throw new EdiException("The Enum value '" + (code) + "' is invalid.");
            }
            catch(EdiException ex){
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Writes the server certificate store type number unchecked.
        /// </summary>
        public virtual void SetServerCertStoreType(int value) {
            try {
                client.GetServerCertificate().SetStoreType(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// 'ppkfile' upper-cases and stores 14. Null or unknown names throw before the server
        /// certificate is touched.
        /// </summary>
        public virtual void SetServerCertStoreType(string value) {
            try {
                if (value == null) {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper()) {
                case "USER":
                    SetServerCertStoreType(0);
                    break;
                case "MACHINE":
                    SetServerCertStoreType(1);
                    break;
                case "PFXFILE":
                    SetServerCertStoreType(2);
                    break;
                case "PFXBLOB":
                    SetServerCertStoreType(3);
                    break;
                case "JKSFILE":
                    SetServerCertStoreType(4);
                    break;
                case "JKSBLOB":
                    SetServerCertStoreType(5);
                    break;
                case "PEMKEY_FILE":
                    SetServerCertStoreType(6);
                    break;
                case "PEMKEY_BLOB":
                    SetServerCertStoreType(7);
                    break;
                case "PUBLIC_KEY_FILE":
                    SetServerCertStoreType(8);
                    break;
                case "PUBLIC_KEY_BLOB":
                    SetServerCertStoreType(9);
                    break;
                case "SSHPUBLIC_KEY_BLOB":
                    SetServerCertStoreType(10);
                    break;
                case "P7BFILE":
                    SetServerCertStoreType(11);
                    break;
                case "P7BBLOB":
                    SetServerCertStoreType(12);
                    break;
                case "SSHPUBLIC_KEY_FILE":
                    SetServerCertStoreType(13);
                    break;
                case "PPKFILE":
                    SetServerCertStoreType(14);
                    break;
                case "PPKBLOB":
                    SetServerCertStoreType(15);
                    break;
                case "XMLFILE":
                    SetServerCertStoreType(16);
                    break;
                case "XMLBLOB":
                    SetServerCertStoreType(17);
                    break;
                case "JWKFILE":
                    SetServerCertStoreType(18);
                    break;
                case "JWKBLOB":
                    SetServerCertStoreType(19);
                    break;
                case "SECURITY_KEY":
                    SetServerCertStoreType(20);
                    break;
                case "BCFKSFILE":
                    SetServerCertStoreType(21);
                    break;
                case "BCFKSBLOB":
                    SetServerCertStoreType(22);
                    break;
                case "PKCS11":
                    SetServerCertStoreType(23);
                    break;
                case "AUTO":
                    SetServerCertStoreType(99);
                    break;
                default:
                    throw new EdiException("The Enum string value '" + (value) + "' is invalid.");
                }
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the subject string of the server certificate.
        /// </summary>
        public virtual string GetServerCertSubject() {
            String result = client.GetServerCertificate().GetSubject();
            return result;
        }

        /// <summary>
        /// Writes the subject string on the server certificate.
        /// </summary>
        public virtual void SetServerCertSubject(string value) {
            try {
                client.GetServerCertificate().SetSubject(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the subject alternative names of the server certificate.
        /// </summary>
        public virtual string GetServerCertSubjectAltNames() {
            String result = client.GetServerCertificate().GetSubjectAltNames();
            return result;
        }

        /// <summary>
        /// Returns the MD5 thumbprint string of the server certificate.
        /// </summary>
        public virtual string GetServerCertThumbprintMd5() {
            String result = client.GetServerCertificate().GetThumbprintMd5();
            return result;
        }

        /// <summary>
        /// Returns the SHA-1 thumbprint string of the server certificate.
        /// </summary>
        public virtual string GetServerCertThumbprintSha1() {
            String result = client.GetServerCertificate().GetThumbprintSha1();
            return result;
        }

        /// <summary>
        /// Returns the SHA-256 thumbprint string of the server certificate.
        /// </summary>
        public virtual string GetServerCertThumbprintSha256() {
            String result = client.GetServerCertificate().GetThumbprintSha256();
            return result;
        }

        /// <summary>
        /// Returns the usage text of the server certificate.
        /// </summary>
        public virtual string GetServerCertUsage() {
            String result = client.GetServerCertificate().GetUsage();
            return result;
        }

        /// <summary>
        /// Writes the usage text on the server certificate.
        /// </summary>
        public virtual void SetServerCertUsage(string value) {
            try {
                client.GetServerCertificate().SetUsage(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the usage flags of the server certificate as a raw int.
        /// </summary>
        public virtual int GetServerCertUsageFlags() {
            int result = client.GetServerCertificate().GetUsageFlags();
            return result;
        }

        /// <summary>
        /// Writes the usage flags on the server certificate.
        /// </summary>
        public virtual void SetServerCertUsageFlags(int value) {
            try {
                client.GetServerCertificate().SetUsageFlags(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the version number string of the server certificate.
        /// </summary>
        public virtual string GetServerCertVersionNumber() {
            String result = client.GetServerCertificate().GetVersionNumber();
            return result;
        }

        /// <summary>
        /// Returns the client's start byte as a long.
        /// </summary>
        public virtual long GetStartByte() {
            long result = client.GetStartByte();
            return result;
        }

        /// <summary>
        /// Writes the start byte with no sign or range check here.
        /// </summary>
        public virtual void SetStartByte(long value) {
            try {
                client.SetStartByte(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the client's own timeout, 60 on a fresh instance. GetTimeout above reads the
        /// firewall type instead.
        /// </summary>
        public virtual int GetRequestTimeout() {
            int result = client.GetTimeout();
            return result;
        }

        /// <summary>
        /// Writes the client's timeout, the value the constructor first set to 60.
        /// </summary>
        public virtual void SetRequestTimeout(int value) {
            try {
                client.SetTimeout(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Reads the shared-link flag from the client directly, while the setter below goes through
        /// a cast.
        /// </summary>
        public virtual bool GetUseSharedLink() {
            bool result = client.GetUseSharedLink();
            return result;
        }

        /// <summary>
        /// Casts the client to BlobClientCore before setting the flag. A client of another type
        /// throws InvalidCastException, which is not wrapped.
        /// </summary>
        public virtual void SetUseSharedLink(bool value) {
            try {
                ((BlobClientCore) client).SetUseSharedLink(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the client's versions offset string.
        /// </summary>
        public virtual string GetVersionsOffset() {
            String result = client.GetVersionsOffset();
            return result;
        }

        /// <summary>
        /// Writes the versions offset string through the client.
        /// </summary>
        public virtual void SetVersionsOffset(string value) {
            try {
                client.SetVersionsOffset(value);
            }catch(EdiException ex){
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls the client's CancelUploadSession and wraps any EdiException it throws.
        /// </summary>
        public virtual void Reset() {
            try {
                client.CancelUploadSession();
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Passes the name and value pair to the client's AddQueryParameter without checking either
        /// string here.
        /// </summary>
        public virtual void AddQueryParameter(string name, string value) {
            try {
                client.AddQueryParameter(name, value);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Calls the client's EndUploadSession.
        /// </summary>
        public virtual void Flush() {
            try {
                client.EndUploadSession();
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Casts the client to EngineInfoProvider and calls ProcessEvents. A client of another type
        /// throws InvalidCastException outside the wrapping.
        /// </summary>
        public virtual void Commit() {
            try {
                ((EngineInfoProvider) client).ProcessEvents();
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the string the client's Config gives for the setting text.
        /// </summary>
        public virtual string Config(string setting) {
            try {
                return client.Config(setting);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the client's string result for copying source to target under name.
        /// </summary>
        public virtual string CopyFile(string source, string target, string name) {
            try {
                return client.CopyFile(source, target, name);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the string the client's CreateFolder gives for the new folder.
        /// </summary>
        public virtual string CreateFolder(string name, string parentId) {
            try {
                return client.CreateFolder(name, parentId);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the string the client's GetSharedLink produces for the resource id.
        /// </summary>
        public virtual string GetSharedLink(string resourceId) {
            try {
                return client.GetSharedLink(resourceId);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Forwards resource id, scope and template to the client's UpdateMetadata in the same
        /// order.
        /// </summary>
        public virtual void UpdateMetadata(string resourceId, string scope, string template) {
            try {
                client.UpdateMetadata(resourceId, scope, template);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns whatever string the client's AppendRaw produces for the value.
        /// </summary>
        public virtual string AppendRaw(string value) {
            try {
                return client.AppendRaw(value);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Forwards resource id, scope and template to CreateMetadata, with the same argument order
        /// as UpdateMetadata.
        /// </summary>
        public virtual void CreateMetadata(string resourceId, string scope, string template) {
            try {
                client.CreateMetadata(resourceId, scope, template);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Asks the client to delete the resource with the given id.
        /// </summary>
        public virtual void DeleteFile(string resourceId) {
            try {
                client.DeleteFile(resourceId);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Asks the client to download the given resource; nothing is returned here.
        /// </summary>
        public virtual void DownloadFile(string resourceId) {
            try {
                client.DownloadFile(resourceId);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Calls the client's FetchCurrentUser, the only client call this method makes.
        /// </summary>
        public virtual void Open() {
            try {
                client.FetchCurrentUser();
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Asks the client for the resource with the given id; this method returns nothing itself.
        /// </summary>
        public virtual void GetResource(string resourceId) {
            try {
                client.GetResource(resourceId);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Calls the client's Interrupt and wraps any EdiException it throws.
        /// </summary>
        public virtual void Close() {
            try {
                client.Interrupt();
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Forwards resource id, scope and template to the client's GetMetadata; nothing is
        /// returned here.
        /// </summary>
        public virtual void GetMetadata(string resourceId, string scope, string template) {
            try {
                client.GetMetadata(resourceId, scope, template);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Asks the client to list the items of the given folder id.
        /// </summary>
        public virtual void ListFolderItems(string folderId) {
            try {
                client.ListFolderItems(folderId);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Asks the client to list the versions of the given file id.
        /// </summary>
        public virtual void ListFileVersions(string fileId) {
            try {
                client.ListFileVersions(fileId);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Forwards the file id, the expiration string and the download flag to the client's
        /// LockFile.
        /// </summary>
        public virtual void LockFile(string fileId, string expiration, bool preventDownload) {
            try {
                client.LockFile(fileId, expiration, preventDownload);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Arguments go to the client as resource id, target, name. RenameItem below passes name
        /// before target, so the order differs between the two.
        /// </summary>
        public virtual void UpdateResource(string resourceId, string target, string name) {
            try {
                client.UpdateResource(resourceId, target, name);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Calls the client's ResumeUpload.
        /// </summary>
        public virtual void Refresh() {
            try {
                client.ResumeUpload();
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Forwards file id and version id to the client's SetCurrentVersion.
        /// </summary>
        public virtual void SetCurrentVersion(string fileId, string versionId) {
            try {
                client.SetCurrentVersion(fileId, versionId);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Calls the client's ResetWriter.
        /// </summary>
        public virtual void Release() {
            try {
                client.ResetWriter();
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Passes resource id, name and target in that order, unlike UpdateResource's
        /// target-then-name order.
        /// </summary>
        public virtual void RenameItem(string resourceId, string name, string target) {
            try {
                client.RenameItem(resourceId, name, target);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Asks the client to remove the shared link of the given resource.
        /// </summary>
        public virtual void RemoveSharedLink(string resourceId) {
            try {
                client.RemoveSharedLink(resourceId);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Hands the query string to the client's SearchItems.
        /// </summary>
        public virtual void SearchItems(string query) {
            try {
                client.SearchItems(query);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Passes method, URL and body strings unchanged to the client's SendRequest.
        /// </summary>
        public virtual void SendRequest(string method, string url, string body) {
            try {
                client.SendRequest(method, url, body);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Casts the stream to NativeStream before handing it over. A null stream passes through as
        /// null, while a stream of another type throws InvalidCastException, which is not wrapped.
        /// </summary>
        public virtual void SetDownloadStream(System.IO.Stream stream) {
            try {
                client.SetDownloadStream((NativeStream) stream);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Uses the same NativeStream cast as SetDownloadStream, so only a NativeStream or null is
        /// accepted without an InvalidCastException.
        /// </summary>
        public virtual void SetUploadStream(System.IO.Stream stream) {
            try {
                client.SetUploadStream((NativeStream) stream);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Asks the client to unlock the given file id.
        /// </summary>
        public virtual void UnlockFile(string fileId) {
            try {
                client.UnlockFile(fileId);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Forwards resource id, scope and template to the client's DeleteMetadata.
        /// </summary>
        public virtual void DeleteMetadata(string resourceId, string scope, string template) {
            try {
                client.DeleteMetadata(resourceId, scope, template);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Asks the client to refresh the given resource id.
        /// </summary>
        public virtual void RefreshResource(string resourceId) {
            try {
                client.RefreshResource(resourceId);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Returns the string the client's CreateFile gives for the new file.
        /// </summary>
        public virtual string CreateFile(string name, string parentId) {
            try {
                return client.CreateFile(name, parentId);
            } catch(EdiException ex) { 
                throw new ClientException(ex); 
            }
        }

        /// <summary>
        /// Forwards the direction to the sink when one exists; with no sink the call does nothing.
        /// This guard pattern repeats in every callback below.
        /// </summary>
        public virtual void OnEndTransfer(int direction) {
            if (this.events != null) {
                this.events.OnEndTransfer(direction);
            }
        }

        /// <summary>
        /// Relays the error code and description to the sink; no exception is raised here even when
        /// there is no sink.
        /// </summary>
        public virtual void OnError(int errorCode, string description) {
            if (this.events != null) {
                this.events.OnError(errorCode, description);
            }
        }

        /// <summary>
        /// The flags array is passed by reference, so any element the sink writes is visible in the
        /// array the caller passed.
        /// </summary>
        public virtual void OnSettingsChanged(int kind, int code, bool[] flags) {
            if (this.events != null) {
                this.events.OnSettingsChanged(kind, code, flags);
            }
        }

        /// <summary>
        /// Relays one header field and its value to the sink.
        /// </summary>
        public virtual void OnHeader(string field, string value) {
            if (this.events != null) {
                this.events.OnHeader(field, value);
            }
        }

        /// <summary>
        /// Relays the log level, message and log type to the sink unchanged.
        /// </summary>
        public virtual void OnLog(int level, string message, string logType) {
            if (this.events != null) {
                this.events.OnLog(level, message, logType);
            }
        }

        /// <summary>
        /// Relays the six metadata fields to the sink in the same order they arrived.
        /// </summary>
        public virtual void OnEntryAdded(string key, string path, int valueType, string scope, string template, string value) {
            if (this.events != null) {
                this.events.OnEntryAdded(key, path, valueType, scope, template, value);
            }
        }

        /// <summary>
        /// Passes the byte counts and percentage through without recomputing them here.
        /// </summary>
        public virtual void OnProgress(int direction, long bytesTransferred, long totalBytes, int percentDone) {
            if (this.events != null) {
                this.events.OnProgress(direction, bytesTransferred, totalBytes, percentDone);
            }
        }

        /// <summary>
        /// Relays all twelve resource fields to the sink in the order received.
        /// </summary>
        public virtual void OnResourceChanged(string createdTime, string id, string name, int resourceType, string parentId, string path, long size, string modifiedTime, string ownerId, string versionId, bool shared, string description) {
            if (this.events != null) {
                this.events.OnResourceChanged(createdTime, id, name, resourceType, parentId, path, size, modifiedTime, ownerId, versionId, shared, description);
            }
        }

        /// <summary>
        /// The accept array is the caller's own array, so a sink that writes accept[0] changes the
        /// array the caller passed in.
        /// </summary>
        public virtual void OnServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
            if (this.events != null) {
                this.events.OnServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
            }
        }

        /// <summary>
        /// Relays the SSL status message to the sink.
        /// </summary>
        public virtual void OnSslStatus(string message) {
            if (this.events != null) {
                this.events.OnSslStatus(message);
            }
        }

        /// <summary>
        /// Relays the start of a transfer in the given direction to the sink.
        /// </summary>
        public virtual void OnStartTransfer(int direction) {
            if (this.events != null) {
                this.events.OnStartTransfer(direction);
            }
        }

        /// <summary>
        /// Passes the text array to the sink as received; no copy is made here.
        /// </summary>
        public virtual void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
            if (this.events != null) {
                this.events.OnTransfer(direction, bytesTransferred, percentDone, text);
            }
        }

    }
}
