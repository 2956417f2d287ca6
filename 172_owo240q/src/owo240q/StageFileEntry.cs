/*
 * Holds a local path and its pa metadata; dt turns each such entry into one upload job.
 */
namespace owo240q
{
    internal sealed class StageFileEntry
    {
        public string localPath;

        public pa metadata;

        public StageFileEntry(string path, pa fileMetadata)
        {
            metadata = fileMetadata;
            localPath = path;
        }
    }
}
