/*
 * Part of a sealed partial class that keeps a private string array.
 */
namespace dwo240f
{
  internal sealed partial class RowValueReader : gJ
    {
    /// <summary>
    /// Defaults to null until assigned.
    /// </summary>
    private string[] values;
  }
}
