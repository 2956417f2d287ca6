/*
 * Orders string keys by the integer values a Hashtable maps them to. The constructor copies every
 * key into the inherited Items list and keeps the table, so CompareItems can look both keys up.
 * GetName gives null for every key.
 */
namespace QueryEngine
{
    internal sealed class HashtableValueComparer : ColumnCollection<string>
    {
        public HashtableValueComparer(System.Collections.Hashtable paramHashtable)
            : base(new string[0])
        {
            var enumerator = paramHashtable.Keys.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    var obj = enumerator.Current;
                    var empty = (string)obj;
                    Items.Add(empty);
                }
            }
            finally
            {
                var disposable = enumerator as System.IDisposable;
                var flag = disposable == null;
                if (!flag)
                {
                    disposable.Dispose();
                }
            }

            Hash = paramHashtable;
        }

        /// <summary>
        /// Compares the two looked-up values. For example, with {"a":2, "b":5}, ("a","b") gives -1,
        /// ("b","a") gives 1 and ("a","a") gives 0. A key missing from the table yields null, and
        /// unboxing that to int throws NullReferenceException. A value that is not an int throws
        /// InvalidCastException.
        /// </summary>
        public override int CompareItems(string paramString1, string paramString2)
        {
            var num = (int)Hash[paramString1];
            var num2 = (int)Hash[paramString2];
            var flag = num <= num2;
            int result;
            if (flag)
            {
                var flag2 = num >= num2;
                if (flag2)
                {
                    result = 0;
                }
                else
                {
                    result = -1;
                }
            }
            else
            {
                result = 1;
            }

            return result;
        }

        protected internal override string GetName(string paramString)
        {
            string empty = null;
            return empty;
        }

        private System.Collections.Hashtable Hash = null;
    }
}
