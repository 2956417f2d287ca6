/*
 * Delegate type for a predicate that tests a doB connection against a td filter.
 */
namespace eo160w
{
	internal delegate bool ConnectionFilter(td filter, doB connection);
}
