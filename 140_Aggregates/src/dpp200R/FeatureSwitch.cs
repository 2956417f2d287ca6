/*
 * Reports the switch as off, since IsEnabled returns false unconditionally.
 */
namespace dpp200R
{
    internal static class FeatureSwitch
    {
        public static bool IsEnabled()
        {
            return false;
        }
    }
}
