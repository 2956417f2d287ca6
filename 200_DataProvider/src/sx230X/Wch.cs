/*
 * Declares the class Wch with no fields or methods.
 */
using sz282X;

namespace sx230X {
	class Wch {
	}
}
