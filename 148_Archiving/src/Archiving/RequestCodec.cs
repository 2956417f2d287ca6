/*
 * Reads and writes single fields of SSH request messages using short format strings. The static
 * table maps a lowercase "request-type:field-name" key to a format such as "%s,i,i", where each
 * letter after the percent sign is one field in wire order and the last letter is the field
 * wanted. ReadRequestField reads the header, resolves the format and reads the fields in order,
 * returning the last one. WriteRequestField appends one typed field to a given byte prefix, so
 * calls can be chained to build a payload, and BuildMessage starts a buffer with a message type
 * byte.
 */
namespace Archiving {
    using System;
    using System.Data.Common;
    using System.Data.Odbc;
    
    internal sealed class RequestCodec : NewLine2 {
        
        /// <summary>
        /// Keys are lowercase, and lookups lowercase the request type and field name, so matching
        /// is case-insensitive. For example "pty-req:terminalheightrows" maps to "%s,i,i": terminal
        /// type string, width int, then the wanted height int.
        /// </summary>
        private static System.Collections.Hashtable fieldFormats = new System.Collections.Hashtable();
        
        static RequestCodec() {
            DictionaryHelper.Put(fieldFormats, "pty-req:terminaltype", "%s");
            DictionaryHelper.Put(fieldFormats, "pty-req:terminalwidthcharacters", "%s,i");
            DictionaryHelper.Put(fieldFormats, "pty-req:terminalheightrows", "%s,i,i");
            DictionaryHelper.Put(fieldFormats, "pty-req:terminalwidthpixels", "%s,i,i,i");
            DictionaryHelper.Put(fieldFormats, "pty-req:terminalheightpixels", "%s,i,i,i,i");
            DictionaryHelper.Put(fieldFormats, "pty-req:terminalmodes", "%s,i,i,i,i,s");
            DictionaryHelper.Put(fieldFormats, "x11-req:singleconnection", "%f");
            DictionaryHelper.Put(fieldFormats, "x11-req:x11authprotocol", "%f,s");
            DictionaryHelper.Put(fieldFormats, "x11-req:x11authcookie", "%f,s,s");
            DictionaryHelper.Put(fieldFormats, "x11-req:x11screennumber", "%f,s,s,i");
            DictionaryHelper.Put(fieldFormats, "env:variablename", "%s");
            DictionaryHelper.Put(fieldFormats, "env:variablevalue", "%s,s");
            DictionaryHelper.Put(fieldFormats, "exec:command", "%s");
            DictionaryHelper.Put(fieldFormats, "exit-status:status", "%i");
            DictionaryHelper.Put(fieldFormats, "exit-signal:signalname", "%s");
            DictionaryHelper.Put(fieldFormats, "exit-signal:coredumped", "%s,f");
            DictionaryHelper.Put(fieldFormats, "exit-signal:errormessage", "%s,f,s");
            DictionaryHelper.Put(fieldFormats, "exit-signal:language", "%s,f,s,s");
            DictionaryHelper.Put(fieldFormats, "subsystem:subsystem", "%s");
            DictionaryHelper.Put(fieldFormats, "xon-xoff:clientcando", "%f");
            DictionaryHelper.Put(fieldFormats, "signal:signalname", "%s");
        }
        
        /// <summary>
        /// The argument c selects the result. "sshCommand" returns the type byte. For a type byte
        /// of 98, "channelId", "requestType" and "wantsReply" return header fields as text, any
        /// other name is looked up in the table, and a string starting with "%" is used directly as
        /// the format. For any other type byte, c itself is the format. Ints, longs, bytes and
        /// bools come back as decimal or True/False text; s and m fields come back as raw bytes.
        /// </summary>
        public static byte[] ReadRequestField(byte[] a, string c) {
            PacketBuffer o = new PacketBuffer(a);
            string p = c;
            byte r = o.ReadByte();
            if (ByteConverter.SameText(c, "sshCommand")) {
                byte[] q = new byte[1];
                q[0] = r;
                return q;
            }
            switch (r) {
                case 98:
                    {
                        // Header fields are read in order and the method returns as soon as the
                        // requested one is reached, so later fields are never read.
                        int s = o.ReadInt();
                        if (ByteConverter.SameText(c, "channelId")) {
                            return ByteConverter.ToBytes(System.Convert.ToString(s));
                        }
                        string t = o.ReadString();
                        if (ByteConverter.SameText(c, "requestType")) {
                            return ByteConverter.ToBytes(t);
                        }
                        bool u = o.ReadBool();
                        if (ByteConverter.SameText(c, "wantsReply")) {
                            return ByteConverter.ToBytes(System.Convert.ToString(u));
                        }
                        if (!c.StartsWith("%", StringComparison.Ordinal)) {
                            // For example, request type "exit-status" with c "status" gives the
                            // key "exit-status:status" and the format "%i".
                            string v = (t + (":" + c)).ToLower(System.Globalization.CultureInfo.InvariantCulture);
                            if (!fieldFormats.ContainsKey(v)) {
                                throw new ProtocolException(1500, "Cannot read parameter: field name unknown.");
                            }
                            p = ((string)(DictionaryHelper.Get(fieldFormats, v)));
                        }
                        break;
                    }
            }
            // The first character is dropped before splitting. Each letter reads one field and
            // overwrites ac, so only the last field read is returned: with "%s,s" for an env
            // request, the name is read and discarded and the value is returned.
            p = ByteConverter.SubstringFrom(p, 1);
            string[] w = ByteConverter.Split(p, ",", true);
            byte[] ac = NewLine2.EmptyBytes;
            for (int ad = 0; (ad < w.Length); ad = (ad + 1)) {
                string ag = w[ad];
                if ((ByteConverter.SameText(ag, "s") || ByteConverter.SameText(ag, "m"))) {
                    ac = o.ReadBytes();
                    continue;
                }
                if (ByteConverter.SameText(ag, "i")) {
                    ac = ByteConverter.ToBytes(System.Convert.ToString(o.ReadInt()));
                    continue;
                }
                if (ByteConverter.SameText(ag, "l")) {
                    ac = ByteConverter.ToBytes(System.Convert.ToString(o.ReadLong()));
                    continue;
                }
                if (ByteConverter.SameText(ag, "b")) {
                    ac = ByteConverter.ToBytes(System.Convert.ToString(o.ReadByte()));
                    continue;
                }
                if (ByteConverter.SameText(ag, "f")) {
                    ac = ByteConverter.ToBytes(System.Convert.ToString(o.ReadBool()));
                    continue;
                }
                // Any other letter stops the read with code 1500.
                throw new ProtocolException(1500, "Cannot read parameter: field type unknown.");
            }
            return ac;
        }
        
        public static string ReadRequestString(byte[] a, string c) {
            string o = ByteConverter.ToText(RequestCodec.ReadRequestField(a, c));
            return o;
        }
        
        /// <summary>
        /// The argument a holds the bytes built so far (null starts an empty buffer), c is the
        /// field type and o its text. A "0x" prefix switches m, l, i and b to base 16 with the
        /// prefix removed: "0x1F" as i parses "1F" in base 16 and writes 31. The f type uses
        /// bool.Parse, so only True or False in any letter case is accepted, and other text throws
        /// FormatException.
        /// </summary>
        public static byte[] WriteRequestField(byte[] a, string c, string o) {
            PacketBuffer p = new PacketBuffer();
            if ((a != null)) {
                p.Append(a);
            }
            int r = 0;
            int s = 10;
            if (o.StartsWith("0x", StringComparison.Ordinal)) {
                r = 2;
                s = 16;
            }
            if (ByteConverter.SameText(c, "s")) {
                p.WriteString(o);
            }
            else {
                if (ByteConverter.SameText(c, "sb")) {
                    p.WriteBytes(ByteConverter.FromFormat(8, ByteConverter.ToBytes(o)));
                }
                else {
                    if (ByteConverter.SameText(c, "m")) {
                        p.WriteBytes(new AsnInteger2(ByteConverter.SubstringFrom(o, r), s).ToByteArray());
                    }
                    else {
                        if (ByteConverter.SameText(c, "l")) {
                            p.WriteLong(ByteConverter.ParseLong(ByteConverter.SubstringFrom(o, r), s));
                        }
                        else {
                            if (ByteConverter.SameText(c, "i")) {
                                // The i and b types parse as a long and then cast down to int or
                                // byte.
                                p.WriteInt(((int)(ByteConverter.ParseLong(ByteConverter.SubstringFrom(o, r), s))));
                            }
                            else {
                                if (ByteConverter.SameText(c, "b")) {
                                    p.WriteByte(((byte)(ByteConverter.ParseLong(ByteConverter.SubstringFrom(o, r), s))));
                                }
                                else {
                                    if (ByteConverter.SameText(c, "f")) {
                                        p.WriteBool(bool.Parse(o));
                                    }
                                    else {
                                        throw new ProtocolException(1500, "Cannot write parameter: field type unknown.");
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return p.ToArray();
        }
        
        /// <summary>
        /// Paired with StringToBytes: this applies ToFormat(8) and then UTF-8 decoding, while
        /// StringToBytes UTF-8 encodes and then applies FromFormat(8).
        /// </summary>
        public static string BytesToString(byte[] a) {
            string c = ByteConverter.DecodeUtf8(ByteConverter.ToFormat(8, a));
            return c;
        }
        
        public static byte[] StringToBytes(string a) {
            byte[] c = ByteConverter.FromFormat(8, ByteConverter.EncodeUtf8(a));
            return c;
        }
        
        /// <summary>
        /// Writes a zero int and a zero padding length before the type byte, so these header fields
        /// precede whatever payload the caller writes next.
        /// </summary>
        public static PacketBuffer BuildMessage(byte a) {
            PacketBuffer c = new PacketBuffer();
            c.WriteInt(0);
            c.WritePaddingLength(0);
            c.WriteByte(a);
            return c;
        }
    }
}
