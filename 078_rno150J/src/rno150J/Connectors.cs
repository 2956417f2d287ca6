/*
 * Keeps a registry of XHH finders and four lookup indexes, one for each connector kind 1 to 4,
 * over connector types found in assemblies or functions listed in profiles. XHD.S scans an
 * assembly once and files every public concrete type that implements vb, ZG, XGl or XGT under that
 * kind. XHD.j files each function of a profile under kind 1. Each registration also records the
 * item on the finder, and f later resolves a name to the first entry filed under that key. The
 * registry is guarded by one lock and each index by its own lock, and the scan runs after the
 * registry lock is released. XHR keeps the singleton that turns a fixed set of English error
 * messages into Japanese and builds XeW errors through XbZ.c.
 */
using System.Reflection.Emit;
using System.IO;
using System.Web;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;

namespace rno150J
{
    //****************************************
    // Contains objects used to discover metadata and extensions in available assemblies
    //****************************************
    
    internal sealed class XHH : XCU, XCb
    {

        /// <summary>
        /// Returns the entries list itself, so callers see records that H and p add later.
        /// </summary>
        public System.Collections.Generic.IList<XHi> X()
        {
            return entries;
        }
        /// <summary>
        /// Filled by H and p in call order. A type implementing several connector interfaces gets
        /// one record per kind.
        /// </summary>
        private System.Collections.Generic.IList<XHi> entries = new System.Collections.Generic.List<XHi>();
        /// <summary>
        /// Only one of assembly and profile is set, depending on the constructor used; when
        /// assembly is set, Lg and eB take the assembly branch.
        /// </summary>
        private Assembly assembly;
        private XAK profile;

        public XHH(Assembly source)
        {
            assembly = source;
        }

        public XHH(XAK source)
        {
            profile = source;
        }

        /// <summary>
        /// Assembly metadata is read fresh on each call, while a profile already carries its info
        /// in J. If neither field is set, an XeW with code rsb:internal_error is thrown.
        /// </summary>
        public XqZ Lg()
        {
            XqZ info;

            if (assembly != null)
            {
                info = ReadConnectorInfo(assembly);
            }
            else if (profile != null)
            {
                info = profile.J;
            }
            else
            {
                throw new XeW("rsb:internal_error", (String)"The MelmeTro type finder failed to locate the connector.");
            }

            return info;
        }

        public void H(Type type, int kind)
        {
            XHi entry = new XHi();
            entry.I = XpH.tx(type.FullName, kind);
            entry.t = type.FullName;
            entry.a = type.AssemblyQualifiedName;
            entry.l = kind;
            entry.cbm = type;
            entries.Add(entry);
            return;
        }

        /// <summary>
        /// Profile functions have no Type object, so the qualified name from XpH.tU(ns, name) fills
        /// both t and a. Kind is fixed at 1, and P holds the class name string.
        /// </summary>
        public void p(String ns, String name, String className)
        {
            string fullName = XpH.tU(ns, name);
            XHi entry = new XHi();
            entry.I = XpH.tx(fullName, 1);
            entry.t = fullName;
            entry.a = fullName;
            entry.l = 1;
            entry.P = className;
            entries.Add(entry);
            return;
        }


        /// <summary>
        /// Returns null for every name.
        /// </summary>
        public XCb Ce(string name)
        {
            XCb result = null;
            return result;
        }

        /// <summary>
        /// For an assembly, searches its types for a FullName ending in name that also implements
        /// the interface for the requested kind (1 vb, 2 ZG, 3 XGl, 4 XGT), stopping at the first
        /// match. Because this is a suffix match, "Foo" also matches "Acme.BarFoo". Any kind
        /// outside 1 to 4 never matches. For a profile, nothing is checked and name is paired with
        /// the profile location. Returns null when neither P nor l was set.
        /// </summary>
        public XCi eB(string name, int type)
        {
            XCi result = new XCi();
            if (assembly != null) // assembly 
            {

                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (System.Reflection.ReflectionTypeLoadException rx)
                {
                    // Types from a ReflectionTypeLoadException holds null in place of each type
                    // that failed to load, which is why the loop skips null.
                    types = rx.Types;
                }
                for (int i = 0; i < types.Length; i++)
                {
                    Type t = types[i];
                    if (t != null && t.FullName.EndsWith(name))
                    {
                        // Interfaces are matched by full name through GetInterface, so a
                        // same-named interface from another loaded copy of the assembly also
                        // matches.
                        if (t.GetInterface(typeof(vb).FullName) != null && type == 1)
                        {
                            result.P = t;
                            break;
                        }
                        else if (t.GetInterface(typeof(ZG).FullName) != null && type == 2)
                        {
                            result.P = t;
                            break;
                        }
                        else if (t.GetInterface(typeof(XGl).FullName) != null && type == 3)
                        {
                            result.P = t;
                            break;
                        }
                        else if (t.GetInterface(typeof(XGT).FullName) != null && type == 4)
                        {
                            result.P = t;
                            break;
                        }
                    }
                }
            }
            else if (profile != null)
            {
                result.l = name;
                result.i = profile.J.D;
            }
            return ((result.P != null || result.l != null) ? result : null);
        }

        /// <summary>
        /// Attribute classes inherit Object.ToString, which returns the type's full name, so each
        /// attribute is recognised by that string. MelmeTro.ConnectorAttribute is read through
        /// reflection by the property names Keywords, URL and Platforms, so no compile-time
        /// reference to it is needed. A missing or null property leaves its field untouched.
        /// </summary>
        private XqZ ReadConnectorInfo(Assembly source)
        {
            object[] attributes = source.GetCustomAttributes(true);
            XqZ info = new XqZ();
            info.I = source.GetName().Version.ToString();
            foreach (object attribute in attributes)
            {
                if (attribute.ToString().Equals("System.Reflection.AssemblyCompanyAttribute"))
                {
                    info.o = ((AssemblyCompanyAttribute)attribute).Company;
                }
                if (attribute.ToString().Equals("System.Reflection.AssemblyConfigurationAttribute"))
                {
                    info.F = ((AssemblyConfigurationAttribute)attribute).Configuration;
                }
                if (attribute.ToString().Equals("System.Reflection.AssemblyTitleAttribute"))
                {
                    info.X = ((AssemblyTitleAttribute)attribute).Title;
                }
                if (attribute.ToString().Equals("System.Reflection.AssemblyDescriptionAttribute"))
                {
                    info.t = ((AssemblyDescriptionAttribute)attribute).Description;
                }
                if (attribute.ToString().Equals("System.Reflection.AssemblyProductAttribute"))
                {
                    info.b = ((AssemblyProductAttribute)attribute).Product;
                }
                if (attribute.ToString().Equals("System.Reflection.AssemblyCopyrightAttribute"))
                {
                    info.K = ((AssemblyCopyrightAttribute)attribute).Copyright;
                }
                if (attribute.ToString().Equals("MelmeTro.ConnectorAttribute"))
                {
                    System.Reflection.PropertyInfo pi;
                    pi = attribute.GetType().GetProperty("Keywords");
                    String keywords = "";
                    if (pi != null)
                    {
                        keywords = (String)pi.GetValue(attribute, null);
                    }
                    if (keywords != null)
                    {
                        info.j = keywords;
                    }

                    pi = attribute.GetType().GetProperty("URL");
                    String url = "";
                    if (pi != null)
                    {
                        url = (String)pi.GetValue(attribute, null);
                    }
                    if (url != null)
                    {
                        info.G = url;
                    }

                    pi = attribute.GetType().GetProperty("Platforms");
                    String platforms = "";
                    if (pi != null)
                    {
                        platforms = (String)pi.GetValue(attribute, null);
                    }
                    if (platforms != null)
                    {
                        info.A = platforms;
                    }
                }
            }
            // If reading Location throws, both fields fall back to the simple assembly name. An
            // assembly loaded from bytes has an empty Location, which leaves both fields empty
            // instead.
            try
            {
                info.D = source.Location;
                // Lower-cased file name only, e.g. a location ending in "\bin\Acme.Conn.dll" gives
                // "acme.conn.dll".
                info.H = System.IO.Path.GetFileName(source.Location).ToLower();
            }
            catch (Exception)
            {
                info.D = source.GetName().Name;
                info.H = source.GetName().Name;
            }
            return info;
        }
    }

    internal sealed class XHD
    {

        /// <summary>
        /// Maps lower-cased keys to XHH finders. Assembly full names and profile locations
        /// (profile.J.D) share this one table.
        /// </summary>
        private System.Collections.Hashtable registry = new System.Collections.Hashtable();
        /// <summary>
        /// Guards only the registry. Each index has its own lock, taken through TypeIndex.H.
        /// </summary>
        private Object syncRoot = new Object();

        /// <summary>
        /// One index for each connector kind. f chooses among them by the kind number.
        /// </summary>
        private XHD.TypeIndex kind1Index = new XHD.TypeIndex(1);
        private XHD.TypeIndex kind2Index = new XHD.TypeIndex(2);
        private XHD.TypeIndex kind3Index = new XHD.TypeIndex(3);
        private XHD.TypeIndex kind4Index = new XHD.TypeIndex(4);


        private XCF host = null;

        public XHD(XCF c)
        {
            host = c;
        }

        /// <summary>
        /// The first call for a profile location creates the finder. It then files each function of
        /// profile.O under kind 1, keyed by location plus function name, and records it on the
        /// finder with the class name from function.j().H(). Later calls for the same location
        /// return the stored finder without filing the functions again.
        /// </summary>
        public XHH j(XAK profile)
        {
            XHH finder = null;
            {
                //We want to only have one agent created so we need a thread lock
                Monitor.Enter(syncRoot);
                try
                {
                    //If it is already registered, return it
                    finder = (XHH)registry[profile.J.D.ToLower()];
                    if (finder != null)
                    {
                        return finder;
                    }

                    // otherwise create new one and register it
                    finder = new XHH(profile);

                    registry[profile.J.D.ToLower()] = finder;
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }
            // The loop runs after the registry lock is released. Each index update takes that
            // index's own lock inside AddToIndex.
            for (int i = 0; i < profile.O.c(); i++)
            {
                //register functions
                XqH function = (XqH)profile.O.D(i);
                XCi entry = new XCi();
                entry.i = profile.J.D;
                entry.l = function.bgv;
                AddToIndex(entry, kind1Index);

                finder.p(profile.J.D, function.bgv, function.j().H());
            }
            return finder;
        }

        //Registers an assembly and all its connectors, functions and config extensions
        public XHH S(System.Reflection.Assembly assembly)
        {
            // A repeated registration returns the stored finder before the scan, so each
            // assembly's types are filed only once.
            XHH finder;
            {
                //We want to only have one agent created so we need a thread lock
                Monitor.Enter(syncRoot);
                try
                {
                    //If it is already registered, return it
                    finder = (XHH)registry[assembly.FullName.ToLower()];
                    if (finder != null)
                    {
                        return finder;
                    }

                    // otherwise create new one and register it
                    finder = new XHH(assembly);

                    registry[assembly.FullName.ToLower()] = finder;
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            Type kind1Type = typeof(vb);
            Type kind2Type = typeof(ZG);
            Type kind3Type = typeof(XGl);
            Type kind4Type = typeof(XGT);
            Type[] types = new System.Type[0];

            try
            {
                types = assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException rx)
            {
                types = rx.Types;
            }

            foreach (Type type in types)
            {
                if (type == null)
                {
                    continue;
                }

                // Type.IsPublic is false for nested types, so only top-level public, non-abstract
                // classes and structs are filed.
                if (type.IsPublic && !type.IsAbstract && !type.IsInterface)
                {
                    XCi entry = new XCi();
                    entry.P = type;

                    // The four checks are independent. A type implementing two of the interfaces
                    // is filed in both indexes, sharing the one XCi object, and is recorded twice
                    // on the finder.
                    if (kind1Type.IsAssignableFrom(entry.P))
                    {
                        AddToIndex(entry, kind1Index);
                        finder.H(entry.P, 1); ;
                    }

                    if (kind2Type.IsAssignableFrom(entry.P))
                    {
                        AddToIndex(entry, kind2Index);
                        finder.H(entry.P, 2);
                    }

                    if (kind3Type.IsAssignableFrom(entry.P))
                    {
                        AddToIndex(entry, kind3Index);
                        finder.H(entry.P, 3);
                    }

                    if (kind4Type.IsAssignableFrom(entry.P))
                    {
                        AddToIndex(entry, kind4Index);
                        finder.H(entry.P, 4);
                    }
                }
            }

            return finder;
        }

        /// <summary>
        /// Runs the string through AssemblyName so its FullName matches the key format used by S.
        /// Returns null for an assembly that has not been registered. A malformed display name
        /// makes the AssemblyName constructor throw before the lock is taken.
        /// </summary>
        public XHH A(string assemblyName)
        {
            System.Reflection.AssemblyName name = new System.Reflection.AssemblyName(assemblyName);

            XHH finder;
            //Needs a thread lock to not return a null agent if it is currently being setup by another thread
            Monitor.Enter(syncRoot);
            try
            {
                finder = (XHH)registry[name.FullName.ToLower()];
            }
            finally
            {
                Monitor.Exit(syncRoot);
            }
            return finder;
        }



        /// <summary>
        /// Any kind other than 1 to 4 returns null without touching an index.
        /// </summary>
        public XCi f(string name, int kind)
        {
            XCi entry = new XCi();
            switch (kind)
            {
                case 1:
                    return FindInIndex(name, kind1Index);
                case 2:
                    return FindInIndex(name, kind2Index);
                case 3:
                    return FindInIndex(name, kind3Index);
                case 4:
                    return FindInIndex(name, kind4Index);
                default:
                    return null;
            }
        }

        /// <summary>
        /// When several entries share a key, the one filed first is returned. Null means no entry
        /// was filed under that key.
        /// </summary>
        private XCi FindInIndex(String name, XHD.TypeIndex index)
        {
            //All connectors of one type will be in one List
            System.Collections.Generic.IList<XCi> matches;

            Monitor.Enter(index.H());
            try
            {
                matches = index.f(name);
                if (matches == null || matches.Count == 0)
                {
                    return null;
                }
            }
            finally
            {
                Monitor.Exit(index.H());
            }
            // returns the first element in the list
            return matches[0];
        }

        /// <summary>
        /// Any exception thrown by TypeIndex.S is swallowed, so a failing entry is skipped without
        /// notice. Entries already filed under its earlier keys stay filed.
        /// </summary>
        private void AddToIndex(XCi entry,  XHD.TypeIndex index)
        {
            Monitor.Enter(index.H());
            try
            {
                try
                {
                    index.S(entry);
                }
                catch
                {
                }
            }
            finally
            {
                Monitor.Exit(index.H());
            }
        }

        /// <summary>
        /// Maps string keys to lists of XCi for one kind. Each entry is filed under several keys,
        /// so a lookup by full name or by kind-qualified name finds the same object.
        /// </summary>
        private sealed class TypeIndex
        {
            private int kind;
            private System.Collections.Hashtable table = new System.Collections.Hashtable();
            private object syncRoot = new object();

            public object H()
            {
                return syncRoot;
            }

            public TypeIndex(int kind)
            {
                this.kind = kind;
            }

            /// <summary>
            /// A type entry gets two keys: its FullName and XpH.tx(Namespace + "." + Name, kind).
            /// For example, Acme.Conn.Foo gives "Acme.Conn.Foo" and tx("Acme.Conn.Foo", kind). A
            /// type in the global namespace has a null Namespace, which makes the second key
            /// ".Foo". An entry with both l and i also gets XpH.tU(i, l) and its kind-qualified
            /// form. Keys are not checked for duplicates, so filing one entry twice lists it twice.
            /// </summary>
            public void S(XCi entry)
            {
                if (entry.P != null)
                {
                    string fullName = entry.P.FullName;
                    string ns = entry.P.Namespace;
                    AddEntry(fullName, entry);
                    string key = XpH.tx(ns + "." + entry.P.Name, this.kind);
                    AddEntry(key, entry);
                }
                if (entry.l != null && entry.i != null)
                {
                    string qualifiedName = XpH.tU(entry.i, entry.l);
                    AddEntry(qualifiedName, entry);
                    string key = XpH.tx(qualifiedName, this.kind);
                    AddEntry(key, entry);
                }
            }

            /// <summary>
            /// Returns the stored list itself, or null when nothing was filed under the key.
            /// </summary>
            public System.Collections.Generic.IList<XCi> f(string key)
            {
                return Lookup(key);
            }

            /// <summary>
            /// Does no locking itself. Callers in XHD hold the index lock around S and f.
            /// </summary>
            private void AddEntry(string key, XCi entry)
            {
                System.Collections.Generic.IList<XCi> list = Lookup(key);
                if (list == null)
                {
                    list = new System.Collections.Generic.List<XCi>();
                    this.table[key] = list;
                }
                list.Add(entry);
            }

            private System.Collections.Generic.IList<XCi> Lookup(string key)
            {
                return (System.Collections.Generic.IList<XCi>)this.table[key];
            }
        }
    }

    /// <summary>
    /// Lookup is by the exact English text, placeholders included, so any change to a message's
    /// wording elsewhere must be copied into these keys.
    /// </summary>
    internal sealed class XHR : DR
    {
        /// <summary>
        /// Shared instance passed to XbZ.c by u.
        /// </summary>
        public static XHR cbr = new XHR();

        /// <summary>
        /// Two keys differ only by the apostrophe after {1}. Both spellings are kept so either form
        /// of the message finds its translation.
        /// </summary>
        protected internal XHR()
        {
            translations = new XFF<string, string>();

            // The inputs could not be processed. An invalid attribute name '{0}' was used.
            translations.c("The inputs could not be processed. An invalid attribute name '{0}' was used.", 
            "入力値は処理できませんでした。無効な属性名'{0}'が使用されました。");
        
            // The operation {0} expects one of the following as a value for the attribute {1}'. The eligible values are: {2}.
            translations.c("The operation {0} expects one of the following as a value for the attribute {1}'. The eligible values are: {2}.",
                "操作{0}は、属性{1}のために以下のいずれかを必要とします。有効値:{2}");

            // The operation {0} expects a single value for the attribute {1}. More than one value was provided.
            translations.c("The operation {0} expects a single value for the attribute {1}. More than one value was provided.",
            "操作{0}は、属性{1}のために1つのみの値を必要とします。1つ以上の値が指定されました。");

            // The attribute {0} is required by {1}.
            translations.c("The attribute {0} is required by {1}.", "{1}は、属性{0}を必要とします。");

            // The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.
            translations.c("The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.",
            "操作{0}は、属性{1}のために以下のいずれかを必要とします。有効値:{2}");

            // At least one attribute matching {0} is required to call the operation {1}.
            translations.c("At least one attribute matching {0} is required to call the operation {1}.",
            "操作{1}を呼び出すには、{0}に一致する最低1つの属性が必要です。");
            
            // Trying to access an array as a value. Please use name# to get the count, or name#1 to reference a value.
            translations.c("Trying to access an array as a value. Please use name# to get the count, or name#1 to reference a value.",
            "値として配列にアクセスしようとしています。カウントを取得するにはname#を使用し、または値を参照するにはname#1を使用してください。");

            // Trying to access the value of an attribute that does not exist.
            translations.c("Trying to access the value of an attribute that does not exist.",
            "存在していない属性の値にアクセスしようとしています。");
        }
        private XFF<string, string> translations = null;

        /// <summary>
        /// Translates only when language equals XbZ.U. Any other language, or any message without a
        /// stored key, returns the message unchanged with its placeholders still unfilled. language
        /// must be non-null.
        /// </summary>
        public string ta(string language, string message)
        {
            string result = message;
            if (language.Equals(XbZ.U))
            {
                string translated = translations.c(message);
                if (translated != null)
                {
                    result = translated;
                }
            }
            return result;
        }

        /// <summary>
        /// Passes the shared cbr instance as the translator, so errors built here can be translated
        /// through ta.
        /// </summary>
        public static XeW u(string code, string message, params Object[] args)
        {
            return XbZ.c(cbr, code, message, args);
        }
    }
}
