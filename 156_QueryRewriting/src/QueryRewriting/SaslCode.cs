/*
 * Accepts only 0 to 4 from k(0): 4 is returned, while 5 or -1 throw code 0x258.
 */
namespace QueryRewriting
{
    internal sealed class SaslCode : EncodedValue
    {
        public int Code()
        {
            int code = this.kF(this.k(0));
            if ((code >= 0) && (code <= 4))
            {
                return code;
            }
            throw new PgpException(0x258, "Invalid SASL Code.");
        }
    }
}
