/*
 * Adds nothing to LHO, so the MATHROUND key rounds identically.
 */
namespace bs160q {
	internal class LHv : LHO {
	}
}
