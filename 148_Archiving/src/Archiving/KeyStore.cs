using System;
using System.ComponentModel;

namespace Archiving
{
    internal class KeyStore : StoreBase, System.IDisposable
    {
        /// <summary>
        /// No listener and no owner: this instance owns the manager, and the Forward* methods do
        /// nothing until SetListener supplies a listener.
        /// </summary>
        public KeyStore() : 
                this(((StoreSink)(null)))
        {
        }
        
        public KeyStore(StoreSink listener) : 
                this(listener, ((object)(null)))
        {
        }
        
        /// <summary>
        /// Owned by this instance, created in the constructor and released in Dispose. Every method
        /// except SetListener and the Forward* relays reaches it.
        /// </summary>
        private CertificateManager manager = ((CertificateManager)(null));

        /// <summary>
        /// Receiver for the Forward* calls; it may be null and may be replaced at any time through
        /// SetListener.
        /// </summary>
        private StoreSink listener = ((StoreSink)(null));

        public KeyStore(StoreSink listener, object owner)
        {
            this.listener = listener;
            // Any EdiException here is dropped, so construction never fails on it; if it came from
            // the CertificateManager constructor, manager stays null.
            try
            {
                // The manager receives this instance as its first argument, and as owner too when
                // no owner was given.
                manager = new CertificateManager(((object)(this)), ((owner == null) ? this : owner));
                // Defaults: certificate bytes from ByteConverter.sQ("MY"), an empty password,
                // store type 0 (which GetStoreFlagsName names USER), export format "PFX", and
                // private-key export on. SetStoreData, SetStorePath, SetStoreFlags,
                // SetFriendlyName and SetOpen later overwrite these same settings.
                manager.SetCertificateBytes(ByteConverter.sQ("MY"));
                manager.SetPassword("");
                manager.SetStoreType(0);
                manager.SetExportFormat("PFX");
                manager.SetExportPrivateKey(true);
            }
            catch (EdiException)
            {
            }
        }
        
        public void Dispose()
        {
            // Repeated calls do nothing because the field is cleared after the first dispose.
            bool isNull = (manager == null);
            if ((isNull != true))
            {
                manager.Dispose();
                manager = ((CertificateManager)(null));
            }
        }
        
        /// <summary>
        /// Takes effect from the next Forward* call; passing null turns relaying off.
        /// </summary>
        public void SetListener(StoreSink listener)
        {
            this.listener = listener;
        }

        /// <summary>
        /// Makes a KeyMaterial built with no arguments the current certificate, replacing whatever
        /// was set before.
        /// </summary>
        public virtual void ResetStore()
        {
            try
            {
                manager.SetCertificate(new KeyMaterial());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void LoadFromString(string value)
        {
            try
            {
                manager.SetCertificate(new KeyMaterial(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void LoadFromBytes(byte[] data)
        {
            try
            {
                // Passes a clone of the array, so later changes to the caller's array do not reach
                // the stored material. The null check keeps null as null instead of failing on
                // Clone.
                manager.SetCertificate(new KeyMaterial(((data != null) ? ((byte[])(data.Clone())) : null)));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// kind, source, secret and name reach KeyMaterial in the order given. The overloads below
        /// differ only by an extra detail string or by byte arrays in place of strings.
        /// </summary>
        public virtual void AddEntry(int kind, string source, string secret, string name)
        {
            try
            {
                manager.SetCertificate(new KeyMaterial(kind, source, secret, name));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void AddEntryWithPassword(int kind, string source, string secret, string name, string detail)
        {
            try
            {
                manager.SetCertificate(new KeyMaterial(kind, source, secret, name, detail));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void AddEntryFromBytes(int kind, string source, string secret, byte[] data)
        {
            try
            {
                // The data array is cloned here, as in LoadFromBytes, before it reaches
                // KeyMaterial.
                manager.SetCertificate(new KeyMaterial(kind, source, secret, ((data != null) ? ((byte[])(data.Clone())) : null)));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void AddEntryWithBlob(int kind, byte[] blob, string secret, string name)
        {
            try
            {
                manager.SetCertificate(new KeyMaterial(kind, ((blob != null) ? ((byte[])(blob.Clone())) : null), secret, name));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void AddEntryWithBlobPassword(int kind, byte[] blob, string secret, string name, string detail)
        {
            try
            {
                manager.SetCertificate(new KeyMaterial(kind, ((blob != null) ? ((byte[])(blob.Clone())) : null), secret, name, detail));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void AddEntryAllBytes(int kind, byte[] blob, string secret, byte[] data)
        {
            try
            {
                // Both arrays are cloned independently, and either may be null.
                manager.SetCertificate(new KeyMaterial(kind, ((blob != null) ? ((byte[])(blob.Clone())) : null), secret, ((data != null) ? ((byte[])(data.Clone())) : null)));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// True when the manager has no current certificate. The certificate getters and setters
        /// below call members on GetCertificate() directly, so they require one to exist.
        /// </summary>
        public virtual bool IsEmpty()
        {
            try
            {
                return (manager.GetCertificate() == null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Plain getters like this one have no try block, so an EdiException from the certificate
        /// reaches the caller unwrapped, unlike with the setters.
        /// </summary>
        public virtual string GetAlias()
        {
            string value = manager.GetCertificate().dWW();
            return value;
        }

        public virtual byte[] GetPayload()
        {
            byte[] value = manager.GetCertificate().ddu();
            return value;
        }

        /// <summary>
        /// K receives a clone of data. SetPayloadRange and SetPayloadText feed the same member
        /// through ByteConverter.BQ and ByteConverter.sQ.
        /// </summary>
        public virtual void SetPayloadBytes(byte[] data)
        {
            try
            {
                manager.GetCertificate().K(((data != null) ? ((byte[])(data.Clone())) : null));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void SetPayloadRange(byte[] data, int offset, int length)
        {
            try
            {
                manager.GetCertificate().K(ByteConverter.BQ(data, offset, length));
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
                manager.GetCertificate().K(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetIssuer()
        {
            string value = manager.GetCertificate().dWi();
            return value;
        }

        public virtual string GetSerial()
        {
            string value = manager.GetCertificate().dWm();
            return value;
        }

        /// <summary>
        /// Goes to the certificate's y member, not to the manager's password setting that
        /// SetStorePath writes.
        /// </summary>
        public virtual void SetPassword(string value)
        {
            try
            {
                manager.GetCertificate().y(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetFingerprint()
        {
            string value = manager.GetCertificate().dih();
            return value;
        }

        public virtual string GetSubjectName()
        {
            string value = manager.GetCertificate().dik();
            return value;
        }

        public virtual string GetAlgorithm()
        {
            string value = manager.GetCertificate().diR();
            return value;
        }

        public virtual string GetKeyUsage()
        {
            string value = manager.GetCertificate().dWR();
            return value;
        }

        public virtual string GetValidity()
        {
            string value = manager.GetCertificate().dWB();
            return value;
        }

        public virtual bool IsExportable()
        {
            bool value = manager.GetCertificate().dWS();
            return value;
        }

        public virtual string GetProvider()
        {
            string value = manager.GetCertificate().dWl();
            return value;
        }

        public virtual string GetThumbprint()
        {
            string value = manager.GetCertificate().dWN();
            return value;
        }

        public virtual string GetSignature()
        {
            string value = manager.GetCertificate().dWx();
            return value;
        }
        
        public virtual void SetAlias(string value)
        {
            try
            {
                manager.GetCertificate().j(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual int GetKeySize()
        {
            int value = manager.GetCertificate().dWY();
            return value;
        }
        
        public virtual string GetFormat()
        {
            string value = manager.GetCertificate().dWa();
            return value;
        }
        
        public virtual string GetVersion()
        {
            string value = manager.GetCertificate().dWF();
            return value;
        }
        
        public virtual byte[] GetRawData()
        {
            byte[] value = manager.GetCertificate().ddS();
            return value;
        }
        
        /// <summary>
        /// H is fed three ways, mirroring the payload setters: a clone of the array here, a
        /// BQ-converted range, or sQ-converted text.
        /// </summary>
        public virtual void SetRawData(byte[] data)
        {
            try
            {
                manager.GetCertificate().H(((data != null) ? ((byte[])(data.Clone())) : null));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void SetRawDataRange(byte[] data, int offset, int length)
        {
            try
            {
                manager.GetCertificate().H(ByteConverter.BQ(data, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void SetRawText(string value)
        {
            try
            {
                manager.GetCertificate().H(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual string GetHash()
        {
            string value = manager.GetCertificate().ddB();
            return value;
        }
        
        public virtual void SetHashAlgorithm(string value)
        {
            try
            {
                manager.GetCertificate().X(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        /// <summary>
        /// This code belongs to the current certificate; GetStoreFlags reads the manager's own
        /// store type, which is a separate value.
        /// </summary>
        public virtual int GetStoreType()
        {
            int value = manager.GetCertificate().ddN();
            return value;
        }
        
        /// <summary>
        /// Maps the certificate's code to a name through a fixed table: 0 to 23 in order, then 99
        /// for AUTO. For example, 10 gives SSHPUBLIC_KEY_BLOB and 99 gives AUTO. A code such as 24
        /// or -1 reaches the default case.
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
                    // Codes 24 to 98 have no entry, so 99 is the only code above 23 with a name.
                    case 99:
                        return "AUTO";
                    default:
                        // Thrown inside the try so the catch below wraps it like a manager error;
                        // for 24 the inner message is The Enum value '24' is invalid.
                        throw new EdiException(("The Enum value \'" + (storeType + "\' is invalid.")));
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        /// <summary>
        /// The code goes to the certificate's n member without any check in this method; only the
        /// name getters compare codes against the table.
        /// </summary>
        public virtual void SetStoreType(int value)
        {
            try
            {
                manager.GetCertificate().n(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Inverse of GetStoreTypeName: the name is upper-cased, matched against the same table and
        /// passed to SetStoreType. "pfxfile" sets 2 and "auto" sets 0x63, which is 99, so the name
        /// read back is the upper-case spelling.
        /// </summary>
        public virtual void SetStoreTypeName(string value)
        {
            try
            {
                // null is rejected before ToUpper would be called on it; the resulting
                // EdiException becomes a ClientException in the catch below.
                bool hasValue = !(value == null);
                if ((hasValue != true))
                {
                    throw new EdiException("The Enum string value can\'t be null.");
                }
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
                        // These hex literals equal the decimal cases of the getter, so names
                        // round-trip: 0xa is 10, 0x17 is 23 and 0x63 is 99.
                        this.SetStoreType(0xa);
                        break;
                    case "P7BFILE":
                        this.SetStoreType(0xb);
                        break;
                    case "P7BBLOB":
                        this.SetStoreType(0xc);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        this.SetStoreType(0xd);
                        break;
                    case "PPKFILE":
                        this.SetStoreType(0xe);
                        break;
                    case "PPKBLOB":
                        this.SetStoreType(0xf);
                        break;
                    case "XMLFILE":
                        this.SetStoreType(0x10);
                        break;
                    case "XMLBLOB":
                        this.SetStoreType(0x11);
                        break;
                    case "JWKFILE":
                        this.SetStoreType(0x12);
                        break;
                    case "JWKBLOB":
                        this.SetStoreType(0x13);
                        break;
                    case "SECURITY_KEY":
                        this.SetStoreType(0x14);
                        break;
                    case "BCFKSFILE":
                        this.SetStoreType(0x15);
                        break;
                    case "BCFKSBLOB":
                        this.SetStoreType(0x16);
                        break;
                    case "PKCS11":
                        this.SetStoreType(0x17);
                        break;
                    case "AUTO":
                        this.SetStoreType(0x63);
                        break;
                    default:
                        // An unknown name such as "PKCS12" ends here, and the message shows the
                        // caller's original spelling, not the upper-cased one.
                        throw new EdiException((("The Enum string value \'" + value) 
                                        + "\' is invalid."));
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual string GetCommonName()
        {
            string value = manager.GetCertificate().dWh();
            return value;
        }

        public virtual void SetCommonName(string value)
        {
            try
            {
                manager.GetCertificate().U(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetOrganization()
        {
            string value = manager.GetCertificate().dda();
            return value;
        }

        public virtual string GetThumbprintMD5()
        {
            string value = manager.GetCertificate().dWo();
            return value;
        }

        public virtual string GetThumbprintSHA1()
        {
            string value = manager.GetCertificate().dWp();
            return value;
        }

        public virtual string GetState()
        {
            string value = manager.GetCertificate().dWv();
            return value;
        }

        public virtual string GetEmail()
        {
            string value = manager.GetCertificate().dWz();
            return value;
        }
        
        public virtual void SetEmail(string value)
        {
            try
            {
                manager.GetCertificate().b(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        /// <summary>
        /// Read through dim on the current certificate. The indexed entry getters below do not use
        /// this count; they index GetChainCertificates() instead.
        /// </summary>
        public virtual int GetEntryCount()
        {
            int value = manager.GetCertificate().dim();
            return value;
        }
        
        public virtual void RemoveEntryAt(int index)
        {
            try
            {
                manager.GetCertificate().nV(index);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual string GetFriendlyName()
        {
            string value = manager.GetCertificate().did();
            return value;
        }
        
        /// <summary>
        /// Takes element index of manager.GetChainCertificates() and casts it to NativeCertEntry.
        /// The index is not checked here, so the range that works is whatever that collection
        /// accepts. With no try block, errors pass through unwrapped.
        /// </summary>
        public virtual bool HasPrivateKeyAt(int index)
        {
            bool value = ((NativeCertEntry)(manager.GetChainCertificates()[index])).q();
            return value;
        }
        
        public virtual string GetEntryAliasAt(int index)
        {
            string value = ((NativeCertEntry)(manager.GetChainCertificates()[index])).e();
            return value;
        }
        
        public virtual byte[] GetEntryDataAt(int index)
        {
            byte[] value = ((NativeCertEntry)(manager.GetChainCertificates()[index])).b();
            return value;
        }
        
        /// <summary>
        /// Converts the entry's b() bytes to a string with TextCodec2.n and manager.ov(), the
        /// counterpart of the TextCodec2.V call in SetStoreDataText.
        /// </summary>
        public virtual string GetEntryDataTextAt(int index)
        {
            try
            {
                return TextCodec2.n(((NativeCertEntry)(manager.GetChainCertificates()[index])).b(), manager.ov());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the manager's certificate bytes, the setting the constructor initialised from
        /// "MY" and the SetStoreData* methods replace.
        /// </summary>
        public virtual byte[] GetStoreData()
        {
            byte[] value = manager.GetCertificateData();
            return value;
        }

        /// <summary>
        /// Hands data to the manager without cloning, unlike the certificate-level byte setters
        /// above.
        /// </summary>
        public virtual void SetStoreData(byte[] data)
        {
            try
            {
                manager.SetCertificateBytes(data);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetStoreDataRange(byte[] data, int offset, int length)
        {
            try
            {
                manager.SetCertificateBytes(ByteConverter.BQ(data, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The text is converted with TextCodec2.V, using manager.ov(), before it is stored.
        /// </summary>
        public virtual void SetStoreDataText(string value)
        {
            try
            {
                manager.SetCertificateBytes(TextCodec2.V(value, manager.ov()));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// This getter and SetStorePath use the manager's password setting, which the constructor
        /// starts as an empty string.
        /// </summary>
        public virtual string GetStorePath()
        {
            string value = manager.GetPassword();
            return value;
        }

        public virtual void SetStorePath(string value)
        {
            try
            {
                manager.SetPassword(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The manager-level store type, initialised to 0 by the constructor, so GetStoreFlagsName
        /// yields USER until SetStoreFlags or SetStoreFlagsName changes it.
        /// </summary>
        public virtual int GetStoreFlags()
        {
            int value = manager.GetStoreType();
            return value;
        }
        
        /// <summary>
        /// Uses the same table as GetStoreTypeName but applies it to the manager's code: 2 gives
        /// PFXFILE, 99 gives AUTO, and an unlisted code ends in a ClientException.
        /// </summary>
        public virtual string GetStoreFlagsName()
        {
            try
            {
                int storeType = this.GetStoreFlags();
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
                        throw new EdiException(("The Enum value \'" + (storeType + "\' is invalid.")));
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        /// <summary>
        /// Calls the manager's SetStoreType, not the certificate's n member that SetStoreType on
        /// this class uses.
        /// </summary>
        public virtual void SetStoreFlags(int value)
        {
            try
            {
                this.manager.SetStoreType(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        /// <summary>
        /// Mirrors SetStoreTypeName but sends each code through SetStoreFlags to the manager;
        /// "jksblob", for example, sets 5.
        /// </summary>
        public virtual void SetStoreFlagsName(string value)
        {
            try
            {
                bool hasValue = !(value == null);
                if ((hasValue != true))
                {
                    // Rejecting null first keeps ToUpper from being called on it.
                    throw new EdiException("The Enum string value can\'t be null.");
                }
                switch (value.ToUpper())
                {
                    case "USER":
                        this.SetStoreFlags(0);
                        break;
                    case "MACHINE":
                        this.SetStoreFlags(1);
                        break;
                    case "PFXFILE":
                        this.SetStoreFlags(2);
                        break;
                    case "PFXBLOB":
                        this.SetStoreFlags(3);
                        break;
                    case "JKSFILE":
                        this.SetStoreFlags(4);
                        break;
                    case "JKSBLOB":
                        this.SetStoreFlags(5);
                        break;
                    case "PEMKEY_FILE":
                        this.SetStoreFlags(6);
                        break;
                    case "PEMKEY_BLOB":
                        this.SetStoreFlags(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        this.SetStoreFlags(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        this.SetStoreFlags(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        this.SetStoreFlags(0xa);
                        break;
                    case "P7BFILE":
                        this.SetStoreFlags(0xb);
                        break;
                    case "P7BBLOB":
                        this.SetStoreFlags(0xc);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        this.SetStoreFlags(0xd);
                        break;
                    case "PPKFILE":
                        this.SetStoreFlags(0xe);
                        break;
                    case "PPKBLOB":
                        this.SetStoreFlags(0xf);
                        break;
                    case "XMLFILE":
                        this.SetStoreFlags(0x10);
                        break;
                    case "XMLBLOB":
                        this.SetStoreFlags(0x11);
                        break;
                    case "JWKFILE":
                        this.SetStoreFlags(0x12);
                        break;
                    case "JWKBLOB":
                        this.SetStoreFlags(0x13);
                        break;
                    case "SECURITY_KEY":
                        this.SetStoreFlags(0x14);
                        break;
                    case "BCFKSFILE":
                        this.SetStoreFlags(0x15);
                        break;
                    case "BCFKSBLOB":
                        this.SetStoreFlags(0x16);
                        break;
                    case "PKCS11":
                        this.SetStoreFlags(0x17);
                        break;
                    case "AUTO":
                        this.SetStoreFlags(0x63);
                        break;
                    default:
                        throw new EdiException((("The Enum string value \'" + value) 
                                        + "\' is invalid."));
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        /// <summary>
        /// Returns manager.GetExportedData() as it comes, with no copy made in this method.
        /// </summary>
        public virtual byte[] GetPrivateKey()
        {
            byte[] value = manager.GetExportedData();
            return value;
        }
        
        /// <summary>
        /// Returns the manager's export format, which is "PFX" unless SetFriendlyName has changed
        /// it.
        /// </summary>
        public virtual string GetPassword()
        {
            string value = manager.GetExportFormat();
            return value;
        }
        
        /// <summary>
        /// Stores value as the manager's export format, the setting GetPassword reads back.
        /// </summary>
        public virtual void SetFriendlyName(string value)
        {
            try
            {
                manager.SetExportFormat(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        /// <summary>
        /// Reads the manager's private-key export flag, which is true after construction; SetOpen
        /// changes it.
        /// </summary>
        public virtual bool IsOpen()
        {
            bool value = manager.GetExportPrivateKey();
            return value;
        }
        
        public virtual void SetOpen(bool value)
        {
            try
            {
                manager.SetExportPrivateKey(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        /// <summary>
        /// Calls the manager's one-argument ddB and wraps an EdiException. GetHash instead calls
        /// the certificate's ddB, which takes no argument.
        /// </summary>
        public virtual string GetEncryptedValue(string value)
        {
            try
            {
                return manager.ddB(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        /// <summary>
        /// From here on, each action method calls one CertificateManager operation, passes its
        /// arguments unchanged, and returns any result. An EdiException is rethrown as a
        /// ClientException. Here subject and serial go to CreateCertificate.
        /// </summary>
        public virtual void SetSecret(string subject, int serial)
        {
            try
            {
                manager.CreateCertificate(subject, serial);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void SetKeyName(string value)
        {
            try
            {
                manager.CreateKeyPair(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void CommitStore()
        {
            try
            {
                manager.ClearCertificate();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// value is handed to DeleteKeyset unchanged.
        /// </summary>
        public virtual void SetStoreEntry(string value)
        {
            try
            {
                manager.DeleteKeyset(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// first and second reach ExportCertificate in the order given.
        /// </summary>
        public virtual void SetPairValue(string first, string second)
        {
            try
            {
                manager.ExportCertificate(first, second);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the string CreateCertificateRequest produces for first and second.
        /// </summary>
        public virtual string GetPairValue(string first, string second)
        {
            try
            {
                return manager.CreateCertificateRequest(first, second);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The three strings reach ParseCertificate in the order given.
        /// </summary>
        public virtual void SetTriple(string first, string second, string third)
        {
            try
            {
                manager.ParseCertificate(first, second, third);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// data is passed to ImportSignedCsr as is, without the cloning the KeyMaterial methods
        /// apply.
        /// </summary>
        public virtual void SetBytesNamed(byte[] data, string name)
        {
            try
            {
                manager.ImportSignedCsr(data, name);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        
        public virtual void SetNamedIndex(string name, int index)
        {
            try
            {
                manager.IssueCertificate(name, index);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// This method and the next three each take no argument and return the text from
        /// ListCurrentUserStores, ListCryptoProviders, ListLocalMachineStores and
        /// ListCertificateContents respectively.
        /// </summary>
        public virtual string GetPrivateKeyHandle()
        {
            try
            {
                return manager.ListCurrentUserStores();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetPublicKeyHandle()
        {
            try
            {
                return manager.ListCryptoProviders();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCertificateHandle()
        {
            try
            {
                return manager.ListLocalMachineStores();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetChainHandle()
        {
            try
            {
                return manager.ListCertificateContents();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetAlgorithmName(string value)
        {
            try
            {
                manager.ImportCertificate(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns what ExtractCertificateFromBundle produces for value.
        /// </summary>
        public virtual string GetAlgorithmName(string value)
        {
            try
            {
                return manager.ExtractCertificateFromBundle(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls ResetConfiguration on the manager; this method does not itself reapply the
        /// defaults the constructor set.
        /// </summary>
        public virtual void ReleaseHandles()
        {
            try
            {
                manager.ResetConfiguration();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetSignatureName(string value)
        {
            try
            {
                manager.SaveCertificateFile(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetSignatureName()
        {
            try
            {
                return manager.ValidateChain();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// data goes to SignCsr uncloned, together with serial, and its string result is returned.
        /// </summary>
        public virtual string GetHashOf(byte[] data, int serial)
        {
            try
            {
                return manager.SignCsr(data, serial);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Relays only when a listener is set; with none, the event is dropped silently and nothing
        /// is thrown. Every Forward* method follows this rule and calls its own listener member.
        /// </summary>
        public virtual void ForwardAdd(byte[] data, string name, string subject, string issuer, int index, int count)
        {
            bool isNull = (listener == null);
            if ((isNull != true))
            {
                listener.g(data, name, subject, issuer, index, count);
            }
        }

        public virtual void ForwardAddFlagged(byte[] data, string name, string subject, string issuer, bool flag)
        {
            bool isNull = (listener == null);
            if ((isNull != true))
            {
                listener.v(data, name, subject, issuer, flag);
            }
        }

        /// <summary>
        /// code and message reach dF unchanged.
        /// </summary>
        public virtual void ForwardEntry(int code, string message)
        {
            bool isNull = (listener == null);
            if ((isNull != true))
            {
                listener.dF(code, message);
            }
        }

        public virtual void ForwardEntryIndex(string name, int index, string text, int count)
        {
            bool isNull = (listener == null);
            if ((isNull != true))
            {
                listener.p(name, index, text, count);
            }
        }

        public virtual void ForwardRemove(int level, string message, string type)
        {
            bool isNull = (listener == null);
            if ((isNull != true))
            {
                listener.z(level, message, type);
            }
        }

        /// <summary>
        /// The name is relayed to kT when a listener is present.
        /// </summary>
        public virtual void ForwardDelete(string name)
        {
            bool isNull = (listener == null);
            if ((isNull != true))
            {
                listener.kT(name);
            }
        }
    }
}
