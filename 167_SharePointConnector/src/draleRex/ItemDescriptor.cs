/*
 * Holds a fixed record of six strings, two flags, two numbers and a list of extra key/value pairs
 * in public readonly fields that also have getters. The public constructor builds the extras from
 * a Roo through ExtraProperties.Merge, CopyWith and Clone share them by reference, and IK and sc
 * read them with the case-insensitive lookup of ExtraProperties, which also tries an "OTHER:"
 * prefix.
 */
namespace draleRex {

    internal sealed class ItemDescriptor : zx
    {
        public readonly string Text1;
        public readonly string Text2;
        public readonly string Text3;
        public readonly string Text4;
        public readonly string Text5;
        public readonly string Text6;
        public readonly bool Flag1;
        public readonly bool Flag2;
        public readonly int Number1;
        public readonly int Number2;
        public readonly RQE<string> Extras;

        /// <summary>
        /// Argument order differs from field order: text1 to text5, flag1, flag2, number1, then
        /// text6 and number2, so text6 sits between the two numbers.
        /// </summary>
        public ItemDescriptor(string text1, string text2, string text3, string text4, string text5, bool flag1, bool flag2, int number1, string text6, int number2, Roo extras)
        {
            this.Text1 = text1;
            this.Text2 = text2;
            this.Text3 = text3;
            this.Text4 = text4;
            this.Text5 = text5;
            this.Flag1 = flag1;
            this.Flag2 = flag2;
            this.Number1 = number1;
            this.Text6 = text6;
            this.Number2 = number2;
            // Extras is null when the Roo is null or its t() is not above 0, which Lookup and Keys
            // read as having no extras.
            this.Extras = ExtraProperties.Merge(null, extras);
        }

        private ItemDescriptor(string text1, string text2, string text3, string text4, string text5, bool flag1, bool flag2, int number1, string text6, int number2, RQE<string> extras)
        {
            this.Text1 = text1;
            this.Text2 = text2;
            this.Text3 = text3;
            this.Text4 = text4;
            this.Text5 = text5;
            this.Flag1 = flag1;
            this.Flag2 = flag2;
            this.Number1 = number1;
            this.Text6 = text6;
            this.Number2 = number2;
            this.Extras = extras;
        }

        /// <summary>
        /// Takes every scalar value anew but reuses source.Extras as the same list object.
        /// </summary>
        public static ItemDescriptor CopyWith(ItemDescriptor source, string text1, string text2, string text3, string text4, string text5, bool flag1, bool flag2, int number1, string text6, int number2)
        {
            return new ItemDescriptor(text1, text2, text3, text4, text5, flag1, flag2, number1, text6, number2, source.Extras);
        }

        public string GetText1()
        {
            return this.Text1;
        }

        public string GetText2()
        {
            return this.Text2;
        }

        public string GetText3()
        {
            return this.Text3;
        }

        public string GetText4()
        {
            return this.Text4;
        }

        public string GetText5()
        {
            return this.Text5;
        }

        public int GetNumber1()
        {
            return this.Number1;
        }

        public string GetText6()
        {
            return this.Text6;
        }

        public bool GetFlag1()
        {
            return this.Flag1;
        }

        public bool GetFlag2()
        {
            return this.Flag2;
        }

        public int GetNumber2()
        {
            return this.Number2;
        }

        /// <summary>
        /// Returns null for a key found neither as given nor with an "OTHER:" prefix.
        /// </summary>
        public string IK(string key)
        {
            return ExtraProperties.Lookup(this.Extras, key);
        }

        public string[] sc()
        {
            return ExtraProperties.Keys(this.Extras);
        }

        /// <summary>
        /// Equivalent to CopyWith(this, ...) with this instance's own values; the copy and the
        /// original share one extras list.
        /// </summary>
        public ItemDescriptor Clone()
        {
            return new ItemDescriptor(this.Text1, this.Text2, this.Text3, this.Text4, this.Text5, this.Flag1, this.Flag2, this.Number1, this.Text6, this.Number2, this.Extras);
        }

    }

}
