/*
 * Keys sit at even indexes, each with its value at the next odd index; SetAnnotation replaces an
 * existing value or appends a new pair, and dyQ chooses 0xc1 or 0xd1 from the size of cx().
 */
namespace QueryRewriting
{
    using System;

    internal sealed class MessageAnnotations : EncodedValue
    {
        public MessageAnnotations()
        {
            W(EncodedValue.D(0x74L));
            c(0xc1);
        }

        public void SetAnnotation(string text, string text2)
        {
            int count = J();
            EncodedValue value = EncodedValue.kc(text2);
            // A value matched against "(null)" by StringHelper2.GM becomes EncodedValue.cU()
            // instead of a string value.
            if (StringHelper2.GM(text2, "(null)"))
            {
                value = EncodedValue.cU();
            }
            for (int i = 0; i < count; i += 2)
            {
                string text3 = this.k(i).cM();
                // string.Equals compares ordinally and is case-sensitive; with pairs "a","1" and
                // count 2, a new key "b" goes to indexes 2 and 3.
                if (text3.Equals(text))
                {
                    this.c(value, i + 1);
                    return;
                }
            }
            this.c(EncodedValue.kc(text), count);
            this.c(value, count + 1);
        }

        public override byte[] dyQ()
        {
            byte[] buffer = this.cx();
            // 0xc1 for up to 255 bytes from cx(), 0xd1 for more.
            this.c((buffer.Length <= 0xff) ? 0xc1 : 0xd1);
            return base.dyQ();
        }
    }
}
