/*
 * Declares an empty internal class with no members.
 */
using System.Security;

namespace DataProvider.Metadata
{
    internal class PlaceholderMetadata
    {
    }
}
