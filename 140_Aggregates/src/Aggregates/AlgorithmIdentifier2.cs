/*
 * Encodes and decodes a SEQUENCE (48, that is 0x30) made of an object identifier followed by
 * parameters that may be left out. Decoding first reads Algorithm. Unless the length checks below
 * stop it early, it then runs ValidateNullParameters once per instance. After that it swaps
 * Parameters for a concrete type chosen by comparing the identifier string against a fixed set of
 * OIDs, and decodes into that type. The parametersChecked flag keeps the outcome of the first
 * check for every later decode on the same instance. Encode follows the same order and writes
 * Parameters only when Parameters.M() is true.
 */
namespace Aggregates
{
    internal class AlgorithmIdentifier2 : Asn1Element
    {
        public AlgorithmIdentifier2() {k = 48; Parameters.W(false); Parameters.D(true);}
        /// <summary>
        /// Encodes the provided AlgorithmIdentifier to the provided bit stream.
        /// </summary>
        public override void Encode(Asn1Writer writer)
        {
            // Both children are written into a separate writer, so H(k) is applied to the finished
            // content before its nu() result is appended to the caller's writer.
            Asn1Writer content = new Asn1Writer();
            Algorithm.Encode(content);
            bool flag = !Parameters.M();
            if (!flag)
            {
                Parameters.Encode(content);
            }
            content.H(k);
            writer.a(content.nu());
        }
        /// <summary>
        /// Decodes the provided byte array to the AlgorithmIdentifier data type.
        /// </summary>
        protected internal override int DecodeContent(byte[] buffer, int offset)
        {
            offset = Algorithm.Decode(buffer, offset);
            int result;
            // Parameters are examined only when the identifier decoded with X true and, if gau is
            // set, offset + 1 still lies inside the buffer. For example, with a 10-byte buffer and
            // offset 9, the test 10 < 10 fails and 9 is returned.
            bool flag = Algorithm.X && (!gau || offset + 1 < buffer.Length);
            if (!flag)
            {
                result = offset;
            }
            else
            {
                flag = parametersChecked;
                if (!flag)
                {
                    // The end value passed is Algorithm.L + Algorithm.f, and
                    // ValidateNullParameters compares it with this instance's f.
                    ValidateNullParameters(Algorithm.L + Algorithm.f, buffer, offset);
                }
                flag = !Parameters.M();
                if (!flag)
                {
                    // The OID comparisons are exact and case-sensitive. An identifier that matches
                    // none of them keeps the existing Parameters object, which is a plain
                    // Asn1Element unless an earlier decode or a caller replaced it.
                    flag = !Algorithm.Identifier.Equals("1.2.840.113549.1.1.10");
                    if (!flag)
                    {
                        Parameters = new ContentEncryptionParameters();
                    }
                    else
                    {
                        flag = !Algorithm.Identifier.Equals("1.2.840.10045.2.1");
                        if (!flag)
                        {
                            Parameters = new ObjectIdentifierElement();
                        }
                        else
                        {
                            flag = !Algorithm.Identifier.Equals("1.2.840.113549.1.1.7");
                            if (!flag)
                            {
                                Parameters = new RsaesOaepParameters();
                            }
                            else
                            {
                                flag = !Algorithm.Identifier.Equals("1.2.840.113549.1.1.9");
                                if (!flag)
                                {
                                    Parameters = new OctetStringElement();
                                }
                                else
                                {
                                    flag = !Algorithm.Identifier.Equals("1.2.840.113549.3.2");
                                    if (!flag)
                                    {
                                        Parameters = new Rc2CbcParameters();
                                    }
                                    else
                                    {
                                        // Three different OIDs share the SaltAndIterations layout.
                                        flag = !Algorithm.Identifier.Equals("2.16.840.1.101.3.4.1.6") && !Algorithm.Identifier.Equals("2.16.840.1.101.3.4.1.26") && !Algorithm.Identifier.Equals("2.16.840.1.101.3.4.1.46");
                                        if (!flag)
                                        {
                                            Parameters = new SaltAndIterations();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // When the parameters leave X false, the current offset is returned at once
                    // and both y() and H are skipped.
                    offset = Parameters.Decode(buffer, offset);
                    flag = Parameters.X;
                    if (!flag)
                    {
                        return offset;
                    }
                    Parameters.y();
                }
                offset = H(buffer, offset);
                result = offset;
            }
            return result;
        }
        /// <summary>
        /// Calls Parameters.D(false) in one of two cases. With gau set, it does so when c returns 0
        /// at both offset and offset + 1. Otherwise it does so when end is not less than f; for
        /// example, end 12 with f 12 gives D(false), while end 11 leaves D untouched.
        /// </summary>
        protected internal void ValidateNullParameters(int end, byte[] buffer, int offset)
        {
            bool flag = !gau;
            if (!flag)
            {
                flag = c(buffer, offset) != 0 || c(buffer, offset + 1) != 0;
                if (!flag)
                {
                    Parameters.D(false);
                }
            }
            else
            {
                flag = end < this.f;
                if (!flag)
                {
                    Parameters.D(false);
                }
            }
            parametersChecked = true;
        }
        internal ObjectIdentifierElement Algorithm = new ObjectIdentifierElement();
        public Asn1Element Parameters = new Asn1Element();
        /// <summary>
        /// Nothing here resets this flag, so only the first DecodeContent on an instance runs
        /// ValidateNullParameters.
        /// </summary>
        private bool parametersChecked = false;
    }
}
