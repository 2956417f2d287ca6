/*
 * Concrete entry type that adds nothing to TarHeader; ManifestArchive's entry list holds these.
 */
namespace DataProvider
{
    internal sealed class ArchiveEntry:TarHeader
    {
        public ArchiveEntry()
        {
        }
    }
}
