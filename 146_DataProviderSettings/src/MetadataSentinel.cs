/*
 * Declares an internal class with no fields, methods or behavior.
 */
namespace DataProviderSettings
{
	internal class MetadataSentinel
	{
	}
}
