namespace ProviderSettings {
  internal class SequencedItem : ItemBase {
/// <summary>
/// Starts at 1; ToString passes it to ItemFormatter.
/// </summary>
internal int Position = 1;
    internal SequencedItem() {
    }

    override public string ToString()
    {
      // The text comes entirely from ItemFormatter, given this item and its current Position.
      ItemFormatter b = new ItemFormatter(this,  Position);
      string c = b.ToString();
      return c;
    }

  }
}
