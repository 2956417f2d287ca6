/*
 * Adds to AbstractParameter the data-type and validation settings of a non-body parameter. These
 * are type, format, collection format, item schema, numeric bounds with exclusivity flags, length
 * and item-count limits, a value pattern, a uniqueness flag and an enum list. Setting the type
 * through wo also resets the collection format, so wo must run before wz if an explicit format is
 * to survive.
 */
namespace fn220P
{
    internal abstract partial class AbstractSerializableParameter<TParameter> : AbstractParameter, IoP, IoI
    {
        public int maxLength;

        public int minLength;

        public string valuePattern;

        public bool uniqueItems;

        protected internal string type;

        protected internal string format;

        protected internal string collectionFormat;

        protected internal Iuz items;

        protected internal bool exclusiveMaximum;

        /// <summary>
        /// Bound stored as a decimal; it starts at 0 and is paired with the exclusive flag set by
        /// kA.
        /// </summary>
        protected internal decimal maximum;

        protected internal bool exclusiveMinimum;

        protected internal decimal minimum;

        protected internal kty<string> enumValues;

        /// <summary>
        /// Item-count limits; unlike the length limits these are private, reached only through
        /// ly/ku and lD/kp.
        /// </summary>
        private int maxItems;

        private int minItems;

        /// <summary>
        /// Format applied when the type becomes an array; "csv" is the only default used.
        /// </summary>
        protected internal string GetDefaultCollectionFormat()
        {
            string result = "csv";
            return result;
        }

        public kty<string> iS()
        {
            kty<string> result = enumValues;
            return result;
        }

        public void kX(kty<string> values)
        {
            enumValues = values;
        }

        /// <summary>
        /// Converts a collection into a list of strings. Null gives null, and a collection for
        /// which W() holds gives a new empty list. Otherwise each element's ToString is appended in
        /// iteration order, so elements 1 and true become "1" and "True". A null element would
        /// throw.
        /// </summary>
        public void kB(ktf values)
        {
            if (values == null)
            {
                enumValues = null;
            }
            else
            {
                if (values.W())
                {
                    enumValues = new kty<string>();
                }
                else
                {
                    kty<string> list = new kty<string>(values.n());
                    foreach (object item in values)
                    {
                        list.Add(item.ToString());
                    }

                    enumValues = list;
                }
            }
        }

        public Iuz il()
        {
            Iuz result = items;
            return result;
        }

        public void wS(Iuz value)
        {
            items = value;
        }

        public string iE()
        {
            string result = format;
            return result;
        }

        public void wc(string value)
        {
            format = value;
        }

        public string ii()
        {
            string result = type;
            return result;
        }

        /// <summary>
        /// Example: wo("array") stores the type and sets collectionFormat to "csv"; wo("string")
        /// stores it and sets collectionFormat to null, undoing any earlier wz.
        /// </summary>
        public void wo(string value)
        {
            type = value;
            this.wz(ArrayProperty.IsType(value) ? GetDefaultCollectionFormat() : null);
        }

        public string io()
        {
            string result = this.collectionFormat;
            return result;
        }

        public void wz(string value)
        {
            this.collectionFormat = value;
        }

        public void kA(bool value)
        {
            exclusiveMaximum = value;
        }

        public decimal lh()
        {
            decimal result = maximum;
            return result;
        }

        public void kD(decimal value)
        {
            maximum = value;
        }

        public bool lg()
        {
            bool result = exclusiveMinimum;
            return result;
        }

        public void ky(bool value)
        {
            exclusiveMinimum = value;
        }

        public decimal lA()
        {
            decimal result = minimum;
            return result;
        }

        public void kR(decimal value)
        {
            minimum = value;
        }

        public int ly()
        {
            int result = maxItems;
            return result;
        }

        public void ku(int value)
        {
            maxItems = value;
        }

        public int lD()
        {
            int result = minItems;
            return result;
        }

        public void kp(int value)
        {
            minItems = value;
        }

        public int iz()
        {
            int result = maxLength;
            return result;
        }

        public void kj(int value)
        {
            maxLength = value;
        }

        public int lX()
        {
            int result = minLength;
            return result;
        }

        public void kg(int value)
        {
            minLength = value;
        }

        /// <summary>
        /// This pair uses valuePattern, which is separate from AbstractParameter's pattern field;
        /// AbstractParameter's own iw and wE, reached through a base-typed reference, read and
        /// write pattern instead.
        /// </summary>
        public string iw()
        {
            string result = valuePattern;
            return result;
        }

        public void wE(string value)
        {
            valuePattern = value;
        }

        public bool lB()
        {
            bool result = uniqueItems;
            return result;
        }

        public void kh(bool value)
        {
            uniqueItems = value;
        }

        public bool lj()
        {
            bool result = exclusiveMaximum;
            return result;
        }

        protected AbstractSerializableParameter()
        {
        }
    }
}
