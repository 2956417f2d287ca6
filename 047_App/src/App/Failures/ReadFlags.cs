/*
 * Boolean switches passed to the sheet reader through QueryOptions.Flags.
 */
namespace App.Failures
{
    internal sealed class ReadFlags
    {
        public bool UseCache = true;
        public bool AllowNulls = false;
        public bool TrimValues = false;
    }
}
