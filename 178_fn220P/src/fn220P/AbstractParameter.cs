/*
 * Base for request parameters: it stores location, name, description, access, pattern and the
 * required, read-only and allow-empty flags, each behind a getter/setter pair. Subclass
 * constructors fix the location ("body", "formData", "path", "query"), and
 * AbstractSerializableParameter adds type and validation constraints on top.
 */
namespace fn220P
{
    internal abstract class AbstractParameter
    {
        /// <summary>
        /// Location of the parameter; each subclass constructor sets it through wf rather than
        /// leaving it to callers.
        /// </summary>
        protected internal string @in;

        protected internal string name;

        protected internal string description;

        protected internal string access;

        protected internal string pattern;

        protected internal bool readOnly;

        protected internal bool allowEmptyValue;

        public string ip()
        {
            string result = @in;
            return result;
        }

        public void wf(string value)
        {
            @in = value;
        }

        public string iV()
        {
            string result = this.name;
            return result;
        }

        public void wT(string value)
        {
            this.name = value;
        }

        public string iM()
        {
            string result = description;
            return result;
        }

        public void wN(string value)
        {
            description = value;
        }

        /// <summary>
        /// Reads the required field declared further down, which starts false; PathParameter's
        /// constructor sets it to true.
        /// </summary>
        public bool iq()
        {
            bool result = required;
            return result;
        }

        public void ww(bool value)
        {
            required = value;
        }

        public string @if()
        {
            string result = access;
            return result;
        }

        public bool iT()
        {
            bool result = allowEmptyValue;
            return result;
        }

        public void wk(bool value)
        {
            allowEmptyValue = value;
        }

        public bool iN()
        {
            bool result = readOnly;
            return result;
        }

        public void wi(bool value)
        {
            readOnly = value;
        }

        public void wl(string value)
        {
            access = value;
        }

        /// <summary>
        /// AbstractSerializableParameter declares its own iw and wE over a separate valuePattern
        /// field.
        /// </summary>
        public string iw()
        {
            string result = pattern;
            return result;
        }

        public void wE(string value)
        {
            pattern = value;
        }

        /// <summary>
        /// Returns the map created at construction, so callers add extensions to it directly.
        /// </summary>
        public kuf<string, object> ik()
        {
            kuf<string, object> result = vendorExtensions;
            return result;
        }

        /// <summary>Holds definable vendor extensions.</summary>
        private kuf<string, object> vendorExtensions = new kuf<string, object>();

        protected internal bool required = false;

        protected AbstractParameter()
        {
        }
    }
}
