/*
 * Holds an ordered list of KeyEntry records, each with one or more filled slots (a bare key, a
 * certificate, Pkcs12, Pkcs7 or Bcfks containers, a CertificateLink or a SecurityKeyContainer),
 * and answers questions about the entry treated as current. LoadFromBytes fills the list through
 * KeyFormatter.ParseInput, while AddEntry and AddKey append to it. SelectBySubject either sets
 * selectedIndex or, with a single entry, picks a certificate inside that entry's containers.
 * GetCurrentEntry resolves the current entry, and GetCertificate, GetActiveKey, the Has checks and
 * the exports all read through it. LinkChains pairs bare keys with certificate entries.
 */
using System;
using System.Security.Cryptography;

namespace QueryRewriting {
    internal sealed class CertificateKeyStore {
        /// <summary>
        /// Returns the selected entry if selectedIndex is in range, else the first entry, else
        /// null. So after Reset or a wildcard selection every reader sees entries[0].
        /// </summary>
        private KeyEntry GetCurrentEntry() {
            if (selectedIndex >= 0 && selectedIndex < entries.Count)
                return (KeyEntry)entries[selectedIndex];
            if (entries.Count > 0)
                return (KeyEntry)entries[0];
            return null;
        }

        private KeyEntry GetEntry(int e) {
            KeyEntry f = (KeyEntry)entries[e];
            return f;
        }

        /// <summary>
        /// The first filled slot wins, in this order: Pkcs12 primary certificate, link, Pkcs7 leaf,
        /// the trust entry's b, Bcfks leaf, then the plain Certificate, which may be null. The bare
        /// Key slot is never consulted.
        /// </summary>
        public CertificateEntry GetCertificate() {
            KeyEntry nd = GetCurrentEntry();
            if (nd == null)
                return null;
            if (nd.PrimaryEntry != null)
                return nd.PrimaryEntry.PrimaryCertificate;
            if (nd.Link != null)
                return nd.Link.LinkedCertificate;
            if (nd.SecondaryEntry != null)
                return nd.SecondaryEntry.LeafCertificate;
            if (nd.TrustEntry != null)
                return nd.TrustEntry.b;
            if (nd.LeafEntry != null)
                return nd.LeafEntry.LeafCertificate;
            return nd.Certificate;
        }

        public void SelectBySubject(string e) {
            // Clearing the index first makes every early return below fall back to the first
            // entry.
            selectedIndex = -1;
            selectedSubject = e;
            if (e == null || e.Length == 0 || e.Equals("*") || entries.Count == 0)
                return;
            // With one entry the index stays -1, and the subject picks a certificate inside each
            // filled container in turn. A Pkcs7 miss therefore throws after the Pkcs12 container
            // was already changed.
            if (entries.Count == 1) {
                if (((KeyEntry)entries[0]).PrimaryEntry != null) {
                    Pkcs12Loader pkcs12 = ((KeyEntry)entries[0]).PrimaryEntry;
                    int num = KeyFormatter.FindCertificateIndex(pkcs12.CertificateBags, e);
                    if (num >= 0) {
                        pkcs12.PrimaryCertificate = new CertificateEntry((PrivateKeyInfo)pkcs12.CertificateBags[num]);
                        // Store is dropped first. A new AsymmetricKey is loaded only when
                        // StringHelper2.Ha returns false for the value found under the matching
                        // local key id; otherwise Store stays null.
                        pkcs12.Store = null;
                        if (!StringHelper2.Ha(pkcs12.FindValueByAlias((string)pkcs12.CertLocalKeyIds[num]))) {
                            pkcs12.Store = new AsymmetricKey();
                            KeyFormatter.LoadPemKey(pkcs12.Store, pkcs12.FindValueByAlias((string)pkcs12.CertLocalKeyIds[num]));
                        }
                    } else
                        throw new PgpException(271, "No certificate in the store matches the given subject.");
                }
                if (((KeyEntry)entries[0]).SecondaryEntry != null) {
                    Pkcs7Loader pkcs7 = ((KeyEntry)entries[0]).SecondaryEntry;
                    int x = KeyFormatter.FindCertificateIndex(pkcs7.Certificates, e);
                    if (x >= 0)
                        pkcs7.LeafCertificate = new CertificateEntry((PrivateKeyInfo)pkcs7.Certificates[x]);
                    else
                        throw new PgpException(271, "No certificate in the store matches the given subject.");
                }
                // Unlike the branches above, a miss here throws nothing and leaves the Bcfks
                // container unchanged.
                if (((KeyEntry)entries[0]).LeafEntry != null) {
                    BcfksStoreLoader bcfks = ((KeyEntry)entries[0]).LeafEntry;
                    int num1 = KeyFormatter.FindCertificateIndex(bcfks.Certificates, e);
                    if (num1 >= 0) {
                        bcfks.LeafCertificate = new CertificateEntry((PrivateKeyInfo)bcfks.Certificates[num1]);
                        KeyFormatter.LoadPemKey(bcfks.Store, (string)bcfks.PrivateKeys[num1]);
                    }
                }
            } else {
                // Each filled slot adds one position (a Key slot adds null), so a found position
                // equals the entry index only when every entry fills exactly one slot. For
                // example, entries [Key, Certificate X] give [null, X], and a match on X selects
                // 1.
                ObjectList2 certs = new ObjectList2();
                for (int i = 0; i < entries.Count; i++) {
                    KeyEntry elem = (KeyEntry)entries[i];
                    if (elem.PrimaryEntry != null)
                        certs.Add(elem.PrimaryEntry.PrimaryCertificate.Certificate);
                    if (elem.Link != null)
                        certs.Add(elem.Link.LinkedCertificate.Certificate);
                    if (elem.SecondaryEntry != null)
                        certs.Add(elem.SecondaryEntry.LeafCertificate.Certificate);
                    if (elem.Certificate != null)
                        certs.Add(elem.Certificate.Certificate);
                    if (elem.Key != null)
                        certs.Add(null);
                    if (elem.TrustEntry != null)
                        certs.Add(elem.TrustEntry.b != null ? elem.TrustEntry.b.Certificate : null);
                    if (elem.LeafEntry != null)
                        certs.Add(elem.LeafEntry.LeafCertificate.Certificate);
                }
                this.selectedIndex = KeyFormatter.FindCertificateIndex(certs, e);
                // A negative result means no match and raises the exception.
                if (selectedIndex < 0)
                    throw new PgpException(271, "No certificate in the store matches the given subject.");
            }
        }

        public byte[] GetPublicKeyBytes() {
            // Only a Pkcs12 current entry yields its own LoadedData; other kinds yield
            // CryptoSettings.a.
            byte[] e = GetCurrentEntry().PrimaryEntry == null ? CryptoSettings.a : GetCurrentEntry().PrimaryEntry.LoadedData;
            return e;
        }

        public byte[] GetCertificateBytes() {
            byte[] e = GetCertificate() == null ? CryptoSettings.a : GetCertificate().GetEncoded();
            return e;
        }

        public byte[] GetRawData() {
            byte[] e = rawData;
            return e;
        }

        public int GetVersion() {
            // Stays -1 until LoadFromBytes stores what ParseInput reported.
            int e = version;
            return e;
        }

        public bool IsEmpty() {
            return entries.Count == 0;
        }

        /// <summary>
        /// The Has checks each test one slot of the entry GetCurrentEntry picks. On an empty store
        /// they all return false.
        /// </summary>
        public bool HasPrimaryKey() {
            return GetCurrentEntry() != null && GetCurrentEntry().PrimaryEntry != null;
        }

        public bool HasLinkedCertificate() {
            return GetCurrentEntry() != null && GetCurrentEntry().Link != null;
        }

        /// <summary>
        /// Tests SecondaryEntry (Pkcs7Loader); HasPrivateEntry tests LeafEntry (BcfksStoreLoader).
        /// </summary>
        public bool HasLeafEntry() {
            return GetCurrentEntry() != null && GetCurrentEntry().SecondaryEntry != null;
        }

        public bool HasCertificateEntry() {
            return GetCurrentEntry() != null && GetCurrentEntry().Certificate != null;
        }

        public bool HasPublicKeyEntry() {
            return GetCurrentEntry() != null && GetCurrentEntry().Key != null;
        }

        public bool HasTrustEntry() {
            return GetCurrentEntry() != null && GetCurrentEntry().TrustEntry != null;
        }

        public bool HasPrivateEntry() {
            return GetCurrentEntry() != null && GetCurrentEntry().LeafEntry != null;
        }

        /// <summary>
        /// Returns false when GetActiveKey finds nothing; otherwise the active key's own member
        /// decides.
        /// </summary>
        public bool HasRsaKey() {
            return GetActiveKey() != null && GetActiveKey().c();
        }

        public bool HasDsaKey() {
            return GetActiveKey() != null && GetActiveKey().k();
        }

        public bool HasEcdsaKey() {
            return GetActiveKey() != null && GetActiveKey().Y();
        }

        public bool HasEdDsaKey() {
            return GetActiveKey() != null && GetActiveKey().J();
        }

        public bool HasOtherKey() {
            return GetActiveKey() != null && GetActiveKey().S();
        }

        /// <summary>
        /// Repeating the type check guarantees a non-null active key. The Private variants differ
        /// only in which member of that key they call.
        /// </summary>
        public RSAParameters ExportRsaParameters() {
            if (!HasRsaKey())
                throw new PgpException(288, "Cannot export RSA key.");
            return GetActiveKey().m();
        }

        public RSAParameters ExportRsaParametersPrivate() {
            if (!HasRsaKey())
                throw new PgpException(288, "Cannot export RSA key.");
            return GetActiveKey().X();
        }

        public DSAParameters ExportDsaParameters() {
            if (!HasDsaKey())
                throw new PgpException(288, "Cannot export DSA key.");
            return GetActiveKey().l();
        }

        public DSAParameters ExportDsaParametersPrivate() {
            if (!HasDsaKey())
                throw new PgpException(288, "Cannot export DSA key.");
            return GetActiveKey().H();
        }

        public EcKey ExportEdDsaKey() {
            if (!HasEdDsaKey())
                throw new PgpException(288, "Cannot export EdDSA key.");
            return GetActiveKey().R();
        }

        public EcKey ExportEdDsaKeyPrivate() {
            if (!HasEdDsaKey())
                throw new PgpException(288, "Cannot export EdDSA key.");
            return GetActiveKey().G();
        }

        /// <summary>
        /// Starts with the bare Key, unlike GetCertificate. The first filled slot decides the
        /// result, and null means no current entry or no filled slot.
        /// </summary>
        public AsymmetricKey GetActiveKey() {
            if (HasPublicKeyEntry())
                return GetCurrentEntry().Key;
            if (HasPrimaryKey())
                return GetCurrentEntry().PrimaryEntry.GetCertificateStore();
            if (HasLinkedCertificate())
                return GetCurrentEntry().Link.LinkedKey;
            if (HasLeafEntry())
                return GetCurrentEntry().SecondaryEntry.LeafCertificate.Store;
            if (HasCertificateEntry())
                return GetCurrentEntry().Certificate.Store;
            if (HasTrustEntry())
                return GetCurrentEntry().TrustEntry.x;
            if (HasPrivateEntry())
                return GetCurrentEntry().LeafEntry.Store;
            return null;
        }

        /// <summary>
        /// version is not reset here.
        /// </summary>
        public void Reset() {
            entries.Clear();
            selectedSubject = "";
            rawData = CryptoSettings.a;
            encodedText = "";
            comment.c();
            selectedIndex = -1;
        }

        public void LoadFromBase64(string e) {
            LoadFromBytes(StringHelper2.aY(e), true, "");
        }

        public void LoadFromBytes(byte[] e, bool f, string g) {
            // The one-element arrays carry ParseInput's flag and version back out.
            int[] num1;
            bool[] flag1;
            int[] num = new int[1];
            num1 = num;
            bool[] flag = new bool[1];
            flag1 = flag;
            KeyFormatter.ParseInput(this, e, f, g, comment, flag1, num1);
            version = num1[0];
            // With the flag set, encodedText keeps StringHelper2.aH of the input and rawData is
            // derived from it by kA; otherwise rawData is the input bytes as given.
            if (flag1[0]) {
                this.encodedText = StringHelper2.aH(e);
                rawData = KeyFormatter.kA(encodedText);
            } else
                rawData = e;
        }

        public void AddEntry(KeyEntry a) {
            entries.Add(a);
        }

        /// <summary>
        /// Wraps the key in a new entry whose only filled slot is Key; duplicates are allowed.
        /// </summary>
        public void AddKey(AsymmetricKey a) {
            KeyEntry entry = new KeyEntry();
            entry.Key = a;
            entries.Add(entry);
        }

        /// <summary>
        /// Removes only the first entry whose bare key's SS equals the name. No match is a no-op,
        /// and selectedIndex is left unchanged.
        /// </summary>
        public void RemoveKeyByName(string e) {
            for (int i = 0; i < entries.Count; i++) {
                KeyEntry entry = (KeyEntry)entries[i];
                if (entry.Key != null && entry.Key.SS().Equals(e)) {
                    entries.RemoveAt(i);
                    break;
                }
            }
        }

        public AsymmetricKey FindKeyByName(string e) {
            for (int i = 0; i < entries.Count; i++) {
                KeyEntry entry = (KeyEntry)entries[i];
                if (entry.Key != null && entry.Key.SS().Equals(e))
                    return entry.Key;
            }
            return null;
        }

        /// <summary>
        /// Each entry contributes only from its first filled slot, in an order that differs from
        /// GetCertificate's. A Pkcs12 container with three bags adds three items, whatever
        /// SelectBySubject picked.
        /// </summary>
        public ObjectList2 GetCertificates() {
            ObjectList2 a = new ObjectList2();
            for (int i = 0; i < entries.Count; i++) {
                KeyEntry entry = (KeyEntry)entries[i];
                if (entry.PrimaryEntry != null)
                    for (int j = 0; j < entry.PrimaryEntry.CertificateBags.Count; j++)
                        a.Add(new CertificateEntry((PrivateKeyInfo)entry.PrimaryEntry.CertificateBags[j]));
                else if (entry.SecondaryEntry != null)
                    for (int j = 0; j < entry.SecondaryEntry.Certificates.Count; j++)
                        a.Add(new CertificateEntry((PrivateKeyInfo)entry.SecondaryEntry.Certificates[j]));
                else if (entry.Certificate != null)
                    a.Add(entry.Certificate);
                else if (entry.Link != null)
                    a.Add(entry.Link.LinkedCertificate);
                else if (entry.TrustEntry != null && entry.TrustEntry.b != null)
                    a.Add(entry.TrustEntry.b);
                else if (entry.LeafEntry != null)
                    for (int j = 0; j < entry.LeafEntry.Certificates.Count; j++)
                        a.Add(new CertificateEntry((PrivateKeyInfo)entry.LeafEntry.Certificates[j]));
                else if (entry.Key != null && DictionaryHelper.I(entry.Key.a, "JWK-CertChain")) {
                    // Reached for a bare key only when DictionaryHelper.I finds the JWK-CertChain
                    // item. Each string is wrapped via GetTaggedBlock with the CERTIFICATE label.
                    string[] strArray = (string[])DictionaryHelper.Y(entry.Key.a, "JWK-CertChain");
                    for (int j = 0; j < strArray.Length; j++)
                        a.Add(new CertificateEntry(KeyFormatter.GetTaggedBlock(strArray[j], "CERTIFICATE")));
                }
            }
            return a;
        }

        public string GetComment() {
            return comment.b();
        }

        /// <summary>
        /// Does nothing unless the current entry has a Pkcs12 container.
        /// </summary>
        public void DecryptKey() {
            if (HasPrimaryKey())
                GetCurrentEntry().PrimaryEntry.EnsureStore();
        }

        /// <summary>
        /// In the first pass, each bare key passing S offers its Z result to every certificate
        /// entry's Store via I. A match moves that certificate and the key into a new
        /// CertificateLink, empties the Certificate slot so it cannot match again, and records the
        /// position. One key may link several entries.
        /// </summary>
        public bool LinkChains() {
            StringList3 linked = new StringList3();
            for (int i = 0; i < entries.Count; i++) {
                if (this.GetEntry(i).Key != null && this.GetEntry(i).Key.S()) {
                    AsymmetricKey wKey = this.GetEntry(i).Key.Z();
                    for (int j = 0; j < entries.Count; j++) {
                        if (this.GetEntry(j).Certificate != null && this.GetEntry(j).Certificate.Store.I(wKey)) {
                            CertificateLink link = new CertificateLink();
                            link.LinkedKey = this.GetEntry(i).Key;
                            link.LinkedCertificate = this.GetEntry(j).Certificate;
                            this.GetEntry(j).Link = link;
                            this.GetEntry(j).Certificate = null;
                            linked.b(j);
                        }
                    }
                }
            }
            // Walks the recorded positions from last to first, raising each by one for every
            // later-recorded larger position. It then takes that entry out and hands it to
            // entries.TC with position 0.
            for (int i = linked.X() - 1; i >= 0; i--) {
                int index = linked.X(i);
                for (int k = i + 1; k < linked.X(); k++)
                    if (linked.X(k) > linked.X(i))
                        index++;
                KeyEntry entry = this.GetEntry(index);
                entries.RemoveAt(index);
                entries.TC(entry, 0);
            }
            return linked.X() > 0;
        }

        private ObjectList2 entries = new ObjectList2();
        private string selectedSubject = "";
        private byte[] rawData = CryptoSettings.a;
        private string encodedText = "";
        private TextBuilder2 comment = new TextBuilder2();
        /// <summary>
        /// -1 means no explicit choice, so GetCurrentEntry uses the first entry.
        /// </summary>
        private int selectedIndex = -1;

        private int version = -1;
    }
}
