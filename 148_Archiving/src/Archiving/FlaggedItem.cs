/*
 * An item that carries a MapKey and a flag that can only be cleared once it is set; Clone copies
 * both fields along with the base state.
 */
namespace Archiving {
    internal class FlaggedItem : ItemBase, MappedValue {
        private bool flagged;
        private MapKey key;

        public FlaggedItem(int a, bool d, MapKey g) : base(a) {
			flagged = d;
			key = g;
		}
		
        /// <summary>
        /// Used only by Clone; the source is handed to the base constructor as an IRow.
        /// </summary>
        private FlaggedItem(FlaggedItem a) : base((IRow)a) {
			flagged = a.flagged;
			key = a.key;
		}
		
		public bool IsFlagged() {
			return flagged;
		}
		
		public void ClearFlag() {
			flagged = false;
		}
		
		public MapKey GetKey() {
			return key;
		}
		
		protected override ItemBase Clone() {
			FlaggedItem other = new FlaggedItem(this);
            return other;
        }
    }
}
