/*
 * Holds two strings and a list of extra key/value pairs in public readonly fields; the extras come
 * from a Roo through ExtraProperties.Merge and are read by IK and sc.
 */
namespace draleRex {

    internal sealed class PairDescriptor : zx
    {
        public readonly string Text1;
        public readonly string Text2;
        public readonly RQE<string> Extras;

        public PairDescriptor(string text1, string text2, Roo extras)
        {
            this.Text1 = text1;
            this.Text2 = text2;
            // Null when the Roo is null or its t() is not above 0.
            this.Extras = ExtraProperties.Merge(null, extras);
        }

        private PairDescriptor(string text1, string text2, RQE<string> extras)
        {
            this.Text1 = text1;
            this.Text2 = text2;
            this.Extras = extras;
        }

        public static PairDescriptor CopyWith(PairDescriptor source, string text1, string text2)
        {
            return new PairDescriptor(text1, text2, source.Extras);
        }

        public string GetText1()
        {
            return this.Text1;
        }

        public string GetText2()
        {
            return this.Text2;
        }

        public string IK(string key)
        {
            return ExtraProperties.Lookup(this.Extras, key);
        }

        public string[] sc()
        {
            return ExtraProperties.Keys(this.Extras);
        }

        /// <summary>
        /// Same as CopyWith(this, Text1, Text2): the clone shares the Extras list object with the
        /// original.
        /// </summary>
        public PairDescriptor Clone()
        {
            return new PairDescriptor(this.Text1, this.Text2, this.Extras);
        }

    }

}
