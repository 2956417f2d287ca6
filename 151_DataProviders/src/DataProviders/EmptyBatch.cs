/*
 * Table with no members of its own; until Reset, every vtable lookup reports absent.
 */
namespace DataProviders {
	internal class EmptyBatch : FlatTable {
	}
}
