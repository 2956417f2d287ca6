/*
 * Declares the class Jlx, which has no members.
 */
namespace frp200W  {
	class Jlx {
	}
}
