/*
 * Property with type "object" by default that can hold a reference, always read against
 * RefType.Definition.
 */
namespace fn220P
{
    internal class ObjectProperty : AbstractProperty, Iuz
    {
        private GenericRef reference;

        public ObjectProperty()
        {
            SetType("object");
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

        /// <summary>
        /// A short name such as "Pet" is stored as "#/definitions/Pet".
        /// </summary>
        public void SetReference(string value)
        {
            reference = new GenericRef(RefType.Definition, value);
        }
    }
}
