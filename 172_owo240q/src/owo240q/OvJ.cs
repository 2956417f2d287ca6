/*
 * Pushes a state, value and node entry onto a stack capped at 100 slots.
 */
namespace owo240q {

internal partial class OvJ {
	private static void oC(PlC stack, int state, int value, Plv node) {
		Plf entry = new Plf();
		stack.k++;
		// k is raised before the check and stays raised when the entry is not stored.
		bool hasRoom = stack.k < 100;
		if (!hasRoom) {
			xE(stack, node);
		} else {
			stack.a[stack.k] = entry;
			entry.Q = state;
			entry.F = value;
			entry.h = node;
		}
	}
}
}
