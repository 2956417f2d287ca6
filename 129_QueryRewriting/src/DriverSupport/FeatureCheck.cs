        /*
         * Reports a constant feature flag: IsEnabled takes no input and always returns false.
         */
        using System.Security.Cryptography;

        namespace DriverSupport
        {
            internal static class FeatureCheck
            {
                public static bool IsEnabled()
                {
                    return false;
                }
            }
        }
