/*
 * Adds nothing to LBn, so the MATHADD key behaves like ADD.
 */
namespace bs160q {
	internal class LYX : LBn {
	}
}
