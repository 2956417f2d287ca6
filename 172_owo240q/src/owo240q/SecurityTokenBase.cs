/*
 * Numeric codes for XML canonicalization transforms and digest algorithms, used as ints by the
 * pipe and by XmlMethods.GetDigestName.
 */
namespace owo240q
{
    /// <summary>
    /// XML Transformation Method.
    /// </summary>
    public enum XmlTransformMethod
    {
        /// <summary>
        /// Declared first but given the value 2; only the explicit numbers matter, not the
        /// declaration order.
        /// </summary>
        ExcC14N = 2,
        ExcC14NWithComments = 3,
        C14N = 0,
        C14NWithComments = 1,
        C14N_1_1 = 4,
        C14N_1_1WithComments = 5,
    }

    /// <summary>
    /// XML Digest Method.
    /// </summary>
    public enum XmlDigestMethod
    {
        SHA1 = 0,
        SHA224 = 1,
        SHA256 = 2,
        SHA384 = 3,
        SHA512 = 4,
        RIPEMD160 = 5,
        MD2 = 6,
        MD5 = 7,
        MD5SHA1 = 8
    }
}
