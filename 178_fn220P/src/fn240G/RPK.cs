/*
 * Sets up a symmetric cipher chosen by name and provides padding helpers. T picks the algorithm
 * object, applies optional settings from a comma-separated string, loads key and IV, sets mode and
 * padding, and keeps the resulting transform in emh. The static methods U and l write padding into
 * a buffer region and strip it again, independent of T.
 */
using System;
using System.Security.Cryptography;

namespace fn240G
{
    internal sealed class RPK : RMw
    {
        /// <summary>
        /// Throws before emg is reset unless gDS.w() is true. Names are compared after ToLower, so
        /// "AES" and "aes" both pick RPy; "aes-gcm" picks RPw, and "3des" or "tripledes" picks RPS.
        /// </summary>
        public override void T(string strAlgName, byte[] key, byte[] iv, bool encryption, CipherMode mode, PaddingMode padding, string optional_parameters)
        {
            if (!gDS.w())
            {
                throw new CryptographicException("FIPS compliant mode is only applicable on Windows.");
            }
            else
            {
                this.emg = null;
                string lower = strAlgName.ToLower();
                if (lower.Equals("aes"))
                {
                    this.emg = new RPy();
                }
                else if (lower.Equals("aes-gcm"))
                {
                    this.emg = new RPw();
                }
                else
                {
                    if (!lower.Equals("3des") && !lower.Equals("tripledes"))
                    {
                        throw new CryptographicException("Could not create symmetric algorithm: \"" + strAlgName + "\" not supported.");
                    }

                    this.emg = new RPS();
                }

                long InitialTweak = 0L;
                int DataUnitLength = 0;
                // Parts that don't split on "=" into exactly two pieces are skipped, so
                // "BlockSize=128,junk" sets only BlockSize. BlockSize and FeedbackSize go to the
                // algorithm at once, while the tweak and data unit length wait until a transform
                // exists.
                if (optional_parameters.Length > 0)
                {
                    string[] pairs = ARH.Hf(optional_parameters, ",");
                    for (int i = 0; i < pairs.Length; i++)
                    {
                        string[] pair = ARH.Hf(pairs[i], "=");
                        if (pair.Length != 2)
                        {
                            continue;
                        }

                        RzS name = new RzS();
                        RzS value = new RzS();
                        name.g(pair[0]);
                        value.g(pair[1]);
                        if (name.RU("AESXTSInitialTweak"))
                        {
                            InitialTweak = value.t();
                        }
                        else if (name.RU("AESXTSDataUnitLength"))
                        {
                            DataUnitLength = value.H();
                        }
                        else if (name.RU("BlockSize"))
                        {
                            this.emg.BlockSize = value.H();
                        }
                        else if (name.RU("FeedbackSize"))
                        {
                            this.emg.FeedbackSize = value.H();
                        }
                    }
                }

                ((RiX)this.emg).OC(key);
                // An empty iv skips Of, but iv must still be non-null because its Length is read.
                if (iv.Length > 0)
                {
                    ((RiX)this.emg).Of(iv);
                }

                // Zero is not a member of CipherMode or PaddingMode, so passing 0 keeps the
                // algorithm's own mode or padding.
                if ((int)mode > 0)
                {
                    this.emg.Mode = mode;
                }

                if ((int)padding > 0)
                {
                    this.emg.Padding = padding;
                }

                this.emi = encryption;
                if (encryption)
                {
                    this.emh = this.emg.CreateDecryptor();
                }
                else
                {
                    this.emh = this.emg.CreateEncryptor();
                }

                // The tweak and data unit length reach the transform only when it is an RPL and
                // the value is positive; otherwise they are dropped.
                if (this.emh is RPL)
                {
                    if (InitialTweak > 0L)
                    {
                        ((RPL)this.emh).A(InitialTweak);
                    }

                    if (DataUnitLength > 0)
                    {
                        ((RPL)this.emh).c(DataUnitLength);
                    }
                }
            }
        }

        /// <summary>
        /// Writes padding into size bytes starting at offset; for PKCS7, ISO10126 and ANSIX923 the
        /// last byte holds size &amp; 0xFF. PKCS7 with size 4 writes 04 04 04 04, ANSIX923 with
        /// size 3 writes 00 00 03, Zeros writes only zeros, and ISO10126 lets Rgb.l fill all but
        /// the last byte. Other modes, and a size of 0 or less, leave buff unchanged.
        /// </summary>
        public static void U(byte[] buff, int offset, int size, PaddingMode padding)
        {
            if (size <= 0)
            {
                return;
            }

            switch (padding)
            {
                case PaddingMode.PKCS7:
                    {
                        for (int j = 0; j < size; j++)
                        {
                            buff[offset + j] = (byte)(size & 0xFF);
                        }

                        break;
                    }
                case PaddingMode.ISO10126:
                    {
                        Rgb.l(buff, offset, size - 1);
                        buff[offset + size - 1] = (byte)(size & 0xFF);

                        break;
                    }

                case PaddingMode.ANSIX923:
                    {
                        for (int k = 0; k < size - 1; k++)
                        {
                            buff[offset + k] = 0;
                        }

                        buff[offset + size - 1] = (byte)(size & 0xFF);
                        break;
                    }
                case PaddingMode.Zeros:
                    {
                        for (int i = 0; i < size; i++)
                        {
                            buff[offset + i] = 0;
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Returns a copy of the first size bytes with the padding removed. PKCS7 pad bytes must all
        /// equal a non-zero length; other modes check only the last byte. An unlisted mode removes
        /// nothing.
        /// </summary>
        public static byte[] l(byte[] buff, int offset, int size, PaddingMode padding)
        {
            // num counts the bytes to strip from the end of the size-byte region at offset.
            int num = 0;
            if (size > 0)
            {
                switch (padding)
                {
                    case PaddingMode.ISO10126:
                        num = buff[offset + size - 1];
                        break;
                    case PaddingMode.ANSIX923:
                        num = buff[offset + size - 1];
                        break;
                    case PaddingMode.Zeros:
                        // Every trailing zero is removed: 41 42 00 00 gives num 2 and returns 41
                        // 42, and an all-zero region returns an empty array.
                        while (size > num && buff[offset + size - num - 1] == 0)
                        {
                            num++;
                        }

                        break;
                    case PaddingMode.PKCS7:
                        // A region ending 03 03 03 passes and num 3 strips those bytes. A last
                        // byte of 00, a value above size, or any mismatch among the last num bytes
                        // throws ORS 1002.
                        num = buff[offset + size - 1];
                        if (num == 0 || num > size)
                        {
                            throw new ORS(1002, "Invalid padding. This may be an indication that the key is incorrect.");
                        }
                        for (int i = 1; i <= num; i++)
                        {
                            if (buff[offset + size - i] != num)
                            {
                                throw new ORS(1002, "Invalid padding. This may be an indication that the key is incorrect.");
                            }
                        }
                        break;
                }

                // This catches ISO10126 and ANSIX923 regions whose last byte claims more padding
                // than they hold, such as 09 in a 4-byte region.
                if (num > size)
                {
                    throw new ORS(1002, "Invalid padding. This may be an indication that the key is incorrect.");
                }
            }

            // With size 0 nothing is checked and an empty array is returned.
            byte[] result = new byte[size - num];
            Array.Copy(buff, offset, result, 0, result.Length);
            return result;
        }
    }
}
