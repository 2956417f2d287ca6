/*
 * Schema level of the metadata cache, holding its CaE, one CBL per table type and a map of
 * procedures. Table types come from the provider's km() and kv() lists under upper-cased names, so
 * only types known at construction can be stored, invalidated or looked up. c stores a table into
 * the CBL of its type, or a procedure into procedures. S invalidates, Q raises states, and h
 * answers lookups. A named procedure is removed by copy-on-write, as on the other levels.
 */
using System;
using iv;
using System.Collections;

namespace dds220b
{
    internal sealed class CBU
    {
        /// <summary>
        /// Plays for procedures the part that bsd plays for a CBL.
        /// </summary>
        private CBC procedureState;
        private CaE schema;
        private CBH states;
        private SynchronizedOrderedDictionary procedures;
        private SynchronizedOrderedDictionary tableTypes;
        private fU provider;
        internal static char[] mH;

        internal CBU(CaE schema, fU provider, CBH states)
        {
            this.schema = schema;
            this.states = states;
            procedureState = CBC.P;
            procedures = new SynchronizedOrderedDictionary();
            tableTypes = new SynchronizedOrderedDictionary();
            this.provider = provider;
            CEM info = provider.dW();
            string[] types = info.km();
            for (int index = 0; index < types.Length; index++)
            {
                // Names must differ after ToUpper across both lists, since the insert uses
                // OrderedDictionary.Add, which throws on a duplicate key.
                tableTypes.y(types[index].ToUpper(), new CBL(types[index], this.states));
            }
            types = info.kv();
            for (int index = 0; index < types.Length; index++)
            {
                tableTypes.y(types[index].ToUpper(), new CBL(types[index], this.states));
            }
        }

        /// <summary>
        /// Follows the same rule as CBL.S. A null name collects every value under source's lock,
        /// and a given name looks up its CBO.P key. The result becomes null when the name is null
        /// or nothing matched, unless state is CBC.S.
        /// </summary>
        private static CER<object> Select(CBC state, string name, SynchronizedOrderedDictionary source)
        {
            CER<object> found = new CER<object>();
            if (name == null)
            {
                SynchronizedOrderedDictionary locked = default(SynchronizedOrderedDictionary);
                bool taken = false;
                try
                {
                    System.Threading.Monitor.Enter(locked = source, ref taken);
                    IDictionaryEnumerator enumerator = source.y();
                    while (enumerator.MoveNext())
                    {
                        found.Add(enumerator.Value);
                    }
                }
                finally
                {
                    if (taken)
                    {
                        System.Threading.Monitor.Exit(locked);
                    }
                }
            }
            else
            {
                string key = CBO.P(name);
                if (source.y(key))
                {
                    found.Add(source.D(key));
                }
            }
            CER<object> result;
            if (name == null && state != CBC.S)
            {
                result = null;
            }
            else
            {
                if (found.kH() == 0 && state != CBC.S)
                {
                    result = null;
                }
                else
                {
                    result = found;
                }
            }
            return result;
        }

        public CaE t()
        {
            return schema;
        }

        /// <summary>
        /// CBi.S clears the "TABLE" list and CBi.w the "VIEW" list, for one name or wholly when
        /// name is null; nothing happens if the provider did not declare that type. CBi.n removes
        /// one procedure, setting procedureState to CBC.W, or clears all, setting it to CBC.P.
        /// Other kinds are ignored.
        /// </summary>
        public void S(CBi kind, string name)
        {
            CBL list;
            if (kind == CBi.S)
            {
                if (tableTypes.y("TABLE"))
                {
                    list = (CBL)tableTypes.D("TABLE");
                    list.Q(name);
                }
            }
            else if (kind == CBi.w)
            {
                if (tableTypes.y("VIEW"))
                {
                    list = (CBL)tableTypes.D("VIEW");
                    list.Q(name);
                }
            }
            else if (kind == CBi.n)
            {
                if (name != null)
                {
                    string key = CBO.P(name);
                    SynchronizedOrderedDictionary copy = procedures.D();
                    copy.i(key);
                    procedures = copy;
                    procedureState = CBC.W;
                }
                else
                {
                    procedures = new SynchronizedOrderedDictionary();
                    procedureState = CBC.P;
                }
            }
        }

        /// <summary>
        /// Moves states to state, except those already at CBC.S, which stay there until an
        /// invalidation resets them. Example: lists at CBC.P and CBC.S given CBC.W end at CBC.W and
        /// CBC.S.
        /// </summary>
        public void Q(CBi kind, CBC state, string[] types)
        {
            if (kind == CBi.S)
            {
                OTn<CBL> enumerator = GetTableTypes(types).W();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        CBL list = enumerator.Current;
                        if (list.bsd != CBC.S)
                        {
                            list.bsd = state;
                        }
                    }
                }
                finally
                {
                    if (enumerator != null) ((IDisposable)enumerator).Dispose();
                }
            }
            else if (kind == CBi.n)
            {
                if (procedureState != CBC.S)
                {
                    procedureState = state;
                }
            }
        }

        /// <summary>
        /// For CBi.S, item must be a Caf whose V() picks the table type, with null meaning "TABLE".
        /// For CBi.n, item replaces any procedure with the same key. Other kinds are ignored.
        /// </summary>
        public void c(CBi kind, string name, object item)
        {
            if (kind == CBi.S)
            {
                CBL list = null;
                string type = ((Caf)item).V();
                if (type == null)
                {
                    type = "TABLE";
                }
                else
                {
                    // Upper-cased to match the keys built in the constructor, so "view" and "VIEW"
                    // reach the same list.
                    type = type.ToUpper();
                }
                if (tableTypes.y(type))
                {
                    list = (CBL)tableTypes.D(type);
                }
                else
                {
                    // A type that is not among the provider's types is rejected.
                    throw new ArgumentException("The table type '" + type + "' is not supported!");
                }
                list.S(name, item);
            }
            else if (kind == CBi.n)
            {
                string key = CBO.P(name);
                if (procedures.y(key))
                {
                    procedures.i(key);
                    procedures.y(key, item);
                }
                else
                {
                    procedures.y(key, item);
                }
            }
        }

        /// <summary>
        /// Only procedures (CBi.n) and tables (CBi.S) are answered; any other kind gives null.
        /// </summary>
        public CER<object> h(CBi kind, string name, string[] types)
        {
            if (kind == CBi.n)
            {
                return GetProcedures(name);
            }
            if (kind == CBi.S)
            {
                return GetTables(name, types);
            }
            return null;
        }

        /// <summary>
        /// Selects all lists when types is null or its first element is null. Otherwise it takes
        /// each listed type that exists, matched through ToUpper. types must be null or non-empty
        /// here, because types[0] is read.
        /// </summary>
        private CER<CBL> GetTableTypes(string[] types)
        {
            SynchronizedOrderedDictionary locked = default(SynchronizedOrderedDictionary);
            CER<CBL> result = new CER<CBL>();
            if (types == null || types[0] == null)
            {
                bool taken = false;
                try
                {
                    System.Threading.Monitor.Enter(locked = tableTypes, ref taken);
                    IDictionaryEnumerator enumerator = tableTypes.y();
                    while (enumerator.MoveNext())
                    {
                        result.Add((CBL)enumerator.Value);
                    }
                }
                finally
                {
                    if (taken)
                    {
                        System.Threading.Monitor.Exit(locked);
                    }
                }
            }
            else
            {
                for (int index = 0; index < types.Length; index++)
                {
                    string key = types[index].ToUpper();
                    if (tableTypes.y(key))
                    {
                        result.Add((CBL)tableTypes.D(key));
                    }
                }
            }
            return result;
        }

        private CER<object> GetProcedures(string name)
        {
            return Select(procedureState, name, procedures);
        }

        private CER<object> GetTables(string name, string[] types)
        {
            SynchronizedOrderedDictionary locked = default(SynchronizedOrderedDictionary);
            CER<object> result = new CER<object>();
            CER<string> keys = new CER<string>();
            // Unlike GetTableTypes, this accepts an empty array, which yields no keys and so an
            // empty, non-null result.
            if (types == null || (types.Length > 0 && types[0] == null))
            {
                bool taken = false;
                try
                {
                    System.Threading.Monitor.Enter(locked = tableTypes, ref taken);
                    IDictionaryEnumerator enumerator = tableTypes.y();
                    while (enumerator.MoveNext())
                    {
                        keys.Add((string)enumerator.Key);
                    }
                }
                finally
                {
                    if (taken)
                    {
                        System.Threading.Monitor.Exit(locked);
                    }
                }
            }
            else
            {
                for (int index = 0; index < types.Length; index++)
                {
                    keys.Add(types[index].ToUpper());
                }
            }
            for (int position = 0; position < keys.kH(); position++)
            {
                string key = keys.uE(position);
                // Unknown type names are skipped. Example: types {"table", "synonym"} with only
                // TABLE declared queries just the TABLE list.
                if (tableTypes.y(key))
                {
                    CBL list = (CBL)tableTypes.D(key);
                    CER<object> found = list.S(name);
                    // If any one list has no answer, the whole table lookup becomes null.
                    if (found == null)
                    {
                        return null;
                    }
                    result.D(found);
                }
            }
            return result;
        }
    }
}
