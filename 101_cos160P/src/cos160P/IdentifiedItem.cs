/*
 * NamedItem subclass whose only constructor requires both an id and a name.
 */
#region NAMESPACES
#endregion NAMESPACES

namespace cos160P {
    internal class IdentifiedItem : NamedItem {
        public IdentifiedItem(int id, string name) : base(id, name) { }
    }
}
