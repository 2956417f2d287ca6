/*
 * Token class with no fields or methods, so an instance carries no data.
 */
namespace djo160V
{
    #pragma warning disable 1591
    internal class TdsNoOpToken
    {
    }
}
#pragma warning restore 1591
