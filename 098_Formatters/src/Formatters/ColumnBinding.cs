/*
 * Plain data holder pairing a source and target name with a map and observer.
 */
namespace Formatters
{
	internal class ColumnBinding
	{
		public string SourceName;

		public string TargetName;

		public NameMap Values;

		public IQueryObserver Reader;
	}
}
