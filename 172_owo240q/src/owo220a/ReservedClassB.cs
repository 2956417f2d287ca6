/*
 * Declares another empty internal class with no members at all.
 */
namespace owo220a
{
internal class ReservedClassB
{
}
}
