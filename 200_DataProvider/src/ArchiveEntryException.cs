/*
 * ArchiveException subtype that always carries code 310; ArchiveFile2 swallows it wherever it
 * catches it.
 */
namespace DataProvider
{
    internal sealed class ArchiveEntryException:ArchiveException
    {
        public ArchiveEntryException(string message):base(310, message)
        {
        }
    }
}
