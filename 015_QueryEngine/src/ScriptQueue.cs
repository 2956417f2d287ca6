/*
 * Collects marked script entries in arrival order, for a caller to read in place or take as a
 * batch.
 */
namespace QueryEngine {
    internal class ScriptQueue : IScriptRunner {

        private ObjectList<IEntry> scripts = new ObjectList<IEntry>();
        private int count = 0;

        /// <summary>
        /// The entry must be a BagAdapter, or the cast throws before anything is added.
        /// </summary>
        public void RunScript(IEntry entry) {
            ((BagAdapter)entry).SetMarked(true);
            this.scripts.Add(entry);
            count++;
        }

        internal ObjectList<IEntry> GetScripts() {
            ObjectList<IEntry> result = this.scripts;
            return result;
        }

        /// <summary>
        /// Swaps in an empty list, so later entries collect apart from the returned batch.
        /// </summary>
        internal ObjectList<IEntry> TakeScripts() {
            ObjectList<IEntry> taken = this.scripts;
            this.scripts = new ObjectList<IEntry>();
            ObjectList<IEntry> result = taken;
            return result;
        }
    }
}
