/*
 * Declares an ErrorDetail subtype with no members, which IsDetailed checks nested contexts
 * against.
 */
namespace Archiving
{
    internal sealed class StatusError : ErrorDetail
    {
    }
}
