/*
 * Declares an empty internal class with no fields or methods.
 */
namespace owo220a
{
internal class ReservedClassA
{
}
}
