/*
 * Forwards three constructor shapes to NamedItem, adding nothing else.
 */
#region NAMESPACES
#endregion NAMESPACES

namespace cos160P {
    internal class FlexibleItem : NamedItem {
        /// <summary>
        /// Calls the base's int overload with 0.
        /// </summary>
        public FlexibleItem() : base(0) { }
        public FlexibleItem(int id, string name) : base(id, name) { }
        public FlexibleItem(string name) : base(name) { }
    }
}
