/*
 * Resolves names used in scripts to Lqz entries. Lqm first tries a jn lookup by upper-cased name
 * and then its library. LqO tries aliased imports, then every imported library in import order,
 * then its parent resolver. Lqz holds a resolved System.Type and caches its method lookups by name
 * and argument count.
 */
namespace ck150y
{
    internal sealed class Lqm : Lqn
    {
        private Lqj library;
        private jn typeLookup;

        public Lqm(Lqj library, jn typeLookup)
        {
            this.library = library;
            this.typeLookup = typeLookup;
        }

        /// <summary>
        /// Imports are ignored at this level.
        /// </summary>
        public void iG(string name, string prefix, string alias)
        {
        }

        public Lqz ow(string name, int kind)
        {
            if (this.typeLookup != null)
            {
                // Upper-cases the name before lookup, so a type found here wins over the library
                // for any casing of the same name.
                System.Type type = this.typeLookup.lK(name.ToUpper());
                if (type != null)
                {
                    Lqz result = new Lqz();
                    result.O = type;
                    return result;
                }
            }
            return library.oj(name, kind);
        }
    }

    internal sealed class LqO : Lqn
    {
        internal sealed class ImportAlias
        {
            public Lqj Library;
            public string Prefix;
            public string Alias;

            public ImportAlias(string alias, string prefix, Lqj library)
            {
                this.Alias = alias;
                this.Prefix = prefix;
                this.Library = library;
            }
        }

        private LVE libraries;
        private Lqj loader;
        private Lqn parent;
        private LVE aliases;

        public LqO(Lqn parent, Lqj loader)
        {
            this.aliases = new LVE();
            this.libraries = new LVE();
            this.parent = parent;
            this.loader = loader;
        }

        /// <summary>
        /// Every import adds its library to the search list. Only a non-empty prefix also adds an
        /// alias entry, and a null alias is stored as an empty one. An unknown library name throws
        /// LUV.
        /// </summary>
        public void iG(string name, string prefix, string alias)
        {
            Lqj library = this.loader.Xn(name);
            if (library == null)
            {
                throw new LUV("rsb:import", "Could not find the library '" + name + "'.");
            }
            this.libraries.Add(library);
            if (alias == null)
            {
                alias = "";
            }
            if (!LsL.O(prefix))
            {
                this.aliases.Add(new ImportAlias(alias, prefix, library));
            }
        }

        private Lqz FindInLibraries(string name, int kind)
        {
            for (int i = 0; i < this.libraries.Q(); i++)
            {
                Lqj library = (Lqj)this.libraries.I(i);
                Lqz result = library.oj(name, kind);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// A dot after the first character splits a.b into alias a and name b. Without a dot,
        /// aliasPart stays empty and matches only entries with an empty alias. The libraries and
        /// the parent are then searched with the unsplit name.
        /// </summary>
        public Lqz ow(string name, int kind)
        {
            Lqz result = null;
            string aliasPart = "";
            string namePart = name;
            int dotIndex = name.IndexOf('.');
            if (dotIndex > 0)
            {
                aliasPart = LtV.I(name, 0, dotIndex);
                namePart = LtV.oE(name, dotIndex + 1);
            }
            if (aliasPart != null)
            {
                result = FindByAlias(aliasPart, namePart, kind);
            }
            if (result == null)
            {
                result = FindInLibraries(name, kind);
            }
            if (result == null)
            {
                result = this.parent.ow(name, kind);
            }
            return result;
        }

        private Lqz FindByAlias(string alias, string name, int kind)
        {
            // Searched newest first, so a later import with the same alias shadows an earlier one.
            // The lookup name is prefix.name; for example, prefix p and name b give p.b.
            for (int i = this.aliases.Q() - 1; i >= 0; i--)
            {
                ImportAlias entry = (ImportAlias)this.aliases.I(i);
                if (entry.Alias.Equals(alias))
                {
                    Lqz result = entry.Library.oj(entry.Prefix + "." + name, kind);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            return null;
        }
    }

    internal sealed class Lqz
    {
        private LVG methodCache = null;
        public System.Type O;
        public string bon;
        public string w;

        /// <summary>
        /// The cache key is the name plus the argument count, for example Run:2. The first public
        /// method with that name is taken if it has that many parameters, or one more whose first
        /// parameter is LUU. A hit is cached, but a miss is not and repeats the scan. A null O
        /// returns null.
        /// </summary>
        public System.Reflection.MethodInfo k(string name, string[] arguments)
        {
            if (this.methodCache == null)
            {
                this.methodCache = new LVG();
            }
            if (this.O == null)
            {
                return null;
            }
            string key = name + ":" + arguments.Length;
            if (this.methodCache.ContainsKey(key))
            {
                return (System.Reflection.MethodInfo)this.methodCache.R(key);
            }
            System.Reflection.MethodInfo[] methods = this.O.GetMethods();
            for (int i = 0; i < methods.Length; i++)
            {
                System.Reflection.MethodInfo methodInfo = methods[i];
                if (methodInfo.Name.Equals(name))
                {
                    System.Reflection.ParameterInfo[] parameters = methodInfo.GetParameters();
                    if (parameters.Length == arguments.Length || (parameters.Length == arguments.Length + 1 && parameters[0].ParameterType == typeof(LUU)))
                    {
                        this.methodCache.A(key, methodInfo);
                        return methodInfo;
                    }
                }
            }
            return null;
        }
    }
}
