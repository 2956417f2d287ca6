/*
 * LookupValue asks ResolveOverride first and uses the base lookup only when the result is null or
 * empty; ResolveOverride returns an empty string for every key, so each lookup reaches the base
 * class, and ReadAllKeys returns the base key list unchanged.
 */
namespace App.Records
{
    internal class DefaultLookup : LookupDefaultBase
    {
        private string ResolveOverride(string key, IQueryContext queryContext)
        {
            string s = "";
            return s;
        }

        public override string LookupValue(string key, IQueryContext queryContext)
        {
            string str = this.ResolveOverride(key, queryContext);
            bool flag = (str != null) && (str.Length > 0);
            if (!flag)
            {
                str = base.LookupValue(key, queryContext);
            }
            return str;
        }

        public override IStringList<string> ReadAllKeys()
        {
            IStringList<string> keys = base.ReadAllKeys();
            IStringList<string> result = keys;
            return result;
        }
    }
}
