/*
 * Adds nothing to LHL, so the MATHPOW key computes powers identically.
 */
namespace bs160q {
	internal class LHQ : LHL {
	}
}
