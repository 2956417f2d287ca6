/*
 * Maps formatter function names to implementing types and keeps per-scope setting bags for a
 * context holder. FunctionTypeRegistry builds its name-to-type table under a lock on the first
 * lookup, then answers from that table and passes any name it lacks to cMc.R. ContextHolderBase
 * stores the AdapterOptions given to SetContext. For each read it picks a PropertyBag by the scope
 * key a subclass supplies, falling back to FeatureSwitches.Current2.
 */
using System;
using System.Data.SqlTypes;
using System.Threading;

using MelmeTro;

namespace QueryEngine
{
    internal class FunctionTypeRegistry
    {

        /// <summary>
        /// Double-checked locking: the unlocked null test lets later calls skip the lock entirely.
        /// The second test inside the lock stops two threads that both saw null from building the
        /// table twice. The table is filled in a local and assigned to functionTypes only after
        /// every entry is in place.
        /// </summary>
        public static Type GetFunctionType(String name)
        {
            bool flag;
            Type result;

            if (functionTypes == null)
            {
                bool lockTaken = false;
                object lockObject = syncRoot;

                try
                {
                    // Passing lockTaken by ref means the flag is set only once the lock is held,
                    // so the finally exits only a lock that was actually taken, even if Enter
                    // throws.
                    Monitor.Enter(lockObject = syncRoot, ref lockTaken);
                    if (functionTypes == null)
                    {
                        // A name missing from this block is not in the table, so lookups for it
                        // always go to the fallback.
                        SynchronizedTable<string, Type> types = new SynchronizedTable<string, Type>();
                        types.Swap("MELMETRO.FORMATTERS.ABS2", typeof(AbsFunction));
                        types.Swap("MELMETRO.FORMATTERS.ACOS", typeof(AcosFunction));
                        types.Swap("MELMETRO.FORMATTERS.ASCII", typeof(AsciiFunction));
                        types.Swap("MELMETRO.FORMATTERS.ASIN", typeof(AsinFunction));
                        types.Swap("MELMETRO.FORMATTERS.ATAN", typeof(AtanFunction));
                        types.Swap("MELMETRO.FORMATTERS.ATN2", typeof(Atan2Function));
                        types.Swap("MELMETRO.FORMATTERS.CEILING2", typeof(CeilingFunction));
                        types.Swap("MELMETRO.FORMATTERS.CHAR2", typeof(CharFunction));
                        types.Swap("MELMETRO.FORMATTERS.CHARINDEX", typeof(CharIndexFunction));
                        types.Swap("MELMETRO.FORMATTERS.CONCAT", typeof(ConcatFunction));
                        types.Swap("MELMETRO.FORMATTERS.CONTAINS2", typeof(kMJ));
                        types.Swap("MELMETRO.FORMATTERS.COS", typeof(kMY));
                        types.Swap("MELMETRO.FORMATTERS.COT", typeof(kMx));
                        types.Swap("MELMETRO.FORMATTERS.CURRENT_DATE", typeof(kMs));
                        types.Swap("MELMETRO.FORMATTERS.CURRENT_TIMESTAMP", typeof(kMt));
                        types.Swap("MELMETRO.FORMATTERS.DATEADD2", typeof(kMi));
                        types.Swap("MELMETRO.FORMATTERS.DATEDIFF2", typeof(kMB));
                        types.Swap("MELMETRO.FORMATTERS.DATEFROMPARTS", typeof(kMw));
                        types.Swap("MELMETRO.FORMATTERS.DATENAME", typeof(kMh));
                        types.Swap("MELMETRO.FORMATTERS.DATEPART", typeof(kMz));
                        types.Swap("MELMETRO.FORMATTERS.DATETIME2FROMPARTS", typeof(kRO));
                        types.Swap("MELMETRO.FORMATTERS.DATETIMEFROMPARTS", typeof(kRa));
                        types.Swap("MELMETRO.FORMATTERS.DAY2", typeof(kRF));
                        types.Swap("MELMETRO.FORMATTERS.DEGREES", typeof(kRk));
                        types.Swap("MELMETRO.FORMATTERS.EOMONTH", typeof(kRD));
                        types.Swap("MELMETRO.FORMATTERS.ENDSWITH2", typeof(kRc));
                        types.Swap("MELMETRO.FORMATTERS.EXP", typeof(kRl));
                        types.Swap("MELMETRO.FORMATTERS.EXPR2", typeof(kRe));
                        types.Swap("MELMETRO.FORMATTERS.FLOOR2", typeof(kRM));
                        types.Swap("MELMETRO.FORMATTERS.FORMAT", typeof(kRR));
                        types.Swap("MELMETRO.FORMATTERS.GETDATE", typeof(kRQ));
                        types.Swap("MELMETRO.FORMATTERS.GETUTCDATE", typeof(kRu));
                        types.Swap("MELMETRO.FORMATTERS.INDEXOF", typeof(kRn));
                        types.Swap("MELMETRO.FORMATTERS.ISDATE", typeof(kRJ));
                        types.Swap("MELMETRO.FORMATTERS.ISNULL", typeof(kRY));
                        types.Swap("MELMETRO.FORMATTERS.JSON_EXTRACT", typeof(kRt));
                        types.Swap("MELMETRO.FORMATTERS.LEFT", typeof(kRh));
                        types.Swap("MELMETRO.FORMATTERS.LEN", typeof(kRz));
                        types.Swap("MELMETRO.FORMATTERS.LOG", typeof(kVO));
                        types.Swap("MELMETRO.FORMATTERS.LOG10", typeof(kVa));
                        types.Swap("MELMETRO.FORMATTERS.LOWER", typeof(kVF));
                        types.Swap("MELMETRO.FORMATTERS.LTRIM", typeof(kVk));
                        types.Swap("MELMETRO.FORMATTERS.MONTH2", typeof(kVD));
                        types.Swap("MELMETRO.FORMATTERS.NCHAR", typeof(kVl));
                        types.Swap("MELMETRO.FORMATTERS.PATINDEX", typeof(kVe));
                        types.Swap("MELMETRO.FORMATTERS.PI", typeof(kVM));
                        types.Swap("MELMETRO.FORMATTERS.POWER", typeof(kVR));
                        types.Swap("MELMETRO.FORMATTERS.QUOTENAME", typeof(kVV));
                        types.Swap("MELMETRO.FORMATTERS.RADIANS", typeof(kVg));
                        types.Swap("MELMETRO.FORMATTERS.RAND2", typeof(kVQ));
                        types.Swap("MELMETRO.FORMATTERS.REPLACE2", typeof(kVp));
                        types.Swap("MELMETRO.FORMATTERS.REPLICATE", typeof(kVu));
                        types.Swap("MELMETRO.FORMATTERS.REVERSE", typeof(kVn));
                        types.Swap("MELMETRO.FORMATTERS.RIGHT", typeof(kVJ));
                        types.Swap("MELMETRO.FORMATTERS.ROUND2", typeof(kVY));
                        types.Swap("MELMETRO.FORMATTERS.RTRIM", typeof(kVx));
                        types.Swap("MELMETRO.FORMATTERS.SIGN", typeof(kVs));
                        types.Swap("MELMETRO.FORMATTERS.SIN", typeof(kVt));
                        types.Swap("MELMETRO.FORMATTERS.SMALLDATETIMEFROMPARTS", typeof(kVi));
                        types.Swap("MELMETRO.FORMATTERS.SOUNDEX", typeof(kVB));
                        types.Swap("MELMETRO.FORMATTERS.SPACE", typeof(kVw));
                        types.Swap("MELMETRO.FORMATTERS.SQRT2", typeof(kVh));
                        types.Swap("MELMETRO.FORMATTERS.SQUARE", typeof(kVz));
                        types.Swap("MELMETRO.FORMATTERS.STARTSWITH2", typeof(kgO));
                        types.Swap("MELMETRO.FORMATTERS.STR", typeof(kga));
                        types.Swap("MELMETRO.FORMATTERS.STUFF", typeof(kgF));
                        types.Swap("MELMETRO.FORMATTERS.SUBSTRING2", typeof(kgk));
                        types.Swap("MELMETRO.FORMATTERS.SYSDATETIME", typeof(kgc));
                        types.Swap("MELMETRO.FORMATTERS.SYSUTCDATETIME", typeof(kRp));
                        types.Swap("MELMETRO.FORMATTERS.TAN", typeof(kgD));
                        types.Swap("MELMETRO.FORMATTERS.TIMEFROMPARTS", typeof(kgl));
                        types.Swap("MELMETRO.FORMATTERS.TRIM2", typeof(kgM));
                        types.Swap("MELMETRO.FORMATTERS.TOSTRING", typeof(kge));
                        types.Swap("MELMETRO.FORMATTERS.UNICODE", typeof(kgR));
                        types.Swap("MELMETRO.FORMATTERS.UPPER", typeof(kgV));
                        types.Swap("MELMETRO.FORMATTERS.XML_EXTRACT", typeof(kgg));
                        types.Swap("MELMETRO.FORMATTERS.YEAR2", typeof(kgQ));
                        functionTypes = types;
                    }
                }
                finally
                {
                    // flag is reused here and again for the lookup result; a true value here means
                    // the lock was never taken.
                    flag = !lockTaken;
                    if (!flag)
                    {
                        Monitor.Exit(lockObject);
                    }
                }
            }
            // Keys are matched as given, in upper case with the MELMETRO.FORMATTERS prefix. No case
            // folding or prefixing happens here, so callers must pass the full key.
            flag = !functionTypes.ContainsKey(name);
            if (!flag)
            {
                result = functionTypes.GetItem(name);
            }
            else
            {
                // Any name not in the table is passed unchanged to cMc.R, and its result is
                // returned as is.
                result = cMc.R(name);
            }
            return result;
        }

        /// <summary>
        /// Null until the first GetFunctionType call builds it; it is assigned only once, inside
        /// the locked null check.
        /// </summary>
        private static SynchronizedTable<string, Type> functionTypes = null;

        /// <summary>
        /// Used only for the one-time build; lookups after that take no lock.
        /// </summary>
        private static Object syncRoot = new object();

    }

    /// <summary>
    /// SetContext must run before FH, GetSettings or AddSettings, because it creates the scope
    /// table. Calling SetContext again discards each scope bag added so far.
    /// </summary>
    internal abstract class ContextHolderBase : Fgh, IContextHolder
    {
        private AdapterOptions context;
        /// <summary>
        /// Filled only through AddSettings and read only by GetSettings.
        /// </summary>
        private SynchronizedTable<string, PropertyBag> settingsByScope;

        public abstract void xw();

        /// <summary>
        /// Key of the current scope; null selects the shared FeatureSwitches.Current2 bag.
        /// </summary>
        protected internal abstract string GetScopeKey();

        public void SetContext(AdapterOptions options)
        {
            context = options;
            settingsByScope = new SynchronizedTable<string, PropertyBag>();
        }

        public AdapterOptions GetContext()
        {
            return context;
        }

        /// <summary>
        /// Returns the same object as GetContext.
        /// </summary>
        public AdapterOptions xD()
        {
            return context;
        }

        /// <summary>
        /// The bag is chosen on each call, so the same key can read different values as the scope
        /// changes.
        /// </summary>
        public object FH(SettingKey key)
        {
            return GetSettings().GetObject(key);
        }

        /// <summary>
        /// Both a null scope key and a key never passed to AddSettings yield
        /// FeatureSwitches.Current2 rather than an error.
        /// </summary>
        protected internal PropertyBag GetSettings()
        {
            string scope = GetScopeKey();
            if (scope == null || !settingsByScope.ContainsKey(scope))
            {
                return FeatureSwitches.Current2;
            }
            return settingsByScope.GetItem(scope);
        }

        /// <summary>
        /// A bag added here is used only while GetScopeKey returns this same scope string.
        /// </summary>
        protected internal void AddSettings(string scope, PropertyBag settings)
        {
            settingsByScope.Swap(scope, settings);
        }
    }
}
