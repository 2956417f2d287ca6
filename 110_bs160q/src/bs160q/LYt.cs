/*
 * Adds nothing to LYp, so the LESSTHAN key compares exactly like ISLESS.
 */
namespace bs160q {
	internal class LYt : LYp {
	}
}
