/*
 * Plain holder of a key and a label, both starting empty, plus its own new header collection.
 */
namespace App.Catalog
{
	internal sealed class ContextState
	{
		public string Key = "";

		public string Label = "";

		public HeaderCollection Details = new HeaderCollection();
	}
}
