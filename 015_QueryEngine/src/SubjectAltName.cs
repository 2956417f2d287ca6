/*
 * Maps one alternative name between a string in AltName and a tagged element whose low four tag
 * bits give the kind of name. Rs builds the element from AltName and the current tag. bI does the
 * reverse: it picks the element class from the tag byte it finds, then rewrites dyu, AltNameType
 * and AltName from what it read. bI returns the start offset whenever nothing usable is decoded.
 */
using System;

namespace QueryEngine
{
    /// <summary>
    /// SubjectAltName entry containing an email address, URI, IP address or other name.
    /// </summary>
    internal sealed class SubjectAltName : CAt
    {
        /// <summary>
        /// Email address, URI or IP address.
        /// </summary>
        internal string AltName = "";

        /// <summary>
        /// Type of value
        /// </summary>
        internal int AltNameType = 0;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SubjectAltName()
        {
            // 160 is 0xA0, whose low bits are 0, and Rs throws for kind 0. Before encoding, set a
            // tag whose low bits are 1, 2, 6 or 7, such as 130.
            dyu = 160;
        }

        /// <summary>
        /// Encodes.
        /// </summary>
        /// <param name="output">Output parameter.</param>
        public override void Rs(DerCodec output)
        {
            DerCodec encoder = new DerCodec();
            encoder.SetWriteTag(dyu);
            AltNameType = dyu & 15;

            // Kinds 1, 2 and 6 are written as the bytes ByteConverter.lX gives for the text, and
            // kind 7 as four address bytes. Any other kind throws.
            switch (dyu & 15)
            {
                case 1:
                case 2:
                case 6:
                    {
                        encoder.WriteRaw(ByteConverter.lX(AltName));
                        break;
                    }
                case 7:
                    {
                        // The string must split on dots into exactly four parts, and a part that
                        // is not an integer makes int.Parse throw.
                        string[] parts = ByteConverter.wU(AltName, ".");

                        if (parts.Length != 4)
                        {
                            throw (new CryptoException(AltName + " not supported"));
                        }

                        byte[] address = new byte[4];

                        // Each part keeps only its low byte, so 300 becomes 44 and -1 becomes 255
                        // instead of being rejected.
                        address[0] = (byte)(int.Parse(parts[0]) & 0xFF);
                        address[1] = (byte)(int.Parse(parts[1]) & 0xFF);
                        address[2] = (byte)(int.Parse(parts[2]) & 0xFF);
                        address[3] = (byte)(int.Parse(parts[3]) & 0xFF);

                        encoder.WriteRaw(address);
                        break;
                    }
                default:
                    {
                        throw (new CryptoException("SubjectAltName:" + dyu + " not supported."));
                    }
            }

            output.WriteEncoded(encoder.EncodeBlock());
        }

        /// <summary>
        /// Decodes.
        /// </summary>
        /// <param name="data">Input arrays.</param>
        /// <param name="offset">Position in array to decode.</param>
        /// <returns>Next position.</returns>
        public override int bI(byte[] data, int offset)
        {
            int result;

            if (offset < data.Length)
            {
                result = offset;

                CAt element = null;
                // For example, a tag byte of 0x82 gives kind 2 and 0xA0 gives kind 0. AltNameType
                // is set even when the kind turns out to be unsupported.
                int nameType = (j(data, offset) & 15);
                AltNameType = nameType;

                // Types other than 0, 1, 2, 6 and 7 are not decoded, so the starting offset is
                // returned.
                switch (nameType)
                {
                    case 0:
                        {
                            element = new OtherName();
                            break;
                        }
                    case 1:
                        {
                            element = new CGI();
                            break;
                        }
                    case 2:
                        {
                            element = new CGI();
                            break;
                        }
                    case 6:
                        {
                            element = new CGI();
                            break;
                        }
                    case 7:
                        {
                            element = new CGC();
                            break;
                        }
                    default:
                        {
                            return result;
                        }
                }

                // The stored tag becomes 128 plus the kind, such as 135 for an address, whatever
                // the exact tag byte was.
                dyu = 128 | nameType;

                // The element takes the tag byte actually present, so that its own decoding
                // accepts it.
                element.t(j(data, offset));

                offset = element.bI(data, offset);

                if (element.dyx)
                {
                    // Only an OtherName with this identifier is read as text from its value bytes.
                    // Other OtherNames fall through to ByteConverter.RE below.
                    if (((nameType == 0) && (((OtherName)element).TypeId.X.Equals("1.3.6.1.4.1.311.20.2.3"))))
                    {
                        byte[] text = ((OtherName)element).NameValue.K.K;

                        int length;
                        // The text ends at the first zero byte, or at the end of the buffer if
                        // there is none.
                        for (length = 0; length < text.Length && text[length] != 0; length++) ;
                        AltName = ByteConverter.i(text, 0, length);
                    }
                    else
                    {
                        if (nameType == 7)
                        {
                            if (element.K.Length != 4)
                            {
                                throw (new CryptoException(446, "Error decoding."));
                            }

                            AltName = +(element.K[0] & 0xFF) + "." +
                                (element.K[1] & 0xFF) + "." +
                                (element.K[2] & 0xFF) + "." +
                                (element.K[3] & 0xFF);
                        }
                        else
                        {
                            AltName = ByteConverter.RE(element.K);
                        }
                    }

                    // The decoded element's d and c are copied over, then S finishes the step and
                    // its offset is returned. If the element failed, the start offset comes back
                    // instead.
                    d = element.d;
                    c = element.c;
                    offset = S(data, offset);
                    result = offset;
                }
            }
            else
            {
                result = offset;
            }

            return result;
        }
    }
}
