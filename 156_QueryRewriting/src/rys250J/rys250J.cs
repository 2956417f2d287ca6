/*
 * Reads and writes STUN messages. StunMessage.Parse turns wire bytes into a list of StunAttribute
 * objects, copies the username, password, realm, nonce and third-party-authorization values into
 * fields, and checks integrity and fingerprint attributes. ToBytes writes the list back out, first
 * pushing those fields into it and then appending integrity and fingerprint attributes where
 * needed. Typed helpers read and write address, lifetime, error and channel attributes.
 * StunAllocation and StunPermission store peer data and a creation time from which remaining
 * lifetime is computed. Base64EncodingStream wraps another eLm stream and returns its bytes as
 * Base64 text, carrying leftover input bytes between refills.
 */
using System;
using System.Net;

namespace rys250J {
    /// <summary>
    /// Holds one attribute as a numeric type code plus its raw value bytes, without padding;
    /// StunMessage creates these in Parse and the Set methods and serializes them in
    /// WriteAttribute.
    /// </summary>
    internal sealed class StunAttribute : eej {

        /// <summary>
        /// Attribute type code; when the high bit (32768) is set, IsComprehensionRequired reports
        /// the attribute as optional.
        /// </summary>
        private int type = 0;
        /// <summary>
        /// Value bytes only; the 4-byte header and padding are added by StunMessage.WriteAttribute,
        /// not stored here.
        /// </summary>
        private byte[] data;

        //パラメータなしのコンストラクタ
        public StunAttribute() {
            type = 0;
            data = new byte[0];
        }
        //引数のあるコンストラクタ
        public StunAttribute(int _variable, byte[] _data) {
            // The array reference is kept as passed, so later in-place edits by the caller show
            // through; StunMessage passes null here and then calls SetData right away.
            type = _variable;
            data = _data;
        }


        //-----public-----

        public int GetAttributeType() {
            int value = type;
            return value;
        }

        public void SetAttributeType(int value) {
            type = value;
        }

        public int GetLength() {
            // This is the unpadded value length that WriteAttribute puts in the header, e.g. 5 for
            // a 5-byte value even though 8 bytes go on the wire.
            int length = data.Length;
            return length;
        }

        public byte[] GetData() {
            byte[] value = data;
            return value;
        }

        public void SetData(byte[] value) {
            // Passes the whole array to the three-argument overload; a null value throws here when
            // Length is read.
            this.SetData(value, 0, value.Length);
        }

        public void SetData(byte[] value, int offset, int count) {
            // Unlike the constructor, this path stores the result of XYn.q over the given range
            // instead of the argument itself.
            data = XYn.q(value, offset, count);
        }

        public string GetName() {
            string name = GetAttributeName(type);
            return name;
        }

        public bool IsComprehensionRequired() {
            // Types with the high bit clear are comprehension-required: 8 gives true, while 32808
            // gives false because 32808 & 32768 is 32768.
            bool required = (type & 32768) == 0;
            return required;
        }

        public override object Clone() {
            // The clone gets the same data array reference, so in-place byte edits are shared,
            // while SetData on either one replaces only that object's array.
            object copy = new StunAttribute(type, data);
            return copy;
        }

        /// <summary>
        /// Maps a type code to a display name. Several codes share "Reserved", both 32 and 32800
        /// map to "XOR Mapped Address", and unlisted codes, including 28 which Parse handles,
        /// return "Unassigned".
        /// </summary>
        public static string GetAttributeName(int attributeType) {
            string name;

            int i = attributeType;
            switch (i) {

            case 0:
                name = "Reserved";
                break;
            case 2:
                name = "Response Address";
                break;
            case 1:
                name = "Mapped Address";
                break;
            case 3:
                name = "Change Address";
                break;
            case 5:
                name = "Changed Address";
                break;
            case 4:
                name = "Source Address";
                break;
            case 6:
                name = "Username";
                break;
            case 7:
                name = "Password";
                break;
            case 8:
                name = "Message Integrity";
                break;
            case 9:
                name = "Error Code";
                break;
            case 10:
                name = "Unknown Attributes";
                break;
            case 11:
                name = "Reflected From";
                break;
            case 12:
                name = "Channel Number";
                break;
            case 13:
                name = "Lifetime";
                break;
            case 14:
                name = "Reserved";
                break;
            case 15:
                name = "Magic Cookie";
                break;
            case 16:
                name = "Bandwidth";
                break;
            case 17:
                name = "Reserved";
                break;
            case 18:
                name = "XOR Peer Address";
                break;
            case 19:
                name = "Data";
                break;
            case 20:
                name = "Realm";
                break;
            case 21:
                name = "Nonce";
                break;
            case 22:
                name = "XOR Relayed Address";
                break;
            case 23:
                name = "Request Address Type";
                break;
            case 24:
                name = "Even Port";
                break;
            case 25:
                name = "Request Transport";
                break;
            case 26:
                name = "Do Not Fragment";
                break;
            case 27:
                name = "OAuth Access Token";
                break;
            case 32:
                name = "XOR Mapped Address";
                break;
            case 33:
                name = "Timer Val";
                break;
            case 34:
                name = "Reservation-Token";
                break;
            case 35:
                name = "XOR Reflected From";
                break;
            case 36:
                name = "Priority";
                break;
            case 37:
                name = "Use Candidate";
                break;
            case 38:
                name = "Padding";
                break;
            case 39:
                name = "Response Port";
                break;
            case 40:
            case 41:
                name = "Reserved";
                break;
            case 42:
                name = "Connection ID";
                break;
            case 48:
                name = "ICMP";
                break;
            case 32800:
                name = "XOR Mapped Address";
                break;
            case 32802:
                name = "Software";
                break;
            case 32803:
                name = "Alternate Server";
                break;
            case 32804:
                name = "Refresh Interval";
                break;
            case 32806:
                name = "Reserved";
                break;
            case 32807:
                name = "Cache Timeout";
                break;
            case 32808:
                name = "Fingerprint";
                break;
            case 32809:
                name = "ICE Controlled";
                break;
            case 32810:
                name = "ICE Controlling";
                break;
            case 32811:
                name = "Response Origin";
                break;
            case 32812:
                name = "Other Address";
                break;
            case 32813:
                name = "ECN-CHECK STUN";
                break;
            case 32814:
                name = "Third Party Authorization";
                break;
            case 49152:
                name = "CISCO-STUN-FLOWDATA";
                break;
            default:
                name = "Unassigned";
                break;
            }

            return name;
        }

        /// <summary>
        /// Gives only the type name, not the value bytes.
        /// </summary>
        public override string ToString() {
            string text = this.GetName();
            return text;
        }
    }
}

namespace rys250J {

    /// <summary>
    /// Keeps a STUN message as a header (type, transaction id) plus an ordered attribute list, with
    /// frequently used attribute values mirrored into byte-array fields that ToBytes copies back
    /// into the list.
    /// </summary>
    internal sealed class StunMessage {

        /// <summary>
        /// Type 1 is the default after construction and Reset.
        /// </summary>
        private int messageType = 1;
        /// <summary>
        /// Parse stores 16 bytes in classic mode and 12 otherwise; ReadXorAddress indexes its first
        /// 12 bytes for non-IPv4 addresses.
        /// </summary>
        private byte[] transactionId = EmptyBytes;
        /// <summary>
        /// Order matters: ToBytes writes attributes in list order, and Find/Remove act on the first
        /// match.
        /// </summary>
        private eLF attributes = new eLF();
        private byte[] username = EmptyBytes;
        private byte[] password = EmptyBytes;
        private byte[] realm = EmptyBytes;
        private byte[] nonce = EmptyBytes;
        private byte[] thirdPartyAuthorization = EmptyBytes;
        /// <summary>
        /// Optional precomputed key for ComputeMessageIntegrityKey; ToBytes clears it after it
        /// appends an integrity attribute.
        /// </summary>
        private byte[] messageIntegrityKey = EmptyBytes;
        /// <summary>
        /// Set by Parse when an integrity or fingerprint check fails or an expected integrity
        /// attribute is absent; empty means no such problem was recorded.
        /// </summary>
        private string errorReason = "";


        //フィールドの初期化
        public StunMessage() {
            Reset();
        }

        /// <summary>
        /// Linear scan that stops at the first attribute whose type matches.
        /// </summary>
        public bool HasAttribute(int attributeType) {
            int index = 0;
            while (index < attributes.Count) {
                StunAttribute attribute = (StunAttribute)attributes[index];
                if (attribute.GetAttributeType() == attributeType) {
                    return true;
                }
                index++;
            }
            return false;
        }

        //フィールドの値を送る
        public int GetMessageType() {
            int value = messageType;
            return value;
        }

        //フィールドに値を代入
        public void SetMessageType(int value) {
            messageType = value;
        }

        //フィールドの値を送る
        public byte[] GetTransactionId() {
            byte[] value = transactionId;
            return value;
        }

        //フィールドに値を代入
        public void SetTransactionId(byte[] value) {
            // Stored without copying.
            transactionId = value;
        }

        //フィールドの値を送る
        public eLF GetAttributes() {
            // Returns the live list, so attributes added or removed by callers change what ToBytes
            // writes.
            eLF value = attributes;
            return value;
        }

        /// <summary>
        /// Reset comes first so the attribute list starts empty and messageIntegrityKey and
        /// errorReason keep their reset values rather than the source's. The transaction id array
        /// is shared, and the attributes are cloned, but each clone still refers to the source's
        /// value arrays.
        /// </summary>
        public void CopyFrom(StunMessage source) {
            Reset();
            messageType = source.GetMessageType();
            transactionId = source.GetTransactionId();

            eLF sourceAttributes = source.GetAttributes();
            int index = 0;
            while (index < sourceAttributes.Count) {
                StunAttribute attribute = (StunAttribute)sourceAttributes[index];
                attributes.Add(attribute.Clone());
                index++;
            }

            nonce = XYn.nmw(source.GetNonce());
            this.realm = XYn.nmw(source.GetRealm());
            username = XYn.nmw(source.GetUsername());
            password = XYn.nmw(source.GetPassword());
            thirdPartyAuthorization = XYn.nmw(source.GetThirdPartyAuthorization());
        }

        //フィールドの初期化
        public void Reset() {
            messageType = 1;
            transactionId = EmptyBytes;
            attributes = new eLF();
            username = EmptyBytes;
            password = EmptyBytes;
            this.realm = EmptyBytes;
            nonce = EmptyBytes;
            thirdPartyAuthorization = EmptyBytes;
            messageIntegrityKey = EmptyBytes;
            errorReason = "";
        }

        /// <summary>
        /// Rebuilds this message from wire bytes. A bad message type or length throws htc, while
        /// integrity and fingerprint problems only set errorReason, which callers read through
        /// GetValidationError. A non-null, non-empty key turns on the HMAC checks and the
        /// requirement that an integrity attribute be present.
        /// </summary>
        public void Parse(byte[] message, bool classic, byte[] key) {
            this.Reset();
            eAS reader = new eAS(message);
            bool hasIntegrity = false;

            // Only the low 16 bits are kept as the type.
            this.messageType = (reader.P() & 65535);
            if (!this.IsValidMessageType(this.messageType, classic)) {
                throw new htc(2006, "Invalid STUN message type value:" + this.messageType);
            }
            int length;
            // The header's length field must equal reader.q() minus the 20-byte header, otherwise
            // htc code 2007 is thrown.
            if (reader.q() - 20 != (length = (reader.P() & 65535))) {
                throw new htc(2007, "Invalid STUN message length.");
            }
            this.transactionId = reader.nwH(16);
            // In non-classic mode the first 4 of the 16 bytes are dropped, leaving a 12-byte
            // transaction id.
            if (!classic) {
                this.transactionId = XYn.q(this.transactionId, 4, 12);
            }
            this.attributes.Clear();
            while (reader.A() > 0) {
                int attributeType = reader.P() & 65535;
                int attributeLength = reader.P() & 65535;
                byte[] data = reader.nwH(attributeLength);
                // Values are padded to a 4-byte boundary and the padding is skipped here, not
                // stored: length 5 skips 3 bytes, length 8 skips none.
                if (attributeLength % 4 != 0) {
                    reader.nwH(4 - attributeLength % 4);
                }
                // Each attribute, including the integrity and fingerprint ones, goes into the list
                // before its check runs, so it is still present after a failed check.
                this.attributes.Add(new StunAttribute(attributeType, data));
                switch (attributeType) {
                case 6:

                    this.username = data;
                    break;
                case 7:

                    this.password = data;
                    break;

                case 20:

                    this.realm = data;
                    break;

                case 21:

                    this.nonce = data;
                    break;

                // A second eAS over the same bytes receives offset 2 and reader.r() - 20. The
                // HMAC-SHA1 input is the first reader.r() - 24 bytes of copy.h(), which leaves out
                // a 4-byte attribute header plus a 20-byte SHA-1 value.
                case 8: {
                    hasIntegrity = true;

                    eAS copy = new eAS(message);
                    copy.j(2, reader.r() - 20);
                    byte[] expected = StunMessage.ComputeHmac(copy.h(), 0, reader.r() - 24,
                        key, classic, "HMACSHA1");

                    // On a mismatch parsing stops at once, so attributes after this one are never
                    // read.
                    if (!XYc.ee(data, expected)) {
                        this.errorReason = "INVALID MESSAGE-INTEGRITY value.";
                        return;
                    }
                    break;
                }
                case 32814:

                    this.thirdPartyAuthorization = data;
                    break;

                case 28: {
                    hasIntegrity = true;
                    // Stays equal to the length when it is a multiple of 4, e.g. a 32-byte SHA-256
                    // value gives 32, so the hashed span is reader.r() - 36.
                    int paddedLength = attributeLength + attributeLength % 4;

                    eAS copy = new eAS(message);
                    copy.j(2, reader.r() - 20);
                    byte[] expected = StunMessage.ComputeHmac(copy.h(), 0,
                        reader.r() - paddedLength - 4, key, classic, "HMAC256");

                    if (!XYc.ee(data, expected)) {
                        this.errorReason = "INVALID MESSAGE-INTEGRITY-SHA256 value.";
                        return;
                    }
                    break;
                }
                // The checksum from hiV is taken over reader.N(0, reader.r() - 8), is masked to 32
                // bits and XORed with the same constant that ToBytes uses, and is then compared
                // with the value read by XYn.b.
                case 32808: {
                    eAS copy = new eAS(message);
                    copy.j(2, reader.r() - 20);

                    hiV crc = new hiV();
                    crc.G(reader.N(0, reader.r() - 8));

                    int fingerprint = (int)(crc.nnt() & 4294967295L)
                        ^ 1398035790;

                    if (XYn.b(data, 0, data.Length) != fingerprint) {
                        this.errorReason = "INVALID FINGERPRINT value.";
                    }
                    else if (key != null && key.Length != 0 && !hasIntegrity) {
                        this.errorReason = "MESSAGE-INTEGRITY/MESSAGE-INTEGRITY-SHA256 expected but not exists.";
                    }
                    // Parsing always ends at the fingerprint, whether it passes or fails, so any
                    // attribute after it is ignored.
                    return;
                }
                default:
                    break;
                }
            }
            // Reaching the end without an integrity attribute while a key was supplied is recorded
            // as an error.
            if (key != null && key.Length != 0 && !hasIntegrity)
            {
                this.errorReason = "MESSAGE-INTEGRITY/MESSAGE-INTEGRITY-SHA256 expected but not exists.";
            }
        }

        /// <summary>
        /// Serializes the header and then the attributes in list order. Integrity and fingerprint
        /// attributes added here are written straight to the output, not put in the list, so
        /// repeated calls do not pile them up. Password attributes (type 7) are never written.
        /// </summary>
        public byte[] ToBytes(bool classic) {
            int length = 0;
            bool hasIntegrity = false;
            // Classic mode starts as true, so it never appends a fingerprint; non-classic mode
            // appends one unless the list already has type 32808.
            bool hasFingerprint = classic;
            // SetAttribute ignores empty arrays, so empty fields add nothing, while non-empty ones
            // overwrite any existing attribute of that type.
            this.SetAttribute(6, this.username);
            this.SetAttribute(20, this.realm);
            this.SetAttribute(21, this.nonce);
            eAS writer = new eAS(1024);
            writer.nwE(this.messageType);
            // A zero placeholder is written where the length goes; the later writer.j(2, ...)
            // calls target this offset.
            writer.nwE(0);
            if (!classic)
            {
                // This 4-byte value plus a 12-byte transaction id keeps the header at 20 bytes (2
                // + 2 + 4 + 12); classic mode gets 20 from a 16-byte id instead.
                writer.nwQ(554869826);
            }
            writer.nwf(this.transactionId);
            for (int i = 0; i < this.attributes.Count; i++)
            {
                StunAttribute attribute = (StunAttribute)this.attributes[i];
                if (attribute.GetAttributeType() == 8)
                {
                    hasIntegrity = true;
                }
                if (!classic)
                {
                    if (attribute.GetAttributeType() == 32808)
                    {
                        hasFingerprint = true;
                    }
                }
                if (attribute.GetAttributeType() != 7)
                {
                    this.WriteAttribute(writer, attribute);
                }
            }
            length = writer.q() - 20;
            // Integrity is needed only with a non-empty username plus either a non-empty password
            // or an attribute of type 27 in the list.
            bool needsIntegrity = this.username != null && this.username.Length > 0
                && (this.password != null && this.password.Length > 0 || this.HasAttribute(27));
            if (needsIntegrity)
            {
                if (!hasIntegrity)
                {
                    // Reserves 24 bytes for the integrity attribute about to be appended (4-byte
                    // header + 20-byte HMAC), so the HMAC covers a length that already counts it;
                    // e.g. 40 bytes of attributes become 64.
                    length += 24;
                }
                writer.j(2, length);
            }
            else
            {
                // A header-only message keeps its zero placeholder.
                if (writer.q() > 20)
                {
                    writer.j(2, length);
                }
            }
            if (!hasIntegrity && needsIntegrity)
            {
                StunAttribute integrity = new StunAttribute();
                integrity.SetAttributeType(8);
                byte[] key = StunMessage.ComputeMessageIntegrityKey(this.GetRealm(), this.GetUsername(), this.GetPassword(), this.GetMessageIntegrityKey(), classic);
                // The HMAC is taken over everything written so far, header and attributes, but not
                // the integrity attribute itself.
                byte[] data = StunMessage.ComputeHmac(writer.T(), 0, writer.q(), key, classic, "HMACSHA1");
                integrity.SetData(data);
                this.WriteAttribute(writer, integrity);
                // The stored key is used for one message only; a later call derives the key from
                // realm, username and password unless a new key is set.
                this.SetMessageIntegrityKey(StunMessage.EmptyBytes);
            }
            if (!hasFingerprint)
            {
                // The length must include the 8-byte fingerprint attribute (4 header + 4 value)
                // before the checksum is computed, e.g. 64 becomes 72.
                length = writer.q() - 20 + 8;
                writer.j(2, length);
                StunAttribute fingerprintAttribute = new StunAttribute();
                fingerprintAttribute.SetAttributeType(32808);

                hiV crc = new hiV();
                crc.G(writer.T());

                // Same mask and XOR constant as the check in Parse, so a message this method
                // writes passes that check.
                int fingerprint = (int)(crc.nnt() & 4294967295L) ^ 1398035790;

                eAS fingerprintWriter = new eAS(4);
                fingerprintWriter.nwQ(fingerprint);
                fingerprintAttribute.SetData(fingerprintWriter.T());
                this.WriteAttribute(writer, fingerprintAttribute);
            }
            byte[] result = writer.T();
            return result;
        }

        /// <summary>
        /// Reports an error whenever an attribute of type 9 is present, whatever its contents.
        /// </summary>
        public bool HasError() {
            bool result = this.HasAttribute(9);
            return result;
        }


        public string GetErrorReasonPhrase() {
            // One-element array used as an out slot; only the phrase is returned here.
            int[] code = new int[1];
            string result = this.ReadErrorCode(code);
            return result;
        }


        public int GetErrorCode() {
            int[] code = new int[1];
            this.ReadErrorCode(code);
            int result = code[0];
            return result;
        }


        /// <summary>
        /// Without type 9, code is 0 and the phrase is empty. Otherwise bits 8–10 of reader.c()
        /// give the class and the low 8 bits the number: a value of 1025 (0x401) gives class 4,
        /// number 1, code 401.
        /// </summary>
        private string ReadErrorCode(int[] code) {
            string result;
            if (!this.HasError()) {
                code[0] = 0;
                result = "";
            }
            else 
            {
                eAS reader = new eAS(this.GetRequiredAttribute(9, "Error code"));
                int value = reader.c();
                int errorClass = (value & 1792) >> 8;
                int number = value & 255;
                code[0] = errorClass * 100 + number;
                // The phrase comes from the next reader.q() - 4 bytes, converted by XYn.nHv.
                result = XYn.nHv(reader.nwH(reader.q() - 4));
            }
            return result;
        }



        public byte[] GetUsername() {
            byte[] value = username;
            return value;
        }
        
        public void SetUsername(byte[] value) {
            username = value;
        }

        public byte[] GetPassword() {
            byte[] value = password;
            return value;
        }
        public void SetPassword(byte[] value) {
            password = value;
        }

        public byte[] GetRealm() {
            byte[] value = this.realm;
            return value;
        }
        public void SetRealm(byte[] value) {
            this.realm = value;
        }


        public byte[] GetNonce() {
            byte[] value = nonce;
            return value;
        }
        public void SetNonce(byte[] value) {
            nonce = value;
        }

        public byte[] GetThirdPartyAuthorization() {
            byte[] value = thirdPartyAuthorization;
            return value;
        }
        public void SetThirdPartyAuthorization(byte[] value) {
            thirdPartyAuthorization = value;
        }

        public byte[] GetMessageIntegrityKey() {
            byte[] value = messageIntegrityKey;
            return value;
        }
        public void SetMessageIntegrityKey(byte[] value) {
            messageIntegrityKey = value;
        }


        /// <summary>
        /// Empty unless Parse recorded an integrity, fingerprint or missing-integrity problem.
        /// </summary>
        public string GetValidationError() {
            string value = this.errorReason;
            return value;
        }


        /// <summary>
        /// port[0] receives the port when port is non-null; the result is "" when the attribute is
        /// absent.
        /// </summary>
        public string GetChangedAddress(int[] port) {
            string ans = this.ReadAddress(5, "Changed address", port);
            return ans;
        }

        public string GetMappedAddress(int[] port) {
            string ans = this.ReadAddress(1, "Mapped address", port);
            return ans;
        }

        public string GetAlternateServer(int[] port) {
            string ans = this.ReadAddress(32803, "Alternate server", port);
            return ans;
        }

        /// <summary>
        /// Type 32 is tried first, and type 32800 is read only when XYn.nHS holds for that result.
        /// </summary>
        public string GetXorMappedAddress(int[] port) {
            string address = this.ReadXorAddress(32, "XOR Mapped address", port);
            if (XYn.nHS(address)) {
                address = this.ReadXorAddress(32800, "XOR Mapped address", port);
            }
            return address;
        }
        
        /// <summary>
        /// The flag value is 4 to change the IP, 2 to change the port, and 6 for both; it replaces
        /// any existing type 3 attribute.
        /// </summary>
        public void SetChangeRequest(bool changeIp, bool changePort) {
            int flags = 0;
            if (changeIp) {
                flags |= 4;
            }
            if (changePort) {
                flags |= 2;
            }
            eAS writer = new eAS();
            writer.nwQ(flags);
            this.SetAttribute(3, writer.T());
        }


        /// <summary>
        /// The first reader.P() value is skipped, the port is masked to 16 bits, and the remaining
        /// reader.q() - 4 bytes are formatted. FormatIPv4 returns null for anything but 4 bytes, so
        /// a 16-byte address gives null here.
        /// </summary>
        private string ReadAddress(int attributeType, string attributeName, int[] port) {
            if (!this.HasAttribute(attributeType)) {
                return "";
            }
            eAS reader = new eAS(this.GetRequiredAttribute(attributeType, attributeName));
            reader.P();
            if (port != null) {
                port[0] = (reader.P() & 65535);
            }
            return this.FormatIPv4(reader.nwH(reader.q() - 4));
        }


        /// <summary>
        /// Undoes the XOR encoding: 8466 is the top 16 bits of 554869826 (0x2112A442 gives 0x2112),
        /// so a wire port of 11396 (0x2C84) decodes to 3478 (0x0D96). Returns "" when the attribute
        /// is absent.
        /// </summary>
        public string ReadXorAddress(int attributeType, string attributeName, int[] port) {
            if (!this.HasAttribute(attributeType)) {
                return "";
            }
            eAS reader = new eAS(this.GetRequiredAttribute(attributeType, attributeName));
            reader.s();
            byte family = reader.s();
            int xorPort = (reader.P() & 65535);
            if (port != null) {
                port[0] = (xorPort ^ 8466) & 65535;
            }
            // Family 1 is a 4-byte address XORed with the full 32-bit value; the result is split
            // into bytes from most significant to least.
            if (family == 1) {
                int xorAddress = reader.c();
                int address = xorAddress ^ 554869826;
                byte[] array = new byte[4];
                array[0] = (byte)(address >> 24 & 255);
                array[1] = (byte)(address >> 16 & 255);
                array[2] = (byte)(address >> 8 & 255);
                array[3] = (byte)(address & 255);
                return this.FormatIPv4(array);
            }
            // Other families are handled as 16-byte addresses: the first word is XORed with the
            // same constant and the other 12 bytes with transactionId[0..11], which needs at least
            // 12 id bytes.
            byte[] array2 = new byte[16];
            int firstWord = reader.c() ^ 554869826;
            XYn.O((long)firstWord, array2, 0, 4);
            for (int i = 0; i < 12; i++) {
                array2[i + 4] = (byte)(reader.s() ^ this.transactionId[i]);
            }
            return new IPAddress(array2).ToString();
        }


        /// <summary>
        /// Throws htc 2005 when the attribute is absent.
        /// </summary>
        public string GetSoftware() {
            string software = XYn.nHQ(this.GetRequiredAttribute(32802, "Software"));
            return software;
        }

        public int GetLifetime() {
            byte[] data = this.GetRequiredAttribute(13, "Lifetime");
            // Big-endian decode: bytes 0, 0, 2, 88 give 600; throws if the value is shorter than 4
            // bytes.
            int lifetime = (int)data[0] << 24 | (int)data[1] << 16 | (int)data[2] << 8 | (int)data[3];
            return lifetime;
        }

        public byte[] GetDataAttribute() {
            byte[] data = this.GetRequiredAttribute(19, "Data Indication");
            return data;
        }

        private byte[] GetRequiredAttribute(int attributeType, string attributeName) {
            byte[] data = this.GetAttributeData(attributeType, attributeName, true);
            return data;
        }

        /// <summary>
        /// A missing attribute throws htc 2005 with the given name when required, and otherwise
        /// yields the shared EmptyBytes.
        /// </summary>
        private byte[] GetAttributeData(int attributeType, string attributeName, bool required) {
            StunAttribute attribute = this.FindAttribute(attributeType);
            if (attribute == null) {
                if (required) {
                    throw new htc(2005, attributeName + " cannot be found in the response.");
                }
                return StunMessage.EmptyBytes;
            }
            else {
                return attribute.GetData();
            }
        }

        public void SetXorAddress(int attributeType, string address, int port) {
            this.SetXorAddress(attributeType, address, port, false);
        }

        /// <summary>
        /// The address must be a dotted IPv4 string; ParseIPv4 returns null for anything else, and
        /// EncodeXorAddress then throws when it indexes that null array. _is_ignored is passed
        /// through to SetAttribute.
        /// </summary>
        public void SetXorAddress(int _const_label, string _ip, int _trans_port, bool _is_ignored) {
            this.SetAttribute(_const_label, StunMessage.EncodeXorAddress(this.ParseIPv4(_ip), _trans_port), _is_ignored);
        }

        public void SetAttribute(int _const_label, byte[] _value_data) {
            this.SetAttribute(_const_label, _value_data, false);
        }

        /// <summary>
        /// Null or empty data is silently skipped, so this cannot clear an attribute. With
        /// _is_ignored true a new attribute is always appended, even if one of that type exists,
        /// giving duplicates; otherwise the first match is updated in place.
        /// </summary>
        public void SetAttribute(int _const_label, byte[] _value_data, bool _is_ignored) {
            if (_value_data != null && _value_data.Length != 0) {
                StunAttribute attribute = null;
                if (!_is_ignored) {
                    attribute = this.FindAttribute(_const_label);
                }
                if (attribute == null)
                {
                    attribute = new StunAttribute(_const_label, null);
                    attributes.Add(attribute);
                }
                attribute.SetData(_value_data);
            }
        }


        /// <summary>
        /// Unlike SetAttribute, this accepts a zero-length value, for attributes that carry no
        /// data.
        /// </summary>
        public void SetEmptyAttribute(int attributeType) {
            StunAttribute attribute = this.FindAttribute(attributeType);
            if (attribute == null) {
                attribute = new StunAttribute(attributeType, null);
                attributes.Add(attribute);
            }
            attribute.SetData(StunMessage.EmptyBytes);
        }

        public void SetLifetime(int lifetime) {
            byte[] array = new byte[4];
            // Big-endian encoding that matches GetLifetime: 600 becomes 0, 0, 2, 88.
            array[0] = (byte)(255 & lifetime >> 24);
            array[1] = (byte)(255 & lifetime >> 16);
            array[2] = (byte)(255 & lifetime >> 8);
            array[3] = (byte)(255 & lifetime);
            this.SetAttribute(13, array);
        }

        public void SetChannelNumber(int channel) {
            byte[] array = new byte[4];
            // The channel goes in the first two bytes with two zero bytes after it: 16384 (0x4000)
            // becomes 64, 0, 0, 0.
            array[0] = (byte)(255 & channel >> 8);
            array[1] = (byte)(255 & channel);
            array[2] = 0;
            array[3] = 0;
            this.SetAttribute(12, array);
        }

        /// <summary>
        /// Removes only the first attribute of that type, so duplicates added with _is_ignored stay
        /// in the list.
        /// </summary>
        public void RemoveAttribute(int attributeType) {
            int found = -1;
            int i = 0;
            while (i < this.attributes.Count) {
                StunAttribute attribute = (StunAttribute)this.attributes[i];
                if (attribute.GetAttributeType() == attributeType) {
                    found = i;
                    break;
                }
                i++;
            }
            if (found != -1) {
                this.attributes.RemoveAt(found);
            }
        }

        /// <summary>
        /// Builds the 8-byte IPv4 form: zero, family 1, XORed port, then address bytes XORed with
        /// 33, 18, 164, 66. Those are the four bytes of 554869826 (0x21, 0x12, 0xA4, 0x42),
        /// matching the IPv4 branch of ReadXorAddress; address needs at least 4 bytes.
        /// </summary>
        private static byte[] EncodeXorAddress(byte[] address, int port) {
            byte[] array = new byte[8];
            array[0] = 0;
            array[1] = 1;
            int xorPort = (port ^ 8466) & 65535;
            array[2] = (byte)(xorPort >> 8 & 255);
            array[3] = (byte)(xorPort & 255);
            array[4] = (byte)(address[0] ^ 33);
            array[5] = (byte)(address[1] ^ 18);
            array[6] = (byte)(address[2] ^ 164);
            array[7] = (byte)(address[3] ^ 66);
            return array;
        }

        /// <summary>
        /// Chooses the HMAC key in this order: classic mode uses the password; a non-empty stored
        /// key gives its first 16 bytes; an empty realm uses the password. Otherwise builder
        /// receives username, ":", realm, ":", password in that order, and edS.q("md5", ...) is
        /// applied to builder.s().
        /// </summary>
        public static byte[] ComputeMessageIntegrityKey(byte[] realm, byte[] username, byte[] password, byte[] key, bool classic) {
            XYc builder;
            byte[] array;
            byte[] result;
            if (classic) {
                result = password;
            }
            else if ( (key != null) && (key.Length > 0) ) {
                result = XYn.q(key, 0, 16);
            }
            else if (realm == null || realm.Length == 0) {
                result = password;
            }
            else {
                builder = new XYc();
                builder.W(username);
                builder.k(":");
                builder.W(realm);
                builder.k(":");
                builder.W(password);
                array = edS.q("md5", builder.s());
                result = array;
            }
            return result;
        }

        /// <summary>
        /// In classic mode a zero array of 64 - count % 64 bytes is passed to builder.W after the
        /// data, e.g. count 84 adds 44 zero bytes; edS.V then runs with the given algorithm name,
        /// key and builder.s().
        /// </summary>
        public static byte[] ComputeHmac(byte[] data, int offset, int count, byte[] key, bool classic, string algorithm) {
            XYc builder = new XYc();
            builder.s(data, offset, count);
            if (classic && count % 64 != 0) {
                builder.W(new byte[64 - count % 64]);
            }
            byte[] array = edS.V(algorithm, key, builder.s());
            return array;
        }

        /// <summary>
        /// Writes type, then the unpadded length, then the value, then zero padding to a 4-byte
        /// boundary: a 5-byte value gets length 5 and 3 zero bytes.
        /// </summary>
        private void WriteAttribute(eAS writer, StunAttribute attribute) {
            int length = attribute.GetLength();
            writer.nwE(attribute.GetAttributeType());
            writer.nwE(length);
            writer.nwf(attribute.GetData());
            if (length % 4 != 0) {
                writer.nwf(new byte[4 - length % 4]);
            }
        }

        private string FormatIPv4(byte[] address) {
            if (address == null || address.Length != 4) 
            {
                return null;
            }
            string text = "";
            for (int i = 0; i < address.Length; i++) 
            {
                if (text.Length > 0) 
                {
                    text += ".";
                }
                text += (int) ((byte)(address[i] & 255));
            }
            return text;
        }

        private byte[] ParseIPv4(string address) {
            if (address == null)
            {
                return null;
            }
            byte[] array;
            try {
                string[] parts = XYn.ls(address, ".");
                if (parts.Length != 4) {
                    array = null;
                }
                else {
                    array = new byte[4];
                    for (int i = 0; i < parts.Length; i++) {
                        int num = int.Parse(parts[i]);
                        
                        if (0 > num || (255 < num) )
                        {
                            array = null;
                            break;
                        }
                        array[i] = (byte)(num & 255);
                    }
                }
            }
            catch (System.Exception)
            {
                array = null;
            }
            return array;
        }

        private bool IsValidMessageType(int type, bool classic) {
            bool result;
            if (classic)
            {
                // Classic mode accepts only these six type codes.
                result = (type == 1 || type == 257 || type == 273 || type == 2 || type == 258 || type == 274);
            }
            else 
            {
                // Non-classic mode accepts a type when any one of the five Xig checks passes.
                result = (Xig.kq(type) || Xig.P(type) || Xig.r(type) || Xig.kk(type) || Xig.kc(type));
            }
            return result;
        }

        /// <summary>
        /// Returns the first matching attribute as the live list entry, or null when none matches.
        /// </summary>
        public StunAttribute FindAttribute(int attributeType) {
            int i = 0;
            while (i < this.attributes.Count) 
            {
                StunAttribute attribute = (StunAttribute)this.attributes[i];
                if (attribute.GetAttributeType() == attributeType)
                {
                    return attribute;
                }
                i++;
            }
            return null;
        }

        /// <summary>
        /// One shared instance used as the default for every byte-array field, so getters can
        /// return this same array from many messages.
        /// </summary>
        public static byte[] EmptyBytes = eBg.elh;
    }
}

namespace rys250J
{
    /// <summary>
    /// Stores allocation data set by callers and computes remaining lifetime against a fixed
    /// 600-unit window.
    /// </summary>
    internal sealed class StunAllocation : eej
    {
        private string address;

        private int port;

        private string relayedAddress;

        private long createdTime;

        private bool active;

        public string GetAddress()
        {
            string value = this.address;
            return value;
        }

        public void SetAddress(string value)
        {
            this.address = value;
        }

        public int GetPort()
        {
            int value = this.port;
            return value;
        }

        public void SetPort(int value)
        {
            this.port = value;
        }

        public string GetRelayedAddress()
        {
            string value = this.relayedAddress;
            return value;
        }

        public void SetRelayedAddress(string value)
        {
            this.relayedAddress = value;
        }

        public void SetCreatedTime(long value)
        {
            this.createdTime = value;
        }

        /// <summary>
        /// createdTime must be in the same units as XWP.V() / 1000. With createdTime 5000 and
        /// XWP.V() 5,200,000, the result is 5000 + 600 - 5200 = 400, and it goes negative after
        /// expiry.
        /// </summary>
        public int GetRemainingLifetime()
        {
            int remaining = (int)(this.createdTime + 600L - XWP.V() / 1000L);
            return remaining;
        }

        public bool IsActive()
        {
            bool value = this.active;
            return value;
        }

        public void SetActive(bool value)
        {
            this.active = value;
        }
    }

    /// <summary>
    /// Same pattern as StunAllocation but with a 300-unit window and an installed flag.
    /// </summary>
    internal sealed class StunPermission : eej
    {
        private string peerAddress;

        private long createdTime;

        private bool installed;

        public string GetPeerAddress()
        {
            string value = this.peerAddress;
            return value;
        }

        public void SetPeerAddress(string value)
        {
            this.peerAddress = value;
        }

        public int GetRemainingLifetime()
        {
            // Example: createdTime 5000 and XWP.V() 5,200,000 give 5000 + 300 - 5200 = 100.
            int remaining = (int)(this.createdTime + 300L - XWP.V() / 1000L);
            return remaining;
        }

        public void SetCreatedTime(long value)
        {
            this.createdTime = value;
        }

        public bool IsInstalled()
        {
            bool value = this.installed;
            return value;
        }

        public void SetInstalled(bool value)
        {
            this.installed = value;
        }
    }
}

namespace rys250J {

    /// <summary>
    /// Pull-based encoder: each ZS call returns one byte of Base64 text, refilling an internal
    /// buffer from the inner stream through Fill whenever it runs out.
    /// </summary>
    internal sealed class Base64EncodingStream : eLm {
        /// <summary>
        /// Standard Base64 alphabet; the static constructor fills index 0 with 'A' through index 63
        /// with '/'.
        /// </summary>
        private static char[] Alphabet;
        static Base64EncodingStream() {
            Alphabet = new char[64];
            int index = 0;
            Alphabet[index++] = 'A';
            Alphabet[index++] = 'B';
            Alphabet[index++] = 'C';
            Alphabet[index++] = 'D';
            Alphabet[index++] = 'E';
            Alphabet[index++] = 'F';
            Alphabet[index++] = 'G';
            Alphabet[index++] = 'H';
            Alphabet[index++] = 'I';
            Alphabet[index++] = 'J';
            Alphabet[index++] = 'K';
            Alphabet[index++] = 'L';
            Alphabet[index++] = 'M';
            Alphabet[index++] = 'N';
            Alphabet[index++] = 'O';
            Alphabet[index++] = 'P';
            Alphabet[index++] = 'Q';
            Alphabet[index++] = 'R';
            Alphabet[index++] = 'S';
            Alphabet[index++] = 'T';
            Alphabet[index++] = 'U';
            Alphabet[index++] = 'V';
            Alphabet[index++] = 'W';
            Alphabet[index++] = 'X';
            Alphabet[index++] = 'Y';
            Alphabet[index++] = 'Z';
            Alphabet[index++] = 'a';
            Alphabet[index++] = 'b';
            Alphabet[index++] = 'c';
            Alphabet[index++] = 'd';
            Alphabet[index++] = 'e';
            Alphabet[index++] = 'f';
            Alphabet[index++] = 'g';
            Alphabet[index++] = 'h';
            Alphabet[index++] = 'i';
            Alphabet[index++] = 'j';
            Alphabet[index++] = 'k';
            Alphabet[index++] = 'l';
            Alphabet[index++] = 'm';
            Alphabet[index++] = 'n';
            Alphabet[index++] = 'o';
            Alphabet[index++] = 'p';
            Alphabet[index++] = 'q';
            Alphabet[index++] = 'r';
            Alphabet[index++] = 's';
            Alphabet[index++] = 't';
            Alphabet[index++] = 'u';
            Alphabet[index++] = 'v';
            Alphabet[index++] = 'w';
            Alphabet[index++] = 'x';
            Alphabet[index++] = 'y';
            Alphabet[index++] = 'z';
            Alphabet[index++] = '0';
            Alphabet[index++] = '1';
            Alphabet[index++] = '2';
            Alphabet[index++] = '3';
            Alphabet[index++] = '4';
            Alphabet[index++] = '5';
            Alphabet[index++] = '6';
            Alphabet[index++] = '7';
            Alphabet[index++] = '8';
            Alphabet[index++] = '9';
            Alphabet[index++] = '+';
            Alphabet[index++] = '/';
        }
        /// <summary>
        /// Large enough for one Fill: 196,608 input bytes make 65,536 groups, or 262,144
        /// characters, plus at most about 3,450 two-byte breaks and one padded group, roughly
        /// 269,052 bytes in all.
        /// </summary>
        private byte[] buffer = new byte[327680];

        /// <summary>
        /// Next index to hand out; ZS calls Fill only once position reaches count, so no unread
        /// output is lost.
        /// </summary>
        private int position = 0;

		private int count = 0;

		/// <summary>
		/// Characters written since the last break; it carries across Fill calls so breaks stay
		/// every 76 characters.
		/// </summary>
		private int lineLength = 0;

		private eLm source = null;

		/// <summary>
		/// Holds the 0–2 input bytes that did not make a full 3-byte group; they go in front of the
		/// next read.
		/// </summary>
		private byte[] remainder = new byte[0];

        public Base64EncodingStream(eLm inner) {
            this.source = inner;
        }

        /// <summary>
        /// Returns -1 only when not even the first byte is available, and otherwise the number of
        /// bytes stored, stopping early at end of data. An IOException after the first byte is
        /// swallowed and the count so far is returned, while one on the first byte propagates.
        /// </summary>
        public override int Kn(byte[] target, int offset, int length) {
            int value = this.ZS();
            int read;
            if (value == -1)
            {
                read = -1;
            }
            else
            {
                target[offset] = (byte)value;
                int index = 1;
                try
                {
                    while (index < length)
                    {
                        value = this.ZS();
                        if (value == -1)
                        {
                            break;
                        }
                        target[offset + index] = (byte)value;
                        index++;
                    }
                }
                catch (System.IO.IOException)
                {
                }
                read = index;
            }
            return read;
        }

        public override int nuB(byte[] target) {
            int read = this.Kn(target, 0, target.Length);
            return read;
        }

        /// <summary>
        /// The refill loop repeats when Fill produced no output but still holds leftover bytes: if
        /// the inner stream returns 2 bytes, no group forms and nothing is padded yet, so Fill runs
        /// again until more data or end of data emits them.
        /// </summary>
        public override int ZS() {
            if (this.position >= this.count)
            {
                do
                {
                    this.Fill();
                }
                while (this.count == 0 && this.remainder.Length > 0);
                if (this.count == 0)
                {
                    return -1;
                }
            }
            byte[] data = this.buffer;
            int current;
            this.position = (current = this.position) + 1;
            // The mask keeps the result in 0–255, so a byte is never mistaken for the -1 end
            // marker.
            return (int)(data[current] & 255);
        }

        public override void ZR() {
            this.source.ZR();
        }

        private void Fill() {
            // A fresh scratch array on each call; the read below starts at remainder.Length,
            // leaving the front for the carried-over bytes.
            byte[] array = new byte[196608];
            XWP.h(this.remainder, 0, array, 0, this.remainder.Length);
            int read = this.source.Kn(array, this.remainder.Length, array.Length - this.remainder.Length);
            // A negative result from the inner stream counts as zero new bytes.
            int total = ((read >= 0) ? read : 0) + this.remainder.Length;
            this.position = (this.count = 0);
            long groups = (long)(total / 3);
            // Only whole 3-byte groups are encoded now, and the last total % 3 bytes are kept for
            // the next call: 10 bytes give 3 groups and a 1-byte remainder.
            this.remainder = new byte[total % 3];
            XWP.h(array, total - this.remainder.Length, this.remainder, 0, this.remainder.Length);
            int group = 0;
            while ((long)group < groups)
            {
                int start = group * 3;
                byte[] array2 = this.buffer;
                int next;
                this.count = (next = this.count) + 1;
                // Each group of 24 bits splits into four 6-bit indexes: "Man" (77, 97, 110) gives
                // 19, 22, 5, 46, which is "TWFu".
                array2[next] = (byte)Alphabet[(int)array[start] >> 2 & 63];
                byte[] array3 = this.buffer;
                this.count = (next = this.count) + 1;
                array3[next] = (byte)Alphabet[((int)(array[start] << 4 & 48) + (array[start + 1] >> 4 & 15))];
                byte[] array4 = this.buffer;
                this.count = (next = this.count) + 1;
                array4[next] = (byte)Alphabet[((int)(array[start + 1] << 2 & 60) + (array[start + 2] >> 6 & 3))];
                byte[] array5 = this.buffer;
                this.count = (next = this.count) + 1;
                array5[next] = (byte)Alphabet[(int)array[start + 2] & 63];
                this.lineLength += 4;
                // After 19 groups (76 characters) the bytes eBg.H[0] and eBg.n[0] are inserted and
                // the counter resets.
                if (this.lineLength == 76)
                {
                    byte[] array6 = this.buffer;
                    this.count = (next = this.count) + 1;
                    array6[next] = eBg.H[0];
                    array6 = this.buffer;
                    this.count = (next = this.count) + 1;
                    array6[next] = eBg.n[0];
                    this.lineLength = 0;
                }
                group++;
            }
            // Padding is written only once the inner stream reports no more bytes.
            if (read <= 0 && this.remainder.Length > 0)
            {
                int next;
                // One leftover byte gives two characters plus two '=' (61) signs: 77 becomes
                // "TQ==".
                if (this.remainder.Length == 1)
                {
                    byte[] array7 = this.buffer;
                    this.count = (next = this.count) + 1;
                    array7[next] = (byte)Alphabet[(int)this.remainder[0] >> 2 & 63];
                    array7 = this.buffer;
                    this.count = (next = this.count) + 1;
                    array7[next] = (byte)Alphabet[(int)(this.remainder[0] << 4 & 48)];
                    array7 = this.buffer;
                    this.count = (next = this.count) + 1;
                    array7[next] = 61;
                    array7 = this.buffer;
                    this.count = (next = this.count) + 1;
                    array7[next] = 61;
                }
                else if (this.remainder.Length == 2)
                {
                    byte[] array8 = this.buffer;
                    this.count = (next = this.count) + 1;
                    array8[next] = (byte)Alphabet[(int)this.remainder[0] >> 2 & 63];
                    array8 = this.buffer;
                    this.count = (next = this.count) + 1;
                    array8[next] = (byte)Alphabet[((int)(this.remainder[0] << 4 & 48) + (this.remainder[1] >> 4 & 15))];
                    array8 = this.buffer;
                    this.count = (next = this.count) + 1;
                    array8[next] = (byte)Alphabet[(int)this.remainder[1] << 2 & 60];
                    array8 = this.buffer;
                    this.count = (next = this.count) + 1;
                    array8[next] = 61;
                }
                // Clearing the remainder lets the ZS refill loop end and report -1 on the next
                // call.
                this.remainder = new byte[0];
                // The padded group also counts toward the 76-character line.
                this.lineLength += 4;
                if (this.lineLength == 76)
                {
                    byte[] array9 = this.buffer;
                    this.count = (next = this.count) + 1;
                    array9[next] = eBg.H[0];
                    array9 = this.buffer;
                    this.count = (next = this.count) + 1;
                    array9[next] = eBg.n[0];
                    this.lineLength = 0;
                }
            }
        }
    }
}
