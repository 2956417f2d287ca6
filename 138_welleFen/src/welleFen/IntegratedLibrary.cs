using Microsoft.VisualBasic;
using System.Reflection;
using System.Web;
using System;

namespace welleFen
{
    //====================================================================
    // START CLASS
    //====================================================================

    /// <summary>
    /// This class implements a virtual library package.
    /// </summary>
    /// <remarks>
    /// Classes are looked up in the referenced package first and then
    /// in the reflector.
    /// </remarks>
    internal sealed class CHm : CHi
    {

        private CHp _reflector;

        private Gm _referencedPackage;


        public CHm(CHp reflector, Gm referencedPackage)
        {
            this._reflector = reflector;
            this._referencedPackage = referencedPackage;
        }


        /// <summary>
        /// Imports a rsb package.
        /// </summary>
        public void fX(string packageName, string className, string prefix)
        {
        }

        /// <summary>
        /// Retrieves a reflection for the specified class name.
        /// </summary>
        public CHj Yh(string className, int argumentCount)
        {
            System.Type cls;

            if (_referencedPackage != null)
            {
                cls = _referencedPackage.cQ(className.ToUpper());
                if (cls != null)
                {
                    CHj intPkgCls = new CHj();
                    intPkgCls.W = cls;
                    return intPkgCls;
                }
            }

            return _reflector.YJ(className, argumentCount);
        }

    }
    //====================================================================
    // END CLASS
    //====================================================================

    //====================================================================
    // START CLASS
    //====================================================================
    /// <summary>
    /// Represents a class that is customized for writting library extendsions.
    /// </summary>
    internal sealed class CHq : CHi
    {

        /// <summary>
        /// The reflection packages that were imported directly by the
        /// script.
        /// </summary>
        private Cid _imports;


        /// <summary>
        /// The packages that were included indirectly by rsb.import
        /// keywords present in the imported libraries.
        /// </summary>
        private Cid _indirectImports;


        /// <summary>
        /// The reflector that is the library class.
        /// </summary>
        private CHp _libClass;


        /// <summary>
        /// The reflector that is the script class.
        /// </summary>
        private CHi _scriptClass;

        public CHq(CHi scriptClass, CHp libraryClass)
        {
            _indirectImports = new Cid();
            _imports = new Cid();
            _scriptClass = scriptClass;
            _libClass = libraryClass;
        }


        /// <summary>
        /// Imports a package.
        /// </summary>
        public void fX(string packageName, string className, string prefix)
        {
            CHp libRef = _libClass.VO(packageName);

            if (libRef == null)
            {
                throw new CRt("rsb:import",
                              "Could not find the library '" + packageName + "'.");
            }

            _imports.Add(libRef);

            if (prefix == null)
            {
                prefix = "";
            }

            if (!CUN.g(className))
            {
                _indirectImports.Add(new ImportEntry(prefix, className, libRef));
            }
        }


        /// <summary>
        /// Retrieves a reflection from one of the explicitly imported
        /// libraries.
        /// </summary>
        private CHj GetImportedInfo(string className, int argumentCount)
        {
            for (int idx = 0; idx < _imports.b(); idx++)
            {
                CHp fPrefReflector = (CHp)_imports.n(idx);
                CHj fInfo = fPrefReflector.YJ(
                        className,  argumentCount);

                if (fInfo != null)
                {
                    return fInfo;
                }

            }

            return null;
        }


        /// <summary>
        /// Retrieves a reflection from any of the imported
        /// scripts.
        /// </summary>
        public CHj Yh(string className, int argumentCount)
        {
            CHj returnValue = null;

            string prefix = "";
            string name = className;
            int dotIdx = className.IndexOf('.');
            if (dotIdx > 0)
            {
                prefix = Cma.C(className, 0, dotIdx);
                name = Cma.o(className, dotIdx + 1);
            }

            if (prefix != null)
            {
                returnValue = GetPrefixedInfo(prefix, name, argumentCount);
            }

            if (returnValue == null)
            {
                returnValue = GetImportedInfo(className, argumentCount);
            }

            if (returnValue == null)
            {
                returnValue = _scriptClass.Yh(className, argumentCount);
            }

            return returnValue;
        }


        /// <summary>
        /// Returns the class info for a prefixed class.
        /// </summary>
        /// <remarks>
        /// The indirect imports are searched from the most recent
        /// to the oldest one.
        /// </remarks>
        private CHj GetPrefixedInfo(string prefix,
                                   string className, int argumentCount)
        {
            for (int idx = _indirectImports.b()-1; idx >= 0; idx--)
            {
                ImportEntry entry = (ImportEntry)_indirectImports.n(idx);
                if (entry.Prefix.Equals(prefix))
                {
                    string fGenName = entry.ClassName + "." + className;
                    CHj fInfo = entry.Library.YJ(fGenName, argumentCount);
                    if (fInfo != null)
                    {
                        return fInfo;
                    }
                }
            }

            return null;
        }


        internal sealed class ImportEntry
        {
            public CHp Library;
            public string ClassName;
            public string Prefix;

            public ImportEntry(string prefixArg, string classArg, CHp libRefArg)
            {
                this.Prefix = prefixArg;
                this.ClassName = classArg;
                this.Library = libRefArg;
            }
        }
    }
    //====================================================================
    // END CLASS
    //====================================================================


    //====================================================================
    // START CLASS
    //====================================================================
    /// <summary>
    /// <p>Provides information about a class.</p>
    /// </summary>
    internal sealed class CHj
    {
        /// <summary>
        /// The system type.
        /// </summary>
        public System.Type W;

        /// <summary>
        /// <p>The full class path for the class.</p>
        /// </summary>
        public string F;

        /// <summary>
        /// <p>The file location from where the class can also be
        /// built dynamically.</p>
        /// </summary>
        public string u;


        /// <summary>
        /// <p>Retrieves a method with a given name and argument count.</p>
        /// </summary>
        /// <remarks>
        /// The methods that were found are cached.
        /// </remarks>
        public System.Reflection.MethodInfo g(string methodName, string[] arguments)
        {
            if (_methodCache == null)
            {
                _methodCache = new Cmw();
            }
            if (W == null)
            {
                return null;
            }
            string key = methodName + ":" + arguments.Length;
            if (_methodCache.ContainsKey(key))
            {
                return (System.Reflection.MethodInfo)_methodCache.j(key);
            }
            foreach (System.Reflection.MethodInfo method in W.GetMethods())
            {
                if (!method.Name.Equals(methodName))
                {
                    continue;
                }
                System.Reflection.ParameterInfo[] parameters = method.GetParameters();
                if (parameters.Length == arguments.Length ||
                    (parameters.Length == arguments.Length + 1 && parameters[0].ParameterType == typeof(CRl)))
                {
                    _methodCache.b(key, method);
                    return method;
                }
            }
            return null;
        }


        private Cmw _methodCache = null;
    }
    //====================================================================
    // END CLASS
    //====================================================================
}
