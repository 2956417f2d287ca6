/*
 * IsEnabled ignores all state and returns false on every call.
 */
using System;

namespace DriverCore
{
    internal static class FeatureSwitch
    {
        public static global::System.Boolean IsEnabled()
        {
            return false;
        }
    }
}
