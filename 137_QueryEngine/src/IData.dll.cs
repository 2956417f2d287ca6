/*
 * Loads certificate stores from byte input, keeps the parsed certificates as CertificateInfo2
 * entries, and answers lookups by thumbprint, by subject and serial, or by issuer and key bytes,
 * filling a CertificateInfo from the chosen entry. Store must run first: it fills the Certificates
 * list and, when key material is present, PrivateKey, KeyAttributes and PublicKeyData, which every
 * later lookup, export and chain method reads. Pkcs7Store unwraps marker-framed or file-based
 * PKCS#7 input, parses the signed data and reorders the certificates into a chain. Alongside,
 * CertificateCache keeps CachedCertificate entries keyed by a hash of their bytes under one lock,
 * with a size limit and freshness checks, and SessionState forwards byte operations to a chosen
 * provider while keeping a few counters.
 */
namespace QueryEngine{using System;
using System.Collections;
using System.Globalization;
using System.Security.Cryptography;
using System.Threading;

    /// <summary>
    /// Holds a CertificateSource in Provider plus independent state: a sequence number, a pending
    /// flag with a counter, and an enabled flag that is handed to the source when one is chosen.
    /// Write, Update, Process and Read only forward to Provider, so SelectProvider or
    /// AssignProvider must run before them or Provider is still null.
    /// </summary>
    internal sealed class SessionState {

        public CertificateSource Provider;

        /// <summary>
        /// Plain state with no bounds check, separate from the counter that Reset and NextCounter
        /// use.
        /// </summary>
        private int sequence;
        
        public void SetEnabled(bool value)
        {
         // Only stored here; it reaches a provider at the next SelectProvider or AssignProvider,
         // so changing it later does not affect the Provider already held.
         enabled=value;
        }

        public void SelectProvider(int kind)
        {
         // Replaces Provider with the result of CertificateSource.R for the given kind and the
         // current enabled flag.
         Provider=CertificateSource.R(kind,enabled);
        }
        
        public void AssignProvider(CertificateSource source)
        {
         // The result of C on the given source, not the source itself, becomes Provider; the
         // current enabled flag is passed along.
         Provider=source.C(enabled);
        }
        
        public int GetSequence()
        {
            int result;
         result=sequence;
            return result;
        }
         
        public void SetSequence(int value)
        {
         sequence=value;
        }
        

        
        private bool pending=false;
        
        private long counter=0;
        
        private bool enabled=true;

        public void Reset()
        {
         // Marks the state pending and restarts the counter, so the next NextCounter call returns
         // 0; no member of this class sets pending back to false.
         pending=true;
         counter=0;
        }
        
        public bool IsPending()
        {
            bool result;
         result=pending;
            return result;
        }

        public long NextCounter()
        {
            long result;
         // Post-increment, so the caller gets the value before the step: after Reset the calls
         // return 0, 1, 2 and so on.
         result=counter++;
            return result;
        }
        
        /// <summary>
        /// These four methods pass their arguments unchanged to Provider and do no checks of their
        /// own.
        /// </summary>
        public void Write(byte[] data)
        {
         Provider.R(data);
        }
        
        public void Update(byte[] input,byte[] output)
        {
         Provider.g(input,output);
        }

        public void Process(byte[] data)
        {
         Provider.V(data);
        }

        public byte[] Read()
        {
            byte[] result;
         result=Provider.S();
            return result;
        }
    }
    

    /// <summary>
    /// Pairs certificate bytes with key bytes and records the value of ArrayCopy.F() at
    /// construction, which IsFresh and IsOlderThan compare against. GetHash depends on the
    /// certificate bytes only, so two entries with the same certificate and different keys share
    /// one cache key.
    /// </summary>
    internal sealed class CachedCertificate 
    {
        private byte[] certificateData;
        
        private byte[] keyData;

        private long createdAt;

        private string thumbprint;

        internal static int[] ReservedIndexes;

        /// <summary>
        /// Initializes a new instance of the <see cref="CachedCertificate" /> class.
        /// </summary>
        public CachedCertificate(byte[] data,byte[] key)
        {
            certificateData=data;
            
            keyData=key;

            // Taken once here; the entry's age is measured from this value and it is never
            // refreshed.
            createdAt=ArrayCopy.F();
        }
        
        public byte[] GetCertificateData()
        {
            byte[] result;
            result=certificateData;
            return result;
        }
        
        public byte[] GetKeyData()
        {
            byte[] result;
            result=keyData;
            return result;
        }
        
        /// <summary>
        /// Sets hash string of this certificate.
        /// </summary>
        /// <param name="value">A string containing hash of this certificate.</param>
        public void SetThumbprint(string value)
        {
            thumbprint=value;
        }
        
        /// <summary>
        /// Compares the specified argument with the hash string of this certificate
        /// for equality.
        /// </summary>
        /// <param name="value">A string to be compared with hash string.</param>
        /// <returns>true if the specified argument is the same as the hash string of this certificate; otherwise false.</returns>
        public bool MatchesThumbprint(string value)
        {
            bool result;
            // A null argument never matches, and if SetThumbprint was never called the stored
            // value is null, so Equals is false for every string. The comparison is ordinal and
            // case-sensitive.
            if(value!=null)
                result=value.Equals(thumbprint);
            else
                result=false;

            return result;
        }
        
        public string GetHash()
        {
            string result;
            // Recomputed on every call from the current certificate bytes; nothing is cached.
            result=ComputeHash(certificateData);
            return result;
        }

        /// <summary>
        /// Returns whether this certificate is still within its caching period.
        /// </summary>
        public bool IsFresh()
        {
            bool result;
            // Null or empty certificate data counts as stale, so such an entry is dropped by the
            // cache at its next lookup.
            if(certificateData==null || certificateData.Length==0)
                result=false;
            else
                result=ArrayCopy.F()<createdAt+36000000;

            return result;
        }

        /// <summary>
        /// Compare this certificate with the argument for time priority.
        /// </summary>
        /// <param name="other">An instance to be compared for time priority.</param>
        /// <returns>true if this certificate was created before the argument or the argument is null;
        /// otherwise, false.</returns>
        public bool IsOlderThan(CachedCertificate other)
        {
            bool result;
            // Treating null as newer lets a scan start with oldest set to null: the first entry
            // seen always wins, and later entries replace it only when strictly older, so on equal
            // times the earlier-seen entry stays.
            if(other==null)
                result=true;
            else
                result=createdAt<other.createdAt;

            return result;
        }
        
        public static string ComputeHash(byte[] data)
        {
            string result;
            // The cache keys entries with this string both when adding through GetHash and when
            // looking up raw bytes in FindEntry, so both sides must go through this one method.
            result=ByteStringHelper.Aw(HttpRequestSender.Y(data,true));
            return result;
        }
        
        public bool MatchesCertificateData(byte[] data)
        {
            int index;
            bool result;
            // Different lengths fail at once; otherwise bytes are compared in order and the first
            // difference returns false. Two empty arrays match.
            if(data.Length!=certificateData.Length)
                result=false;
            else
            {
                for(index=0;index<data.Length;index++)
                {
                    if(data[index]!=certificateData[index])
                        return false;
                }
                
                result=true;
            }
            
            return result;
        }
    }
    
    /// <summary>
    /// Map from certificate hash to CachedCertificate; every access to entries happens while
    /// syncRoot is held. Once it grows past maxEntries, which is 200, AddEntry runs an eviction
    /// pass.
    /// </summary>
    internal sealed class CertificateCache 
    {
        private Hashtable entries=new Hashtable();
        
        private object syncRoot=new Object();

        private int maxEntries=200;

        /// <summary>
        /// Save the specified certificate.
        /// </summary>
        /// <param name="certificate">Certificate to be saved.</param>
        public void AddEntry(CachedCertificate certificate)
        {

            bool locked=false;
            object lockObject=null;

            try
            {
                // The ref-flag form of Monitor.Enter lets the finally block release the lock only
                // if it was actually taken.
                Monitor.Enter(lockObject=syncRoot,ref locked);

                // An entry with the same hash replaces the earlier one.
                SystemUtils.SyncSet(entries,certificate.GetHash(),certificate);
                
                // The limit is checked after inserting, so the table can briefly hold 201 entries;
                // Evict runs while the lock is still held.
                if(SystemUtils.GetCount(entries)>maxEntries)
                    Evict();
            }
            finally
            {
                if(locked)
                    Monitor.Exit(lockObject);
            }
        }
        
        public CachedCertificate FindEntry(byte[] data)
        {
            string hash;
            CachedCertificate entry;


            bool locked=false;
            CachedCertificate result;
            object lockObject=null;

            try
            {
                Monitor.Enter(lockObject=syncRoot,ref locked);

                // The key is derived from the raw bytes the same way GetHash derives it, so a
                // caller needs only the certificate bytes to find an entry.
                hash=CachedCertificate.ComputeHash(data);
                entry=(CachedCertificate)SystemUtils.SyncGet(entries,hash);
                
                // A stale hit is set to null in the table and reported as a miss, so callers get
                // either a fresh entry or null.
                if(entry!=null && !entry.IsFresh())
                {
                    SystemUtils.SyncSet(entries,hash,null);
                    entry=null;
                }

                result=entry;
            }
            finally
            {
                if(locked)
                    Monitor.Exit(lockObject);
            }

            return result;
        }
        
        /// <summary>
        /// Called only from AddEntry, under the lock. One pass finds every stale entry and the
        /// single oldest entry, fresh or not, and all of them are set to null afterwards. Example:
        /// fresh entries created at 5, 2 and 9 make the one at 2 the oldest, and only it is
        /// cleared.
        /// </summary>
        private void Evict()
        {
            CachedCertificate oldest=null;

            string hash;
            CachedCertificate entry;

            var listToBeDeleted = new ExtensionList();

            // Changes are collected and applied after the loop, because a Hashtable enumerator
            // throws if the table changes while it runs.
            foreach(string tmp in entries.Keys)
            {
                hash=tmp;
                entry=(CachedCertificate)entries[hash];
                
                // Keys already set to null by earlier evictions or lookups are skipped.
                if(entry!=null)
                {
                    if(!entry.IsFresh())
                    {
                        listToBeDeleted.Add(hash);
                    }

                    if(entry.IsOlderThan(oldest))
                        oldest=entry;
                }
            }

            if(oldest!=null)
                SystemUtils.SyncSet(entries,oldest.GetHash(),null);

            foreach (string key in listToBeDeleted)
            {
                SystemUtils.SyncSet(entries,key,null);
            }
        }
    }
    
    /// <summary>
    /// Wraps an ExtensionList whose only exposed operation is Clear.
    /// </summary>
    internal sealed class ItemBuffer 
    {
		private ExtensionList items = new ExtensionList();
		public void Clear()
		{
			items.Clear();
		}
    }
    
     /// <summary>
     /// Base store: Store parses the input into the Certificates list and, when key material is
     /// found, PrivateKey, KeyAttributes and PublicKeyData. The lookup, export and chain methods
     /// then read those fields, and the remaining IDataStore operations throw error 702.
     /// </summary>
     internal class CertificateStoreBase:SessionBase,IDataStore,IDisposable
    {
        protected internal KeyHandle PrivateKey=null;
        protected internal string KeyPassword="";
        protected internal ExtensionList Certificates=new ExtensionList();
        
        /// <summary>
        /// Holds the matched certificate's issuer name, set by SelectCertificate and by the
        /// Pkcs7Store override of OpenWithBytes.
        /// </summary>
        protected internal string CurrentThumbprint="";
        protected internal int FormatCode=0;
        protected internal byte[] RawData=SessionBase.EmptyBytes;
        protected internal string Password="";
        protected internal byte[] PublicKeyData=SessionBase.EmptyBytes;
        protected internal byte[] ExportedData=SessionBase.EmptyBytes;
        protected internal Hashtable KeyAttributes=new Hashtable();
        private CertificateStore store=null;

        /// <summary>Initializes a new instance of the <see cref="CertificateStoreBase" /> class.</summary>
        protected internal CertificateStoreBase():base(new Object())
        {
        }
        
        /// <summary>
        /// Password is set before LoadCertificates because the store is opened with it;
        /// LoadCertificates gets the caller's data, not the RawData copy made by
        /// ByteStringHelper.L.
        /// </summary>
        public virtual void Store(int storeType,byte[] data,string password)
        {
            Password=password;
            
            FormatCode=storeType;
            
            RawData=ByteStringHelper.L(data);
                
            LoadCertificates(storeType,data);
        }
        
        public virtual void Clear()
        {
        }
        
        private void LoadCertificates(int storeType,byte[] data)
        {
            string text=ByteStringHelper.Ak(data);

            // For these storeType codes the input is first taken as text and the bytes to load
            // become what ChainValidator.GG returns for it; every other code loads the input bytes
            // as given.
            switch(storeType) 
            {
                case 6:
                case 8:
                case 13:
                case 14:
                case 16:
                case 18:
                case 21:
                {
                    data=ChainValidator.GG(text);
                    break;
                }
            }

            // Null or empty data skips loading altogether: no exception is raised, and no
            // certificates or key are loaded.
            if(data!=null && data.Length!=0)
            {
                if(ByteStringHelper.CA(data))
                {
                    text=ByteStringHelper.Aw(data);
                    // Single-line PEM text, with markers but no newline, is rewritten with line
                    // breaks, and the store is loaded from the rewritten text.
                    if(text.Contains("----BEGIN ")
                        && text.Contains("----END ")
                        && !text.Contains("\n"))
                    {
                        text=ChainValidator.ExtractPemBody(text);
                        data=System.Text.Encoding.UTF8.GetBytes(text);
                    }
                }

                string storeError="";
                try
                {
                    // A new CertificateStore is created on every call; the field keeps the last
                    // one so SelectCertificate can later switch keys by subject.
                    store=new CertificateStore();

                    store.LoadFromBytesWithPassword(data,Password);
                    
                    // Input without key material is rejected even if it contains certificates. The
                    // store's GetKeyContainer text is saved first so the catch block can map it to
                    // a specific error.
                    if(store.GetKeyMaterial()==null)
                    {
                        storeError=store.GetKeyContainer();
                        throw new CertificateException("Invalid certificate data");
                    }

                    ExtensionList entries=store.GetCertificates();

                    // Entries are appended and the list is not cleared here, so a second Store
                    // call adds to what the first one loaded.
                    for(int index=0;index<entries.Count;index++)
                    {
                        CertificateData entry=(CertificateData)entries[index];
                        
                        CertificateInfo2 info=new CertificateInfo2();
                        
                        info.Certificate=entry.H;
                        
                        info.Issuer=GetIssuer(entry.H);
                        
                        Certificates.Add(info);
                    }

                    if(store.GetKeyMaterial()!=null)
                    {
                        PrivateKey=ChainValidator.eI(store.GetKeyMaterial(),KeyPassword);

                        KeyAttributes = store.GetKeyMaterial().y;

                        // PublicKeyData is filled only when O() on the key material is false and
                        // the store reports key material. Once it is non-empty, SelectCertificate
                        // describes this key in place of any matched certificate.
                        if(!store.GetKeyMaterial().O() && store.HasKeyMaterial())
                        {
                            PublicKeyData=store.GetKeyMaterial().xL();
                            
                            // Fallback when xL gives no bytes: the BEGIN and END PUBLIC KEY lines
                            // are removed from the text returned by ChainValidator.mj, which works
                            // only when those lines end in CRLF, and the rest goes through
                            // ByteStringHelper.Ae.
                            if(PublicKeyData.Length==0)
                            {
                                string pem=ChainValidator.mj(store.GetKeyMaterial());
                                pem=pem.Replace("-----BEGIN PUBLIC KEY-----\r\n","").Replace("-----END PUBLIC KEY-----\r\n","");
                                PublicKeyData=ByteStringHelper.Ae(pem);
                            }
                        }
                    }
                }
                catch(CertificateException ex)
                {
                    // Only CertificateException is caught, so other exception types pass through.
                    // The store's own error text is checked first (280, then 4001), then an
                    // incoming 4001 is rethrown as it is, and every other failure becomes code
                    // 271.
                    if(storeError.Contains(ChainValidator.ErrorText))
                    {
                        throw new CertificateException(280,ChainValidator.ErrorText);
                    }
                    if(storeError.Contains(ChainValidator.aya))
                    {
                        throw new CertificateException(4001,ChainValidator.aya);
                    }
                    if(ex.e()==4001)
                    {
                        throw ex;
                    }
                    string message="The certificate store could not be opened.";
                    throw new CertificateException(271,message);
                }

                // When the input held only a key, a certificate is built from it so that issuer
                // lookups still find an entry; HasKey marks that entry.
                if(Certificates.Count==0 && PrivateKey!=null && PrivateKey.O()!=null)
                {
                    CertificateInfo2 keyEntry=new CertificateInfo2();
                    keyEntry.Certificate=CreateKeyNode(PrivateKey);
                    string encoded=ByteStringHelper.k(GetEncodedBytes(keyEntry.Certificate));
                    keyEntry.Issuer=GetIssuer(keyEntry.Certificate);
                    keyEntry.HasKey=true;
                    Certificates.Add(keyEntry);
                }
            }
        }

        /// <summary>
        /// Wraps a bare key in a certificate structure so it can be handled like any loaded
        /// certificate. The subject is CN=pem_key_ followed by ByteStringHelper.M(), and a
        /// CryptographicException from the build is rethrown inside a CertificateException.
        /// </summary>
        private static ChainNode CreateKeyNode(KeyHandle key)
        {
            ChainNode node=new ChainNode();
            KeyMaterial material=new KeyMaterial();
            
            ChainValidator.ek(material,key);
            
            try
            {
                node.y=ChainValidator.CreateCertificateStructure(material,"CN=pem_key_" + ByteStringHelper.M(),1,0,365,null,null,"SHA1");
            }
            catch(CryptographicException ex)
            {
                throw new CertificateException(ex);
            }

            ChainNode result=node;
            return result;
        }
             
        public Hashtable GetTable()
        {
            Hashtable result;
            result=KeyAttributes;
            return result;
        }
        
        /// <summary>
        /// Each of these three entry points fills only the arguments of one search mode and leaves
        /// the rest empty. SelectCertificate picks the mode for each entry from which arguments are
        /// non-empty, so Open("") is served by the issuer mode with an empty issuer, whose
        /// substring test accepts every entry.
        /// </summary>
        public virtual CertificateInfo Open(string thumbprint)
        {
            CertificateInfo result;
            result=SelectCertificate("","","",null,thumbprint);
            return result;
        }
        
        public virtual CertificateInfo OpenWithText(string subject,string serial)
        {
            CertificateInfo result;
            result=SelectCertificate(subject,serial,"",null,null);
            return result;
        }

        public virtual CertificateInfo OpenWithBytes(string issuer,byte[] keyData)
        {
            CertificateInfo result;
            result=SelectCertificate("","",issuer,keyData,null);
            return result;
        }

        /// <summary>Retrieves the information of the specific certificate based on the specified value.</summary>
        protected internal virtual CertificateInfo SelectCertificate(string subject,string serial,string issuer,byte[] keyData,string thumbprint)
        {
            CertificateInfo2 match=null;

            // Lowercased once, so a thumbprint given in upper case still matches as long as the
            // computed thumbprint strings are lower case.
            if(thumbprint!=null)
                thumbprint=thumbprint.ToLower(CultureInfo.InvariantCulture);
            
            int index = 0;
            while (index < Certificates.Count)
                
            {
                CertificateInfo2 entry = (CertificateInfo2)Certificates[index];

                if (thumbprint != null && thumbprint.Length > 0)
                    
                {
                    string hash = "";

                    // The length picks the digest: 32, 40 and 64 characters are the hex lengths of
                    // MD5, SHA-1 and SHA-256. Any other non-empty length throws 272 at the first
                    // entry, but with an empty Certificates list the loop never runs and no
                    // exception is raised here.
                    if (thumbprint.Length == 32)
                        hash = entry.GetMd5Thumbprint();

                    else if (thumbprint.Length == 40)
                        hash = entry.GetSha1Thumbprint();

                    else if (thumbprint.Length == 64)
                        hash = entry.GetSha256Thumbprint();

                    else
                        throw new CertificateException(272, "Unsupported thumbprint hash algorithm.");

                    if (hash.Equals(thumbprint))
                    {
                        match = entry;
                        break;
                    }
                }
                
                else if (subject.Length > 0 && serial.Length > 0)
                    
                {
                    // No break here, so when several entries share the subject and serial the last
                    // one wins. The subject must match exactly, while the serial is compared
                    // ignoring case.
                    string entrySubject = GetSubject(entry.Certificate);
                    string entrySerial = GetSerialNumber(entry.Certificate);
                    
                    if (entrySubject.Equals(subject) && entrySerial.ToUpper(CultureInfo.InvariantCulture).Equals(serial.ToUpper(CultureInfo.InvariantCulture)))
                        
                    {
                        match = entry;
                    }
                }
                
                else
                    
                {
                    string entryIssuer = GetIssuer(entry.Certificate);

                    // A wildcard issuer takes the first entry and stops the scan.
                    if (issuer.Equals("*"))
                        
                    {
                        match = entry;
                        break;
                    }
                    
                    // An exact match by ByteStringHelper.CD, on either the raw or the normalized
                    // names, ends the search at once.
                    if (ByteStringHelper.CD(entryIssuer, issuer) || ByteStringHelper.CD(ChainValidator.NormalizeDistinguishedName(entryIssuer), ChainValidator.NormalizeDistinguishedName(issuer)))
                    {
                        match = entry;
                        break;
                    }

                    // A case-insensitive substring match is only a fallback: it is taken when
                    // nothing has matched yet, and a later exact or key match overrides it.
                    // Example: issuer "test" matches "CN=Test CA" unless a later entry matches
                    // exactly.
                    if (match == null && (entryIssuer.ToLower(CultureInfo.InvariantCulture).IndexOf(issuer.ToLower(CultureInfo.InvariantCulture), System.StringComparison.Ordinal) > -1 || ChainValidator.NormalizeDistinguishedName(entryIssuer).ToLower(CultureInfo.InvariantCulture).IndexOf(ChainValidator.NormalizeDistinguishedName(issuer.ToLower(CultureInfo.InvariantCulture)), System.StringComparison.Ordinal) > -1))
                        
                    {
                        match = entry;
                    }

                    // A keyData match against the entry's encoding overrides an earlier substring
                    // match. The scan continues, so a later substring match cannot displace it,
                    // while a later key or exact match can.
                    if (ByteStringHelper.e(ChainValidator.Gm(keyData), GetEncodedBytes(entry.Certificate)))
                    {
                        match = entry;
                    }
                }

                index++;
            }

            
            CertificateInfo info = new CertificateInfo();
            
            // A loaded public key wins over the scan: the match is ignored, and the info describes
            // only that key, with digests taken over ChainValidator.Gu of the key bytes.
            if(PublicKeyData!=null && PublicKeyData.Length>0)
            {
                info.I(PublicKeyData);
                
                // U() values 1 to 4 map to the key algorithm names; any other value leaves the
                // algorithm unset.
                if(PrivateKey.U()==1)
                {
                    info.Y("RSA_RSA");
                }
                else if(PrivateKey.U()==2)
                {
                    info.Y("X957_DSA");
                }
                else if(PrivateKey.U()==3)
                {
                    info.Y("IdEcPublicKey");
                }
                else if(PrivateKey.U()==4)
                {
                    info.Y("EdDSA");
                }
                
                byte[] keyBytes=ChainValidator.Gu(PublicKeyData);

                info.mm(ChainValidator.A("MD5",keyBytes));
                
                info.mw(ChainValidator.A("SHA1",keyBytes));
                
                info.mj(ChainValidator.A("SHA256",keyBytes));

                if(PrivateKey!=null)
                    info.p(PrivateKey.lX());
            }
            else if(match!=null)
            {
                // The store reselects its key material by the matched issuer name, so PrivateKey
                // and KeyAttributes change as a side effect of a lookup.
                CurrentThumbprint=GetIssuer(match.Certificate);
                
                if(store!=null)
                {
                    store.SelectBySubject(CurrentThumbprint);
                    PrivateKey=ChainValidator.eI(store.GetKeyMaterial(),KeyPassword);
                    KeyAttributes = store.GetKeyMaterial().y;
                }
                
                byte[] encoded=GetEncodedBytes(match.Certificate);

                info.I(encoded);
                
                info.n(GetValidFrom(match.Certificate));
                
                info.d(GetValidTo(match.Certificate));
                
                info.H(GetExtensionList(match.Certificate));
                
                info.g(GetSubject(match.Certificate));
                
                info.j(GetSubjectDisplay(match.Certificate));
                
                info.U(match.Issuer);
                
                info.Y(GetKeyAlgorithm(match.Certificate));
                
                info.p(GetKeySize(match.Certificate));
                
                info.Q(GetSerialNumber(match.Certificate));
                
                info.x(GetSignatureAlgorithm(match.Certificate));
                
                info.mF(CurrentThumbprint);
                
                info.F(GetIssuerDisplay(match.Certificate));
                
                info.mm(ChainValidator.A("MD5",encoded));
                
                info.mw(ChainValidator.A("SHA1",encoded));
                
                info.mj(ChainValidator.A("SHA256",encoded));
                
                info.mc(GetVersionName(match.Certificate));
                
                info.mI(match.FriendlyName);

                info.mK(match.HasKey);
            }
            else
            {
                throw new CertificateException(272,"Cannot find specified certificate.");
            }

            // The encoded form of the finished info is kept for later export.
            ExportedData=info.I();
            
            CertificateInfo result=info;
            return result;
        }

        public virtual void Remove(string name)
        {
             throw new CertificateException(702,"Not implemented.");
        }
        
        protected internal byte[] GetEncodedBytes(ChainNode node)
        {
            byte[] result=ByteStringHelper.L(node.W());
            return result;
        }
        
        /// <summary>
        /// Both date helpers use the pattern dd-MMM-yyyy HH:mm:ss: two-digit day, abbreviated month
        /// name, four-digit year and 24-hour time.
        /// </summary>
        protected internal string GetValidFrom(ChainNode node)
        {
            DateTime date=ChainValidator.g(node.y.F.y.s.awz,node.y.F.y.s.s);
            
            string result=DateUtils.C(date,"dd-MMM-yyyy HH:mm:ss");
            return result;
        }

        protected internal string GetValidTo(ChainNode node)
        {
            DateTime date = ChainValidator.g(node.y.F.y.G.awz, node.y.F.y.G.s);

            string result=DateUtils.C(date,"dd-MMM-yyyy HH:mm:ss");
            return result;
        }

        protected internal ExtensionList GetExtensionList(ChainNode node)
        {
            ExtensionList result;
            // Certificates without this flag get a new empty list, so this branch never returns
            // null.
            if(node.y.F.p.axa)
            {
                CertificateSet extensions=new CertificateSet();
                extensions.M(node.y.F.p.y);
                result=ChainValidator.mm(extensions);
            }
            else
            {
                result=new ExtensionList();
            }

            return result;
        }
        
        protected internal string GetSubject(ChainNode node)
        {
            // The subject and issuer strings from these helpers are what every name comparison in
            // this document uses, including chain ordering and chain building, so their exact form
            // decides which certificates link up.
            string result=ChainValidator.e(node.y.F.J.bwp);
            return result;
        }
       
        protected internal string GetSubjectDisplay(ChainNode node)
        {
            string result=ChainValidator.V(node.y.F.J.bwp,true);
            return result;
        }
        
        protected internal static string GetKeyIdentifier(ChainNode node)
        {
            string result=ChainValidator.ms(node.y.F.u);
            return result;
        }
        
        protected internal string GetKeyAlgorithm(ChainNode node)
        {
            string result=ChainValidator.GY(node.y.F.u);
            return result;
        }
        
        protected internal int GetKeySize(ChainNode node)
        {
            int result=ChainValidator.Gv(node.y.F.u);
            return result;
        }
        
        protected internal string GetSerialNumber(ChainNode node)
        {
            byte[] serialBytes=node.y.F.G.y;

            string hex=(new DerInteger(1,serialBytes)).eI(16).ToUpper(CultureInfo.InvariantCulture);
            
            // Pads the string with leading '0' characters until its length is twice the byte
            // count; longer strings are left alone. Example: a 3-byte serial whose string is
            // "1A2B" becomes "001A2B".
            for(int length=hex.Length;length<(serialBytes.Length*2);length++)
            {
                hex="0"+hex;
            }
            string result;
            result=hex;
            return result;
        }
        
        protected internal string GetSignatureAlgorithm(ChainNode node)
        {
            string oid=node.y.G.O.c;
            string result=ChainValidator.MapOidToAlgorithmName(oid);
            return result;
        }

        protected internal static string GetIssuer(ChainNode node)
        {
            string result=ChainValidator.e(node.y.F.bxa.bwp);
            return result;
        }
        
        protected internal static string GetIssuerDisplay(ChainNode node)
        {
            string result=ChainValidator.V(node.y.F.bxa.bwp,true);
            return result;
        }
        
        protected internal string GetVersionName(ChainNode node)
        {
            string result;
            // An unknown version value gives an empty string rather than an error.
            switch(node.y.F.bwz.y.W)
            {
                case VersionInfo.V1:
                    result="V1";
                    break;
    
                case VersionInfo.V2:
                    result="V2";
                    break;
    
                case VersionInfo.V3:
                    result="V3";
                    break;
                default:
                    result="";
                    break;
            }
            return result;
        }
        
        /// <summary>
        /// The name is ignored; the result depends only on whether PrivateKey is loaded.
        /// </summary>
        public virtual KeyPairInfo GetEntry(string name)
        {
            KeyPairInfo result;

            if(PrivateKey!=null)
                result=PrivateKey.O();
            else
                result=null;

            return result;
        }
        
        public virtual PrivateKeyObject GetRecord(string issuer,byte[] keyData)
        {
            PrivateKeyObject result;
            if(PrivateKey!=null)
                result=PrivateKey.C();
            else
            {
                // Runs only without a private key, whose C() result otherwise wins. The scan has
                // no break: a wildcard picks the last entry, an exact case-sensitive issuer match
                // overrides earlier choices, a substring match counts only while nothing has
                // matched, and a keyData match overrides everything before it.
                CertificateInfo2 match=null;
                for(int index=0;index<Certificates.Count;index++)
                {
                    CertificateInfo2 entry=(CertificateInfo2)Certificates[index];
                    if(issuer.Equals("*"))
                        match=entry;
                    else if(GetIssuer(entry.Certificate).Equals(issuer))
                        match=entry;
                    else if(match==null && GetIssuer(entry.Certificate).IndexOf(issuer,System.StringComparison.Ordinal)>-1)
                        match=entry;
                    
                    if(ByteStringHelper.e(ChainValidator.Gm(keyData),GetEncodedBytes(entry.Certificate)))
                        match=entry;
                }
                // Returns the public key of the chosen certificate, or null when nothing matched.
                result=match!=null?GetPublicKeyOf(match.Certificate):null;
            }
            
            return result;
        }
        
        protected internal PrivateKeyObject GetPublicKeyOf(ChainNode node)
        {
            PrivateKeyObject result;
            
            if(node==null)
                result=null;
            else
                result=ChainValidator.Gz(node.y.F.u);

            return result;
        }

        /// <summary>
        /// Uses the same issuer scan as GetRecord. The key comes from the matched certificate, or
        /// from PrivateKey when nothing matched. If neither yields a key, the empty bytes still go
        /// through ByteStringHelper.M with the PUBLIC KEY label, so no exception signals a missing
        /// key.
        /// </summary>
        public virtual string EncodeText(string issuer,byte[] keyData)
        {
            CertificateInfo2 match=null;
            for(int index=0;index<Certificates.Count;index++)
            {
                CertificateInfo2 entry=(CertificateInfo2)Certificates[index];
                if(issuer.Equals("*"))
                    match=entry;
                else if(GetIssuer(entry.Certificate).Equals(issuer))
                    match=entry;
                else if(match==null && GetIssuer(entry.Certificate).IndexOf(issuer,System.StringComparison.Ordinal)>-1)
                    match=entry;

                if(ByteStringHelper.e(ChainValidator.Gm(keyData),GetEncodedBytes(entry.Certificate)))
                    match=entry;
            }

            byte[] keyBytes=SessionBase.EmptyBytes;
            
            PrivateKeyObject key=null;
            
            string algorithm="";
            
            if(match!=null && match.Certificate!=null)
            {
                key=GetPublicKeyOf(match.Certificate);
                algorithm=GetKeyAlgorithm(match.Certificate);
            }
            else if(PrivateKey!=null)
            {
                key=PrivateKey.C();
                
                if(PrivateKey.U()==1)
                {
                    algorithm="RSA_RSA";
                }
                else if(PrivateKey.U()==2)
                {
                    algorithm="X957_DSA";
                }
                else if(PrivateKey.U()==3)
                {
                    algorithm="IdEcPublicKey";
                }
                else if(PrivateKey.U()==4)
                {
                    algorithm="EdDSA";
                }
            }
            
            if(key!=null)
                keyBytes=key.Em();

            string result=ByteStringHelper.Ag(ByteStringHelper.M(keyBytes,"PUBLIC KEY"));
            return result;
        }
	
	public virtual string ReadText(string name)
	{
	    // Codes 20 and 23 are rejected with error 288 before the try block, so that exception
	    // reaches the caller, while any failure inside the try becomes null.
	    if(FormatCode==20 || FormatCode==23)
		throw new CertificateException(288,"PKCS#11 private key cannot be exported");

	    try
	    {
	    // A null result can mean either that no key is loaded or that an error occurred; empty key
	    // bytes still produce a string.
	    if(PrivateKey==null) return null;

	    KeyPairInfo keyPair = PrivateKey.O();

        byte[] keyBytes=SessionBase.EmptyBytes;

	    if(keyPair!=null) keyBytes = keyPair.Em();

	    return ByteStringHelper.Ag(ByteStringHelper.M(keyBytes,"PRIVATE KEY"));
	    }
	    catch(Exception)
	    {
		    return null;
	    }
	}
	
	public virtual bool Exists(string name)
	{
	    try
	    {
	    // For codes 20 and 23 the answer comes from the PKCS11_PRIVATE_KEY_HANDLE attribute. A
	    // missing attribute, or one that is not a boxed ulong, makes the cast throw, and the catch
	    // turns that into false.
	    if(FormatCode==20 || FormatCode==23) return ((ulong)SystemUtils.SyncGet(KeyAttributes,"PKCS11_PRIVATE_KEY_HANDLE"))!=0; 

	    if(PrivateKey==null) return false;

	    if(PrivateKey.O()==null) return false;
	    }
        catch(Exception)
        {
    	    return false;
	    }

	    return true;
	}
	
	public virtual string GetPath(string name)
	{
	    return "";
	}
    
    /// <summary>
    /// Returns -1 when only certificates are loaded, 0 when nothing is, and otherwise
    /// PrivateKey.U(), the same value that SelectCertificate and EncodeText map to algorithm names.
    /// </summary>
    public virtual int GetCount()
    {
	int count;
	    if(PrivateKey==null)
	    {
		    if(Certificates.Count>0) 
			count=-1;
		    else 
			count=0;
	    } 
	    else 
		count=PrivateKey.U();

	    return count;
    }

    public virtual Certificate[] ListItems(string issuer)
    { 
	ExtensionList chain = new ExtensionList();
	ChainNode node=null;
	    // No break, so the last entry whose stored issuer equals the argument is the start; if
	    // none does, the first entry is used. An empty store gives an empty array.
	    for(int index=0;index < Certificates.Count;index++)
	    {
		CertificateInfo2 entry=(CertificateInfo2) Certificates[index];
		if(entry.Issuer.Equals(issuer)) 
		    node=entry.Certificate;
	    }

	    if(node==null && Certificates.Count>0) 
		node=((CertificateInfo2) Certificates[0]).Certificate;

	    if(node!=null)
	    {
		chain.Add(new Certificate(ByteStringHelper.M(GetEncodedBytes(node),"CERTIFICATE")));
		AddIssuerChain(node,chain);
	    }
		
	    Certificate[] result=(Certificate[]) chain.ToArray(typeof(Certificate));

	    return result;
    }

    /// <summary>
    /// Appends issuers one level at a time. It stops at a self-issued certificate, whose issuer
    /// equals its subject; otherwise it takes the first entry whose subject equals this issuer and
    /// whose signature check succeeds, adds it and recurses. A failed check or a
    /// CryptographicException moves on to the next candidate, and if none passes the chain ends
    /// here.
    /// </summary>
    private void AddIssuerChain(ChainNode node,ExtensionList chain)
    {
	string issuer=GetIssuer(node);

	string subject=GetSubject(node);

	if(issuer.Equals(subject)) 
	    return;

	for(int index=0;index < Certificates.Count;index++)
	{
	    CertificateInfo2 entry=(CertificateInfo2) Certificates[index];
	    string entrySubject=GetSubject(entry.Certificate);

	    if(issuer.Equals(entrySubject))
	    {
		Certificate candidate=new Certificate(ByteStringHelper.M(GetEncodedBytes(entry.Certificate),"CERTIFICATE"));
		    
		try
		{
		    // Only the first verified issuer is followed; the return ends the outer scan, so a
		    // second matching candidate is never added.
		    if(ChainValidator.VerifyCertificate(node.y,candidate))
            {
                chain.Add(candidate);
                AddIssuerChain(entry.Certificate, chain);
                return;
            }
		}
		catch(CryptographicException)
		{
		}
	    }
	}
    }

    /// <summary>
    /// Every entry is written in list order, including a certificate built from a bare key; the
    /// last argument is always false.
    /// </summary>
    public virtual void Attach(CertificateConfig config)
    {
	for(int index=0;index < Certificates.Count;index++)
	{
	    ChainNode node=((CertificateInfo2) Certificates[index]).Certificate;
	    config.WriteCertRow(ByteStringHelper.M(GetEncodedBytes(node),"CERTIFICATE"),GetIssuer(node),GetSubject(node),GetSerialNumber(node),false);
	}
    }

    /// <summary>
    /// This operation and the ones after it are not supported by this store and always throw 702.
    /// </summary>
    public virtual void Insert(string name,int type,int flags,int length,Certificate issuer,CertificateInfo info,ExtensionList extensions,string subject,int days,string algorithm,string password)
    {
	throw new CertificateException(702,"Functionality not available");
    }

    public virtual byte[] ReadBytes(string name)
    {
	throw new CertificateException(702,"Functionality not available");
    }

    public virtual void Write(byte[] data,string name,string password,int type)
    {
	throw new CertificateException(702,"Functionality not available");
    }

    public virtual void Add(string name,int type,int flags,int length,Certificate issuer,CertificateInfo info,ExtensionList extensions,string subject,int days,string algorithm)
    {
	throw new CertificateException(702,"Functionality not available");
    }

    public virtual string Compute(byte[] data,int type,int flags,int length,string algorithm)
    {
	throw new CertificateException(702,"Functionality not available");
    }

    public virtual nint GetHandle()
    {
	throw new CertificateException(702,"Functionality not available");
    }

    public virtual void @Release(nint handle)
    {
	throw new CertificateException(702,"Functionality not available");
    }
}

    /// <summary>
    /// Loads certificates from PKCS#7 data, given directly or, for store type 11, as a file path.
    /// It overrides Store without calling the base, so Password, FormatCode and RawData keep their
    /// defaults and no private key is loaded; lookups then run only over the parsed, chain-ordered
    /// list.
    /// </summary>
    internal sealed class Pkcs7Store:CertificateStoreBase,IDataStore,IDisposable
    {

        /// <summary>Initializes a new instance of the <see cref="Pkcs7Store" /> class.</summary>
        protected internal Pkcs7Store()
        {
        }
        
        public override void Store(int storeType,byte[] data,string password)
        {
            // For type 11 the data bytes hold a file path. T() is checked first and failure gives
            // error 303; any failure while reading becomes error 305.
            if(storeType==11)
            {
                string path=ByteStringHelper.Ak(data);
                
                LocalFileUtil file=new LocalFileUtil(path);
                
                if(!file.T())
                {
                    throw new CertificateException(303,"Could not open file (" + file.e() + ").");
                }
                
                try
                {
                    data=ChainValidator.ml(path);
                }
                catch(Exception)
                {
                    throw new CertificateException(305,"Could not read file (" + file.e() + ").");
                }
            }
                
            byte[] beginMarker=ByteStringHelper.Ae("-----BEGIN PKCS7-----");
            
            byte[] endMarker=ByteStringHelper.Ae("-----END PKCS7-----");
                
            // Input framed by the marker at offset 0: the bytes between the markers, minus
            // surrounding CR and LF, go to ByteStringHelper.M. Example: for "-----BEGIN
            // PKCS7-----\r\nABCD\r\n-----END PKCS7-----", start moves from 21 past CRLF to 23, the
            // end marker is found at 29, end steps back from 28 over LF and CR to 26, and the four
            // bytes 23 to 26 are passed on.
            if(ByteBuffer.RangeEquals(beginMarker,0,data,0,beginMarker.Length))
            {
                int start=beginMarker.Length;
                
                while(start<data.Length && (data[start]==13 || data[start]==10)) 
                    start++;

                int end=ByteBuffer.LastIndexOfBytes(data,endMarker);
                
                // A begin marker with no end marker is an error with code 0.
                if(end<0)
                {
                    throw new CertificateException(0,"Cannot find '-----END PKCS7-----' in the P7B file.");
                }
                
                end=end-1;

                while(end>=0 && (data[end]==13 || data[end]==10)) 
                    end--;

                data=ByteStringHelper.M(ByteStringHelper.p(data,start,end-start+1));
            }
            else if(ByteStringHelper.CC(data))
            {
                string text=ByteStringHelper.Ak(data);
                int begin=text.IndexOf("-----BEGIN PKCS #7 SIGNED DATA-----",System.StringComparison.Ordinal);
                if(begin>=0)
                {
                    int finish=text.IndexOf("-----END PKCS #7 SIGNED DATA-----",begin,System.StringComparison.Ordinal);
                    // finish must lie after begin; without a valid end marker the data is left
                    // unchanged.
                    if(finish>begin)
                    {
                        begin+="-----BEGIN PKCS #7 SIGNED DATA-----".Length;
                        text=ByteStringHelper.k(text,begin,finish);
                        text=text.Replace("\r","").Replace("\n","").Replace("\t","").Replace(" ","");
                        try
                        {
                            byte[] decoded=ByteStringHelper.B(text);
                            data=decoded;
                        }
                        catch(Exception)
                        {
                        }
                    }
                }
            }

            ParseSignedData(data);
        }

        /// <summary>
        /// Parses the blob as content info and rejects with 271 anything whose inner content is not
        /// SignedDataContent2. Every contained certificate is appended with its issuer name, and
        /// the whole list is then reordered into a chain.
        /// </summary>
        private void ParseSignedData(byte[] data)
        {
            EnvelopedContentInfo content=new EnvelopedContentInfo();
            
            content.M(data);

            if(content.y.y is SignedDataContent2==false)
            {
                throw new CertificateException(271,"Blob is not a correct PKCS7 structure.");
            }

            SignedDataContent2 signedData=(SignedDataContent2)content.y.y;

            for(int index=0;index<signedData.E.F();index++)
            {
                CertificateInfo2 info=new CertificateInfo2();
                info.Certificate=(ChainNode)signedData.E.W(index);
                info.Issuer=GetIssuer(info.Certificate);
                Certificates.Add(info);
            }

            OrderChain(Certificates);
        }

        /// <summary>
        /// Reorders the entries so each certificate is followed by its issuer. Example with
        /// [Intermediate, Root, Leaf]: the backward walk finds Leaf, issued by Intermediate, and
        /// puts it in front, giving [Leaf, Intermediate]; the forward walk from Intermediate then
        /// finds Root, giving [Leaf, Intermediate, Root]. Entries not linked by names to the first
        /// one are dropped, because the list is rebuilt only from the ordered result.
        /// </summary>
        private void OrderChain(ExtensionList list)
        {
            if(list.Count<=1)
                return;

            // find start node of the chain.
            ExtensionList ordered=new ExtensionList();
            
            CertificateInfo2 current=(CertificateInfo2)list[0];
            
            list.RemoveAt(0);

            ordered.Add(current);
            
            while(true)
            {
                // Each backward step takes a certificate issued by the current one and puts it in
                // front, so the chain grows toward the end-entity side.
                CertificateInfo2 previous=FindAdjacent(current,list,true);
                
                if(previous!=null)
                {
                    current=previous;
                    
                    ordered.H(current,0);
                }
                else
                    break;
            }
            
            // The forward walk starts from the first entry, which the backward walk left at the
            // end of the list. Anything already used is gone from the list, so no entry is added
            // twice.
            current=(CertificateInfo2)ordered[ordered.Count-1];

            // find full chain.
            while(true)
            {
                CertificateInfo2 next=FindAdjacent(current,list,false);
                
                if(next!=null)
                {
                    current=next;
                    
                    ordered.Add(current);
                }
                else
                    break;
            }

            // The caller's list object is refilled in place, so Certificates itself ends up in the
            // new order.
            list.Clear();

            for(int index=0;index<ordered.Count;index++)
            {
                list.Add(ordered[index]);
            }
        }

        /// <summary>
        /// Matches on names only, with no signature check. Backward looks for a candidate whose
        /// issuer is the current subject, and forward for one whose subject is the current issuer.
        /// The first match is removed from candidates before it is returned, which keeps OrderChain
        /// from reusing an entry.
        /// </summary>
        private CertificateInfo2 FindAdjacent(CertificateInfo2 current,ExtensionList candidates,bool backward)
        {
            CertificateInfo2 result=null;
            string issuer=GetIssuer(current.Certificate);
            
            string subject=GetSubject(current.Certificate);

            if(backward)
            {
                for(int index=0;index<candidates.Count;index++)
                {
                    CertificateInfo2 candidate=(CertificateInfo2)candidates[index];
                    
                    string candidateIssuer=GetIssuer(candidate.Certificate);

                    if(subject.Equals(candidateIssuer))
                    {
                        candidates.RemoveAt(index);
                        
                        result=candidate;
                        break;
                    }
                }
            }
            else
            {
                for(int index=0;index<candidates.Count;index++)
                {
                    CertificateInfo2 candidate=(CertificateInfo2)candidates[index];
                    
                    string candidateSubject=GetSubject(candidate.Certificate);

                    if(issuer.Equals(candidateSubject))
                    {
                        candidates.RemoveAt(index);
                        
                        result=candidate;
                        break;
                    }
                }
            }
            
            return result;
        }
        
        /// <summary>
        /// Uses GetRecord's style of issuer scan: a wildcard takes the last entry and there is no
        /// early break. Unlike the base version it never consults PublicKeyData or a store, and it
        /// does not copy HasKey into the result.
        /// </summary>
        public override CertificateInfo OpenWithBytes(string issuer,byte[] keyData)
        {
            CertificateInfo2 match=null;
            for(int index=0;index<Certificates.Count;index++)
            {
                CertificateInfo2 entry=(CertificateInfo2)Certificates[index];
                
                string entryIssuer=GetIssuer(entry.Certificate);
                
                if(issuer.Equals("*"))
                    match=entry;
                else if(ByteStringHelper.CD(entryIssuer,issuer) || ByteStringHelper.CD(ChainValidator.NormalizeDistinguishedName(entryIssuer),ChainValidator.NormalizeDistinguishedName(issuer)))
                    match=entry;
                else if(match==null && (entryIssuer.ToLower(CultureInfo.InvariantCulture).IndexOf(issuer.ToLower(CultureInfo.InvariantCulture),System.StringComparison.Ordinal)>-1 || ChainValidator.NormalizeDistinguishedName(entryIssuer).ToLower(CultureInfo.InvariantCulture).IndexOf(ChainValidator.NormalizeDistinguishedName(issuer.ToLower(CultureInfo.InvariantCulture)),System.StringComparison.Ordinal)>-1))
                    match=entry;

                if(ByteStringHelper.e(ChainValidator.Gm(keyData),GetEncodedBytes(entry.Certificate)))
                    match=entry;
            }
            
            CertificateInfo info=new CertificateInfo();
            
            if(match!=null)
            {
                // As in the base class, CurrentThumbprint receives the issuer name of the match.
                CurrentThumbprint=GetIssuer(match.Certificate);
                
                byte[] encoded=GetEncodedBytes(match.Certificate);

                info.I(encoded);
                
                info.n(GetValidFrom(match.Certificate));
                
                info.d(GetValidTo(match.Certificate));
                
                info.H(GetExtensionList(match.Certificate));
                
                info.g(GetSubject(match.Certificate));
                
                info.j(GetSubjectDisplay(match.Certificate));
                
                info.U(match.Issuer);
                
                info.Y(GetKeyAlgorithm(match.Certificate));
                
                info.p(GetKeySize(match.Certificate));
                
                info.Q(GetSerialNumber(match.Certificate));
                
                info.x(GetSignatureAlgorithm(match.Certificate));
                
                info.mF(CurrentThumbprint);
                
                info.F(GetIssuerDisplay(match.Certificate));
                
                info.mm(ChainValidator.A("MD5",encoded));
                
                info.mw(ChainValidator.A("SHA1",encoded));
                
                info.mj(ChainValidator.A("SHA256",encoded));
                
                info.mc(GetVersionName(match.Certificate));
                
                info.mI(match.FriendlyName);
            }
            else
            {
                throw new CertificateException(272,"Cannot find specified certificate.");
            }
            
            ExportedData=info.I();

            CertificateInfo result=info;

            return result;
        }
    }

    /// <summary>
    /// One loaded certificate with its issuer name, an optional friendly name, a flag for entries
    /// built from a bare key, and thumbprint strings that are filled on first use.
    /// </summary>
    internal sealed class CertificateInfo2
    {

        /// <summary>
        /// Set from GetIssuer when the entry is created; ListItems compares against this stored
        /// copy instead of recomputing it.
        /// </summary>
        internal string Issuer="";

        internal string FriendlyName="";

        internal string Md5Value="";

        internal string Sha1Value="";

        internal string Sha256Value="";

        internal ChainNode Certificate=null;

        internal bool HasKey=false;

        /// <summary>
        /// Returns MD5 hash string.
        /// </summary>
        /// <returns>The MD5 hash string.</returns>
        public string GetMd5Thumbprint()
        {
            string result;
            // An empty string means the value is not computed yet: the first call computes it from
            // the certificate's encoding and caches it, and later calls reuse it even if
            // Certificate changes. With no certificate the value stays empty.
            if(this.Md5Value.Length==0 && Certificate!=null)
            {
                this.Md5Value=ChainValidator.A("MD5",Certificate.W());
            }
            
            result=this.Md5Value;
            return result;
        }
        
        /// <summary>
        /// Returns SHA1 hash string.
        /// </summary>
        /// <returns>The SHA1 hash string.</returns>
        public string GetSha1Thumbprint()
        {
            string result;
            if(Sha1Value.Length==0 && Certificate!=null)
            {
                // Cached in the same way as the MD5 value; SelectCertificate compares these
                // strings against the lowercased thumbprint it was given.
                Sha1Value=ChainValidator.A("SHA1",Certificate.W());
            }

            result=Sha1Value;
            return result;
        }
        
        /// <summary>
        /// Returns SHA256 hash string.
        /// </summary>
        /// <returns>The SHA256 hash string.</returns>
        public string GetSha256Thumbprint()
        {
            string result;
            if(Sha256Value.Length==0 && Certificate!=null)
            {
                Sha256Value=ChainValidator.A("SHA256",Certificate.W());
            }

            result=Sha256Value;
            return result;
        }
    }
}
