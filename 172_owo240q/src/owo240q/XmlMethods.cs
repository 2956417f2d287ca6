using System;
using System.IO;

namespace owo240q
{
    /// <summary>
    /// Container type for static helper methods.
    /// </summary>
    internal sealed class XmlMethods
    {
        /// <summary>
        /// Assigns a number to a string buffer.
        /// </summary>
        /// <param name="target">The buffer to assign to.</param>
        /// <param name="value">The number.</param>
        public static void AssignInt(GOi target, int value)
        {
            target.w(Nas.wm(value));
        }

        /// <summary>
        /// Throws an exception if FIPS mode is enabled.
        /// </summary>
        /// <param name="message">The feature name to be checked.</param>
        public static void CheckFips(string message)
        {
            // Throws error 501 with the feature name, for example "MD5 is not supported in FIPS
            // mode."
            if (NNi.l)
                throw new Gki(501, message + " is not supported in FIPS mode.");
        }

        /// <summary>
        /// Checks whether the value is valid.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>True if the value is valid, false otherwise.</returns>
        public static bool IsValid(string value)
        {
            bool returnValue = new OkY(value).E();
            return returnValue;
        }

        /// <summary>
        /// Gets the digest algorithm name from the user selection.
        /// </summary>
        /// <param name="digestMethod">The digest method from the user selection.</param>
        /// <returns>The digest algorithm name.</returns>
        public static string GetDigestName(int digestMethod)
        {
            string returnValue;
            switch (digestMethod)
            {
                case (int)XmlDigestMethod.SHA1:
                    {
                        returnValue = "SHA1";
                        break;
                    }
                case (int)XmlDigestMethod.SHA224:
                    {
                        returnValue = "SHA224";
                        break;
                    }
                case (int)XmlDigestMethod.SHA256:
                    {
                        returnValue = "SHA256";
                        break;
                    }
                case (int)XmlDigestMethod.SHA384:
                    {
                        returnValue = "SHA384";
                        break;
                    }
                case (int)XmlDigestMethod.SHA512:
                    {
                        returnValue = "SHA512";
                        break;
                    }
                case (int)XmlDigestMethod.RIPEMD160:
                    {
                        returnValue = "RIPEMD160";
                        break;
                    }
                case (int)XmlDigestMethod.MD2:
                    {
                        returnValue = "MD2";
                        break;
                    }
                case (int)XmlDigestMethod.MD5:
                    {
                        returnValue = "MD5";
                        break;
                    }
                case (int)XmlDigestMethod.MD5SHA1:
                    {
                        returnValue = "MD5SHA1";
                        break;
                    }
                // An unknown digest method gives an empty string, not an exception.
                default:
                    {
                        returnValue = "";
                        break;
                    }
            }
            return returnValue;
        }

        /// <summary>
        /// Converts bytes to a hex string.
        /// </summary>
        /// <param name="data">The bytes to convert.</param>
        /// <param name="length">The length to convert.</param>
        /// <param name="result">The string buffer to hold the result.</param>
        public static void ToHex(byte[] data, int length, GOi result)
        {
            // Only the first length bytes are converted.
            result.a(Oku.CN(Oku.o(8, data, 0, length, true)));
        }

        /// <summary>
        /// Checks whether a character is a letter or a digit.
        /// </summary>
        /// <param name="c">The character to check.</param>
        /// <returns>True if the character is a letter or a digit. False if not.</returns>
        public static bool IsAlphanumeric(char c)
        {
            bool returnValue;
            if (c >= 'a' && c <= 'z') returnValue = true;
            else if (c >= 'A' && c <= 'Z') returnValue = true;
            else if (c >= '0' && c <= '9') returnValue = true;
            else returnValue = false;
            return returnValue;
        }

        /// <summary>
        /// Converts a hex string to bytes.
        /// </summary>
        /// <param name="hex">The hex string to convert.</param>
        /// <param name="result">The buffer to hold the result.</param>
        public static void FromHex(string hex, GOi result)
        {
            // A string with an odd length is skipped without any error, and the result buffer is
            // left unchanged.
            if ((hex.Length & 1) == 0)
            {
                result.w(Oku.i(8, Oku.tw(hex)));
            }
        }

        /// <summary>
        /// Checks whether the specified string is a hex string.
        /// </summary>
        /// <param name="value">The character string to be checked.</param>
        /// <returns>True if the character string is a hex string. False if not.</returns>
        public static bool IsHexString(string value)
        {
            char charData;
            int charLen;
            int i;
            bool retOctetSequenceChar;
            // An odd length can't form whole bytes, so it is rejected before the characters are
            // checked; an empty string passes as a valid hex string.
            if ((value.Length & 1) != 0)
            {
                retOctetSequenceChar = false;
            }
            else
            {
                retOctetSequenceChar = true;
                charLen = value.Length;
                for (i = 0; i < charLen; i++)
                {
                    charData = value[i];
                    // Upper and lower case hex digits are both accepted.
                    if (!(charData >= 'a' && charData <= 'f' || charData >= 'A' && charData <= 'F' || charData >= '0' && charData <= '9'))
                    {
                        retOctetSequenceChar = false;
                        break;
                    }
                }
            }
            return retOctetSequenceChar;
        }

        /// <summary>
        /// Encodes bytes with encoding format 14.
        /// </summary>
        /// <param name="data">The bytes to encode.</param>
        /// <param name="offset">The index where the encoding begins.</param>
        /// <param name="length">The length to encode.</param>
        /// <param name="result">The buffer to hold the result.</param>
        public static void EncodeUrl(byte[] data, int offset, int length, GOi result)
        {
            GBh encoder = new GBh(null, new object());
            // Format 14 is used with these two switches off; JWE header values are encoded this
            // way.
            encoder.uG(false);
            encoder.uh(false);
            encoder.q(data, offset, length);
            encoder.D(14);
            try
            {
                // Errors from the encoder are ignored, so a failed encoding adds whatever c()
                // gives, possibly nothing.
                encoder.uI(2);
            }
            catch (Gki) {}
            result.w(encoder.c());
        }

        /// <summary>
        /// Decodes a string with encoding format 14.
        /// </summary>
        /// <param name="data">The string to decode.</param>
        /// <param name="result">The buffer to hold the result.</param>
        public static void DecodeUrl(string data, GOi result)
        {
            byte[] binaryData = Oku.tw(data);
            Decode(binaryData, 0, binaryData.Length, 14, result);
        }

        /// <summary>
        /// Decodes bytes with the given encoding format.
        /// </summary>
        /// <param name="data">The bytes to decode.</param>
        /// <param name="offset">The index where the decoding begins.</param>
        /// <param name="length">The length to decode.</param>
        /// <param name="format">The encoding format.</param>
        /// <param name="result">The buffer to hold the result.</param>
        public static void Decode(byte[] data, int offset, int length, int format, GOi result)
        {
            GBh decoder = new GBh(null, new object());
            decoder.w(data, offset, length);
            decoder.D(format);
            try
            {
                // Errors from the decoder are ignored; on bad input the result gets whatever J()
                // holds.
                decoder.uI(1);
            }
            catch (Gki) {}
            result.w(decoder.J());
        }

        /// <summary>
        /// Maps the public encoding numbers to GBh formats: 1 gives 1, 2 gives 8, 3 gives 14, and
        /// anything else gives -1.
        /// </summary>
        private static int GetFormat(int encoding)
        {
            int format;
            if (encoding == 1) format = 1;
            else if (encoding == 2) format = 8;
            else if (encoding == 3) format = 14;
            else format = -1;
            return format;
        }

        /// <summary>
        /// Decodes bytes with the given encoding; encoding 0 copies the bytes.
        /// </summary>
        public static byte[] DecodeBytes(int encoding, byte[] data, int offset, int length)
        {
            int format;
            GBh decoder;
            byte[] returnValue;
            if (encoding == 0)
            {
                // Encoding 0 copies the bytes and applies no transform.
                returnValue = Oku.w(data, offset, length);
            }
            else
            {
                format = GetFormat(encoding);
                if (format == -1)
                {
                    // Unlike Decode, this method lets decoder errors through and throws error 500
                    // for an unknown encoding.
                    throw new Gki(500, "Unsupported encoding format.");
                }
                decoder = new GBh(null, new object());
                decoder.w(data, offset, length);
                decoder.D(format);
                decoder.uI(1);
                returnValue = decoder.J();
            }
            return returnValue;
        }

        /// <summary>
        /// Encodes bytes with the given encoding; encoding 0 copies the bytes.
        /// </summary>
        public static byte[] EncodeBytes(int encoding, byte[] data, int offset, int length)
        {
            int format;
            GBh encoder;
            byte[] returnValue;
            if (encoding == 0)
            {
                returnValue = Oku.w(data, offset, length);
            }
            else
            {
                format = GetFormat(encoding);
                if (format == -1)
                {
                    throw new Gki(500, "Unsupported encoding format.");
                }
                encoder = new GBh(null, new object());
                // Unlike EncodeUrl, this encoder has uh switched on.
                encoder.uh(true);
                encoder.q(data, offset, length);
                encoder.D(format);
                encoder.uI(2);
                returnValue = encoder.c();
            }
            return returnValue;
        }

        /// <summary>
        /// Converts a string to a long value.
        /// </summary>
        /// <param name="value">The string.</param>
        /// <returns>The long value.</returns>
        public static long ToLong(string value)
        {
            long returnValue;
            OkY parser = new OkY(value);
            returnValue = parser.a();
            return returnValue;
        }

        /// <summary>
        /// Reads a whole stream into a buffer.
        /// </summary>
        /// <param name="sourceStream">The stream to read.</param>
        /// <param name="destination">The buffer to hold the data.</param>
        public static void ReadAll(Nhk sourceStream, GOi destination)
        {
            int num = 0;
            // Reads in 256 KB (262144 byte) blocks until a read returns 0 or less.
            byte[] buffer = new byte[262144];
            try
            {
                while ((num = sourceStream.pI(buffer)) > 0)
                {
                    destination.E(buffer, num);
                }
            }
            catch (IOException ex)
            {
                // An I/O failure becomes error 104, with the original message appended.
                throw new Gki(104, "An I/O exception has occurred: " + Gki.q((Exception)ex));
            }
        }
    }
}
