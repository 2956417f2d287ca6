/*
 * Declares the empty class Yta, which has no members.
 */
namespace fu220A {
	class Yta {
	}
}
