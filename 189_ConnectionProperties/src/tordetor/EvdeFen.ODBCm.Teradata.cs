/*
 * Defines an entry that passes null as its first base argument and hands out ChildEntryHandler
 * instances.
 */
namespace tordetor {
	#region DetachedEntry
	
	internal sealed class DetachedEntry : EntryBase {
		public DetachedEntry(object o) : base(null, o) {
		}
		
		protected internal override EntryHandler CreateHandler() {
			// Each call returns a new handler bound to this entry.
			EntryHandler o = new ChildEntryHandler(false, this);
			return o;
		}
	}
	#endregion DetachedEntry
}
