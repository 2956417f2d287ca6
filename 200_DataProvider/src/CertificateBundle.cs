/*
 * Reads a PKCS#12 archive into parallel lists of certificates and decrypted private keys, then
 * picks a primary certificate and key. LoadPfx walks the outer structure and passes each
 * safe-contents block to ParseSafeContents, decrypting the block first when needed.
 * ParseSafeContents records certificate and key bags together with their key id and friendly-name
 * attributes. Every decryption goes through DecryptWithFallback and then Decrypt, both of which
 * read the password field that LoadPfx sets first. LookupAlias joins the certificate and key sides
 * by key id, and Pkcs12Collection can later change primaryCertificate and primaryKey through the
 * public fields.
 */
namespace DataProvider {
  using System;
  using System.Security.Cryptography;

  // Represents a PKCS12 style certificate container.
  internal sealed class CertificateBundle {
    /// <summary>
    /// Null or empty data returns at once and leaves every field as it was. A bundle that yields no
    /// certificate throws ArchiveException after parsing, even if keys were found.
    /// </summary>
    public void LoadPfx(byte[] data, string pass) {
      if (data == null || data.Length == 0) return;
      // Data for which StringHelper.rB is false is replaced by StringHelper.T(1, data) before
      // parsing, and the replaced value is what ends up in rawBytes.
      if (!StringHelper.rB(data)) data = StringHelper.T(1, data);
      // The password must be stored before any decryption, because Decrypt and DecryptWithFallback
      // read this field instead of taking it as a parameter.
      password = pass;
      Pfx pfx = new Pfx();
      pfx.F(data);
      AuthenticatedSafe safe = new AuthenticatedSafe();
      if (pfx.d.ContentField.k is BerOctetStream) {
        safe.F(((BerOctetStream) pfx.d.ContentField.k).fsj);
      }
      for (int i = 0; i < safe.I(); i++) {
        ContentInfoDecoder content = (ContentInfoDecoder) safe.l(i);
        // Each content item is either a plain octet stream, which is parsed as it stands, or a
        // VersionedSet of encrypted bags, which is first decrypted with its own algorithm
        // identifier and parameters. Items of any other kind are skipped.
        if (content.ContentField.k is BerOctetStream) {
          this.ParseSafeContents(((BerOctetStream) content.ContentField.k).fsj);
        }
        else if (content.ContentField.k is VersionedSet) {
          VersionedSet encrypted = (VersionedSet) content.ContentField.k;
          string algorithm = encrypted.Items.i.S.fsl;
          BerNode parameters = encrypted.Items.i.I;
          byte[] decrypted = this.DecryptWithFallback(encrypted.Items.v.fsj, algorithm, parameters);
          this.ParseSafeContents(decrypted);
        }
      }
      rawBytes = data;
      // The first certificate stored becomes the primary one; FindBySubject in Pkcs12Collection
      // can replace it later.
      primaryCertificate = (this.certificates.Count == 0) ? null : new CertificateHandle((ExtendedCertificateOrCertificate) this.certificates[0]);
      if (primaryCertificate == null) throw new ArchiveException("error");
      // The key comes from the first certificate, in list order, whose key id gives a LookupAlias
      // result for which StringHelper.yC is false. That certificate need not be certificates[0].
      // With no match, primaryKey stays as it was.
      for (int i = 0; i < certificateKeyIds.Count; i++) {
        if (!StringHelper.yC(LookupAlias((string) certificateKeyIds[i]))) {
          primaryKey = new KeyStore();
          CertificateChainValidator2.rA(primaryKey, LookupAlias((string) certificateKeyIds[i]));
          break;
        }
      }
    }
              
    /// <summary>
    /// Falls back to the first decrypted key, whatever certificate it belongs to, when no key
    /// matched a certificate key id. It does nothing when a key is already set or when no key was
    /// decrypted.
    /// </summary>
    public void EnsureFriendlyName() {
      if (primaryKey == null && keyNames.Count > 0) {
        primaryKey = new KeyStore();
        CertificateChainValidator2.rA(primaryKey, (string) keyNames[0]);
      }
    }

    /// <summary>
    /// Prefers the key chosen by LoadPfx or FindBySubject, and otherwise returns the fty of the
    /// primary certificate's handle.
    /// </summary>
    public KeyStore GetKey() {
      if (primaryKey != null) { return primaryKey; }
      else if (primaryCertificate != null) { return primaryCertificate.fty; }
      else { return null; }
    }
    
    /// <summary>
    /// Parses one safe-contents block as a sequence of bags. Certificate bags are kept only when
    /// their type is the PKCS#9 X.509 certificate type, and EncryptedDataInfo bags are decrypted as
    /// private keys. The lists certificates, certificateKeyIds and certificateNames grow together,
    /// as do keyIds, keyFriendlyNames and keyNames, so equal indexes refer to the same bag.
    /// </summary>
    private void ParseSafeContents(byte[] data) {
      DerSequence bags = new DerSequence();
      bags.F(data);
      for (int n = 0; n < bags.I(); n++) {
        SafeBag bag = (SafeBag) bags.l(n);
        if (bag.c.k is CGq) {
          CGq certBag = (CGq) bag.c.k;
          if (certBag.I.fsl.Equals("1.2.840.113549.1.9.22.1")) {
            ExtendedCertificateOrCertificate cert = new ExtendedCertificateOrCertificate();
            cert.F(((ByteString) certBag.N.k).fsj);
            // Attribute 1.2.840.113549.1.9.21 is the PKCS#9 local key id and 1.2.840.113549.1.9.20
            // the friendly name. A missing attribute is stored as an empty string, which keeps the
            // lists aligned.
            certificateKeyIds.Add(GetAttributeValue(bag.d.p, "1.2.840.113549.1.9.21"));
            this.certificateNames.Add(GetAttributeValue(bag.d.p, "1.2.840.113549.1.9.20"));
            this.certificates.Add(cert);
          }
        }
        else if (bag.c.k is EncryptedDataInfo) {
          keyIds.Add(GetAttributeValue(bag.d.p, "1.2.840.113549.1.9.21"));
          this.keyFriendlyNames.Add(GetAttributeValue(bag.d.p, "1.2.840.113549.1.9.20"));
          // keyNames holds the decrypted key as produced by StringHelper.OO with the label PRIVATE
          // KEY and then StringHelper.rG, not a display name; LookupAlias returns these strings. A
          // key that fails to decrypt or parse throws from here and aborts LoadPfx.
          keyNames.Add(StringHelper.rG(StringHelper.OO(this.DecryptPrivateKey((EncryptedDataInfo) bag.c.k), "PRIVATE KEY")));
        }
      }
    }

    /// <summary>
    /// Returns the first value of the requested attribute, or an empty string when the attribute is
    /// absent or its value has an unexpected form. Only the key id and friendly-name identifiers
    /// can produce a result. An attribute that matches the identifier but not the form is passed
    /// over, and the search continues.
    /// </summary>
    private string GetAttributeValue(ItemList attributes, string oid) {
      for (int n = 0; n < attributes.Count; n++) {
        Attribute2 attribute = (Attribute2) attributes[n];
        if (attribute.V.fsl.Equals(oid)) {
          BerNode value = attribute.t.l(0);
          byte[] bytes = value.fsj;
          // A key id is read only when the value's p is 4, and its bytes are turned into a string
          // by StringHelper.ya.
          if (oid.Equals("1.2.840.113549.1.9.21") && value.p == 4) {
            return "" + StringHelper.ya(bytes, 0, bytes.Length);
          }
          else if (oid.Equals("1.2.840.113549.1.9.20") && value.p == 30) {
            string name = StringHelper.sT(bytes, "UTF-16BE");
            while (name.Length > 0 && name[name.Length - 1] == 0) {
              name = StringHelper.yN(name, 0, name.Length - 1);
            }
            return name;
          }
        }
      }
      return "";
    }
    
    /// <summary>
    /// Treats an empty password and a single NUL character as interchangeable. With any other
    /// password, the first attempt's result or exception is returned unchanged. With an empty one,
    /// a throw or a result for which BerWriter.tm is false leads to one retry with the other form,
    /// for example "" and then "\x0". The retry is kept only if BerWriter.tm accepts it; otherwise
    /// the first exception is rethrown or the first result is returned.
    /// </summary>
    private byte[] DecryptWithFallback(byte[] data, string algorithm, BerNode parameters) {
      byte[] result = null;
      Exception failure = null;
      bool emptyPassword = password.Equals("") || password.Equals("\x0");
      try {
        result = Decrypt(data, algorithm, parameters);
      }
      catch (Exception ex) {
        if (!emptyPassword) {
          throw;
        }
        failure = ex;
      }
      if (emptyPassword && (failure != null || !BerWriter.tm(result))) {
        // The password field is swapped for the retry and restored in finally, so the bundle keeps
        // the caller's password even if the retry throws. Exceptions from the retry are discarded.
        string saved = password;
        try {
          password = (password.Equals("")) ? "\x0" : "";
          byte[] retry = Decrypt(data, algorithm, parameters);
          if (BerWriter.tm(retry)) {
            result = retry;
            failure = null;
          }
        }
        catch (Exception) {
        }
        finally {
          password = saved;
        }
      }
      if (failure != null) {
        throw failure;
      }
      return result;
    }
  
    /// <summary>
    /// Decrypts data with the password field under one of two schemes chosen by the algorithm
    /// identifier. PBES2 (1.2.840.113549.1.5.13) takes its key derivation and cipher from the
    /// parameters. The PKCS#12 schemes 1.2.840.113549.1.12.1.1 to .6 derive both key and IV with
    /// SHA1.
    /// </summary>
    private byte[] Decrypt(byte[] data, string algorithm, BerNode parameters) {
      if (algorithm.Equals("1.2.840.113549.1.5.13")) {
        BerWriter reader = new BerWriter(parameters.fsj);
        // Salt, iteration count and hash identifier are read from reader.C(0).C(1) in that order.
        // When kdf.tm() is 2, one more integer is read and dropped before the hash identifier.
        BerWriter kdf = reader.C(0).C(1);
        byte[] salt = kdf.tg();
        int iterations = kdf.tU();
        if (kdf.tm() == 2) {
          kdf.tU();
        }
        string hash = kdf.z().tE();
        BerWriter scheme = reader.C(1);
        string cipher = scheme.tE();
        byte[] iv = scheme.tg();
        // Only HMAC-SHA256 is accepted as the PBES2 hash, and only AES-256-CBC, AES-128-CBC and
        // DES-EDE3-CBC as ciphers. Anything else throws ArchiveException code 271 with the
        // identifier in the message.
        if (hash.Equals("1.2.840.113549.2.9")) {
          hash = "hmacsha256";
        }
        else {
          throw new ArchiveException(271,"Cannot open certificate store: The specified hash algorithm " +
            "is not supported for PBES2, oid=" + hash);
        }
        if (cipher.Equals("2.16.840.1.101.3.4.1.42")) {
          cipher = "AES-256-CBC";
        }
        else if (cipher.Equals("2.16.840.1.101.3.4.1.2")) {
          cipher = "AES-128-CBC";
        }
        else if (cipher.Equals("1.2.840.113549.3.7")) {
          cipher = "DES-EDE3-CBC";
        }
        else {
          throw new ArchiveException(271, "Cannot open certificate store: The specified encryption algorithm " +
            "is not supported for PBES2, oid=" + cipher);
        }
        // CertificateChainValidator2.W receives the password together with the cipher name, salt,
        // hash name, iteration count and IV taken from the parameters.
        return CertificateChainValidator2.W(data, password, cipher, salt, false, hash, iterations, iv);
      }
      else {
        // keyBits stays 0 for an identifier outside the six listed; after key derivation such an
        // identifier reaches the ByteConstants.DefaultKey return below instead of any decryption.
        int keyBits = 0;
        if (algorithm.Equals("1.2.840.113549.1.12.1.1")) {
          keyBits = 128;
        }
        else if (algorithm.Equals("1.2.840.113549.1.12.1.2")) {
          keyBits = 40;
        }
        else if (algorithm.Equals("1.2.840.113549.1.12.1.3")) {
          keyBits = 192;
        }
        else if (algorithm.Equals("1.2.840.113549.1.12.1.4")) {
          keyBits = 128;
        }
        else if (algorithm.Equals("1.2.840.113549.1.12.1.5")) {
          keyBits = 128;
        }
        else if (algorithm.Equals("1.2.840.113549.1.12.1.6")) {
          keyBits = 40;
        }

        byte[] encoded = parameters.r();
        PbeParameters pbe = new PbeParameters();
        pbe.F(encoded);
        Pkcs12KeyDerivation derivation = new Pkcs12KeyDerivation();
        derivation.SetSalt(pbe.D.fsj);
        derivation.SetHashName("SHA1");
        derivation.SetPassword(password);
        try {
          // The key is keyBits / 8 bytes long and the IV is always 8 bytes, both derived with
          // pbe.t.I iterations. For example, 1.2.840.113549.1.12.1.3 gives 192 / 8 = 24 key bytes
          // for tripledes, and .2 gives 5 bytes for rc4.
          byte[] key = derivation.DeriveKey(pbe.t.I, keyBits / 8);
          byte[] iv = derivation.DeriveIv(pbe.t.I, 8);
          CryptoFacade crypto = new CryptoFacade();
          string cipherName = "";
          if (algorithm.Equals("1.2.840.113549.1.12.1.1") || algorithm.Equals("1.2.840.113549.1.12.1.2")) {
            cipherName = "rc4";
          }
          else if (algorithm.Equals("1.2.840.113549.1.12.1.3") || algorithm.Equals("1.2.840.113549.1.12.1.4")) {
            cipherName = "tripledes";
          }
          else if (algorithm.Equals("1.2.840.113549.1.12.1.5") || algorithm.Equals("1.2.840.113549.1.12.1.6")) {
            cipherName = "rc2";
          }
          else {
            return ByteConstants.DefaultKey;
          }
          crypto.InitSymmetric(cipherName, key, iv, true,
            CipherMode.CBC, PaddingMode.PKCS7);
          return crypto.DecryptSymmetricBlocks(data, 0, data.Length, true);
        }
        catch (Exception ex) {
          // An ArchiveException whose U() is 4001 passes through unchanged. Every other failure
          // becomes code 271, with the original exception attached.
          if ((ex is ArchiveException) && ((ArchiveException) ex).U() == 4001) throw (ArchiveException) ex;
          throw new ArchiveException(ex, 271, "Cannot open certificate store: The specified password is not correct.");
        }
      }
    }

    /// <summary>
    /// Returns the keyNames entry at the index of the first key id equal to keyId, or an empty
    /// string when none matches, which relies on keyIds and keyNames staying aligned. A certificate
    /// with no key id attribute matches a key bag that also lacked one, since both are stored as
    /// empty strings.
    /// </summary>
    public string LookupAlias(string keyId) {
      for (int n = 0; n < keyIds.Count; n++) {
        string id = (string) keyIds[n];
        if (id.Equals(keyId)) {
          return (string) keyNames[n];
        }
      }
      return "";
    }
    
    private byte[] DecryptPrivateKey(EncryptedDataInfo info) {
      byte[] decrypted = null;
      if (info != null) {
        string algorithm = info.t.S.fsl;
        BerNode parameters = info.t.I;
        decrypted = this.DecryptWithFallback(info.P.fsj, algorithm, parameters);
      }
      Cfy privateKey = new Cfy();
      try {      
        privateKey.F(decrypted);
      }
      catch (Exception) {
        throw new ArchiveException(500, "Private key could not be parsed.");
      }
      // keyAlgorithm keeps the algorithm of the most recently decrypted key; each call overwrites
      // it.
      keyAlgorithm = privateKey.V.S.fsl;
      // For RSA only the algorithm identifier is copied into the rebuilt structure, whereas the
      // DSA and EC branches copy the whole V, parameters included.
      if (keyAlgorithm.Equals("1.2.840.113549.1.1.1")) {
        byte[] keyBytes = StringHelper.q(privateKey.hio.fsj);
        privateKey = new Cfy();
        privateKey.I.I = 0;
        privateKey.V.S.fsl = keyAlgorithm;
        privateKey.hio.fsj = keyBytes;
        return StringHelper.q(privateKey.r());
      }
      else if (keyAlgorithm.Equals("1.2.840.10040.4.1")) {
        byte[] keyBytes = StringHelper.q(privateKey.hio.fsj);
        Cfy dsaKey = new Cfy();
        dsaKey.I.I = 0;
        dsaKey.V = privateKey.V;
        dsaKey.hio.fsj = keyBytes;
        return StringHelper.q(dsaKey.r());
      }
      else if (keyAlgorithm.Equals("1.2.840.10045.2.1")) {
        byte[] keyBytes = StringHelper.q(privateKey.hio.fsj);
        Cfy ecKey = new Cfy();
        ecKey.I.I = 0;
        ecKey.V = privateKey.V;
        ecKey.hio.fsj = keyBytes;
        return StringHelper.q(ecKey.r());
      }
      else if (keyAlgorithm.Equals("1.3.101.112") || keyAlgorithm.Equals("1.3.101.113")) {
        byte[] keyBytes = StringHelper.q(privateKey.hio.fsj);
        Cfy edKey = new Cfy();
        // This branch sets I.I to 1, where the other branches set 0.
        edKey.I.I = 1;
        edKey.V = privateKey.V;
        edKey.hio.fsj = keyBytes;
        // When the parsed key has no t value, one is computed from the key bytes through
        // EccKeyBlob and written with BerWriter.E using 129. It is stored on the parsed key and
        // then copied to edKey.
        if ((privateKey.t == null) || (privateKey.t.Length == 0)) {
          EccKeyBlob blob = new EccKeyBlob();
          blob.A(privateKey.V.S.fsl);
          BerWriter reader = new BerWriter(keyBytes);
          blob.fkk = reader.tg();
          blob.z();
          BerWriter writer = new BerWriter();
          writer.E(blob.fkj, 129);
          privateKey.t = writer.Ur();
        }
        edKey.t = privateKey.t;
        return StringHelper.q(edKey.r());
      }
      return null;
    }

    /// <summary>
    /// These fields are public so that Pkcs12Collection can select among them. certificates,
    /// certificateKeyIds and certificateNames share indexes, as do keyIds, keyFriendlyNames and
    /// keyNames.
    /// </summary>
    public ItemList certificates = new ItemList();
    public ItemList certificateKeyIds = new ItemList();
    public ItemList certificateNames = new ItemList();
    public ItemList keyNames = new ItemList();
    public ItemList keyIds = new ItemList();
    public ItemList keyFriendlyNames = new ItemList();
    /// <summary>
    /// Holds the data as parsed by the last LoadPfx, after any StringHelper.T conversion.
    /// </summary>
    public byte[] rawBytes = ByteConstants.DefaultKey;
    public CertificateHandle primaryCertificate = null;
    public KeyStore primaryKey = null;
    /// <summary>
    /// Read by Decrypt; DecryptWithFallback swaps it temporarily and restores it.
    /// </summary>
    private string password = "";
    private string keyAlgorithm = "";
  }
}
