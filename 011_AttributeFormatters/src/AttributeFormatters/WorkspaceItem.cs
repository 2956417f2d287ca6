/*
 * A single service entry: its kind (EntitySet by default), link and title.
 */
namespace AttributeFormatters {
  internal sealed class WorkspaceItem {
    public string Kind = "EntitySet";

    public string Href = "";

    public string Title = "";
  }
}
