/*
 * Declares the empty class Ytp, which has no members.
 */
namespace fu220A {
	class Ytp {
	}
}
