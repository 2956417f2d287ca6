/*
 * Supplies one check that takes no input, keeps no state and reports false on every call.
 */
namespace App.Connector.Metadata
{
    internal static class BoolChecks
    {
        public static bool IsActive()
        {
            return false;
        }
    }
}
