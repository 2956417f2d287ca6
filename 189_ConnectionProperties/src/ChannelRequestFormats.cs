/*
 * Holds a static table that maps "request:field" keys of SSH channel requests to format strings,
 * plus helpers to encode and decode strings and to start a byte packet. The table is filled once,
 * in the static constructor. The two string helpers pass the same argument 8 to StringUtil, so
 * text encoded by one is read back by the other.
 */
namespace ConnectionProperties {
    internal sealed class ChannelRequestFormats : BinaryDefaults {
        private static System.Collections.Hashtable formats;
        /// <summary>
        /// Within one request type, each field's format repeats the format of the field before it
        /// and adds one more element, so a field's format lists every field up to and including it.
        /// For example, "pty-req:terminalwidthcharacters" has two elements and
        /// "pty-req:terminalheightrows" has three.
        /// </summary>
        static ChannelRequestFormats() {
            formats = new System.Collections.Hashtable();
            CollectionUtil.Put((System.Collections.IDictionary) formats, (object) "pty-req:terminaltype", (object) "%s");
            CollectionUtil.Put((System.Collections.IDictionary) formats, (object) "pty-req:terminalwidthcharacters", (object) "%s,i");
            CollectionUtil.Put((System.Collections.IDictionary) formats, (object) "pty-req:terminalheightrows", (object) "%s,i,i");
            CollectionUtil.Put((System.Collections.IDictionary) formats, (object) "pty-req:terminalwidthpixels", (object) "%s,i,i,i");
            CollectionUtil.Put((System.Collections.IDictionary) formats, (object) "pty-req:terminalheightpixels", (object) "%s,i,i,i,i");
            CollectionUtil.Put((System.Collections.IDictionary) formats, (object) "pty-req:terminalmodes", (object) "%s,i,i,i,i,s");
            CollectionUtil.Put((System.Collections.IDictionary) formats, (object) "x11-req:singleconnection", (object) "%f");
            CollectionUtil.Put((System.Collections.IDictionary) formats, (object) "x11-req:x11authprotocol", (object) "%f,s");
            CollectionUtil.Put((System.Collections.IDictionary) formats, (object) "x11-req:x11authcookie", (object) "%f,s,s");
            CollectionUtil.Put((System.Collections.IDictionary) formats, (object) "x11-req:x11screennumber", (object) "%f,s,s,i");
            CollectionUtil.Put((System.Collections.IDictionary) formats, (object) "env:variablename", (object) "%s");
            CollectionUtil.Put((System.Collections.IDictionary) formats, (object) "env:variablevalue", (object) "%s,s");
            CollectionUtil.Put((System.Collections.IDictionary) formats, (object) "exec:command", (object) "%s");
            CollectionUtil.Put((System.Collections.IDictionary) formats, (object) "exit-status:status", (object) "%i");
            CollectionUtil.Put((System.Collections.IDictionary) formats, (object) "exit-signal:signalName", (object) "%s");
            CollectionUtil.Put((System.Collections.IDictionary) formats, (object) "exit-signal:coreDumped", (object) "%s,f");
            CollectionUtil.Put((System.Collections.IDictionary) formats, (object) "exit-signal:errorMessage", (object) "%s,f,s");
            CollectionUtil.Put((System.Collections.IDictionary) formats, (object) "exit-signal:language", (object) "%s,f,s,s");
            CollectionUtil.Put((System.Collections.IDictionary) formats, (object) "subsystem:subsystem", (object) "%s");
            CollectionUtil.Put((System.Collections.IDictionary) formats, (object) "xon-xoff:clientcando", (object) "%f");
            CollectionUtil.Put((System.Collections.IDictionary) formats, (object) "signal:signalname", (object) "%s");
        }

        /// <summary>
        /// Reverses EncodeString: the bytes are turned into chars with the same argument 8 and then
        /// joined into a string.
        /// </summary>
        public static string DecodeString(byte[] data) {
            return StringUtil.CharsToString(StringUtil.DecodeChars(8, data));
        }

        public static byte[] EncodeString(string text) {
            return StringUtil.EncodeChars(8, StringUtil.StringToChars(text));
        }

        /// <summary>
        /// Length and padding are set to zero before the message-type byte is written, so the type
        /// is the first byte and callers append the rest after it.
        /// </summary>
        public static ByteBuffer CreateBytePacket(byte messageType) {
            ByteBuffer packet = new ByteBuffer();
            packet.SetLength(0);
            packet.SetPadding(0);
            packet.PutByte(messageType);
            return packet;
        }
    }
}
