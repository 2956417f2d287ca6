/*
 * Wraps one X.509 certificate loaded from a store chosen by a numeric store type, and exposes its
 * fields, extensions, keys, chain and fingerprints. Each full constructor applies line-based
 * config text first and then calls Load, which records the store arguments, calls CreateStore to
 * pick an IDataStore back end, and opens the certificate info by thumbprint or by subject. Most
 * getters read the cached info or delegate to store, and they return empty, zero or null values
 * when either is missing. Extension edits go to a lazily fetched extension list and are allowed
 * only while canEdit is true. Store setters work only before the loaded flag is set.
 */
using System;
using QueryEngine;

namespace QueryEngine
{
	internal sealed class Certificate : CertificateBase, IConfigurable, IDisposable {
		/// <summary>
		/// Returns the four property names of the store arguments, in the same order Load receives
		/// them after the type.
		/// </summary>
		string[] IConfigurable.GetStoreChain() { string[] result = new string[]{"StoreType", "Store", "StorePassword", "Subject"}; return result; }
		bool IConfigurable.SupportsConfig() { bool result = true; return result; }
		/// <summary>
		/// Clears and disposes the back-end store, then drops it, so later calls take the store ==
		/// null branches. Clone shares the same store object, so disposing either copy affects
		/// both.
		/// </summary>
		public void Dispose() { if (store != null) { store.Clear(); store.Dispose(); store = null; } }
		/// <summary>
		/// Single-bit masks from the high bit down. Index n here pairs with index n of
		/// KeyUsageNames, so 128 goes with "Digital Signatures" and 1 with "Encryption Only".
		/// </summary>
		protected internal static int[] KeyUsageBits = new int[]{128, 64, 32, 16, 8, 4, 2, 1};
		private byte[] encoded = ByteHelpers.Empty;
		/// <summary>
		/// Starts as the ASCII bytes of "MY" and is replaced by a copy of the name bytes on every
		/// Load or SetStoreNameBytes.
		/// </summary>
		private byte[] storeName = ByteStringHelper.ToAsciiBytes("MY");
		private string password = "";
		private string alias = "";
		private string storePassword = "";
		private string subject = "";
		/// <summary>
		/// -1 means not yet computed. GetKeyAlgorithmCode fills it once and returns the cached
		/// value from then on.
		/// </summary>
		private int keyAlgorithm = -1;
		private int storeType = 0;
		protected internal static string[] KeyUsageNames = new string[]{"Digital Signatures", "Key Authentication", "Key Encryption", "Data Encryption", "Key Agreement", "Certificate Signing", "Key Signing", "Encryption Only"};
		/// <summary>
		/// Holds the opened certificate. A null value makes most getters return an empty string or
		/// empty bytes.
		/// </summary>
		private CertificateInfo info = null;
		private ExtensionList extensions = null;
		private IDataStore store = null;
		private CertificateStore exportStore = null;
		private bool canEdit = false;
		/// <summary>
		/// Set only by Load and SetSubjectAndLoad. Once it is true, every store setter throws error
		/// 290.
		/// </summary>
		private bool loaded = false;

		private int dnFormat = 0;
		/// <summary>
		/// Same test that UsesInternalApi adds at call time. A type-99 probe or the
		/// UseInternalSecurityAPI config line can turn it on.
		/// </summary>
		private bool useInternalApi = !SessionBase.UsePlatformSecurityApi;
		private bool persistPfxKey = true;
		private bool loadAnyPfxKey = false;
		private string thumbprint = "";
		private string config = "";
		private bool initMyCertStore = true;
		/// <summary>
		/// The only constructor path that builds an empty, editable CertificateInfo. The loading
		/// constructor calls it first and then clears canEdit.
		/// </summary>
		public Certificate() { canEdit = true; info = new CertificateInfo(); }
		public Certificate(CertificateInfo certInfo) { info = certInfo; canEdit = false; }
		public Certificate(int type, byte[] name, string pwd, string subj, byte[] data) : this(type, name, pwd, subj, data, "") { }
		/// <summary>
		/// Type 99 asks for a probe: the name bytes are loaded with the password, and the type is
		/// replaced by the probed position. A primary certificate with a private or secret key also
		/// forces the internal API. A failed probe is ignored and type stays 99. SetConfig must run
		/// before Load, because Load and CreateStore read thumbprint, persistPfxKey, loadAnyPfxKey
		/// and initMyCertStore. Config can also override useInternalApi after the probe has set it.
		/// </summary>
		public Certificate(int type, byte[] name, string pwd, string subj, byte[] data, string configText) : this() { canEdit = false; CertificateStore probe;
			if (type == 99) {
				try {
					probe = new CertificateStore(); probe.LoadFromBytesWithPassword(name, pwd); type = probe.GetPosition();
					if (probe.HasPrimaryCertificate() && (probe.GetKeyMaterial().IsPrivate() || probe.GetKeyMaterial().IsSecret())) { useInternalApi = true; }
				} catch (Exception) { }}
			SetConfig(configText, false);
			Load(type, name, pwd, subj, data); }
		public Certificate(int type, byte[] name, string pwd, string subj) : this(type, name, pwd, subj, ByteHelpers.Empty) { }
		public Certificate(int type, string name, string pwd, string subj) : this(type, ByteStringHelper.ToUtf8Bytes(name), pwd, subj, ByteHelpers.Empty) { }
		public Certificate(int type, string name, string pwd, string subj, string configText) : this(type, ByteStringHelper.ToUtf8Bytes(name), pwd, subj, ByteHelpers.Empty, configText) { }
		/// <summary>
		/// Passes the bytes as the store name with store type 9 and subject "*".
		/// </summary>
		public Certificate(byte[] data) : this(9, data, "", "*", ByteHelpers.Empty) { }
		/// <summary>
		/// Passes the UTF-8 text as the store name with store type 8 and subject "*".
		/// </summary>
		public Certificate(string text) : this(8, ByteStringHelper.ToUtf8Bytes(text), "", "*", ByteHelpers.Empty) { }
		/// <summary>
		/// Each line is a name/value setting parsed by AttributeSource. A trailing "\r" is stripped
		/// first, so text with CRLF line endings works. A name outside the six handled here throws
		/// error 202 and leaves any later lines unapplied. Empty config text returns before
		/// anything is parsed and keeps the defaults.
		/// </summary>
		private void SetConfig(string configText, bool reload) { config = configText; if (ByteStringHelper.IsEmpty(configText)) { return; }
			string[] lines = ByteStringHelper.Split(configText, "\n", true, false); for (int n = 0; n < lines.Length; n++) { string line = lines[n];
				if (line.EndsWith("\r", StringComparison.Ordinal)) { line = ByteStringHelper.Substring(line, 0, line.Length - 1); }
				AttributeSource setting = new AttributeSource(line);
				if (setting.IsName("PersistPFXKey")) { persistPfxKey = setting.GetBool(); } else if (setting.IsName("UseInternalSecurityAPI")) { useInternalApi = setting.GetBool(); } else if (setting.IsName("DNFormat")) { dnFormat = setting.GetInt(); } else if (setting.IsName("InitMyCertStore")) { initMyCertStore = setting.GetBool(); } else if (setting.IsName("Thumbprint")) { thumbprint = setting.GetValue(); } else if (setting.IsName("LoadAnyPFXKey")) { loadAnyPfxKey = setting.GetBool(); } else { throw new CertificateException(202, "Unknown config property name \"" + setting.GetName() + "\"."); }}
			// Only with reload true does it re-run Load with the stored arguments, so that new
			// settings reach the back end.
			if (reload) { Load(storeType, storeName, storePassword, subject, encoded); }}
		/// <summary>
		/// Byte arrays are copied, so later changes to the caller's arrays do not reach the stored
		/// fields. A non-empty Thumbprint setting wins over the subject. Off Windows, types 0 and 1
		/// must yield a key algorithm or error 272 is thrown. For any other type with
		/// InitMyCertStore on, a separate CertificateStore is loaded from the same name and
		/// password and filtered by subject. ExportCertificate and BuildChain use that store later.
		/// If any step throws, loaded stays false.
		/// </summary>
		private void Load(int type, byte[] name, string pwd, string subj, byte[] data) { storeType = type; storeName = ByteStringHelper.Copy(name); storePassword = pwd; subject = subj; encoded = ByteStringHelper.Copy(data); password = pwd; CreateStore(); if (thumbprint != null && thumbprint.Length > 0) { info = store.Open(thumbprint); } else { info = store.OpenWithBytes(subj, data); } if (!SessionBase.IsWindowsPlatform() && (type == 0 || type == 1) && ByteStringHelper.IsEmpty(info.GetKeyAlgorithm())) { throw new CertificateException(272, "Cannot find specified certificate."); } if (initMyCertStore && type != 0 && type != 1) { exportStore = new CertificateStore(); exportStore.LoadFromBytesWithPassword(name, pwd); exportStore.SelectBySubject(subj); if (loadAnyPfxKey) { exportStore.RemoveKeyContainer(); }}
			alias = subj; loaded = true; }
		/// <summary>
		/// The checks run in order. Types 11 and 12 always get a Pkcs7Store. Otherwise Windows with
		/// the platform API gets a MachineStore. Otherwise types 0 and 1 get an ExportableStore, 6
		/// and above get a CertificateStoreBase, and 2 and 3 get a FileStore. Any other value, such
		/// as 4, 5 or a negative, throws error 271. The chosen store is then bound to the current
		/// type, name and password.
		/// </summary>
		private void CreateStore() { if (storeType == 11 || storeType == 12) { store = new Pkcs7Store(); } else if (!UsesInternalApi() && SessionBase.IsWindowsPlatform()) { store = new MachineStore(); ((MachineStore)store).SetPersistKey(persistPfxKey); if (SessionBase.UseFipsCompliantApi) { if (storeType == 3 || storeType == 2) { FileStore fileStore = new FileStore(loadAnyPfxKey); fileStore.Store(storeType, storeName, storePassword); }}
			} else if (storeType == 0 || storeType == 1) { store = new ExportableStore(); } else if (storeType >= 6) { store = new CertificateStoreBase(); } else if (storeType == 3 || storeType == 2) { store = new FileStore(loadAnyPfxKey); } else { throw new CertificateException(271, "Store type not supported."); }
			store.Store(storeType, storeName, storePassword); }
		public void SelectCertificate(string subj, string data) { info = store.OpenWithText(subj, data); }
		public IDataStore GetStore() { IDataStore result = store; return result; }
		/// <summary>
		/// Returns a new empty table when no store exists, so callers never get null.
		/// </summary>
		public System.Collections.Hashtable GetAttributes() { System.Collections.Hashtable result = (store == null ? new System.Collections.Hashtable() : store.GetTable()); return result; }
		public bool CanEdit() { bool result = canEdit; return result; }
		public void SetCanEdit(bool value) { canEdit = value; }
		public byte[] GetStoreNameBytes() { byte[] result = storeName; return result; }
		/// <summary>
		/// Returns the storePassword field, the value that Load and SetStoreName assign.
		/// </summary>
		public string GetStoreName() { string result = storePassword; return result; }
		public int GetStoreType() { int result = storeType; return result; }
		public void SetStoreType(int value) { if (loaded) { throw new CertificateException(290, "This field cannot be set if a certificate is already loaded."); }
			storeType = value; }
		public void SetStoreNameBytes(byte[] value) { if (loaded) { throw new CertificateException(290, "This field cannot be set if a certificate is already loaded."); }
			storeName = ByteStringHelper.Copy(value); }
		public void SetStoreName(string value) { if (loaded) { throw new CertificateException(290, "This field cannot be set if a certificate is already loaded."); }
			// Builds the store at once with whatever type and name bytes are set. Call
			// SetStoreType and SetStoreNameBytes before this method.
			storePassword = value; password = value; CreateStore(); }
		/// <summary>
		/// Opens the subject against the current encoded bytes and marks the certificate loaded. It
		/// does not update alias.
		/// </summary>
		public void SetSubjectAndLoad(string subj) { if (loaded) { throw new CertificateException(290, "This field cannot be set if a certificate is already loaded."); }
			subject = subj; if (store == null) { CreateStore(); }
			info = store.OpenWithBytes(subj, encoded); loaded = true; }
		/// <summary>
		/// Built once and cached. A MachineStore is tried first, then an ExportableStore: each
		/// reads its raw bytes with storePassword, reloads them and selects the subject. A failure
		/// in either attempt is swallowed. Other back ends, or two failed attempts, end in error
		/// 288.
		/// </summary>
		public CertificateStore ExportCertificate() { if (exportStore == null) { exportStore = new CertificateStore(); if (store is MachineStore) { MachineStore machineStore = (MachineStore)store; try { byte[] data = machineStore.ReadBytes(storePassword); exportStore.LoadFromBytesWithPassword(data, storePassword); exportStore.SelectBySubject(subject); return exportStore; } catch (Exception) { } }
				if (store is ExportableStore) { ExportableStore exportable = (ExportableStore)store; try { byte[] data = exportable.ReadBytes(storePassword); exportStore.LoadFromBytesWithPassword(data, storePassword); exportStore.SelectBySubject(subject); return exportStore; } catch (Exception) { } }
				throw new CertificateException(288, "Cannot export certificate."); }
			return exportStore; }
		public Certificate[] BuildChain(string pemText) {
			// A MachineStore, or no export store from Load or ExportCertificate, falls back to the
			// back end's own chain listing.
			if (store is MachineStore) { return GetStoreChain(); } if (exportStore == null) { return GetStoreChain(); }
			try { string pem = ""; ExtensionList chain = new ExtensionList();
				// Every certificate in the export store is re-encoded as a PEM CERTIFICATE block
				// and appended to one string. Any extra PEM text is appended after it, so
				// ChainValidator sees all candidates together.
				ExtensionList certs = exportStore.GetCertificates(); for (int n = 0; n < certs.Count; n++) { pem += ByteStringHelper.DecodeText(ByteStringHelper.ToPem((((CertificateData)(certs[n])).Data.Info.GetEncoded()), "CERTIFICATE")); }
				if (!ByteStringHelper.IsEmpty(pemText)) {
					CertificateStore extra = new CertificateStore(); extra.LoadFromText(pemText); ExtensionList extraCerts = extra.GetCertificates();
					for (int n = 0; n < extraCerts.Count; n++) { pem += ByteStringHelper.DecodeText(ByteStringHelper.ToPem((((CertificateData)(extraCerts[n])).Data.Info.GetEncoded()), "CERTIFICATE")); }
				}
				// ChainValidator fills chain starting from this certificate, and the list is
				// copied into a Certificate array. Any failure here is rethrown as error 274 with
				// the inner message.
				ChainValidator.BuildCertificateChain(this, pem, chain); return (Certificate[])(chain.ToArray(typeof(Certificate)));
			} catch (Exception ex) {
				throw new CertificateException(274, "Unable to retrieve certificate chain: " + CertificateException.GetMessage(ex));
			}
		}
		public Certificate[] GetStoreChain() { if (store == null) { return null; }
			try { return store.ListItems(info.GetId());
			} catch (Exception ex) {
				throw new CertificateException(274, "Unable to retrieve certificate chain: " + CertificateException.GetMessage(ex));
			}
		}
		/// <summary>
		/// Chooses the full export bytes or the cached raw data from the shared
		/// ChainValidator.Counter value.
		/// </summary>
		public byte[] GetPrivateKeyData() { if (ChainValidator.Counter == 1) { return GetCertificateData(); }
			return GetRawData(); }
		/// <summary>
		/// The result is computed once and cached in encoded. For types 13 and 10 the DER from info
		/// is kept as-is, and for other types it is wrapped as PEM CERTIFICATE. An empty encoding
		/// leaves the cache empty, so the next call tries again.
		/// </summary>
		public byte[] GetRawData() { if (encoded == null || encoded.Length == 0) { byte[] keyInfo = GetEncodedKeyInfo(); if (storeType == 13 || storeType == 10) { encoded = keyInfo;
				} else if (keyInfo.Length > 0) { encoded = ByteStringHelper.ToPem(keyInfo, "CERTIFICATE"); }}
			return encoded; }
		public byte[] GetCertificateData() { return GetExportBytes(true); }
		/// <summary>
		/// An exportable certificate, or one with an empty subject name, yields key XML. With
		/// includePrivate it is the private form, which is empty without a private key, and it
		/// falls back to the public form. Otherwise the DER is base64-encoded in 72-character lines
		/// inside X509Data/X509Certificate elements. The XML is returned as ASCII bytes.
		/// </summary>
		public byte[] GetExportBytes(bool includePrivate) { if (info == null) { return ByteHelpers.Empty; }
			byte[] raw = GetEncodedKeyInfo(); string xml = ""; if (info.IsExportable() || GetSubjectName() == "") { if (includePrivate) { xml = GetSubjectDn(); } if (ByteStringHelper.IsEmpty(xml)) { xml = GetIssuerDn(); }
			} else { xml = "<X509Data><X509Certificate>"; xml += ByteStringHelper.GetString(ByteStringHelper.Base64Encode(raw, 0, raw.Length, true, 72)); xml += "</X509Certificate></X509Data>"; }
			return ByteStringHelper.ToAsciiBytes(xml); }
		public byte[] GetEncodedKeyInfo() { if (info == null) { return ByteHelpers.Empty; }
			return info.GetEncoded(); }
		/// <summary>
		/// Reads the subject key identifier extension, OID 2.5.29.14. A value longer than one byte
		/// is decoded and its inner bytes returned. A one-byte value throws. An absent extension
		/// returns the empty array.
		/// </summary>
		public byte[] GetRawCertificate() { byte[] value = GetExtensionValue("2.5.29.14");
			if (value != null && value.Length > 0) { if (value.Length > 1) { KeyIdentifierEncoder decoder = new KeyIdentifierEncoder(); decoder.Decode(value); return decoder.Value; }
				throw new CertificateException("Unrecognized subject key identifier"); }
			return value; }
		public string GetSubjectKeyIdentifier() { byte[] value = GetExtensionValue("2.5.29.17"); if (value != null && value.Length > 0) { return ChainValidator.FormatAlternativeNames(value); }
			return ""; }
		public void SetAlternativeNames(string text) { GeneralNames names = ChainValidator.ParseAlternativeNames(text); SetExtension("2.5.29.17", names.GetEncoded()); }
		/// <summary>
		/// Loads the extension list on first use, then returns the first entry whose OID matches
		/// exactly. When nothing matches, or there is no info, the result is an empty array, not
		/// null.
		/// </summary>
		public byte[] GetExtensionValue(string oid) { byte[] value = ByteHelpers.Empty; if (extensions == null) { GetExtensions(); }
			if (extensions != null) { for (int n = 0; n < extensions.Count; n++) { ExtensionEntry entry = ((ExtensionEntry)(extensions[n]));
					if (oid.Equals(entry.GetOid())) { value = entry.GetValue(); break; }}
			}
			return value; }
		/// <summary>
		/// Requires an editable certificate. The first entry with the same OID gets the new value.
		/// Otherwise an entry is appended. If no extension list can be obtained because info is
		/// null, nothing is stored.
		/// </summary>
		public void SetExtension(string oid, byte[] value) { if (!canEdit) { throw new CertificateException(202, "This property may not be set when a certificate is loaded."); }
			if (extensions == null) { GetExtensions(); }
			if (extensions != null) { for (int n = 0; n < extensions.Count; n++) { ExtensionEntry entry = ((ExtensionEntry)(extensions[n]));
					if (oid.Equals(entry.GetOid())) { entry.SetValue(value); return; }}
				extensions.Add(new ExtensionEntry(oid, ByteStringHelper.Copy(value), false)); }}
		/// <summary>
		/// Fetched from info once and then reused, so edits made through SetExtension stay in this
		/// list.
		/// </summary>
		public ExtensionList GetExtensions() { if (extensions == null && info != null) { extensions = info.GetExtensions(); }
			return extensions; }
		public ExtensionList GetAuthorityInfoAccess() {
			ExtensionList points = new ExtensionList(); byte[] value = GetExtensionValue("2.5.29.31"); if (value.Length == 0) { return points; } Asn1Reader reader = new Asn1Reader(value); reader.Parse(); for (int n = 0; n < reader.GetCount(); n++) { Asn1Reader point = reader.GetChild(n);
				for (int k = 0; k < point.GetCount(); k++) { Asn1Reader field = point.GetChild(k);
					if (field.GetTag() == 160) { Asn1Reader name = field.GetChild(0);
						if (name.GetTag() == 160) { Asn1Reader fullName = name; for (int c = 0; c < fullName.GetCount(); c++) { points.Add(ByteStringHelper.GetString((fullName.GetChild(c)).GetContent(0))); }
						}
					}
				}
			}
			return points;
		}
		public ExtensionList GetAlternativeNames() { var list = new ExtensionList();
			// OID 1.3.6.1.5.5.7.1.1 is the authority information access extension. Each access
			// description adds two list items: the method OID string, then the decoded AccessInfo.
			// Index 2k holds the method and 2k+1 its location.
			var value = GetExtensionValue("1.3.6.1.5.5.7.1.1");
			if (value != null && value.Length > 0) { var reader = new Asn1Reader(value); reader.Parse();
				for (int n = 0; n < reader.GetCount(); n += 1)
				{ var entry = reader.GetChild(n);
					var method = entry.GetChild(0).GetOidString();
					var location = new AccessInfo(); location.Decode(entry.GetChild(1).Raw); list.Add(method); list.Add(location); }
			}
			return list;
		}
		public string GetCrlDistributionPoints() { byte[] value = GetExtensionValue("2.5.29.37"); return ChainValidator.FormatExtendedKeyUsage(value); }
		public void SetExtendedKeyUsage(string text) { if (!canEdit) { throw new CertificateException(202, "This property may not be set when a certificate is loaded."); }
			SetExtension("2.5.29.37", ChainValidator.ParseExtendedKeyUsage(text)); }
		public string GetIssuerName() { if (info == null) { return ""; }
			return info.GetIssuer(); }
		public string GetNotBefore() { if (info == null) { return ""; }
			return info.GetNotBefore(); }
		public string GetNotAfter() { if (info == null) { return ""; }
			return info.GetNotAfter(); }
		/// <summary>
		/// Compares the current time with the validity dates: -1 before notBefore, 1 after
		/// notAfter, and 0 inside the range, both ends included.
		/// </summary>
		public int GetValidityStatus() { var now = DateUtils.Parse(DateUtils.FormatNow("dd-MMM-yyyy HH:mm:ss")); var notBefore = DateUtils.Parse(GetNotBefore()); var notAfter = DateUtils.Parse(GetNotAfter());
			if (now.CompareTo(notBefore) < 0) { return -1; } if (now.CompareTo(notAfter) > 0) { return 1; }
			return 0; }
		/// <summary>
		/// Without info this falls back to the subject string given at load. DNFormat 1 selects the
		/// alternate rendering. Any other value uses the default rendering, and GetSerialNumber
		/// follows the same rule.
		/// </summary>
		public string GetSubjectName() { if (info == null) { return subject; }
			if (dnFormat == 1) { return info.GetSubjectAlternateFormat(); }
			return info.GetSubject(); }
		public string GetAlias() { return alias; }
		public string GetSerialNumber() { if (info == null) { return ""; }
			if (dnFormat == 1) { return info.GetSerialAlternateFormat(); }
			return info.GetSerial(); }
		public bool HasPrivateKey() { if (store == null) { return false; }
			return store.Exists(info.GetId()); }
		public string GetPrivateKeyString() { if (store == null) { return ""; }
			return store.EncodeText(subject, encoded); }
		/// <summary>
		/// Returns an empty string unless a private key exists, so GetExportBytes then falls back
		/// to the public form.
		/// </summary>
		public string GetSubjectDn() { if (store == null || !HasPrivateKey()) { return ""; }
			return ChainValidator.FormatKeyXml(this, true); }
		public string GetIssuerDn() { if (store == null) { return ""; }
			return ChainValidator.FormatKeyXml(this, false); }
		/// <summary>
		/// The store's own count is tried first, and name mapping runs only when it reports -1. For
		/// example, "RSA_RSA" maps to 1, "EdDSA" to 4, an empty name to 0 and any unlisted name to
		/// 255. The value is cached in keyAlgorithm after the first call.
		/// </summary>
		public int GetKeyAlgorithmCode() { if (store == null) { return 0; } if (keyAlgorithm == -1) { keyAlgorithm = store.GetCount(); if (keyAlgorithm == -1) { string name = GetKeyAlgorithmName(); if (name == null || name.Length == 0) { keyAlgorithm = 0; } else if (name.Equals("RSA_RSA")) { keyAlgorithm = 1; } else if (name.Equals("X957_DSA")) { keyAlgorithm = 2; } else if (name.Equals("IdEcPublicKey")) { keyAlgorithm = 3; } else if (name.Equals("EdDSA")) { keyAlgorithm = 4; } else { keyAlgorithm = 255; }}
			}
			return keyAlgorithm; }
		public string GetKeyAlgorithmName() { if (info == null) { return ""; }
			return info.GetKeyAlgorithm(); }
		public string GetFriendlyName() { if (info == null) { return ""; }
			return info.GetFriendlyName(); }
		public string GetKeyFormat() { if (info == null) { return ""; }
			return info.GetKeyFormat(); }
		public string GetPublicKeyText() { var text = info.GetPublicKeyText(); return text; }
		public string GetSerialText() { var text = info.GetSerialText(); return text; }
		public string GetAlgorithmText() { var text = info.GetAlgorithmText(); return text; }
		public void SetKeyUsageFromText(string text) { if (!canEdit) { throw new CertificateException(202, "This property may not be set when a certificate is loaded."); }
			SetKeyUsage(ChainValidator.ParseKeyUsage(text)); }
		/// <summary>
		/// A positive usage is an OR of KeyUsageBits values written as two bytes into the key usage
		/// extension, OID 2.5.29.15. For example, 160 = 128 | 32 sets "Digital Signatures" and "Key
		/// Encryption". Zero or a negative value removes the first key usage entry instead.
		/// </summary>
		public void SetKeyUsage(int usage) { if (!canEdit) { throw new CertificateException(202, "This property may not be set when a certificate is loaded."); }
			if (usage > 0) { KeyUsageEncoder encoder = new KeyUsageEncoder(); encoder.Bits = ByteStringHelper.IntToBytes(usage, 2); SetExtension("2.5.29.15", encoder.Encode()); return; }
			if (extensions == null) { GetExtensions(); }
			if (extensions != null) { for (int n = 0; n < extensions.Count; n++) { ExtensionEntry entry = ((ExtensionEntry)(extensions[n]));
						if ("2.5.29.15".Equals(entry.GetOid())) { extensions.RemoveAt(n); break; }}
			}
		}
		public KeyPairInfo GetKeyPairInfo() { if (store == null) { return null; }
			return store.GetEntry(info.GetId()); }
		public PrivateKeyObject GetPrivateKey() { if (store == null) { return null; }
			return store.GetRecord(subject, encoded); }
		public IntPtr GetHandle() { if (store == null) { return System.IntPtr.Zero; }
			return store.GetHandle(); }
		public string GetMd5Fingerprint() { return GetSshFingerprint("MD5"); }
		public string GetSshFingerprint(string algorithm) {
			// Builds an SSH-style public key blob from the private key object. When the store
			// gives none, it re-parses the private key string into a new Certificate and uses that
			// key.
			string fingerprint = ""; try { IBufferCursor writer = new IBufferCursor(); PrivateKeyObject key = GetPrivateKey(); if (key == null) { if (GetPrivateKeyString().Length > 0) { Certificate keyCert = new Certificate(ByteStringHelper.ParseBytes(GetPrivateKeyString())); key = keyCert.GetPrivateKey(); }}
				// The cached algorithm code picks the blob layout. RSA writes "ssh-rsa", then the
				// exponent, then the modulus.
				if (key != null) { if (GetKeyAlgorithmCode() == 1) { RsaKey rsa = (RsaKey)(object)key; if (rsa == null) { if (GetPrivateKeyString().Length > 0) { Certificate keyCert = new Certificate(ByteStringHelper.ParseBytes(GetPrivateKeyString())); rsa = (RsaKey)(object)keyCert.GetPrivateKey(); }}
						if (rsa != null) { writer.WriteString("ssh-rsa"); writer.WriteBytes(rsa.GetExponent().ToByteArray()); writer.WriteBytes(rsa.GetModulus().ToByteArray()); }
					} else if (GetKeyAlgorithmCode() == 2) { DsaKey dsa = (DsaKey)(object)key;
						// For DSA, an empty name string is written, followed by p, q, g and y.
						if (dsa != null) { writer.WriteString(""); writer.WriteBytes(dsa.GetParameters().GetP().ToByteArray()); writer.WriteBytes(dsa.GetParameters().GetQ().ToByteArray()); writer.WriteBytes(dsa.GetParameters().GetG().ToByteArray()); writer.WriteBytes(dsa.GetY().ToByteArray()); }
					} else if (GetKeyAlgorithmCode() == 3) { EcdsaKey ecdsa = (EcdsaKey)(object)key;
						if (ecdsa != null) { EcKey point = new EcKey();
							point.CurveId = EcCurveUtils.OidToCurveId(ecdsa.GetCurveOid());
							// Both coordinates are padded or trimmed to the curve's field length
							// before the point is exported, so the blob has a fixed-width
							// encoding.
							point.PublicX = EcKey.PadOrTrimBytes(EcCurveUtils.ToBytes(ecdsa.GetPublicPoint().GetX()), point.GetFieldByteLength());
							point.PublicY = EcKey.PadOrTrimBytes(EcCurveUtils.ToBytes(ecdsa.GetPublicPoint().GetY()), point.GetFieldByteLength());
							string curveName = EcCurveUtils.GetCurveName(point.CurveId);
							writer.WriteString("ecdsa-sha2-" + curveName); writer.WriteString(curveName); writer.WriteBytes(point.ExportPoint(false)); }
					} else if (GetKeyAlgorithmCode() == 4) { EdKey ed = (EdKey)(object)key;
						// Curve id 3 is labelled "ssh-ed25519", and any other Edwards curve is
						// labelled "ssh-ed448".
						if (ed != null) { EcKey edPoint = new EcKey(); edPoint.CurveId = ed.GetCurve().GetId(); edPoint.EncodedPublicKey = ed.GetPublicKey(); if (edPoint.CurveId == 3) { writer.WriteString("ssh-ed25519"); } else { writer.WriteString("ssh-ed448"); }
							writer.WriteBytes(edPoint.EncodedPublicKey); }
					}}
				if (writer.GetLength() > 0) { byte[] blob = writer.ToArray();
					// "SHA1" and "SHA256" are matched without case, and any other name, including
					// the "MD5" from GetMd5Fingerprint, takes the default hash id.
					int hashId; if (ByteStringHelper.EqualsIgnoreCase(algorithm, "SHA1")) { hashId = 7; } else if (ByteStringHelper.EqualsIgnoreCase(algorithm, "SHA256")) { hashId = 15; } else { hashId = 6; }
					byte[] hex = ByteStringHelper.Encode(8, ByteStringHelper.Encode(hashId, blob));
					// The encoded digest is read two characters at a time with a colon between
					// pairs, so "a1b2c3" becomes "a1:b2:c3".
					for (int n = 0; n < hex.Length;) { fingerprint += ((char)hex[n++]); fingerprint += ((char)hex[n++]); if (n < hex.Length) { fingerprint += ":"; }}
				}
			} catch (CertificateException) { }
			string result = fingerprint;
			return result; }
		public bool IsExportable() { return info != null && info.IsExportable(); }
		/// <summary>
		/// Builds a fresh CertificateStore from the stored name bytes and password on every call
		/// instead of using store, and returns an empty string when nothing matches the subject.
		/// </summary>
		public string GetCommonName() { CertificateStore certStore = new CertificateStore(); certStore.LoadFromBytesWithPassword(storeName, storePassword); certStore.SelectBySubject(subject); return certStore.GetActiveCertificate() != null ? certStore.GetActiveCertificate().Data.Info.Subject.CommonName.Entry.Value.Text : ""; }
		public string GetOrganizationName() { CertificateStore certStore = new CertificateStore(); certStore.LoadFromBytesWithPassword(storeName, storePassword); certStore.SelectBySubject(subject); return certStore.GetActiveCertificate() != null ? certStore.GetActiveCertificate().Data.Info.Subject.Organization.Value.Text : ""; }
		/// <summary>
		/// True when either the instance flag or the global opt-out of the platform security API is
		/// set.
		/// </summary>
		public bool UsesInternalApi() { bool result = (useInternalApi || !SessionBase.UsePlatformSecurityApi); return result; }
		public bool IsHardwareStore() { bool result = (storeType == 20 || storeType == 23); return result; }
		/// <summary>
		/// MemberwiseClone makes a shallow copy. The clone shares store, info, extensions and
		/// exportStore with this instance.
		/// </summary>
		public override object Clone() { object result = MemberwiseClone(); return result; }
	}
}
