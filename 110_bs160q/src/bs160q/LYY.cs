/*
 * Adds nothing to LYe, so the JOIN key behaves like IMPLODE.
 */
namespace bs160q {
	internal class LYY : LYe {
	}
}
