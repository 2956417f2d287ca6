/*
 * Holds a fixed record of six numbers, seven strings, two flags and a list of extra key/value
 * pairs, all in readonly fields read through getters. The public constructor builds the extras
 * from a Roo through ExtraProperties.Merge, while CopyWith and Clone go through the private
 * constructor, which keeps a list as given. IK and sc read the extras through ExtraProperties, so
 * key matching ignores case and falls back to an "OTHER:" prefix.
 */
namespace draleRex {

    internal sealed class FieldDescriptor : zx
    {
        private readonly int number1;
        private readonly string text1;
        private readonly string text2;
        private readonly string text3;
        private readonly string text4;
        private readonly string text5;
        private readonly int number2;
        private readonly int number3;
        private readonly int number4;
        private readonly int number5;
        private readonly int number6;
        private readonly bool flag1;
        private readonly bool flag2;
        private readonly string text6;
        private readonly string text7;
        /// <summary>
        /// Null when the Roo given to the public constructor was null or its t() was not above 0;
        /// the ExtraProperties helpers treat null as having no extras.
        /// </summary>
        private readonly RQE<string> extras;

        /// <summary>
        /// Parameter order matches field order: number1, text1 to text5, number2 to number6, the
        /// two flags, text6, text7, then the extras.
        /// </summary>
        public FieldDescriptor(int number1, string text1, string text2, string text3, string text4, string text5, int number2, int number3, int number4, int number5, int number6, bool flag1, bool flag2, string text6, string text7, Roo extras)
        {
            this.number1 = number1;
            this.text1 = text1;
            this.text2 = text2;
            this.text3 = text3;
            this.text4 = text4;
            this.text5 = text5;
            this.number2 = number2;
            this.number3 = number3;
            this.number4 = number4;
            this.number5 = number5;
            this.number6 = number6;
            this.flag1 = flag1;
            this.flag2 = flag2;
            this.text6 = text6;
            this.text7 = text7;
            this.extras = ExtraProperties.Merge(null, extras);
        }

        /// <summary>
        /// Used by CopyWith and Clone to share an existing extras list instead of building one from
        /// a Roo.
        /// </summary>
        private FieldDescriptor(int number1, string text1, string text2, string text3, string text4, string text5, int number2, int number3, int number4, int number5, int number6, bool flag1, bool flag2, string text6, string text7, RQE<string> extras)
        {
            this.number1 = number1;
            this.text1 = text1;
            this.text2 = text2;
            this.text3 = text3;
            this.text4 = text4;
            this.text5 = text5;
            this.number2 = number2;
            this.number3 = number3;
            this.number4 = number4;
            this.number5 = number5;
            this.number6 = number6;
            this.flag1 = flag1;
            this.flag2 = flag2;
            this.text6 = text6;
            this.text7 = text7;
            this.extras = extras;
        }

        /// <summary>
        /// Replaces every scalar value but keeps the source's extras list by reference, so both
        /// descriptors see any later change made to that list.
        /// </summary>
        public static FieldDescriptor CopyWith(FieldDescriptor source, int number1, string text1, string text2, string text3, string text4, string text5, int number2, int number3, int number4, int number5, int number6, bool flag1, bool flag2, string text6, string text7)
        {
            return new FieldDescriptor(number1, text1, text2, text3, text4, text5, number2, number3, number4, number5, number6, flag1, flag2, text6, text7, source.extras);
        }

        public int GetNumber1()
        {
            return this.number1;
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

        public string GetText5()
        {
            return this.text5;
        }

        public int GetNumber2()
        {
            return this.number2;
        }

        public int GetNumber3()
        {
            return this.number3;
        }

        public int GetNumber4()
        {
            return this.number4;
        }

        public int GetNumber5()
        {
            return this.number5;
        }

        public int GetNumber6()
        {
            return this.number6;
        }

        public bool GetFlag1()
        {
            return this.flag1;
        }

        public bool GetFlag2()
        {
            return this.flag2;
        }

        public string GetText6()
        {
            return this.text6;
        }

        public string GetText7()
        {
            return this.text7;
        }

        /// <summary>
        /// Returns null when the key is absent both as given and in the "OTHER:" form; a longer key
        /// that already starts with "OTHER:" gets no second try.
        /// </summary>
        public string IK(string key)
        {
            return ExtraProperties.Lookup(this.extras, key);
        }

        public string[] sc()
        {
            return ExtraProperties.Keys(this.extras);
        }

        /// <summary>
        /// Gives the same result as CopyWith(this, ...) with all of this instance's values; the
        /// extras list is shared, not copied.
        /// </summary>
        public FieldDescriptor Clone()
        {
            return new FieldDescriptor(this.number1, this.text1, this.text2, this.text3, this.text4, this.text5, this.number2, this.number3, this.number4, this.number5, this.number6, this.flag1, this.flag2, this.text6, this.text7, this.extras);
        }

    }

}
