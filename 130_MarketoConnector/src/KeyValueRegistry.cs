/*
 * Keeps a class-wide map of named string maps plus one string map per instance.
 */
namespace MarketoConnector
{
    internal partial class KeyValueRegistry
    {
        private static ParameterMap<string, ParameterMap<string, string>> groups;
        private ParameterMap<string, string> values = new ParameterMap<string, string>();
        /// <summary>
        /// Private, so only code inside this class can create instances.
        /// </summary>
        private KeyValueRegistry()
        {
        }
    }
}
