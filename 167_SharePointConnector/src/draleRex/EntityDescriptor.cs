/*
 * Holds six strings, a flag and a list of extra key/value pairs in readonly fields, with the
 * extras built from a Roo by ExtraProperties.Merge. IK reads an extra value with case-insensitive
 * key matching and an "OTHER:" fallback, and sc lists the keys. CopyWith makes a descriptor with
 * new scalar values but the same extras list object, and Equals looks only at the first three
 * strings.
 */
namespace draleRex {

    internal sealed class EntityDescriptor : zx
    {
        public readonly string Text1;
        public readonly string Text2;
        public readonly string Text3;
        public readonly string Text4;
        public readonly string Text5;
        public readonly string Text6;
        public readonly bool Flag;
        public readonly RQE<string> Extras;

        public EntityDescriptor(string text1, string text2, string text3, string text4, string text5, string text6, bool flag, Roo extras)
        {
            this.Text1 = text1;
            this.Text2 = text2;
            this.Text3 = text3;
            this.Text4 = text4;
            this.Text5 = text5;
            this.Text6 = text6;
            this.Flag = flag;
            // Merge with a null target returns null when the Roo is null or its t() is not above
            // 0, so Extras may be null; Lookup and Keys treat null as having no extras.
            this.Extras = ExtraProperties.Merge(null, extras);
        }

        /// <summary>
        /// Private, so that only CopyWith can pass an already built list, which is stored as the
        /// same object.
        /// </summary>
        private EntityDescriptor(string text1, string text2, string text3, string text4, string text5, string text6, bool flag, RQE<string> extras)
        {
            this.Text1 = text1;
            this.Text2 = text2;
            this.Text3 = text3;
            this.Text4 = text4;
            this.Text5 = text5;
            this.Text6 = text6;
            this.Flag = flag;
            this.Extras = extras;
        }

        public static EntityDescriptor CopyWith(EntityDescriptor source, string text1, string text2, string text3, string text4, string text5, string text6, bool flag)
        {
            return new EntityDescriptor(text1, text2, text3, text4, text5, text6, flag, source.Extras);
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

        public string GetText6()
        {
            return this.Text6;
        }

        public bool GetFlag()
        {
            return this.Flag;
        }

        public string IK(string key)
        {
            return ExtraProperties.Lookup(this.Extras, key);
        }

        public string[] sc()
        {
            return ExtraProperties.Keys(this.Extras);
        }

        public override bool Equals(object other)
        {
            if (!(other is EntityDescriptor)) {
                return false;
            }

            EntityDescriptor descriptor = (EntityDescriptor)other;
            // Two descriptors that differ only in Text4 to Text6, Flag or Extras compare equal.
            return this.SameText(this.GetText1(), descriptor.GetText1()) && this.SameText(this.GetText2(), descriptor.GetText2()) && this.SameText(this.GetText3(), descriptor.GetText3());
        }

        /// <summary>
        /// A null first string matches only null; a non-null one is compared with the second
        /// through RxL.p.
        /// </summary>
        private bool SameText(string first, string second)
        {
            if (first == null) {
                return second == null;
            }

            return RxL.p(first, second);
        }

    }

}
