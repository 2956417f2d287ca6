/*
 * Declares an empty internal class that has no members or behavior.
 */
namespace fpp220m
{
    internal class BoB
    {
    }
}
