/*
 * Holds five public boolean flags; Visible, Enabled and Sortable start true.
 */
namespace QueryEngine {
    internal sealed class OptionSetTwo {
        public bool Visible = true;
        public bool Enabled = true;
        public bool Sortable = true;
        public bool Hidden = false;
        public bool Locked = false;
    }
}
