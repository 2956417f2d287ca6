/*
 * Static helper whose only method, e, ignores all state and always returns false.
 */
namespace sybeLio {
	internal static class FaZ {
		public static bool e(){
			return false;
		}
	}
}
