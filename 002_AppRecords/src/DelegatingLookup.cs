/*
 * Forwards key listing and value lookup to a private DefaultLookup created with each instance, so
 * both calls behave as that class does.
 */
namespace App.Records
{
    internal class DelegatingLookup : LookupBase
    {
        private DefaultLookup inner = new DefaultLookup();

        public override IStringList<string> ReadAllKeys()
        {
            IStringList<string> keys = this.inner.ReadAllKeys();
            return keys;
        }

        public override string LookupValue(string key, IQueryContext queryContext)
        {
            string str = this.inner.LookupValue(key, queryContext);
            return str;
        }
    }
}
