/*
 * Adds nothing to LYi, so the JUST key pads on the right like LJUST.
 */
using System.Web;

namespace bs160q {
	internal class LYk : LYi {
	}
}
