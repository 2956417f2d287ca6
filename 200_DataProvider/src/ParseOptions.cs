/*
 * Immutable record of a label, position and size integers and an optional flag; readonly fields
 * can be set only during construction.
 */
namespace DataProvider
{
  internal sealed class ParseOptions
  {
    public readonly string Label;
    public readonly int Offset;
    public readonly int Length;
    public readonly int Line;
    public readonly int Column;
    public readonly int Depth;
    public readonly bool IsOptional;
  }
}
