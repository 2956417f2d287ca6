/*
 * IsEnabled always returns false; it reads no input and keeps no state.
 */
namespace dgp200P {
	internal static class FeatureSwitch {
		public static bool IsEnabled () {
			return false;
		}
	}
}
