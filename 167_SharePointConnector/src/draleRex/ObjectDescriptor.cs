/*
 * Holds five strings, a flag and a list of extra key/value pairs in private readonly fields read
 * through getters. The extras are built from a Roo by ExtraProperties.Merge, shared by reference
 * through CopyWith, and read with IK and sc.
 */
namespace draleRex {

    internal sealed class ObjectDescriptor : zx
    {
        private readonly string text1;
        private readonly string text2;
        private readonly string text3;
        private readonly string text4;
        private readonly string text5;
        private readonly bool flag;
        private readonly RQE<string> extras;

        /// <summary>
        /// Chains with the flag set to false; text5 is the fifth argument here but comes after the
        /// flag in the seven-argument form.
        /// </summary>
        public ObjectDescriptor(string text1, string text2, string text3, string text4, string text5, Roo extras)
            : 
            this(text1, text2, text3, text4, false, text5, extras)
        {
        }

        public ObjectDescriptor(string text1, string text2, string text3, string text4, bool flag, string text5, Roo extras)
        {
            this.text1 = text1;
            this.text2 = text2;
            this.text3 = text3;
            this.text4 = text4;
            this.flag = flag;
            this.text5 = text5;
            // Null when the Roo is null or its t() is not above 0; IK then returns null and sc
            // returns an empty array.
            this.extras = ExtraProperties.Merge(null, extras);
        }

        private ObjectDescriptor(string text1, string text2, string text3, string text4, bool flag, string text5, RQE<string> extras)
        {
            this.text1 = text1;
            this.text2 = text2;
            this.text3 = text3;
            this.text4 = text4;
            this.flag = flag;
            this.text5 = text5;
            this.extras = extras;
        }

        /// <summary>
        /// Takes new scalar values but the source's extras list object, so changes to that list
        /// show in both descriptors.
        /// </summary>
        public static ObjectDescriptor CopyWith(ObjectDescriptor source, string text1, string text2, string text3, string text4, bool flag, string text5)
        {
            return new ObjectDescriptor(text1, text2, text3, text4, flag, text5, source.extras);
        }

        public string GetText1()
        {
            return this.text1;
        }

        public string GetText2()
        {
            return this.text2;
        }

        public string GetText3()
        {
            return this.text3;
        }

        public string GetText4()
        {
            return this.text4;
        }

        public bool GetFlag()
        {
            return this.flag;
        }

        public string GetText5()
        {
            return this.text5;
        }

        public string IK(string key)
        {
            return ExtraProperties.Lookup(this.extras, key);
        }

        public string[] sc()
        {
            return ExtraProperties.Keys(this.extras);
        }

    }

}
