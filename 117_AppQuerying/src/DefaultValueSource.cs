/*
 * Adds a public static text field to ValueBase; the constructor passes name and source unchanged
 * to the base.
 */
namespace App.Querying
{
    internal sealed class DefaultValueSource : ValueBase
    {
        //Fields
        public static string FuncValueText = "VALUEOFFUNC";

        //Methods
        public DefaultValueSource(string name, IValueSource source) : base(name, source)
        {
        }

     }
}
