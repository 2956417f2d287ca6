/*
 * Declares an empty sealed class with no fields or methods.
 */
namespace owo240q
{
    internal sealed class JsonNull
    {
    }
}
