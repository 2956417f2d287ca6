/*
 * Keeps settings in a hashtable keyed by SettingKey2 and reads them back as booleans; Set returns
 * the bag, so calls can be chained.
 */
using System.Linq;

namespace QueryEngine
{
    class OptionBag
    {
        public OptionBag Set(SettingKey2 b, object c)
        {
            // The first value wins: a key that is already present is not overwritten, so setting
            // the same key twice keeps the earlier value.
            AddIfMissing(b, c);
            OptionBag result = this;
            return result;
        }

        public bool IsTrue(SettingKey2 b)
        {
            bool result = GetBool(b, false);
            return result;
        }

        public bool GetBool(SettingKey2 b, bool c)
        {
            object obj = Lookup(b);
            bool result;
            // Missing keys and non-bool values both fall back to c, e.g. a stored string "true"
            // gives the default.
            bool flag = obj is bool;
            if (flag)
            {
                result = (bool)obj;
            }
            else
            {
                result = c;
            }
            return result;
        }
        public IStatementRewriter CreateBuilder()
        {
            IStatementRewriter result = new IStatementRewriter(this);
            return result;
        }
        private void AddIfMissing(SettingKey2 b, object c)
        {
            bool flag = options.ContainsKey(b);
            if (!flag)
            {
                options.Set(b, c);
            }
        }
        private object Lookup(SettingKey2 b)
        {
            object result;
            // A missing key yields null, which GetBool then treats as not a bool.
            bool flag = !options.ContainsKey(b);
            if (!flag)
            {
                result = options.Get(b);
            }
            else
            {
                result = null;
            }
            return result;
        }
        private TypedHashtable<SettingKey2, object> options = new TypedHashtable<SettingKey2, object>();
        public OptionBag()
        {
        }

    }
}
