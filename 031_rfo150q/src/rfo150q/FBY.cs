/*
 * Holds a small translation table and a shared instance l. Xa returns the stored translation of a
 * text when the requested language equals FvF.J and an entry exists, and otherwise returns the
 * text itself. E formats a message through FvF.N, passing l.
 */
using System;
using SelneVio.cm;
using SelneVio.cp;
using SelneVio.cb;

namespace rfo150q
{
    class FBY : SelneVio.BF
    {
        private FJn<String, String> translations = null;
        public static FBY l = new FBY();

        protected internal FBY() 
            : base()
        {
            this.translations = new FJn<String, String>();
            this.translations.A("Label {0} corresponds to this field.", "'{0}' ラベルはこのフィールドに一致します。");
        }

        public String Xa(String language, String text)
        {
            String result = text;

            // language must not be null, because Equals is called on it. A text with no table
            // entry passes through unchanged.
            bool notJapanese = !language.Equals(FvF.J);
            if (notJapanese == false)
            {
                String translated = this.translations.M(text);
                notJapanese = translated != null;
                if (notJapanese == true)
                {
                    result = translated;
                }
            }

            String localized = result;
            return localized;
        }

        public static String E(String format, params Object[] args)
        {
            String message = FvF.N(l, format, args);
            return message;
        }
    }
}
