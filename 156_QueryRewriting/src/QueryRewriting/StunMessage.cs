/*
 * Builds, encodes and parses STUN messages: a message type, a transaction ID and an ordered list
 * of StunAttribute values. Username, password, realm, nonce and an extra-bytes value are also kept
 * as separate byte arrays. Parse reads a packet and fills these fields from matching attributes.
 * It checks integrity HMACs and the fingerprint against a caller key and records failures in
 * validationError. Encode folds username, realm and nonce back into the list, writes header and
 * attributes, then appends MESSAGE-INTEGRITY and FINGERPRINT as needed. The legacy flag selects a
 * 16-byte transaction ID, or a 4-byte cookie followed by a 12-byte ID.
 */
namespace QueryRewriting
{
    internal sealed class StunMessage
    {
        private int messageType = 1;
        private byte[] transactionId = EmptyBytes;
        private ObjectList2 attributes = new ObjectList2();
        private byte[] username = EmptyBytes;
        private byte[] password = EmptyBytes;
        private byte[] realm = EmptyBytes;
        private byte[] nonce = EmptyBytes;
        private byte[] extraBytes = EmptyBytes;
        /// <summary>
        /// When set, Encode uses this key instead of one derived from the credentials. Encode
        /// clears it after computing one integrity attribute.
        /// </summary>
        private byte[] precomputedKey = EmptyBytes;
        /// <summary>
        /// Stays empty unless the last Parse found a bad integrity or fingerprint value, or a
        /// missing integrity attribute. Parse reports these here rather than throwing.
        /// </summary>
        private string validationError = "";
        public StunMessage()
        {
            Reset();
        }
        /// <summary>
        /// Scans the list in order and returns true on the first attribute of the given type.
        /// </summary>
        public bool HasAttribute(int type)
        {
            for (int index = 0; index < attributes.Count; index++)
            {
                StunAttribute attribute = (StunAttribute)attributes[index];
                if (attribute.GetAttributeType() == type)
                {
                    return true;
                }
            }
            return false;
        }
        public int MessageType()
        {
            int type = this.messageType;
            return type;
        }
        public void SetMessageType(int type)
        {
            this.messageType = type;
        }
        public byte[] TransactionId()
        {
            byte[] id = transactionId;
            return id;
        }
        public void SetTransactionId(byte[] id)
        {
            transactionId = id;
        }
        public ObjectList2 Attributes()
        {
            ObjectList2 list = attributes;
            return list;
        }
        /// <summary>
        /// Attributes are cloned, but transactionId ends up as the same array reference as in
        /// other. precomputedKey and validationError keep their Reset values.
        /// </summary>
        public void CopyFrom(StunMessage other)
        {
            Reset();
            this.messageType = other.MessageType();
            transactionId = other.TransactionId();
            ObjectList2 otherAttributes = other.Attributes();
            for (int index = 0; index < otherAttributes.Count; index++)
            {
                StunAttribute attribute = (StunAttribute)otherAttributes[index];
                attributes.Add(attribute.Clone());
            }
            nonce = StringHelper2.l(other.Nonce());
            realm = StringHelper2.l(other.Realm());
            username = StringHelper2.l(other.Username());
            password = StringHelper2.l(other.Password());
            extraBytes = StringHelper2.l(other.ExtraBytes());
        }
        /// <summary>
        /// Attributes gets a new list, so a list returned earlier by Attributes() no longer belongs
        /// to this message.
        /// </summary>
        public void Reset()
        {
            this.messageType = 1;
            transactionId = EmptyBytes;
            attributes = new ObjectList2();
            username = EmptyBytes;
            password = EmptyBytes;
            realm = EmptyBytes;
            nonce = EmptyBytes;
            extraBytes = EmptyBytes;
            this.precomputedKey = EmptyBytes;
            validationError = "";
        }
        /// <summary>
        /// Throws PgpException for an invalid type (2006) or a length field that disagrees with the
        /// data (2007). Integrity and fingerprint mismatches do not throw; they set validationError
        /// and stop parsing. If key is null or empty, no integrity attribute is required.
        /// </summary>
        public void Parse(byte[] data, bool legacy, byte[] key)
        {
            Reset();
            BitBuffer reader = new BitBuffer(data);
            bool hasIntegrity = false;
            this.messageType = reader.E() & 65535;
            if (!this.IsValidMessageType(this.messageType, legacy))
            {
                throw new PgpException(2006, "Invalid STUN message type value:" + this.messageType);
            }
            int messageLength = reader.E() & 65535;
            // The length field excludes the 20-byte header that Encode writes: type, length and 16
            // bytes of cookie plus ID. It therefore has to equal U() less 20.
            if (reader.U() - 20 != messageLength)
            {
                throw new PgpException(2007, "Invalid STUN message length.");
            }
            transactionId = reader.CO(16);
            // In the non-legacy form, the first 4 of the 16 bytes are the cookie Encode writes, so
            // only the last 12 are kept as the ID. ParseXorAddress relies on that 12-byte ID for
            // non-IPv4 addresses.
            if (!legacy)
            {
                transactionId = StringHelper2.W(transactionId, 4, 12);
            }
            attributes.Clear();
            while (reader.F() > 0)
            {
                int type = reader.E() & 65535;
                int size = reader.E() & 65535;
                byte[] value = reader.CO(size);
                // Values are padded to a 4-byte boundary, matching WriteAttribute. For example,
                // size 5 skips 3 bytes, while the stored value stays unpadded.
                if (size % 4 != 0)
                {
                    reader.CO(4 - size % 4);
                }
                attributes.Add(new StunAttribute(type, value));
                // Listed types also set the matching field, and a later duplicate overwrites an
                // earlier one. Other types are kept only in the attribute list.
                switch (type)
                {
                    case 6:
                        username = value;
                        break;
                    case 7:
                        password = value;
                        break;
                    case 20:
                        realm = value;
                        break;
                    case 21:
                        nonce = value;
                        break;
                    case 8:
                    {
                        // As in Encode, which patches the length to include this attribute before
                        // its HMAC, the copy gets a length based on reader.c(). The HMAC covers
                        // reader.c() less 24 bytes: the 4-byte header and 20-byte value that
                        // Encode's length += 24 accounts for.
                        hasIntegrity = true;
                        BitBuffer copy = new BitBuffer(data);
                        copy.c(2, (long)(reader.c() - 20));
                        byte[] expected = ComputeHmac(copy.p(), 0, reader.c() - 24, key, legacy, "HMACSHA1");
                        if (!ByteBuffer2.Y(value, expected))
                        {
                            validationError = "INVALID MESSAGE-INTEGRITY value.";
                            return;
                        }
                        break;
                    }
                    case 28:
                    {
                        hasIntegrity = true;
                        // For a 32-byte value, padded is 32, so the HMAC input stops 36 bytes
                        // before reader.c().
                        int padded = size + size % 4;
                        BitBuffer copy = new BitBuffer(data);
                        copy.c(2, (long)(reader.c() - 20));
                        byte[] expected = ComputeHmac(copy.p(), 0, reader.c() - padded - 4, key, legacy, "HMAC256");
                        if (!ByteBuffer2.Y(value, expected))
                        {
                            validationError = "INVALID MESSAGE-INTEGRITY-SHA256 value.";
                            return;
                        }
                        break;
                    }
                    case 32814:
                        extraBytes = value;
                        break;
                    case 32808:
                    {
                        BitBuffer copy = new BitBuffer(data);
                        copy.c(2, (long)(reader.c() - 20));
                        Crc32 crc = new Crc32();
                        crc.b(reader.D(0, reader.c() - 8));
                        // The XOR constant is the same one Encode applies, so a message that
                        // Encode produced passes this check.
                        int expected = (int)(crc.ddB() & 4294967295L) ^ 1398035790;
                        if (StringHelper2.A(value, 0, value.Length) != expected)
                        {
                            validationError = "INVALID FINGERPRINT value.";
                        }
                        else if (key != null && key.Length != 0 && !hasIntegrity)
                        {
                            validationError = "MESSAGE-INTEGRITY/MESSAGE-INTEGRITY-SHA256 expected but not exists.";
                        }
                        // Parsing always stops after the fingerprint, so any later attributes are
                        // ignored. The missing-integrity check is repeated here because this
                        // return skips the check after the loop.
                        return;
                    }
                }
            }
            // Reached only when no fingerprint attribute was seen.
            if (key != null && key.Length != 0 && !hasIntegrity)
            {
                validationError = "MESSAGE-INTEGRITY/MESSAGE-INTEGRITY-SHA256 expected but not exists.";
            }
        }
        /// <summary>
        /// Returns the wire bytes. The username, realm and nonce updates stay in the attribute
        /// list, but the integrity and fingerprint attributes are only written to the output.
        /// </summary>
        public byte[] Encode(bool legacy)
        {
            int length = 0;
            bool hasIntegrity = false;
            bool skipFingerprint = legacy;
            // SetAttributeValue skips empty values, so an unset field adds nothing. A set field
            // replaces any existing attribute of the same type.
            SetAttribute(6, username);
            SetAttribute(20, realm);
            SetAttribute(21, nonce);
            BitBuffer writer = new BitBuffer(1024);
            writer.CE(this.messageType);
            // Placeholder length, patched once the body size is known.
            writer.CE(0);
            if (!legacy)
            {
                // Non-legacy messages put this cookie before transactionId, so Parse's 20-byte
                // header check then expects a 12-byte ID. Legacy messages expect a 16-byte one.
                writer.CI(554869826);
            }
            writer.b(transactionId);
            for (int index = 0; index < attributes.Count; index++)
            {
                StunAttribute attribute = (StunAttribute)attributes[index];
                if (attribute.GetAttributeType() == 8)
                {
                    hasIntegrity = true;
                }
                // An existing type-32808 attribute stops another fingerprint from being appended.
                // In legacy mode no fingerprint is appended at all.
                if (!legacy && attribute.GetAttributeType() == 32808)
                {
                    skipFingerprint = true;
                }
                // The password attribute (type 7) is never sent; it only feeds the integrity key.
                if (attribute.GetAttributeType() != 7)
                {
                    this.WriteAttribute(writer, attribute);
                }
            }
            length = writer.U() - 20;
            // Integrity is added only when there is a username and either a password or an
            // attribute of type 27.
            bool needsIntegrity = username != null && username.Length > 0 && (password != null && password.Length > 0 || this.HasAttribute(27));
            if (needsIntegrity)
            {
                if (!hasIntegrity)
                {
                    // The header length must already count the 24-byte integrity attribute when
                    // the HMAC is taken. For example, a 48-byte body is written with length 72.
                    length += 24;
                }
                writer.c(2, (long)length);
            }
            else if (writer.U() > 20)
            {
                writer.c(2, (long)length);
            }
            if (needsIntegrity && !hasIntegrity)
            {
                StunAttribute integrity = new StunAttribute();
                integrity.SetAttributeType(8);
                byte[] integrityKey = ComputeIntegrityKey(this.Realm(), this.Username(), this.Password(), this.PrecomputedKey(), legacy);
                byte[] hmac = ComputeHmac(writer.J(), 0, writer.U(), integrityKey, legacy, "HMACSHA1");
                integrity.SetValue(hmac);
                this.WriteAttribute(writer, integrity);
                // The precomputed key is used once, so a second Encode derives the key from the
                // credentials again.
                SetPrecomputedKey(EmptyBytes);
            }
            if (!skipFingerprint)
            {
                // The 8 bytes are the fingerprint's 4-byte header and 4-byte CRC. The length is
                // patched before the CRC is taken, so the CRC covers the final length.
                length = writer.U() - 20 + 8;
                writer.c(2, (long)length);
                StunAttribute fingerprint = new StunAttribute();
                fingerprint.SetAttributeType(32808);
                Crc32 crc = new Crc32();
                crc.b(writer.J());
                BitBuffer crcBuffer = new BitBuffer(4);
                int crcValue = (int)(crc.ddB() & 4294967295L) ^ 1398035790;
                crcBuffer.CI(crcValue);
                fingerprint.SetValue(crcBuffer.J());
                this.WriteAttribute(writer, fingerprint);
            }
            byte[] result = writer.J();
            return result;
        }
        public bool HasErrorCode()
        {
            bool result = this.HasAttribute(9);
            return result;
        }
        public string ErrorReason()
        {
            // ErrorReason and ErrorCode each read the attribute again. The one-element array is
            // the slot that receives the code.
            string reason = ReadErrorCode(new int[1]);
            return reason;
        }
        public int ErrorCode()
        {
            int[] code = new int[1];
            ReadErrorCode(code);
            int result = code[0];
            return result;
        }
        /// <summary>
        /// Returns "" with code 0 when there is no type-9 attribute.
        /// </summary>
        private string ReadErrorCode(int[] code)
        {
            string reason;
            if (!HasErrorCode())
            {
                code[0] = 0;
                reason = "";
            }
            else
            {
                BitBuffer reader = new BitBuffer(GetRequiredAttribute(9, "Error code"));
                int header = reader.V();
                // Bits 8 to 10 give the hundreds class and the low byte gives the rest. For
                // example, header 1025 gives 4 * 100 + 1 = 401.
                int errorClass = (header & 1792) >> 8;
                int number = header & 255;
                code[0] = errorClass * 100 + number;
                // The reason text is everything after the 4-byte header.
                reason = StringHelper2.aH(reader.CO(reader.U() - 4));
            }
            return reason;
        }
        public byte[] Username()
        {
            byte[] value = username;
            return value;
        }
        public void SetUsername(byte[] value)
        {
            username = value;
        }
        public byte[] Password()
        {
            byte[] value = password;
            return value;
        }
        public void SetPassword(byte[] value)
        {
            password = value;
        }
        public byte[] Realm()
        {
            byte[] value = realm;
            return value;
        }
        public void SetRealm(byte[] value)
        {
            realm = value;
        }
        public byte[] Nonce()
        {
            byte[] value = nonce;
            return value;
        }
        public void SetNonce(byte[] value)
        {
            nonce = value;
        }
        public byte[] ExtraBytes()
        {
            byte[] value = extraBytes;
            return value;
        }
        public void SetExtraBytes(byte[] value)
        {
            extraBytes = value;
        }
        public byte[] PrecomputedKey()
        {
            byte[] value = this.precomputedKey;
            return value;
        }
        public void SetPrecomputedKey(byte[] value)
        {
            this.precomputedKey = value;
        }
        /// <summary>
        /// Each address getter writes the port into port[0] when port is not null. When the
        /// attribute is absent it returns "" and leaves port unchanged.
        /// </summary>
        public string ChangedAddress(int[] port)
        {
            string address = ReadAddress(5, "Changed address", port);
            return address;
        }
        public string MappedAddress(int[] port)
        {
            string address = ReadAddress(1, "Mapped address", port);
            return address;
        }
        public string AlternateServer(int[] port)
        {
            string address = ReadAddress(32803, "Alternate server", port);
            return address;
        }
        public string XorMappedAddress(int[] port)
        {
            // Type 32 is read first, and type 32800 is tried when StringHelper2.Ha accepts that
            // result.
            string address = ParseXorAddress(32, "XOR Mapped address", port);
            if (StringHelper2.Ha(address))
            {
                address = ParseXorAddress(32800, "XOR Mapped address", port);
            }
            string result = address;
            return result;
        }
        /// <summary>
        /// Flags go into a 4-byte type-3 value: 4 for address and 2 for port, so both together give
        /// 6. A later call replaces the earlier value.
        /// </summary>
        public void SetChangeRequest(bool changeAddress, bool changePort)
        {
            int flags = 0;
            if (changeAddress)
            {
                flags |= 4;
            }
            if (changePort)
            {
                flags |= 2;
            }
            BitBuffer writer = new BitBuffer();
            writer.CI(flags);
            SetAttribute(3, writer.J());
        }
        public string ValidationError()
        {
            string error = validationError;
            return error;
        }
        /// <summary>
        /// Writes the XOR-encoded form, the same as SetXorAddress, and replaces any existing
        /// attribute of this type.
        /// </summary>
        public void SetAddress(int type, string address, int port)
        {
            SetXorAddress(type, address, port, false);
        }
        /// <summary>
        /// address must be dotted IPv4 text. With append true, a further attribute of the same type
        /// is added instead of replacing the first one.
        /// </summary>
        public void SetXorAddress(int type, string address, int port, bool append)
        {
            this.SetAttributeValue(type, EncodeXorAddress(ParseIPv4(address), port), append);
        }
        public void SetAttribute(int type, byte[] value)
        {
            this.SetAttributeValue(type, value, false);
        }
        /// <summary>
        /// Null or empty values are ignored, so this cannot create an empty attribute;
        /// SetEmptyAttribute does that. Without append, only the first attribute of the type is
        /// updated.
        /// </summary>
        public void SetAttributeValue(int type, byte[] value, bool append)
        {
            if (value == null || value.Length == 0)
            {
                return;
            }
            StunAttribute attribute = null;
            if (!append)
            {
                attribute = FindAttribute(type);
            }
            if (attribute == null)
            {
                attribute = new StunAttribute(type, (byte[])null);
                attributes.Add(attribute);
            }
            attribute.SetValue(value);
        }
        public void SetEmptyAttribute(int type)
        {
            StunAttribute attribute = FindAttribute(type);
            if (attribute == null)
            {
                attribute = new StunAttribute(type, (byte[])null);
                attributes.Add(attribute);
            }
            attribute.SetValue(EmptyBytes);
        }
        /// <summary>
        /// Big-endian 4-byte value; for example, 600 seconds becomes 0, 0, 2, 88.
        /// </summary>
        public void SetLifetime(int seconds)
        {
            byte[] value = new byte[4];
            value[0] = (byte)(255 & seconds >> 24);
            value[1] = (byte)(255 & seconds >> 16);
            value[2] = (byte)(255 & seconds >> 8);
            value[3] = (byte)(255 & seconds);
            SetAttribute(13, value);
        }
        /// <summary>
        /// The channel goes big-endian into the first two bytes, followed by two zero bytes. For
        /// example, 16384 becomes 64, 0, 0, 0.
        /// </summary>
        public void SetChannelNumber(int channel)
        {
            byte[] value = new byte[4];
            value[0] = (byte)(255 & channel >> 8);
            value[1] = (byte)(255 & channel);
            value[2] = 0;
            value[3] = 0;
            SetAttribute(12, value);
        }
        /// <summary>
        /// Removes only the first attribute of the type; any duplicates remain.
        /// </summary>
        public void RemoveAttribute(int type)
        {
            int found = -1;
            for (int index = 0; index < attributes.Count; index++)
            {
                StunAttribute attribute = (StunAttribute)attributes[index];
                if (attribute.GetAttributeType() == type)
                {
                    found = index;
                    break;
                }
            }
            if (found != -1)
            {
                attributes.RemoveAt(found);
            }
        }
        /// <summary>
        /// Writes family byte 1, then the port XORed with 8466, which is the top 16 bits of
        /// 554869826. The address bytes are XORed with that constant's four big-endian bytes: 33,
        /// 18, 164, 66. For example, port 3478 is stored as 11396, and ParseXorAddress applies the
        /// same XOR to recover it.
        /// </summary>
        private static byte[] EncodeXorAddress(byte[] address, int port)
        {
            byte[] value = new byte[8];
            value[0] = 0;
            value[1] = 1;
            int xorPort = (port ^ 8466) & 65535;
            value[2] = (byte)(xorPort >> 8 & 255);
            value[3] = (byte)(xorPort & 255);
            value[4] = (byte)(address[0] ^ 33);
            value[5] = (byte)(address[1] ^ 18);
            value[6] = (byte)(address[2] ^ 164);
            value[7] = (byte)(address[3] ^ 66);
            byte[] result = value;
            return result;
        }
        /// <summary>
        /// Picks the HMAC key in this order: legacy mode uses the password. Next, a non-empty
        /// precomputedKey is passed through StringHelper2.W with 0 and 16. With no realm, the
        /// password alone is used. Otherwise the key is an MD5 over username, ":", realm, ":",
        /// password in that order.
        /// </summary>
        public static byte[] ComputeIntegrityKey(byte[] realm, byte[] username, byte[] password, byte[] precomputedKey, bool legacy)
        {
            byte[] key;
            if (legacy)
            {
                key = password;
            }
            else if (precomputedKey != null && precomputedKey.Length > 0)
            {
                key = StringHelper2.W(precomputedKey, 0, 16);
            }
            else if (realm == null || realm.Length == 0)
            {
                key = password;
            }
            else
            {
                ByteBuffer2 builder = new ByteBuffer2();
                builder.q(username);
                builder.l(":");
                builder.q(realm);
                builder.l(":");
                builder.q(password);
                key = CryptoEngine.ComputeHash("md5", builder.b());
            }
            return key;
        }
        public static byte[] ComputeHmac(byte[] data, int offset, int count, byte[] key, bool legacy, string algorithm)
        {
            ByteBuffer2 builder = new ByteBuffer2();
            builder.Y(data, offset, count);
            // Legacy mode zero-pads the HMAC input to a multiple of 64 bytes. The padding is sized
            // from count, not from the whole data array.
            if (legacy && count % 64 != 0)
            {
                // For example, count 100 adds 28 zero bytes for a total of 128. A count that is
                // already a multiple of 64 adds nothing.
                builder.q(new byte[64 - count % 64]);
            }
            byte[] hmac = CryptoEngine.ComputeHmac(algorithm, key, builder.b());
            return hmac;
        }
        /// <summary>
        /// The length field holds the unpadded value length, and zero bytes then pad to a 4-byte
        /// boundary, which Parse skips.
        /// </summary>
        private void WriteAttribute(BitBuffer writer, StunAttribute attribute)
        {
            int length = attribute.GetLength();
            writer.CE(attribute.GetAttributeType());
            writer.CE(length);
            writer.b(attribute.GetValue());
            if (length % 4 != 0)
            {
                writer.b(new byte[4 - length % 4]);
            }
        }
        /// <summary>
        /// Returns null unless there are exactly 4 bytes. Each byte is masked so it prints as
        /// unsigned, for example 192.0.2.1.
        /// </summary>
        private string FormatIPv4(byte[] address)
        {
            if (address == null || address.Length != 4)
            {
                return null;
            }
            string text = "";
            for (int index = 0; index < address.Length; index++)
            {
                if (text.Length > 0)
                {
                    text += ".";
                }
                text += address[index] & 255;
            }
            return text;
        }
        /// <summary>
        /// Returns null for null input, anything that does not split into four parts, a part
        /// outside 0 to 255, or a part that int.Parse rejects.
        /// </summary>
        private byte[] ParseIPv4(string address)
        {
            if (address == null)
            {
                return null;
            }
            try
            {
                string[] parts = StringHelper2.GD(address, ".");
                if (parts.Length != 4)
                {
                    return null;
                }
                byte[] result = new byte[4];
                for (int index = 0; index < parts.Length; index++)
                {
                    int part = int.Parse(parts[index]);
                    if (part < 0 || part > 255)
                    {
                        return null;
                    }
                    result[index] = (byte)(part & 255);
                }
                return result;
            }
            catch (System.Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Legacy mode accepts only these six types. Otherwise any type that one of the StunClient
        /// checks accepts is valid.
        /// </summary>
        private bool IsValidMessageType(int type, bool legacy)
        {
            bool valid;
            if (legacy)
            {
                valid = type == 1 || type == 257 || type == 273 || type == 2 || type == 258 || type == 274;
            }
            else
            {
                valid = StunClient.IsRequest(type) || StunClient.IsIndication(type) || StunClient.IsSuccessBitSet(type) || StunClient.IsErrorResponse(type) || StunClient.IsSuccessResponse(type);
            }
            return valid;
        }
        public StunAttribute FindAttribute(int type)
        {
            for (int index = 0; index < attributes.Count; index++)
            {
                StunAttribute attribute = (StunAttribute)attributes[index];
                if (attribute.GetAttributeType() == type)
                {
                    return attribute;
                }
            }
            return null;
        }
        /// <summary>
        /// The first 16-bit field is skipped and the port is taken from the second. The bytes after
        /// the 4-byte prefix are formatted as IPv4, so an address that is not 4 bytes yields null.
        /// </summary>
        private string ReadAddress(int type, string name, int[] port)
        {
            string address;
            if (!this.HasAttribute(type))
            {
                address = "";
            }
            else
            {
                BitBuffer reader = new BitBuffer(GetRequiredAttribute(type, name));
                reader.E();
                int portValue = reader.E() & 65535;
                if (port != null)
                {
                    port[0] = portValue;
                }
                address = FormatIPv4(reader.CO(reader.U() - 4));
            }
            return address;
        }
        /// <summary>
        /// Reverses EncodeXorAddress: the port is XORed with 8466 and an IPv4 address with
        /// 554869826. For other families, 16 bytes are read: the first 4 are XORed with 554869826
        /// and the last 12 with the first 12 bytes of transactionId.
        /// </summary>
        public string ParseXorAddress(int type, string name, int[] port)
        {
            string address;
            if (!this.HasAttribute(type))
            {
                address = "";
            }
            else
            {
                BitBuffer reader = new BitBuffer(GetRequiredAttribute(type, name));
                reader.O();
                byte family = reader.O();
                int xorPort = reader.E() & 65535;
                if (port != null)
                {
                    port[0] = (xorPort ^ 8466) & 65535;
                }
                if (family == 1)
                {
                    int xorAddress = reader.V();
                    int plain = xorAddress ^ 554869826;
                    byte[] bytes = new byte[4];
                    bytes[0] = (byte)(plain >> 24 & 255);
                    bytes[1] = (byte)(plain >> 16 & 255);
                    bytes[2] = (byte)(plain >> 8 & 255);
                    bytes[3] = (byte)(plain & 255);
                    address = FormatIPv4(bytes);
                }
                else
                {
                    byte[] bytes = new byte[16];
                    int head = reader.V() ^ 554869826;
                    StringHelper2.q(head, bytes, 0, 4);
                    for (int index = 0; index < 12; index++)
                    {
                        bytes[index + 4] = (byte)(reader.O() ^ transactionId[index]);
                    }
                    address = new System.Net.IPAddress(bytes).ToString();
                }
            }
            return address;
        }
        public string Software()
        {
            string software = StringHelper2.Uz(GetRequiredAttribute(32802, "Software"));
            return software;
        }
        /// <summary>
        /// Joins the first four bytes big-endian, the inverse of SetLifetime. The attribute must
        /// exist and hold at least 4 bytes.
        /// </summary>
        public int Lifetime()
        {
            byte[] value = GetRequiredAttribute(13, "Lifetime");
            int seconds = value[0] << 24 | value[1] << 16 | value[2] << 8 | value[3];
            return seconds;
        }
        public byte[] DataAttribute()
        {
            byte[] value = GetRequiredAttribute(19, "Data Indication");
            return value;
        }
        private byte[] GetRequiredAttribute(int type, string name)
        {
            byte[] value = GetAttribute(type, name, true);
            return value;
        }
        /// <summary>
        /// Throws PgpException 2005 naming the attribute when it is absent and required. Otherwise
        /// an absent attribute yields EmptyBytes.
        /// </summary>
        private byte[] GetAttribute(int type, string name, bool required)
        {
            StunAttribute attribute = FindAttribute(type);
            byte[] value;
            if (attribute == null)
            {
                if (required)
                {
                    throw new PgpException(2005, name + " cannot be found in the response.");
                }
                value = EmptyBytes;
            }
            else
            {
                value = attribute.GetValue();
            }
            return value;
        }
        /// <summary>
        /// Static field initializers run before any instance is built, so the instance field
        /// initializers above already see this value even though it is declared last.
        /// </summary>
        public static byte[] EmptyBytes = CryptoSettings.a;
    }
}
