/*
 * Derives from AbstractFormatter and adds no members of its own.
 */
namespace DataProvider
{
	class NoOpFormatter : AbstractFormatter {

	}
}
