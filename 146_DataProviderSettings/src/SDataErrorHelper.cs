/*
 * Adds nothing to ErrorFactory except a public parameterless constructor.
 */
namespace DataProviderSettings
{
	class SDataErrorHelper : ErrorFactory
	{
        public SDataErrorHelper() {}
	}
}
