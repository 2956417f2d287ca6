/*
 * Base for schema property types: it holds name, type, format, example, XML settings, position,
 * title, description, access and the required, read-only and allow-empty flags. Subclass
 * constructors set the type, and sometimes the format; callers fill in the rest through the short
 * setters. wX and wB return the instance, so title and description can be set in a chain.
 */
namespace fn220P
{
    internal abstract partial class AbstractProperty : Iuz
    {
        protected internal string name;

        protected internal string type;

        protected internal string format;

        protected internal object example;

        /// <summary>
        /// XML serialization settings, left null until wp is called.
        /// </summary>
        protected internal Igc xml;

        protected internal bool required;

        /// <summary>
        /// Ordering index; it starts at 0 until wu sets it.
        /// </summary>
        protected internal int position;

        protected internal string description;

        protected internal string title;

        protected internal bool readOnly;

        protected internal bool allowEmptyValue;

        protected internal string access;

        /// <summary>
        /// Sets the title through wj and returns this instance, so calls can be chained.
        /// </summary>
        public Iuz wX(string value)
        {
            this.wj(value);
            Iuz result = this;
            return result;
        }

        /// <summary>
        /// Same pattern as wX, but it sets the description through wg.
        /// </summary>
        public Iuz wB(string value)
        {
            this.wg(value);
            Iuz result = this;
            return result;
        }

        public string ij()
        {
            string result = name;
            return result;
        }

        public void wA(string value)
        {
            name = value;
        }

        public object ih()
        {
            object result = example;
            return result;
        }

        /// <summary>
        /// Forwards to the object overload, which stores the value as given, with no conversion.
        /// </summary>
        public void wD(string value)
        {
            wD((object)value);
        }

        public void wD(object value)
        {
            example = value;
        }

        public int iy()
        {
            int result = position;
            return result;
        }

        public void wu(int value)
        {
            position = value;
        }

        public string kS()
        {
            string result = this.type;
            return result;
        }

        public void x(string value)
        {
            this.type = value;
        }

        public string kc()
        {
            string result = format;
            return result;
        }

        public void I(string value)
        {
            format = value;
        }

        public Igc iD()
        {
            Igc result = this.xml;
            return result;
        }

        public void wp(Igc value)
        {
            this.xml = value;
        }

        /// <summary>
        /// ObjectModel sets this flag through wy when a property's name is in its required list.
        /// </summary>
        public bool ig()
        {
            bool result = required;
            return result;
        }

        public void wy(bool value)
        {
            required = value;
        }

        public string kz()
        {
            string result = title;
            return result;
        }

        public void wj(string value)
        {
            title = value;
        }

        public string iX()
        {
            string result = description;
            return result;
        }

        public void wg(string value)
        {
            description = value;
        }

        public bool iA()
        {
            bool result = readOnly;
            return result;
        }

        public void wR(bool value)
        {
            readOnly = value;
        }

        /// <summary>
        /// Accepts a default value but stores nothing; BooleanProperty and StringProperty declare
        /// their own wV that keep it.
        /// </summary>
        public void wV(string value)
        {
        }

        public string iR()
        {
            string result = access;
            return result;
        }

        public void wM(string value)
        {
            access = value;
        }

        public bool iB()
        {
            bool result = allowEmptyValue;
            return result;
        }

        public void wh(bool value)
        {
            allowEmptyValue = value;
        }

        public kuf<string, object> iu()
        {
            kuf<string, object> result = vendorExtensions;
            return result;
        }

        /// <summary>
        /// Created with the instance and handed out by iu, so extensions are added to this map in
        /// place.
        /// </summary>
        protected internal kuf<string, object> vendorExtensions = new kuf<string, object>();

        protected AbstractProperty()
        {
        }
    }
}
