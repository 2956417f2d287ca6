/*
 * Holds four public boolean flags; only Visible and Enabled start true.
 */
namespace QueryEngine {
    internal sealed class OptionSetFour {
        public bool Visible = true;
        public bool Enabled = true;
        public bool Hidden = false;
        public bool Locked = false;
    }
}
