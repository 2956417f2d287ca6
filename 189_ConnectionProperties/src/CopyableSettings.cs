/*
 * ArchiveEntry whose Clone is MemberwiseClone, a shallow copy that shares referenced objects.
 */
namespace ConnectionProperties
{
	internal sealed class CopyableSettings : ArchiveEntry
	{
		public CopyableSettings()
		{
		}

		public override object Clone()
		{
			object copy = MemberwiseClone();
			return copy;
		}
	}
}
