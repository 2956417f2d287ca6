/*
 * Builds entries three ways, passing arguments unchanged to EntryBase constructors.
 */
using Records;

namespace Records {
	class FlexibleEntry : EntryBase {
		public FlexibleEntry() : base(
			0
		) {}
		public FlexibleEntry(int id, string text) : base(
			id, text
		) {}
		public FlexibleEntry(string text) : base(
		text) {}
	}
}
