/*
 * Holds prefix, suffix, note and comment strings plus name and tag lists, all starting empty.
 */
namespace AttributeFormatters {
  internal sealed class CollectionInfo {
    public string Prefix = "";

    public ItemList<string> Names = new ItemList<string>();

    public string Suffix = "";

    public ItemList<string> Tags = new ItemList<string>();

    public string Note = "";

    public string Comment = "";
  }
}
