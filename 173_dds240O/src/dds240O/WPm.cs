/*
 * Holds helpers for SSH channel requests: a static table that maps each request:field name to a
 * format string, two IWz conversions and a packet builder.
 */
using System;

namespace dds240O
{
    internal sealed class WPm : dgz
    {
        private static System.Collections.Hashtable requestFields;
        static WPm()
        {
            // Each field's format repeats the format of the field before it in the same request
            // and adds one code, so the number of codes gives the field's position; for example,
            // pty-req:terminalheightrows is the third value, after the terminal type and width.
            requestFields = new System.Collections.Hashtable();
            IIL.d(requestFields, "pty-req:terminaltype", "%s");
            IIL.d(requestFields, "pty-req:terminalwidthcharacters", "%s,i");
            IIL.d(requestFields, "pty-req:terminalheightrows", "%s,i,i");
            IIL.d(requestFields, "pty-req:terminalwidthpixels", "%s,i,i,i");
            IIL.d(requestFields, "pty-req:terminalheightpixels", "%s,i,i,i,i");
            IIL.d(requestFields, "pty-req:terminalmodes", "%s,i,i,i,i,s");
            IIL.d(requestFields, "x11-req:singleconnection", "%f");
            IIL.d(requestFields, "x11-req:x11authprotocol", "%f,s");
            IIL.d(requestFields, "x11-req:x11authcookie", "%f,s,s");
            IIL.d(requestFields, "x11-req:x11screennumber", "%f,s,s,i");
            IIL.d(requestFields, "env:variablename", "%s");
            IIL.d(requestFields, "env:variablevalue", "%s,s");
            IIL.d(requestFields, "exec:command", "%s");
            IIL.d(requestFields, "exit-status:status", "%i");
            IIL.d(requestFields, "exit-signal:signalName", "%s");
            IIL.d(requestFields, "exit-signal:coreDumped", "%s,f");
            IIL.d(requestFields, "exit-signal:errorMessage", "%s,f,s");
            IIL.d(requestFields, "exit-signal:language", "%s,f,s,s");
            IIL.d(requestFields, "subsystem:subsystem", "%s");
            IIL.d(requestFields, "xon-xoff:clientcando", "%f");
            IIL.d(requestFields, "signal:signalname", "%s");
        }
        /// <summary>
        /// R and E both apply IWz conversions with 8 as the first argument, in opposite orders: R
        /// calls C and then JO, while E calls Js and then J.
        /// </summary>
        public static String R(byte[] data)
        {
            return IWz.JO(IWz.C(8, data));
        }
        public static byte[] E(String text)
        {
            return IWz.J(8, IWz.Js(text));
        }
        /// <summary>
        /// Builds a new dUO, calling rn(0) and F(0) before Q stores the given type byte.
        /// </summary>
        public static dUO g(byte type)
        {
            dUO packet = new dUO();
            packet.rn(0);
            packet.F(0);
            packet.Q(type);
            return packet;
        }
    }
}
