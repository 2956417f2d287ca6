/*
 * Schema model that points at a definition by reference instead of describing one, with an
 * optional title, description, properties and example. The reference is held as a GenericRef built
 * with RefType.Definition, so Nz must run before kl.
 */
namespace fn220P
{
    internal class RefModel : Iut
    {
        private GenericRef genericRef;

        private string description;

        private ExternalDocs externalDocs;

        private kuf<string, Iuz> properties;

        private object example;

        private string title;

        public RefModel()
        {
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

        public string kN()
        {
            string result = description;
            return result;
        }

        public void No(string value)
        {
            description = value;
        }

        public kuf<string, Iuz> kw()
        {
            kuf<string, Iuz> result = properties;
            return result;
        }

        public void NS(kuf<string, Iuz> value)
        {
            properties = value;
        }

        public object kk()
        {
            object result = example;
            return result;
        }

        public void Nc(object value)
        {
            example = value;
        }

        public ExternalDocs ki()
        {
            ExternalDocs result = this.externalDocs;
            return result;
        }

        /// <summary>
        /// The copy shares the same GenericRef, property map and example object and keeps the
        /// description, but the title and external docs are not carried over.
        /// </summary>
        public object kE()
        {
            RefModel copy = new RefModel();
            copy.genericRef = genericRef;
            copy.description = description;
            copy.properties = properties;
            copy.example = example;
            object result = copy;
            return result;
        }

        /// <summary>
        /// Always null, so callers get no extension map from a reference model.
        /// </summary>
        public kuf<string, object> ko()
        {
            kuf<string, object> result = null;
            return result;
        }

        /// <summary>
        /// Throws NullReferenceException if Nz has not been called.
        /// </summary>
        public string kl()
        {
            string result = genericRef.GetRef();
            return result;
        }

        /// <summary>
        /// Example: "Pet" makes kl() return "#/definitions/Pet"; a value starting with "http" is
        /// kept as written.
        /// </summary>
        public void Nz(string value)
        {
            genericRef = new GenericRef(RefType.Definition, value);
        }
    }
}
