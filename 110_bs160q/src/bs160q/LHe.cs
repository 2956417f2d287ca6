/*
 * Adds nothing to LYZ, so the MATHMOD key needs the same divisor parameter.
 */
namespace bs160q {
	internal class LHe : LYZ {
	}
}
