/*
 * Defines the whitespace-trimming modes that CsvParser and FixedWidthParser consult for each
 * field.
 */
namespace Archiving
{
    using Archiving;

    internal class CsvOptions
    {
        public CsvOptions()
        {
        }

        internal enum ParseMode
        {
            None = 0,
            TrimBoth = 1,
            TrimLeading = 2,
            TrimTrailing = 3
        }
    }
}
