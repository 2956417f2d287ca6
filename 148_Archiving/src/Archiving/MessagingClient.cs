/*
 * Adapts one As4Client2 engine to the ISecureClient surface. The constructor builds the engine and
 * loads starting values. The many thin members after it each read or write one engine setting,
 * often under a name unrelated to the engine member they reach. Several child objects (party
 * lists, KeyMaterial certificate slots, a receipt label) are installed by Add... members, and
 * their Get/Set members dereference them directly, so they must exist first. Paired switch blocks
 * translate numeric codes to and from upper-case names. ConnectSession and OpenSession drive the
 * engine, Notify... members forward to an optional IMessagingListener, and Dispose ends use.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.IO;

namespace Archiving
{
    /// <summary>
    /// The constructor hands this instance to As4Client2 as its first argument, and the class
    /// derives from ClientObserver. Its own state is just the engine reference and the optional
    /// listener. Nothing in the class locks, so calls made from several threads all reach the one
    /// engine without coordination, and ordering between them is up to the caller.
    /// </summary>
    internal class MessagingClient : ClientObserver,ISecureClient, IDisposable
    {
        /// <summary>
        /// Chains to the listener constructor with a null listener. Notify... calls are then
        /// dropped, and the main constructor passes this instance to the engine in both argument
        /// positions.
        /// </summary>
        public MessagingClient()
         : this((IMessagingListener)null)
        {
        }

        /// <summary>
        /// Passes a null parent on to the main constructor, which substitutes this instance for it
        /// before the engine is built.
        /// </summary>
        public MessagingClient(IMessagingListener log)
         : this(log, (object)null)
        {

        }
        /// <summary>
        /// The wrapped engine, owned by this object and released in Dispose. It is null after
        /// Dispose, or when its constructor threw an EdiException. In either case any member other
        /// than Dispose and the Notify... forwards dereferences null and throws
        /// NullReferenceException.
        /// </summary>
        private As4Client2 client = null;
        /// <summary>
        /// Optional receiver for the Notify... forwards. A null value means events are discarded.
        /// It is assigned only in the main constructor and never replaced afterwards.
        /// </summary>
        private IMessagingListener listener = null;

        /// <summary>
        /// Main constructor: stores the listener, builds the engine and writes a fixed set of
        /// starting values. parent is only forwarded to As4Client2. When it is null this instance
        /// stands in for it, so the engine's second argument is never null.
        /// </summary>
        public MessagingClient(IMessagingListener log, object parent)
        {
            listener = log;
            // An EdiException from any step below is caught and dropped. Configuration stops at
            // the failing call, so the later starting values are not applied, yet the object is
            // still returned to the caller. If the engine constructor itself throws, client stays
            // null.
            try
            {
                // this is passed as the first argument, and also as the second one when no parent
                // was supplied.
                client = new As4Client2(this, parent != null ? parent : this);

                // Empty strings clear the matching text settings. GetSummary and SetIdentity later
                // read and write this same agreement reference.
                client.SetAgreementRef("");
                client.SetAsyncReceiptInfoDir("");
                // Compression mode 0 reads back as "NONE" through GetCompressionName.
                client.SetCompressionMode(0);
                client.SetCollaborationConversationId("");
                // Starting data encryption algorithm. GetRootName and SetRootName read and replace
                // it.
                client.SetDataEncryptionAlgorithm("AES128GCM");
                client.SetAttachmentDir("");
                // SetMessageFingerprint later writes this same log file template.
                // GetMessageFingerprint, however, reads the engine's log directory instead.
                client.SetLogFileTemplate("");
                // The Mpc value is what GetMessageAgent and SetMessageAgent expose.
                client.SetMpc("");
                // Profile 0 maps to "STANDARD" in GetProfileName.
                client.SetProfile(0);
                // Exchange state 0 maps to "SYNC" in GetSyncModeName.
                client.SetExchangeState(0);
                // Clears the reference-to-message id, which GetServiceTag and SetServiceTag
                // expose.
                client.SetRefToMessageId("");
                // Default service name, readable through GetServiceServer. The action written on
                // the next line is exposed as GetServiceDomain.
                client.SetServiceName("http://docs.oasis-open.org/ebxml-msg/as4/200902/service");
                client.SetAction("http://docs.oasis-open.org/ebxml-msg/as4/200902/action");
                client.SetServiceType("");
                // Starting signature algorithm, exposed as GetServiceSource and SetServiceSource.
                client.SetSignatureAlgorithm("sha-256");
                // su is the call SetAutomaticModeCode makes, so this starts that setting at 0.
                // GetAutomaticModeName names 0 as "AUTOMATIC" when Uw reports it.
                client.su(0);
                // ddE is the call SetRetryCount makes, so 60 is that wrapper setting's starting
                // value. GetRetryCount reads it back through pd.
                client.ddE(60);
                // Empty file store name, exposed as GetRetryPolicy and SetRetryPolicy.
                client.SetFileStoreName("");
                // The engine's retry count is what the wrapper exposes as the digest mode code.
                // Starting it at 0 makes GetDigestModeName report "DIGEST".
                client.SetRetryCount(0);
                // Empty message directory, exposed as GetNonceValue and SetNonceValue.
                client.SetMessageDirectory("");
                // jS is the call SetScopeValue makes, while GetScopeValue reads through bx.
                client.jS("");


            }
            catch (EdiException)
            {
            }
        }



        /// <summary>
        /// Disposes the engine once and then drops the reference, so a second Dispose does nothing.
        /// Any other member used afterwards dereferences a null client. The listener is left
        /// untouched, so Notify... forwards still reach it.
        /// </summary>
        public void Dispose()
        {
            if (client != null)
            {
                client.Dispose();
                client = null;
            }
        }

        /// <summary>
        /// Returns the engine's agreement reference, the value SetIdentity writes. Like the other
        /// plain getters it has no try block, so an engine exception reaches the caller unwrapped
        /// rather than as ClientException.
        /// </summary>
        public virtual String GetSummary()
        {
            String RetVal = client.GetAgreementRef();
            return RetVal;

        }

        /// <summary>
        /// Stores the argument as the engine's agreement reference. This shows the setter pattern
        /// used throughout: an EdiException from the engine is rethrown as a ClientException built
        /// from it, and any other exception type passes through unchanged.
        /// </summary>
        public virtual void SetIdentity(String ConnectionString)
        {
            try
            {
                client.SetAgreementRef(ConnectionString);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Replaces the engine's from-party with an empty NameValueList. Calling it again discards
        /// the previous list and its values. The primary credential getters and setters need some
        /// from-party to be present.
        /// </summary>
        public virtual void AddPrimaryCredentialEntry()
        {
            try
            {
                client.SetFromParty(new NameValueList());

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Same as the entry form, but the list is built from the two arguments in order. Any
        /// previously set from-party is replaced, not merged.
        /// </summary>
        public virtual void AddPrimaryCredential(String Initiator, String Initiator_Party_Id)
        {
            try
            {
                client.SetFromParty(new NameValueList(Initiator, Initiator_Party_Id));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Three-value variant. The role argument becomes the third NameValueList constructor
        /// argument, and the whole from-party is again replaced.
        /// </summary>
        public virtual void AddPrimaryCredential(String Initiator, String Initiator_Party_Id, String Initiator_Role)
        {
            try
            {
                client.SetFromParty(new NameValueList(Initiator, Initiator_Party_Id, Initiator_Role));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// True while the engine holds no from-party. Check it before calling
        /// GetPrimaryCredentialId or the other primary members, which dereference the list without
        /// testing it.
        /// </summary>
        public virtual bool IsPrimaryCredentialMissing()
        {
            try
            {
                return client.GetFromParty() == null;

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Reads GetFirstName of the current from-party. With none set this throws
        /// NullReferenceException, and nothing here wraps it.
        /// </summary>
        public virtual String GetPrimaryCredentialId()
        {
            String RetVal = client.GetFromParty().GetFirstName();
            return RetVal;

        }

        /// <summary>
        /// Writes the first name on the existing from-party in place. Only EdiException is
        /// converted, so a missing list still surfaces as NullReferenceException.
        /// </summary>
        public virtual void SetPrimaryCredentialId(String Value)
        {
            try
            {
                client.GetFromParty().SetFirstName(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// First value of the from-party list, the field SetPrimaryCredentialSecret writes.
        /// </summary>
        public virtual String GetPrimaryCredentialSecret()
        {
            String RetVal = client.GetFromParty().GetFirstValue();
            return RetVal;

        }

        /// <summary>
        /// Overwrites the first value of the current from-party list. No new list is created.
        /// </summary>
        public virtual void SetPrimaryCredentialSecret(String Value)
        {
            try
            {
                client.GetFromParty().SetFirstValue(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Namespace URI of the from-party list, read without a null check.
        /// </summary>
        public virtual String GetPrimaryCredentialScope()
        {
            String RetVal = client.GetFromParty().GetNamespaceUri();
            return RetVal;

        }

        /// <summary>
        /// Sets the namespace URI on the current from-party. AddPrimaryCredentialEntry or one of
        /// its overloads must have run first.
        /// </summary>
        public virtual void SetPrimaryCredentialScope(String Value)
        {
            try
            {
                client.GetFromParty().SetNamespaceUri(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// The secondary members mirror the primary ones but act on the engine's to-party. This
        /// replaces the to-party with an empty NameValueList.
        /// </summary>
        public virtual void AddSecondaryCredentialEntry()
        {
            try
            {
                client.SetToParty(new NameValueList());

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Replaces the to-party with a list built from the two arguments.
        /// </summary>
        public virtual void AddSecondaryCredential(String Responder, String Responder_Party_Id)
        {
            try
            {
                client.SetToParty(new NameValueList(Responder, Responder_Party_Id));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Three-value to-party list. It replaces any earlier one.
        /// </summary>
        public virtual void AddSecondaryCredential(String Responder, String Responder_Party_Id, String Responder_Role)
        {
            try
            {
                client.SetToParty(new NameValueList(Responder, Responder_Party_Id, Responder_Role));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// True while no to-party is set. The secondary getters and setters below need this to be
        /// false.
        /// </summary>
        public virtual bool IsSecondaryCredentialMissing()
        {
            try
            {
                return client.GetToParty() == null;

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// First name of the to-party. The list is dereferenced without a null test, outside any
        /// try.
        /// </summary>
        public virtual String GetSecondaryCredentialId()
        {
            String RetVal = client.GetToParty().GetFirstName();
            return RetVal;

        }

        /// <summary>
        /// Writes the first name on the existing to-party list.
        /// </summary>
        public virtual void SetSecondaryCredentialId(String Value)
        {
            try
            {
                client.GetToParty().SetFirstName(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// First value of the to-party list.
        /// </summary>
        public virtual String GetSecondaryCredentialSecret()
        {
            String RetVal = client.GetToParty().GetFirstValue();
            return RetVal;

        }

        /// <summary>
        /// Overwrites the first value of the current to-party list.
        /// </summary>
        public virtual void SetSecondaryCredentialSecret(String Value)
        {
            try
            {
                client.GetToParty().SetFirstValue(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Namespace URI of the to-party list.
        /// </summary>
        public virtual String GetSecondaryCredentialScope()
        {
            String RetVal = client.GetToParty().GetNamespaceUri();
            return RetVal;

        }

        /// <summary>
        /// Sets the namespace URI on the current to-party list.
        /// </summary>
        public virtual void SetSecondaryCredentialScope(String Value)
        {
            try
            {
                client.GetToParty().SetNamespaceUri(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Returns the engine's async receipt info directory, which SetAlias writes and the
        /// constructor clears.
        /// </summary>
        public virtual String GetSubject()
        {
            String RetVal = client.GetAsyncReceiptInfoDir();
            return RetVal;

        }

        /// <summary>
        /// Stores the value as the async receipt info directory. GetSubject reads it back.
        /// </summary>
        public virtual void SetAlias(String Value)
        {
            try
            {
                client.SetAsyncReceiptInfoDir(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Installs a new empty KeyMaterial as the engine's default signing certificate, replacing
        /// any earlier one. The overloads below differ only in the KeyMaterial constructor they
        /// use. The SigningCertificate members further down all read this slot.
        /// </summary>
        public virtual void AddOutboundAttachment()
        {
            try
            {
                client.SetDefaultSigningCertificate(new KeyMaterial());

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Builds the KeyMaterial from a single string argument.
        /// </summary>
        public virtual void AddOutboundAttachment(String Payload)
        {
            try
            {
                client.SetDefaultSigningCertificate(new KeyMaterial(Payload));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Clones the array before handing it over, so later changes to the caller's buffer do not
        /// reach the stored KeyMaterial. A null array is passed on as null.
        /// </summary>
        public virtual void AddOutboundAttachment(byte[] Payload)
        {
            try
            {
                client.SetDefaultSigningCertificate(new KeyMaterial(Payload != null ? (byte[])Payload.Clone() : null));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Four-argument KeyMaterial built from Passed and three strings, in the order given.
        /// </summary>
        public virtual void AddOutboundAttachmentWithType(int Passed, String PayloadContentType, String PayloadContentId, String Payload)
        {
            try
            {
                client.SetDefaultSigningCertificate(new KeyMaterial(Passed, PayloadContentType, PayloadContentId, Payload));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Adds PayloadName as a fifth KeyMaterial argument after the four used by the plain typed
        /// form.
        /// </summary>
        public virtual void AddOutboundAttachmentWithTypeAndHash(int Passed, String PayloadContentType, String PayloadContentId, String Payload, String PayloadName)
        {
            try
            {
                client.SetDefaultSigningCertificate(new KeyMaterial(Passed, PayloadContentType, PayloadContentId, Payload, PayloadName));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Same as the string form, except Payload is a byte array that is cloned first. Null stays
        /// null.
        /// </summary>
        public virtual void AddOutboundAttachmentWithType(int Passed, String PayloadContentType, String PayloadContentId, byte[] Payload)
        {
            try
            {
                client.SetDefaultSigningCertificate(new KeyMaterial(Passed, PayloadContentType, PayloadContentId, Payload != null ? (byte[])Payload.Clone() : null));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Here the second argument is a byte array, cloned when not null, while Payload stays a
        /// string.
        /// </summary>
        public virtual void AddOutboundAttachmentWithType(int Passed, byte[] PayloadContentType, String PayloadContentId, String Payload)
        {
            try
            {
                client.SetDefaultSigningCertificate(new KeyMaterial(Passed, PayloadContentType != null ? (byte[])PayloadContentType.Clone() : null, PayloadContentId, Payload));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Five-argument form with the cloned byte array in second position and PayloadName last.
        /// </summary>
        public virtual void AddOutboundAttachmentWithTypeAndHash(int Passed, byte[] PayloadContentType, String PayloadContentId, String Payload, String PayloadName)
        {
            try
            {
                client.SetDefaultSigningCertificate(new KeyMaterial(Passed, PayloadContentType != null ? (byte[])PayloadContentType.Clone() : null, PayloadContentId, Payload, PayloadName));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Both byte array arguments are cloned independently, so neither caller buffer is shared
        /// with the KeyMaterial.
        /// </summary>
        public virtual void AddOutboundAttachmentWithType(int Passed, byte[] PayloadContentType, String PayloadContentId, byte[] Payload)
        {
            try
            {
                client.SetDefaultSigningCertificate(new KeyMaterial(Passed, PayloadContentType != null ? (byte[])PayloadContentType.Clone() : null, PayloadContentId, Payload != null ? (byte[])Payload.Clone() : null));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// True when no default signing certificate is installed. The getters below dereference the
        /// slot without checking it.
        /// </summary>
        public virtual bool IsSigningCertificateMissing()
        {
            try
            {
                return client.GetDefaultSigningCertificate() == null;

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Returns dWW from the default signing certificate. The getters in this group share one
        /// pattern: no null test and no try block, and the KeyMaterial accessor called supplies the
        /// whole result.
        /// </summary>
        public virtual String GetSigningCertificateName()
        {
            String RetVal = client.GetDefaultSigningCertificate().dWW();
            return RetVal;

        }

        /// <summary>
        /// Returns ddu from the slot. The array is passed back as received, with no clone made in
        /// this method.
        /// </summary>
        public virtual byte[] GetSigningCertificateBytes()
        {
            byte[] RetVal = client.GetDefaultSigningCertificate().ddu();
            return RetVal;

        }

        /// <summary>
        /// Writes a clone of Value through K, so the caller keeps sole ownership of its own array.
        /// </summary>
        public virtual void SetSigningCertificateBytes(byte[] Value)
        {
            try
            {
                client.GetDefaultSigningCertificate().K(Value != null ? (byte[])Value.Clone() : null);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Passes Value, offset and length to ByteConverter.BQ and stores the result through K.
        /// This method does no clone and no bounds check of its own.
        /// </summary>
        public virtual void SetSigningCertificateBytesSegment(byte[] Value, int offset, int length)
        {
            try
            {
                client.GetDefaultSigningCertificate().K(ByteConverter.BQ(Value, offset, length));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// String form: the text goes through ByteConverter.sQ and the result is stored through K,
        /// the same accessor the byte forms use.
        /// </summary>
        public virtual void SetSigningCertificateBytes(String Value)
        {
            try
            {
                client.GetDefaultSigningCertificate().K(ByteConverter.sQ(Value));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dWi on the default signing certificate.
        /// </summary>
        public virtual String GetSigningCertificateThumbprint()
        {
            String RetVal = client.GetDefaultSigningCertificate().dWi();
            return RetVal;

        }

        /// <summary>
        /// Result of dWm. The password setter that follows writes through y, a different accessor,
        /// so the two are not a read-back pair.
        /// </summary>
        public virtual String GetSigningCertificateIssuer()
        {
            String RetVal = client.GetDefaultSigningCertificate().dWm();
            return RetVal;

        }

        /// <summary>
        /// Passes the value to y on the installed default signing certificate.
        /// </summary>
        public virtual void SetSigningCertificatePassword(String Value)
        {
            try
            {
                client.GetDefaultSigningCertificate().y(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Reads dih. SetSigningCertificateAlias writes through j instead.
        /// </summary>
        public virtual String GetSigningCertificateAlias()
        {
            String RetVal = client.GetDefaultSigningCertificate().dih();
            return RetVal;

        }

        /// <summary>
        /// Result of dik on the slot.
        /// </summary>
        public virtual String GetSigningCertificateLocation()
        {
            String RetVal = client.GetDefaultSigningCertificate().dik();
            return RetVal;

        }

        /// <summary>
        /// Result of diR on the slot.
        /// </summary>
        public virtual String GetSigningCertificateStore()
        {
            String RetVal = client.GetDefaultSigningCertificate().diR();
            return RetVal;

        }

        /// <summary>
        /// Result of dWR on the slot.
        /// </summary>
        public virtual String GetSigningCertificateAlgorithm()
        {
            String RetVal = client.GetDefaultSigningCertificate().dWR();
            return RetVal;

        }

        /// <summary>
        /// Result of dWB on the slot.
        /// </summary>
        public virtual String GetSigningCertificateFormat()
        {
            String RetVal = client.GetDefaultSigningCertificate().dWB();
            return RetVal;

        }

        /// <summary>
        /// Boolean from dWS on the slot.
        /// </summary>
        public virtual bool HasSigningCertificatePrivateKey()
        {
            bool RetVal = client.GetDefaultSigningCertificate().dWS();
            return RetVal;

        }

        /// <summary>
        /// Result of dWl on the slot.
        /// </summary>
        public virtual String GetSigningCertificateFilePath()
        {
            String RetVal = client.GetDefaultSigningCertificate().dWl();
            return RetVal;

        }

        /// <summary>
        /// Result of dWN on the slot.
        /// </summary>
        public virtual String GetSigningCertificateCommonName()
        {
            String RetVal = client.GetDefaultSigningCertificate().dWN();
            return RetVal;

        }

        /// <summary>
        /// Result of dWx on the slot.
        /// </summary>
        public virtual String GetSigningCertificatePrefix()
        {
            String RetVal = client.GetDefaultSigningCertificate().dWx();
            return RetVal;

        }

        /// <summary>
        /// Writes j on the default signing certificate. Reading back goes through
        /// GetSigningCertificateAlias and dih.
        /// </summary>
        public virtual void SetSigningCertificateAlias(String Value)
        {
            try
            {
                client.GetDefaultSigningCertificate().j(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Integer from dWY on the slot.
        /// </summary>
        public virtual int GetSigningCertificateKeySize()
        {
            int RetVal = client.GetDefaultSigningCertificate().dWY();
            return RetVal;

        }

        /// <summary>
        /// Result of dWa on the slot.
        /// </summary>
        public virtual String GetSigningCertificateSubject()
        {
            String RetVal = client.GetDefaultSigningCertificate().dWa();
            return RetVal;

        }

        /// <summary>
        /// Result of dWF on the slot.
        /// </summary>
        public virtual String GetSigningCertificateProvider()
        {
            String RetVal = client.GetDefaultSigningCertificate().dWF();
            return RetVal;

        }

        /// <summary>
        /// Returns ddS, the counterpart of the H setters below. The array is not cloned here.
        /// </summary>
        public virtual byte[] GetSigningCertificateRawBytes()
        {
            byte[] RetVal = client.GetDefaultSigningCertificate().ddS();
            return RetVal;

        }

        /// <summary>
        /// Stores a clone of Value through H, keeping the caller's array separate from the stored
        /// one.
        /// </summary>
        public virtual void SetSigningCertificateRawBytes(byte[] Value)
        {
            try
            {
                client.GetDefaultSigningCertificate().H(Value != null ? (byte[])Value.Clone() : null);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Segment variant for H. The ByteConverter.BQ result is stored without any further copying
        /// in this method.
        /// </summary>
        public virtual void SetSigningCertificateRawBytesSegment(byte[] Value, int offset, int length)
        {
            try
            {
                client.GetDefaultSigningCertificate().H(ByteConverter.BQ(Value, offset, length));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Text variant for H. The string goes through ByteConverter.sQ first.
        /// </summary>
        public virtual void SetSigningCertificateRawBytes(String Value)
        {
            try
            {
                client.GetDefaultSigningCertificate().H(ByteConverter.sQ(Value));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// ddB on the certificate, the value the X setter writes.
        /// </summary>
        public virtual String GetSigningCertificateEncoding()
        {
            String RetVal = client.GetDefaultSigningCertificate().ddB();
            return RetVal;

        }

        /// <summary>
        /// Writes X on the default signing certificate.
        /// </summary>
        public virtual void SetSigningCertificateEncoding(String Value)
        {
            try
            {
                client.GetDefaultSigningCertificate().X(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Raw store type code from ddN. GetSigningCertificateStoreType turns it into a name.
        /// </summary>
        public virtual int GetSigningCertificateStoreTypeCode()
        {
            int RetVal = client.GetDefaultSigningCertificate().ddN();
            return RetVal;

        }

        /// <summary>
        /// Names the code: 0 to 23 map to fixed names in order and 99 maps to "AUTO". Any other
        /// value, such as 24 or -1, raises an EdiException that is rethrown as ClientException. The
        /// code is read through the virtual GetSigningCertificateStoreTypeCode, so an override
        /// changes what gets named.
        /// </summary>
        public virtual String GetSigningCertificateStoreType()
        {
            int i;

            try
            {
                i = this.GetSigningCertificateStoreTypeCode();
                // Example: a slot reporting 2 yields "PFXFILE", while 99 yields "AUTO".
                switch (i)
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
                    // Codes 24 to 98 land here too, since the table skips from 23 to 99.
                    default:
                        throw new EdiException("The Enum value '" + i + "' is invalid.");
                }

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Passes any integer to n. This method does not range-check Value, so a code outside the
        /// table can be handed on, and if it is stored GetSigningCertificateStoreType will reject
        /// it.
        /// </summary>
        public virtual void SetSigningCertificateStoreTypeCode(int Value)
        {
            try
            {
                client.GetDefaultSigningCertificate().n(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Reverse mapping. Null is rejected first, then the upper-cased text is matched, so
        /// "pfxfile" and "PfxFile" both store 2. Unknown names fail too, and both failures reach
        /// the caller as ClientException.
        /// </summary>
        public virtual void SetSigningCertificateStoreType(String Value)
        {
            try
            {
                if (Value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }

                // ToUpper applies the current culture's casing. All the case labels are
                // upper-case.
                switch (Value.ToUpper())
                {
                    case "USER":
                        SetSigningCertificateStoreTypeCode(0);
                        break;
                    case "MACHINE":
                        SetSigningCertificateStoreTypeCode(1);
                        break;
                    case "PFXFILE":
                        SetSigningCertificateStoreTypeCode(2);
                        break;
                    case "PFXBLOB":
                        SetSigningCertificateStoreTypeCode(3);
                        break;
                    case "JKSFILE":
                        SetSigningCertificateStoreTypeCode(4);
                        break;
                    case "JKSBLOB":
                        SetSigningCertificateStoreTypeCode(5);
                        break;
                    case "PEMKEY_FILE":
                        SetSigningCertificateStoreTypeCode(6);
                        break;
                    case "PEMKEY_BLOB":
                        SetSigningCertificateStoreTypeCode(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        SetSigningCertificateStoreTypeCode(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        SetSigningCertificateStoreTypeCode(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        SetSigningCertificateStoreTypeCode(10);
                        break;
                    case "P7BFILE":
                        SetSigningCertificateStoreTypeCode(11);
                        break;
                    case "P7BBLOB":
                        SetSigningCertificateStoreTypeCode(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        SetSigningCertificateStoreTypeCode(13);
                        break;
                    case "PPKFILE":
                        SetSigningCertificateStoreTypeCode(14);
                        break;
                    case "PPKBLOB":
                        SetSigningCertificateStoreTypeCode(15);
                        break;
                    case "XMLFILE":
                        SetSigningCertificateStoreTypeCode(16);
                        break;
                    case "XMLBLOB":
                        SetSigningCertificateStoreTypeCode(17);
                        break;
                    case "JWKFILE":
                        SetSigningCertificateStoreTypeCode(18);
                        break;
                    case "JWKBLOB":
                        SetSigningCertificateStoreTypeCode(19);
                        break;
                    case "SECURITY_KEY":
                        SetSigningCertificateStoreTypeCode(20);
                        break;
                    case "BCFKSFILE":
                        SetSigningCertificateStoreTypeCode(21);
                        break;
                    case "BCFKSBLOB":
                        SetSigningCertificateStoreTypeCode(22);
                        break;
                    case "PKCS11":
                        SetSigningCertificateStoreTypeCode(23);
                        break;
                    // AUTO is the only name outside the consecutive 0 to 23 run. Its code 99 has
                    // to match the getter's table exactly.
                    case "AUTO":
                        SetSigningCertificateStoreTypeCode(99);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + Value + "' is invalid.");
                }

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dWh on the slot. SetSigningCertificateContainer writes through U.
        /// </summary>
        public virtual String GetSigningCertificateContainer()
        {
            String RetVal = client.GetDefaultSigningCertificate().dWh();
            return RetVal;

        }

        /// <summary>
        /// Writes U on the default signing certificate.
        /// </summary>
        public virtual void SetSigningCertificateContainer(String Value)
        {
            try
            {
                client.GetDefaultSigningCertificate().U(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dda on the slot.
        /// </summary>
        public virtual String GetSigningCertificateSerial()
        {
            String RetVal = client.GetDefaultSigningCertificate().dda();
            return RetVal;

        }

        /// <summary>
        /// Result of dWo on the slot.
        /// </summary>
        public virtual String GetSigningCertificateOrganization()
        {
            String RetVal = client.GetDefaultSigningCertificate().dWo();
            return RetVal;

        }

        /// <summary>
        /// Result of dWp on the slot.
        /// </summary>
        public virtual String GetSigningCertificateDepartment()
        {
            String RetVal = client.GetDefaultSigningCertificate().dWp();
            return RetVal;

        }

        /// <summary>
        /// Result of dWv on the slot.
        /// </summary>
        public virtual String GetSigningCertificateCountry()
        {
            String RetVal = client.GetDefaultSigningCertificate().dWv();
            return RetVal;

        }

        /// <summary>
        /// Result of dWz. SetSigningCertificateLocality writes through b.
        /// </summary>
        public virtual String GetSigningCertificateLocality()
        {
            String RetVal = client.GetDefaultSigningCertificate().dWz();
            return RetVal;

        }

        /// <summary>
        /// Writes b on the default signing certificate.
        /// </summary>
        public virtual void SetSigningCertificateLocality(String Value)
        {
            try
            {
                client.GetDefaultSigningCertificate().b(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Integer from dim. The setter writes through nV.
        /// </summary>
        public virtual int GetSigningCertificateOptions()
        {
            int RetVal = client.GetDefaultSigningCertificate().dim();
            return RetVal;

        }

        /// <summary>
        /// Passes the integer to nV without a check here.
        /// </summary>
        public virtual void SetSigningCertificateOptions(int Value)
        {
            try
            {
                client.GetDefaultSigningCertificate().nV(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of did on the slot.
        /// </summary>
        public virtual String GetSigningCertificateReference()
        {
            String RetVal = client.GetDefaultSigningCertificate().did();
            return RetVal;

        }

        /// <summary>
        /// Engine compression mode as a raw integer, 0 after construction.
        /// </summary>
        public virtual int GetCompressionCode()
        {
            int RetVal = client.GetCompressionMode();
            return RetVal;

        }

        /// <summary>
        /// 0 is "NONE" and 1 is "GZIP". Any other code, for example 2, raises EdiException, which
        /// leaves as ClientException.
        /// </summary>
        public virtual String GetCompressionName()
        {
            int i;

            try
            {
                i = this.GetCompressionCode();
                switch (i)
                {
                    case 0:
                        return "NONE";
                    case 1:
                        return "GZIP";
                    default:
                        throw new EdiException("The Enum value '" + i + "' is invalid.");
                }

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Passes the code straight to SetCompressionMode. No check is made here.
        /// </summary>
        public virtual void SetCompressionCode(int Value)
        {
            try
            {
                client.SetCompressionMode(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Name to code: "gzip" upper-cases to "GZIP" and stores 1. Null or any other text ends as
        /// ClientException.
        /// </summary>
        public virtual void SetCompressionName(String Value)
        {
            try
            {
                if (Value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }

                switch (Value.ToUpper())
                {
                    case "NONE":
                        SetCompressionCode(0);
                        break;
                    case "GZIP":
                        SetCompressionCode(1);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + Value + "' is invalid.");
                }

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Returns the collaboration conversation id, which SetComment writes and the constructor
        /// clears.
        /// </summary>
        public virtual String GetComment()
        {
            String RetVal = client.GetCollaborationConversationId();
            return RetVal;

        }

        /// <summary>
        /// Stores the value as the collaboration conversation id.
        /// </summary>
        public virtual void SetComment(String Value)
        {
            try
            {
                client.SetCollaborationConversationId(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// The attribute members reach element Index of the list RO returns, cast it to
        /// AttributeItem, and call one accessor on it, here P. Index is not checked here, so range
        /// errors come from that list's indexer and are not wrapped.
        /// </summary>
        public virtual String GetAttributeName(int Index)
        {
            String RetVal = ((AttributeItem)client.RO()[Index]).P();
            return RetVal;

        }

        /// <summary>
        /// Result of s on the attribute at Index.
        /// </summary>
        public virtual String GetAttributeValue(int Index)
        {
            String RetVal = ((AttributeItem)client.RO()[Index]).s();
            return RetVal;

        }

        /// <summary>
        /// Result of A on the attribute at Index.
        /// </summary>
        public virtual String GetAttributeKey(int Index)
        {
            String RetVal = ((AttributeItem)client.RO()[Index]).A();
            return RetVal;

        }

        /// <summary>
        /// Writes U on the existing element at Index. No element is added, so Index must already be
        /// valid.
        /// </summary>
        public virtual void SetAttributeValue(int Index, String Value)
        {
            try
            {
                ((AttributeItem)client.RO()[Index]).U(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of G on the attribute at Index.
        /// </summary>
        public virtual String GetAttributeType(int Index)
        {
            String RetVal = ((AttributeItem)client.RO()[Index]).G();
            return RetVal;

        }

        /// <summary>
        /// Boolean from O on the attribute at Index.
        /// </summary>
        public virtual bool IsAttributeEnabled(int Index)
        {
            bool RetVal = ((AttributeItem)client.RO()[Index]).O();
            return RetVal;

        }

        /// <summary>
        /// Result of n on the attribute at Index. The setter below writes r.
        /// </summary>
        public virtual String GetAttributeDescription(int Index)
        {
            String RetVal = ((AttributeItem)client.RO()[Index]).n();
            return RetVal;

        }

        /// <summary>
        /// Writes r on the attribute at Index.
        /// </summary>
        public virtual void SetAttributeDescription(int Index, String Value)
        {
            try
            {
                ((AttributeItem)client.RO()[Index]).r(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// The payload members index the engine's GetPayloadParts list and cast each element to
        /// MimePayload. This one returns the content array as received.
        /// </summary>
        public virtual byte[] GetPayloadBytes(int Index)
        {
            byte[] RetVal = ((MimePayload)client.GetPayloadParts()[Index]).GetContent();
            return RetVal;

        }

        /// <summary>
        /// Decodes the content with TextCodec2.n, passing the engine's ov() result as the second
        /// argument. An EdiException from either call becomes ClientException.
        /// </summary>
        public virtual String GetPayloadText(int Index)
        {
            try
            {
                return TextCodec2.n(((MimePayload)client.GetPayloadParts()[Index]).GetContent(), this.client.ov());

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Replaces the content with a clone of Value, or with null when Value is null.
        /// </summary>
        public virtual void SetPayloadBytes(int Index, byte[] Value)
        {
            try
            {
                ((MimePayload)client.GetPayloadParts()[Index]).SetContent(Value != null ? (byte[])Value.Clone() : null);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Sets the content to the ByteConverter.BQ result over Value, offset and length.
        /// </summary>
        public virtual void SetPayloadBytesSegment(int Index, byte[] Value, int offset, int length)
        {
            try
            {
                ((MimePayload)client.GetPayloadParts()[Index]).SetContent(ByteConverter.BQ(Value, offset, length));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Stores text after ByteConverter.sQ. GetPayloadText decodes with TextCodec2.n instead, so
        /// writing and reading use separate conversions.
        /// </summary>
        public virtual void SetPayloadText(int Index, String Value)
        {
            try
            {
                ((MimePayload)client.GetPayloadParts()[Index]).SetContent(ByteConverter.sQ(Value));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Returns the part's content type via GetContentType. SetPayloadName writes the same
        /// field.
        /// </summary>
        public virtual String GetPayloadName(int Index)
        {
            String RetVal = ((MimePayload)client.GetPayloadParts()[Index]).GetContentType();
            return RetVal;

        }

        /// <summary>
        /// Writes the content type of the part at Index.
        /// </summary>
        public virtual void SetPayloadName(int Index, String Value)
        {
            try
            {
                ((MimePayload)client.GetPayloadParts()[Index]).SetContentType(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Returns GetMimeType. The matching setter writes through SetMimeTypeWithParams.
        /// </summary>
        public virtual String GetPayloadContentType(int Index)
        {
            String RetVal = ((MimePayload)client.GetPayloadParts()[Index]).GetMimeType();
            return RetVal;

        }

        /// <summary>
        /// Passes the value to SetMimeTypeWithParams on the part.
        /// </summary>
        public virtual void SetPayloadContentType(int Index, String Value)
        {
            try
            {
                ((MimePayload)client.GetPayloadParts()[Index]).SetMimeTypeWithParams(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// The GetPrimaryAddress result is cast to Stream. Any exception here, the cast included,
        /// reaches the caller unwrapped.
        /// </summary>
        public virtual Stream GetPayloadStream(int Index)
        {
            Stream RetVal = (Stream)((MimePayload)client.GetPayloadParts()[Index]).GetPrimaryAddress();
            return RetVal;

        }

        /// <summary>
        /// Value is cast to NativeStream before SetPrimaryAddress. The cast sits inside the try,
        /// but only EdiException is converted, so a failed cast passes through as is.
        /// </summary>
        public virtual void SetPayloadStream(int Index, Stream Value)
        {
            try
            {
                ((MimePayload)client.GetPayloadParts()[Index]).SetPrimaryAddress((NativeStream)Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// File name of the part at Index.
        /// </summary>
        public virtual String GetPayloadLocation(int Index)
        {
            String RetVal = ((MimePayload)client.GetPayloadParts()[Index]).GetFileName();
            return RetVal;

        }

        /// <summary>
        /// Writes the file name of the part at Index.
        /// </summary>
        public virtual void SetPayloadLocation(int Index, String Value)
        {
            try
            {
                ((MimePayload)client.GetPayloadParts()[Index]).SetFileName(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Secondary address cast to Stream, the counterpart of SetPayloadReference.
        /// </summary>
        public virtual Stream GetPayloadReference(int Index)
        {
            Stream RetVal = (Stream)((MimePayload)client.GetPayloadParts()[Index]).GetSecondaryAddress();
            return RetVal;

        }

        /// <summary>
        /// Casts Value to NativeStream and stores it as the secondary address.
        /// </summary>
        public virtual void SetPayloadReference(int Index, Stream Value)
        {
            try
            {
                ((MimePayload)client.GetPayloadParts()[Index]).SetSecondaryAddress((NativeStream)Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Returns GetPartCount of the part. SetPayloadSize writes SetPartCount.
        /// </summary>
        public virtual int GetPayloadSize(int Index)
        {
            int RetVal = ((MimePayload)client.GetPayloadParts()[Index]).GetPartCount();
            return RetVal;

        }

        /// <summary>
        /// Writes the part count of the part at Index.
        /// </summary>
        public virtual void SetPayloadSize(int Index, int Value)
        {
            try
            {
                ((MimePayload)client.GetPayloadParts()[Index]).SetPartCount(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Returns GetCurrentIndex of the part at Index. The Index argument selects the part, and
        /// the result is a separate value held by it.
        /// </summary>
        public virtual int GetPayloadCount(int Index)
        {
            int RetVal = ((MimePayload)client.GetPayloadParts()[Index]).GetCurrentIndex();
            return RetVal;

        }

        /// <summary>
        /// Writes SetCurrentIndex on the selected part.
        /// </summary>
        public virtual void SetPayloadCount(int Index, int Value)
        {
            try
            {
                ((MimePayload)client.GetPayloadParts()[Index]).SetCurrentIndex(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// GetCurrentName of the part at Index.
        /// </summary>
        public virtual String GetPayloadKind(int Index)
        {
            String RetVal = ((MimePayload)client.GetPayloadParts()[Index]).GetCurrentName();
            return RetVal;

        }

        /// <summary>
        /// Writes SetCurrentName on the selected part.
        /// </summary>
        public virtual void SetPayloadKind(int Index, String Value)
        {
            try
            {
                ((MimePayload)client.GetPayloadParts()[Index]).SetCurrentName(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// GetCurrentValue of the part at Index.
        /// </summary>
        public virtual String GetPayloadOwner(int Index)
        {
            String RetVal = ((MimePayload)client.GetPayloadParts()[Index]).GetCurrentValue();
            return RetVal;

        }

        /// <summary>
        /// Writes SetCurrentValue on the selected part.
        /// </summary>
        public virtual void SetPayloadOwner(int Index, String Value)
        {
            try
            {
                ((MimePayload)client.GetPayloadParts()[Index]).SetCurrentValue(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Content id of the part, via GetContentId.
        /// </summary>
        public virtual String GetPayloadSource(int Index)
        {
            String RetVal = ((MimePayload)client.GetPayloadParts()[Index]).GetContentId();
            return RetVal;

        }

        /// <summary>
        /// Writes the content id of the part.
        /// </summary>
        public virtual void SetPayloadSource(int Index, String Value)
        {
            try
            {
                ((MimePayload)client.GetPayloadParts()[Index]).SetContentId(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Description of the part, via GetDescription.
        /// </summary>
        public virtual String GetPayloadTarget(int Index)
        {
            String RetVal = ((MimePayload)client.GetPayloadParts()[Index]).GetDescription();
            return RetVal;

        }

        /// <summary>
        /// Writes the description of the part.
        /// </summary>
        public virtual void SetPayloadTarget(int Index, String Value)
        {
            try
            {
                ((MimePayload)client.GetPayloadParts()[Index]).SetDescription(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Transfer encoding of the part, via GetTransferEncoding.
        /// </summary>
        public virtual String GetPayloadNote(int Index)
        {
            String RetVal = ((MimePayload)client.GetPayloadParts()[Index]).GetTransferEncoding();
            return RetVal;

        }

        /// <summary>
        /// Writes the transfer encoding of the part.
        /// </summary>
        public virtual void SetPayloadNote(int Index, String Value)
        {
            try
            {
                ((MimePayload)client.GetPayloadParts()[Index]).SetTransferEncoding(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Data encryption algorithm, which the constructor sets to "AES128GCM" unless
        /// configuration stopped earlier.
        /// </summary>
        public virtual String GetRootName()
        {
            String RetVal = client.GetDataEncryptionAlgorithm();
            return RetVal;

        }

        /// <summary>
        /// Replaces the data encryption algorithm. No name check happens here.
        /// </summary>
        public virtual void SetRootName(String Value)
        {
            try
            {
                client.SetDataEncryptionAlgorithm(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// The property members index the engine's GetErrorList and cast elements to DeliveryError.
        /// This one reads GetCategory.
        /// </summary>
        public virtual String GetPropertyName(int Index)
        {
            String RetVal = ((DeliveryError)client.GetErrorList()[Index]).GetCategory();
            return RetVal;

        }

        /// <summary>
        /// Writes the category of the error at Index.
        /// </summary>
        public virtual void SetPropertyName(int Index, String Value)
        {
            try
            {
                ((DeliveryError)client.GetErrorList()[Index]).SetCategory(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// GetErrorCode of the error at Index.
        /// </summary>
        public virtual String GetPropertyValue(int Index)
        {
            String RetVal = ((DeliveryError)client.GetErrorList()[Index]).GetErrorCode();
            return RetVal;

        }

        /// <summary>
        /// Writes the error code of the element.
        /// </summary>
        public virtual void SetPropertyValue(int Index, String Value)
        {
            try
            {
                ((DeliveryError)client.GetErrorList()[Index]).SetErrorCode(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// GetDescription of the error at Index.
        /// </summary>
        public virtual String GetPropertyKey(int Index)
        {
            String RetVal = ((DeliveryError)client.GetErrorList()[Index]).GetDescription();
            return RetVal;

        }

        /// <summary>
        /// Writes the description of the element.
        /// </summary>
        public virtual void SetPropertyKey(int Index, String Value)
        {
            try
            {
                ((DeliveryError)client.GetErrorList()[Index]).SetDescription(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// GetComponent of the error at Index.
        /// </summary>
        public virtual String GetPropertyType(int Index)
        {
            String RetVal = ((DeliveryError)client.GetErrorList()[Index]).GetComponent();
            return RetVal;

        }

        /// <summary>
        /// Writes the component of the element.
        /// </summary>
        public virtual void SetPropertyType(int Index, String Value)
        {
            try
            {
                ((DeliveryError)client.GetErrorList()[Index]).SetComponent(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// GetProtocol of the error at Index.
        /// </summary>
        public virtual String GetPropertyDescription(int Index)
        {
            String RetVal = ((DeliveryError)client.GetErrorList()[Index]).GetProtocol();
            return RetVal;

        }

        /// <summary>
        /// Writes the protocol of the element.
        /// </summary>
        public virtual void SetPropertyDescription(int Index, String Value)
        {
            try
            {
                ((DeliveryError)client.GetErrorList()[Index]).SetProtocol(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// GetReference of the error at Index.
        /// </summary>
        public virtual String GetPropertyGroup(int Index)
        {
            String RetVal = ((DeliveryError)client.GetErrorList()[Index]).GetReference();
            return RetVal;

        }

        /// <summary>
        /// Writes the reference of the element.
        /// </summary>
        public virtual void SetPropertyGroup(int Index, String Value)
        {
            try
            {
                ((DeliveryError)client.GetErrorList()[Index]).SetReference(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Integer severity from GetSeverity of the error at Index. It is not a list position.
        /// </summary>
        public virtual int GetPropertyIndex(int Index)
        {
            int RetVal = ((DeliveryError)client.GetErrorList()[Index]).GetSeverity();
            return RetVal;

        }

        /// <summary>
        /// Writes the severity of the element.
        /// </summary>
        public virtual void SetPropertyIndex(int Index, int Value)
        {
            try
            {
                ((DeliveryError)client.GetErrorList()[Index]).SetSeverity(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// GetShortDescription of the error at Index.
        /// </summary>
        public virtual String GetPropertyOrigin(int Index)
        {
            String RetVal = ((DeliveryError)client.GetErrorList()[Index]).GetShortDescription();
            return RetVal;

        }

        /// <summary>
        /// Writes the short description of the element.
        /// </summary>
        public virtual void SetPropertyOrigin(int Index, String Value)
        {
            try
            {
                ((DeliveryError)client.GetErrorList()[Index]).SetShortDescription(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Passes a new ResetRequest to wR. The proxy members after it all work on client.Uy(), and
        /// apart from IsProxyMissing they dereference it without a null test.
        /// </summary>
        public virtual void AddProxySettings()
        {
            try
            {
                client.wR(new ResetRequest());

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// True when Uy() returns null.
        /// </summary>
        public virtual bool IsProxyMissing()
        {
            try
            {
                return client.Uy() == null;

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Boolean from M on the Uy() object.
        /// </summary>
        public virtual bool IsProxyEnabled()
        {
            bool RetVal = client.Uy().M();
            return RetVal;

        }

        /// <summary>
        /// Writes D on the Uy() object.
        /// </summary>
        public virtual void SetProxyEnabled(bool Value)
        {
            try
            {
                client.Uy().D(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Integer from K on Uy(). GetProxyTypeName names it.
        /// </summary>
        public virtual int GetProxyTypeCode()
        {
            int RetVal = client.Uy().K();
            return RetVal;

        }

        /// <summary>
        /// Valid codes are 0 to 3 and 10. For example, 3 gives "SOCKS5" and 10 gives "SOCKS4A",
        /// while 4 to 9 are rejected and end as ClientException.
        /// </summary>
        public virtual String GetProxyTypeName()
        {
            int i;

            try
            {
                i = this.GetProxyTypeCode();
                switch (i)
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
                        throw new EdiException("The Enum value '" + i + "' is invalid.");
                }

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Writes K(Value) on Uy(). The code is not checked here.
        /// </summary>
        public virtual void SetProxyTypeCode(int Value)
        {
            try
            {
                client.Uy().K(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Upper-cases, then matches, so "socks4a" stores 10. Null or unknown names end as
        /// ClientException.
        /// </summary>
        public virtual void SetProxyTypeName(String Value)
        {
            try
            {
                if (Value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }

                switch (Value.ToUpper())
                {
                    case "NONE":
                        SetProxyTypeCode(0);
                        break;
                    case "TUNNEL":
                        SetProxyTypeCode(1);
                        break;
                    case "SOCKS4":
                        SetProxyTypeCode(2);
                        break;
                    case "SOCKS5":
                        SetProxyTypeCode(3);
                        break;
                    case "SOCKS4A":
                        SetProxyTypeCode(10);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + Value + "' is invalid.");
                }

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of f on the Uy() object.
        /// </summary>
        public virtual String GetProxyHost()
        {
            String RetVal = client.Uy().f();
            return RetVal;

        }

        /// <summary>
        /// Passes Value to n on the Uy() object.
        /// </summary>
        public virtual void SetProxyHost(String Value)
        {
            try
            {
                client.Uy().n(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of L on the Uy() object.
        /// </summary>
        public virtual String GetProxyUsername()
        {
            String RetVal = client.Uy().L();
            return RetVal;

        }

        /// <summary>
        /// Passes Value to G on the Uy() object.
        /// </summary>
        public virtual void SetProxyUsername(String Value)
        {
            try
            {
                client.Uy().G(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Integer from t on the Uy() object.
        /// </summary>
        public virtual int GetProxyPort()
        {
            int RetVal = client.Uy().t();
            return RetVal;

        }

        /// <summary>
        /// Passes Value to c on the Uy() object.
        /// </summary>
        public virtual void SetProxyPort(int Value)
        {
            try
            {
                client.Uy().c(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of b on the Uy() object.
        /// </summary>
        public virtual String GetProxyPassword()
        {
            String RetVal = client.Uy().b();
            return RetVal;

        }

        public virtual void SetProxyPassword(String Value)
        {
            try
            {
                client.Uy().I(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Returns the attachment directory via GetAttachmentDir. SetMessageSubject writes the same
        /// setting.
        /// </summary>
        public virtual String GetMessageSubject()
        {
            String RetVal = client.GetAttachmentDir();
            return RetVal;

        }

        /// <summary>
        /// Stores the value as the engine's attachment directory.
        /// </summary>
        public virtual void SetMessageSubject(String Value)
        {
            try
            {
                client.SetAttachmentDir(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Returns pY. SetMessageVersion writes through ddv.
        /// </summary>
        public virtual String GetMessageVersion()
        {
            String RetVal = client.pY();
            return RetVal;

        }

        /// <summary>
        /// Passes the value to ddv on the engine.
        /// </summary>
        public virtual void SetMessageVersion(String Value)
        {
            try
            {
                client.ddv(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Reads GetLogDirectory, while SetMessageFingerprint writes SetLogFileTemplate. The two
        /// touch different engine members, so a written value is not simply read back here.
        /// </summary>
        public virtual String GetMessageFingerprint()
        {
            String RetVal = client.GetLogDirectory();
            return RetVal;

        }

        /// <summary>
        /// Stores the value as the engine's log file template.
        /// </summary>
        public virtual void SetMessageFingerprint(String Value)
        {
            try
            {
                client.SetLogFileTemplate(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Log file path from the engine. No matching setter is declared in this class.
        /// </summary>
        public virtual String GetMessageContact()
        {
            String RetVal = client.GetLogFilePath();
            return RetVal;

        }

        /// <summary>
        /// Engine message id, which SetMessageVendor writes.
        /// </summary>
        public virtual String GetMessageVendor()
        {
            String RetVal = client.GetMessageId();
            return RetVal;

        }

        /// <summary>
        /// Stores the value as the engine's message id.
        /// </summary>
        public virtual void SetMessageVendor(String Value)
        {
            try
            {
                client.SetMessageId(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// The header members index GetMessageProperties and cast elements to NameValuePair. This
        /// one returns GetName.
        /// </summary>
        public virtual String GetHeaderName(int Index)
        {
            String RetVal = ((NameValuePair)client.GetMessageProperties()[Index]).GetName();
            return RetVal;

        }

        /// <summary>
        /// Writes the name of the pair at Index.
        /// </summary>
        public virtual void SetHeaderName(int Index, String Value)
        {
            try
            {
                ((NameValuePair)client.GetMessageProperties()[Index]).SetName(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Returns GetPrefix of the pair, not GetValue, which GetHeaderKey returns.
        /// </summary>
        public virtual String GetHeaderValue(int Index)
        {
            String RetVal = ((NameValuePair)client.GetMessageProperties()[Index]).GetPrefix();
            return RetVal;

        }

        /// <summary>
        /// Writes the prefix of the pair at Index.
        /// </summary>
        public virtual void SetHeaderValue(int Index, String Value)
        {
            try
            {
                ((NameValuePair)client.GetMessageProperties()[Index]).SetPrefix(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Returns GetValue of the pair at Index.
        /// </summary>
        public virtual String GetHeaderKey(int Index)
        {
            String RetVal = ((NameValuePair)client.GetMessageProperties()[Index]).GetValue();
            return RetVal;

        }

        /// <summary>
        /// Writes the value of the pair at Index.
        /// </summary>
        public virtual void SetHeaderKey(int Index, String Value)
        {
            try
            {
                ((NameValuePair)client.GetMessageProperties()[Index]).SetValue(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Mpc setting, cleared by the constructor.
        /// </summary>
        public virtual String GetMessageAgent()
        {
            String RetVal = client.GetMpc();
            return RetVal;

        }

        /// <summary>
        /// Stores the value as the engine's Mpc.
        /// </summary>
        public virtual void SetMessageAgent(String Value)
        {
            try
            {
                client.SetMpc(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Original SOAP message text held by the engine.
        /// </summary>
        public virtual String GetMessageRegion()
        {
            String RetVal = client.GetOriginalSoapMessage();
            return RetVal;

        }

        /// <summary>
        /// Replaces the engine's original SOAP message text.
        /// </summary>
        public virtual void SetMessageRegion(String Value)
        {
            try
            {
                client.SetOriginalSoapMessage(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Original message id held by the engine.
        /// </summary>
        public virtual String GetMessageZone()
        {
            String RetVal = client.GetOriginalMessageId();
            return RetVal;

        }

        /// <summary>
        /// Replaces the engine's original message id.
        /// </summary>
        public virtual void SetMessageZone(String Value)
        {
            try
            {
                client.SetOriginalMessageId(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Engine profile code, 0 after construction.
        /// </summary>
        public virtual int GetProfileCode()
        {
            int RetVal = client.GetProfile();
            return RetVal;

        }

        /// <summary>
        /// 0 is "STANDARD", 1 "ENTSOG", 2 "EDELIVERY" and 3 "BDEW". Any other code ends as
        /// ClientException.
        /// </summary>
        public virtual String GetProfileName()
        {
            int i;

            try
            {
                i = this.GetProfileCode();
                switch (i)
                {
                    case 0:
                        return "STANDARD";
                    case 1:
                        return "ENTSOG";
                    case 2:
                        return "EDELIVERY";
                    case 3:
                        return "BDEW";
                    default:
                        throw new EdiException("The Enum value '" + i + "' is invalid.");
                }

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Passes the code to SetProfile. No check is made here.
        /// </summary>
        public virtual void SetProfileCode(int Value)
        {
            try
            {
                client.SetProfile(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Name to profile code, matched after ToUpper, so "bdew" stores 3.
        /// </summary>
        public virtual void SetProfileName(String Value)
        {
            try
            {
                if (Value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }

                switch (Value.ToUpper())
                {
                    case "STANDARD":
                        SetProfileCode(0);
                        break;
                    case "ENTSOG":
                        SetProfileCode(1);
                        break;
                    case "EDELIVERY":
                        SetProfileCode(2);
                        break;
                    case "BDEW":
                        SetProfileCode(3);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + Value + "' is invalid.");
                }

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Passes a new empty AuthorizationEntry to jP. The authorization members below act on
        /// client.bP(), and only IsAuthorizationMissing checks it for null.
        /// </summary>
        public virtual void AddAuthorizationEntry()
        {
            try
            {
                client.jP(new AuthorizationEntry());

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// AuthorizationEntry built from the string and port arguments.
        /// </summary>
        public virtual void AddAuthorizationEntry(String Proxy, int port)
        {
            try
            {
                client.jP(new AuthorizationEntry(Proxy, port));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Four-argument form that adds the user name and password to the entry.
        /// </summary>
        public virtual void AddAuthorizationEntry(String Proxy, int port, String username, String password)
        {
            try
            {
                client.jP(new AuthorizationEntry(Proxy, port, username, password));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// True when bP() returns null.
        /// </summary>
        public virtual bool IsAuthorizationMissing()
        {
            try
            {
                return client.bP() == null;

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Integer from n on bP().
        /// </summary>
        public virtual int GetAuthorizationTypeCode()
        {
            int RetVal = client.bP().n();
            return RetVal;

        }

        /// <summary>
        /// Codes 0 to 5 map to "BASIC", "DIGEST", "PROPRIETARY", "NONE", "NTLM" and "NEGOTIATE" in
        /// order. For example, 4 gives "NTLM", while 6 ends as ClientException.
        /// </summary>
        public virtual String GetAuthorizationTypeName()
        {
            int i;

            try
            {
                i = this.GetAuthorizationTypeCode();
                switch (i)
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
                        throw new EdiException("The Enum value '" + i + "' is invalid.");
                }

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Writes U(Value) on bP(). No check is made here.
        /// </summary>
        public virtual void SetAuthorizationTypeCode(int Value)
        {
            try
            {
                client.bP().U(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Reverse of GetAuthorizationTypeName: "negotiate" upper-cases and stores 5.
        /// </summary>
        public virtual void SetAuthorizationTypeName(String Value)
        {
            try
            {
                if (Value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }

                switch (Value.ToUpper())
                {
                    case "BASIC":
                        SetAuthorizationTypeCode(0);
                        break;
                    case "DIGEST":
                        SetAuthorizationTypeCode(1);
                        break;
                    case "PROPRIETARY":
                        SetAuthorizationTypeCode(2);
                        break;
                    case "NONE":
                        SetAuthorizationTypeCode(3);
                        break;
                    case "NTLM":
                        SetAuthorizationTypeCode(4);
                        break;
                    case "NEGOTIATE":
                        SetAuthorizationTypeCode(5);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + Value + "' is invalid.");
                }

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Boolean from w on bP().
        /// </summary>
        public virtual bool IsAuthorizationEnabled()
        {
            bool RetVal = client.bP().w();
            return RetVal;

        }

        /// <summary>
        /// Writes q on bP().
        /// </summary>
        public virtual void SetAuthorizationEnabled(bool Value)
        {
            try
            {
                client.bP().q(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of X on bP().
        /// </summary>
        public virtual String GetAuthorizationUser()
        {
            String RetVal = client.bP().X();
            return RetVal;

        }

        /// <summary>
        /// Passes the value to K on bP().
        /// </summary>
        public virtual void SetAuthorizationUser(String Value)
        {
            try
            {
                client.bP().K(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Integer from U on bP().
        /// </summary>
        public virtual int GetAuthorizationPort()
        {
            int RetVal = client.bP().U();
            return RetVal;

        }

        /// <summary>
        /// Passes the integer to s on bP().
        /// </summary>
        public virtual void SetAuthorizationPort(int Value)
        {
            try
            {
                client.bP().s(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// String from K on bP(). The setter passes its value to H.
        /// </summary>
        public virtual String GetAuthorizationRealm()
        {
            String RetVal = client.bP().K();
            return RetVal;

        }

        /// <summary>
        /// Passes the value to H on bP().
        /// </summary>
        public virtual void SetAuthorizationRealm(String Value)
        {
            try
            {
                client.bP().H(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Integer from t on bP().
        /// </summary>
        public virtual int GetAuthorizationModeCode()
        {
            int RetVal = client.bP().t();
            return RetVal;

        }

        /// <summary>
        /// 0 is "AUTOMATIC", 1 "ALWAYS", 2 "NEVER" and 3 "TUNNEL". Others end as ClientException.
        /// "TUNNEL" is also a proxy type name, but with code 1 there, so the two tables are not
        /// interchangeable.
        /// </summary>
        public virtual String GetAuthorizationModeName()
        {
            int i;

            try
            {
                i = this.GetAuthorizationModeCode();
                switch (i)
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
                        throw new EdiException("The Enum value '" + i + "' is invalid.");
                }

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Writes M(Value) on bP().
        /// </summary>
        public virtual void SetAuthorizationModeCode(int Value)
        {
            try
            {
                client.bP().M(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Name to mode code: "never" stores 2.
        /// </summary>
        public virtual void SetAuthorizationModeName(String Value)
        {
            try
            {
                if (Value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }

                switch (Value.ToUpper())
                {
                    case "AUTOMATIC":
                        SetAuthorizationModeCode(0);
                        break;
                    case "ALWAYS":
                        SetAuthorizationModeCode(1);
                        break;
                    case "NEVER":
                        SetAuthorizationModeCode(2);
                        break;
                    case "TUNNEL":
                        SetAuthorizationModeCode(3);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + Value + "' is invalid.");
                }

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of O on bP().
        /// </summary>
        public virtual String GetAuthorizationDomain()
        {
            String RetVal = client.bP().O();
            return RetVal;

        }

        /// <summary>
        /// Passes the value to b on bP().
        /// </summary>
        public virtual void SetAuthorizationDomain(String Value)
        {
            try
            {
                client.bP().b(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Installs an empty LabeledValue as the engine's non-repudiation receipt, replacing any
        /// previous one. The trust anchor members read and write this object.
        /// </summary>
        public virtual void AddTrustAnchorEntry()
        {
            try
            {
                client.SetNonRepudiationReceipt(new LabeledValue());

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// LabeledValue built from Key and Value, in that order.
        /// </summary>
        public virtual void AddTrustAnchorEntry(String Key, String Value)
        {
            try
            {
                client.SetNonRepudiationReceipt(new LabeledValue(Key, Value));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// True when no receipt object is set.
        /// </summary>
        public virtual bool IsTrustAnchorMissing()
        {
            try
            {
                return client.GetNonRepudiationReceipt() == null;

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Label of the receipt object, read without a null check.
        /// </summary>
        public virtual String GetTrustAnchorSubject()
        {
            String RetVal = client.GetNonRepudiationReceipt().GetLabel();
            return RetVal;

        }

        /// <summary>
        /// Writes the label of the existing receipt object.
        /// </summary>
        public virtual void SetTrustAnchorSubject(String Value)
        {
            try
            {
                client.GetNonRepudiationReceipt().SetLabel(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Text of the receipt object, the field SetTrustAnchorIssuer writes.
        /// </summary>
        public virtual String GetTrustAnchorIssuer()
        {
            String RetVal = client.GetNonRepudiationReceipt().GetText();
            return RetVal;

        }

        /// <summary>
        /// Writes the text of the existing receipt object.
        /// </summary>
        public virtual void SetTrustAnchorIssuer(String Value)
        {
            try
            {
                client.GetNonRepudiationReceipt().SetText(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Engine exchange state, 0 after construction.
        /// </summary>
        public virtual int GetSyncModeCode()
        {
            int RetVal = client.GetExchangeState();
            return RetVal;

        }

        /// <summary>
        /// 0 is "SYNC", 1 "ASYNC" and 2 "NONE". Others end as ClientException.
        /// </summary>
        public virtual String GetSyncModeName()
        {
            int i;

            try
            {
                i = this.GetSyncModeCode();
                switch (i)
                {
                    case 0:
                        return "SYNC";
                    case 1:
                        return "ASYNC";
                    case 2:
                        return "NONE";
                    default:
                        throw new EdiException("The Enum value '" + i + "' is invalid.");
                }

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Passes the code to SetExchangeState. No check is made here.
        /// </summary>
        public virtual void SetSyncModeCode(int Value)
        {
            try
            {
                client.SetExchangeState(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Name to exchange state: "async" stores 1.
        /// </summary>
        public virtual void SetSyncModeName(String Value)
        {
            try
            {
                if (Value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }

                switch (Value.ToUpper())
                {
                    case "SYNC":
                        SetSyncModeCode(0);
                        break;
                    case "ASYNC":
                        SetSyncModeCode(1);
                        break;
                    case "NONE":
                        SetSyncModeCode(2);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + Value + "' is invalid.");
                }

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// The attachment members index the engine's GetEncryptionCerts list and cast elements to
        /// KeyMaterial, using the same accessors as the single certificate slots. This one returns
        /// dWW.
        /// </summary>
        public virtual String GetAttachmentName(int Index)
        {
            String RetVal = ((KeyMaterial)client.GetEncryptionCerts()[Index]).dWW();
            return RetVal;

        }

        /// <summary>
        /// ddu of the element, returned as received.
        /// </summary>
        public virtual byte[] GetAttachmentBytes(int Index)
        {
            byte[] RetVal = ((KeyMaterial)client.GetEncryptionCerts()[Index]).ddu();
            return RetVal;

        }

        /// <summary>
        /// Decodes the element's ddu with TextCodec2.n and the engine's ov() result, converting
        /// EdiException to ClientException.
        /// </summary>
        public virtual String GetAttachmentText(int Index)
        {
            try
            {
                return TextCodec2.n(((KeyMaterial)client.GetEncryptionCerts()[Index]).ddu(), this.client.ov());

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Stores a clone of Value through K on the element.
        /// </summary>
        public virtual void SetAttachmentBytes(int Index, byte[] Value)
        {
            try
            {
                ((KeyMaterial)client.GetEncryptionCerts()[Index]).K(Value != null ? (byte[])Value.Clone() : null);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Stores the ByteConverter.BQ result through K on the element.
        /// </summary>
        public virtual void SetAttachmentBytesSegment(int Index, byte[] Value, int offset, int length)
        {
            try
            {
                ((KeyMaterial)client.GetEncryptionCerts()[Index]).K(ByteConverter.BQ(Value, offset, length));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Stores the ByteConverter.sQ result through K on the element.
        /// </summary>
        public virtual void SetAttachmentText(int Index, String Value)
        {
            try
            {
                ((KeyMaterial)client.GetEncryptionCerts()[Index]).K(ByteConverter.sQ(Value));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dWi on the element.
        /// </summary>
        public virtual String GetAttachmentType(int Index)
        {
            String RetVal = ((KeyMaterial)client.GetEncryptionCerts()[Index]).dWi();
            return RetVal;

        }

        /// <summary>
        /// Result of dWm on the element.
        /// </summary>
        public virtual String GetAttachmentDescription(int Index)
        {
            String RetVal = ((KeyMaterial)client.GetEncryptionCerts()[Index]).dWm();
            return RetVal;

        }

        /// <summary>
        /// Writes y on the element, the accessor the slot password setters use.
        /// GetAttachmentDescription reads dWm instead.
        /// </summary>
        public virtual void SetAttachmentDescription(int Index, String Value)
        {
            try
            {
                ((KeyMaterial)client.GetEncryptionCerts()[Index]).y(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dih on the element.
        /// </summary>
        public virtual String GetAttachmentAlias(int Index)
        {
            String RetVal = ((KeyMaterial)client.GetEncryptionCerts()[Index]).dih();
            return RetVal;

        }

        /// <summary>
        /// Result of dik on the element.
        /// </summary>
        public virtual String GetAttachmentLocation(int Index)
        {
            String RetVal = ((KeyMaterial)client.GetEncryptionCerts()[Index]).dik();
            return RetVal;

        }

        /// <summary>
        /// Result of diR on the element.
        /// </summary>
        public virtual String GetAttachmentStore(int Index)
        {
            String RetVal = ((KeyMaterial)client.GetEncryptionCerts()[Index]).diR();
            return RetVal;

        }

        /// <summary>
        /// Result of dWR on the element.
        /// </summary>
        public virtual String GetAttachmentAlgorithm(int Index)
        {
            String RetVal = ((KeyMaterial)client.GetEncryptionCerts()[Index]).dWR();
            return RetVal;

        }

        /// <summary>
        /// Result of dWB on the element.
        /// </summary>
        public virtual String GetAttachmentFormat(int Index)
        {
            String RetVal = ((KeyMaterial)client.GetEncryptionCerts()[Index]).dWB();
            return RetVal;

        }

        /// <summary>
        /// Boolean from dWS on the element.
        /// </summary>
        public virtual bool IsAttachmentPrivate(int Index)
        {
            bool RetVal = ((KeyMaterial)client.GetEncryptionCerts()[Index]).dWS();
            return RetVal;

        }

        /// <summary>
        /// Result of dWl on the element.
        /// </summary>
        public virtual String GetAttachmentFilePath(int Index)
        {
            String RetVal = ((KeyMaterial)client.GetEncryptionCerts()[Index]).dWl();
            return RetVal;

        }

        /// <summary>
        /// Result of dWN on the element.
        /// </summary>
        public virtual String GetAttachmentCommonName(int Index)
        {
            String RetVal = ((KeyMaterial)client.GetEncryptionCerts()[Index]).dWN();
            return RetVal;

        }

        /// <summary>
        /// Result of dWx on the element.
        /// </summary>
        public virtual String GetAttachmentPrefix(int Index)
        {
            String RetVal = ((KeyMaterial)client.GetEncryptionCerts()[Index]).dWx();
            return RetVal;

        }

        /// <summary>
        /// Writes j on the element at Index.
        /// </summary>
        public virtual void SetAttachmentAlias(int Index, String Value)
        {
            try
            {
                ((KeyMaterial)client.GetEncryptionCerts()[Index]).j(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Integer from dWY on the element.
        /// </summary>
        public virtual int GetAttachmentSize(int Index)
        {
            int RetVal = ((KeyMaterial)client.GetEncryptionCerts()[Index]).dWY();
            return RetVal;

        }

        /// <summary>
        /// Result of dWa on the element.
        /// </summary>
        public virtual String GetAttachmentSubject(int Index)
        {
            String RetVal = ((KeyMaterial)client.GetEncryptionCerts()[Index]).dWa();
            return RetVal;

        }

        /// <summary>
        /// Result of dWF on the element.
        /// </summary>
        public virtual String GetAttachmentProvider(int Index)
        {
            String RetVal = ((KeyMaterial)client.GetEncryptionCerts()[Index]).dWF();
            return RetVal;

        }

        /// <summary>
        /// ddS of the element, returned as received.
        /// </summary>
        public virtual byte[] GetAttachmentRawBytes(int Index)
        {
            byte[] RetVal = ((KeyMaterial)client.GetEncryptionCerts()[Index]).ddS();
            return RetVal;

        }

        /// <summary>
        /// Uses TextCodec2.n over ddS, where GetAttachmentText uses ddu.
        /// </summary>
        public virtual String GetAttachmentRawText(int Index)
        {
            try
            {
                return TextCodec2.n(((KeyMaterial)client.GetEncryptionCerts()[Index]).ddS(), this.client.ov());

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Stores a clone of Value through H on the element.
        /// </summary>
        public virtual void SetAttachmentRawBytes(int Index, byte[] Value)
        {
            try
            {
                ((KeyMaterial)client.GetEncryptionCerts()[Index]).H(Value != null ? (byte[])Value.Clone() : null);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Stores the ByteConverter.BQ result through H on the element.
        /// </summary>
        public virtual void SetAttachmentRawBytesSegment(int Index, byte[] Value, int offset, int length)
        {
            try
            {
                ((KeyMaterial)client.GetEncryptionCerts()[Index]).H(ByteConverter.BQ(Value, offset, length));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Stores the ByteConverter.sQ result through H on the element.
        /// </summary>
        public virtual void SetAttachmentRawText(int Index, String Value)
        {
            try
            {
                ((KeyMaterial)client.GetEncryptionCerts()[Index]).H(ByteConverter.sQ(Value));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of ddB on the element.
        /// </summary>
        public virtual String GetAttachmentEncoding(int Index)
        {
            String RetVal = ((KeyMaterial)client.GetEncryptionCerts()[Index]).ddB();
            return RetVal;

        }

        /// <summary>
        /// Writes X on the element at Index.
        /// </summary>
        public virtual void SetAttachmentEncoding(int Index, String Value)
        {
            try
            {
                ((KeyMaterial)client.GetEncryptionCerts()[Index]).X(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Raw code from ddN. Unlike the single certificate slots, list elements get no name
        /// mapping in this class.
        /// </summary>
        public virtual int GetAttachmentStoreCode(int Index)
        {
            int RetVal = ((KeyMaterial)client.GetEncryptionCerts()[Index]).ddN();
            return RetVal;

        }

        /// <summary>
        /// Passes the code to n on the element. The code is not range-checked here.
        /// </summary>
        public virtual void SetAttachmentStoreCode(int Index, int Value)
        {
            try
            {
                ((KeyMaterial)client.GetEncryptionCerts()[Index]).n(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dWh on the element.
        /// </summary>
        public virtual String GetAttachmentContainer(int Index)
        {
            String RetVal = ((KeyMaterial)client.GetEncryptionCerts()[Index]).dWh();
            return RetVal;

        }

        /// <summary>
        /// Writes U on the element at Index.
        /// </summary>
        public virtual void SetAttachmentContainer(int Index, String Value)
        {
            try
            {
                ((KeyMaterial)client.GetEncryptionCerts()[Index]).U(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dda on the element.
        /// </summary>
        public virtual String GetAttachmentSerial(int Index)
        {
            String RetVal = ((KeyMaterial)client.GetEncryptionCerts()[Index]).dda();
            return RetVal;

        }

        /// <summary>
        /// Result of dWo on the element.
        /// </summary>
        public virtual String GetAttachmentOrganization(int Index)
        {
            String RetVal = ((KeyMaterial)client.GetEncryptionCerts()[Index]).dWo();
            return RetVal;

        }

        /// <summary>
        /// Result of dWp on the element.
        /// </summary>
        public virtual String GetAttachmentDepartment(int Index)
        {
            String RetVal = ((KeyMaterial)client.GetEncryptionCerts()[Index]).dWp();
            return RetVal;

        }

        /// <summary>
        /// Result of dWv on the element.
        /// </summary>
        public virtual String GetAttachmentCountry(int Index)
        {
            String RetVal = ((KeyMaterial)client.GetEncryptionCerts()[Index]).dWv();
            return RetVal;

        }

        /// <summary>
        /// Result of dWz on the element.
        /// </summary>
        public virtual String GetAttachmentLocality(int Index)
        {
            String RetVal = ((KeyMaterial)client.GetEncryptionCerts()[Index]).dWz();
            return RetVal;

        }

        /// <summary>
        /// Writes b on the element at Index.
        /// </summary>
        public virtual void SetAttachmentLocality(int Index, String Value)
        {
            try
            {
                ((KeyMaterial)client.GetEncryptionCerts()[Index]).b(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Integer from dim on the element.
        /// </summary>
        public virtual int GetAttachmentOptions(int Index)
        {
            int RetVal = ((KeyMaterial)client.GetEncryptionCerts()[Index]).dim();
            return RetVal;

        }

        /// <summary>
        /// Passes the integer to nV on the element.
        /// </summary>
        public virtual void SetAttachmentOptions(int Index, int Value)
        {
            try
            {
                ((KeyMaterial)client.GetEncryptionCerts()[Index]).nV(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of did on the element.
        /// </summary>
        public virtual String GetAttachmentReference(int Index)
        {
            String RetVal = ((KeyMaterial)client.GetEncryptionCerts()[Index]).did();
            return RetVal;

        }

        /// <summary>
        /// Reference-to-message id, cleared by the constructor.
        /// </summary>
        public virtual String GetServiceTag()
        {
            String RetVal = client.GetRefToMessageId();
            return RetVal;

        }

        /// <summary>
        /// Stores the value as the reference-to-message id.
        /// </summary>
        public virtual void SetServiceTag(String Value)
        {
            try
            {
                client.SetRefToMessageId(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Engine service name, for which the constructor installs a default.
        /// </summary>
        public virtual String GetServiceServer()
        {
            String RetVal = client.GetServiceName();
            return RetVal;

        }

        /// <summary>
        /// Replaces the engine's service name.
        /// </summary>
        public virtual void SetServiceServer(String Value)
        {
            try
            {
                client.SetServiceName(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Engine action, also given a default in the constructor.
        /// </summary>
        public virtual String GetServiceDomain()
        {
            String RetVal = client.GetAction();
            return RetVal;

        }

        /// <summary>
        /// Replaces the engine's action.
        /// </summary>
        public virtual void SetServiceDomain(String Value)
        {
            try
            {
                client.SetAction(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Engine service type, cleared at construction.
        /// </summary>
        public virtual String GetServiceLocation()
        {
            String RetVal = client.GetServiceType();
            return RetVal;

        }

        /// <summary>
        /// Replaces the engine's service type.
        /// </summary>
        public virtual void SetServiceLocation(String Value)
        {
            try
            {
                client.SetServiceType(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Signature algorithm, "sha-256" after construction unless configuration stopped earlier.
        /// </summary>
        public virtual String GetServiceSource()
        {
            String RetVal = client.GetSignatureAlgorithm();
            return RetVal;

        }

        /// <summary>
        /// Replaces the signature algorithm. No name check happens here.
        /// </summary>
        public virtual void SetServiceSource(String Value)
        {
            try
            {
                client.SetSignatureAlgorithm(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Installs a new empty KeyMaterial as the engine's encryption certificate, replacing any
        /// earlier one. The EncryptionCertificate members read this slot. The overloads mirror the
        /// outbound ones.
        /// </summary>
        public virtual void AddInboundAttachment()
        {
            try
            {
                client.SetEncryptionCertificate(new KeyMaterial());

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Encryption certificate KeyMaterial built from one string.
        /// </summary>
        public virtual void AddInboundAttachment(String Payload)
        {
            try
            {
                client.SetEncryptionCertificate(new KeyMaterial(Payload));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Clones the array, if any, before building the KeyMaterial.
        /// </summary>
        public virtual void AddInboundAttachment(byte[] Payload)
        {
            try
            {
                client.SetEncryptionCertificate(new KeyMaterial(Payload != null ? (byte[])Payload.Clone() : null));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Four-argument KeyMaterial from Passed and three strings.
        /// </summary>
        public virtual void AddInboundAttachmentWithType(int Passed, String PayloadContentType, String PayloadContentId, String Payload)
        {
            try
            {
                client.SetEncryptionCertificate(new KeyMaterial(Passed, PayloadContentType, PayloadContentId, Payload));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Five-argument form ending with PayloadName.
        /// </summary>
        public virtual void AddInboundAttachmentWithTypeAndHash(int Passed, String PayloadContentType, String PayloadContentId, String Payload, String PayloadName)
        {
            try
            {
                client.SetEncryptionCertificate(new KeyMaterial(Passed, PayloadContentType, PayloadContentId, Payload, PayloadName));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Typed form with Payload cloned when not null.
        /// </summary>
        public virtual void AddInboundAttachmentWithType(int Passed, String PayloadContentType, String PayloadContentId, byte[] Payload)
        {
            try
            {
                client.SetEncryptionCertificate(new KeyMaterial(Passed, PayloadContentType, PayloadContentId, Payload != null ? (byte[])Payload.Clone() : null));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Typed form with the second argument as a cloned byte array.
        /// </summary>
        public virtual void AddInboundAttachmentWithType(int Passed, byte[] PayloadContentType, String PayloadContentId, String Payload)
        {
            try
            {
                client.SetEncryptionCertificate(new KeyMaterial(Passed, PayloadContentType != null ? (byte[])PayloadContentType.Clone() : null, PayloadContentId, Payload));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Five-argument form with a cloned byte array in second position.
        /// </summary>
        public virtual void AddInboundAttachmentWithTypeAndHash(int Passed, byte[] PayloadContentType, String PayloadContentId, String Payload, String PayloadName)
        {
            try
            {
                client.SetEncryptionCertificate(new KeyMaterial(Passed, PayloadContentType != null ? (byte[])PayloadContentType.Clone() : null, PayloadContentId, Payload, PayloadName));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Both byte array arguments are cloned independently.
        /// </summary>
        public virtual void AddInboundAttachmentWithType(int Passed, byte[] PayloadContentType, String PayloadContentId, byte[] Payload)
        {
            try
            {
                client.SetEncryptionCertificate(new KeyMaterial(Passed, PayloadContentType != null ? (byte[])PayloadContentType.Clone() : null, PayloadContentId, Payload != null ? (byte[])Payload.Clone() : null));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// True while GetEncryptionCertificate returns null. Check it before the getters below,
        /// which dereference the slot directly.
        /// </summary>
        public virtual bool IsEncryptionCertificateMissing()
        {
            try
            {
                return client.GetEncryptionCertificate() == null;

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dWW on the encryption certificate.
        /// </summary>
        public virtual String GetEncryptionCertificateName()
        {
            String RetVal = client.GetEncryptionCertificate().dWW();
            return RetVal;

        }

        /// <summary>
        /// ddu of the encryption certificate, not cloned here.
        /// </summary>
        public virtual byte[] GetEncryptionCertificateBytes()
        {
            byte[] RetVal = client.GetEncryptionCertificate().ddu();
            return RetVal;

        }

        /// <summary>
        /// Stores a clone of Value through K on the encryption certificate.
        /// </summary>
        public virtual void SetEncryptionCertificateBytes(byte[] Value)
        {
            try
            {
                client.GetEncryptionCertificate().K(Value != null ? (byte[])Value.Clone() : null);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Stores the ByteConverter.BQ result through K.
        /// </summary>
        public virtual void SetEncryptionCertificateBytesSegment(byte[] Value, int offset, int length)
        {
            try
            {
                client.GetEncryptionCertificate().K(ByteConverter.BQ(Value, offset, length));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Stores the ByteConverter.sQ result through K.
        /// </summary>
        public virtual void SetEncryptionCertificateBytes(String Value)
        {
            try
            {
                client.GetEncryptionCertificate().K(ByteConverter.sQ(Value));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dWi on the encryption certificate.
        /// </summary>
        public virtual String GetEncryptionCertificateThumbprint()
        {
            String RetVal = client.GetEncryptionCertificate().dWi();
            return RetVal;

        }

        /// <summary>
        /// Result of dWm on the encryption certificate.
        /// </summary>
        public virtual String GetEncryptionCertificateIssuer()
        {
            String RetVal = client.GetEncryptionCertificate().dWm();
            return RetVal;

        }

        /// <summary>
        /// Passes the value to y on the encryption certificate.
        /// </summary>
        public virtual void SetEncryptionCertificatePassword(String Value)
        {
            try
            {
                client.GetEncryptionCertificate().y(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dih. The alias setter writes j.
        /// </summary>
        public virtual String GetEncryptionCertificateAlias()
        {
            String RetVal = client.GetEncryptionCertificate().dih();
            return RetVal;

        }

        /// <summary>
        /// Result of dik on the encryption certificate.
        /// </summary>
        public virtual String GetEncryptionCertificateLocation()
        {
            String RetVal = client.GetEncryptionCertificate().dik();
            return RetVal;

        }

        /// <summary>
        /// Result of diR on the encryption certificate.
        /// </summary>
        public virtual String GetEncryptionCertificateStore()
        {
            String RetVal = client.GetEncryptionCertificate().diR();
            return RetVal;

        }

        /// <summary>
        /// Result of dWR on the encryption certificate.
        /// </summary>
        public virtual String GetEncryptionCertificateAlgorithm()
        {
            String RetVal = client.GetEncryptionCertificate().dWR();
            return RetVal;

        }

        /// <summary>
        /// Result of dWB on the encryption certificate.
        /// </summary>
        public virtual String GetEncryptionCertificateFormat()
        {
            String RetVal = client.GetEncryptionCertificate().dWB();
            return RetVal;

        }

        /// <summary>
        /// Boolean from dWS on the encryption certificate.
        /// </summary>
        public virtual bool HasEncryptionCertificatePrivateKey()
        {
            bool RetVal = client.GetEncryptionCertificate().dWS();
            return RetVal;

        }

        /// <summary>
        /// Result of dWl on the encryption certificate.
        /// </summary>
        public virtual String GetEncryptionCertificateFilePath()
        {
            String RetVal = client.GetEncryptionCertificate().dWl();
            return RetVal;

        }

        /// <summary>
        /// Result of dWN on the encryption certificate.
        /// </summary>
        public virtual String GetEncryptionCertificateCommonName()
        {
            String RetVal = client.GetEncryptionCertificate().dWN();
            return RetVal;

        }

        /// <summary>
        /// Result of dWx on the encryption certificate.
        /// </summary>
        public virtual String GetEncryptionCertificatePrefix()
        {
            String RetVal = client.GetEncryptionCertificate().dWx();
            return RetVal;

        }

        /// <summary>
        /// Writes j on the encryption certificate.
        /// </summary>
        public virtual void SetEncryptionCertificateAlias(String Value)
        {
            try
            {
                client.GetEncryptionCertificate().j(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Integer from dWY on the encryption certificate.
        /// </summary>
        public virtual int GetEncryptionCertificateKeySize()
        {
            int RetVal = client.GetEncryptionCertificate().dWY();
            return RetVal;

        }

        /// <summary>
        /// Result of dWa on the encryption certificate.
        /// </summary>
        public virtual String GetEncryptionCertificateSubject()
        {
            String RetVal = client.GetEncryptionCertificate().dWa();
            return RetVal;

        }

        /// <summary>
        /// Result of dWF on the encryption certificate.
        /// </summary>
        public virtual String GetEncryptionCertificateProvider()
        {
            String RetVal = client.GetEncryptionCertificate().dWF();
            return RetVal;

        }

        /// <summary>
        /// ddS of the encryption certificate, not cloned here.
        /// </summary>
        public virtual byte[] GetEncryptionCertificateRawBytes()
        {
            byte[] RetVal = client.GetEncryptionCertificate().ddS();
            return RetVal;

        }

        /// <summary>
        /// Stores a clone of Value through H.
        /// </summary>
        public virtual void SetEncryptionCertificateRawBytes(byte[] Value)
        {
            try
            {
                client.GetEncryptionCertificate().H(Value != null ? (byte[])Value.Clone() : null);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Stores the ByteConverter.BQ result through H.
        /// </summary>
        public virtual void SetEncryptionCertificateRawBytesSegment(byte[] Value, int offset, int length)
        {
            try
            {
                client.GetEncryptionCertificate().H(ByteConverter.BQ(Value, offset, length));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Stores the ByteConverter.sQ result through H.
        /// </summary>
        public virtual void SetEncryptionCertificateRawBytes(String Value)
        {
            try
            {
                client.GetEncryptionCertificate().H(ByteConverter.sQ(Value));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of ddB on the encryption certificate.
        /// </summary>
        public virtual String GetEncryptionCertificateEncoding()
        {
            String RetVal = client.GetEncryptionCertificate().ddB();
            return RetVal;

        }

        /// <summary>
        /// Writes X on the encryption certificate.
        /// </summary>
        public virtual void SetEncryptionCertificateEncoding(String Value)
        {
            try
            {
                client.GetEncryptionCertificate().X(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Raw code from ddN on the encryption certificate.
        /// </summary>
        public virtual int GetEncryptionCertificateStoreTypeCode()
        {
            int RetVal = client.GetEncryptionCertificate().ddN();
            return RetVal;

        }

        /// <summary>
        /// Same code-to-name table as the signing slot, applied to the encryption certificate. For
        /// example, 16 gives "XMLFILE" and 99 gives "AUTO".
        /// </summary>
        public virtual String GetEncryptionCertificateStoreType()
        {
            int i;

            try
            {
                i = this.GetEncryptionCertificateStoreTypeCode();
                switch (i)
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
                        throw new EdiException("The Enum value '" + i + "' is invalid.");
                }

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Passes the code to n on the encryption certificate without checking it here.
        /// </summary>
        public virtual void SetEncryptionCertificateStoreTypeCode(int Value)
        {
            try
            {
                client.GetEncryptionCertificate().n(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Same name table in reverse: "jwkblob" stores 19. Null or unknown names end as
        /// ClientException.
        /// </summary>
        public virtual void SetEncryptionCertificateStoreType(String Value)
        {
            try
            {
                if (Value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }

                switch (Value.ToUpper())
                {
                    case "USER":
                        SetEncryptionCertificateStoreTypeCode(0);
                        break;
                    case "MACHINE":
                        SetEncryptionCertificateStoreTypeCode(1);
                        break;
                    case "PFXFILE":
                        SetEncryptionCertificateStoreTypeCode(2);
                        break;
                    case "PFXBLOB":
                        SetEncryptionCertificateStoreTypeCode(3);
                        break;
                    case "JKSFILE":
                        SetEncryptionCertificateStoreTypeCode(4);
                        break;
                    case "JKSBLOB":
                        SetEncryptionCertificateStoreTypeCode(5);
                        break;
                    case "PEMKEY_FILE":
                        SetEncryptionCertificateStoreTypeCode(6);
                        break;
                    case "PEMKEY_BLOB":
                        SetEncryptionCertificateStoreTypeCode(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        SetEncryptionCertificateStoreTypeCode(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        SetEncryptionCertificateStoreTypeCode(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        SetEncryptionCertificateStoreTypeCode(10);
                        break;
                    case "P7BFILE":
                        SetEncryptionCertificateStoreTypeCode(11);
                        break;
                    case "P7BBLOB":
                        SetEncryptionCertificateStoreTypeCode(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        SetEncryptionCertificateStoreTypeCode(13);
                        break;
                    case "PPKFILE":
                        SetEncryptionCertificateStoreTypeCode(14);
                        break;
                    case "PPKBLOB":
                        SetEncryptionCertificateStoreTypeCode(15);
                        break;
                    case "XMLFILE":
                        SetEncryptionCertificateStoreTypeCode(16);
                        break;
                    case "XMLBLOB":
                        SetEncryptionCertificateStoreTypeCode(17);
                        break;
                    case "JWKFILE":
                        SetEncryptionCertificateStoreTypeCode(18);
                        break;
                    case "JWKBLOB":
                        SetEncryptionCertificateStoreTypeCode(19);
                        break;
                    case "SECURITY_KEY":
                        SetEncryptionCertificateStoreTypeCode(20);
                        break;
                    case "BCFKSFILE":
                        SetEncryptionCertificateStoreTypeCode(21);
                        break;
                    case "BCFKSBLOB":
                        SetEncryptionCertificateStoreTypeCode(22);
                        break;
                    case "PKCS11":
                        SetEncryptionCertificateStoreTypeCode(23);
                        break;
                    case "AUTO":
                        SetEncryptionCertificateStoreTypeCode(99);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + Value + "' is invalid.");
                }

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dWh on the encryption certificate.
        /// </summary>
        public virtual String GetEncryptionCertificateContainer()
        {
            String RetVal = client.GetEncryptionCertificate().dWh();
            return RetVal;

        }

        /// <summary>
        /// Writes U on the encryption certificate.
        /// </summary>
        public virtual void SetEncryptionCertificateContainer(String Value)
        {
            try
            {
                client.GetEncryptionCertificate().U(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dda on the encryption certificate.
        /// </summary>
        public virtual String GetEncryptionCertificateSerial()
        {
            String RetVal = client.GetEncryptionCertificate().dda();
            return RetVal;

        }

        /// <summary>
        /// Result of dWo on the encryption certificate.
        /// </summary>
        public virtual String GetEncryptionCertificateOrganization()
        {
            String RetVal = client.GetEncryptionCertificate().dWo();
            return RetVal;

        }

        /// <summary>
        /// Result of dWp on the encryption certificate.
        /// </summary>
        public virtual String GetEncryptionCertificateDepartment()
        {
            String RetVal = client.GetEncryptionCertificate().dWp();
            return RetVal;

        }

        /// <summary>
        /// Result of dWv on the encryption certificate.
        /// </summary>
        public virtual String GetEncryptionCertificateCountry()
        {
            String RetVal = client.GetEncryptionCertificate().dWv();
            return RetVal;

        }

        /// <summary>
        /// Result of dWz on the encryption certificate.
        /// </summary>
        public virtual String GetEncryptionCertificateLocality()
        {
            String RetVal = client.GetEncryptionCertificate().dWz();
            return RetVal;

        }

        /// <summary>
        /// Writes b on the encryption certificate.
        /// </summary>
        public virtual void SetEncryptionCertificateLocality(String Value)
        {
            try
            {
                client.GetEncryptionCertificate().b(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Integer from dim on the encryption certificate.
        /// </summary>
        public virtual int GetEncryptionCertificateOptions()
        {
            int RetVal = client.GetEncryptionCertificate().dim();
            return RetVal;

        }

        /// <summary>
        /// Passes the integer to nV on the encryption certificate.
        /// </summary>
        public virtual void SetEncryptionCertificateOptions(int Value)
        {
            try
            {
                client.GetEncryptionCertificate().nV(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of did on the encryption certificate.
        /// </summary>
        public virtual String GetEncryptionCertificateReference()
        {
            String RetVal = client.GetEncryptionCertificate().did();
            return RetVal;

        }

        /// <summary>
        /// Installs a new empty KeyMaterial through SetSigningCertificate. This slot is separate
        /// from the default signing certificate, and the DecryptionCertificate members read it
        /// through GetSigningCertificate.
        /// </summary>
        public virtual void AddEncryptedAttachment()
        {
            try
            {
                client.SetSigningCertificate(new KeyMaterial());

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Builds that KeyMaterial from one string.
        /// </summary>
        public virtual void AddEncryptedAttachment(String Payload)
        {
            try
            {
                client.SetSigningCertificate(new KeyMaterial(Payload));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Clones the array, if any, first.
        /// </summary>
        public virtual void AddEncryptedAttachment(byte[] Payload)
        {
            try
            {
                client.SetSigningCertificate(new KeyMaterial(Payload != null ? (byte[])Payload.Clone() : null));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Four-argument KeyMaterial from Passed and three strings.
        /// </summary>
        public virtual void AddEncryptedAttachmentWithType(int Passed, String PayloadContentType, String PayloadContentId, String Payload)
        {
            try
            {
                client.SetSigningCertificate(new KeyMaterial(Passed, PayloadContentType, PayloadContentId, Payload));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Five-argument form ending with PayloadName.
        /// </summary>
        public virtual void AddEncryptedAttachmentWithTypeAndHash(int Passed, String PayloadContentType, String PayloadContentId, String Payload, String PayloadName)
        {
            try
            {
                client.SetSigningCertificate(new KeyMaterial(Passed, PayloadContentType, PayloadContentId, Payload, PayloadName));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Typed form with Payload cloned when not null.
        /// </summary>
        public virtual void AddEncryptedAttachmentWithType(int Passed, String PayloadContentType, String PayloadContentId, byte[] Payload)
        {
            try
            {
                client.SetSigningCertificate(new KeyMaterial(Passed, PayloadContentType, PayloadContentId, Payload != null ? (byte[])Payload.Clone() : null));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Typed form with the second argument as a cloned byte array.
        /// </summary>
        public virtual void AddEncryptedAttachmentWithType(int Passed, byte[] PayloadContentType, String PayloadContentId, String Payload)
        {
            try
            {
                client.SetSigningCertificate(new KeyMaterial(Passed, PayloadContentType != null ? (byte[])PayloadContentType.Clone() : null, PayloadContentId, Payload));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Five-argument form with a cloned byte array in second position.
        /// </summary>
        public virtual void AddEncryptedAttachmentWithTypeAndHash(int Passed, byte[] PayloadContentType, String PayloadContentId, String Payload, String PayloadName)
        {
            try
            {
                client.SetSigningCertificate(new KeyMaterial(Passed, PayloadContentType != null ? (byte[])PayloadContentType.Clone() : null, PayloadContentId, Payload, PayloadName));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Both byte array arguments are cloned.
        /// </summary>
        public virtual void AddEncryptedAttachmentWithType(int Passed, byte[] PayloadContentType, String PayloadContentId, byte[] Payload)
        {
            try
            {
                client.SetSigningCertificate(new KeyMaterial(Passed, PayloadContentType != null ? (byte[])PayloadContentType.Clone() : null, PayloadContentId, Payload != null ? (byte[])Payload.Clone() : null));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// True when GetSigningCertificate returns null.
        /// </summary>
        public virtual bool IsDecryptionCertificateMissing()
        {
            try
            {
                return client.GetSigningCertificate() == null;

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dWW on the GetSigningCertificate object.
        /// </summary>
        public virtual String GetDecryptionCertificateName()
        {
            String RetVal = client.GetSigningCertificate().dWW();
            return RetVal;

        }

        /// <summary>
        /// ddu of that object, not cloned here.
        /// </summary>
        public virtual byte[] GetDecryptionCertificateBytes()
        {
            byte[] RetVal = client.GetSigningCertificate().ddu();
            return RetVal;

        }

        /// <summary>
        /// Stores a clone of Value through K.
        /// </summary>
        public virtual void SetDecryptionCertificateBytes(byte[] Value)
        {
            try
            {
                client.GetSigningCertificate().K(Value != null ? (byte[])Value.Clone() : null);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Stores the ByteConverter.BQ result through K.
        /// </summary>
        public virtual void SetDecryptionCertificateBytesSegment(byte[] Value, int offset, int length)
        {
            try
            {
                client.GetSigningCertificate().K(ByteConverter.BQ(Value, offset, length));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Stores the ByteConverter.sQ result through K.
        /// </summary>
        public virtual void SetDecryptionCertificateBytes(String Value)
        {
            try
            {
                client.GetSigningCertificate().K(ByteConverter.sQ(Value));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dWi on the GetSigningCertificate object.
        /// </summary>
        public virtual String GetDecryptionCertificateThumbprint()
        {
            String RetVal = client.GetSigningCertificate().dWi();
            return RetVal;

        }

        /// <summary>
        /// Result of dWm on that object.
        /// </summary>
        public virtual String GetDecryptionCertificateIssuer()
        {
            String RetVal = client.GetSigningCertificate().dWm();
            return RetVal;

        }

        /// <summary>
        /// Passes the value to y on that object.
        /// </summary>
        public virtual void SetDecryptionCertificatePassword(String Value)
        {
            try
            {
                client.GetSigningCertificate().y(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dih. The alias setter writes j.
        /// </summary>
        public virtual String GetDecryptionCertificateAlias()
        {
            String RetVal = client.GetSigningCertificate().dih();
            return RetVal;

        }

        /// <summary>
        /// Result of dik on that object.
        /// </summary>
        public virtual String GetDecryptionCertificateLocation()
        {
            String RetVal = client.GetSigningCertificate().dik();
            return RetVal;

        }

        /// <summary>
        /// Result of diR on that object.
        /// </summary>
        public virtual String GetDecryptionCertificateStore()
        {
            String RetVal = client.GetSigningCertificate().diR();
            return RetVal;

        }

        /// <summary>
        /// Result of dWR on that object.
        /// </summary>
        public virtual String GetDecryptionCertificateAlgorithm()
        {
            String RetVal = client.GetSigningCertificate().dWR();
            return RetVal;

        }

        /// <summary>
        /// Result of dWB on that object.
        /// </summary>
        public virtual String GetDecryptionCertificateFormat()
        {
            String RetVal = client.GetSigningCertificate().dWB();
            return RetVal;

        }

        /// <summary>
        /// Boolean from dWS on that object.
        /// </summary>
        public virtual bool HasDecryptionCertificatePrivateKey()
        {
            bool RetVal = client.GetSigningCertificate().dWS();
            return RetVal;

        }

        /// <summary>
        /// Result of dWl on that object.
        /// </summary>
        public virtual String GetDecryptionCertificateFilePath()
        {
            String RetVal = client.GetSigningCertificate().dWl();
            return RetVal;

        }

        /// <summary>
        /// Result of dWN on that object.
        /// </summary>
        public virtual String GetDecryptionCertificateCommonName()
        {
            String RetVal = client.GetSigningCertificate().dWN();
            return RetVal;

        }

        /// <summary>
        /// Result of dWx on that object.
        /// </summary>
        public virtual String GetDecryptionCertificatePrefix()
        {
            String RetVal = client.GetSigningCertificate().dWx();
            return RetVal;

        }

        /// <summary>
        /// Writes j on the GetSigningCertificate object.
        /// </summary>
        public virtual void SetDecryptionCertificateAlias(String Value)
        {
            try
            {
                client.GetSigningCertificate().j(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Integer from dWY on that object.
        /// </summary>
        public virtual int GetDecryptionCertificateKeySize()
        {
            int RetVal = client.GetSigningCertificate().dWY();
            return RetVal;

        }

        /// <summary>
        /// Result of dWa on that object.
        /// </summary>
        public virtual String GetDecryptionCertificateSubject()
        {
            String RetVal = client.GetSigningCertificate().dWa();
            return RetVal;

        }

        /// <summary>
        /// Result of dWF on that object.
        /// </summary>
        public virtual String GetDecryptionCertificateProvider()
        {
            String RetVal = client.GetSigningCertificate().dWF();
            return RetVal;

        }

        /// <summary>
        /// ddS of that object, not cloned here.
        /// </summary>
        public virtual byte[] GetDecryptionCertificateRawBytes()
        {
            byte[] RetVal = client.GetSigningCertificate().ddS();
            return RetVal;

        }

        /// <summary>
        /// Stores a clone of Value through H.
        /// </summary>
        public virtual void SetDecryptionCertificateRawBytes(byte[] Value)
        {
            try
            {
                client.GetSigningCertificate().H(Value != null ? (byte[])Value.Clone() : null);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Stores the ByteConverter.BQ result through H.
        /// </summary>
        public virtual void SetDecryptionCertificateRawBytesSegment(byte[] Value, int offset, int length)
        {
            try
            {
                client.GetSigningCertificate().H(ByteConverter.BQ(Value, offset, length));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Stores the ByteConverter.sQ result through H.
        /// </summary>
        public virtual void SetDecryptionCertificateRawBytes(String Value)
        {
            try
            {
                client.GetSigningCertificate().H(ByteConverter.sQ(Value));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of ddB on that object.
        /// </summary>
        public virtual String GetDecryptionCertificateEncoding()
        {
            String RetVal = client.GetSigningCertificate().ddB();
            return RetVal;

        }

        /// <summary>
        /// Writes X on that object.
        /// </summary>
        public virtual void SetDecryptionCertificateEncoding(String Value)
        {
            try
            {
                client.GetSigningCertificate().X(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Raw code from ddN on the GetSigningCertificate object.
        /// </summary>
        public virtual int GetDecryptionCertificateStoreTypeCode()
        {
            int RetVal = client.GetSigningCertificate().ddN();
            return RetVal;

        }

        /// <summary>
        /// Code-to-name table shared with the other slots. For example, 23 gives "PKCS11", and 50
        /// ends as ClientException.
        /// </summary>
        public virtual String GetDecryptionCertificateStoreType()
        {
            int i;

            try
            {
                i = this.GetDecryptionCertificateStoreTypeCode();
                switch (i)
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
                        throw new EdiException("The Enum value '" + i + "' is invalid.");
                }

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Passes the code to n on the GetSigningCertificate object without checking it here.
        /// </summary>
        public virtual void SetDecryptionCertificateStoreTypeCode(int Value)
        {
            try
            {
                client.GetSigningCertificate().n(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Name to code for this slot: "pkcs11" stores 23.
        /// </summary>
        public virtual void SetDecryptionCertificateStoreType(String Value)
        {
            try
            {
                if (Value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }

                switch (Value.ToUpper())
                {
                    case "USER":
                        SetDecryptionCertificateStoreTypeCode(0);
                        break;
                    case "MACHINE":
                        SetDecryptionCertificateStoreTypeCode(1);
                        break;
                    case "PFXFILE":
                        SetDecryptionCertificateStoreTypeCode(2);
                        break;
                    case "PFXBLOB":
                        SetDecryptionCertificateStoreTypeCode(3);
                        break;
                    case "JKSFILE":
                        SetDecryptionCertificateStoreTypeCode(4);
                        break;
                    case "JKSBLOB":
                        SetDecryptionCertificateStoreTypeCode(5);
                        break;
                    case "PEMKEY_FILE":
                        SetDecryptionCertificateStoreTypeCode(6);
                        break;
                    case "PEMKEY_BLOB":
                        SetDecryptionCertificateStoreTypeCode(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        SetDecryptionCertificateStoreTypeCode(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        SetDecryptionCertificateStoreTypeCode(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        SetDecryptionCertificateStoreTypeCode(10);
                        break;
                    case "P7BFILE":
                        SetDecryptionCertificateStoreTypeCode(11);
                        break;
                    case "P7BBLOB":
                        SetDecryptionCertificateStoreTypeCode(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        SetDecryptionCertificateStoreTypeCode(13);
                        break;
                    case "PPKFILE":
                        SetDecryptionCertificateStoreTypeCode(14);
                        break;
                    case "PPKBLOB":
                        SetDecryptionCertificateStoreTypeCode(15);
                        break;
                    case "XMLFILE":
                        SetDecryptionCertificateStoreTypeCode(16);
                        break;
                    case "XMLBLOB":
                        SetDecryptionCertificateStoreTypeCode(17);
                        break;
                    case "JWKFILE":
                        SetDecryptionCertificateStoreTypeCode(18);
                        break;
                    case "JWKBLOB":
                        SetDecryptionCertificateStoreTypeCode(19);
                        break;
                    case "SECURITY_KEY":
                        SetDecryptionCertificateStoreTypeCode(20);
                        break;
                    case "BCFKSFILE":
                        SetDecryptionCertificateStoreTypeCode(21);
                        break;
                    case "BCFKSBLOB":
                        SetDecryptionCertificateStoreTypeCode(22);
                        break;
                    case "PKCS11":
                        SetDecryptionCertificateStoreTypeCode(23);
                        break;
                    case "AUTO":
                        SetDecryptionCertificateStoreTypeCode(99);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + Value + "' is invalid.");
                }

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dWh on that object.
        /// </summary>
        public virtual String GetDecryptionCertificateContainer()
        {
            String RetVal = client.GetSigningCertificate().dWh();
            return RetVal;

        }

        /// <summary>
        /// Writes U on that object.
        /// </summary>
        public virtual void SetDecryptionCertificateContainer(String Value)
        {
            try
            {
                client.GetSigningCertificate().U(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dda on that object.
        /// </summary>
        public virtual String GetDecryptionCertificateSerial()
        {
            String RetVal = client.GetSigningCertificate().dda();
            return RetVal;

        }

        /// <summary>
        /// Result of dWo on that object.
        /// </summary>
        public virtual String GetDecryptionCertificateOrganization()
        {
            String RetVal = client.GetSigningCertificate().dWo();
            return RetVal;

        }

        /// <summary>
        /// Result of dWp on that object.
        /// </summary>
        public virtual String GetDecryptionCertificateDepartment()
        {
            String RetVal = client.GetSigningCertificate().dWp();
            return RetVal;

        }

        /// <summary>
        /// Result of dWv on that object.
        /// </summary>
        public virtual String GetDecryptionCertificateCountry()
        {
            String RetVal = client.GetSigningCertificate().dWv();
            return RetVal;

        }

        /// <summary>
        /// Result of dWz on that object.
        /// </summary>
        public virtual String GetDecryptionCertificateLocality()
        {
            String RetVal = client.GetSigningCertificate().dWz();
            return RetVal;

        }

        /// <summary>
        /// Writes b on that object.
        /// </summary>
        public virtual void SetDecryptionCertificateLocality(String Value)
        {
            try
            {
                client.GetSigningCertificate().b(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Integer from dim on that object.
        /// </summary>
        public virtual int GetDecryptionCertificateOptions()
        {
            int RetVal = client.GetSigningCertificate().dim();
            return RetVal;

        }

        /// <summary>
        /// Passes the integer to nV on that object.
        /// </summary>
        public virtual void SetDecryptionCertificateOptions(int Value)
        {
            try
            {
                client.GetSigningCertificate().nV(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of did on that object.
        /// </summary>
        public virtual String GetDecryptionCertificateReference()
        {
            String RetVal = client.GetSigningCertificate().did();
            return RetVal;

        }

        /// <summary>
        /// Passes a new empty KeyMaterial to ddY. The VerificationCertificate members read
        /// client.pu(), which IsVerificationCertificateMissing checks for null.
        /// </summary>
        public virtual void AddDecryptionAttachment()
        {
            try
            {
                client.ddY(new KeyMaterial());

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Passes a KeyMaterial built from one string to ddY.
        /// </summary>
        public virtual void AddDecryptionAttachment(String Payload)
        {
            try
            {
                client.ddY(new KeyMaterial(Payload));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Clones the array, if any, before building the KeyMaterial for ddY.
        /// </summary>
        public virtual void AddDecryptionAttachment(byte[] Payload)
        {
            try
            {
                client.ddY(new KeyMaterial(Payload != null ? (byte[])Payload.Clone() : null));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Four-argument KeyMaterial handed to ddY.
        /// </summary>
        public virtual void AddDecryptionAttachmentWithType(int Passed, String PayloadContentType, String PayloadContentId, String Payload)
        {
            try
            {
                client.ddY(new KeyMaterial(Passed, PayloadContentType, PayloadContentId, Payload));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Five-argument form ending with PayloadName.
        /// </summary>
        public virtual void AddDecryptionAttachmentWithTypeAndHash(int Passed, String PayloadContentType, String PayloadContentId, String Payload, String PayloadName)
        {
            try
            {
                client.ddY(new KeyMaterial(Passed, PayloadContentType, PayloadContentId, Payload, PayloadName));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Typed form with Payload cloned when not null.
        /// </summary>
        public virtual void AddDecryptionAttachmentWithType(int Passed, String PayloadContentType, String PayloadContentId, byte[] Payload)
        {
            try
            {
                client.ddY(new KeyMaterial(Passed, PayloadContentType, PayloadContentId, Payload != null ? (byte[])Payload.Clone() : null));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Typed form with the second argument as a cloned byte array.
        /// </summary>
        public virtual void AddDecryptionAttachmentWithType(int Passed, byte[] PayloadContentType, String PayloadContentId, String Payload)
        {
            try
            {
                client.ddY(new KeyMaterial(Passed, PayloadContentType != null ? (byte[])PayloadContentType.Clone() : null, PayloadContentId, Payload));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Five-argument form with a cloned byte array in second position.
        /// </summary>
        public virtual void AddDecryptionAttachmentWithTypeAndHash(int Passed, byte[] PayloadContentType, String PayloadContentId, String Payload, String PayloadName)
        {
            try
            {
                client.ddY(new KeyMaterial(Passed, PayloadContentType != null ? (byte[])PayloadContentType.Clone() : null, PayloadContentId, Payload, PayloadName));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Both byte array arguments are cloned before the call to ddY.
        /// </summary>
        public virtual void AddDecryptionAttachmentWithType(int Passed, byte[] PayloadContentType, String PayloadContentId, byte[] Payload)
        {
            try
            {
                client.ddY(new KeyMaterial(Passed, PayloadContentType != null ? (byte[])PayloadContentType.Clone() : null, PayloadContentId, Payload != null ? (byte[])Payload.Clone() : null));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// True when pu() returns null. The getters below dereference it without a test.
        /// </summary>
        public virtual bool IsVerificationCertificateMissing()
        {
            try
            {
                return client.pu() == null;

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dWW on the pu() object.
        /// </summary>
        public virtual String GetVerificationCertificateName()
        {
            String RetVal = client.pu().dWW();
            return RetVal;

        }

        /// <summary>
        /// ddu of the pu() object, not cloned here.
        /// </summary>
        public virtual byte[] GetVerificationCertificateBytes()
        {
            byte[] RetVal = client.pu().ddu();
            return RetVal;

        }

        /// <summary>
        /// Stores a clone of Value through K on pu().
        /// </summary>
        public virtual void SetVerificationCertificateBytes(byte[] Value)
        {
            try
            {
                client.pu().K(Value != null ? (byte[])Value.Clone() : null);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Stores the ByteConverter.BQ result through K on pu().
        /// </summary>
        public virtual void SetVerificationCertificateBytesSegment(byte[] Value, int offset, int length)
        {
            try
            {
                client.pu().K(ByteConverter.BQ(Value, offset, length));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Stores the ByteConverter.sQ result through K on pu().
        /// </summary>
        public virtual void SetVerificationCertificateBytes(String Value)
        {
            try
            {
                client.pu().K(ByteConverter.sQ(Value));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dWi on pu().
        /// </summary>
        public virtual String GetVerificationCertificateThumbprint()
        {
            String RetVal = client.pu().dWi();
            return RetVal;

        }

        /// <summary>
        /// Result of dWm on pu().
        /// </summary>
        public virtual String GetVerificationCertificateIssuer()
        {
            String RetVal = client.pu().dWm();
            return RetVal;

        }

        /// <summary>
        /// Passes the value to y on pu().
        /// </summary>
        public virtual void SetVerificationCertificatePassword(String Value)
        {
            try
            {
                client.pu().y(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dih on pu().
        /// </summary>
        public virtual String GetVerificationCertificateAlias()
        {
            String RetVal = client.pu().dih();
            return RetVal;

        }

        /// <summary>
        /// Result of dik on pu().
        /// </summary>
        public virtual String GetVerificationCertificateLocation()
        {
            String RetVal = client.pu().dik();
            return RetVal;

        }

        /// <summary>
        /// Result of diR on pu().
        /// </summary>
        public virtual String GetVerificationCertificateStore()
        {
            String RetVal = client.pu().diR();
            return RetVal;

        }

        /// <summary>
        /// Result of dWR on pu().
        /// </summary>
        public virtual String GetVerificationCertificateAlgorithm()
        {
            String RetVal = client.pu().dWR();
            return RetVal;

        }

        /// <summary>
        /// Result of dWB on pu().
        /// </summary>
        public virtual String GetVerificationCertificateFormat()
        {
            String RetVal = client.pu().dWB();
            return RetVal;

        }

        /// <summary>
        /// Boolean from dWS on pu().
        /// </summary>
        public virtual bool HasVerificationCertificatePrivateKey()
        {
            bool RetVal = client.pu().dWS();
            return RetVal;

        }

        /// <summary>
        /// Result of dWl on pu().
        /// </summary>
        public virtual String GetVerificationCertificateFilePath()
        {
            String RetVal = client.pu().dWl();
            return RetVal;

        }

        /// <summary>
        /// Result of dWN on pu().
        /// </summary>
        public virtual String GetVerificationCertificateCommonName()
        {
            String RetVal = client.pu().dWN();
            return RetVal;

        }

        /// <summary>
        /// Result of dWx on pu().
        /// </summary>
        public virtual String GetVerificationCertificatePrefix()
        {
            String RetVal = client.pu().dWx();
            return RetVal;

        }

        /// <summary>
        /// Writes j on pu().
        /// </summary>
        public virtual void SetVerificationCertificateAlias(String Value)
        {
            try
            {
                client.pu().j(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Integer from dWY on pu().
        /// </summary>
        public virtual int GetVerificationCertificateKeySize()
        {
            int RetVal = client.pu().dWY();
            return RetVal;

        }

        /// <summary>
        /// Result of dWa on pu().
        /// </summary>
        public virtual String GetVerificationCertificateSubject()
        {
            String RetVal = client.pu().dWa();
            return RetVal;

        }

        /// <summary>
        /// Result of dWF on pu().
        /// </summary>
        public virtual String GetVerificationCertificateProvider()
        {
            String RetVal = client.pu().dWF();
            return RetVal;

        }

        /// <summary>
        /// ddS of pu(), not cloned here.
        /// </summary>
        public virtual byte[] GetVerificationCertificateRawBytes()
        {
            byte[] RetVal = client.pu().ddS();
            return RetVal;

        }

        /// <summary>
        /// Stores a clone of Value through H on pu().
        /// </summary>
        public virtual void SetVerificationCertificateRawBytes(byte[] Value)
        {
            try
            {
                client.pu().H(Value != null ? (byte[])Value.Clone() : null);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Stores the ByteConverter.BQ result through H on pu().
        /// </summary>
        public virtual void SetVerificationCertificateRawBytesSegment(byte[] Value, int offset, int length)
        {
            try
            {
                client.pu().H(ByteConverter.BQ(Value, offset, length));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Stores the ByteConverter.sQ result through H on pu().
        /// </summary>
        public virtual void SetVerificationCertificateRawBytes(String Value)
        {
            try
            {
                client.pu().H(ByteConverter.sQ(Value));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of ddB on pu().
        /// </summary>
        public virtual String GetVerificationCertificateEncoding()
        {
            String RetVal = client.pu().ddB();
            return RetVal;

        }

        /// <summary>
        /// Writes X on pu().
        /// </summary>
        public virtual void SetVerificationCertificateEncoding(String Value)
        {
            try
            {
                client.pu().X(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Raw code from ddN on pu().
        /// </summary>
        public virtual int GetVerificationCertificateStoreTypeCode()
        {
            int RetVal = client.pu().ddN();
            return RetVal;

        }

        /// <summary>
        /// Same table for the pu() certificate. For example, 13 gives "SSHPUBLIC_KEY_FILE" and 10
        /// gives "SSHPUBLIC_KEY_BLOB".
        /// </summary>
        public virtual String GetVerificationCertificateStoreType()
        {
            int i;

            try
            {
                i = this.GetVerificationCertificateStoreTypeCode();
                switch (i)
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
                        throw new EdiException("The Enum value '" + i + "' is invalid.");
                }

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Passes the code to n on pu() without checking it here.
        /// </summary>
        public virtual void SetVerificationCertificateStoreTypeCode(int Value)
        {
            try
            {
                client.pu().n(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Name to code for pu(): "auto" stores 99.
        /// </summary>
        public virtual void SetVerificationCertificateStoreType(String Value)
        {
            try
            {
                if (Value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }

                switch (Value.ToUpper())
                {
                    case "USER":
                        SetVerificationCertificateStoreTypeCode(0);
                        break;
                    case "MACHINE":
                        SetVerificationCertificateStoreTypeCode(1);
                        break;
                    case "PFXFILE":
                        SetVerificationCertificateStoreTypeCode(2);
                        break;
                    case "PFXBLOB":
                        SetVerificationCertificateStoreTypeCode(3);
                        break;
                    case "JKSFILE":
                        SetVerificationCertificateStoreTypeCode(4);
                        break;
                    case "JKSBLOB":
                        SetVerificationCertificateStoreTypeCode(5);
                        break;
                    case "PEMKEY_FILE":
                        SetVerificationCertificateStoreTypeCode(6);
                        break;
                    case "PEMKEY_BLOB":
                        SetVerificationCertificateStoreTypeCode(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        SetVerificationCertificateStoreTypeCode(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        SetVerificationCertificateStoreTypeCode(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        SetVerificationCertificateStoreTypeCode(10);
                        break;
                    case "P7BFILE":
                        SetVerificationCertificateStoreTypeCode(11);
                        break;
                    case "P7BBLOB":
                        SetVerificationCertificateStoreTypeCode(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        SetVerificationCertificateStoreTypeCode(13);
                        break;
                    case "PPKFILE":
                        SetVerificationCertificateStoreTypeCode(14);
                        break;
                    case "PPKBLOB":
                        SetVerificationCertificateStoreTypeCode(15);
                        break;
                    case "XMLFILE":
                        SetVerificationCertificateStoreTypeCode(16);
                        break;
                    case "XMLBLOB":
                        SetVerificationCertificateStoreTypeCode(17);
                        break;
                    case "JWKFILE":
                        SetVerificationCertificateStoreTypeCode(18);
                        break;
                    case "JWKBLOB":
                        SetVerificationCertificateStoreTypeCode(19);
                        break;
                    case "SECURITY_KEY":
                        SetVerificationCertificateStoreTypeCode(20);
                        break;
                    case "BCFKSFILE":
                        SetVerificationCertificateStoreTypeCode(21);
                        break;
                    case "BCFKSBLOB":
                        SetVerificationCertificateStoreTypeCode(22);
                        break;
                    case "PKCS11":
                        SetVerificationCertificateStoreTypeCode(23);
                        break;
                    case "AUTO":
                        SetVerificationCertificateStoreTypeCode(99);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + Value + "' is invalid.");
                }

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dWh on pu().
        /// </summary>
        public virtual String GetVerificationCertificateContainer()
        {
            String RetVal = client.pu().dWh();
            return RetVal;

        }

        /// <summary>
        /// Writes U on pu().
        /// </summary>
        public virtual void SetVerificationCertificateContainer(String Value)
        {
            try
            {
                client.pu().U(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dda on pu().
        /// </summary>
        public virtual String GetVerificationCertificateSerial()
        {
            String RetVal = client.pu().dda();
            return RetVal;

        }

        /// <summary>
        /// Result of dWo on pu().
        /// </summary>
        public virtual String GetVerificationCertificateOrganization()
        {
            String RetVal = client.pu().dWo();
            return RetVal;

        }

        /// <summary>
        /// Result of dWp on pu().
        /// </summary>
        public virtual String GetVerificationCertificateDepartment()
        {
            String RetVal = client.pu().dWp();
            return RetVal;

        }

        /// <summary>
        /// Result of dWv on pu().
        /// </summary>
        public virtual String GetVerificationCertificateCountry()
        {
            String RetVal = client.pu().dWv();
            return RetVal;

        }

        /// <summary>
        /// Result of dWz on pu().
        /// </summary>
        public virtual String GetVerificationCertificateLocality()
        {
            String RetVal = client.pu().dWz();
            return RetVal;

        }

        /// <summary>
        /// Writes b on pu().
        /// </summary>
        public virtual void SetVerificationCertificateLocality(String Value)
        {
            try
            {
                client.pu().b(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Integer from dim on pu().
        /// </summary>
        public virtual int GetVerificationCertificateOptions()
        {
            int RetVal = client.pu().dim();
            return RetVal;

        }

        /// <summary>
        /// Passes the integer to nV on pu().
        /// </summary>
        public virtual void SetVerificationCertificateOptions(int Value)
        {
            try
            {
                client.pu().nV(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of did on pu().
        /// </summary>
        public virtual String GetVerificationCertificateReference()
        {
            String RetVal = client.pu().did();
            return RetVal;

        }

        /// <summary>
        /// Passes a new empty KeyMaterial to the engine's sQ. The AgreementCertificate members read
        /// client.UJ(), which IsAgreementCertificateMissing checks for null.
        /// </summary>
        public virtual void AddVerifiedAttachment()
        {
            try
            {
                client.sQ(new KeyMaterial());

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Passes a KeyMaterial built from one string to sQ.
        /// </summary>
        public virtual void AddVerifiedAttachment(String Payload)
        {
            try
            {
                client.sQ(new KeyMaterial(Payload));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Clones the array, if any, before building the KeyMaterial for sQ.
        /// </summary>
        public virtual void AddVerifiedAttachment(byte[] Payload)
        {
            try
            {
                client.sQ(new KeyMaterial(Payload != null ? (byte[])Payload.Clone() : null));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Four-argument KeyMaterial handed to sQ.
        /// </summary>
        public virtual void AddVerifiedAttachmentWithType(int Passed, String PayloadContentType, String PayloadContentId, String Payload)
        {
            try
            {
                client.sQ(new KeyMaterial(Passed, PayloadContentType, PayloadContentId, Payload));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Five-argument form ending with PayloadName.
        /// </summary>
        public virtual void AddVerifiedAttachmentWithTypeAndHash(int Passed, String PayloadContentType, String PayloadContentId, String Payload, String PayloadName)
        {
            try
            {
                client.sQ(new KeyMaterial(Passed, PayloadContentType, PayloadContentId, Payload, PayloadName));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Typed form with Payload cloned when not null.
        /// </summary>
        public virtual void AddVerifiedAttachmentWithType(int Passed, String PayloadContentType, String PayloadContentId, byte[] Payload)
        {
            try
            {
                client.sQ(new KeyMaterial(Passed, PayloadContentType, PayloadContentId, Payload != null ? (byte[])Payload.Clone() : null));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Typed form with the second argument as a cloned byte array.
        /// </summary>
        public virtual void AddVerifiedAttachmentWithType(int Passed, byte[] PayloadContentType, String PayloadContentId, String Payload)
        {
            try
            {
                client.sQ(new KeyMaterial(Passed, PayloadContentType != null ? (byte[])PayloadContentType.Clone() : null, PayloadContentId, Payload));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Five-argument form with a cloned byte array in second position.
        /// </summary>
        public virtual void AddVerifiedAttachmentWithTypeAndHash(int Passed, byte[] PayloadContentType, String PayloadContentId, String Payload, String PayloadName)
        {
            try
            {
                client.sQ(new KeyMaterial(Passed, PayloadContentType != null ? (byte[])PayloadContentType.Clone() : null, PayloadContentId, Payload, PayloadName));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Both byte array arguments are cloned before the call to sQ.
        /// </summary>
        public virtual void AddVerifiedAttachmentWithType(int Passed, byte[] PayloadContentType, String PayloadContentId, byte[] Payload)
        {
            try
            {
                client.sQ(new KeyMaterial(Passed, PayloadContentType != null ? (byte[])PayloadContentType.Clone() : null, PayloadContentId, Payload != null ? (byte[])Payload.Clone() : null));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// True when UJ() returns null.
        /// </summary>
        public virtual bool IsAgreementCertificateMissing()
        {
            try
            {
                return client.UJ() == null;

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dWW on UJ().
        /// </summary>
        public virtual String GetAgreementCertificateName()
        {
            String RetVal = client.UJ().dWW();
            return RetVal;

        }

        /// <summary>
        /// ddu of UJ(), not cloned here.
        /// </summary>
        public virtual byte[] GetAgreementCertificateBytes()
        {
            byte[] RetVal = client.UJ().ddu();
            return RetVal;

        }

        /// <summary>
        /// Stores a clone of Value through K on UJ().
        /// </summary>
        public virtual void SetAgreementCertificateBytes(byte[] Value)
        {
            try
            {
                client.UJ().K(Value != null ? (byte[])Value.Clone() : null);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Stores the ByteConverter.BQ result through K on UJ().
        /// </summary>
        public virtual void SetAgreementCertificateBytesSegment(byte[] Value, int offset, int length)
        {
            try
            {
                client.UJ().K(ByteConverter.BQ(Value, offset, length));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Stores the ByteConverter.sQ result through K on UJ().
        /// </summary>
        public virtual void SetAgreementCertificateBytes(String Value)
        {
            try
            {
                client.UJ().K(ByteConverter.sQ(Value));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dWi on UJ().
        /// </summary>
        public virtual String GetAgreementCertificateThumbprint()
        {
            String RetVal = client.UJ().dWi();
            return RetVal;

        }

        /// <summary>
        /// Result of dWm on UJ().
        /// </summary>
        public virtual String GetAgreementCertificateIssuer()
        {
            String RetVal = client.UJ().dWm();
            return RetVal;

        }

        /// <summary>
        /// Passes the value to y on UJ().
        /// </summary>
        public virtual void SetAgreementCertificatePassword(String Value)
        {
            try
            {
                client.UJ().y(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dih on UJ().
        /// </summary>
        public virtual String GetAgreementCertificateAlias()
        {
            String RetVal = client.UJ().dih();
            return RetVal;

        }

        /// <summary>
        /// Result of dik on UJ().
        /// </summary>
        public virtual String GetAgreementCertificateLocation()
        {
            String RetVal = client.UJ().dik();
            return RetVal;

        }

        /// <summary>
        /// Result of diR on UJ().
        /// </summary>
        public virtual String GetAgreementCertificateStore()
        {
            String RetVal = client.UJ().diR();
            return RetVal;

        }

        /// <summary>
        /// Result of dWR on UJ().
        /// </summary>
        public virtual String GetAgreementCertificateAlgorithm()
        {
            String RetVal = client.UJ().dWR();
            return RetVal;

        }

        /// <summary>
        /// Result of dWB on UJ().
        /// </summary>
        public virtual String GetAgreementCertificateFormat()
        {
            String RetVal = client.UJ().dWB();
            return RetVal;

        }

        /// <summary>
        /// Boolean from dWS on UJ().
        /// </summary>
        public virtual bool HasAgreementCertificatePrivateKey()
        {
            bool RetVal = client.UJ().dWS();
            return RetVal;

        }

        /// <summary>
        /// Result of dWl on UJ().
        /// </summary>
        public virtual String GetAgreementCertificateFilePath()
        {
            String RetVal = client.UJ().dWl();
            return RetVal;

        }

        /// <summary>
        /// Result of dWN on UJ().
        /// </summary>
        public virtual String GetAgreementCertificateCommonName()
        {
            String RetVal = client.UJ().dWN();
            return RetVal;

        }

        /// <summary>
        /// Result of dWx on UJ().
        /// </summary>
        public virtual String GetAgreementCertificatePrefix()
        {
            String RetVal = client.UJ().dWx();
            return RetVal;

        }

        /// <summary>
        /// Writes j on UJ().
        /// </summary>
        public virtual void SetAgreementCertificateAlias(String Value)
        {
            try
            {
                client.UJ().j(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Integer from dWY on UJ().
        /// </summary>
        public virtual int GetAgreementCertificateKeySize()
        {
            int RetVal = client.UJ().dWY();
            return RetVal;

        }

        /// <summary>
        /// Result of dWa on UJ().
        /// </summary>
        public virtual String GetAgreementCertificateSubject()
        {
            String RetVal = client.UJ().dWa();
            return RetVal;

        }

        /// <summary>
        /// Result of dWF on UJ().
        /// </summary>
        public virtual String GetAgreementCertificateProvider()
        {
            String RetVal = client.UJ().dWF();
            return RetVal;

        }

        /// <summary>
        /// ddS of UJ(), not cloned here.
        /// </summary>
        public virtual byte[] GetAgreementCertificateRawBytes()
        {
            byte[] RetVal = client.UJ().ddS();
            return RetVal;

        }

        /// <summary>
        /// Stores a clone of Value through H on UJ().
        /// </summary>
        public virtual void SetAgreementCertificateRawBytes(byte[] Value)
        {
            try
            {
                client.UJ().H(Value != null ? (byte[])Value.Clone() : null);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Stores the ByteConverter.BQ result through H on UJ().
        /// </summary>
        public virtual void SetAgreementCertificateRawBytesSegment(byte[] Value, int offset, int length)
        {
            try
            {
                client.UJ().H(ByteConverter.BQ(Value, offset, length));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Stores the ByteConverter.sQ result through H on UJ().
        /// </summary>
        public virtual void SetAgreementCertificateRawBytes(String Value)
        {
            try
            {
                client.UJ().H(ByteConverter.sQ(Value));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of ddB on UJ().
        /// </summary>
        public virtual String GetAgreementCertificateEncoding()
        {
            String RetVal = client.UJ().ddB();
            return RetVal;

        }

        /// <summary>
        /// Writes X on UJ().
        /// </summary>
        public virtual void SetAgreementCertificateEncoding(String Value)
        {
            try
            {
                client.UJ().X(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Raw code from ddN on UJ().
        /// </summary>
        public virtual int GetAgreementCertificateStoreTypeCode()
        {
            int RetVal = client.UJ().ddN();
            return RetVal;

        }

        /// <summary>
        /// Same table for UJ(). For example, 21 gives "BCFKSFILE" and 22 gives "BCFKSBLOB".
        /// </summary>
        public virtual String GetAgreementCertificateStoreType()
        {
            int i;

            try
            {
                i = this.GetAgreementCertificateStoreTypeCode();
                switch (i)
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
                        throw new EdiException("The Enum value '" + i + "' is invalid.");
                }

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Passes the code to n on UJ() without checking it here.
        /// </summary>
        public virtual void SetAgreementCertificateStoreTypeCode(int Value)
        {
            try
            {
                client.UJ().n(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Name to code for UJ(): "p7bblob" stores 12.
        /// </summary>
        public virtual void SetAgreementCertificateStoreType(String Value)
        {
            try
            {
                if (Value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }

                switch (Value.ToUpper())
                {
                    case "USER":
                        SetAgreementCertificateStoreTypeCode(0);
                        break;
                    case "MACHINE":
                        SetAgreementCertificateStoreTypeCode(1);
                        break;
                    case "PFXFILE":
                        SetAgreementCertificateStoreTypeCode(2);
                        break;
                    case "PFXBLOB":
                        SetAgreementCertificateStoreTypeCode(3);
                        break;
                    case "JKSFILE":
                        SetAgreementCertificateStoreTypeCode(4);
                        break;
                    case "JKSBLOB":
                        SetAgreementCertificateStoreTypeCode(5);
                        break;
                    case "PEMKEY_FILE":
                        SetAgreementCertificateStoreTypeCode(6);
                        break;
                    case "PEMKEY_BLOB":
                        SetAgreementCertificateStoreTypeCode(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        SetAgreementCertificateStoreTypeCode(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        SetAgreementCertificateStoreTypeCode(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        SetAgreementCertificateStoreTypeCode(10);
                        break;
                    case "P7BFILE":
                        SetAgreementCertificateStoreTypeCode(11);
                        break;
                    case "P7BBLOB":
                        SetAgreementCertificateStoreTypeCode(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        SetAgreementCertificateStoreTypeCode(13);
                        break;
                    case "PPKFILE":
                        SetAgreementCertificateStoreTypeCode(14);
                        break;
                    case "PPKBLOB":
                        SetAgreementCertificateStoreTypeCode(15);
                        break;
                    case "XMLFILE":
                        SetAgreementCertificateStoreTypeCode(16);
                        break;
                    case "XMLBLOB":
                        SetAgreementCertificateStoreTypeCode(17);
                        break;
                    case "JWKFILE":
                        SetAgreementCertificateStoreTypeCode(18);
                        break;
                    case "JWKBLOB":
                        SetAgreementCertificateStoreTypeCode(19);
                        break;
                    case "SECURITY_KEY":
                        SetAgreementCertificateStoreTypeCode(20);
                        break;
                    case "BCFKSFILE":
                        SetAgreementCertificateStoreTypeCode(21);
                        break;
                    case "BCFKSBLOB":
                        SetAgreementCertificateStoreTypeCode(22);
                        break;
                    case "PKCS11":
                        SetAgreementCertificateStoreTypeCode(23);
                        break;
                    case "AUTO":
                        SetAgreementCertificateStoreTypeCode(99);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + Value + "' is invalid.");
                }

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dWh on UJ().
        /// </summary>
        public virtual String GetAgreementCertificateContainer()
        {
            String RetVal = client.UJ().dWh();
            return RetVal;

        }

        /// <summary>
        /// Writes U on UJ().
        /// </summary>
        public virtual void SetAgreementCertificateContainer(String Value)
        {
            try
            {
                client.UJ().U(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dda on UJ().
        /// </summary>
        public virtual String GetAgreementCertificateSerial()
        {
            String RetVal = client.UJ().dda();
            return RetVal;

        }

        /// <summary>
        /// Result of dWo on UJ().
        /// </summary>
        public virtual String GetAgreementCertificateOrganization()
        {
            String RetVal = client.UJ().dWo();
            return RetVal;

        }

        /// <summary>
        /// Result of dWp on UJ().
        /// </summary>
        public virtual String GetAgreementCertificateDepartment()
        {
            String RetVal = client.UJ().dWp();
            return RetVal;

        }

        /// <summary>
        /// Result of dWv on UJ().
        /// </summary>
        public virtual String GetAgreementCertificateCountry()
        {
            String RetVal = client.UJ().dWv();
            return RetVal;

        }

        /// <summary>
        /// Result of dWz on UJ().
        /// </summary>
        public virtual String GetAgreementCertificateLocality()
        {
            String RetVal = client.UJ().dWz();
            return RetVal;

        }

        /// <summary>
        /// Writes b on UJ().
        /// </summary>
        public virtual void SetAgreementCertificateLocality(String Value)
        {
            try
            {
                client.UJ().b(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Integer from dim on UJ().
        /// </summary>
        public virtual int GetAgreementCertificateOptions()
        {
            int RetVal = client.UJ().dim();
            return RetVal;

        }

        /// <summary>
        /// Passes the integer to nV on UJ().
        /// </summary>
        public virtual void SetAgreementCertificateOptions(int Value)
        {
            try
            {
                client.UJ().nV(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of did on UJ().
        /// </summary>
        public virtual String GetAgreementCertificateReference()
        {
            String RetVal = client.UJ().did();
            return RetVal;

        }

        /// <summary>
        /// Reads Uw. SetAutomaticModeCode writes through su, the call the constructor makes with 0.
        /// </summary>
        public virtual int GetAutomaticModeCode()
        {
            int RetVal = client.Uw();
            return RetVal;

        }

        /// <summary>
        /// 0 is "AUTOMATIC", 1 "PLATFORM" and 2 "INTERNAL". Other codes end as ClientException.
        /// </summary>
        public virtual String GetAutomaticModeName()
        {
            int i;

            try
            {
                i = this.GetAutomaticModeCode();
                switch (i)
                {
                    case 0:
                        return "AUTOMATIC";
                    case 1:
                        return "PLATFORM";
                    case 2:
                        return "INTERNAL";
                    default:
                        throw new EdiException("The Enum value '" + i + "' is invalid.");
                }

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Passes the code to su. No check is made here.
        /// </summary>
        public virtual void SetAutomaticModeCode(int Value)
        {
            try
            {
                client.su(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Name to code: "platform" stores 1.
        /// </summary>
        public virtual void SetAutomaticModeName(String Value)
        {
            try
            {
                if (Value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }

                switch (Value.ToUpper())
                {
                    case "AUTOMATIC":
                        SetAutomaticModeCode(0);
                        break;
                    case "PLATFORM":
                        SetAutomaticModeCode(1);
                        break;
                    case "INTERNAL":
                        SetAutomaticModeCode(2);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + Value + "' is invalid.");
                }

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// True when UM() is null. This class declares no Add member for this slot, so the TLS
        /// getters and setters depend on UM() already returning an object.
        /// </summary>
        public virtual bool IsTlsCertificateMissing()
        {
            try
            {
                return client.UM() == null;

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dWW on UM().
        /// </summary>
        public virtual String GetTlsCertificateName()
        {
            String RetVal = client.UM().dWW();
            return RetVal;

        }

        /// <summary>
        /// ddu of UM(), not cloned here.
        /// </summary>
        public virtual byte[] GetTlsCertificateBytes()
        {
            byte[] RetVal = client.UM().ddu();
            return RetVal;

        }

        /// <summary>
        /// Stores a clone of Value through K on UM().
        /// </summary>
        public virtual void SetTlsCertificateBytes(byte[] Value)
        {
            try
            {
                client.UM().K(Value != null ? (byte[])Value.Clone() : null);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Stores the ByteConverter.BQ result through K on UM().
        /// </summary>
        public virtual void SetTlsCertificateBytesSegment(byte[] Value, int offset, int length)
        {
            try
            {
                client.UM().K(ByteConverter.BQ(Value, offset, length));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Stores the ByteConverter.sQ result through K on UM().
        /// </summary>
        public virtual void SetTlsCertificateBytes(String Value)
        {
            try
            {
                client.UM().K(ByteConverter.sQ(Value));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dWi on UM().
        /// </summary>
        public virtual String GetTlsCertificateThumbprint()
        {
            String RetVal = client.UM().dWi();
            return RetVal;

        }

        /// <summary>
        /// Result of dWm on UM().
        /// </summary>
        public virtual String GetTlsCertificateIssuer()
        {
            String RetVal = client.UM().dWm();
            return RetVal;

        }

        /// <summary>
        /// Passes the value to y on UM().
        /// </summary>
        public virtual void SetTlsCertificatePassword(String Value)
        {
            try
            {
                client.UM().y(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dih on UM().
        /// </summary>
        public virtual String GetTlsCertificateAlias()
        {
            String RetVal = client.UM().dih();
            return RetVal;

        }

        /// <summary>
        /// Result of dik on UM().
        /// </summary>
        public virtual String GetTlsCertificateLocation()
        {
            String RetVal = client.UM().dik();
            return RetVal;

        }

        /// <summary>
        /// Result of diR on UM().
        /// </summary>
        public virtual String GetTlsCertificateStore()
        {
            String RetVal = client.UM().diR();
            return RetVal;

        }

        /// <summary>
        /// Result of dWR on UM().
        /// </summary>
        public virtual String GetTlsCertificateAlgorithm()
        {
            String RetVal = client.UM().dWR();
            return RetVal;

        }

        /// <summary>
        /// Result of dWB on UM().
        /// </summary>
        public virtual String GetTlsCertificateFormat()
        {
            String RetVal = client.UM().dWB();
            return RetVal;

        }

        /// <summary>
        /// Boolean from dWS on UM().
        /// </summary>
        public virtual bool HasTlsCertificatePrivateKey()
        {
            bool RetVal = client.UM().dWS();
            return RetVal;

        }

        /// <summary>
        /// Result of dWl on UM().
        /// </summary>
        public virtual String GetTlsCertificateFilePath()
        {
            String RetVal = client.UM().dWl();
            return RetVal;

        }

        /// <summary>
        /// Result of dWN on UM().
        /// </summary>
        public virtual String GetTlsCertificateCommonName()
        {
            String RetVal = client.UM().dWN();
            return RetVal;

        }

        /// <summary>
        /// Result of dWx on UM().
        /// </summary>
        public virtual String GetTlsCertificatePrefix()
        {
            String RetVal = client.UM().dWx();
            return RetVal;

        }

        /// <summary>
        /// Writes j on UM().
        /// </summary>
        public virtual void SetTlsCertificateAlias(String Value)
        {
            try
            {
                client.UM().j(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Integer from dWY on UM().
        /// </summary>
        public virtual int GetTlsCertificateKeySize()
        {
            int RetVal = client.UM().dWY();
            return RetVal;

        }

        /// <summary>
        /// Result of dWa on UM().
        /// </summary>
        public virtual String GetTlsCertificateSubject()
        {
            String RetVal = client.UM().dWa();
            return RetVal;

        }

        /// <summary>
        /// Result of dWF on UM().
        /// </summary>
        public virtual String GetTlsCertificateProvider()
        {
            String RetVal = client.UM().dWF();
            return RetVal;

        }

        /// <summary>
        /// ddS of UM(), not cloned here.
        /// </summary>
        public virtual byte[] GetTlsCertificateRawBytes()
        {
            byte[] RetVal = client.UM().ddS();
            return RetVal;

        }

        /// <summary>
        /// Stores a clone of Value through H on UM().
        /// </summary>
        public virtual void SetTlsCertificateRawBytes(byte[] Value)
        {
            try
            {
                client.UM().H(Value != null ? (byte[])Value.Clone() : null);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Stores the ByteConverter.BQ result through H on UM().
        /// </summary>
        public virtual void SetTlsCertificateRawBytesSegment(byte[] Value, int offset, int length)
        {
            try
            {
                client.UM().H(ByteConverter.BQ(Value, offset, length));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Stores the ByteConverter.sQ result through H on UM().
        /// </summary>
        public virtual void SetTlsCertificateRawBytes(String Value)
        {
            try
            {
                client.UM().H(ByteConverter.sQ(Value));

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of ddB on UM().
        /// </summary>
        public virtual String GetTlsCertificateEncoding()
        {
            String RetVal = client.UM().ddB();
            return RetVal;

        }

        /// <summary>
        /// Writes X on UM().
        /// </summary>
        public virtual void SetTlsCertificateEncoding(String Value)
        {
            try
            {
                client.UM().X(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Raw code from ddN on UM().
        /// </summary>
        public virtual int GetTlsCertificateStoreTypeCode()
        {
            int RetVal = client.UM().ddN();
            return RetVal;

        }

        /// <summary>
        /// Same table for UM(). For example, 7 gives "PEMKEY_BLOB" and 6 gives "PEMKEY_FILE".
        /// </summary>
        public virtual String GetTlsCertificateStoreType()
        {
            int i;

            try
            {
                i = this.GetTlsCertificateStoreTypeCode();
                switch (i)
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
                        throw new EdiException("The Enum value '" + i + "' is invalid.");
                }

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Passes the code to n on UM() without checking it here.
        /// </summary>
        public virtual void SetTlsCertificateStoreTypeCode(int Value)
        {
            try
            {
                client.UM().n(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Name to code for UM(): "machine" stores 1.
        /// </summary>
        public virtual void SetTlsCertificateStoreType(String Value)
        {
            try
            {
                if (Value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }

                switch (Value.ToUpper())
                {
                    case "USER":
                        SetTlsCertificateStoreTypeCode(0);
                        break;
                    case "MACHINE":
                        SetTlsCertificateStoreTypeCode(1);
                        break;
                    case "PFXFILE":
                        SetTlsCertificateStoreTypeCode(2);
                        break;
                    case "PFXBLOB":
                        SetTlsCertificateStoreTypeCode(3);
                        break;
                    case "JKSFILE":
                        SetTlsCertificateStoreTypeCode(4);
                        break;
                    case "JKSBLOB":
                        SetTlsCertificateStoreTypeCode(5);
                        break;
                    case "PEMKEY_FILE":
                        SetTlsCertificateStoreTypeCode(6);
                        break;
                    case "PEMKEY_BLOB":
                        SetTlsCertificateStoreTypeCode(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        SetTlsCertificateStoreTypeCode(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        SetTlsCertificateStoreTypeCode(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        SetTlsCertificateStoreTypeCode(10);
                        break;
                    case "P7BFILE":
                        SetTlsCertificateStoreTypeCode(11);
                        break;
                    case "P7BBLOB":
                        SetTlsCertificateStoreTypeCode(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        SetTlsCertificateStoreTypeCode(13);
                        break;
                    case "PPKFILE":
                        SetTlsCertificateStoreTypeCode(14);
                        break;
                    case "PPKBLOB":
                        SetTlsCertificateStoreTypeCode(15);
                        break;
                    case "XMLFILE":
                        SetTlsCertificateStoreTypeCode(16);
                        break;
                    case "XMLBLOB":
                        SetTlsCertificateStoreTypeCode(17);
                        break;
                    case "JWKFILE":
                        SetTlsCertificateStoreTypeCode(18);
                        break;
                    case "JWKBLOB":
                        SetTlsCertificateStoreTypeCode(19);
                        break;
                    case "SECURITY_KEY":
                        SetTlsCertificateStoreTypeCode(20);
                        break;
                    case "BCFKSFILE":
                        SetTlsCertificateStoreTypeCode(21);
                        break;
                    case "BCFKSBLOB":
                        SetTlsCertificateStoreTypeCode(22);
                        break;
                    case "PKCS11":
                        SetTlsCertificateStoreTypeCode(23);
                        break;
                    case "AUTO":
                        SetTlsCertificateStoreTypeCode(99);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + Value + "' is invalid.");
                }

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dWh on UM().
        /// </summary>
        public virtual String GetTlsCertificateContainer()
        {
            String RetVal = client.UM().dWh();
            return RetVal;

        }

        /// <summary>
        /// Writes U on UM().
        /// </summary>
        public virtual void SetTlsCertificateContainer(String Value)
        {
            try
            {
                client.UM().U(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of dda on UM().
        /// </summary>
        public virtual String GetTlsCertificateSerial()
        {
            String RetVal = client.UM().dda();
            return RetVal;

        }

        /// <summary>
        /// Result of dWo on UM().
        /// </summary>
        public virtual String GetTlsCertificateOrganization()
        {
            String RetVal = client.UM().dWo();
            return RetVal;

        }

        /// <summary>
        /// Result of dWp on UM().
        /// </summary>
        public virtual String GetTlsCertificateDepartment()
        {
            String RetVal = client.UM().dWp();
            return RetVal;

        }

        /// <summary>
        /// Result of dWv on UM().
        /// </summary>
        public virtual String GetTlsCertificateCountry()
        {
            String RetVal = client.UM().dWv();
            return RetVal;

        }

        /// <summary>
        /// Result of dWz on UM().
        /// </summary>
        public virtual String GetTlsCertificateLocality()
        {
            String RetVal = client.UM().dWz();
            return RetVal;

        }

        /// <summary>
        /// Writes b on UM().
        /// </summary>
        public virtual void SetTlsCertificateLocality(String Value)
        {
            try
            {
                client.UM().b(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Integer from dim on UM().
        /// </summary>
        public virtual int GetTlsCertificateOptions()
        {
            int RetVal = client.UM().dim();
            return RetVal;

        }

        /// <summary>
        /// Passes the integer to nV on UM().
        /// </summary>
        public virtual void SetTlsCertificateOptions(int Value)
        {
            try
            {
                client.UM().nV(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Result of did on UM().
        /// </summary>
        public virtual String GetTlsCertificateReference()
        {
            String RetVal = client.UM().did();
            return RetVal;

        }

        /// <summary>
        /// Reads pd. SetRetryCount writes ddE, which the constructor calls with 60.
        /// </summary>
        public virtual int GetRetryCount()
        {
            int RetVal = client.pd();
            return RetVal;

        }

        /// <summary>
        /// Passes the value to ddE on the engine. This is distinct from the engine's own
        /// SetRetryCount, which backs the digest mode members.
        /// </summary>
        public virtual void SetRetryCount(int Value)
        {
            try
            {
                client.ddE(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// File store name, cleared at construction.
        /// </summary>
        public virtual String GetRetryPolicy()
        {
            String RetVal = client.GetFileStoreName();
            return RetVal;

        }

        /// <summary>
        /// Replaces the engine's file store name.
        /// </summary>
        public virtual void SetRetryPolicy(String Value)
        {
            try
            {
                client.SetFileStoreName(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Reads the engine's GetRetryCount and exposes it as the digest mode code.
        /// </summary>
        public virtual int GetDigestModeCode()
        {
            int RetVal = client.GetRetryCount();
            return RetVal;

        }

        /// <summary>
        /// 0 is "DIGEST" and 1 is "TEXT". The constructor's SetRetryCount(0) makes "DIGEST" the
        /// starting name, and a code of 2 ends as ClientException.
        /// </summary>
        public virtual String GetDigestModeName()
        {
            int i;

            try
            {
                i = this.GetDigestModeCode();
                switch (i)
                {
                    case 0:
                        return "DIGEST";
                    case 1:
                        return "TEXT";
                    default:
                        throw new EdiException("The Enum value '" + i + "' is invalid.");
                }

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Passes the code to the engine's SetRetryCount.
        /// </summary>
        public virtual void SetDigestModeCode(int Value)
        {
            try
            {
                client.SetRetryCount(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Name to code: "text" stores 1 through the engine's SetRetryCount.
        /// </summary>
        public virtual void SetDigestModeName(String Value)
        {
            try
            {
                if (Value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }

                switch (Value.ToUpper())
                {
                    case "DIGEST":
                        SetDigestModeCode(0);
                        break;
                    case "TEXT":
                        SetDigestModeCode(1);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + Value + "' is invalid.");
                }

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Message directory from the engine.
        /// </summary>
        public virtual String GetNonceValue()
        {
            String RetVal = client.GetMessageDirectory();
            return RetVal;

        }

        /// <summary>
        /// Replaces the engine's message directory.
        /// </summary>
        public virtual void SetNonceValue(String Value)
        {
            try
            {
                client.SetMessageDirectory(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Reads bx. SetScopeValue writes through jS.
        /// </summary>
        public virtual String GetScopeValue()
        {
            String RetVal = client.bx();
            return RetVal;

        }

        /// <summary>
        /// Passes the value to jS on the engine.
        /// </summary>
        public virtual void SetScopeValue(String Value)
        {
            try
            {
                client.jS(Value);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Returns ddB(Payload) from the engine, converting an EdiException to ClientException.
        /// </summary>
        public virtual String GetRawValue(String Payload)
        {
            try
            {
                return client.ddB(Payload);

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Calls ph on the engine.
        /// </summary>
        public virtual void ResetSession()
        {
            try
            {
                client.ph();

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Calls pi on the engine.
        /// </summary>
        public virtual void ResetStream()
        {
            try
            {
                client.pi();

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Calls GetPullConversationId and discards its result. Only the call itself and any
        /// EdiException it raises matter here.
        /// </summary>
        public virtual void CloseSession()
        {
            try
            {
                client.GetPullConversationId();

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Calls the engine's Reset.
        /// </summary>
        public virtual void ReleaseSession()
        {
            try
            {
                client.Reset();

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Calls the engine's Send. Whatever settings were written before this call are what the
        /// engine holds when Send runs, and an EdiException during it becomes ClientException.
        /// </summary>
        public virtual void ConnectSession()
        {
            try
            {
                client.Send();

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Calls the engine's SendReceipt, with the same exception handling as ConnectSession.
        /// </summary>
        public virtual void OpenSession()
        {
            try
            {
                client.SendReceipt();

            }
            catch (EdiException e)
            { throw new ClientException(e); }

        }

        /// <summary>
        /// Forwards to m on the listener, and with no listener the event is dropped. The Notify
        /// members below follow the same null-guarded pattern, return nothing, and let listener
        /// exceptions propagate to whoever raised the event.
        /// </summary>
        public virtual void NotifyProgress(int Level, String Message)
        {
            if (listener != null)
            {
                listener.m(Level, Message);
            }
        }

        /// <summary>
        /// Forwards to d on the listener.
        /// </summary>
        public virtual void NotifyWarning(int Level, String Message)
        {
            if (listener != null)
            {
                listener.d(Level, Message);
            }
        }

        /// <summary>
        /// Forwards the single level to x on the listener.
        /// </summary>
        public virtual void NotifyCode(int Level)
        {
            if (listener != null)
            {
                listener.x(Level);
            }
        }

        /// <summary>
        /// Forwards to W on the listener.
        /// </summary>
        public virtual void NotifyError(int Direction, String Message)
        {
            if (listener != null)
            {
                listener.W(Direction, Message);
            }
        }

        /// <summary>
        /// Forwards to i on the listener.
        /// </summary>
        public virtual void NotifyMessage(String LogType, String Message)
        {
            if (listener != null)
            {
                listener.i(LogType, Message);
            }
        }

        /// <summary>
        /// Forwards to g on the listener.
        /// </summary>
        public virtual void NotifyTrace(String URL, String Headers)
        {
            if (listener != null)
            {
                listener.g(URL, Headers);
            }
        }

        /// <summary>
        /// Forwards the four strings to p on the listener.
        /// </summary>
        public virtual void NotifyEvent(String URI, String Method, String Headers, String MessageBody)
        {
            if (listener != null)
            {
                listener.p(URI, Method, Headers, MessageBody);
            }
        }

        /// <summary>
        /// Forwards to the six-argument m on the listener.
        /// </summary>
        public virtual void NotifyEventDetailed(String URI, String Method, String Headers, String MessageBody, String Status, bool isRequest)
        {
            if (listener != null)
            {
                listener.m(URI, Method, Headers, MessageBody, Status, isRequest);
            }
        }

        /// <summary>
        /// Forwards to the four-argument x on the listener. MessageBody is passed as the same
        /// array, not a copy.
        /// </summary>
        public virtual void NotifyBinaryEvent(String URI, String Method, String Headers, byte[] MessageBody)
        {
            if (listener != null)
            {
                listener.x(URI, Method, Headers, MessageBody);
            }
        }

        /// <summary>
        /// Forwards to j on the listener. Buffer and isRequest are passed as the same array
        /// objects, so any writes the listener makes to them are visible to the caller.
        /// </summary>
        public virtual void NotifyFlaggedData(byte[] Buffer, String URI, String Method, String Headers, bool[] isRequest)
        {
            if (listener != null)
            {
                listener.j(Buffer, URI, Method, Headers, isRequest);
            }
        }

        /// <summary>
        /// Forwards to s on the listener.
        /// </summary>
        public virtual void NotifyText(String Headers)
        {
            if (listener != null)
            {
                listener.s(Headers);
            }

        }

        /// <summary>
        /// Forwards to w on the listener.
        /// </summary>
        public virtual void NotifyNumber(int BytesRead)
        {
            if (listener != null)
            {
                listener.w(BytesRead);
            }

        }

        /// <summary>
        /// Forwards to G on the listener. The Method and isRequest arrays are shared, not copied.
        /// </summary>
        public virtual void NotifyListEvent(String Protocol, String[] Method, String URI, bool[] isRequest)
        {
            if (listener != null)
            {
                listener.G(Protocol, Method, URI, isRequest);
            }
        }

        /// <summary>
        /// Forwards to r on the listener. Preview is passed as the same array, along with its
        /// separate length and size values.
        /// </summary>
        public virtual void NotifyLongEvent(int Direction, long PreviewSize, int Preview_Length, byte[] Preview)
        {
            if (listener != null)
            {
                listener.r(Direction, PreviewSize, Preview_Length, Preview);
            }
        }

    }
}
