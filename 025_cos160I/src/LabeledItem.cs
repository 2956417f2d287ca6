/// <summary>
/// Sealed subclass adding no members; its constructor forwards capacity and name unchanged to
/// IdentifiedEntity.
/// </summary>
internal sealed class LabeledItem : IdentifiedEntity
{
    public LabeledItem(int capacity, string name) : base(capacity, name) { }
}
