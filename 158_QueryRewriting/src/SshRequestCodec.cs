/*
 * Reads and writes single fields of SSH messages, either by name or by a short type format.
 * ReadField takes the message type byte; for channel requests (type 98) it also reads the channel
 * id, request type and want-reply flag. It then maps a field name such as "pty-req:terminaltype"
 * to a format from fieldFormats and reads fields in order up to the one wanted. WriteField appends
 * one typed value after the given message bytes and returns the new bytes, and it accepts numbers
 * with a 0x prefix as hex. The remaining helpers convert strings and start a message buffer with a
 * type byte.
 */
using System;
using System.Collections;
using System.Globalization;
namespace QueryRewriting
{
    internal sealed class SshRequestCodec : PlatformInfo
    {
        /// <summary>
        /// Each format lists, in wire order, every field of the request up to and including the
        /// named one, after a leading %. The last type listed is the value returned. For example,
        /// "pty-req:terminalheightrows" is "%s,i,i": terminal type, then width, then height.
        /// </summary>
        private static Hashtable fieldFormats = new Hashtable();
        static SshRequestCodec()
        {
            DictionaryHelper.i(fieldFormats, "pty-req:terminaltype", "%s");
            DictionaryHelper.i(fieldFormats, "pty-req:terminalwidthcharacters", "%s,i");
            DictionaryHelper.i(fieldFormats, "pty-req:terminalheightrows", "%s,i,i");
            DictionaryHelper.i(fieldFormats, "pty-req:terminalwidthpixels", "%s,i,i,i");
            DictionaryHelper.i(fieldFormats, "pty-req:terminalheightpixels", "%s,i,i,i,i");
            DictionaryHelper.i(fieldFormats, "pty-req:terminalmodes", "%s,i,i,i,i,s");
            DictionaryHelper.i(fieldFormats, "x11-req:singleconnection", "%f");
            DictionaryHelper.i(fieldFormats, "x11-req:x11authprotocol", "%f,s");
            DictionaryHelper.i(fieldFormats, "x11-req:x11authcookie", "%f,s,s");
            DictionaryHelper.i(fieldFormats, "x11-req:x11screennumber", "%f,s,s,i");
            DictionaryHelper.i(fieldFormats, "env:variablename", "%s");
            DictionaryHelper.i(fieldFormats, "env:variablevalue", "%s,s");
            DictionaryHelper.i(fieldFormats, "exec:command", "%s");
            DictionaryHelper.i(fieldFormats, "exit-status:status", "%i");
            DictionaryHelper.i(fieldFormats, "exit-signal:signalname", "%s");
            DictionaryHelper.i(fieldFormats, "exit-signal:coredumped", "%s,f");
            DictionaryHelper.i(fieldFormats, "exit-signal:errormessage", "%s,f,s");
            DictionaryHelper.i(fieldFormats, "exit-signal:language", "%s,f,s,s");
            DictionaryHelper.i(fieldFormats, "subsystem:subsystem", "%s");
            DictionaryHelper.i(fieldFormats, "xon-xoff:clientcando", "%f");
            DictionaryHelper.i(fieldFormats, "signal:signalname", "%s");
        }
        /// <summary>
        /// Returns raw bytes for s and m fields and decimal text for numeric and boolean fields. A
        /// fieldName starting with % is used directly as the format. For message types other than
        /// 98, fieldName is always taken as the format.
        /// </summary>
        public static byte[] ReadField(byte[] message, string fieldName)
        {
            FrameBuffer buffer = new FrameBuffer(message);
            string format = fieldName;
            byte messageType = buffer.D();
            // sshCommand is checked before anything else is read, so it works for every message
            // type.
            if (StringHelper.St(fieldName, "sshCommand"))
            {
                return new byte[] { messageType };
            }
            else
            {
                switch (messageType)
                {
                    // In SSH, 98 is the channel request message: a uint32 channel id, a
                    // request-type string, a want-reply boolean, and then request-specific fields.
                    case 98:
                    {
                        int channelId = buffer.s();
                        if (StringHelper.St(fieldName, "channelId"))
                        {
                            return StringHelper.qL(channelId + "");
                        }
                        string requestType = buffer.GG();
                        if (StringHelper.St(fieldName, "requestType"))
                        {
                            return StringHelper.qL(requestType);
                        }
                        bool wantsReply = buffer.v();
                        if (StringHelper.St(fieldName, "wantsReply"))
                        {
                            return StringHelper.qL(wantsReply + "");
                        }
                        if (!fieldName.StartsWith("%", StringComparison.Ordinal))
                        {
                            // The key is lowered with the invariant culture, so the caller's field
                            // name is matched without regard to case; an unknown pair throws 1500.
                            string key = (requestType + ":" + fieldName).ToLower(CultureInfo.InvariantCulture);
                            if (!fieldFormats.ContainsKey(key))
                            {
                                throw new As4Exception(1500, "Cannot read parameter: field name unknown.");
                            }
                            format = (string)DictionaryHelper.D(fieldFormats, key);
                        }
                        break;
                    }
                }
            }
            // Drops the leading % and splits on commas. For example, "%s,f,s" for
            // exit-signal:errormessage reads the signal name and the flag, then returns the
            // message.
            format = StringHelper.SD(format, 1);
            string[] fieldTypes = StringHelper.u(format, ",", true);
            // Starts as j, which is what comes back if the format lists no types.
            byte[] value = j;
            for (int index = 0; index < fieldTypes.Length; index++)
            {
                string fieldType = fieldTypes[index];
                if (StringHelper.St(fieldType, "s") || StringHelper.St(fieldType, "m"))
                {
                    value = buffer.Gu();
                }
                else
                {
                    if (StringHelper.St(fieldType, "i"))
                    {
                        value = StringHelper.qL(buffer.s() + "");
                    }
                    else
                    {
                        if (StringHelper.St(fieldType, "l"))
                        {
                            value = StringHelper.qL(buffer.GM() + "");
                        }
                        else
                        {
                            if (StringHelper.St(fieldType, "b"))
                            {
                                value = StringHelper.qL(buffer.D() + "");
                            }
                            else
                            {
                                // A boolean field is read like the others and kept as the current
                                // value.
                                if (StringHelper.St(fieldType, "f"))
                                {
                                    value = StringHelper.qL(buffer.v() + "");
                                }
                                else
                                {
                                    throw new As4Exception(1500, "Cannot read parameter: field type unknown.");
                                }
                            }
                        }
                    }
                }
            }
            return value;
        }
        public static string ReadString(byte[] message, string fieldName)
        {
            string text = StringHelper.qu(ReadField(message, fieldName));
            return text;
        }
        /// <summary>
        /// The message may be null, in which case the result holds only the new field.
        /// </summary>
        public static byte[] WriteField(byte[] message, string fieldType, string value)
        {
            FrameBuffer buffer = new FrameBuffer();
            if (message != default)
            {
                buffer.E(message);
            }
            int offset = 0;
            int radix = 10;
            // A 0x prefix switches numeric parsing to base 16, and offset skips it for m, l, i and
            // b; for example, "0x1F" written as i becomes 31. s writes the text as given, and f
            // uses bool.Parse, which accepts only true or false text.
            if (value.StartsWith("0x", StringComparison.Ordinal))
            {
                offset = 2;
                radix = 16;
            }
            if (StringHelper.St(fieldType, "s"))
            {
                buffer.qr(value);
            }
            else
            {
                if (StringHelper.St(fieldType, "sb"))
                {
                    buffer.qk(StringHelper.G(8, StringHelper.qL(value)));
                }
                else
                {
                    if (StringHelper.St(fieldType, "m"))
                    {
                        buffer.qk(new SessionContext(StringHelper.SD(value, offset), radix).E());
                    }
                    else
                    {
                        if (StringHelper.St(fieldType, "l"))
                        {
                            buffer.qs(StringHelper.Sq(StringHelper.SD(value, offset), radix));
                        }
                        else
                        {
                            if (StringHelper.St(fieldType, "i"))
                            {
                                buffer.qF((int)StringHelper.Sq(StringHelper.SD(value, offset), radix));
                            }
                            else
                            {
                                if (StringHelper.St(fieldType, "b"))
                                {
                                    buffer.z((byte)StringHelper.Sq(StringHelper.SD(value, offset), radix));
                                }
                                else
                                {
                                    if (StringHelper.St(fieldType, "f"))
                                    {
                                        buffer.M(bool.Parse(value));
                                    }
                                    else
                                    {
                                        throw new As4Exception(1500, "Cannot write parameter: field type unknown.");
                                    }
                                }
                            }
                        }
                    }
                }
            }
            byte[] result = buffer.A();
            return result;
        }
        public static string DecodeString(byte[] data)
        {
            string text = StringHelper.qp(StringHelper.W(8, data));
            return text;
        }
        public static byte[] EncodeString(string text)
        {
            byte[] data = StringHelper.G(8, StringHelper.qr(text));
            return data;
        }
        /// <summary>
        /// The type byte is written after an int 0 and t(0), so it is not the first byte of the
        /// buffer.
        /// </summary>
        public static FrameBuffer CreateByteMessage(byte messageType)
        {
            FrameBuffer buffer = new FrameBuffer();
            buffer.qF(0);
            buffer.t(0);
            buffer.z(messageType);
            FrameBuffer result = buffer;
            return result;
        }
    }
}
