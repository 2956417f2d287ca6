/*
 * Keeps a list of StoreEntry items loaded from a certificate store and answers which certificate
 * and key are current. LoadFromBytes hands itself and the builder to CertificateChainValidator2.s,
 * then records the iteration count and raw bytes. FindBySubject either narrows the certificate
 * inside a single entry or sets selectedIndex among several entries. CurrentEntry,
 * ResolveCertificate and ResolveKey read that choice. ReorderKeyLinks pairs standalone keys with
 * matching certificates and moves the paired entries to the front, which changes the default
 * entry.
 */
namespace DataProvider {
  using System;
  using System.Security.Cryptography;
  
  internal sealed class Pkcs12Collection {
    /// <summary>
    /// An out-of-range selectedIndex, including the -1 default, falls back to the first entry. With
    /// three entries, an index of 5 or -1 both yield entries[0]; an empty list yields null.
    /// </summary>
    private StoreEntry CurrentEntry() {
      return (selectedIndex < 0 || selectedIndex >= entries.Count) ? ((entries.Count > 0) ? (StoreEntry) entries[0] : null) : (StoreEntry) entries[selectedIndex];
    }
   
    /// <summary>
    /// There is no bounds check, so callers must pass indexes below entries.Count.
    /// </summary>
    private StoreEntry EntryAt(int index) {
        return (StoreEntry) entries[index];
    }
      
    /// <summary>
    /// Checks the current entry's fields in the order CertBundle, KeyLink, Chain, Attributes, Extra
    /// and returns the first certificate found, falling back to the bare Certificate field.
    /// ResolveKey uses a different order that starts with Key.
    /// </summary>
    public CertificateHandle ResolveCertificate() {
      StoreEntry entry = CurrentEntry();
      if (entry == null) return null;

      if (entry.CertBundle != null) return entry.CertBundle.primaryCertificate;
      if (entry.KeyLink != null) return entry.KeyLink.Certificate;       
      if (entry.Chain != null) return entry.Chain.V;
      if (entry.Attributes != null) return entry.Attributes.P;
      if (entry.Extra != null) return entry.Extra.P;
      return entry.Certificate;
    }

    /// <summary>
    /// selectedIndex is reset to -1 first, so a null, empty or "*" subject, or an empty store,
    /// leaves CurrentEntry on the first entry. With exactly one entry, the match is made inside
    /// that entry's certificate lists and written back into its bundle, chain or bag set, while
    /// selectedIndex stays -1. A single entry holding only Certificate, KeyLink, Key or Attributes
    /// is left untouched.
    /// </summary>
    public void FindBySubject(string subjectName) {
      selectedIndex = - 1;
      this.subject = subjectName;
      if (subjectName == null || subjectName.Length == 0 || subjectName.Equals("*") || entries.Count == 0) return;
      if (entries.Count == 1) {
        if (((StoreEntry) entries[0]).CertBundle != null) {
          CertificateBundle bundle = ((StoreEntry) entries[0]).CertBundle;
          int index = CertificateChainValidator2.wB(bundle.certificates, subjectName);
          if (index >= 0) {
            bundle.primaryCertificate = new CertificateHandle((ExtendedCertificateOrCertificate) bundle.certificates[index]);
            // The key matching the certificate's key id, if any, is loaded into a new key store.
            bundle.primaryKey = null;
            if (!StringHelper.yC(bundle.LookupAlias((string) bundle.certificateKeyIds[index]))) {
              bundle.primaryKey = new KeyStore();
              CertificateChainValidator2.rA(bundle.primaryKey, bundle.LookupAlias((string) bundle.certificateKeyIds[index]));
            }            
          } else {
            throw new ArchiveException(271, "No certificate in the store matches the given subject.");
          }
        }
        if (((StoreEntry) entries[0]).Chain != null) {
          CertificateChain chain = ((StoreEntry) entries[0]).Chain;
          int index = CertificateChainValidator2.wB(chain.F, subjectName);
          if (index >= 0) {
            chain.V = new CertificateHandle((ExtendedCertificateOrCertificate) chain.F[index]);
          } else {
            throw new ArchiveException(271, "No certificate in the store matches the given subject.");
          }
        }
        // For a bag set, a failed match changes nothing and does not throw. A successful match
        // also loads the string at the same index of U into ftw.
        if (((StoreEntry) entries[0]).Extra != null) {
          BagSet bags = ((StoreEntry) entries[0]).Extra;
          int index = CertificateChainValidator2.wB(bags.K, subjectName);
          if (index >= 0) {
            bags.P = new CertificateHandle((ExtendedCertificateOrCertificate) bags.K[index]);
            CertificateChainValidator2.rA(bags.ftw, (string) bags.U[index]);
          }
        }
      }
      else {
        // One subject is collected per non-null field, with null in place of a Key entry or an
        // Attributes entry without a certificate. The match position becomes selectedIndex, which
        // is used as an index into entries, so it lines up only while every entry adds exactly one
        // item to subjects.
        ItemList subjects = new ItemList();
        for (int n = 0; n < entries.Count; n++) {
          StoreEntry entry = (StoreEntry) entries[n];
          if (entry.CertBundle != null) subjects.Add(entry.CertBundle.primaryCertificate.P);
          if (entry.KeyLink != null) subjects.Add(entry.KeyLink.Certificate.P);
          if (entry.Chain != null) subjects.Add(entry.Chain.V.P);
          if (entry.Certificate != null) subjects.Add(entry.Certificate.P);
          if (entry.Key != null) subjects.Add(null);
          if (entry.Attributes != null) subjects.Add(entry.Attributes.P != null ? entry.Attributes.P.P : null);
          if (entry.Extra != null) subjects.Add(entry.Extra.P.P);
        }
        selectedIndex = CertificateChainValidator2.wB(subjects, subjectName);
        if (selectedIndex < 0) throw new ArchiveException(271, "No certificate in the store matches the given subject.");
      }
    }
    
    /// <summary>
    /// Returns -1 until LoadFromBytes has run. After that it returns the value
    /// CertificateChainValidator2.s left in its iterations array, or 0 if it set none.
    /// </summary>
    public int GetIterationCount() {
      return iterationCount;
    }

    public bool HasCertificateEntry() {
        return CurrentEntry() != null && CurrentEntry().CertBundle != null;
    }

    public bool HasKeyLinkEntry() {
        return CurrentEntry() != null && CurrentEntry().KeyLink != null;
    }

    public bool HasSecondaryCertificate() {
      return CurrentEntry() != null && CurrentEntry().Chain != null;
    }

    public bool HasCertificate() {
      return CurrentEntry() != null && CurrentEntry().Certificate != null;
    }
    
    public bool HasKey() {
      return CurrentEntry() != null && CurrentEntry().Key != null;
    }

    public bool HasDescriptor() {
      return CurrentEntry() != null && CurrentEntry().Attributes != null;
    }
    
    public bool HasAuxiliaryEntry() {
      return CurrentEntry() != null && CurrentEntry().Extra != null;
    }

    /// <summary>
    /// These checks go through ResolveKey, so they follow its field order and report on the current
    /// entry's key.
    /// </summary>
    public bool HasRsaKey() {
      return ResolveKey() != null && ResolveKey().IsRsa();
    }

    public bool HasDsaKey() {
      return ResolveKey() != null && ResolveKey().IsDsa();
    }
    
    public bool HasEcdsaKey() {
      return ResolveKey() != null && ResolveKey().IsEcdsa();
    }
    
    public bool HasEcdhKey() {
      return ResolveKey() != null && ResolveKey().HasKeyData();
    }
    
    /// <summary>
    /// Throws code 288 unless the resolved key is RSA, before asking it for its private parameters;
    /// ExportDsaParameters does the same for DSA.
    /// </summary>
    public RSAParameters ExportRsaParameters() {
      if (!HasRsaKey()) {
        throw new ArchiveException(288, "Cannot export RSA key.");
      }
      return ResolveKey().ExportRsaPrivate();
    }

    public DSAParameters ExportDsaParameters() {
      if (!HasDsaKey()) {
        throw new ArchiveException(288, "Cannot export DSA key.");
      }
      return ResolveKey().ExportDsaPrivate();
    }

    /// <summary>
    /// Picks the key of the current entry, where a standalone Key wins over any certificate. For a
    /// CertBundle it defers to CertificateBundle.GetKey, which may return the certificate handle's
    /// fty when no private key was matched.
    /// </summary>
    public KeyStore ResolveKey() {
      if (HasKey()) { return CurrentEntry().Key; }
      else if (HasCertificateEntry()) { return CurrentEntry().CertBundle.GetKey(); }
      else if (HasKeyLinkEntry()) { return CurrentEntry().KeyLink.Key; }
      else if (HasSecondaryCertificate()) { return CurrentEntry().Chain.V.fty; }
      else if (HasCertificate()) { return CurrentEntry().Certificate.fty; }
      else if (HasDescriptor()) { return CurrentEntry().Attributes.fuc; }
      else if (HasAuxiliaryEntry()) { return CurrentEntry().Extra.ftw; }
      else { return null; } 
    }

    /// <summary>
    /// Clears the entries and the selection, leaving an empty list for the next load.
    /// </summary>
    public void ResetStore() {
      entries.Clear();
      this.subject = "";
      rawData = ByteConstants.DefaultKey;
      this.text = "";
      builder.s();
      selectedIndex = - 1;
    }

    /// <summary>
    /// Text input goes through StringHelper.wC and is loaded with isText true and an empty
    /// password.
    /// </summary>
    public void LoadFromText(string value) {
      LoadFromBytes(StringHelper.wC(value), true, "");
    }
    
    /// <summary>
    /// The one-element arrays act as out parameters that CertificateChainValidator2.s fills. When
    /// it reports encoded input, the bytes are kept as text via StringHelper.rO and rawData comes
    /// from CertificateChainValidator2.ed of that text; otherwise rawData is the input itself.
    /// </summary>
    public void LoadFromBytes(byte[] data, bool isText, string pass) {
      int[] iterations;
      bool[] encoded;
      encoded = new bool[1];
      iterations = new int[1];
      CertificateChainValidator2.s(this, data, isText, pass, builder, encoded, iterations);
      iterationCount = iterations[0];
      if (encoded[0]) {
        this.text = StringHelper.rO(data);
        rawData = CertificateChainValidator2.ed(this.text);
      } else {
        rawData = data;
      }
    }
    
    public void AddEntry(StoreEntry entry) {
      entries.Add(entry);
    }
    
    /// <summary>
    /// Wraps a standalone key in its own entry at the end of the list, where ReorderKeyLinks can
    /// later pair it with a certificate.
    /// </summary>
    public void AddKey(KeyStore key) {
      StoreEntry entry = new StoreEntry();
      entry.Key = key;
      entries.Add(entry);
    }

    /// <summary>
    /// Removes only the first key entry with that name; later entries with the same name remain,
    /// and a missing name does nothing.
    /// </summary>
    public void RemoveKeyNamed(string name) {
      for (int n = 0; n < entries.Count; n++) {
        StoreEntry entry = (StoreEntry) entries[n];
        if (entry.Key != null && entry.Key.GetKeyName().Equals(name)) {
          entries.RemoveAt(n);
          break;
        }
      }
    }

    /// <summary>
    /// Uses the same first-match rule as RemoveKeyNamed and returns null when no key entry has the
    /// name.
    /// </summary>
    public KeyStore FindKeyByName(string name) {
      for (int n = 0; n < entries.Count; n++) {
        StoreEntry entry = (StoreEntry) entries[n];
        if (entry.Key != null && entry.Key.GetKeyName().Equals(name)) {
          return entry.Key;
        }
      }
      return null;
    }

    /// <summary>
    /// Collects certificates from every entry but takes only the first populated field of each, in
    /// an order that puts Certificate before KeyLink, unlike ResolveCertificate. Bundles, chains
    /// and bag sets yield new handles on every call, while Certificate, KeyLink and Attributes
    /// entries contribute their existing handle objects.
    /// </summary>
    public ItemList GetCertificates() {
      ItemList result = new ItemList();
      for (int n = 0; n < entries.Count; n++) {
        StoreEntry entry = (StoreEntry) entries[n];
        if (entry.CertBundle != null) {
          for (int m = 0; m < entry.CertBundle.certificates.Count; m++) {
            result.Add(new CertificateHandle((ExtendedCertificateOrCertificate) entry.CertBundle.certificates[m]));
          }
        } else if (entry.Chain != null) {
          for (int m = 0; m < entry.Chain.F.Count; m++) {
            result.Add(new CertificateHandle((ExtendedCertificateOrCertificate) entry.Chain.F[m]));
          }
        } else if (entry.Certificate != null) {
          result.Add(entry.Certificate);
        } else if (entry.KeyLink != null) {
          result.Add(entry.KeyLink.Certificate);
        } else if (entry.Attributes != null && entry.Attributes.P != null) {
          result.Add(entry.Attributes.P);
        } else if (entry.Extra != null) {
          for (int m = 0; m < entry.Extra.K.Count; m++) {
            result.Add(new CertificateHandle((ExtendedCertificateOrCertificate) entry.Extra.K[m]));
          }
        }
      }
      return result;
    }

    public string GetDisplayName() {
      return builder.E();
    }

    /// <summary>
    /// Affects only a current CertBundle entry; see CertificateBundle.EnsureFriendlyName.
    /// </summary>
    public void SetDefaultAlias() {
      if (HasCertificateEntry()) {
        CurrentEntry().CertBundle.EnsureFriendlyName();
      }
    }

    /// <summary>
    /// Pairs each key entry that has key data with every Certificate entry whose handle's fty
    /// equals a copy of that key. A matched certificate entry becomes a KeyLink entry and its
    /// Certificate is cleared, so each certificate is linked at most once. The key entry itself
    /// stays in the list. Returns true when at least one pair was made.
    /// </summary>
    public bool ReorderKeyLinks() {
      StringList moved = new StringList();

      int keyIndex;
      for (keyIndex = 0; keyIndex < entries.Count; keyIndex++) {
        if (EntryAt(keyIndex).Key != null && EntryAt(keyIndex).Key.HasKeyData()) {
          KeyStore key = EntryAt(keyIndex).Key.CopyKey();
          for (int certIndex = 0; certIndex < entries.Count; certIndex++) {
            if (EntryAt(certIndex).Certificate != null && EntryAt(certIndex).Certificate.fty.KeyEquals(key)) {
              KeyLink link = new KeyLink();
              link.Key = EntryAt(keyIndex).Key;
              link.Certificate = EntryAt(certIndex).Certificate;
              EntryAt(certIndex).KeyLink = link;
              EntryAt(certIndex).Certificate = null;
              moved.AddInt(certIndex);
            }
          }
        }
      }
 
      // Moves the linked entries to the front, taking the last recorded first, so they end up in
      // recorded order. Each earlier move removed one entry and inserted one at position 0. A
      // removal below the current index cancels out the insertion, while a removal above it leaves
      // only the insertion, so the index grows by one for every later-recorded index that is
      // larger. Example: [K, C1, C2] with moved [1, 2] becomes [C2, K, C1]; then index 1 + 1 = 2
      // picks C1, ending as [C1, C2, K].
      keyIndex = moved.Count() - 1;
      while (keyIndex >= 0) {
        int index = moved.GetInt(keyIndex);
        for (int k = keyIndex + 1; k < moved.Count(); k++)
          if (moved.GetInt(k) > moved.GetInt(keyIndex))
            index++;
        StoreEntry entry = EntryAt(index);
        entries.RemoveAt(index);
        entries.InsertItem(entry, 0);
        keyIndex--;
      }
      return moved.Count() > 0;
    }
    
    /// <summary>
    /// The order of entries decides which entry CurrentEntry falls back to and what selectedIndex
    /// refers to.
    /// </summary>
    private ItemList entries = new ItemList();
    private string subject = "";
    private byte[] rawData = ByteConstants.DefaultKey;
    private string text = "";
    private TextBuilder builder = new TextBuilder();
    /// <summary>
    /// -1 means no selection, which CurrentEntry treats as the first entry.
    /// </summary>
    private int selectedIndex = - 1;
    /// <summary>
    /// Stays -1 until LoadFromBytes copies in the count.
    /// </summary>
    private int iterationCount = - 1;    
  }
}
