/*
 * Wraps one PGP key, held as an optional secret PgpKeyRing and an optional public one, and routes
 * export, signing, verification and encryption to whichever ring is present. InitKeyring builds a
 * KeyStore2, which is filled from files or byte arrays and searched by key id; the matching
 * entry's rings, deferred state and filter are then copied into this object. A secret ring can
 * also be deferred: SetKeyFilter marks it pending, and the first GetSecretKey call tries to derive
 * it from the public ring. Crypto operations attach primary keys first and get the secret key
 * password through PersistKey, which may consult a callback.
 */
using System;
using System.Collections.Generic;

namespace DataProvider {
internal sealed class PgpKeyStore : BaseComponent {

  private PgpKeyRing publicKeyRing;
  private PgpKeyRing secretKeyRing;
  /// <summary>
  /// Set only by InitKeyring; while null, the load methods and LookupKey throw 508 and FindKey
  /// returns null.
  /// </summary>
  private KeyStore2 keyStore;
  /// <summary>
  /// When set, AddKeyById hands over to it and deferred secret key failures are reported to it.
  /// </summary>
  private PgpKeyStoreHost host;
  /// <summary>
  /// When set, PersistKey lets it supply the secret key password.
  /// </summary>
  private PgpKeyStoreCallback callback;
  /// <summary>
  /// Deferred secret key state: 0 nothing pending, 1 load pending, 2 loaded, 4 path rejected, 8
  /// load failed; only 1 triggers a load attempt.
  /// </summary>
  private int secretKeyState;
  private TextBuilder userId = new TextBuilder();
  private TextBuilder keyId = new TextBuilder();
  private TextBuilder description = new TextBuilder();
  /// <summary>
  /// Passed to WriteSignedData and CopyFromSecret when the deferred secret ring is loaded, and
  /// carried over by CopyFrom together with the state.
  /// </summary>
  private TextBuilder keyFilter = new TextBuilder();

  /// <summary>
  /// Leaves both rings and the key store unset, so IsEmpty is true and SelectKeyRing throws 508
  /// until rings are assigned; the TextBuilder fields are still created by their initializers.
  /// </summary>
  public PgpKeyStore() {
    this.publicKeyRing = null;
    this.secretKeyRing = null;
    this.keyStore = null;
    this.host = null;
    this.callback = null;
    this.secretKeyState = 0;
  }

  /// <summary>
  /// Uses the key id "*", which goes to the same lookup as any other id.
  /// </summary>
  public PgpKeyStore(string keyringPath)
    : this(keyringPath, "*") {
  }

  public PgpKeyStore(string keyringPath, string keyId) {
    // Passes null for both the secret keyring and the options.
    this.LoadKeyring(keyringPath, (string) null, (string) null, keyId);
  }

  public PgpKeyStore(byte[] publicData, byte[] secretData, string keyId) {
    // A null array is passed with length 0 rather than having its Length read.
    this.LoadKeyringBytes(publicData, publicData == null ? 0 : publicData.Length, secretData, secretData == null ? 0 : secretData.Length, keyId);
  }

  /// <summary>
  /// InitKeyring must run first, because LoadKeyringFile and LookupKey throw 508 while keyStore is
  /// null. Any earlier key store is replaced. A missing key id raises 114 after loading, by which
  /// point keyId and keyStore have already changed but the rings have not.
  /// </summary>
  public void LoadKeyring(string publicKeyring, string secretKeyring, string options, string keyId) {
    this.keyId.C(keyId);
    this.InitKeyring();
    this.LoadKeyringFile(publicKeyring, secretKeyring, options);
    PgpKeyStore found = this.LookupKey(keyId);
    if (found == null) {
      throw new ArchiveException(114, PgpUtility.GetErrorMessage(114));
    }
    // Takes over the found entry's rings, deferred state and filter; the rings are assigned as
    // shared references.
    this.CopyFrom(found);
  }

  /// <summary>
  /// Same sequence as LoadKeyring, reading from arrays whose lengths are given separately.
  /// </summary>
  public void LoadKeyringBytes(byte[] publicData, int publicLength, byte[] secretData, int secretLength, string keyId) {
    this.keyId.C(keyId);
    this.InitKeyring();
    this.LoadKeyringData(publicData, publicLength, secretData, secretLength);
    PgpKeyStore found = this.LookupKey(keyId);
    if (found == null) {
      throw new ArchiveException(114, PgpUtility.GetErrorMessage(114));
    }
    this.CopyFrom(found);
  }

  public string GetKeyId() {
    string result = this.keyId.E();
    return result;
  }

  /// <summary>
  /// IsEmpty runs first and also triggers any pending secret key load, so the secret ring can be
  /// preferred; an empty key leaves output untouched.
  /// </summary>
  public void ExportKeyTo(TextBuilder output) {
    TextBuilder buffer;
    PgpKeyRing ring;
    if (this.IsEmpty()) {
    } else {
      buffer = new TextBuilder();
      ring = this.SelectKeyRing(true);
      ring.ExportPrimary(buffer, true);
      PgpUtility.TrimBuffer(buffer);
      output.Y(buffer.E(), buffer.x());
    }
  }

  public string GetUserId() {
    string result = this.userId.E();
    return result;
  }

  public void SetUserId(string value) {
    this.userId.C(value);
  }

  /// <summary>
  /// Returns GetAlgorithmName from the secret-preferred ring, or an empty string when neither ring
  /// exists.
  /// </summary>
  public string GetFingerprint() {
    PgpKeyRing ring;
    string result;
    if (this.IsEmpty()) {
      result = "";
    } else {
      ring = this.SelectKeyRing(true);
      result = ring.GetAlgorithmName();
    }
    return result;
  }

  /// <summary>
  /// Returns GetIsDirectory from the secret-preferred ring, or 0 when the key is empty.
  /// </summary>
  public int GetKeyLength() {
    PgpKeyRing ring;
    int result;
    if (this.IsEmpty()) {
      result = 0;
    } else {
      ring = this.SelectKeyRing(true);
      result = ring.GetIsDirectory();
    }
    return result;
  }

  /// <summary>
  /// Goes through GetSecretKey, so asking can load a deferred secret ring.
  /// </summary>
  public bool HasSecretKey() {
    bool result = this.GetSecretKey() != null;
    return result;
  }

  public bool HasPublicKey() {
    bool result = this.publicKeyRing != null;
    return result;
  }

  public int GetKeyAlgorithm() {
    PgpKeyRing ring;
    int result;
    if (this.IsEmpty()) {
      result = 0;
    } else {
      ring = this.SelectKeyRing(true);
      result = ring.GetKeyFlags(false);
    }
    return result;
  }

  /// <summary>
  /// Uses SelectKeyRing(false), so the public ring wins and the secret ring is only a fallback.
  /// </summary>
  public int GetSubkeyCount() {
    PgpKeyRing ring;
    int result;
    if (this.IsEmpty()) {
      result = 0;
    } else {
      ring = this.SelectKeyRing(false);
      result = ring.GetPrimaryUserIdFlags();
    }
    return result;
  }

  /// <summary>
  /// Appends the secret-preferred ring's primary user id; PersistKey passes this to the callback as
  /// key info.
  /// </summary>
  public void ImportKey(TextBuilder output) {
    PgpKeyRing ring;
    if (this.IsEmpty()) {
    } else {
      ring = this.SelectKeyRing(true);
      ring.AppendPrimaryUserId(output);
    }
  }

  /// <summary>
  /// With a host set, this only notifies the host and leaves this key unchanged. Otherwise, once a
  /// key store exists, it switches this object to the entry for keyId, throwing 114 if that entry
  /// is absent. With neither, nothing happens.
  /// </summary>
  public void AddKeyById(string keyId) {
    PgpKeyStore found;
    if (this.host != null) {
      this.host.OnKeyAdded(keyId);
    } else {
      if (this.keyStore != null) {
        this.keyId.C(keyId);
        found = this.LookupKey(keyId);
        if (found == null) {
          throw new ArchiveException(114, PgpUtility.GetErrorMessage(114));
        }
        this.CopyFrom(found);
      }
    }
  }

  /// <summary>
  /// WriteSignature, ReadData and DecryptInto skip IsEmpty, so they throw 508 when no ring exists
  /// and use a deferred secret ring only if an earlier call already loaded it.
  /// </summary>
  public void WriteSignature(TextBuilder output) {
    PgpKeyRing ring = this.SelectKeyRing(true);
    ring.WriteUserIdPacket(output);
  }

  public void ReadData(TextBuilder output) {
    PgpKeyRing ring = this.SelectKeyRing(true);
    ring.WriteUserIdTrust(output);
  }

  public void DecryptInto(TextBuilder output) {
    PgpKeyRing ring = this.SelectKeyRing(true);
    ring.WriteUserIdData(output);
  }

  public string ExportKey() {
    TextBuilder buffer = new TextBuilder();
    this.ExportPublicKeyTo(buffer);
    string result = buffer.E();
    return result;
  }

  /// <summary>
  /// Public ring first; ExportKey returns what this writes as a string.
  /// </summary>
  public void ExportPublicKeyTo(TextBuilder output) {
    PgpKeyRing ring;
    if (this.IsEmpty()) {
    } else {
      ring = this.SelectKeyRing(false);
      ring.AppendSubkeyIds(output);
    }
  }

  public int GetPublicKeyLength() {
    PgpKeyRing ring;
    int result;
    if (this.IsEmpty()) {
      result = 0;
    } else {
      ring = this.SelectKeyRing(false);
      result = ring.GetValidSubkeyValue();
    }
    return result;
  }

  public string ExportPublicKey() {
    TextBuilder buffer = new TextBuilder();
    this.WritePublicKeyTo(buffer);
    string result = buffer.E();
    return result;
  }

  public void WritePublicKeyTo(TextBuilder output) {
    PgpKeyRing ring;
    if (this.IsEmpty()) {
    } else {
      ring = this.SelectKeyRing(false);
      ring.WriteValidSubkey(output);
    }
  }

  /// <summary>
  /// Calls GetSecretKey rather than reading the field, so a pending deferred secret ring is loaded
  /// here; after a failed load only the public ring counts.
  /// </summary>
  public bool IsEmpty() {
    bool result = this.GetSecretKey() == null && this.publicKeyRing == null;
    return result;
  }

  /// <summary>
  /// ResolveKeySpec supplies this key's own id when scope is 99 and "*" otherwise.
  /// </summary>
  public void UnlockSecret(byte algorithm, CodecType4 codec, int scope) {
    this.AttachPrimaryKeys();
    if (!this.HasSecretKey()) {
      throw new ArchiveException(114, "The secret key is not available in the current key.");
    }
    this.GetSecretKey().WriteEncryptedSessionKey(algorithm, codec, this.ResolveKeySpec(scope), scope);
  }

  /// <summary>
  /// A null crypto makes this a silent no-op once primary keys are attached; otherwise the password
  /// from PersistKey goes to BeginSignature.
  /// </summary>
  public void SignMessage(CryptoFacade crypto, byte hashAlgorithm, SignaturePacket signature, int scope, bool detached) {
    this.AttachPrimaryKeys();
    TextBuilder keyUserId;
    if (crypto == null) {
    } else {
      if (!this.HasSecretKey()) {
        throw new ArchiveException(114, "The secret key is not available in the current key.");
      }
      keyUserId = new TextBuilder();
      this.PersistKey(keyUserId);
      this.GetSecretKey().BeginSignature(crypto, hashAlgorithm, keyUserId.E(), signature, this.ResolveKeySpec(scope), scope, detached);
    }
  }

  /// <summary>
  /// Returns false without touching keys when signature or crypto is null. A secret ring alone is
  /// enough, since GetOrCreatePublicKey derives the public ring from it.
  /// </summary>
  public bool VerifySignature(SignaturePacket signature, string data, CryptoFacade crypto) {
    this.AttachPrimaryKeys();
    bool result;
    if (!(signature != null ? crypto != null : false)) {
      result = false;
    } else {
      if (!this.HasPublicKey() && !this.HasSecretKey()) {
        throw new ArchiveException(114, "The public key is not available in the current key.");
      }
      result = this.GetOrCreatePublicKey().VerifySignature(signature, data, crypto);
    }
    return result;
  }

  /// <summary>
  /// Returns null instead of throwing when no key store exists, unlike LookupKey.
  /// </summary>
  internal PgpKeyStore FindKey(string keyId) {
    PgpKeyStore result;
    if (this.keyStore != null) {
      result = this.LookupKey(keyId);
    } else {
      result = null;
    }
    return result;
  }

  /// <summary>
  /// Ignores a null packet; otherwise decrypts with the secret ring using the password resolved by
  /// PersistKey.
  /// </summary>
  internal void CertifyKey(PublicKeyEncryptedSessionKeyPacket packet) {
    this.AttachPrimaryKeys();
    TextBuilder keyUserId;
    if (packet == null) {
    } else {
      if (!this.HasSecretKey()) {
        throw new ArchiveException(114, "The secret key is not available in the current key.");
      }
      keyUserId = new TextBuilder();
      this.PersistKey(keyUserId);
      this.GetSecretKey().DecryptSecretKey(packet, keyUserId.E());
    }
  }

  /// <summary>
  /// Encrypts with the public ring, building it from the secret ring if needed.
  /// </summary>
  internal void EncryptTo(PublicKeyEncryptedSessionKeyPacket packet, int scope) {
    this.AttachPrimaryKeys();
    if (packet == null) {
    } else {
      if (!this.HasPublicKey() && !this.HasSecretKey()) {
        throw new ArchiveException(114, "The public key is not available in the current key.");
      }
      this.GetOrCreatePublicKey().EncryptSecretKey(packet, this.ResolveKeySpec(scope), scope);
    }
  }

  /// <summary>
  /// Resolves the secret key password and writes it to output. With a callback, the user id goes
  /// into a one-element array, alongside the primary user id and the primary export; whatever the
  /// callback leaves in entry[0] becomes both the password and the output. Without a callback, the
  /// user id itself is used. Example: user id "u1" and a callback that sets entry[0] to "pw" give
  /// the password "pw".
  /// </summary>
  internal void PersistKey(TextBuilder output) {
    this.AttachPrimaryKeys();
    string[] entry;
    TextBuilder keyInfo;
    TextBuilder keyData;
    if (this.callback != null) {
      output.C(this.GetUserId());
      string[] values = new string[1];
      values[0] = output.E();
      entry = values;
      keyInfo = new TextBuilder();
      keyData = new TextBuilder();
      this.ImportKey(keyInfo);
      this.ExportKeyTo(keyData);
      this.callback.UpdateKeyEntry(keyInfo.E(), keyData.E(), entry);
      this.GetSecretKey().SetSecretKeyPassword(entry[0]);
      output.C(entry[0]);
    } else {
      this.GetSecretKey().SetSecretKeyPassword(this.GetUserId());
      output.C(this.GetUserId());
    }
  }

  /// <summary>
  /// Builds the public ring from the secret one through CopyTo only once and keeps it, so
  /// HasPublicKey is true afterwards; returns null when neither ring exists.
  /// </summary>
  internal PgpKeyRing GetOrCreatePublicKey() {
    PgpKeyRing result;
    if (this.publicKeyRing == null && this.HasSecretKey()) {
      this.publicKeyRing = new PgpKeyRing();
      this.GetSecretKey().CopyTo(this.publicKeyRing);
    }
    result = this.publicKeyRing;
    return result;
  }

  internal void SetPublicKey(PgpKeyRing ring) {
    this.publicKeyRing = ring;
  }

  /// <summary>
  /// A positive x() marks a deferred secret ring as pending (state 1); otherwise state 0 stops
  /// GetSecretKey from trying to load one.
  /// </summary>
  internal void SetKeyFilter(string filter) {
    this.keyFilter.C(filter);
    if (this.keyFilter.x() > 0) {
      this.secretKeyState = 1;
    } else {
      this.secretKeyState = 0;
    }
  }

  /// <summary>
  /// Every access passes through LoadDeferredSecretKey, which does work only in state 1.
  /// </summary>
  internal PgpKeyRing GetSecretKey() {
    this.LoadDeferredSecretKey();
    PgpKeyRing result = this.secretKeyRing;
    return result;
  }

  internal void SetSecretKey(PgpKeyRing ring) {
    this.secretKeyRing = ring;
  }

  internal void SetHost(PgpKeyStoreHost value) {
    this.host = value;
  }

  internal void SetCallback(PgpKeyStoreCallback value) {
    this.callback = value;
  }

  /// <summary>
  /// Reads both fields directly, so a pending deferred secret ring is neither loaded nor consulted;
  /// the secret ring is checked before the public one.
  /// </summary>
  internal bool ContainsUserId(string value) {
    bool result;
    if (this.secretKeyRing != null ? this.secretKeyRing.HasUserId(value) : false) {
      result = true;
    } else {
      if (this.publicKeyRing != null ? this.publicKeyRing.HasUserId(value) : false) {
        result = true;
      } else {
        result = false;
      }
    }
    return result;
  }

  /// <summary>
  /// Same order and direct field access as ContainsUserId, matched with HasSubkey.
  /// </summary>
  internal bool ContainsKeyIdentity(string value) {
    bool result;
    if (this.secretKeyRing != null ? this.secretKeyRing.HasSubkey(value) : false) {
      result = true;
    } else {
      if (this.publicKeyRing != null ? this.publicKeyRing.HasSubkey(value) : false) {
        result = true;
      } else {
        result = false;
      }
    }
    return result;
  }

  /// <summary>
  /// With preferSecret, the order is secret then public; without it, public then secret. For
  /// example, a key with only a secret ring and preferSecret false still returns the secret ring.
  /// With no ring at all it throws 508.
  /// </summary>
  private PgpKeyRing SelectKeyRing(bool preferSecret) {
    PgpKeyRing result;
    if (preferSecret && this.secretKeyRing != null) {
      result = this.secretKeyRing;
    } else {
      if (this.publicKeyRing != null) {
        result = this.publicKeyRing;
      } else {
        if (this.secretKeyRing != null) {
          result = this.secretKeyRing;
        } else {
          throw new ArchiveException(508, "No PGPKey.");
        }
      }
    }
    return result;
  }

  /// <summary>
  /// Scope 99 selects this key's own id; any other scope, including 0, yields the wildcard "*".
  /// </summary>
  private string ResolveKeySpec(int scope) {
    string result;
    if (scope != 99) {
      result = "*";
    } else {
      result = this.GetKeyId();
    }
    return result;
  }

  private void CopyFrom(PgpKeyStore other) {
    this.SetSecretKey(other.secretKeyRing);
    this.SetPublicKey(other.publicKeyRing);
    this.secretKeyState = other.secretKeyState;
    this.keyFilter.GK(other.keyFilter);
  }

  /// <summary>
  /// Runs at the start of PersistKey and of every crypto operation, for whichever rings are
  /// present.
  /// </summary>
  private void AttachPrimaryKeys() {
    if (this.publicKeyRing != null) {
      this.publicKeyRing.AttachPrimaryKey();
    }
    if (this.secretKeyRing != null) {
      this.secretKeyRing.AttachPrimaryKey();
    }
  }

  /// <summary>
  /// Acts only in state 1. If PgpUtility.IsAbsolutePath accepts the path written by
  /// WriteSignedData, a new secret ring is built (state 2); otherwise the state becomes 4. An
  /// ArchiveException sets state 8 and is reported to the host with code 117 when one is set. No
  /// retry happens until SetKeyFilter sets state 1 again.
  /// </summary>
  private void LoadDeferredSecretKey() {
    if (this.secretKeyState != 1) {
    } else {
      TextBuilder secretPath = new TextBuilder();
      try {
        this.publicKeyRing.WriteSignedData(this.keyFilter.E(), secretPath);
        if (PgpUtility.IsAbsolutePath(secretPath.E())) {
          this.secretKeyRing = new PgpKeyRing();
          this.secretKeyRing.CopyFromSecret(this.publicKeyRing, secretPath.E(), this.keyFilter.E());
          this.secretKeyState = 2;
        } else {
          this.secretKeyState = 4;
        }
      } catch (ArchiveException ex) {
        TextBuilder message;
        if (this.host != null) {
          message = new TextBuilder();
          message.C("Failed to load GPG2 private key \"");
          message.q(secretPath.E());
          message.q("\". Error: ");
          message.q(ArchiveException.A(ex));
          this.host.h(117, message.E());
        }
        this.secretKeyState = 8;
      }
    }
  }

  /// <summary>
  /// Replaces any previous key store; the store gets the current host, which is still null when
  /// reached from a constructor.
  /// </summary>
  internal void InitKeyring() {
    this.keyStore = new KeyStore2();
    this.keyStore.p(this.host);
  }

  /// <summary>
  /// Requires InitKeyring to have run.
  /// </summary>
  internal void LoadKeyringFile(string publicKeyring, string secretKeyring, string options) {
    if (this.keyStore == null) {
      throw new ArchiveException(508, "keyring is null.");
    }
    this.keyStore.r(publicKeyring, secretKeyring, options);
  }

  internal void LoadKeyringData(byte[] publicData, int publicLength, byte[] secretData, int secretLength) {
    if (this.keyStore == null) {
      throw new ArchiveException(508, "keyring is null.");
    }
    this.keyStore.r(publicData, publicLength, secretData, secretLength);
  }

  /// <summary>
  /// Throws 508 without a key store; a null result is turned into error 114 by the callers that
  /// switch keys.
  /// </summary>
  internal PgpKeyStore LookupKey(string keyId) {
    PgpKeyStore result;
    if (this.keyStore == null) {
      throw new ArchiveException(508, "keyring is null.");
    }
    result = this.keyStore.d(keyId);
    return result;
  }

  /// <summary>
  /// Writes into the shared description field, which is reused on each call. The text starts with
  /// "[KeyId: ", then the ExportKeyTo output and "]". Optional "&gt;Secret Key:" and "&gt;Public
  /// Key:" sections list packets, or a "&gt;No ... Key" line appears when a requested ring is
  /// missing. Lines end in CRLF. The ExportKeyTo call also triggers any pending secret key load
  /// first.
  /// </summary>
  public string Describe(bool verbose, bool includePublic, bool includeSecret) {
    this.description.s();
    this.description.q("[KeyId: ");
    this.ExportKeyTo(this.description);
    this.description.q("]\r\n");
    ItemList packets;
    string result;
    if (includeSecret) {
      if (this.secretKeyRing != null) {
        this.description.q(">Secret Key:\r\n");
        packets = new ItemList();
        PgpKeyRing.GetPackets(this.secretKeyRing, false, packets);
        PacketBase.WritePacketList(this.description, packets, verbose);
      } else {
        this.description.q(">No Secret Key\r\n");
      }
    }
    if (includePublic) {
      if (this.publicKeyRing != null ? includePublic : false) {
        this.description.q(">Public Key:\r\n");
        packets = new ItemList();
        PgpKeyRing.GetPackets(this.publicKeyRing, false, packets);
        PacketBase.WritePacketList(this.description, packets, verbose);
      } else {
        this.description.q(">No Public Key\r\n");
      }
    }
    result = this.description.E();
    return result;
  }

  /// <summary>
  /// Verbose dump with both sections.
  /// </summary>
  public override string ToString() {
    string result = this.Describe(true, true, true);
    return result;
  }
}
}
