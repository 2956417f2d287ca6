/*
 * ArchiveEntry subtype that adds nothing beyond a public parameterless constructor.
 */
namespace ConnectionProperties
{
	internal sealed class DefaultSettings : ArchiveEntry
	{
		public DefaultSettings()
		{
		}
	}
}
