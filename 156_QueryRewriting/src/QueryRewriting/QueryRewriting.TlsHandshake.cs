/*
 * Builds and parses the TLS handshake structures: client and server hellos, certificate,
 * certificate request and new-session-ticket messages, along with the extension blocks they carry,
 * all through BitBuffer. TlsExtension holds one extension's type code and body and provides typed
 * setters and getters for the bodies used here. ExtensionList holds an ordered list of these
 * extensions and writes them out as one block. The message ReadFrom methods take the data array
 * and a one-element int array used as a shared cursor. SessionTicket seals resumption state with a
 * process-wide random key, and CachedSession, SessionCache, RecordCipherState and ObjectStack keep
 * per-connection and cross-connection state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace QueryRewriting {
    /// <summary>
    /// One key_share entry split into its named group code and key bytes. Group starts at -1 until
    /// a parsed value replaces it.
    /// </summary>
    internal sealed class KeyShareEntry {
        public int Group = -1;
        public byte[] Data = CryptoSettings.a;

        public KeyShareEntry () {
        }
    }

    /// <summary>
    /// One TLS extension: the type code plus the raw body bytes as they appear on the wire. Each
    /// Set method overwrites both Type and Data, so one instance can be reused for a different
    /// extension.
    /// </summary>
    internal sealed class TlsExtension {
        public int Type = 0;
        public byte[] Data = CryptoSettings.a;

        public TlsExtension () {
        }

        public TlsExtension (int type, byte[] data) {
            Type = type;
            Data = data;
        }

        /// <summary>
        /// The last argument chooses the size of the length field written before the data: 1 or 2,
        /// and any other value writes the data with no prefix.
        /// </summary>
        public TlsExtension (int type, byte[] data, int lengthPrefixSize) {
            Type = type;
            SetLengthPrefixedData(data, lengthPrefixSize);
        }

        /// <summary>
        /// Maps the TLS extension type codes to readable names for logging. Codes not listed here,
        /// including 42 written by SetEarlyData, come back as "Unknown(n)".
        /// </summary>
        public string GetExtensionName () {
            switch (Type) {
            case 43:
                return "SupportedVersions";
            case 10:
                return "SupportedGroups";
            case 51:
                return "KeyShare";
            case 44:
                return "Cookie";
            case 0:
                return "ServerName";
            case 13:
                return "SignatureAlgorithm";
            case 16:
                return "ALPN";
            case 57:
                return "QUICTransportsParameter";
            case 23:
                return "ExtendedMasterSecret";
            case 41:
                return "PreSharedKey";
            case 35:
                return "SessionTicket";
            default:
                return "Unknown(" + Type + ")";
            }
        }

        /// <summary>
        /// Reads the client form of supported_versions, where a length prefix comes before 16-bit
        /// version codes. The first value is halved to get the count, so a prefix of 4 yields two
        /// versions, for example 772 and 771.
        /// </summary>
        public int[] GetSupportedVersions () {
            if (Type != 43) {
                return new int[0];
            }
            BitBuffer buffer = new BitBuffer(Data);
            int[] versions = new int[buffer.O() / 2];
            for (int n = 0; n < versions.Length; n++) {
                // The mask keeps only the low 16 bits of each code.
                versions[n] = buffer.E() & 65535;
            }
            return versions;
        }

        /// <summary>
        /// Writes the client form: each version in the list, then a one-byte length prefix around
        /// the whole run. The list items must be boxed ints, or the cast throws.
        /// </summary>
        public void SetSupportedVersions (ObjectList2 versions) {
            BitBuffer buffer = new BitBuffer();
            for (int n = 0; n < versions.Count; n++) {
                buffer.CE((int)versions[n]);
            }
            Type = 43;
            SetLengthPrefixedData(buffer.J(), 1);
        }

        /// <summary>
        /// Writes the server form, which holds a single selected version with no length prefix.
        /// GetSelectedVersion reads this form.
        /// </summary>
        public void SetSupportedVersion (int version) {
            BitBuffer buffer = new BitBuffer();
            buffer.CE(version);
            Type = 43;
            Data = buffer.J();
        }

        public int GetSelectedVersion () {
            if (Type != 43) {
                return 0;
            }
            // Joins the first two body bytes in big-endian order, so bytes 3 and 4 give 3 << 8 | 4
            // = 772. It needs at least two bytes of Data and does not check for them.
            return (Data[0] & 255) << 8 | Data[1];
        }

        /// <summary>
        /// Returns the ALPN names as one comma-separated string. The first value read is the list
        /// total, and each name uses its length plus one byte for the length field, so "h2" takes 3
        /// from the total.
        /// </summary>
        public string GetAlpnProtocols () {
            if (Type != 16) {
                return "";
            }
            string result = "";
            BitBuffer buffer = new BitBuffer(Data);
            int remaining = buffer.t();
            while (remaining > 0) {
                int length = buffer.O();
                if (result.Length > 0) {
                    result += ",";
                }
                result += StringHelper2.aH(buffer.CO(length));
                remaining = remaining - length - 1;
            }
            return result;
        }

        /// <summary>
        /// Splits the comma-separated input and writes each name behind a one-byte length. Names
        /// longer than 255 characters are left out, because their length would not fit in that
        /// byte.
        /// </summary>
        public void SetAlpnProtocols (string protocols) {
            string[] names = StringHelper2.GD(protocols, ",");
            BitBuffer buffer = new BitBuffer();
            for (int n = 0; n < names.Length; n++) {
                if (names[n].Length <= 255) {
                    buffer.Ct((byte)(names[n].Length & 255));
                    buffer.b(StringHelper2.al(names[n]));
                }
            }
            Type = 16;
            SetLengthPrefixedData(buffer.J(), 2);
        }

        public void SetSupportedGroups (ObjectList2 groups) {
            BitBuffer buffer = new BitBuffer();
            for (int n = 0; n < groups.Count; n++) {
                buffer.CE((int)groups[n]);
            }
            Type = 10;
            SetLengthPrefixedData(buffer.J(), 2);
        }

        /// <summary>
        /// Strips the two-byte list length and reads group codes until the inner buffer is used up.
        /// If that length is shorter than the body, the remaining groups are not returned.
        /// </summary>
        public ObjectList2 GetSupportedGroups () {
            ObjectList2 groups = new ObjectList2();
            BitBuffer buffer = new BitBuffer(ReadLengthPrefixedData(Data, 2));
            while (buffer.F() > 0) {
                groups.Add((int)buffer.E());
            }
            return groups;
        }

        /// <summary>
        /// groups and keys are parallel lists, and entry n pairs groups[n] with keys[n]. keys must
        /// have at least as many items as groups, or the indexer fails, and each key item must be a
        /// byte array.
        /// </summary>
        public void SetKeyShares (ObjectList2 groups, ObjectList2 keys) {
            BitBuffer buffer = new BitBuffer();
            for (int n = 0; n < groups.Count; n++) {
                byte[] key = (byte[])keys[n];
                buffer.CE((int)groups[n]);
                buffer.CE(key.Length);
                buffer.b(key);
            }
            Type = 51;
            SetLengthPrefixedData(buffer.J(), 2);
        }

        /// <summary>
        /// Writes one group and key with no outer list length, which is the server's key_share
        /// form. An empty key is written as the group plus a zero length.
        /// </summary>
        public void SetKeyShare (int group, byte[] key) {
            BitBuffer buffer = new BitBuffer();
            buffer.CE(group);
            buffer.CE(key.Length);
            if (key.Length > 0) {
                buffer.b(key);
            }
            Type = 51;
            Data = buffer.J();
        }

        public void SetCookie (byte[] cookie) {
            Type = 44;
            SetLengthPrefixedData(cookie, 2);
        }

        /// <summary>
        /// Does not check Type, so any extension body is read as if its first two bytes gave the
        /// cookie length.
        /// </summary>
        public byte[] GetCookie () {
            return ReadLengthPrefixedData(Data, 2);
        }

        /// <summary>
        /// The outer length is the name length plus 3: one byte for the name type and two for the
        /// name length. A 4-byte name gives 7. The 0 written next is the host_name type from the
        /// TLS server_name layout.
        /// </summary>
        public void SetServerName (string hostName) {
            byte[] name = StringHelper2.aY(hostName);
            BitBuffer buffer = new BitBuffer();
            buffer.CE(name.Length + 1 + 2);
            buffer.CX(0);
            buffer.CE(name.Length);
            buffer.b(name);
            Type = 0;
            Data = buffer.J();
        }

        /// <summary>
        /// Each comma-separated scheme name is turned into its numeric id by
        /// TlsUtilities.GetSignatureSchemeId and written in the same order, with a two-byte length
        /// prefix around the whole list.
        /// </summary>
        public void SetSignatureAlgorithms (string algorithms) {
            string[] names = StringHelper2.I(algorithms, ",", true, false);
            BitBuffer buffer = new BitBuffer();
            for (int n = 0; n < names.Length; n++) {
                buffer.CE(TlsUtilities.GetSignatureSchemeId(names[n]));
            }
            Type = 13;
            SetLengthPrefixedData(buffer.J(), 2);
        }

        /// <summary>
        /// The leading list length is halved to get the number of scheme ids, so a length of 8
        /// reads four ids.
        /// </summary>
        public ObjectList2 GetSignatureAlgorithms () {
            ObjectList2 algorithms = new ObjectList2();
            BitBuffer buffer = new BitBuffer(Data);
            int count = buffer.E() / 2;
            for (int n = 0; n < count; n++) {
                algorithms.Add((int)buffer.E());
            }
            return algorithms;
        }

        public void SetPreSharedKeyIndex (int index) {
            BitBuffer buffer = new BitBuffer();
            buffer.CE(index);
            Type = 41;
            Data = buffer.J();
        }

        public int GetPreSharedKeyIndex () {
            BitBuffer buffer = new BitBuffer(Data);
            return buffer.E();
        }

        /// <summary>
        /// Parses the client's key_share list. The first value read is the list length and is
        /// discarded, and then group, length and key triples are read until the buffer is used up.
        /// </summary>
        public List<KeyShareEntry> GetKeyShareEntries () {
            List<KeyShareEntry> entries = new List<KeyShareEntry>();
            BitBuffer buffer = new BitBuffer(Data);
            buffer.E();
            while (buffer.F() > 0) {
                KeyShareEntry entry = new KeyShareEntry();
                entry.Group = buffer.E();
                entry.Data = buffer.CO(buffer.E());
                entries.Add(entry);
            }
            return entries;
        }

        /// <summary>
        /// Reads only the leading group code. This matches a key_share body that names a group
        /// without any key bytes.
        /// </summary>
        public int GetSelectedKeyShareGroup () {
            BitBuffer buffer = new BitBuffer(Data);
            return buffer.E();
        }

        /// <summary>
        /// Reads a single group and key with no outer list length. This matches the server form
        /// written by SetKeyShare.
        /// </summary>
        public KeyShareEntry GetKeyShareEntry () {
            KeyShareEntry entry = new KeyShareEntry();
            BitBuffer buffer = new BitBuffer(Data);
            entry.Group = buffer.E();
            entry.Data = buffer.CO(buffer.E());
            return entry;
        }

        /// <summary>
        /// Sets type 42 and writes maxSize with a different writer than the 16-bit fields elsewhere
        /// in this class.
        /// </summary>
        public void SetEarlyData (int maxSize) {
            BitBuffer buffer = new BitBuffer();
            buffer.CI(maxSize);
            Type = 42;
            Data = buffer.J();
        }

        /// <summary>
        /// Builds Data as an optional length field followed by the data. A prefixSize other than 1
        /// or 2 copies the data without any prefix.
        /// </summary>
        private void SetLengthPrefixedData (byte[] data, int prefixSize) {
            BitBuffer buffer = new BitBuffer();
            if (prefixSize == 1) {
                buffer.CX(data.Length);
            }
            if (prefixSize == 2) {
                buffer.CE(data.Length);
            }
            buffer.b(data);
            Data = buffer.J();
        }

        /// <summary>
        /// The reverse of SetLengthPrefixedData. Any bytes after the declared length are ignored.
        /// </summary>
        private byte[] ReadLengthPrefixedData (byte[] data, int prefixSize) {
            BitBuffer buffer = new BitBuffer(data);
            if (prefixSize == 1) {
                return buffer.CO(buffer.O());
            }
            if (prefixSize == 2) {
                return buffer.CO(buffer.E());
            }
            return CryptoSettings.a;
        }

        public override string ToString () {
            return GetExtensionName();
        }
    }

    /// <summary>
    /// Ordered list of TlsExtension objects. Order is kept on output, and lookups by type return
    /// the first match.
    /// </summary>
    internal sealed class ExtensionList {
        public ObjectList2 Extensions = new ObjectList2();

        public void AddExtension (TlsExtension extension) {
            Extensions.Add(extension);
        }

        public int GetCount () {
            return Extensions.Count;
        }

        public TlsExtension GetExtensionAt (int index) {
            return (TlsExtension)Extensions[index];
        }

        /// <summary>
        /// Linear search that returns the first extension with this type, or null. Later duplicates
        /// of the same type are never returned.
        /// </summary>
        public TlsExtension FindExtension (int type) {
            for (int n = 0; n < Extensions.Count; n++) {
                TlsExtension extension = (TlsExtension)Extensions[n];
                if (extension.Type == type) {
                    return extension;
                }
            }
            return null;
        }

        /// <summary>
        /// When create is true and no match exists, a new extension is appended with the default
        /// Type 0, not the requested type. The caller must set the type through one of the setters,
        /// as AddEarlyDataExtension does.
        /// </summary>
        public TlsExtension GetOrAddExtension (int type, bool create) {
            TlsExtension extension = FindExtension(type);
            if (extension == null && create) {
                Extensions.Add(new TlsExtension());
                extension = (TlsExtension)Extensions[Extensions.Count - 1];
            }
            return extension;
        }

        public bool ContainsExtension (int type) {
            return FindExtension(type) != null;
        }

        /// <summary>
        /// The first value read is the total block size. Each pass subtracts 2 + 2 + body length,
        /// for the type field, the length field and the body, so an extension with a 5-byte body
        /// reduces the total by 9. The loop stops when the total reaches zero or below.
        /// </summary>
        public void ReadExtensions (BitBuffer buffer) {
            int remaining = buffer.t();
            while (remaining > 0) {
                TlsExtension extension = new TlsExtension();
                extension.Type = buffer.t();
                extension.Data = buffer.CO(buffer.t());
                Extensions.Add(extension);
                remaining = remaining - 2 - 2 - extension.Data.Length;
            }
        }

        /// <summary>
        /// Writes a zero first so the block total can be filled in once every extension is written.
        /// The -2 keeps that leading field out of the count it stores. An empty list still writes
        /// the leading field.
        /// </summary>
        public byte[] Serialize () {
            BitBuffer buffer = new BitBuffer();
            buffer.CE(0);
            for (int n = 0; n < Extensions.Count; n++) {
                TlsExtension extension = (TlsExtension)Extensions[n];
                buffer.CE(extension.Type);
                buffer.CE(extension.Data.Length);
                if (extension.Data.Length > 0) {
                    buffer.b(extension.Data);
                }
            }
            buffer.c(0, (long)(buffer.U() - 2));
            return buffer.J();
        }
    }

    /// <summary>
    /// ClientHello body fields in wire order. Random is read as exactly 32 bytes.
    /// </summary>
    internal sealed class ClientHello {
        public int LegacyVersion = 0;
        public byte[] Random = CryptoSettings.a;
        public byte[] SessionId = CryptoSettings.a;
        public int[] CipherSuites = new int[0];
        public byte[] CompressionMethods = new byte[0];
        public ExtensionList Extensions = new ExtensionList();
        public byte[] Reserved = CryptoSettings.a;

        /// <summary>
        /// offset[0] is where reading starts and is moved forward by the amount consumed, so a
        /// caller can parse several messages from one array in order.
        /// </summary>
        public void ReadFrom (byte[] data, int[] offset) {
            BitBuffer buffer = new BitBuffer(data, offset[0], data.Length - offset[0]);
            LegacyVersion = buffer.t();
            Random = buffer.CO(32);
            SessionId = buffer.CO(buffer.O());
            // The suite list length is halved because each suite code takes two bytes. A length of
            // 6 gives three suites.
            CipherSuites = new int[buffer.t() / 2];
            for (int n = 0; n < CipherSuites.Length; n++) {
                CipherSuites[n] = buffer.t();
            }
            CompressionMethods = new byte[buffer.O()];
            for (int n = 0; n < CompressionMethods.Length; n++) {
                CompressionMethods[n] = buffer.O();
            }
            // The check against 2 lets a hello with no extension block at all still parse.
            if (buffer.F() >= 2) {
                Extensions.ReadExtensions(buffer);
            }
            offset[0] += buffer.c();
        }

        public byte[] ToBytes () {
            BitBuffer buffer = new BitBuffer();
            buffer.CE(LegacyVersion);
            buffer.b(Random);
            // A null or empty SessionId is written as a single zero length byte.
            if (SessionId != null && SessionId.Length > 0) {
                buffer.CX(SessionId.Length);
                buffer.b(SessionId);
            } else {
                buffer.CX(0);
            }
            buffer.CE(CipherSuites.Length * 2);
            for (int n = 0; n < CipherSuites.Length; n++) {
                buffer.CE(CipherSuites[n]);
            }
            buffer.CX(CompressionMethods.Length);
            for (int n = 0; n < CompressionMethods.Length; n++) {
                buffer.Ct(CompressionMethods[n]);
            }
            buffer.b(Extensions.Serialize());
            return buffer.J();
        }

        /// <summary>
        /// When supported_versions is present, its list wins over LegacyVersion. Without it, the
        /// legacy field offers that version and every lower one down to 768. Any value of 771 or
        /// above gives four versions, and a value below 768 gives none.
        /// </summary>
        public int[] GetOfferedVersions () {
            TlsExtension extension = Extensions.FindExtension(43);
            if (extension != null) {
                return extension.GetSupportedVersions();
            }
            if (LegacyVersion >= 771) {
                return new int[] { 771, 770, 769, 768 };
            }
            if (LegacyVersion == 770) {
                return new int[] { 770, 769, 768 };
            }
            if (LegacyVersion == 769) {
                return new int[] { 769, 768 };
            }
            if (LegacyVersion == 768) {
                return new int[] { 768 };
            }
            return new int[0];
        }
    }

    internal sealed class ServerHello {
        public int Version = 0;
        public byte[] Random = CryptoSettings.a;
        public byte[] SessionId = CryptoSettings.a;
        public int CipherSuite = 0;
        public byte CompressionMethod = 0;
        public ExtensionList Extensions = new ExtensionList();

        public ServerHello () {
        }

        /// <summary>
        /// Same cursor handling as ClientHello.ReadFrom, with a single cipher suite and compression
        /// method in place of the lists.
        /// </summary>
        public void ReadFrom (byte[] data, int[] offset) {
            BitBuffer buffer = new BitBuffer(data, offset[0], data.Length - offset[0]);
            Version = buffer.t();
            Random = buffer.CO(32);
            SessionId = buffer.CO(buffer.O());
            CipherSuite = buffer.t();
            CompressionMethod = buffer.O();
            if (buffer.F() >= 2) {
                Extensions.ReadExtensions(buffer);
            }
            offset[0] += buffer.c();
        }

        public byte[] ToBytes () {
            BitBuffer buffer = new BitBuffer();
            buffer.CE(Version);
            buffer.b(Random);
            if (SessionId != null && SessionId.Length > 0) {
                buffer.CX(SessionId.Length);
                buffer.b(SessionId);
            } else {
                buffer.CX(0);
            }
            buffer.CE(CipherSuite);
            buffer.Ct(CompressionMethod);
            buffer.b(Extensions.Serialize());
            return buffer.J();
        }

        public bool HasExtension (int type) {
            return Extensions.ContainsExtension(type);
        }

        /// <summary>
        /// A server's supported_versions extension overrides the legacy Version field, so a legacy
        /// 771 with a selected 772 reports 772.
        /// </summary>
        public int GetNegotiatedVersion () {
            TlsExtension extension = Extensions.FindExtension(43);
            return extension == null ? Version : extension.GetSelectedVersion();
        }

        public string GetVersionName () {
            switch (GetNegotiatedVersion()) {
            case 772:
                return "TLS1.3";
            case 771:
                return "TLS1.2";
            case 770:
                return "TLS1.1";
            case 769:
                return "TLS1.0";
            case 768:
                return "SSL3.0";
            default:
                return "Unknown (" + GetNegotiatedVersion() + ")";
            }
        }

        public string GetCipherSuiteName () {
            return KeyDeriver.b(CipherSuite);
        }

        public string GetAlpnProtocol () {
            TlsExtension extension = Extensions.FindExtension(16);
            return extension == null ? "" : extension.GetAlpnProtocols();
        }

        /// <summary>
        /// Returns -1 when the server sent no pre_shared_key extension, so callers can tell
        /// "absent" apart from index 0.
        /// </summary>
        public int GetPskIndex () {
            TlsExtension extension = Extensions.FindExtension(41);
            return extension == null ? -1 : extension.GetPreSharedKeyIndex();
        }

        /// <summary>
        /// Returns -1 when no key_share extension is present.
        /// </summary>
        public int GetKeyShareGroup () {
            TlsExtension extension = Extensions.FindExtension(51);
            return extension == null ? -1 : extension.GetSelectedKeyShareGroup();
        }

        public KeyShareEntry GetKeyShareEntry () {
            TlsExtension extension = Extensions.FindExtension(51);
            return extension == null ? null : extension.GetKeyShareEntry();
        }

        public byte[] GetCookie () {
            TlsExtension extension = Extensions.FindExtension(44);
            return extension == null ? CryptoSettings.a : extension.GetCookie();
        }
    }

    /// <summary>
    /// Certificate message. When IsTls13 is set, it carries a request context and an extension
    /// block after each certificate. Otherwise it holds only the certificate list.
    /// </summary>
    internal sealed class CertificateMessage {
        public bool IsTls13 = true;
        public byte[] RequestContext = CryptoSettings.a;
        public ObjectList2 CertificateList = new ObjectList2();
        public ObjectList2 EntryExtensions = new ObjectList2();

        public CertificateMessage (bool isTls13) {
            IsTls13 = isTls13;
        }

        /// <summary>
        /// Certificates are read from a separate buffer over the list bytes, so the message cursor
        /// moves past the whole list before the entries are parsed.
        /// </summary>
        public void ReadFrom (byte[] data, int[] offset) {
            BitBuffer buffer = new BitBuffer(data, offset[0], data.Length - offset[0]);
            if (IsTls13) {
                RequestContext = buffer.CO(buffer.O());
            }
            int listLength = buffer.b();
            if (listLength == 0) {
                return;
            }
            byte[] list = buffer.CO(listLength);
            offset[0] = buffer.c();
            buffer = new BitBuffer(list);
            while (buffer.F() > 0) {
                int certificateLength = buffer.b();
                // A zero-length entry adds nothing, and no extension block is read for it, so
                // CertificateList and EntryExtensions only stay aligned when every entry is
                // non-empty.
                if (certificateLength > 0) {
                    CertificateList.Add(buffer.CO(certificateLength));
                    if (IsTls13 && buffer.F() > 0) {
                        ExtensionList extensions = new ExtensionList();
                        extensions.ReadExtensions(buffer);
                        EntryExtensions.Add(extensions);
                    }
                }
            }
        }

        public byte[] ToBytes () {
            BitBuffer buffer = new BitBuffer();
            if (IsTls13) {
                buffer.CX(RequestContext.Length);
                if (RequestContext.Length > 0) {
                    buffer.b(RequestContext);
                }
            }
            BitBuffer list = new BitBuffer();
            for (int n = 0; n < CertificateList.Count; n++) {
                byte[] certificate = (byte[])CertificateList[n];
                list.CH(certificate.Length);
                list.b(certificate);
                if (IsTls13) {
                    // Certificates with no matching stored extension list get an empty one. This
                    // keeps each TLS 1.3 entry followed by an extension block.
                    ExtensionList extensions = n < EntryExtensions.Count ? (ExtensionList)EntryExtensions[n] : new ExtensionList();
                    list.b(extensions.Serialize());
                }
            }
            // The total list length is written before the list body, so an empty list produces
            // only that length field.
            buffer.CH(list.U());
            if (list.U() > 0) {
                buffer.b(list.J());
            }
            return buffer.J();
        }
    }

    internal sealed class CertificateRequest {
        public byte[] Context = CryptoSettings.a;
        public ExtensionList Extensions = new ExtensionList();

        /// <summary>
        /// Reads the request context, then the extension block, which follows with no check for
        /// remaining bytes.
        /// </summary>
        public void ReadFrom (byte[] data, int[] offset) {
            BitBuffer buffer = new BitBuffer(data, offset[0], data.Length - offset[0]);
            Context = buffer.CO(buffer.O());
            Extensions.ReadExtensions(buffer);
            offset[0] = buffer.c();
        }

        public byte[] ToBytes () {
            BitBuffer buffer = new BitBuffer();
            buffer.CX(Context.Length);
            if (Context.Length > 0) {
                buffer.b(Context);
            }
            buffer.b(Extensions.Serialize());
            return buffer.J();
        }
    }

    /// <summary>
    /// One index plus payload pair, both written with 16-bit length fields. IsClientSide is stored
    /// but does not affect reading or writing here.
    /// </summary>
    internal sealed class LengthPrefixedEntry {
        public bool IsClientSide = true;
        public int Index = 0;
        public byte[] Payload = CryptoSettings.a;

        public LengthPrefixedEntry (bool isClientSide) {
            IsClientSide = isClientSide;
        }

        /// <summary>
        /// Unlike the hello parsers, this assigns the buffer position to offset[0] instead of
        /// adding it to the starting offset.
        /// </summary>
        public void ReadFrom (byte[] data, int[] offset) {
            BitBuffer buffer = new BitBuffer(data, offset[0], data.Length - offset[0]);
            Index = buffer.E();
            Payload = buffer.CO(buffer.E());
            offset[0] = buffer.c();
        }

        public byte[] ToBytes () {
            BitBuffer buffer = new BitBuffer();
            buffer.CE(Index);
            buffer.CE(Payload.Length);
            if (Payload.Length > 0) {
                buffer.b(Payload);
            }
            return buffer.J();
        }
    }

    /// <summary>
    /// New-session-ticket message. The default lifetime is 604800 seconds, which is seven days.
    /// </summary>
    internal sealed class NewSessionTicket {
        public bool IsClientSide = true;
        public int LifetimeSeconds = 604800;
        public int AgeAdd = 0;
        public byte[] TicketNonce = CryptoSettings.a;
        public byte[] Ticket = CryptoSettings.a;
        public ExtensionList Extensions = new ExtensionList();

        public NewSessionTicket (bool isClientSide) {
            IsClientSide = isClientSide;
            // AgeAdd is seeded from four random bytes at construction, so each new ticket gets its
            // own value unless ReadFrom replaces it.
            AgeAdd = StringHelper2.A(CryptoEngine.RandomBytes(4), 0, 4);
        }

        /// <summary>
        /// Reuses an existing extension of type 42 if there is one. Otherwise it appends a new one,
        /// and SetEarlyData then gives it type 42.
        /// </summary>
        public void AddEarlyDataExtension (int maxSize) {
            TlsExtension extension = Extensions.GetOrAddExtension(42, true);
            extension.SetEarlyData(maxSize);
        }

        /// <summary>
        /// Fields are parsed only when IsClientSide is set, and otherwise nothing is read. The
        /// field order is lifetime, age add, nonce, ticket and extensions, the same order ToBytes
        /// writes.
        /// </summary>
        public void ReadFrom (byte[] data, int[] offset) {
            BitBuffer buffer = new BitBuffer(data, offset[0], data.Length - offset[0]);
            if (IsClientSide) {
                LifetimeSeconds = buffer.V();
                AgeAdd = buffer.V();
                int nonceLength = buffer.O();
                if (nonceLength > 0) {
                    TicketNonce = buffer.CO(nonceLength);
                }
                int ticketLength = buffer.E();
                Ticket = buffer.CO(ticketLength);
                Extensions.ReadExtensions(buffer);
            }
            offset[0] += buffer.c();
        }

        public byte[] ToBytes () {
            BitBuffer buffer = new BitBuffer();
            if (IsClientSide) {
                buffer.CI(LifetimeSeconds);
                buffer.CI(AgeAdd);
                buffer.CX(TicketNonce.Length);
                if (TicketNonce.Length > 0) {
                    buffer.b(TicketNonce);
                }
                buffer.CE(Ticket.Length);
                buffer.b(Ticket);
                buffer.b(Extensions.Serialize());
            }
            return buffer.J();
        }
    }

    /// <summary>
    /// Seals resumption state into an opaque ticket: the fields are encrypted with AES under the
    /// first half of TicketKey, then the label, IV, length and ciphertext are signed with
    /// HMAC-SHA256 under the second half.
    /// </summary>
    internal sealed class SessionTicket {
        private const CipherMode TicketCipherMode = (CipherMode)6;
        /// <summary>
        /// Generated once when the type is first used and never stored, so only this running
        /// process can check and open the tickets it issued.
        /// </summary>
        private static byte[] TicketKey = CryptoEngine.RandomBytes(32);

        public int Version;
        public int CipherSuite;
        public byte[] Payload;
        public int CreatedTime;
        public int Age;

        public SessionTicket () {
            Version = 772;
            // CreatedTime is cast to int, so any high bits of the clock value are dropped.
            CreatedTime = (int)StringHelper2.k();
            Age = 0;
        }

        public SessionTicket (int version, int cipherSuite, byte[] payload) : this() {
            Version = version;
            CipherSuite = cipherSuite;
            Payload = payload;
        }

        /// <summary>
        /// Plaintext layout is version, suite, payload length, payload, created time, then age.
        /// Ticket layout is the 16-byte label, the 16-byte random IV, the ciphertext length, the
        /// ciphertext, then a 32-byte MAC over everything before it.
        /// </summary>
        public byte[] Encrypt () {
            byte[] encryptionKey = StringHelper2.W(TicketKey, 0, 16);
            byte[] macKey = StringHelper2.W(TicketKey, 16, 16);
            byte[] iv = CryptoEngine.RandomBytes(16);
            BitBuffer plain = new BitBuffer();
            plain.CE(Version);
            plain.CE(CipherSuite);
            plain.CE(Payload.Length);
            plain.b(Payload);
            plain.CI(CreatedTime);
            plain.CI(Age);
            CryptoEngine cipher = new CryptoEngine();
            cipher.InitSymmetric("AES", encryptionKey, iv, false, TicketCipherMode, PaddingMode.None);
            byte[] encrypted = cipher.DecryptAead(plain.J(), 0, plain.U(), true);
            BitBuffer ticket = new BitBuffer();
            ticket.b(StringHelper2.al("TLS13 Ticket Key"));
            ticket.b(iv);
            ticket.CE(encrypted.Length);
            ticket.b(encrypted);
            CryptoEngine mac = new CryptoEngine();
            mac.InitHmac("HMACSHA256", macKey);
            mac.HmacData(ticket.J(), true);
            ticket.b(mac.GetMac());
            return ticket.J();
        }

        /// <summary>
        /// Checks the MAC before decrypting and throws PgpException when it does not match, so a
        /// changed ticket is rejected without being decrypted.
        /// </summary>
        public void Decrypt (byte[] ticket) {
            byte[] encryptionKey = StringHelper2.W(TicketKey, 0, 16);
            byte[] macKey = StringHelper2.W(TicketKey, 16, 16);
            BitBuffer buffer = new BitBuffer(ticket, 0, ticket.Length);
            // Skips the 16-byte label without comparing it to the expected text.
            buffer.CO(16);
            byte[] iv = buffer.CO(16);
            byte[] encrypted = buffer.CO(buffer.E());
            byte[] receivedMac = buffer.CO(32);
            // 34 covers the 16-byte label, the 16-byte IV and the two bytes of the length field.
            // For 48 bytes of ciphertext, the first 82 bytes are signed.
            byte[] signedPart = StringHelper2.W(ticket, 0, 34 + encrypted.Length);
            CryptoEngine mac = new CryptoEngine();
            mac.InitHmac("HMACSHA256", macKey);
            mac.HmacData(signedPart, true);
            if (!StringHelper2.GG(mac.GetMac(), receivedMac)) {
                throw new PgpException("Invalid ticket mac");
            }
            CryptoEngine cipher = new CryptoEngine();
            cipher.InitSymmetric("AES", encryptionKey, iv, false, TicketCipherMode, PaddingMode.None);
            byte[] plain = cipher.DecryptAead(encrypted, 0, encrypted.Length, true);
            buffer = new BitBuffer(plain);
            Version = buffer.E();
            CipherSuite = buffer.E();
            Payload = buffer.CO(buffer.E());
            CreatedTime = buffer.V();
            Age = buffer.V();
        }
    }

    /// <summary>
    /// Per-direction record protection state: the selected cipher object, an epoch number, an
    /// active flag and a running record sequence number.
    /// </summary>
    internal sealed class RecordCipherState {
        public KeyDeriver Cipher;
        private int epoch;
        private bool active = false;
        private long sequenceNumber = 0;

        public void SelectCipherSuite (int cipherSuite) {
            Cipher = KeyDeriver.Z(cipherSuite);
        }

        public void UseCipher (KeyDeriver cipher) {
            Cipher = cipher.RF();
        }

        public int GetEpoch () {
            return epoch;
        }

        public void SetEpoch (int value) {
            epoch = value;
        }

        /// <summary>
        /// Marks the state active and restarts numbering, so the next NextSequenceNumber call
        /// returns 0.
        /// </summary>
        public void Reset () {
            active = true;
            sequenceNumber = 0;
        }

        public bool IsActive () {
            return active;
        }

        /// <summary>
        /// Returns the current value and then increments it. After Reset the calls return 0, 1, 2
        /// and so on.
        /// </summary>
        public long NextSequenceNumber () {
            return sequenceNumber++;
        }

        /// <summary>
        /// The key and nonce setters pass straight through to Cipher, so SelectCipherSuite or
        /// UseCipher must have run first, or Cipher is null.
        /// </summary>
        public void SetKey (byte[] key) {
            Cipher.k(key);
        }

        public void SetKeyAndIv (byte[] key, byte[] iv) {
            Cipher.E(key, iv);
        }

        public void SetNonce (byte[] nonce) {
            Cipher.p(nonce);
        }

        public byte[] GetMac () {
            return Cipher.BR();
        }
    }

    /// <summary>
    /// One resumable session: its id, master secret and creation time, plus ticket data when the
    /// session came from a ticket. A non-empty ticket changes how IsValid measures expiry.
    /// </summary>
    internal sealed class CachedSession {
        private byte[] sessionId;
        private byte[] masterSecret;
        private long createdTime;
        private string hostName;
        private long lifetimeSeconds = 0;
        private long ageOffset = 0;
        private byte[] nonce = CryptoSettings.a;
        private byte[] ticket = CryptoSettings.a;
        private int cipherSuite = 0;

        public CachedSession (byte[] sessionId, byte[] masterSecret) {
            this.sessionId = sessionId;
            this.masterSecret = masterSecret;
            createdTime = ArrayUtil.t();
        }

        /// <summary>
        /// Shortcut for InitializeAll with no age offset, no nonce and cipher suite 0.
        /// </summary>
        public void Initialize (byte[] sessionId, byte[] masterSecret, byte[] ticket, long lifetimeSeconds, string hostName) {
            InitializeAll(sessionId, masterSecret, ticket, lifetimeSeconds, 0, CryptoSettings.a, hostName, 0);
        }

        /// <summary>
        /// Replaces every field and restarts the creation time, so the age and validity checks
        /// count from this call.
        /// </summary>
        public void InitializeAll (byte[] sessionId, byte[] masterSecret, byte[] ticket, long lifetimeSeconds, long ageOffset, byte[] nonce, string hostName, int cipherSuite) {
            this.sessionId = sessionId;
            this.masterSecret = masterSecret;
            createdTime = ArrayUtil.t();
            this.hostName = hostName;
            this.lifetimeSeconds = lifetimeSeconds;
            this.ageOffset = ageOffset;
            this.nonce = nonce;
            this.ticket = ticket;
            this.cipherSuite = cipherSuite;
        }

        public byte[] GetSessionId () {
            return sessionId;
        }

        public byte[] GetMasterSecret () {
            return masterSecret;
        }

        /// <summary>
        /// True when a non-zero age offset or a non-empty nonce was supplied.
        /// </summary>
        public bool HasTicketExtras () {
            return ageOffset > 0 || nonce.Length > 0;
        }

        public byte[] GetTicket () {
            return ticket;
        }

        public byte[] GetNonce () {
            return nonce;
        }

        /// <summary>
        /// Time since creation or the last InitializeAll, plus the stored age offset.
        /// </summary>
        public long GetTicketAge () {
            return ArrayUtil.t() - createdTime + ageOffset;
        }

        public int GetCipherSuite () {
            return cipherSuite;
        }

        public void SetHostName (string value) {
            hostName = value;
        }

        /// <summary>
        /// A null host never matches. The comparison is exact and case-sensitive.
        /// </summary>
        public bool MatchesHost (string value) {
            if (value == null) {
                return false;
            }
            return value.Equals(hostName);
        }

        public string GetIdHex () {
            return ComputeId(sessionId);
        }

        /// <summary>
        /// Ticket sessions expire after lifetimeSeconds, scaled by 1000 to match the clock, so 7200
        /// seconds adds 7,200,000. Sessions without a ticket need a non-empty id and use a fixed
        /// 36,000,000 in the same units.
        /// </summary>
        public bool IsValid () {
            if (ticket.Length > 0) {
                return ArrayUtil.t() < createdTime + lifetimeSeconds * 1000;
            }
            if (sessionId == null || sessionId.Length == 0) {
                return false;
            }
            return ArrayUtil.t() < createdTime + 36000000;
        }

        /// <summary>
        /// Any session counts as older than null. Evict relies on this to take the first session it
        /// sees as the starting candidate.
        /// </summary>
        public bool IsOlderThan (CachedSession other) {
            if (other == null) {
                return true;
            }
            return createdTime < other.createdTime;
        }

        /// <summary>
        /// Gives the string key used by SessionCache. Store and Find both derive it from the
        /// session id, so a stored session is found again by the same id bytes.
        /// </summary>
        public static string ComputeId (byte[] id) {
            return StringHelper2.aU(Base64Transform.D(id, true));
        }

        /// <summary>
        /// Byte-by-byte comparison that returns false as soon as the lengths or any byte differ.
        /// </summary>
        public bool MatchesSessionId (byte[] id) {
            if (id.Length != sessionId.Length) {
                return false;
            }
            for (int n = 0; n < id.Length; n++) {
                if (id[n] != sessionId[n]) {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Session store keyed by the id string and guarded by syncRoot. Store and Find take the lock,
    /// and Evict runs only from inside Store while that lock is held.
    /// </summary>
    internal sealed class SessionCache {
        private Hashtable sessions = new Hashtable();
        private object syncRoot = new object();
        private int maxEntries = 200;

        public void Store (CachedSession session) {
            lock (syncRoot) {
                // Stores under the id key, so a session with the same id replaces the earlier
                // entry instead of adding another.
                DictionaryHelper.D(sessions, session.GetIdHex(), session);
                if (DictionaryHelper.k(sessions) > maxEntries) {
                    Evict();
                }
            }
        }

        /// <summary>
        /// A session that is found but no longer valid is cleared from the table and reported as
        /// not found.
        /// </summary>
        public CachedSession Find (byte[] sessionId) {
            lock (syncRoot) {
                string key = CachedSession.ComputeId(sessionId);
                CachedSession session = (CachedSession)DictionaryHelper.Y(sessions, key);
                if (session != null && !session.IsValid()) {
                    DictionaryHelper.D(sessions, key, null);
                    session = null;
                }
                return session;
            }
        }

        /// <summary>
        /// Makes one pass that picks the oldest session by creation time and collects the keys of
        /// invalid sessions. It then clears the oldest and all expired entries after the pass, so
        /// the table is not changed while its keys are being walked.
        /// </summary>
        private void Evict () {
            CachedSession oldest = null;
            IEnumerator keys = DictionaryHelper.O(sessions);
            ObjectList2 expired = new ObjectList2();
            while (keys.MoveNext()) {
                string key = (string)keys.Current;
                CachedSession session = (CachedSession)DictionaryHelper.Y(sessions, key);
                if (session != null) {
                    if (!session.IsValid()) {
                        expired.Add(key);
                    }
                    if (session.IsOlderThan(oldest)) {
                        oldest = session;
                    }
                }
            }
            if (oldest != null) {
                DictionaryHelper.D(sessions, oldest.GetIdHex(), null);
            }
            for (int n = 0; n < expired.Count; n++) {
                DictionaryHelper.D(sessions, (string)expired[n], null);
            }
        }
    }

    /// <summary>
    /// Last-in, first-out stack on a list, where the end of the list is the top. Pop and Peek throw
    /// PgpException 3501 when the stack is empty.
    /// </summary>
    internal sealed class ObjectStack {
        private ObjectList2 items = new ObjectList2();

        public void Push (object item) {
            items.Add(item);
        }

        public object Pop () {
            if (IsEmpty()) {
                throw new PgpException(3501, "Stack is empty.");
            }
            object top = items[GetCount() - 1];
            items.RemoveAt(GetCount() - 1);
            return top;
        }

        public object Peek () {
            if (IsEmpty()) {
                throw new PgpException(3501, "Stack is empty.");
            }
            return items[GetCount() - 1];
        }

        public int GetCount () {
            return items.Count;
        }

        public bool IsEmpty () {
            return GetCount() == 0;
        }

        public void Clear () {
            items.Clear();
        }

        /// <summary>
        /// Depth counts down from the top, so PeekAt(0) is the same item as Peek. There is no empty
        /// check, so a depth outside the stack fails in the list indexer.
        /// </summary>
        public object PeekAt (int depth) {
            return items[GetCount() - depth - 1];
        }
    }
}
