/*
 * Two internal classes whose constructors pass name and value unchanged to BaseEntry.
 */
namespace Core {
	internal class Entry : BaseEntry {
		public Entry (string name, string value) : base (name, value)
		{
		}
	}
	internal class DerivedEntry : Entry {
		public DerivedEntry (string name, string value) : base (name, value)
		{
		}
	}
}
