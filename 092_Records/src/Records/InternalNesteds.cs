/*
 * Holds a name-value pair with an ordinal and type name, plus two classes that have only empty
 * constructors.
 */
namespace Records
{
    internal class NamedValue
    {
        public string Name;
        public object Value;
        public int Ordinal;
        public string TypeName;

        public NamedValue(string name, object value)
        {
            Name = name;
            Value = value;
            // TypeName is set to "String" whatever type value has, and Ordinal stays zero.
            this.TypeName = "String";
        }
    }

    internal class OptionsBase
    {
        public OptionsBase()
        {
        }
    }

    internal class ReservedState
    {
        public ReservedState()
        {
        }
    }
}
