/*
 * Supplies static helpers for SSH channel requests. These are a table of field formats keyed by
 * request and field name, two KWe-based conversions between bytes and strings, and a builder for a
 * small CxL message.
 */
namespace fi240Q
{
    internal sealed class KKV : CjA
    {
        /// <summary>
        /// Maps "request:field" keys to formats listing the type codes of every field up to and
        /// including the named one, in the field order of the SSH connection protocol's channel
        /// requests.
        /// </summary>
        private static System.Collections.Hashtable requestFormats;

        static KKV()
        {
            requestFormats = new System.Collections.Hashtable();
            KWN.v(requestFormats, "pty-req:terminaltype", "%s");
            KWN.v(requestFormats, "pty-req:terminalwidthcharacters", "%s,i");
            // Example: terminalheightrows is the third pty-req field, so "%s,i,i" covers the
            // terminal type string plus the width and height integers. f sits where the protocol
            // has a boolean.
            KWN.v(requestFormats, "pty-req:terminalheightrows", "%s,i,i");
            KWN.v(requestFormats, "pty-req:terminalwidthpixels", "%s,i,i,i");
            KWN.v(requestFormats, "pty-req:terminalheightpixels", "%s,i,i,i,i");
            KWN.v(requestFormats, "pty-req:terminalmodes", "%s,i,i,i,i,s");
            KWN.v(requestFormats, "x11-req:singleconnection", "%f");
            KWN.v(requestFormats, "x11-req:x11authprotocol", "%f,s");
            KWN.v(requestFormats, "x11-req:x11authcookie", "%f,s,s");
            KWN.v(requestFormats, "x11-req:x11screennumber", "%f,s,s,i");
            KWN.v(requestFormats, "env:variablename", "%s");
            KWN.v(requestFormats, "env:variablevalue", "%s,s");
            KWN.v(requestFormats, "exec:command", "%s");
            KWN.v(requestFormats, "exit-status:status", "%i");
            KWN.v(requestFormats, "exit-signal:signalName", "%s");
            KWN.v(requestFormats, "exit-signal:coreDumped", "%s,f");
            KWN.v(requestFormats, "exit-signal:errorMessage", "%s,f,s");
            KWN.v(requestFormats, "exit-signal:language", "%s,f,s,s");
            KWN.v(requestFormats, "subsystem:subsystem", "%s");
            KWN.v(requestFormats, "xon-xoff:clientcando", "%f");
            KWN.v(requestFormats, "signal:signalname", "%s");
        }

        public static string Q(byte[] bytes)
        {
            string text = KWe.Ft(KWe.h(8, bytes));
            return text;
        }

        public static byte[] j(string text)
        {
            byte[] bytes = KWe.g(8, KWe.Fj(text));
            return bytes;
        }

        public static CxL s(byte value)
        {
            CxL message = new CxL();
           
			message.tk(0);

            message.e(0);
            message.s(value);

            CxL result = message;

            return result;
        }
    }
}
