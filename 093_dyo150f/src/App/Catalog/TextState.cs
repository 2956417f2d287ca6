/*
 * Plain holder of three public string fields, each starting as an empty string.
 */
namespace App.Catalog
{
    internal sealed class TextState
	{
		public string Name = "";

		public string Value = "";
        public string Kind = "";
	}
}
