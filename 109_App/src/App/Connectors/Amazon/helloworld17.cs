/*
 * Defines a named value holder with a position and type label, plus two memberless classes.
 */
namespace App.Connectors.Amazon
{
	internal class NamedValue
	{
		public string Name;
		public object Value;
		public int Position;
		public string TypeName;
		public NamedValue(string name, object value) {
			Name = name;
			Value = value;
			// Set to "String" whatever the value's runtime type; the constructor leaves Position
			// at 0.
			TypeName = "String";
		}
	}

	internal class EmptyRecord
	{
	}

	internal class EmptyMarker
	{
	}
}
