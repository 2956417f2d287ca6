/*
 * Exposes an XmlSignatureProcessor through getters and setters for canonicalization mode, two
 * separate KeyMaterial slots, indexed reference fields, payload bytes, data strings, streams, and
 * the sign and verify calls. One slot is replaced through SetKeyInfo and read through GetKeyInfo,
 * the other through SetCurrentSignature and GetCurrentSignature. Both are filled by the same
 * KeyMaterial constructor overloads and then edited field by field, so a slot must be filled
 * before its accessors are used. Integer codes for canonicalization and store type have name-based
 * counterparts built on switches. Setters and processing calls rethrow EdiException as
 * ClientException. Forward methods pass callbacks to the optional StatusListener.
 */
namespace Archiving
{
    using System;
    
    internal class SecurityContextWrapper : SecurityObjectBase, System.IDisposable
    {
        /// <summary>
        /// The shorter constructors chain down to the three-argument one, so a wrapper built
        /// without arguments has no listener and acts as its own processor context.
        /// </summary>
        public SecurityContextWrapper() : 
                this(((StatusListener)(null)))
        {
        }
        
        public SecurityContextWrapper(StatusListener listener) : 
                this(listener, ((object)(null)))
        {
        }
        
        /// <summary>
        /// Created by the constructor and cleared by Dispose. Every accessor except the Forward
        /// methods goes through it, so none of them may be used after Dispose.
        /// </summary>
        private XmlSignatureProcessor processor = null;
        
        /// <summary>
        /// Optional receiver for the Forward methods; when it is null, every forwarded callback is
        /// dropped.
        /// </summary>
        private StatusListener listener = null;
        
        public SecurityContextWrapper(StatusListener listener, object context)
        {
            this.listener = listener;
            try
            {
                // A null context is replaced by the wrapper itself, so the processor always
                // receives a context object.
                processor = new XmlSignatureProcessor(this, ((context == null) ? this : context));
                // This is the same processor call SetAutoFlag makes, so a new wrapper starts as if
                // SetAutoFlag(false) had been called.
                processor.n(false);
            }
            catch (EdiException )
            {
            }
        }
        
        public void Dispose()
        {
            // The null check makes repeated Dispose calls do nothing. Clearing the field
            // afterwards makes later calls throw NullReferenceException rather than reach the
            // disposed processor.
            bool isDisposed = (processor == null);
            if ((isDisposed == false))
            {
                processor.Dispose();
                processor = null;
            }
        }
        
        /// <summary>
        /// Returns the processor's integer code with no exception conversion; GetCanonicalName maps
        /// this code to a name.
        /// </summary>
        public virtual int GetCanonicalMode()
        {
            int mode = processor.GetSignatureNumber();
            return mode;
        }
        
        /// <summary>
        /// Decodes the code through a fixed table of 0 to 5 that matches SetCanonicalName code for
        /// code. The names are the XML canonicalization variants: inclusive 1.0, inclusive 1.1 and
        /// exclusive, each with and without comments.
        /// </summary>
        public virtual string GetCanonicalName()
        {
            try
            {
                int mode = this.GetCanonicalMode();
                switch (mode)
                {
                    case 0:
                        return "C14N";
                    case 1:
                        return "C14NCOMMENTS";
                    case 2:
                        return "C14N11";
                    case 3:
                        return "C14N11COMMENTS";
                    case 4:
                        return "EXC_C14N";
                    case 5:
                        return "EXC_C14NCOMMENTS";
                    default:
                        // Any code outside 0 to 5, for example 6, becomes an EdiException with the
                        // message The Enum value '6' is invalid. The handler below then turns it
                        // into a ClientException.
                        throw new EdiException(("The Enum value \'" + (mode + ("\' is invalid."))));
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        /// <summary>
        /// The code is passed on without a range check in this wrapper; only the name-based setter
        /// limits input to the six known names.
        /// </summary>
        public virtual void SetCanonicalMode(int mode)
        {
            try
            {
                processor.SetSignatureCount(mode);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        /// <summary>
        /// The input is upper-cased before matching, so the match ignores case: c14nComments
        /// selects code 1 and exc_c14n selects code 4.
        /// </summary>
        public virtual void SetCanonicalName(string value)
        {
            try
            {
                // Checking for null first turns a null name into an EdiException, and so a
                // ClientException, instead of a NullReferenceException from ToUpper.
                bool hasValue = (value != null);
                if ((hasValue == false))
                {
                    throw new EdiException("The Enum string value can\'t be null.");
                }
                switch (value.ToUpper())
                {
                    case "C14N":
                        // SetCanonicalMode already converts processor EdiException into
                        // ClientException before control returns to this method's handler.
                        this.SetCanonicalMode(0);
                        break;
                    case "C14NCOMMENTS":
                        this.SetCanonicalMode(1);
                        break;
                    case "C14N11":
                        this.SetCanonicalMode(2);
                        break;
                    case "C14N11COMMENTS":
                        this.SetCanonicalMode(3);
                        break;
                    case "EXC_C14N":
                        this.SetCanonicalMode(4);
                        break;
                    case "EXC_C14NCOMMENTS":
                        this.SetCanonicalMode(5);
                        break;
                    default:
                        // A name outside the six listed, such as C14N10, is rejected with a
                        // message that quotes the value exactly as the caller wrote it, not
                        // upper-cased.
                        throw new EdiException(("The Enum string value \'" + (value + ("\' is invalid."))));
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        /// <summary>
        /// The methods from here to LoadKeyFromBytesPair each pass a newly built KeyMaterial to
        /// SetKeyInfo. The key accessors further down then act on whatever GetKeyInfo returns.
        /// </summary>
        public virtual void SetEmptyPayload()
        {
            try
            {
                processor.SetKeyInfo(new KeyMaterial());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void SetTextPayload(string value)
        {
            try
            {
                processor.SetKeyInfo(new KeyMaterial(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void SetBytesPayload(byte[] value)
        {
            try
            {
                // The caller's array is cloned before it goes into KeyMaterial, so later changes
                // to that array do not alter what was passed; null is passed on as null.
                processor.SetKeyInfo(new KeyMaterial(((value != null) ? ((byte[])(value.Clone())) : null)));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        /// <summary>
        /// storeType takes the codes listed in GetStoreTypeName; store, password and subject are
        /// handed over as strings without checks here.
        /// </summary>
        public virtual void LoadKeyFromFile(int storeType, string store, string password, string subject)
        {
            try
            {
                processor.SetKeyInfo(new KeyMaterial(storeType, store, password, subject));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void LoadKeyFromFileWithAlias(int storeType, string store, string password, string subject, string alias)
        {
            try
            {
                processor.SetKeyInfo(new KeyMaterial(storeType, store, password, subject, alias));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void LoadKeyFromFileBytes(int storeType, string store, string password, byte[] encoded)
        {
            try
            {
                // Only the byte argument is cloned; the strings are immutable and need no copy.
                processor.SetKeyInfo(new KeyMaterial(storeType, store, password, ((encoded != null) ? ((byte[])(encoded.Clone())) : null)));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void LoadKeyFromBytes(int storeType, byte[] store, string password, string subject)
        {
            try
            {
                // Same cloning rule, applied to the in-memory store bytes instead of a store path.
                processor.SetKeyInfo(new KeyMaterial(storeType, ((store != null) ? ((byte[])(store.Clone())) : null), password, subject));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void LoadKeyFromBytesWithAlias(int storeType, byte[] store, string password, string subject, string alias)
        {
            try
            {
                processor.SetKeyInfo(new KeyMaterial(storeType, ((store != null) ? ((byte[])(store.Clone())) : null), password, subject, alias));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void LoadKeyFromBytesPair(int storeType, byte[] store, string password, byte[] encoded)
        {
            try
            {
                // Both arrays are cloned independently, so either one may be null without
                // affecting the other.
                processor.SetKeyInfo(new KeyMaterial(storeType, ((store != null) ? ((byte[])(store.Clone())) : null), password, ((encoded != null) ? ((byte[])(encoded.Clone())) : null)));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        /// <summary>
        /// True when the processor holds no key material. Every key accessor below calls a member
        /// on the GetKeyInfo result, so this must be false before they are used.
        /// </summary>
        public virtual bool HasNoKey()
        {
            try
            {
                return (processor.GetKeyInfo() == null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual string GetKeyIdentifier()
        {
            // Like every key getter below, this dereferences GetKeyInfo() directly and has no
            // handler. With no key material it throws NullReferenceException, and other errors
            // reach the caller unconverted.
            string value = processor.GetKeyInfo().dWW();
            return value;
        }
        
        public virtual byte[] GetKeyBytes()
        {
            byte[] value = processor.GetKeyInfo().ddu();
            return value;
        }
        
        public virtual void SetKeyBytes(byte[] value)
        {
            try
            {
                // Each key setter runs inside the EdiException handler, but missing key material
                // still surfaces as NullReferenceException, which that handler does not catch.
                processor.GetKeyInfo().K(((value != null) ? ((byte[])(value.Clone())) : null));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void SetKeyBytesSegment(byte[] buffer, int offset, int length)
        {
            try
            {
                // buffer, offset and length go to ByteConverter.BQ unchecked here, and its result
                // is stored through the same KeyMaterial member K that SetKeyBytes uses.
                processor.GetKeyInfo().K(ByteConverter.BQ(buffer, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void SetKeyText(string value)
        {
            try
            {
                // Goes through ByteConverter.sQ before the same K call, so SetKeyBytes,
                // SetKeyBytesSegment and SetKeyText all end in one KeyMaterial member.
                processor.GetKeyInfo().K(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual string GetKeyLabel()
        {
            string value = processor.GetKeyInfo().dWi();
            return value;
        }
        
        public virtual string GetKeyDescription()
        {
            string value = processor.GetKeyInfo().dWm();
            return value;
        }
        
        public virtual void SetKeyLabel(string value)
        {
            try
            {
                processor.GetKeyInfo().y(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual string GetKeyFormat()
        {
            string value = processor.GetKeyInfo().dih();
            return value;
        }
        
        public virtual string GetKeyAlgorithm()
        {
            string value = processor.GetKeyInfo().dik();
            return value;
        }
        
        public virtual string GetKeyProvider()
        {
            string value = processor.GetKeyInfo().diR();
            return value;
        }
        
        public virtual string GetKeyOwner()
        {
            string value = processor.GetKeyInfo().dWR();
            return value;
        }
        
        public virtual string GetKeyIssuer()
        {
            string value = processor.GetKeyInfo().dWB();
            return value;
        }
        
        public virtual bool IsKeyPrivate()
        {
            bool value = processor.GetKeyInfo().dWS();
            return value;
        }
        
        public virtual string GetKeySubject()
        {
            string value = processor.GetKeyInfo().dWl();
            return value;
        }
        
        public virtual string GetKeyThumbprint()
        {
            string value = processor.GetKeyInfo().dWN();
            return value;
        }
        
        public virtual string GetKeyFingerprint()
        {
            string value = processor.GetKeyInfo().dWx();
            return value;
        }
        
        public virtual void SetKeyPassword(string value)
        {
            try
            {
                // This password goes to the KeyMaterial already held. The password given to the
                // Load methods went into the KeyMaterial constructor instead.
                processor.GetKeyInfo().j(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual int GetKeyUsage()
        {
            int value = processor.GetKeyInfo().dWY();
            return value;
        }
        
        public virtual string GetKeyExpiry()
        {
            string value = processor.GetKeyInfo().dWa();
            return value;
        }
        
        public virtual string GetKeyNotes()
        {
            string value = processor.GetKeyInfo().dWF();
            return value;
        }
        
        public virtual byte[] GetKeyRawData()
        {
            byte[] value = processor.GetKeyInfo().ddS();
            return value;
        }
        
        public virtual void SetKeyRawData(byte[] value)
        {
            try
            {
                // SetKeyRawData, SetKeyRawDataSegment and SetKeyRawText all end in the KeyMaterial
                // member H, in the same way the K trio above does. Only the array form clones its
                // input.
                processor.GetKeyInfo().H(((value != null) ? ((byte[])(value.Clone())) : null));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void SetKeyRawDataSegment(byte[] buffer, int offset, int length)
        {
            try
            {
                processor.GetKeyInfo().H(ByteConverter.BQ(buffer, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void SetKeyRawText(string value)
        {
            try
            {
                processor.GetKeyInfo().H(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual string GetKeyHash()
        {
            string value = processor.GetKeyInfo().ddB();
            return value;
        }
        
        public virtual void SetKeyDigest(string value)
        {
            try
            {
                processor.GetKeyInfo().X(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual int GetStoreType()
        {
            int value = processor.GetKeyInfo().ddN();
            return value;
        }
        
        /// <summary>
        /// Decodes the store-type code with a table of codes 0 to 23, plus 99 for AUTO. Codes 24 to
        /// 98, negative values and anything above 99 are rejected. The table matches
        /// SetStoreTypeName and the second-slot pair further down, code for code.
        /// </summary>
        public virtual string GetStoreTypeName()
        {
            try
            {
                int storeType = this.GetStoreType();
                switch (storeType)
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
                        // A code of 50, for example, yields the message The Enum value '50' is
                        // invalid., which the handler below wraps in a ClientException.
                        throw new EdiException(("The Enum value \'" + (storeType + ("\' is invalid."))));
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        /// <summary>
        /// There is no range check in this wrapper, so a code that GetStoreTypeName rejects, such
        /// as 50, is still passed on here.
        /// </summary>
        public virtual void SetStoreType(int storeType)
        {
            try
            {
                processor.GetKeyInfo().n(storeType);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void SetStoreTypeName(string value)
        {
            try
            {
                bool hasValue = (value != null);
                if ((hasValue == false))
                {
                    throw new EdiException("The Enum string value can\'t be null.");
                }
                // Upper-casing makes the match ignore case, so pfxfile selects 2 and auto selects
                // 99. A name not in the list becomes an EdiException and then a ClientException.
                switch (value.ToUpper())
                {
                    case "USER":
                        this.SetStoreType(0);
                        break;
                    case "MACHINE":
                        this.SetStoreType(1);
                        break;
                    case "PFXFILE":
                        this.SetStoreType(2);
                        break;
                    case "PFXBLOB":
                        this.SetStoreType(3);
                        break;
                    case "JKSFILE":
                        this.SetStoreType(4);
                        break;
                    case "JKSBLOB":
                        this.SetStoreType(5);
                        break;
                    case "PEMKEY_FILE":
                        this.SetStoreType(6);
                        break;
                    case "PEMKEY_BLOB":
                        this.SetStoreType(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        this.SetStoreType(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        this.SetStoreType(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        this.SetStoreType(10);
                        break;
                    case "P7BFILE":
                        this.SetStoreType(11);
                        break;
                    case "P7BBLOB":
                        this.SetStoreType(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        this.SetStoreType(13);
                        break;
                    case "PPKFILE":
                        this.SetStoreType(14);
                        break;
                    case "PPKBLOB":
                        this.SetStoreType(15);
                        break;
                    case "XMLFILE":
                        this.SetStoreType(16);
                        break;
                    case "XMLBLOB":
                        this.SetStoreType(17);
                        break;
                    case "JWKFILE":
                        this.SetStoreType(18);
                        break;
                    case "JWKBLOB":
                        this.SetStoreType(19);
                        break;
                    case "SECURITY_KEY":
                        this.SetStoreType(20);
                        break;
                    case "BCFKSFILE":
                        this.SetStoreType(21);
                        break;
                    case "BCFKSBLOB":
                        this.SetStoreType(22);
                        break;
                    case "PKCS11":
                        this.SetStoreType(23);
                        break;
                    case "AUTO":
                        // AUTO is the only name whose code does not follow the sequence; it maps
                        // to 99, matching the getter's table.
                        this.SetStoreType(99);
                        break;
                    default:
                        throw new EdiException(("The Enum string value \'" + (value + ("\' is invalid."))));
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual string GetKeyContainer()
        {
            string value = processor.GetKeyInfo().dWh();
            return value;
        }
        
        public virtual void SetKeyContainer(string value)
        {
            try
            {
                processor.GetKeyInfo().U(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual string GetKeyPath()
        {
            string value = processor.GetKeyInfo().dda();
            return value;
        }
        
        public virtual string GetKeyComment()
        {
            string value = processor.GetKeyInfo().dWo();
            return value;
        }
        
        public virtual string GetKeyVersion()
        {
            string value = processor.GetKeyInfo().dWp();
            return value;
        }
        
        public virtual string GetKeyLocation()
        {
            string value = processor.GetKeyInfo().dWv();
            return value;
        }
        
        public virtual string GetKeySerial()
        {
            string value = processor.GetKeyInfo().dWz();
            return value;
        }
        
        public virtual void SetKeyUsageText(string value)
        {
            try
            {
                processor.GetKeyInfo().b(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual int GetKeyBits()
        {
            int value = processor.GetKeyInfo().dim();
            return value;
        }
        
        public virtual void SetKeyBits(int value)
        {
            try
            {
                processor.GetKeyInfo().nV(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual string GetKeyTag()
        {
            string value = processor.GetKeyInfo().did();
            return value;
        }
        
        public virtual byte[] GetPayload()
        {
            // Unlike GetKeyBytes above, which reads from the key material, this reads
            // processor.GetKeyBytes directly.
            byte[] value = processor.GetKeyBytes();
            return value;
        }
        
        public virtual void SetPayload(byte[] value)
        {
            try
            {
                // This array is handed on without the Clone that the KeyMaterial setters apply.
                processor.SetKeyBytes(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void SetPayloadSegment(byte[] buffer, int offset, int length)
        {
            try
            {
                processor.SetKeyBytes(ByteConverter.BQ(buffer, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void SetPayloadText(string value)
        {
            try
            {
                // The text is passed to TextCodec2.V together with the result of processor.ov(),
                // and what that returns is stored through SetKeyBytes, as in SetPayload.
                processor.SetKeyBytes(TextCodec2.V(value, processor.ov()));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual string GetDataString()
        {
            string value = processor.j();
            return value;
        }
        
        public virtual void SetDataString(string value)
        {
            try
            {
                processor.c(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual string GetDataName()
        {
            string value = processor.I();
            return value;
        }
        
        public virtual void SetDataName(string value)
        {
            try
            {
                processor.w(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual string GetBaseOutput()
        {
            // The interface cast binds the call to the parameterless O of IDataValueAccessor
            // rather than the O(NativeStream) used by SetOutputStream. It throws
            // InvalidCastException if the processor does not implement that interface.
            string value = ((IDataValueAccessor)(processor)).O();
            return value;
        }
        
        public virtual void SetBaseInput(string value)
        {
            try
            {
                processor.r(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        /// <summary>
        /// Reads through the same interface cast as GetBaseOutput; SetBaseValue writes through that
        /// interface's G.
        /// </summary>
        public virtual string GetBaseValue()
        {
            string value = ((IDataValueAccessor)(processor)).c();
            return value;
        }
        
        public virtual void SetBaseValue(string value)
        {
            try
            {
                ((IDataValueAccessor)(processor)).G(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual bool IsDataReady()
        {
            bool value = processor.w();
            return value;
        }
        
        /// <summary>
        /// This is the same processor call the constructor makes with false.
        /// </summary>
        public virtual void SetAutoFlag(bool value)
        {
            try
            {
                processor.n(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        /// <summary>
        /// Each indexed accessor from here takes an element of processor.GetSignatureList() and
        /// casts it to XmlReference, so that element must be of that type. GetItemValue and
        /// SetItemValue use the digest method. Label maps to transforms, Data to type URI and Kind
        /// to URI, while GetItemName reads the digest value and has no setter.
        /// </summary>
        public virtual string GetItemValue(int index)
        {
            string value = ((XmlReference)(processor.GetSignatureList()[index])).GetDigestMethod();
            return value;
        }
        
        public virtual void SetItemValue(int index, string value)
        {
            try
            {
                ((XmlReference)(processor.GetSignatureList()[index])).SetDigestMethod(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual string GetItemName(int index)
        {
            string value = ((XmlReference)(processor.GetSignatureList()[index])).GetDigestValue();
            return value;
        }
        
        public virtual string GetItemLabel(int index)
        {
            string value = ((XmlReference)(processor.GetSignatureList()[index])).GetTransforms();
            return value;
        }
        
        public virtual void SetItemLabel(int index, string value)
        {
            try
            {
                ((XmlReference)(processor.GetSignatureList()[index])).SetTransforms(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual string GetItemData(int index)
        {
            string value = ((XmlReference)(processor.GetSignatureList()[index])).GetTypeUri();
            return value;
        }
        
        public virtual void SetItemData(int index, string value)
        {
            try
            {
                ((XmlReference)(processor.GetSignatureList()[index])).SetTypeUri(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual string GetItemKind(int index)
        {
            string value = ((XmlReference)(processor.GetSignatureList()[index])).GetUri();
            return value;
        }
        
        public virtual void SetItemKind(int index, string value)
        {
            try
            {
                ((XmlReference)(processor.GetSignatureList()[index])).SetUri(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual string GetRootValue()
        {
            // The root value is the processor's base URI, read here and written by SetRootValue.
            string value = processor.GetBaseUri();
            return value;
        }
        
        public virtual void SetRootValue(string value)
        {
            try
            {
                processor.SetBaseUri(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        /// <summary>
        /// The methods from here to SetPayloadFromBytesPair build KeyMaterial exactly as the
        /// key-slot methods above do. They hand it to SetCurrentSignature, so they fill the second
        /// slot.
        /// </summary>
        public virtual void ResetPayload()
        {
            try
            {
                processor.SetCurrentSignature(new KeyMaterial());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void SetPayloadFromText(string value)
        {
            try
            {
                processor.SetCurrentSignature(new KeyMaterial(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void SetPayloadFromBytes(byte[] value)
        {
            try
            {
                // The caller's array is cloned before use, and null stays null, as in
                // SetBytesPayload.
                processor.SetCurrentSignature(new KeyMaterial(((value != null) ? ((byte[])(value.Clone())) : null)));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void SetPayloadFromFile(int storeType, string store, string password, string subject)
        {
            try
            {
                processor.SetCurrentSignature(new KeyMaterial(storeType, store, password, subject));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void SetPayloadFromFileWithAlias(int storeType, string store, string password, string subject, string alias)
        {
            try
            {
                processor.SetCurrentSignature(new KeyMaterial(storeType, store, password, subject, alias));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void SetPayloadFromFileBytes(int storeType, string store, string password, byte[] encoded)
        {
            try
            {
                processor.SetCurrentSignature(new KeyMaterial(storeType, store, password, ((encoded != null) ? ((byte[])(encoded.Clone())) : null)));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void SetPayloadFromBytesNamed(int storeType, byte[] store, string password, string subject)
        {
            try
            {
                processor.SetCurrentSignature(new KeyMaterial(storeType, ((store != null) ? ((byte[])(store.Clone())) : null), password, subject));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void SetPayloadFromBytesWithAlias(int storeType, byte[] store, string password, string subject, string alias)
        {
            try
            {
                processor.SetCurrentSignature(new KeyMaterial(storeType, ((store != null) ? ((byte[])(store.Clone())) : null), password, subject, alias));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void SetPayloadFromBytesPair(int storeType, byte[] store, string password, byte[] encoded)
        {
            try
            {
                processor.SetCurrentSignature(new KeyMaterial(storeType, ((store != null) ? ((byte[])(store.Clone())) : null), password, ((encoded != null) ? ((byte[])(encoded.Clone())) : null)));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        /// <summary>
        /// True when GetCurrentSignature returns null. Every second-slot accessor below calls into
        /// that result, so this must be false before they are used.
        /// </summary>
        public virtual bool HasNoAltKey()
        {
            try
            {
                return (processor.GetCurrentSignature() == null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual string GetAltKeyIdentifier()
        {
            // Same rule as the key getters: there is no handler, so an empty second slot shows up
            // as NullReferenceException.
            string value = processor.GetCurrentSignature().dWW();
            return value;
        }
        
        public virtual byte[] GetAltKeyBytes()
        {
            byte[] value = processor.GetCurrentSignature().ddu();
            return value;
        }
        
        public virtual void SetAltKeyBytes(byte[] value)
        {
            try
            {
                // The second-slot setters use the same KeyMaterial members as the key setters,
                // member for member, only on the result of GetCurrentSignature.
                processor.GetCurrentSignature().K(((value != null) ? ((byte[])(value.Clone())) : null));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void SetAltKeyBytesSegment(byte[] buffer, int offset, int length)
        {
            try
            {
                processor.GetCurrentSignature().K(ByteConverter.BQ(buffer, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void SetAltKeyText(string value)
        {
            try
            {
                processor.GetCurrentSignature().K(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual string GetAltKeyLabel()
        {
            string value = processor.GetCurrentSignature().dWi();
            return value;
        }
        
        public virtual string GetAltKeyDescription()
        {
            string value = processor.GetCurrentSignature().dWm();
            return value;
        }
        
        public virtual void SetAltKeyLabel(string value)
        {
            try
            {
                processor.GetCurrentSignature().y(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual string GetAltKeyFormat()
        {
            string value = processor.GetCurrentSignature().dih();
            return value;
        }
        
        public virtual string GetAltKeyAlgorithm()
        {
            string value = processor.GetCurrentSignature().dik();
            return value;
        }
        
        public virtual string GetAltKeyProvider()
        {
            string value = processor.GetCurrentSignature().diR();
            return value;
        }
        
        public virtual string GetAltKeyOwner()
        {
            string value = processor.GetCurrentSignature().dWR();
            return value;
        }
        
        public virtual string GetAltKeyIssuer()
        {
            string value = processor.GetCurrentSignature().dWB();
            return value;
        }
        
        public virtual bool IsAltKeyPrivate()
        {
            bool value = processor.GetCurrentSignature().dWS();
            return value;
        }
        
        public virtual string GetAltKeySubject()
        {
            string value = processor.GetCurrentSignature().dWl();
            return value;
        }
        
        public virtual string GetAltKeyThumbprint()
        {
            string value = processor.GetCurrentSignature().dWN();
            return value;
        }
        
        public virtual string GetAltKeyFingerprint()
        {
            string value = processor.GetCurrentSignature().dWx();
            return value;
        }
        
        public virtual void SetAltKeyPassword(string value)
        {
            try
            {
                processor.GetCurrentSignature().j(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual int GetAltKeyUsage()
        {
            int value = processor.GetCurrentSignature().dWY();
            return value;
        }
        
        public virtual string GetAltKeyExpiry()
        {
            string value = processor.GetCurrentSignature().dWa();
            return value;
        }
        
        public virtual string GetAltKeyNotes()
        {
            string value = processor.GetCurrentSignature().dWF();
            return value;
        }
        
        public virtual byte[] GetAltKeyRawData()
        {
            byte[] value = processor.GetCurrentSignature().ddS();
            return value;
        }
        
        public virtual void SetAltKeyRawData(byte[] value)
        {
            try
            {
                processor.GetCurrentSignature().H(((value != null) ? ((byte[])(value.Clone())) : null));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void SetAltKeyRawDataSegment(byte[] buffer, int offset, int length)
        {
            try
            {
                processor.GetCurrentSignature().H(ByteConverter.BQ(buffer, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void SetAltKeyRawText(string value)
        {
            try
            {
                processor.GetCurrentSignature().H(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual string GetAltKeyHash()
        {
            string value = processor.GetCurrentSignature().ddB();
            return value;
        }
        
        public virtual void SetAltKeyDigest(string value)
        {
            try
            {
                processor.GetCurrentSignature().X(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual int GetAltStoreType()
        {
            int value = processor.GetCurrentSignature().ddN();
            return value;
        }
        
        /// <summary>
        /// Uses the same table of 0 to 23 plus 99 as GetStoreTypeName, but reads the code from the
        /// second slot.
        /// </summary>
        public virtual string GetAltStoreTypeName()
        {
            try
            {
                int storeType = this.GetAltStoreType();
                switch (storeType)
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
                        // A code such as 24 is rejected here with the same message format and then
                        // wrapped in a ClientException.
                        throw new EdiException(("The Enum value \'" + (storeType + ("\' is invalid."))));
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void SetAltStoreType(int storeType)
        {
            try
            {
                processor.GetCurrentSignature().n(storeType);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        /// <summary>
        /// The name lookup matches SetStoreTypeName exactly and is routed to SetAltStoreType; for
        /// example, jksblob selects 5 and AUTO selects 99.
        /// </summary>
        public virtual void SetAltStoreTypeName(string value)
        {
            try
            {
                bool hasValue = (value != null);
                if ((hasValue == false))
                {
                    throw new EdiException("The Enum string value can\'t be null.");
                }
                switch (value.ToUpper())
                {
                    case "USER":
                        this.SetAltStoreType(0);
                        break;
                    case "MACHINE":
                        this.SetAltStoreType(1);
                        break;
                    case "PFXFILE":
                        this.SetAltStoreType(2);
                        break;
                    case "PFXBLOB":
                        this.SetAltStoreType(3);
                        break;
                    case "JKSFILE":
                        this.SetAltStoreType(4);
                        break;
                    case "JKSBLOB":
                        this.SetAltStoreType(5);
                        break;
                    case "PEMKEY_FILE":
                        this.SetAltStoreType(6);
                        break;
                    case "PEMKEY_BLOB":
                        this.SetAltStoreType(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        this.SetAltStoreType(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        this.SetAltStoreType(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        this.SetAltStoreType(10);
                        break;
                    case "P7BFILE":
                        this.SetAltStoreType(11);
                        break;
                    case "P7BBLOB":
                        this.SetAltStoreType(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        this.SetAltStoreType(13);
                        break;
                    case "PPKFILE":
                        this.SetAltStoreType(14);
                        break;
                    case "PPKBLOB":
                        this.SetAltStoreType(15);
                        break;
                    case "XMLFILE":
                        this.SetAltStoreType(16);
                        break;
                    case "XMLBLOB":
                        this.SetAltStoreType(17);
                        break;
                    case "JWKFILE":
                        this.SetAltStoreType(18);
                        break;
                    case "JWKBLOB":
                        this.SetAltStoreType(19);
                        break;
                    case "SECURITY_KEY":
                        this.SetAltStoreType(20);
                        break;
                    case "BCFKSFILE":
                        this.SetAltStoreType(21);
                        break;
                    case "BCFKSBLOB":
                        this.SetAltStoreType(22);
                        break;
                    case "PKCS11":
                        this.SetAltStoreType(23);
                        break;
                    case "AUTO":
                        this.SetAltStoreType(99);
                        break;
                    default:
                        throw new EdiException(("The Enum string value \'" + (value + ("\' is invalid."))));
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual string GetAltKeyContainer()
        {
            string value = processor.GetCurrentSignature().dWh();
            return value;
        }
        
        public virtual void SetAltKeyContainer(string value)
        {
            try
            {
                processor.GetCurrentSignature().U(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual string GetAltKeyPath()
        {
            string value = processor.GetCurrentSignature().dda();
            return value;
        }
        
        public virtual string GetAltKeyComment()
        {
            string value = processor.GetCurrentSignature().dWo();
            return value;
        }
        
        public virtual string GetAltKeyVersion()
        {
            string value = processor.GetCurrentSignature().dWp();
            return value;
        }
        
        public virtual string GetAltKeyLocation()
        {
            string value = processor.GetCurrentSignature().dWv();
            return value;
        }
        
        public virtual string GetAltKeySerial()
        {
            string value = processor.GetCurrentSignature().dWz();
            return value;
        }
        
        public virtual void SetAltKeyUsageText(string value)
        {
            try
            {
                processor.GetCurrentSignature().b(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual int GetAltKeyBits()
        {
            int value = processor.GetCurrentSignature().dim();
            return value;
        }
        
        public virtual void SetAltKeyBits(int value)
        {
            try
            {
                processor.GetCurrentSignature().nV(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual string GetAltKeyTag()
        {
            string value = processor.GetCurrentSignature().did();
            return value;
        }
        
        public virtual string GetRawOutput()
        {
            // Raw output and raw input map to the processor's signature method getter and setter.
            string value = processor.GetSignatureMethod();
            return value;
        }
        
        public virtual void SetRawInput(string value)
        {
            try
            {
                processor.SetSignatureMethod(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual string GetHashOf(string value)
        {
            try
            {
                // Returns the result of processor.ddB for the given string; only EdiException is
                // converted.
                return processor.ddB(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        /// <summary>
        /// The cast selects the G declared by IFlushable. A processor that does not implement that
        /// interface throws InvalidCastException, which is not converted.
        /// </summary>
        public virtual void FlushStream()
        {
            try
            {
                ((IFlushable)(processor)).G();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void FinishOutput()
        {
            try
            {
                // The only work done here is processor.Initialize().
                processor.Initialize();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void SetInputStream(System.IO.Stream stream)
        {
            try
            {
                // Both stream setters cast to NativeStream, so a Stream of any other type throws
                // InvalidCastException outside the EdiException handler; null passes the cast. The
                // input goes to processor.j and the output to processor.O.
                processor.j(((NativeStream)(stream)));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void SetOutputStream(System.IO.Stream stream)
        {
            try
            {
                processor.O(((NativeStream)(stream)));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void BeginProcessing()
        {
            try
            {
                // This wrapper enforces no order between BeginProcessing, which runs SignXml, and
                // EndProcessing, which runs VerifySignatures.
                processor.SignXml();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void EndProcessing()
        {
            try
            {
                processor.VerifySignatures();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void ForwardStatus(int code, string message)
        {
            bool hasListener = (this.listener != null);
            if ((hasListener != false))
            {
                // Each Forward method checks for the listener on every call, so callbacks are
                // dropped when no listener was given; the arguments are passed on unchanged.
                this.listener.c(code, message);
            }
        }
        
        public virtual void ForwardBlockResult(long position, int offset, int count, bool[] flags)
        {
            bool hasListener = (this.listener != null);
            if ((hasListener != false))
            {
                // The flags array is passed on as the same reference, with no Clone like the one
                // the byte-array setters apply.
                this.listener.g(position, offset, count, flags);
            }
        }
        
        public virtual void ForwardFlag(string name, bool value)
        {
            bool hasListener = (this.listener != null);
            if ((hasListener != false))
            {
                this.listener.x(name, value);
            }
        }
        
        public virtual void ForwardMessage(string message)
        {
            bool hasListener = (this.listener != null);
            if ((hasListener != false))
            {
                this.listener.q(message);
            }
        }
    }
}
