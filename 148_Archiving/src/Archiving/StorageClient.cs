/*
 * Wraps one core storage object in a public API of getter and setter methods, most of them
 * one-line forwards. The settings cover object storage, listings, proxy, authentication, three
 * certificate groups and bucket operations. The constructor creates the core with this instance as
 * its first argument, seeds defaults and keeps the core in theNativeObject, which the accessors
 * read and Dispose clears. Switch tables translate integer codes to and from upper-case names.
 * Setters rethrow EdiException as ClientException, while plain getters let failures through
 * unchanged. The Notify methods pass callbacks to an optional IResponseHandler and do nothing
 * while it is null.
 */
using System;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Timers;
using System.Data.Common;
using System.Security.Authentication;
using System.Runtime.CompilerServices;

namespace Archiving{
    internal partial class StorageClient : IStorageSession, IProgressSink, IBlobRequestTarget, ISecureClient, System.IDisposable {
        /// <summary>
        /// Optional receiver for the Notify methods. It comes from the constructor's owner argument
        /// or from SetHandler, and while it is null every Notify method returns without doing
        /// anything.
        /// </summary>
        private IResponseHandler handler;

        /// <summary>
        /// Chains with no handler. The next constructor then passes a null parent, so the core gets
        /// this instance in both argument positions.
        /// </summary>
        public StorageClient() : this((IResponseHandler)null) {
        }

        /// <summary>
        /// Keeps owner as the handler and passes a null parent, which the main constructor replaces
        /// with this instance.
        /// </summary>
        public StorageClient(IResponseHandler owner) : this(owner, null) {
        }

        /// <summary>
        /// Creation and all default settings share one try block. An EdiException from any step
        /// skips the remaining steps and is swallowed, so the instance is still returned. If
        /// creation itself threw, theNativeObject is left null; otherwise only the defaults before
        /// the failing call have been applied.
        /// </summary>
        public StorageClient(IResponseHandler owner, Object parent) {
            theNativeObject = null;
            this.handler = null;
            // owner may be null; each Notify method tests for that on every call.
            this.handler = owner;
            try {
                // A null parent is replaced by this instance, so the core's second argument is
                // never null; the first argument is always this instance.
                theNativeObject = new StorageCoreClient(this, parent == null ? this : parent);
                // The defaults below use the same core calls as AccessKey(string), Acl(int),
                // SecretKey(string), EncryptionAlgorithm(int), RedirectPolicy(int), Delimiter,
                // UseChunkedUpload, Region, Host, ResolverMode(int) and Timeout(int), in that
                // order. Argument types pick the overload, so this V call with a string and the
                // later V call with false reach different members.
                theNativeObject.V("");
                // Same call as Acl(0); code 0 is the one Acl(string) assigns to "PRIVATE".
                theNativeObject.n(0);
                theNativeObject.U("");
                // Binds the integer j overload, the one EncryptionAlgorithm(int) uses; 0 is the
                // code EncryptionAlgorithm(string) assigns to "AES". ContentEncoding(string) uses
                // the string overload of the same name.
                theNativeObject.j(0);
                // Same call as RedirectPolicy(0); code 0 is the one RedirectPolicy(string) assigns
                // to "NEVER".
                theNativeObject.Ou(0);
                ((BlobClientCore)theNativeObject).w("");
                // Same call UseChunkedUpload(false) makes; the bool argument separates it from the
                // string V call at the top.
                theNativeObject.V(false);
                // Same call Region(string) makes, seeding this literal region name.
                theNativeObject.nH("us-east-1");
                theNativeObject.nK("");
                // Same call as ResolverMode(0); 0 is the code ResolverMode(string) assigns to
                // "AUTOMATIC".
                theNativeObject.su(0);
                // Same call Timeout(int) makes, here with 60.
                theNativeObject.ddE(60);
            } catch (EdiException e) {
            }
        }

        /// <summary>
        /// Releases the core and drops the reference, so a second Dispose finds null and does
        /// nothing. The accessors dereference theNativeObject without a null check, so after
        /// Dispose they throw NullReferenceException, and the setters' catch blocks, which take
        /// only EdiException, let it through.
        /// </summary>
        public void Dispose() {
            // The null test is what makes repeated Dispose calls harmless.
            if (theNativeObject != null) {
                theNativeObject.Dispose();
                theNativeObject = null;
            }
        }

        /// <summary>
        /// Replaces the notification receiver at any time; passing null silences the Notify
        /// methods. The core object is not touched.
        /// </summary>
        public void SetHandler(IResponseHandler value) {
            this.handler = value;
        }

        /// <summary>
        /// Getters of this form have no try block, so an EdiException or any other failure from the
        /// core reaches the caller unwrapped. The setters, by contrast, rethrow EdiException as
        /// ClientException.
        /// </summary>
        public virtual string AccessKey() {
            string ret = theNativeObject.U();
            return ret;
        }

        /// <summary>
        /// Setter pattern used throughout: forward the value and, on EdiException, throw a
        /// ClientException constructed from the caught exception. Other exception types pass
        /// through untouched.
        /// </summary>
        public virtual void AccessKey(string value) {
            try {
                theNativeObject.V(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Raw ACL code as the core reports it, with no range check; Acl() turns it into a name.
        /// </summary>
        public virtual int AclCode() {
            int ret = theNativeObject.w();
            return ret;
        }

        /// <summary>
        /// Maps AclCode to a name; codes 0 to 6 are known. Any other code throws EdiException
        /// inside the try, and the catch turns it into ClientException, so callers get
        /// ClientException both for unknown codes and for core failures raised as EdiException.
        /// </summary>
        public virtual string Acl() {
            int val;
            try
            {
                // Called inside the try, so an EdiException from the core read is wrapped here
                // even though AclCode on its own would let it through.
                val = this.AclCode();
    
                switch (val)
                {
            
                    case 0:
                      return "PRIVATE";
            
                    case 1:
                      return "PUBLIC_READ";
            
                    case 2:
                      return "PUBLIC_READ_WRITE";
            
                    case 3:
                      return "AUTHENTICATED_READ";
            
                    case 4:
                      return "BUCKET_OWNER_READ";
            
                    case 5:
                      return "BUCKET_OWNER_FULL_CONTROL";
            
                    case 6:
                      return "NONE";
            
                    // Example: a code of 7 matches no case, produces a message containing 7 and
                    // leaves the method as ClientException.
                    default:
                    throw new EdiException("The Enum value '" + val + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Passes the code unchecked, so range checking is left to the core; an EdiException it
        /// raises becomes ClientException.
        /// </summary>
        public virtual void Acl(int value)
        {
            try
            {
                theNativeObject.n(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Names match case-insensitively because the value is upper-cased first: "public_read"
        /// becomes "PUBLIC_READ" and calls Acl(1). A null or unknown name throws EdiException
        /// inside the try and leaves as ClientException. The nested Acl(int) wraps its own
        /// EdiException, so a core failure also arrives as ClientException.
        /// </summary>
        public virtual void Acl(string value)
        {
            try {
                // Tested before ToUpper; otherwise ToUpper would throw NullReferenceException,
                // which the EdiException catch does not handle.
                if (value == null)     
                    throw new EdiException("The Enum string value can't be null.");
    
                // Only exact matches after upper-casing count, and spaces are not trimmed, so "
                // PRIVATE" falls to the default and fails.
                switch (value.ToUpper())
                {
            
                    case "PRIVATE":
                      Acl(0);
            break;
                    case "PUBLIC_READ":
                      Acl(1);
            break;
                    case "PUBLIC_READ_WRITE":
                      Acl(2);
            break;
                    case "AUTHENTICATED_READ":
                      Acl(3);
            break;
                    case "BUCKET_OWNER_READ":
                      Acl(4);
            break;
                    case "BUCKET_OWNER_FULL_CONTROL":
                      Acl(5);
            break;
                    case "NONE":
                      Acl(6);
            break;
                    default:
                    // The message quotes the caller's original string, not the upper-cased copy.
                    throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Bound to s on the field's own type. RetryCount calls a member of the same name through
        /// the ChannelCore view, which is a separate binding.
        /// </summary>
        public virtual string SecretKey() {
            string ret = theNativeObject.s();
            return ret;
        }

        /// <summary>
        /// Same wrap-and-rethrow setter pattern as AccessKey, through U with a string argument.
        /// </summary>
        public virtual void SecretKey(string value) {
            try {
                theNativeObject.U(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Grant getters index the list returned by H() and cast the entry to ChannelFields; this
        /// one returns its CategoryDomain. With no try block, an index outside the list or an entry
        /// of another type fails with the list's or the cast's own exception.
        /// </summary>
        public virtual string GrantId(int index) {
            string ret = ((ChannelFields)theNativeObject.H()[index]).CategoryDomain();
            return ret;
        }

        /// <summary>
        /// Same entry lookup as GrantId, returning the entry's Category.
        /// </summary>
        public virtual string GrantDisplayName(int index) {
            string ret = ((ChannelFields)theNativeObject.H()[index]).Category();
            return ret;
        }

        /// <summary>
        /// Same entry lookup, returning the entry's Description.
        /// </summary>
        public virtual string GrantUri(int index) {
            string ret = ((ChannelFields)theNativeObject.H()[index]).Description();
            return ret;
        }

        public virtual string GrantType(int index) {
            string ret = ((ChannelFields)theNativeObject.H()[index]).Copyright();
            return ret;
        }

        /// <summary>
        /// Reads through b, while the setter writes through t. GetBucketName further down calls Us
        /// instead and does so inside a try.
        /// </summary>
        public virtual string BucketName() {
            string ret = theNativeObject.b();
            return ret;
        }

        /// <summary>
        /// The name is forwarded unchanged; any validation is the core's.
        /// </summary>
        public virtual void BucketName(string value) {
            try {
                theNativeObject.t(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read through V with no arguments, a different overload from the V calls the constructor
        /// makes.
        /// </summary>
        public virtual string ObjectPrefix() {
            string ret = theNativeObject.V();
            return ret;
        }

        /// <summary>
        /// Written through O and wrapped like the other setters.
        /// </summary>
        public virtual void ObjectPrefix(string value) {
            try {
                theNativeObject.O(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read through the ChannelCore view of the core; see SecretKey for the other s binding.
        /// </summary>
        public virtual int RetryCount() {
            int ret = ((ChannelCore)theNativeObject).s();
            return ret;
        }

        /// <summary>
        /// Read through the BlobClientCore view; the setter writes through j on the field's own
        /// type instead.
        /// </summary>
        public virtual int EncryptionAlgorithmCode() {
            int ret = ((BlobClientCore)theNativeObject).zd();
            return ret;
        }

        /// <summary>
        /// Maps codes 0 to 12 to names in case order; for example, 8 gives "TRIPLE_DES". Unknown
        /// codes, and EdiException from the read, come out as ClientException.
        /// </summary>
        public virtual string EncryptionAlgorithm() {
            int val;
            try
            {
                val = this.EncryptionAlgorithmCode();
    
                switch (val)
                {
            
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
                    default:
                    // Reached for any code above 12 or below 0.
                    throw new EdiException("The Enum value '" + val + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Uses the integer j overload. Called with a string, the same name is ContentEncoding's
        /// setter, so the argument type decides which core member receives the value.
        /// </summary>
        public virtual void EncryptionAlgorithm(int value)
        {
            try
            {
                theNativeObject.j(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Example: "cha_cha" upper-cases to "CHA_CHA" and stores 11. The names and numbers mirror
        /// the getter's table, so adding an algorithm means editing both switches.
        /// </summary>
        public virtual void EncryptionAlgorithm(string value)
        {
            try {
                if (value == null)     
                    throw new EdiException("The Enum string value can't be null.");
    
                switch (value.ToUpper())
                {
            
                    case "AES":
                      EncryptionAlgorithm(0);
            break;
                    case "BLOWFISH":
                      EncryptionAlgorithm(1);
            break;
                    case "CAST":
                      EncryptionAlgorithm(2);
            break;
                    case "DES":
                      EncryptionAlgorithm(3);
            break;
                    case "IDEA":
                      EncryptionAlgorithm(4);
            break;
                    case "RC2":
                      EncryptionAlgorithm(5);
            break;
                    case "RC4":
                      EncryptionAlgorithm(6);
            break;
                    case "TEA":
                      EncryptionAlgorithm(7);
            break;
                    case "TRIPLE_DES":
                      EncryptionAlgorithm(8);
            break;
                    case "TWOFISH":
                      EncryptionAlgorithm(9);
            break;
                    case "RIJNDAEL":
                      EncryptionAlgorithm(10);
            break;
                    case "CHA_CHA":
                      EncryptionAlgorithm(11);
            break;
                    case "XSALSA_20":
                      EncryptionAlgorithm(12);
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
        /// Read through the BlobClientCore view as zg; the setter writes through c on the field's
        /// own type.
        /// </summary>
        public virtual string EncryptionKey() {
            string ret = ((BlobClientCore)theNativeObject).zg();
            return ret;
        }

        /// <summary>
        /// The key string is forwarded as given; no copy or encoding step is taken at this layer.
        /// </summary>
        public virtual void EncryptionKey(string value) {
            try {
                theNativeObject.c(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Builds a fresh ResetRequest on each call and hands it to wR; the request object is not
        /// kept by this class.
        /// </summary>
        public virtual void Flush() {
            try {
                theNativeObject.wR(new ResetRequest());
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        public virtual bool HasProxy() {
            try {
                return ((ChannelCore)theNativeObject).Uy() == null;
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// The proxy accessors all reach the object returned by Uy() on the ChannelCore view,
        /// without a null check. If Uy() returns null, the getters throw NullReferenceException and
        /// the setters let it through, since they catch only EdiException.
        /// </summary>
        public virtual bool ProxyEnabled() {
            bool ret = ((ChannelCore)theNativeObject).Uy().M();
            return ret;
        }

        /// <summary>
        /// Written on the Uy() object, and wrapped like the other setters.
        /// </summary>
        public virtual void ProxyEnabled(bool value) {
            try {
                ((ChannelCore)theNativeObject).Uy().D(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Raw proxy code from the Uy() object, with no range check.
        /// </summary>
        public virtual int ProxyType() {
            int ret = ((ChannelCore)theNativeObject).Uy().K();
            return ret;
        }

        /// <summary>
        /// Known codes are 0 to 3 and 10. Codes 4 to 9 are not in the table and raise
        /// ClientException like any other unknown value; for example, 10 gives "SOCKS4A".
        /// </summary>
        public virtual string ProxyTypeName() {
            int val;
            try
            {
                val = this.ProxyType();
    
                switch (val)
                {
            
                    case 0:
                      return "NONE";
            
                    case 1:
                      return "TUNNEL";
            
                    case 2:
                      return "SOCKS4";
            
                    case 3:
                      return "SOCKS5";
            
                    // The jump from 3 to 10 is matched by the string setter, which stores 10 for
                    // "SOCKS4A".
                    case 10:
                      return "SOCKS4A";
                    default:
                    throw new EdiException("The Enum value '" + val + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Passes any int to the Uy() object; values the name table lacks are not rejected here.
        /// </summary>
        public virtual void ProxyType(int value)
        {
            try
            {
                ((ChannelCore)theNativeObject).Uy().K(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Example: "socks5" becomes 3 and "socks4a" becomes 10. Null and unknown names end as
        /// ClientException.
        /// </summary>
        public virtual void ProxyType(string value)
        {
            try {
                if (value == null)     
                    throw new EdiException("The Enum string value can't be null.");
    
                switch (value.ToUpper())
                {
            
                    case "NONE":
                      ProxyType(0);
            break;
                    case "TUNNEL":
                      ProxyType(1);
            break;
                    case "SOCKS4":
                      ProxyType(2);
            break;
                    case "SOCKS5":
                      ProxyType(3);
            break;
                    // Must stay in step with case 10 of the getter table.
                    case "SOCKS4A":
                      ProxyType(10);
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
        /// Proxy host string as the Uy() object reports it.
        /// </summary>
        public virtual string ProxyHost() {
            string ret = ((ChannelCore)theNativeObject).Uy().f();
            return ret;
        }

        /// <summary>
        /// Forwarded unchanged to the Uy() object.
        /// </summary>
        public virtual void ProxyHost(string value) {
            try {
                ((ChannelCore)theNativeObject).Uy().n(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Proxy user name from the Uy() object, through L.
        /// </summary>
        public virtual string ProxyUser() {
            string ret = ((ChannelCore)theNativeObject).Uy().L();
            return ret;
        }

        public virtual void ProxyUser(string value) {
            try {
                ((ChannelCore)theNativeObject).Uy().G(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Port from the Uy() object; no range check happens at this layer in either direction.
        /// </summary>
        public virtual int ProxyPort() {
            int ret = ((ChannelCore)theNativeObject).Uy().t();
            return ret;
        }

        /// <summary>
        /// The int is forwarded as given, so 0 or negative values reach the Uy() object unchanged.
        /// </summary>
        public virtual void ProxyPort(int value) {
            try {
                ((ChannelCore)theNativeObject).Uy().c(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Returns the proxy password string as the Uy() object hands it back.
        /// </summary>
        public virtual string ProxyPassword() {
            string ret = ((ChannelCore)theNativeObject).Uy().b();
            return ret;
        }

        public virtual void ProxyPassword(string value) {
            try {
                ((ChannelCore)theNativeObject).Uy().I(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Raw redirect code, with no range check.
        /// </summary>
        public virtual int RedirectCode() {
            int ret = theNativeObject.Rn();
            return ret;
        }

        /// <summary>
        /// Three known codes: 0 NEVER, 1 ALWAYS and 2 SAME_SCHEME; anything else becomes
        /// ClientException.
        /// </summary>
        public virtual string RedirectPolicyName() {
            int val;
            try
            {
                val = this.RedirectCode();
    
                switch (val)
                {
            
                    case 0:
                      return "NEVER";
            
                    case 1:
                      return "ALWAYS";
            
                    case 2:
                      return "SAME_SCHEME";
                    default:
                    throw new EdiException("The Enum value '" + val + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// The constructor makes the same call with 0.
        /// </summary>
        public virtual void RedirectPolicy(int value)
        {
            try
            {
                theNativeObject.Ou(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Example: "same_scheme" becomes 2. A null or unrecognised name ends as ClientException.
        /// </summary>
        public virtual void RedirectPolicy(string value)
        {
            try {
                if (value == null)     
                    throw new EdiException("The Enum string value can't be null.");
    
                switch (value.ToUpper())
                {
            
                    case "NEVER":
                      RedirectPolicy(0);
            break;
                    case "ALWAYS":
                      RedirectPolicy(1);
            break;
                    case "SAME_SCHEME":
                      RedirectPolicy(2);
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
        /// Read-only, with nothing in this class writing it.
        /// </summary>
        public virtual bool UseSsl() {
            bool ret = theNativeObject.bT();
            return ret;
        }

        /// <summary>
        /// Read through the BlobClientCore view; the setter also uses that view, through w, and the
        /// constructor seeds it with an empty string.
        /// </summary>
        public virtual string Delimiter() {
            string ret = ((BlobClientCore)theNativeObject).zk();
            return ret;
        }

        /// <summary>
        /// Same call the constructor makes with an empty string.
        /// </summary>
        public virtual void Delimiter(string value) {
            try {
                ((BlobClientCore)theNativeObject).w(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read through pY; the setter writes through ddv.
        /// </summary>
        public virtual string Endpoint() {
            string ret = theNativeObject.pY();
            return ret;
        }

        /// <summary>
        /// The endpoint string is forwarded without parsing at this layer.
        /// </summary>
        public virtual void Endpoint(string value) {
            try {
                theNativeObject.ddv(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Metadata accessors index the list returned by y() and cast the entry to MetadataEntry.
        /// Called with a byte array, the same name y is what the Content setters use. An index out
        /// of range surfaces as the list's own exception, not ClientException.
        /// </summary>
        public virtual string MetadataKey(int index) {
            string ret = ((MetadataEntry)theNativeObject.y()[index]).Name();
            return ret;
        }

        /// <summary>
        /// Renames the entry at index in place; the try only translates EdiException from SetName.
        /// </summary>
        public virtual void MetadataKey(int index, string value) {
            try {
                ((MetadataEntry)theNativeObject.y()[index]).SetName(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Same entry lookup as MetadataKey, returning the entry's Value.
        /// </summary>
        public virtual string MetadataValue(int index) {
            string ret = ((MetadataEntry)theNativeObject.y()[index]).Value();
            return ret;
        }

        /// <summary>
        /// Changes the entry's value in place through SetValue.
        /// </summary>
        public virtual void MetadataValue(int index, string value) {
            try {
                ((MetadataEntry)theNativeObject.y()[index]).SetValue(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Returns the array from the core; this layer takes no copy on the way out.
        /// </summary>
        public virtual byte[] Content() {
            byte[] ret = theNativeObject.n();
            return ret;
        }

        /// <summary>
        /// Passes the caller's array with no Clone at this layer, unlike PutBytesObject and the
        /// certificate data setters, which clone first.
        /// </summary>
        public virtual void Content(byte[] value) {
            try {
                theNativeObject.y(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// The slice goes through ByteConverter.BQ with the offset and count, and the result
        /// reaches the same y call as the whole-array overload. Any exception from that step other
        /// than EdiException escapes unwrapped.
        /// </summary>
        public virtual void Content(byte[] value, int offset, int count) {
            try {
                theNativeObject.y(ByteConverter.BQ(value, offset, count));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// The text goes through TextCodec2.V together with the core's current ov() value, and the
        /// result is stored through y like the byte overloads. The bytes produced can therefore
        /// depend on what ov() returns at call time.
        /// </summary>
        public virtual void Content(String value) {
            try {
                theNativeObject.y(TextCodec2.V(value, theNativeObject.ov()));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read through X; the setter writes through f.
        /// </summary>
        public virtual string ContentType() {
            string ret = theNativeObject.X();
            return ret;
        }

        /// <summary>
        /// Forwarded unchanged; no format check on the content type here.
        /// </summary>
        public virtual void ContentType(string value) {
            try {
                theNativeObject.f(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read through e; the setter uses the string j overload, whose integer twin is
        /// EncryptionAlgorithm's setter.
        /// </summary>
        public virtual string ContentEncoding() {
            string ret = theNativeObject.e();
            return ret;
        }

        /// <summary>
        /// A string argument selects the j overload; an int would reach the encryption algorithm
        /// instead.
        /// </summary>
        public virtual void ContentEncoding(string value) {
            try {
                theNativeObject.j(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read through L; the setter writes through b.
        /// </summary>
        public virtual string ContentDisposition() {
            string ret = theNativeObject.L();
            return ret;
        }

        public virtual void ContentDisposition(string value) {
            try {
                theNativeObject.b(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Listing accessors index the list returned by I(), cast the entry to ObjectInfo and read
        /// one member; this one returns IsActive. None has a try block, so a bad index or cast
        /// fails with its own exception rather than ClientException.
        /// </summary>
        public virtual bool ObjectIsFolder(int index) {
            bool ret = ((ObjectInfo)theNativeObject.I()[index]).IsActive();
            return ret;
        }

        /// <summary>
        /// Returns the entry's ContentType member.
        /// </summary>
        public virtual string ObjectKey(int index) {
            string ret = ((ObjectInfo)theNativeObject.I()[index]).ContentType();
            return ret;
        }

        /// <summary>
        /// Returns the entry's ContentEncoding member.
        /// </summary>
        public virtual string ObjectEtag(int index) {
            string ret = ((ObjectInfo)theNativeObject.I()[index]).ContentEncoding();
            return ret;
        }

        /// <summary>
        /// Returns the entry's IsEnabled flag.
        /// </summary>
        public virtual bool ObjectIsLatest(int index) {
            bool ret = ((ObjectInfo)theNativeObject.I()[index]).IsEnabled();
            return ret;
        }

        /// <summary>
        /// Returns the entry's ContentLanguage member.
        /// </summary>
        public virtual string ObjectOwnerId(int index) {
            string ret = ((ObjectInfo)theNativeObject.I()[index]).ContentLanguage();
            return ret;
        }

        /// <summary>
        /// Returns the entry's CacheControl member.
        /// </summary>
        public virtual string ObjectStorageClass(int index) {
            string ret = ((ObjectInfo)theNativeObject.I()[index]).CacheControl();
            return ret;
        }

        /// <summary>
        /// Returns the entry's ContentDisposition member.
        /// </summary>
        public virtual string ObjectVersionId(int index) {
            string ret = ((ObjectInfo)theNativeObject.I()[index]).ContentDisposition();
            return ret;
        }

        /// <summary>
        /// Returns the entry's ContentLength as a long, so sizes above the int range are kept.
        /// </summary>
        public virtual long ObjectSize(int index) {
            long ret = ((ObjectInfo)theNativeObject.I()[index]).ContentLength();
            return ret;
        }

        /// <summary>
        /// Returns the entry's ETag member.
        /// </summary>
        public virtual string ObjectLastModified(int index) {
            string ret = ((ObjectInfo)theNativeObject.I()[index]).ETag();
            return ret;
        }

        /// <summary>
        /// Returns the entry's Location member.
        /// </summary>
        public virtual string ObjectChecksum(int index) {
            string ret = ((ObjectInfo)theNativeObject.I()[index]).Location();
            return ret;
        }

        /// <summary>
        /// Returns the entry's Expires member.
        /// </summary>
        public virtual string ObjectOwnerName(int index) {
            string ret = ((ObjectInfo)theNativeObject.I()[index]).Expires();
            return ret;
        }

        /// <summary>
        /// Read through pD; the setter writes through nn.
        /// </summary>
        public virtual string EncryptionKeyId() {
            string ret = theNativeObject.pD();
            return ret;
        }

        public virtual void EncryptionKeyId(string value) {
            try {
                theNativeObject.nn(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read through the BlobClientCore view as zl; the setter calls V with a bool on the
        /// field's own type, the same call the constructor makes with false.
        /// </summary>
        public virtual bool UseChunkedUpload() {
            bool ret = ((BlobClientCore)theNativeObject).zl();
            return ret;
        }

        /// <summary>
        /// The bool argument selects this V overload rather than the string one AccessKey uses.
        /// </summary>
        public virtual void UseChunkedUpload(bool value) {
            try {
                theNativeObject.V(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Header accessors index the list returned by RG() and cast the entry to AttachmentItem.
        /// Names are read with G and written with A; values are read with r and written with b.
        /// </summary>
        public virtual string HeaderName(int index) {
            string ret = ((AttachmentItem)theNativeObject.RG()[index]).G();
            return ret;
        }

        /// <summary>
        /// Changes the name of the existing entry at index; no entry is added.
        /// </summary>
        public virtual void HeaderName(int index, string value) {
            try {
                ((AttachmentItem)theNativeObject.RG()[index]).A(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Same lookup as HeaderName, reading through r.
        /// </summary>
        public virtual string HeaderValue(int index) {
            string ret = ((AttachmentItem)theNativeObject.RG()[index]).r();
            return ret;
        }

        /// <summary>
        /// Changes the value of the existing entry at index through b.
        /// </summary>
        public virtual void HeaderValue(int index, string value) {
            try {
                ((AttachmentItem)theNativeObject.RG()[index]).b(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read through pw; the setter writes through nd.
        /// </summary>
        public virtual string ServiceVersion() {
            string ret = theNativeObject.pw();
            return ret;
        }

        public virtual void ServiceVersion(string value) {
            try {
                theNativeObject.nd(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Summary accessors index the list returned by pU(), cast the entry to RequestInfo and
        /// read one member; this one returns Host. They are read-only and unguarded, so a bad index
        /// fails with the list's own exception.
        /// </summary>
        public virtual string ObjectSummaryKey(int index) {
            string ret = ((RequestInfo)theNativeObject.pU()[index]).Host();
            return ret;
        }

        /// <summary>
        /// Returns the entry's Query member.
        /// </summary>
        public virtual string ObjectSummaryEtag(int index) {
            string ret = ((RequestInfo)theNativeObject.pU()[index]).Query();
            return ret;
        }

        /// <summary>
        /// Returns the entry's Path member.
        /// </summary>
        public virtual string ObjectSummaryOwner(int index) {
            string ret = ((RequestInfo)theNativeObject.pU()[index]).Path();
            return ret;
        }

        /// <summary>
        /// Returns the entry's Fragment member.
        /// </summary>
        public virtual string ObjectSummaryStorageClass(int index) {
            string ret = ((RequestInfo)theNativeObject.pU()[index]).Fragment();
            return ret;
        }

        /// <summary>
        /// Returns the entry's UserInfo member.
        /// </summary>
        public virtual string ObjectSummaryDisplayName(int index) {
            string ret = ((RequestInfo)theNativeObject.pU()[index]).UserInfo();
            return ret;
        }

        /// <summary>
        /// The index selects the entry, and the value returned is that entry's StatusCode.
        /// </summary>
        public virtual int ObjectSummaryCount(int index) {
            int ret = ((RequestInfo)theNativeObject.pU()[index]).StatusCode();
            return ret;
        }

        /// <summary>
        /// Returns the entry's ContentLength as a long.
        /// </summary>
        public virtual long ObjectSummarySize(int index) {
            long ret = ((RequestInfo)theNativeObject.pU()[index]).ContentLength();
            return ret;
        }

        /// <summary>
        /// The AddPart overloads each build a new AuthorizationEntry and pass it to jP. They differ
        /// only in which AuthorizationEntry constructor runs; this one uses the parameterless one.
        /// </summary>
        public virtual void AddEmptyPart() {
            try {
                theNativeObject.jP(new AuthorizationEntry());
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Two-argument AuthorizationEntry, with the string and int passed in order.
        /// </summary>
        public virtual void AddPart(string value1, int value2) {
            try {
                theNativeObject.jP(new AuthorizationEntry(value1, value2));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Four-argument AuthorizationEntry; the arguments are not checked at this layer.
        /// </summary>
        public virtual void AddPart(string value1, int value2, string value3, string value4) {
            try {
                theNativeObject.jP(new AuthorizationEntry(value1, value2, value3, value4));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        public virtual bool HasAuthentication() {
            try {
                return theNativeObject.bP() == null;
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Authentication settings live on the object returned by bP(), which these accessors
        /// dereference unchecked. A null from bP() becomes NullReferenceException, and the setters
        /// do not translate it.
        /// </summary>
        public virtual int AuthenticationScheme() {
            int ret = theNativeObject.bP().n();
            return ret;
        }

        /// <summary>
        /// Six known codes from 0 to 5; for example, 3 gives "NONE" and 5 gives "NEGOTIATE".
        /// Unknown codes end as ClientException.
        /// </summary>
        public virtual string AuthenticationSchemeName() {
            int val;
            try
            {
                val = this.AuthenticationScheme();
    
                switch (val)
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
                    throw new EdiException("The Enum value '" + val + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Any int is passed to the bP() object; the name table is not consulted on this path.
        /// </summary>
        public virtual void AuthenticationScheme(int value)
        {
            try
            {
                theNativeObject.bP().U(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Example: "ntlm" becomes 4 and "basic" becomes 0. A null or unknown name ends as
        /// ClientException.
        /// </summary>
        public virtual void AuthenticationScheme(string value)
        {
            try {
                if (value == null)     
                    throw new EdiException("The Enum string value can't be null.");
    
                switch (value.ToUpper())
                {
            
                    case "BASIC":
                      AuthenticationScheme(0);
            break;
                    case "DIGEST":
                      AuthenticationScheme(1);
            break;
                    case "PROPRIETARY":
                      AuthenticationScheme(2);
            break;
                    case "NONE":
                      AuthenticationScheme(3);
            break;
                    case "NTLM":
                      AuthenticationScheme(4);
            break;
                    case "NEGOTIATE":
                      AuthenticationScheme(5);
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
        /// Flag read from the bP() object through w.
        /// </summary>
        public virtual bool AuthenticationEnabled() {
            bool ret = theNativeObject.bP().w();
            return ret;
        }

        /// <summary>
        /// Written through q on the bP() object.
        /// </summary>
        public virtual void AuthenticationEnabled(bool value) {
            try {
                theNativeObject.bP().q(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Realm read through X on the bP() object.
        /// </summary>
        public virtual string AuthenticationRealm() {
            string ret = theNativeObject.bP().X();
            return ret;
        }

        public virtual void AuthenticationRealm(string value) {
            try {
                theNativeObject.bP().K(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Port read from the bP() object; no range check in either direction.
        /// </summary>
        public virtual int AuthenticationPort() {
            int ret = theNativeObject.bP().U();
            return ret;
        }

        /// <summary>
        /// The int is forwarded as given.
        /// </summary>
        public virtual void AuthenticationPort(int value) {
            try {
                theNativeObject.bP().s(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// User name read through K on the bP() object.
        /// </summary>
        public virtual string AuthenticationUser() {
            string ret = theNativeObject.bP().K();
            return ret;
        }

        public virtual void AuthenticationUser(string value) {
            try {
                theNativeObject.bP().H(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Kept on the bP() object alongside the authentication settings.
        /// </summary>
        public virtual int TunnelModeCode() {
            int ret = theNativeObject.bP().t();
            return ret;
        }

        /// <summary>
        /// Codes 0 to 3 map to names here. The same names mean different codes in other tables:
        /// "NEVER" is 2 here but 0 for redirects, so a name alone does not identify a code.
        /// </summary>
        public virtual string TunnelModeName() {
            int val;
            try
            {
                val = this.TunnelModeCode();
    
                switch (val)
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
                    throw new EdiException("The Enum value '" + val + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Written through M on the bP() object, with no range check.
        /// </summary>
        public virtual void TunnelMode(int value)
        {
            try
            {
                theNativeObject.bP().M(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Example: "automatic" becomes 0 and "tunnel" becomes 3.
        /// </summary>
        public virtual void TunnelMode(string value)
        {
            try {
                if (value == null)     
                    throw new EdiException("The Enum string value can't be null.");
    
                switch (value.ToUpper())
                {
            
                    case "AUTOMATIC":
                      TunnelMode(0);
            break;
                    case "ALWAYS":
                      TunnelMode(1);
            break;
                    case "NEVER":
                      TunnelMode(2);
            break;
                    case "TUNNEL":
                      TunnelMode(3);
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
        /// Password read through O on the bP() object, returned as stored.
        /// </summary>
        public virtual string AuthenticationPassword() {
            string ret = theNativeObject.bP().O();
            return ret;
        }

        public virtual void AuthenticationPassword(string value) {
            try {
                theNativeObject.bP().b(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Tag accessors index the list returned by ps() and cast the entry to QueryParameter. Keys
        /// are read with f and written with c; values are read with b and written with n.
        /// </summary>
        public virtual string TagKey(int index) {
            string ret = ((QueryParameter)theNativeObject.ps()[index]).f();
            return ret;
        }

        /// <summary>
        /// Changes the key of the existing entry at index; no entry is added.
        /// </summary>
        public virtual void TagKey(int index, string value) {
            try {
                ((QueryParameter)theNativeObject.ps()[index]).c(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Same lookup as TagKey, reading the value.
        /// </summary>
        public virtual string TagValue(int index) {
            string ret = ((QueryParameter)theNativeObject.ps()[index]).b();
            return ret;
        }

        public virtual void TagValue(int index, string value) {
            try {
                ((QueryParameter)theNativeObject.ps()[index]).n(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read through pH; the setter writes through nl.
        /// </summary>
        public virtual string Domain() {
            string ret = theNativeObject.pH();
            return ret;
        }

        public virtual void Domain(string value) {
            try {
                theNativeObject.nl(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read-only, through pM.
        /// </summary>
        public virtual string Protocol() {
            string ret = theNativeObject.pM();
            return ret;
        }

        /// <summary>
        /// Write-only in this class; the constructor seeds it with the same call.
        /// </summary>
        public virtual void Region(string value) {
            try {
                theNativeObject.nH(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read through pt; the setter writes through nK, which the constructor seeds with an empty
        /// string.
        /// </summary>
        public virtual string Host() {
            string ret = theNativeObject.pt();
            return ret;
        }

        /// <summary>
        /// Same call the constructor makes during setup.
        /// </summary>
        public virtual void Host(string value) {
            try {
                theNativeObject.nK(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Raw provider code, with no range check.
        /// </summary>
        public virtual int ProviderCode() {
            int ret = theNativeObject.Ut();
            return ret;
        }

        /// <summary>
        /// Codes 0 to 12 and 255 are named; 13 to 254 are not and raise ClientException. For
        /// example, 255 gives "CUSTOM" and 3 gives "WASABI".
        /// </summary>
        public virtual string ProviderName() {
            int val;
            try
            {
                val = this.ProviderCode();
    
                switch (val)
                {
            
                    case 0:
                      return "AMAZON_S3";
            
                    case 1:
                      return "DIGITAL_OCEAN";
            
                    case 2:
                      return "GOOGLE_STORAGE";
            
                    case 3:
                      return "WASABI";
            
                    case 4:
                      return "BACKBLAZE_B2";
            
                    case 5:
                      return "HUAWEI";
            
                    case 6:
                      return "ALIBABA";
            
                    case 7:
                      return "IBM";
            
                    case 8:
                      return "ORACLE";
            
                    case 9:
                      return "LINODE";
            
                    case 10:
                      return "CLOUDFLARE_R2";
            
                    case 11:
                      return "SEAGATE_LYVE_CLOUD";
            
                    case 12:
                      return "OORT_DSS";
            
                    // The only code outside the 0 to 12 run; the string setter stores 255 for
                    // "CUSTOM".
                    case 255:
                      return "CUSTOM";
                    default:
                    throw new EdiException("The Enum value '" + val + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Passes any int to dV. If the core stores a value outside the table, ProviderName will
        /// raise ClientException when it reads that value back.
        /// </summary>
        public virtual void Provider(int value)
        {
            try
            {
                theNativeObject.dV(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Example: "cloudflare_r2" becomes 10 and "custom" becomes 255.
        /// </summary>
        public virtual void Provider(string value)
        {
            try {
                if (value == null)     
                    throw new EdiException("The Enum string value can't be null.");
    
                switch (value.ToUpper())
                {
            
                    case "AMAZON_S3":
                      Provider(0);
            break;
                    case "DIGITAL_OCEAN":
                      Provider(1);
            break;
                    case "GOOGLE_STORAGE":
                      Provider(2);
            break;
                    case "WASABI":
                      Provider(3);
            break;
                    case "BACKBLAZE_B2":
                      Provider(4);
            break;
                    case "HUAWEI":
                      Provider(5);
            break;
                    case "ALIBABA":
                      Provider(6);
            break;
                    case "IBM":
                      Provider(7);
            break;
                    case "ORACLE":
                      Provider(8);
            break;
                    case "LINODE":
                      Provider(9);
            break;
                    case "CLOUDFLARE_R2":
                      Provider(10);
            break;
                    case "SEAGATE_LYVE_CLOUD":
                      Provider(11);
            break;
                    case "OORT_DSS":
                      Provider(12);
            break;
                    case "CUSTOM":
                      Provider(255);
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
        /// The Put overloads each build one KeyMaterial and hand it to ddY; they differ only in
        /// which KeyMaterial constructor runs. Byte-array arguments are cloned first, so the caller
        /// can reuse its array afterwards without changing the array passed on.
        /// </summary>
        public virtual void PutEmptyObject() {
            try {
                theNativeObject.ddY(new KeyMaterial());
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// One string argument goes to KeyMaterial unchanged.
        /// </summary>
        public virtual void PutTextObject(string value1) {
            try {
                theNativeObject.ddY(new KeyMaterial(value1));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Clone runs only after the null test, so a null array is passed on as null instead of
        /// failing.
        /// </summary>
        public virtual void PutBytesObject(byte[] value1) {
            try {
                theNativeObject.ddY(new KeyMaterial(value1 == null ? null : (byte[])value1.Clone()));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Integer first, then three strings, in that order.
        /// </summary>
        public virtual void PutCustomObject(int value1, string value2, string value3, string value4) {
            try {
                theNativeObject.ddY(new KeyMaterial(value1, value2, value3, value4));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Five-argument form; the fifth string is the only difference from the four-string
        /// overload.
        /// </summary>
        public virtual void PutCustomObjectWithMeta(int value1, string value2, string value3, string value4, string value5) {
            try {
                theNativeObject.ddY(new KeyMaterial(value1, value2, value3, value4, value5));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Only the fourth argument is an array, so only it is cloned.
        /// </summary>
        public virtual void PutCustomObject(int value1, string value2, string value3, byte[] value4) {
            try {
                theNativeObject.ddY(new KeyMaterial(value1, value2, value3, value4 == null ? null : (byte[])value4.Clone()));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Here the second argument is the array, cloned when non-null.
        /// </summary>
        public virtual void PutCustomObject(int value1, byte[] value2, string value3, string value4) {
            try {
                theNativeObject.ddY(new KeyMaterial(value1, value2 == null ? null : (byte[])value2.Clone(), value3, value4));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Same as the previous overload, plus a fifth string.
        /// </summary>
        public virtual void PutCustomObjectWithMeta(int value1, byte[] value2, string value3, string value4, string value5) {
            try {
                theNativeObject.ddY(new KeyMaterial(value1, value2 == null ? null : (byte[])value2.Clone(), value3, value4, value5));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Both arrays are cloned independently, each with its own null test.
        /// </summary>
        public virtual void PutCustomObject(int value1, byte[] value2, string value3, byte[] value4) {
            try {
                theNativeObject.ddY(new KeyMaterial(value1, value2 == null ? null : (byte[])value2.Clone(), value3, value4 == null ? null : (byte[])value4.Clone()));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        public virtual bool HasClientCertificate() {
            try {
                return theNativeObject.pu() == null;
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Client certificate accessors go through the object returned by pu(). The signing group
        /// uses UJ() and the trust group UM() on the ChannelCore view, and all three groups call
        /// the same member names on those objects. A change to one group's wiring usually has a
        /// twin in the other two.
        /// </summary>
        public virtual string ClientCertificateSubject() {
            string ret = theNativeObject.pu().dWW();
            return ret;
        }

        /// <summary>
        /// Returned as the pu() object hands it back, with no clone on the way out, although the
        /// setters clone on the way in.
        /// </summary>
        public virtual byte[] ClientCertificateData() {
            byte[] ret = theNativeObject.pu().ddu();
            return ret;
        }

        /// <summary>
        /// Clones a non-null array before passing it, unlike Content(byte[]).
        /// </summary>
        public virtual void ClientCertificateData(byte[] value) {
            try {
                theNativeObject.pu().K(value == null ? null : (byte[])value.Clone());
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// The slice goes through ByteConverter.BQ with the offset and count, then reaches the same
        /// K call.
        /// </summary>
        public virtual void ClientCertificateData(byte[] value, int offset, int count) {
            try {
                theNativeObject.pu().K(ByteConverter.BQ(value, offset, count));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// The string goes through ByteConverter.sQ before reaching the same K call as the byte
        /// overloads.
        /// </summary>
        public virtual void ClientCertificateData(String value) {
            try {
                theNativeObject.pu().K(ByteConverter.sQ(value));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read through dWi on the pu() object.
        /// </summary>
        public virtual string ClientCertificateThumbprint() {
            string ret = theNativeObject.pu().dWi();
            return ret;
        }

        /// <summary>
        /// Read through dWm on the pu() object.
        /// </summary>
        public virtual string ClientCertificateIssuer() {
            string ret = theNativeObject.pu().dWm();
            return ret;
        }

        /// <summary>
        /// Write-only here; passed to y on the pu() object.
        /// </summary>
        public virtual void ClientCertificatePassphrase(string value) {
            try {
                theNativeObject.pu().y(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read through dih on the pu() object.
        /// </summary>
        public virtual string ClientCertificateSerialNumber() {
            string ret = theNativeObject.pu().dih();
            return ret;
        }

        public virtual string ClientCertificateAlias() {
            string ret = theNativeObject.pu().dik();
            return ret;
        }

        /// <summary>
        /// Returned as a string, so callers parse it themselves.
        /// </summary>
        public virtual string ClientCertificateExpiryDate() {
            string ret = theNativeObject.pu().diR();
            return ret;
        }

        public virtual string ClientCertificateKeyName() {
            string ret = theNativeObject.pu().dWR();
            return ret;
        }

        public virtual string ClientCertificateFingerprint() {
            string ret = theNativeObject.pu().dWB();
            return ret;
        }

        /// <summary>
        /// Flag read through dWS on the pu() object.
        /// </summary>
        public virtual bool ClientCertificateIsValid() {
            bool ret = theNativeObject.pu().dWS();
            return ret;
        }

        public virtual string ClientCertificateIssuerName() {
            string ret = theNativeObject.pu().dWl();
            return ret;
        }

        /// <summary>
        /// Read through dWN on the pu() object.
        /// </summary>
        public virtual string ClientCertificateAlgorithm() {
            string ret = theNativeObject.pu().dWN();
            return ret;
        }

        public virtual string ClientCertificateUsage() {
            string ret = theNativeObject.pu().dWx();
            return ret;
        }

        public virtual void ClientCertificateUsage(string value) {
            try {
                theNativeObject.pu().j(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Version as an int, read through dWY.
        /// </summary>
        public virtual int ClientCertificateVersion() {
            int ret = theNativeObject.pu().dWY();
            return ret;
        }

        /// <summary>
        /// Read through dWa on the pu() object.
        /// </summary>
        public virtual string ClientCertificatePath() {
            string ret = theNativeObject.pu().dWa();
            return ret;
        }

        /// <summary>
        /// Read through dWF on the pu() object.
        /// </summary>
        public virtual string ClientCertificatePassword() {
            string ret = theNativeObject.pu().dWF();
            return ret;
        }

        /// <summary>
        /// Returned as the pu() object hands it back, with no clone on the way out.
        /// </summary>
        public virtual byte[] ClientCertificateKeyData() {
            byte[] ret = theNativeObject.pu().ddS();
            return ret;
        }

        /// <summary>
        /// Clones a non-null array before passing it to H.
        /// </summary>
        public virtual void ClientCertificateKeyData(byte[] value) {
            try {
                theNativeObject.pu().H(value == null ? null : (byte[])value.Clone());
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Slice overload, converted with ByteConverter.BQ before H.
        /// </summary>
        public virtual void ClientCertificateKeyData(byte[] value, int offset, int count) {
            try {
                theNativeObject.pu().H(ByteConverter.BQ(value, offset, count));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// The string goes through ByteConverter.sQ before the same H call.
        /// </summary>
        public virtual void ClientCertificateKeyData(String value) {
            try {
                theNativeObject.pu().H(ByteConverter.sQ(value));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read through ddB; the setter writes through X.
        /// </summary>
        public virtual string ClientCertificateDescription() {
            string ret = theNativeObject.pu().ddB();
            return ret;
        }

        public virtual void ClientCertificateDescription(string value) {
            try {
                theNativeObject.pu().X(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Raw format code, with no range check.
        /// </summary>
        public virtual int ClientCertificateFormatCode() {
            int ret = theNativeObject.pu().ddN();
            return ret;
        }

        /// <summary>
        /// 25 names: codes 0 to 23, plus 99 for AUTO. The signing and trust groups repeat the same
        /// table, so edits must be made in all three copies.
        /// </summary>
        public virtual string ClientCertificateFormat() {
            int val;
            try
            {
                val = this.ClientCertificateFormatCode();
    
                switch (val)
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
            
                    // The only code outside the 0 to 23 run.
                    case 99:
                      return "AUTO";
                    default:
                    throw new EdiException("The Enum value '" + val + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Any int is passed on; names are not consulted here.
        /// </summary>
        public virtual void ClientCertificateFormat(int value)
        {
            try
            {
                theNativeObject.pu().n(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Example: "pemkey_file" becomes 6 and "auto" becomes 99. A null or unknown name ends as
        /// ClientException.
        /// </summary>
        public virtual void ClientCertificateFormat(string value)
        {
            try {
                if (value == null)     
                    throw new EdiException("The Enum string value can't be null.");
    
                switch (value.ToUpper())
                {
            
                    case "USER":
                      this.ClientCertificateFormat(0);
            break;
                    case "MACHINE":
                      this.ClientCertificateFormat(1);
            break;
                    case "PFXFILE":
                      this.ClientCertificateFormat(2);
            break;
                    case "PFXBLOB":
                      this.ClientCertificateFormat(3);
            break;
                    case "JKSFILE":
                      this.ClientCertificateFormat(4);
            break;
                    case "JKSBLOB":
                      this.ClientCertificateFormat(5);
            break;
                    case "PEMKEY_FILE":
                      this.ClientCertificateFormat(6);
            break;
                    case "PEMKEY_BLOB":
                      this.ClientCertificateFormat(7);
            break;
                    case "PUBLIC_KEY_FILE":
                      this.ClientCertificateFormat(8);
            break;
                    case "PUBLIC_KEY_BLOB":
                      this.ClientCertificateFormat(9);
            break;
                    case "SSHPUBLIC_KEY_BLOB":
                      this.ClientCertificateFormat(10);
            break;
                    case "P7BFILE":
                      this.ClientCertificateFormat(11);
            break;
                    case "P7BBLOB":
                      this.ClientCertificateFormat(12);
            break;
                    case "SSHPUBLIC_KEY_FILE":
                      this.ClientCertificateFormat(13);
            break;
                    case "PPKFILE":
                      this.ClientCertificateFormat(14);
            break;
                    case "PPKBLOB":
                      this.ClientCertificateFormat(15);
            break;
                    case "XMLFILE":
                      this.ClientCertificateFormat(16);
            break;
                    case "XMLBLOB":
                      this.ClientCertificateFormat(17);
            break;
                    case "JWKFILE":
                      this.ClientCertificateFormat(18);
            break;
                    case "JWKBLOB":
                      this.ClientCertificateFormat(19);
            break;
                    case "SECURITY_KEY":
                      this.ClientCertificateFormat(20);
            break;
                    case "BCFKSFILE":
                      this.ClientCertificateFormat(21);
            break;
                    case "BCFKSBLOB":
                      this.ClientCertificateFormat(22);
            break;
                    case "PKCS11":
                      this.ClientCertificateFormat(23);
            break;
                    case "AUTO":
                      this.ClientCertificateFormat(99);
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
        /// Read through dWh; the setter writes through U on the pu() object.
        /// </summary>
        public virtual string ClientCertificateFriendlyName() {
            string ret = theNativeObject.pu().dWh();
            return ret;
        }

        public virtual void ClientCertificateFriendlyName(string value) {
            try {
                theNativeObject.pu().U(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read-only, through dda.
        /// </summary>
        public virtual string ClientCertificateStore() {
            string ret = theNativeObject.pu().dda();
            return ret;
        }

        /// <summary>
        /// Read through dWo on the pu() object.
        /// </summary>
        public virtual string ClientCertificateCommonName() {
            string ret = theNativeObject.pu().dWo();
            return ret;
        }

        public virtual string ClientCertificateOrganization() {
            string ret = theNativeObject.pu().dWp();
            return ret;
        }

        public virtual string ClientCertificateEmail() {
            string ret = theNativeObject.pu().dWv();
            return ret;
        }

        /// <summary>
        /// Read through dWz; the setter writes through b.
        /// </summary>
        public virtual string ClientCertificateLocation() {
            string ret = theNativeObject.pu().dWz();
            return ret;
        }

        /// <summary>
        /// Forwarded as given; no path check here.
        /// </summary>
        public virtual void ClientCertificateLocation(string value) {
            try {
                theNativeObject.pu().b(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read through dim on the pu() object.
        /// </summary>
        public virtual int ClientCertificateKeyLength() {
            int ret = theNativeObject.pu().dim();
            return ret;
        }

        /// <summary>
        /// Forwarded without a range check.
        /// </summary>
        public virtual void ClientCertificateKeyLength(int value) {
            try {
                theNativeObject.pu().nV(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read-only, through did.
        /// </summary>
        public virtual string ClientCertificateKeyType() {
            string ret = theNativeObject.pu().did();
            return ret;
        }

        /// <summary>
        /// Passes a KeyMaterial built with no arguments to sQ, the same path the
        /// SetSigningCertificate overloads use with filled-in KeyMaterial.
        /// </summary>
        public virtual void ResetSigningCertificate() {
            try {
                theNativeObject.sQ(new KeyMaterial());
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// The string goes straight into KeyMaterial.
        /// </summary>
        public virtual void SetSigningCertificate(string value) {
            try {
                theNativeObject.sQ(new KeyMaterial(value));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// A non-null array is cloned first; null stays null.
        /// </summary>
        public virtual void SetSigningCertificate(byte[] value) {
            try {
                theNativeObject.sQ(new KeyMaterial(value == null ? null : (byte[])value.Clone()));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Four-argument form, all strings after the int.
        /// </summary>
        public virtual void SetSigningCertificate(int value1, string value2, string value3, string value4) {
            try {
                theNativeObject.sQ(new KeyMaterial(value1, value2, value3, value4));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Five-argument form, with an extra trailing string.
        /// </summary>
        public virtual void SetSigningCertificate(int value1, string value2, string value3, string value4, string value5) {
            try {
                theNativeObject.sQ(new KeyMaterial(value1, value2, value3, value4, value5));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Only the trailing array is cloned.
        /// </summary>
        public virtual void SetSigningCertificate(int value1, string value2, string value3, byte[] value4) {
            try {
                theNativeObject.sQ(new KeyMaterial(value1, value2, value3, value4 == null ? null : (byte[])value4.Clone()));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Only the second argument is an array, and only it is cloned.
        /// </summary>
        public virtual void SetSigningCertificate(int value1, byte[] value2, string value3, string value4) {
            try {
                theNativeObject.sQ(new KeyMaterial(value1, value2 == null ? null : (byte[])value2.Clone(), value3, value4));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Array second, plus three strings.
        /// </summary>
        public virtual void SetSigningCertificate(int value1, byte[] value2, string value3, string value4, string value5) {
            try {
                theNativeObject.sQ(new KeyMaterial(value1, value2 == null ? null : (byte[])value2.Clone(), value3, value4, value5));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Both arrays are cloned, each after its own null test.
        /// </summary>
        public virtual void SetSigningCertificate(int value1, byte[] value2, string value3, byte[] value4) {
            try {
                theNativeObject.sQ(new KeyMaterial(value1, value2 == null ? null : (byte[])value2.Clone(), value3, value4 == null ? null : (byte[])value4.Clone()));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        public virtual bool HasSigningCertificate() {
            try {
                return ((ChannelCore)theNativeObject).UJ() == null;
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Signing accessors cast the core to ChannelCore and use UJ(). On the field's own type, UJ
        /// is a different member whose result HasBucketConfig returns as a bool, so removing the
        /// cast would change which member is called.
        /// </summary>
        public virtual string SigningCertificateSubject() {
            string ret = ((ChannelCore)theNativeObject).UJ().dWW();
            return ret;
        }

        /// <summary>
        /// No clone on the way out, unlike the setters.
        /// </summary>
        public virtual byte[] SigningCertificateData() {
            byte[] ret = ((ChannelCore)theNativeObject).UJ().ddu();
            return ret;
        }

        /// <summary>
        /// Clones a non-null array before passing it to K.
        /// </summary>
        public virtual void SigningCertificateData(byte[] value) {
            try {
                ((ChannelCore)theNativeObject).UJ().K(value == null ? null : (byte[])value.Clone());
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        public virtual void SigningCertificateData(byte[] value, int offset, int count) {
            try {
                ((ChannelCore)theNativeObject).UJ().K(ByteConverter.BQ(value, offset, count));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        public virtual void SigningCertificateData(String value) {
            try {
                ((ChannelCore)theNativeObject).UJ().K(ByteConverter.sQ(value));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read through dWi on the UJ() object.
        /// </summary>
        public virtual string SigningCertificateThumbprint() {
            string ret = ((ChannelCore)theNativeObject).UJ().dWi();
            return ret;
        }

        public virtual string SigningCertificateIssuer() {
            string ret = ((ChannelCore)theNativeObject).UJ().dWm();
            return ret;
        }

        /// <summary>
        /// Write-only here; passed to y on the UJ() object.
        /// </summary>
        public virtual void SigningCertificatePassphrase(string value) {
            try {
                ((ChannelCore)theNativeObject).UJ().y(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        public virtual string SigningCertificateSerialNumber() {
            string ret = ((ChannelCore)theNativeObject).UJ().dih();
            return ret;
        }

        public virtual string SigningCertificateAlias() {
            string ret = ((ChannelCore)theNativeObject).UJ().dik();
            return ret;
        }

        public virtual string SigningCertificateExpiryDate() {
            string ret = ((ChannelCore)theNativeObject).UJ().diR();
            return ret;
        }

        public virtual string SigningCertificateKeyName() {
            string ret = ((ChannelCore)theNativeObject).UJ().dWR();
            return ret;
        }

        public virtual string SigningCertificateFingerprint() {
            string ret = ((ChannelCore)theNativeObject).UJ().dWB();
            return ret;
        }

        /// <summary>
        /// Flag read through dWS on the UJ() object.
        /// </summary>
        public virtual bool SigningCertificateIsValid() {
            bool ret = ((ChannelCore)theNativeObject).UJ().dWS();
            return ret;
        }

        public virtual string SigningCertificateIssuerName() {
            string ret = ((ChannelCore)theNativeObject).UJ().dWl();
            return ret;
        }

        public virtual string SigningCertificateAlgorithm() {
            string ret = ((ChannelCore)theNativeObject).UJ().dWN();
            return ret;
        }

        public virtual string SigningCertificateUsage() {
            string ret = ((ChannelCore)theNativeObject).UJ().dWx();
            return ret;
        }

        public virtual void SigningCertificateUsage(string value) {
            try {
                ((ChannelCore)theNativeObject).UJ().j(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Version as an int, read through dWY.
        /// </summary>
        public virtual int SigningCertificateVersion() {
            int ret = ((ChannelCore)theNativeObject).UJ().dWY();
            return ret;
        }

        public virtual string SigningCertificatePath() {
            string ret = ((ChannelCore)theNativeObject).UJ().dWa();
            return ret;
        }

        public virtual string SigningCertificatePassword() {
            string ret = ((ChannelCore)theNativeObject).UJ().dWF();
            return ret;
        }

        /// <summary>
        /// No clone on the way out.
        /// </summary>
        public virtual byte[] SigningCertificateKeyData() {
            byte[] ret = ((ChannelCore)theNativeObject).UJ().ddS();
            return ret;
        }

        /// <summary>
        /// Clones a non-null array before H.
        /// </summary>
        public virtual void SigningCertificateKeyData(byte[] value) {
            try {
                ((ChannelCore)theNativeObject).UJ().H(value == null ? null : (byte[])value.Clone());
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        public virtual void SigningCertificateKeyData(byte[] value, int offset, int count) {
            try {
                ((ChannelCore)theNativeObject).UJ().H(ByteConverter.BQ(value, offset, count));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        public virtual void SigningCertificateKeyData(String value) {
            try {
                ((ChannelCore)theNativeObject).UJ().H(ByteConverter.sQ(value));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        public virtual string SigningCertificateDescription() {
            string ret = ((ChannelCore)theNativeObject).UJ().ddB();
            return ret;
        }

        public virtual void SigningCertificateDescription(string value) {
            try {
                ((ChannelCore)theNativeObject).UJ().X(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Raw format code from the UJ() object.
        /// </summary>
        public virtual int SigningCertificateFormatCode() {
            int ret = ((ChannelCore)theNativeObject).UJ().ddN();
            return ret;
        }

        /// <summary>
        /// Same 25-name table as the client and trust groups; for example, 3 gives "PFXBLOB".
        /// Unknown codes end as ClientException.
        /// </summary>
        public virtual string SigningCertificateFormat() {
            int val;
            try
            {
                val = this.SigningCertificateFormatCode();
    
                switch (val)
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
                    throw new EdiException("The Enum value '" + val + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Any int is passed on to the UJ() object.
        /// </summary>
        public virtual void SigningCertificateFormat(int value)
        {
            try
            {
                ((ChannelCore)theNativeObject).UJ().n(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Example: "jwkblob" becomes 19.
        /// </summary>
        public virtual void SigningCertificateFormat(string value)
        {
            try {
                if (value == null)     
                    throw new EdiException("The Enum string value can't be null.");
    
                switch (value.ToUpper())
                {
            
                    case "USER":
                      this.SigningCertificateFormat(0);
            break;
                    case "MACHINE":
                      this.SigningCertificateFormat(1);
            break;
                    case "PFXFILE":
                      this.SigningCertificateFormat(2);
            break;
                    case "PFXBLOB":
                      this.SigningCertificateFormat(3);
            break;
                    case "JKSFILE":
                      this.SigningCertificateFormat(4);
            break;
                    case "JKSBLOB":
                      this.SigningCertificateFormat(5);
            break;
                    case "PEMKEY_FILE":
                      this.SigningCertificateFormat(6);
            break;
                    case "PEMKEY_BLOB":
                      this.SigningCertificateFormat(7);
            break;
                    case "PUBLIC_KEY_FILE":
                      this.SigningCertificateFormat(8);
            break;
                    case "PUBLIC_KEY_BLOB":
                      this.SigningCertificateFormat(9);
            break;
                    case "SSHPUBLIC_KEY_BLOB":
                      this.SigningCertificateFormat(10);
            break;
                    case "P7BFILE":
                      this.SigningCertificateFormat(11);
            break;
                    case "P7BBLOB":
                      this.SigningCertificateFormat(12);
            break;
                    case "SSHPUBLIC_KEY_FILE":
                      this.SigningCertificateFormat(13);
            break;
                    case "PPKFILE":
                      this.SigningCertificateFormat(14);
            break;
                    case "PPKBLOB":
                      this.SigningCertificateFormat(15);
            break;
                    case "XMLFILE":
                      this.SigningCertificateFormat(16);
            break;
                    case "XMLBLOB":
                      this.SigningCertificateFormat(17);
            break;
                    case "JWKFILE":
                      this.SigningCertificateFormat(18);
            break;
                    case "JWKBLOB":
                      this.SigningCertificateFormat(19);
            break;
                    case "SECURITY_KEY":
                      this.SigningCertificateFormat(20);
            break;
                    case "BCFKSFILE":
                      this.SigningCertificateFormat(21);
            break;
                    case "BCFKSBLOB":
                      this.SigningCertificateFormat(22);
            break;
                    case "PKCS11":
                      this.SigningCertificateFormat(23);
            break;
                    case "AUTO":
                      this.SigningCertificateFormat(99);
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
        /// Read through dWh; the setter writes through U.
        /// </summary>
        public virtual string SigningCertificateFriendlyName() {
            string ret = ((ChannelCore)theNativeObject).UJ().dWh();
            return ret;
        }

        public virtual void SigningCertificateFriendlyName(string value) {
            try {
                ((ChannelCore)theNativeObject).UJ().U(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read-only, through dda.
        /// </summary>
        public virtual string SigningCertificateStore() {
            string ret = ((ChannelCore)theNativeObject).UJ().dda();
            return ret;
        }

        public virtual string SigningCertificateCommonName() {
            string ret = ((ChannelCore)theNativeObject).UJ().dWo();
            return ret;
        }

        public virtual string SigningCertificateOrganization() {
            string ret = ((ChannelCore)theNativeObject).UJ().dWp();
            return ret;
        }

        public virtual string SigningCertificateEmail() {
            string ret = ((ChannelCore)theNativeObject).UJ().dWv();
            return ret;
        }

        public virtual string SigningCertificateLocation() {
            string ret = ((ChannelCore)theNativeObject).UJ().dWz();
            return ret;
        }

        public virtual void SigningCertificateLocation(string value) {
            try {
                ((ChannelCore)theNativeObject).UJ().b(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read through dim, with the setter forwarding through nV unchecked.
        /// </summary>
        public virtual int SigningCertificateKeyLength() {
            int ret = ((ChannelCore)theNativeObject).UJ().dim();
            return ret;
        }

        public virtual void SigningCertificateKeyLength(int value) {
            try {
                ((ChannelCore)theNativeObject).UJ().nV(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read-only, through did.
        /// </summary>
        public virtual string SigningCertificateKeyType() {
            string ret = ((ChannelCore)theNativeObject).UJ().did();
            return ret;
        }

        /// <summary>
        /// Read through Uw on the ChannelCore view and written through su on the field's own type.
        /// Refresh calls the field type's Uw, a separate binding.
        /// </summary>
        public virtual int ResolverMode() {
            int ret = ((ChannelCore)theNativeObject).Uw();
            return ret;
        }

        /// <summary>
        /// Three known codes: 0 AUTOMATIC, 1 PLATFORM and 2 INTERNAL.
        /// </summary>
        public virtual string ResolverModeName() {
            int val;
            try
            {
                val = this.ResolverMode();
    
                switch (val)
                {
            
                    case 0:
                      return "AUTOMATIC";
            
                    case 1:
                      return "PLATFORM";
            
                    case 2:
                      return "INTERNAL";
                    default:
                    throw new EdiException("The Enum value '" + val + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// The constructor makes the same call with 0.
        /// </summary>
        public virtual void ResolverMode(int value)
        {
            try
            {
                theNativeObject.su(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Example: "platform" becomes 1.
        /// </summary>
        public virtual void ResolverMode(string value)
        {
            try {
                if (value == null)     
                    throw new EdiException("The Enum string value can't be null.");
    
                switch (value.ToUpper())
                {
            
                    case "AUTOMATIC":
                      this.ResolverMode(0);
            break;
                    case "PLATFORM":
                      this.ResolverMode(1);
            break;
                    case "INTERNAL":
                      this.ResolverMode(2);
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

        public virtual bool HasTrustCertificate() {
            try {
                return ((ChannelCore)theNativeObject).UM() == null;
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Trust accessors use UM() on the ChannelCore view. ClearBucket calls UM on the field's
        /// own type instead, which is a separate binding.
        /// </summary>
        public virtual string TrustCertificateSubject() {
            string ret = ((ChannelCore)theNativeObject).UM().dWW();
            return ret;
        }

        /// <summary>
        /// No clone on the way out.
        /// </summary>
        public virtual byte[] TrustCertificateData() {
            byte[] ret = ((ChannelCore)theNativeObject).UM().ddu();
            return ret;
        }

        /// <summary>
        /// Clones a non-null array before K.
        /// </summary>
        public virtual void TrustCertificateData(byte[] value) {
            try {
                ((ChannelCore)theNativeObject).UM().K(value == null ? null : (byte[])value.Clone());
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        public virtual void TrustCertificateData(byte[] value, int offset, int count) {
            try {
                ((ChannelCore)theNativeObject).UM().K(ByteConverter.BQ(value, offset, count));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        public virtual void TrustCertificateData(String value) {
            try {
                ((ChannelCore)theNativeObject).UM().K(ByteConverter.sQ(value));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read through dWi on the UM() object.
        /// </summary>
        public virtual string TrustCertificateThumbprint() {
            string ret = ((ChannelCore)theNativeObject).UM().dWi();
            return ret;
        }

        public virtual string TrustCertificateIssuer() {
            string ret = ((ChannelCore)theNativeObject).UM().dWm();
            return ret;
        }

        /// <summary>
        /// Write-only here; passed to y on the UM() object.
        /// </summary>
        public virtual void TrustCertificatePassphrase(string value) {
            try {
                ((ChannelCore)theNativeObject).UM().y(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        public virtual string TrustCertificateSerialNumber() {
            string ret = ((ChannelCore)theNativeObject).UM().dih();
            return ret;
        }

        public virtual string TrustCertificateAlias() {
            string ret = ((ChannelCore)theNativeObject).UM().dik();
            return ret;
        }

        public virtual string TrustCertificateExpiryDate() {
            string ret = ((ChannelCore)theNativeObject).UM().diR();
            return ret;
        }

        public virtual string TrustCertificateKeyName() {
            string ret = ((ChannelCore)theNativeObject).UM().dWR();
            return ret;
        }

        public virtual string TrustCertificateFingerprint() {
            string ret = ((ChannelCore)theNativeObject).UM().dWB();
            return ret;
        }

        /// <summary>
        /// Flag read through dWS on the UM() object.
        /// </summary>
        public virtual bool TrustCertificateIsValid() {
            bool ret = ((ChannelCore)theNativeObject).UM().dWS();
            return ret;
        }

        public virtual string TrustCertificateIssuerName() {
            string ret = ((ChannelCore)theNativeObject).UM().dWl();
            return ret;
        }

        public virtual string TrustCertificateAlgorithm() {
            string ret = ((ChannelCore)theNativeObject).UM().dWN();
            return ret;
        }

        public virtual string TrustCertificateUsage() {
            string ret = ((ChannelCore)theNativeObject).UM().dWx();
            return ret;
        }

        public virtual void TrustCertificateUsage(string value) {
            try {
                ((ChannelCore)theNativeObject).UM().j(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Version as an int, read through dWY.
        /// </summary>
        public virtual int TrustCertificateVersion() {
            int ret = ((ChannelCore)theNativeObject).UM().dWY();
            return ret;
        }

        public virtual string TrustCertificatePath() {
            string ret = ((ChannelCore)theNativeObject).UM().dWa();
            return ret;
        }

        public virtual string TrustCertificatePassword() {
            string ret = ((ChannelCore)theNativeObject).UM().dWF();
            return ret;
        }

        public virtual byte[] TrustCertificateKeyData() {
            byte[] ret = ((ChannelCore)theNativeObject).UM().ddS();
            return ret;
        }

        /// <summary>
        /// Clones a non-null array before H.
        /// </summary>
        public virtual void TrustCertificateKeyData(byte[] value) {
            try {
                ((ChannelCore)theNativeObject).UM().H(value == null ? null : (byte[])value.Clone());
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        public virtual void TrustCertificateKeyData(byte[] value, int offset, int count) {
            try {
                ((ChannelCore)theNativeObject).UM().H(ByteConverter.BQ(value, offset, count));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        public virtual void TrustCertificateKeyData(String value) {
            try {
                ((ChannelCore)theNativeObject).UM().H(ByteConverter.sQ(value));
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        public virtual string TrustCertificateDescription() {
            string ret = ((ChannelCore)theNativeObject).UM().ddB();
            return ret;
        }

        public virtual void TrustCertificateDescription(string value) {
            try {
                ((ChannelCore)theNativeObject).UM().X(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Raw format code from the UM() object.
        /// </summary>
        public virtual int TrustCertificateFormatCode() {
            int ret = ((ChannelCore)theNativeObject).UM().ddN();
            return ret;
        }

        /// <summary>
        /// Third copy of the 25-name format table, kept identical to the other two.
        /// </summary>
        public virtual string TrustCertificateFormat() {
            int val;
            try
            {
                val = this.TrustCertificateFormatCode();
    
                switch (val)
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
                    throw new EdiException("The Enum value '" + val + "' is invalid.");
                }
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Any int is passed on to the UM() object.
        /// </summary>
        public virtual void TrustCertificateFormat(int value)
        {
            try
            {
                ((ChannelCore)theNativeObject).UM().n(value);
            }
            catch (EdiException e)
            {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Example: "pkcs11" becomes 23 and "machine" becomes 1.
        /// </summary>
        public virtual void TrustCertificateFormat(string value)
        {
            try {
                if (value == null)     
                    throw new EdiException("The Enum string value can't be null.");
    
                switch (value.ToUpper())
                {
            
                    case "USER":
                      this.TrustCertificateFormat(0);
            break;
                    case "MACHINE":
                      this.TrustCertificateFormat(1);
            break;
                    case "PFXFILE":
                      this.TrustCertificateFormat(2);
            break;
                    case "PFXBLOB":
                      this.TrustCertificateFormat(3);
            break;
                    case "JKSFILE":
                      this.TrustCertificateFormat(4);
            break;
                    case "JKSBLOB":
                      this.TrustCertificateFormat(5);
            break;
                    case "PEMKEY_FILE":
                      this.TrustCertificateFormat(6);
            break;
                    case "PEMKEY_BLOB":
                      this.TrustCertificateFormat(7);
            break;
                    case "PUBLIC_KEY_FILE":
                      this.TrustCertificateFormat(8);
            break;
                    case "PUBLIC_KEY_BLOB":
                      this.TrustCertificateFormat(9);
            break;
                    case "SSHPUBLIC_KEY_BLOB":
                      this.TrustCertificateFormat(10);
            break;
                    case "P7BFILE":
                      this.TrustCertificateFormat(11);
            break;
                    case "P7BBLOB":
                      this.TrustCertificateFormat(12);
            break;
                    case "SSHPUBLIC_KEY_FILE":
                      this.TrustCertificateFormat(13);
            break;
                    case "PPKFILE":
                      this.TrustCertificateFormat(14);
            break;
                    case "PPKBLOB":
                      this.TrustCertificateFormat(15);
            break;
                    case "XMLFILE":
                      this.TrustCertificateFormat(16);
            break;
                    case "XMLBLOB":
                      this.TrustCertificateFormat(17);
            break;
                    case "JWKFILE":
                      this.TrustCertificateFormat(18);
            break;
                    case "JWKBLOB":
                      this.TrustCertificateFormat(19);
            break;
                    case "SECURITY_KEY":
                      this.TrustCertificateFormat(20);
            break;
                    case "BCFKSFILE":
                      this.TrustCertificateFormat(21);
            break;
                    case "BCFKSBLOB":
                      this.TrustCertificateFormat(22);
            break;
                    case "PKCS11":
                      this.TrustCertificateFormat(23);
            break;
                    case "AUTO":
                      this.TrustCertificateFormat(99);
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
        /// Read through dWh; the setter writes through U.
        /// </summary>
        public virtual string TrustCertificateFriendlyName() {
            string ret = ((ChannelCore)theNativeObject).UM().dWh();
            return ret;
        }

        public virtual void TrustCertificateFriendlyName(string value) {
            try {
                ((ChannelCore)theNativeObject).UM().U(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read-only, through dda.
        /// </summary>
        public virtual string TrustCertificateStore() {
            string ret = ((ChannelCore)theNativeObject).UM().dda();
            return ret;
        }

        public virtual string TrustCertificateCommonName() {
            string ret = ((ChannelCore)theNativeObject).UM().dWo();
            return ret;
        }

        public virtual string TrustCertificateOrganization() {
            string ret = ((ChannelCore)theNativeObject).UM().dWp();
            return ret;
        }

        public virtual string TrustCertificateEmail() {
            string ret = ((ChannelCore)theNativeObject).UM().dWv();
            return ret;
        }

        public virtual string TrustCertificateLocation() {
            string ret = ((ChannelCore)theNativeObject).UM().dWz();
            return ret;
        }

        public virtual void TrustCertificateLocation(string value) {
            try {
                ((ChannelCore)theNativeObject).UM().b(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read through dim, with the setter forwarding through nV unchecked.
        /// </summary>
        public virtual int TrustCertificateKeyLength() {
            int ret = ((ChannelCore)theNativeObject).UM().dim();
            return ret;
        }

        public virtual void TrustCertificateKeyLength(int value) {
            try {
                ((ChannelCore)theNativeObject).UM().nV(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read-only, through did.
        /// </summary>
        public virtual string TrustCertificateKeyType() {
            string ret = ((ChannelCore)theNativeObject).UM().did();
            return ret;
        }

        /// <summary>
        /// A long, read through the BlobClientCore view and written through q on the field's own
        /// type, with no range check.
        /// </summary>
        public virtual long FileSizeLimit() {
            long ret = ((BlobClientCore)theNativeObject).zB();
            return ret;
        }

        /// <summary>
        /// Negative or zero values are forwarded unchanged.
        /// </summary>
        public virtual void FileSizeLimit(long value) {
            try {
                theNativeObject.q(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read through pd; the setter uses ddE, the call the constructor makes with 60.
        /// </summary>
        public virtual int Timeout() {
            int ret = theNativeObject.pd();
            return ret;
        }

        /// <summary>
        /// Forwarded unchecked, so 0 or negative values reach the core as given.
        /// </summary>
        public virtual void Timeout(int value) {
            try {
                theNativeObject.ddE(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read through pn; the setter writes through nE.
        /// </summary>
        public virtual bool UseCompression() {
            bool ret = theNativeObject.pn();
            return ret;
        }

        public virtual void UseCompression(bool value) {
            try {
                theNativeObject.nE(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read through pX; the setter writes through nm.
        /// </summary>
        public virtual bool UseMultipart() {
            bool ret = theNativeObject.pX();
            return ret;
        }

        public virtual void UseMultipart(bool value) {
            try {
                theNativeObject.nm(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read through pe; the setter writes through nw.
        /// </summary>
        public virtual string UserAgent() {
            string ret = theNativeObject.pe();
            return ret;
        }

        public virtual void UserAgent(string value) {
            try {
                theNativeObject.nw(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Read through pZ; the setter writes through nR.
        /// </summary>
        public virtual bool UseVirtualHost() {
            bool ret = theNativeObject.pZ();
            return ret;
        }

        public virtual void UseVirtualHost(bool value) {
            try {
                theNativeObject.nR(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// A single string, read through pL and written through nP.
        /// </summary>
        public virtual string CustomHeader() {
            string ret = theNativeObject.pL();
            return ret;
        }

        public virtual void CustomHeader(string value) {
            try {
                theNativeObject.nP(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// From here on, each bucket wrapper makes one core call with its arguments unchanged and
        /// translates EdiException into ClientException. Return values, where present, are passed
        /// straight back.
        /// </summary>
        public virtual void SetBucketPolicy(string prop, string val) {
            try {
                theNativeObject.Ba(prop, val);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Two strings, passed through BF.
        /// </summary>
        public virtual void SetBucketTags(string prop, string val) {
            try {
                theNativeObject.BF(prop, val);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Two strings, passed through Bo.
        /// </summary>
        public virtual void SetBucketAcl(string prop, string val) {
            try {
                theNativeObject.Bo(prop, val);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// The value is passed to ny; nothing is checked first.
        /// </summary>
        public virtual void RemoveObject(string value) {
            try {
                theNativeObject.ny(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Returns UJ() on the field's own type as the bool result; compare the ChannelCore-view UJ
        /// used by the signing accessors.
        /// </summary>
        public virtual bool HasBucketConfig() {
            try {
                return theNativeObject.UJ();
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Returns the result of UD as the bool.
        /// </summary>
        public virtual bool HasBucketVersioning() {
            try {
                return theNativeObject.UD();
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// key and value are passed to Bp in that order.
        /// </summary>
        public virtual void SetBucketVersioning(string key, string value) {
            try {
                theNativeObject.Bp(key, value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Takes a key and returns the core's string result. The ddB called here has a parameter,
        /// unlike the parameterless ddB on the certificate objects.
        /// </summary>
        public virtual string GetObjectText(string key) {
            try {
                return theNativeObject.ddB(key);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Three strings, passed to H in order.
        /// </summary>
        public virtual void ApplyBucketPolicy(string key, string val, string type) {
            try {
                theNativeObject.H(key, val, type);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// auth goes as an int and apiVer as a string; nothing is validated here.
        /// </summary>
        public virtual void ApplyBucketRule(string key, string val, string user, int auth, string apiVer) {
            try {
                theNativeObject.e(key, val, user, auth, apiVer);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Calls Uw on the field's own type and discards any value it returns.
        /// </summary>
        public virtual void Refresh() {
            try {
                theNativeObject.Uw();
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// The value is passed to nf unchanged.
        /// </summary>
        public virtual void SetBucketRetention(string value) {
            try {
                theNativeObject.nf(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Calls UK with no arguments.
        /// </summary>
        public virtual void ResetBucketConfig() {
            try {
                theNativeObject.UK();
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// The value is passed to nj unchanged.
        /// </summary>
        public virtual void SetBucketRedirect(string value) {
            try {
                theNativeObject.nj(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Calls Up with no arguments.
        /// </summary>
        public virtual void RefreshBucketPolicy() {
            try {
                theNativeObject.Up();
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Calls ph with no arguments.
        /// </summary>
        public virtual void CloseBucket() {
            try {
                theNativeObject.ph();
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Calls UU with no arguments.
        /// </summary>
        public virtual void FlushBucket() {
            try {
                theNativeObject.UU();
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Unlike BucketName(), which calls b with no try, this calls Us and wraps EdiException.
        /// </summary>
        public virtual string GetBucketName() {
            try {
                return theNativeObject.Us();
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// val and idx are passed through, and the string result is returned as is.
        /// </summary>
        public virtual string FindBucketObject(string val, int idx) {
            try {
                return theNativeObject.Bv(val, idx);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// The value is passed to na unchanged.
        /// </summary>
        public virtual void SetBucketWebsite(string value) {
            try {
                theNativeObject.na(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// The value is passed to nb unchanged.
        /// </summary>
        public virtual void SetBucketLogging(string value) {
            try {
                theNativeObject.nb(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Calls pi with no arguments.
        /// </summary>
        public virtual void ReleaseBucket() {
            try {
                theNativeObject.pi();
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Calls UH with no arguments.
        /// </summary>
        public virtual void ReloadBucket() {
            try {
                theNativeObject.UH();
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Calls UM on the field's own type, not the ChannelCore-view UM used by the trust
        /// accessors.
        /// </summary>
        public virtual void ClearBucket() {
            try {
                theNativeObject.UM();
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Calls Ug with no arguments.
        /// </summary>
        public virtual void ScanBucket() {
            try {
                theNativeObject.Ug();
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// subresource and value are passed to Bz in order.
        /// </summary>
        public virtual void SetBucketAccess(string subresource, string value) {
            try {
                theNativeObject.Bz(subresource, value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Calls Ub with no arguments.
        /// </summary>
        public virtual void RefreshBucketState() {
            try {
                theNativeObject.Ub();
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Calls pR with no arguments.
        /// </summary>
        public virtual void SyncBucket() {
            try {
                theNativeObject.pR();
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Calls vl with no arguments.
        /// </summary>
        public virtual void ResetBucket() {
            try {
                theNativeObject.vl();
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Three strings, passed to the three-argument V overload.
        /// </summary>
        public virtual void ApplyBucketTag(string subresource, string value, string type) {
            try {
                theNativeObject.V(subresource, value, type);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// The argument is cast to NativeStream before it reaches the core. The catch translates
        /// only EdiException, so any failure of that conversion escapes unwrapped.
        /// </summary>
        public virtual void UploadStream(System.IO.Stream value) {
            try {
                theNativeObject.Z((NativeStream)value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Same NativeStream cast as UploadStream, then passed to jl.
        /// </summary>
        public virtual void DownloadStream(System.IO.Stream value) {
            try {
                theNativeObject.jl((NativeStream)value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// headerName is passed to ng, and its string result is returned.
        /// </summary>
        public virtual string DownloadText(string headerName) {
            try {
                return theNativeObject.ng(headerName);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Calls UV with no arguments.
        /// </summary>
        public virtual void FinishBucket() {
            try {
                theNativeObject.UV();
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// The value is passed to nz unchanged.
        /// </summary>
        public virtual void SetBucketKey(string value) {
            try {
                theNativeObject.nz(value);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// name, value and paramType are passed to the three-argument U overload, whose integer
        /// middle argument separates it from the other U calls.
        /// </summary>
        public virtual void SetBucketQuota(string name, int value, string paramType) {
            try {
                theNativeObject.U(name, value, paramType);
            } catch (EdiException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Notification forwarders: each checks the handler field and, when it is set, calls one
        /// handler member with its own arguments in the same order. With no handler the
        /// notification is dropped without error, and exceptions thrown by the handler are not
        /// caught here.
        /// </summary>
        public virtual void NotifyStarted(string prefix, string path, string deliveryType, string columnName) {
            if (handler != null)
            {
                this.handler.dv(prefix, path, deliveryType, columnName);
            }
        }

        /// <summary>
        /// The int is passed to kk unchanged.
        /// </summary>
        public virtual void NotifyProgress(int pageSize) {
            if (handler != null)
            {
                this.handler.kk(pageSize);
            }
        }

        /// <summary>
        /// key and value are passed to da in order.
        /// </summary>
        public virtual void NotifyRetry(int key, String value) {
            if (handler != null)
            {
                this.handler.da(key, value);
            }
        }

        /// <summary>
        /// buffer is an array, so the handler receives the caller's array itself, and changes the
        /// handler makes to it are visible to the caller.
        /// </summary>
        public virtual void NotifyFlags(int offset, int length, bool[] buffer) {
            if (handler != null)
            {
                this.handler.Wx(offset, length, buffer);
            }
        }

        /// <summary>
        /// routingKey and messageID are passed to dY in order.
        /// </summary>
        public virtual void NotifyError(String routingKey, String messageID) {
            if (handler != null)
            {
                this.handler.dY(routingKey, messageID);
            }
        }

        /// <summary>
        /// The int goes first, then the two strings, to WY.
        /// </summary>
        public virtual void NotifyResult(int enableAutoCommit, String routingKey, String messageID) {
            if (handler != null)
            {
                this.handler.WY(enableAutoCommit, routingKey, messageID);
            }
        }

        /// <summary>
        /// partition and offset are passed to iF in order.
        /// </summary>
        public virtual void NotifyWarning(String partition, String offset) {
            if (handler != null)
            {
                this.handler.iF(partition, offset);
            }
        }

        /// <summary>
        /// Eleven values are passed by position. Several are same-typed strings, so swapping two in
        /// either signature would still compile; the handler's parameter order must match this
        /// list.
        /// </summary>
        public virtual void NotifyObjectCompleted(String Bucket, String ObjectKey, String ContentType, long ContentLength, String ContentEncoding, String ContentLanguage, String ContentDisposition, String CacheControl, String Metadata, bool FlagSupressDuplication, bool IsSourceEncrypted) {
            if (handler != null)
            {
                this.handler.m(Bucket, ObjectKey, ContentType, ContentLength, ContentEncoding, ContentLanguage, ContentDisposition, CacheControl, Metadata, FlagSupressDuplication, IsSourceEncrypted);
            }
        }

        /// <summary>
        /// key comes first, then six fields in this order, to i.
        /// </summary>
        public virtual void NotifyObjectInfo(int key, String BucketName, String ObjectKey, long ContentLength, String ContentType, String ModifiedDate, String StorageClass) {
            if (handler != null)
            {
                this.handler.i(key, BucketName, ObjectKey, ContentLength, ContentType, ModifiedDate, StorageClass);
            }
        }

        /// <summary>
        /// partition and message are passed to io in order.
        /// </summary>
        public virtual void NotifyStatus(String partition, String message) {
            if (handler != null)
            {
                this.handler.io(partition, message);
            }
        }

        /// <summary>
        /// Two ints and two longs are passed to dz in the order given.
        /// </summary>
        public virtual void NotifyRange(int partition, long offset, long offsetDiff, int size) {
            if (handler != null)
            {
                this.handler.dz(partition, offset, offsetDiff, size);
            }
        }

        /// <summary>
        /// body and flags are arrays, so the handler works on the caller's arrays rather than
        /// copies.
        /// </summary>
        public virtual void NotifyChunk(byte[] body, String contentType, String contentEncoding, String source, bool[] flags) {
            if (handler != null)
            {
                this.handler.p(body, contentType, contentEncoding, source, flags);
            }
        }

        /// <summary>
        /// A single string passed to kR.
        /// </summary>
        public virtual void NotifyLabel(String log) {
            if (handler != null)
            {
                this.handler.kR(log);
            }
        }

        /// <summary>
        /// A single int passed to kh.
        /// </summary>
        public virtual void NotifyCode(int recordsAffected) {
            if (handler != null)
            {
                this.handler.kh(recordsAffected);
            }
        }

        /// <summary>
        /// eventData is an array, so the handler receives the caller's array itself.
        /// </summary>
        public virtual void NotifyBlock(int id, long created, int type, byte[] eventData) {
            if (handler != null)
            {
                this.handler.Wm(id, created, type, eventData);
            }
        }
    }
}
