/*
 * Splits raw message bytes at the first CR LF CR LF into a header string and a body byte array,
 * after skipping leading CR, LF, space and tab bytes; with no separator, everything after that
 * whitespace becomes the header and the body is empty.
 */
namespace QueryRewriting
{
    internal sealed class MessageParser
    {
        private bool N(byte a)
        {
            return 10 == (int) a || 13 == (int) a || 32 == (int) a || 9 == (int) a;
        }

        public string Header = "";

        public byte[] Body = null;

        public MessageParser(byte[] a)
        {
            int b = 0;
            while (b < a.Length && this.N(a[b]))
            {
                b++;
            }
            bool d;
            int i;
            for (d = false, i = b; !d && i + 3 < a.Length; )
            {
                if (13 == (int) a[i] && 13 == (int) a[i + 2] && 10 == (int) a[i + 1] && 10 == (int) a[i + 3])
                {
                    d = true;
                }
                else
                {
                    i++;
                }
            }
            if (!d)
            {
                this.Header = StringHelper.LL(a, b, a.Length);
                this.Body = new byte[0];
                return;
            }
            this.Header = StringHelper.LL(a, b, i);
            // The body leaves out the four separator bytes: for 10 bytes with the separator at 4,
            // it gets 2.
            this.Body = new byte[a.Length - i - 4];
            ArrayCopier.u(a, i + 4, this.Body, 0, this.Body.Length);
        }
    }
}
