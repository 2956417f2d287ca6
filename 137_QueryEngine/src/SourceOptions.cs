/*
 * Plain settings holder: enable switch, column filter and behaviour flags.
 */
namespace QueryEngine {
internal class SourceOptions
{
	public bool Enabled;

	public ColumnFilter Filter;

	public bool UseTempTable;

	public bool SkipDeletes;

	public bool Verbose;
}
} // namespace QueryEngine
