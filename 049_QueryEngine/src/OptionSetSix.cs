/*
 * Holds four public boolean flags; only Visible and Enabled start true.
 */
namespace QueryEngine {
    internal sealed class OptionSetSix {
        public bool Visible = true;
        public bool Enabled = true;
        public bool Locked = false;
        public bool Hidden = false;
    }
}
