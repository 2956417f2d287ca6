/*
 * Adds nothing to LHc, so the MATHSUB key subtracts identically.
 */
namespace bs160q {
	internal class LHd : LHc {
	}
}
