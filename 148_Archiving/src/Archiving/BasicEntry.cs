/*
 * Entry type with no members of its own, used for the manifest-aware engine's entries.
 */
namespace Archiving {
	internal sealed class BasicEntry : TarEntry {
	}
}
