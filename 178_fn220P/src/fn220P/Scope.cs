namespace fn220P
{
    /// <summary>
    /// A scope with a description and a value type. Only the value type can be read back.
    /// </summary>
    internal class Scope
    {
        /// <summary>The description.</summary>
        private string description;

        /// <summary>The type.</summary>
        private Iuz valueType;

        /// <summary>Sets the description.</summary>
        /// <param name = "value">the new description</param>
        public void SetDescription(string value)
        {
            description = value;
        }

        /// <summary>Gets the type.</summary>
        /// <returns>the type</returns>
        public Iuz GetValueType()
        {
            Iuz result = valueType;
            return result;
        }

        /// <summary>Sets the type.</summary>
        /// <param name = "value">the new type</param>
        public void SetValueType(Iuz value)
        {
            valueType = value;
        }

        /// <summary>Holds definable vendor extensions.</summary>
        private kuf<string, object> vendorExtensions = new kuf<string, object>();
    }
}
