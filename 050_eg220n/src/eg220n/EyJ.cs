/*
 * Declares an empty internal class that has no members or behavior.
 */
namespace eg220n
{
    internal class EyJ
    {
    }
}
