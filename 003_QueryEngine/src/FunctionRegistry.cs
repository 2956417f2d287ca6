namespace QueryEngine
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;

    /// <summary>
    /// Keeps three function tables, looked up in order: per-instance registered functions, then the
    /// shared built-in catalogue, then user functions (only while allowUserFunctions is true). Keys
    /// are always stored upper-cased.
    /// </summary>
    internal class FunctionRegistry : IConfigStore
    {
        private static TypedHashtable<string, IInvoker> builtInFunctions;
        private TypedHashtable<string, IInvoker> registeredFunctions;
        private bool allowUserFunctions = true;
        private TypedHashtable<string, IInvoker> userFunctions;

        static FunctionRegistry()
        {
            Initialize();
        }

        public static void Initialize()
        {
            // Rebuilds the shared catalogue from scratch, so any earlier overrides from the
            // settings list are discarded on each call.
            builtInFunctions = FunctionCatalog.a();
            string s = ConnectorRegistry.Settings.s((SettingKey) 47, "WithoutPrecedence");
            // When the policy setting equals "WithoutPrecedence", a configured name that already
            // exists in the catalogue keeps its built-in entry instead of being replaced.
            bool saveOriginal = MetadataHelper.HX("WithoutPrecedence", s);
            string[] strArray = ConnectorRegistry.Settings.n((SettingKey) 43, null);
            for (int i = 0; (strArray != null) && (i < strArray.Length); i++)
            {
                IInvoker target;
                // Names are upper-cased so "sum" and "SUM" select the same branch and the same
                // catalogue key.
                string str3 = strArray[i].ToUpper();
                if (str3.Equals("SUM"))
                {
                    target = new NullResultFunction("SUM", 8, 1, 1);
                }
                else if (str3.Equals("AVG"))
                {
                    target = new NullResultFunction("AVG", -1, 1, 1);
                }
                else if (str3.Equals("MIN"))
                {
                    target = new NullResultFunction("MIN", -1, 1, 1);
                }
                else if (str3.Equals("MAX"))
                {
                    target = new NullResultFunction("MAX", -1, 1, 1);
                }
                else if (str3.Equals("COUNT"))
                {
                    target = new NullResultFunction("COUNT", 11, 0, 1);
                }
                else if (str3.Equals("COUNT_DISTINCT"))
                {
                    target = new NullResultFunction("COUNT_DISTINCT", 11, 1, 1);
                }
                else
                {
                    // Names not in the known aggregate list get a function accepting 0 to 255
                    // arguments.
                    target = new NullResultFunction(str3, -1, 0, 0xff);
                }
                if (!(saveOriginal && builtInFunctions.ContainsKey(str3)))
                {
                    builtInFunctions.Set(str3, target);
                }
            }
            // CASE, CAST and SCOPE_IDENTITY are added only when the settings list did not already
            // supply them, so a configured entry wins.
            if (!builtInFunctions.ContainsKey("CASE"))
            {
                builtInFunctions.Set("CASE", new CaseFunction());
            }
            if (!builtInFunctions.ContainsKey("CAST"))
            {
                builtInFunctions.Set("CAST", new CastFunction2());
            }
            if (!builtInFunctions.ContainsKey("SCOPE_IDENTITY"))
            {
                builtInFunctions.Set("SCOPE_IDENTITY", new ScopeIdentityFunction());
            }
        }

        /// <summary>
        /// Overrides the built-in catalogue for this instance, since FindFunction checks
        /// registeredFunctions first. A later call with the same name replaces the earlier entry.
        /// </summary>
        public void RegisterFunction(IInvoker G)
        {
            string key = null;
            if (G != null)
            {
                key = G.GetName();
            }
            // A null invoker or empty name is ignored silently rather than raising an error.
            if (MetadataHelper.Hs(key))
            {
                return;
            }
            key = key.ToUpper();
            if (this.registeredFunctions == null)
            {
                this.registeredFunctions = new TypedHashtable<string, IInvoker>();
            }
            this.registeredFunctions.Set(key, G);
        }

        public void SetAllowUserFunctions(bool b)
        {
            this.allowUserFunctions = b;
        }

        public IInvoker GetOption(string b)
        {
            IInvoker que = this.FindFunction(b);
            if (que == null)
            {
                throw new MetadataException("Functions", ErrorFactory.G("Unknown function: {0}", new object[] { b }));
            }
            return que;
        }

        public IInvoker GetSetting(string b)
        {
            return ResolveWithPolicy(this, "DummyTableName", b, ConnectorRegistry.Settings.s((SettingKey)47, (string)null));
        }

        public void SetOption(IInvoker b)
        {
            string name = null;
            if (b != null)
            {
                name = b.GetName();
            }
            if (MetadataHelper.Hs(name))
            {
                return;
            }
            string key = name.ToUpper();
            // Rejects a name that resolves in any table, so a user function can never shadow a
            // registered or built-in one.
            if (FindFunction(name) != null)
            {
                throw new MetadataException("Functions", ErrorFactory.G("The function '{0}' already exists.", new object[] { name }));
            }
            if (this.userFunctions == null)
            {
                this.userFunctions = new TypedHashtable<string, IInvoker>();
            }
            this.userFunctions.Set(key, b);
        }

        /// <summary>
        /// Policy e: "Disable" always returns the fixed built-in implementations; "FullFunction"
        /// accepts any name as a pass-through function when c is empty or setting 0x35 is on;
        /// "UnregisteredFunction" does the same only after lookup fails. Otherwise a lookup failure
        /// is rethrown.
        /// </summary>
        public static IInvoker ResolveWithPolicy(IConfigStore b, string c, string d, string e)
        {
            bool flag = ConnectorRegistry.Settings.q((SettingKey)0x35, false);
            bool flag2 = MetadataHelper.Hs(c);
            if ((e != null) && StringUtil2.n(e, "Disable"))
            {
                return CreateBuiltInFunction(b, d);
            }
            if (((e != null) && StringUtil2.n(e, "FullFunction")) && (!flag2 || flag))
            {
                return new NullResultFunction(d.ToUpper(), -1, 0, 0x3e8);
            }
            try
            {
                return b.GetOption(d);
            }
            catch (Exception exception)
            {
                // The original exception is rethrown unless the "UnregisteredFunction" policy
                // applies and the table-name condition allows the pass-through.
                if (((e == null) || !StringUtil2.n(e, "UnregisteredFunction")) || (flag2 && !flag))
                {
                    throw exception;
                }
            }
            return new NullResultFunction(d.ToUpper(), -1, 0, 0x3e8);
        }

        /// <summary>
        /// Any failure during resolution is swallowed and reported as false.
        /// </summary>
        public bool HasOption(string b, string c)
        {
            try
            {
                string e = ConnectorRegistry.Settings.s((SettingKey)47, "");
                IInvoker iq = ResolveWithPolicy(this, b, c, e);
                return ((iq != null) && iq.IsNullable());
            }
            catch (Exception)
            {
            }
            return false;
        }

        private IInvoker FindFunction(string b)
        {
            if (MetadataHelper.Hs(b))
            {
                // Null and empty names both throw "Unknown function" with an empty name rather
                // than returning null.
                throw new MetadataException("Functions", ErrorFactory.G("Unknown function: {0}", new object[] { "" }));
            }
            string key = b.ToUpper();
            if ((this.registeredFunctions != null) && this.registeredFunctions.ContainsKey(key))
            {
                return this.registeredFunctions.Get(key);
            }
            if ((builtInFunctions != null) && builtInFunctions.ContainsKey(key))
            {
                return builtInFunctions.Get(key);
            }
            return ((!this.allowUserFunctions || (this.userFunctions == null)) || !this.userFunctions.ContainsKey(key)) ? null : this.userFunctions.Get(key);
        }

        /// <summary>
        /// Only CAST, CASE and the five basic aggregates have fixed implementations here. Any other
        /// name falls back to the store's normal lookup, which throws when the name is unknown.
        /// </summary>
        private static IInvoker CreateBuiltInFunction(IConfigStore b, string c)
        {
            if (StringUtil2.n(c, "CAST"))
            {
                return new CastFunction2();
            }
            if (StringUtil2.n(c, "CASE"))
            {
                return new CaseFunction();
            }
            if (StringUtil2.n(c, "COUNT"))
            {
                return new CountFunction();
            }
            if (StringUtil2.n(c, "SUM"))
            {
                return new SumFunction();
            }
            if (StringUtil2.n(c, "AVG"))
            {
                return new AverageFunction();
            }
            if (StringUtil2.n(c, "MIN"))
            {
                return new MinFunction();
            }
            if (StringUtil2.n(c, "MAX"))
            {
                return new MaxFunction();
            }
            return b.GetOption(c);
        }
    }
}
