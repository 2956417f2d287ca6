/*
 * Declares an empty internal class with no members.
 */
using BigQueryConnector;

namespace BigQueryConnector
{
	internal class DefaultPlaceholder
	{
	}
}
