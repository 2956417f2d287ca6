using System.Collections;
namespace Ado.Email
{
    /// <summary>
    /// Holds the field formats of the SSH channel request types and helpers
    /// to encode and decode request values.
    /// </summary>
    internal sealed class ChannelRequestFormats : SshProtocol
    {
        /// <summary>
        /// Maps "request-type:field" to the layout of the fields up to and including that field.
        /// The layout after "%" lists the field kinds in order.
        /// </summary>
        private static Hashtable formats;
        static ChannelRequestFormats()
        {
            ChannelRequestFormats.formats = new Hashtable();
            DictionaryHelper.K(ChannelRequestFormats.formats, "pty-req:terminaltype", "%s");
            // Each deeper field adds one entry to the layout. Example: the terminal height is the
            // third field, after terminal type (s) and width (i), so its layout is "%s,i,i".
            DictionaryHelper.K(ChannelRequestFormats.formats, "pty-req:terminalwidthcharacters", "%s,i");
            DictionaryHelper.K(ChannelRequestFormats.formats, "pty-req:terminalheightrows", "%s,i,i");
            DictionaryHelper.K(ChannelRequestFormats.formats, "pty-req:terminalwidthpixels", "%s,i,i,i");
            DictionaryHelper.K(ChannelRequestFormats.formats, "pty-req:terminalheightpixels", "%s,i,i,i,i");
            DictionaryHelper.K(ChannelRequestFormats.formats, "pty-req:terminalmodes", "%s,i,i,i,i,s");
            DictionaryHelper.K(ChannelRequestFormats.formats, "x11-req:singleconnection", "%f");
            DictionaryHelper.K(ChannelRequestFormats.formats, "x11-req:x11authprotocol", "%f,s");
            DictionaryHelper.K(ChannelRequestFormats.formats, "x11-req:x11authcookie", "%f,s,s");
            DictionaryHelper.K(ChannelRequestFormats.formats, "x11-req:x11screennumber", "%f,s,s,i");
            DictionaryHelper.K(ChannelRequestFormats.formats, "env:variablename", "%s");
            DictionaryHelper.K(ChannelRequestFormats.formats, "env:variablevalue", "%s,s");
            DictionaryHelper.K(ChannelRequestFormats.formats, "exec:command", "%s");
            DictionaryHelper.K(ChannelRequestFormats.formats, "exit-status:status", "%i");
            DictionaryHelper.K(ChannelRequestFormats.formats, "exit-signal:signalName", "%s");
            DictionaryHelper.K(ChannelRequestFormats.formats, "exit-signal:coreDumped", "%s,f");
            DictionaryHelper.K(ChannelRequestFormats.formats, "exit-signal:errorMessage", "%s,f,s");
            DictionaryHelper.K(ChannelRequestFormats.formats, "exit-signal:language", "%s,f,s,s");
            DictionaryHelper.K(ChannelRequestFormats.formats, "subsystem:subsystem", "%s");
            DictionaryHelper.K(ChannelRequestFormats.formats, "xon-xoff:clientcando", "%f");
            DictionaryHelper.K(ChannelRequestFormats.formats, "signal:signalname", "%s");
        }
        /// <summary>
        /// Retrieves a string from an encoded byte array.
        /// </summary>
        /// <param name="a">the byte array to read a string from</param>
        /// <returns> the string read</returns>
        public static string DecodeText(byte[] a)
        {
            // Decoding is the reverse of EncodeText. Both pass 8 as the first argument.
            string c = ByteArrayUtil.hE(ByteArrayUtil.TV(8, a));
            return c;
        }
        /// <summary>
        /// Encodes a string into a byte array.
        /// </summary>
        /// <param name="a">the string to convert</param>
        /// <returns> the encoded string</returns>
        public static byte[] EncodeText(string a)
        {
            byte[] c = ByteArrayUtil.H(8, ByteArrayUtil.hJ(a));
            return c;
        }
        /// <summary>
        /// Generates a message holding the given byte.
        /// </summary>
        /// <param name="a">the byte to write</param>
        /// <returns>generated message</returns>
        public static ByteBuffer3 CreateByteMessage(byte a)
        {
            // The message gets two zero values written before the byte. Readers expect that
            // prefix, so the byte is not the first item.
            ByteBuffer3 c = new ByteBuffer3();
            c.Ig(0);
            c.J(0);
            c.z(a);
            ByteBuffer3 d = c;
            return d;
        }
    }
}
