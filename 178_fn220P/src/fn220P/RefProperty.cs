/*
 * Property whose type is "ref" and that points at a definition through a GenericRef built with
 * RefType.Definition.
 */
namespace fn220P
{
    internal class RefProperty : AbstractProperty, Iuz
    {
        private GenericRef genericRef;

        public RefProperty()
        {
            SetType("ref");
        }

        public string kS()
        {
            string result = this.type;
            return result;
        }

        public void SetType(string value)
        {
            this.type = value;
        }

        public void SetReference(string value)
        {
            genericRef = new GenericRef(RefType.Definition, value);
        }

        /// <summary>
        /// Null until SetReference is called; after that it is the GenericRef's simplified form.
        /// </summary>
        public string GetSimpleRef()
        {
            string result;
            if (genericRef != null)
            {
                result = genericRef.GetSimpleRef();
            }
            else
            {
                result = null;
            }

            return result;
        }
    }
}
