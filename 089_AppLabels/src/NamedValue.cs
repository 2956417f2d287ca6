/*
 * Holds a name with an object value and a type label.
 */
namespace App.Labels
{
    internal class NamedValue
    {
        public string Name;
        public object Value;
        public string TypeName;
        public NamedValue(string name, object value)
        {
            this.Name = name;
            this.Value = value;
            // Always String, whatever the runtime type of value is.
            this.TypeName = "String";
        }
    }
}
