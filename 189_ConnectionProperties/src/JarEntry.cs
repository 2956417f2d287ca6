/*
 * Archive entry type JarArchiver creates, with no members beyond ArchiveEntry's.
 */
namespace ConnectionProperties
{
	internal sealed class JarEntry : ArchiveEntry
	{
		public JarEntry() : base()
		{
		}
	}
}
