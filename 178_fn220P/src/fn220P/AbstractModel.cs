/*
 * Base for schema models: it keeps a title, a reference string, external documentation and its own
 * vendor-extension map, and exposes them through short-named accessors that implement Iut.
 */
namespace fn220P
{
    internal abstract partial class AbstractModel : Iut
    {
        private ExternalDocs externalDocs;

        private string reference;

        private string title;

        public ExternalDocs ki()
        {
            ExternalDocs result = externalDocs;
            return result;
        }

        public string kT()
        {
            string result = title;
            return result;
        }

        public void NE(string value)
        {
            title = value;
        }

        public kuf<string, object> ko()
        {
            // The map is created with the instance and never replaced here, so this never returns
            // null.
            kuf<string, object> result = vendorExtensions;
            return result;
        }

        public object kE()
        {
            // Always null in this base class; RefModel's kE instead returns a copy of itself.
            object result = null;
            return result;
        }

        public string kl()
        {
            string result = reference;
            return result;
        }

        public void Nz(string value)
        {
            reference = value;
        }

        protected AbstractModel()
        {
        }

        /// <summary>Holds definable vendor extensions.</summary>
        private kuf<string, object> vendorExtensions = new kuf<string, object>();
    }
}
