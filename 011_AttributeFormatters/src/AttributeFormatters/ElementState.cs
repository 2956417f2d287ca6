/*
 * Holds a value, a prefix and a namespace, each starting as an empty string.
 */
namespace AttributeFormatters
{
	internal sealed class ElementState
	{
		public string Value;
		public string Prefix;
		public string Namespace;
		public ElementState()
		{
			Value = "";
			Prefix = "";
			Namespace = "";
		}
	}
}
