/*
 * Holds four read-only integer parts, Major, Minor, Patch and Build, set once by the constructor,
 * plus a shared Default instance.
 */
namespace QueryEngine
{
	class ColumnMapping
	{
		public readonly int Major;
		public readonly int Minor;
		public readonly int Patch;
		public readonly int Build;

		public ColumnMapping(int major, int minor, int patch, int build)
		{
		  Major = major;
		  Minor = minor;
		  this.Patch = patch;
		  this.Build = build;
		}

		public readonly static ColumnMapping Default = new ColumnMapping(3, 1, 1, 0);
	}
}
