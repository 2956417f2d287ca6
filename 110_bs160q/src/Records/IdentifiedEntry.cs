/*
 * Builds entries only from both an id and text, passed to EntryBase.
 */
using Records;

namespace Records {
	class IdentifiedEntry : EntryBase {
		public IdentifiedEntry(int id, string text) : base(
			id, text
		) {}
	}
}
