/*
 * Holds a translated row: per-column expression strings plus an optional field-path rename map.
 */
namespace App.Counters
{
    internal class ColumnMapping
    {
        public string[] Names;

        public KeyValueMap<string, string> Lookup;
    }
}
