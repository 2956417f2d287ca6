/*
 * Holds one parsed pseudo-column entry: kind, table name and column name.
 */
namespace eo160m
{
    internal class CEd
    {
        public CEB i;
        public string u;
        public string w;
    }
}
