/*
 * Maps operation names to the executor types that run them. GetInstance hands out one shared
 * resolver, and the first ResolveType call fills the static opsTable with eight prefixed names.
 * Every lookup then goes through FindOperation, which asks SapCommandRegistry.SchemaTypes first,
 * then opsTable, then QwG.J. ResolveType may try two spellings of a name, so one call can run
 * FindOperation twice.
 */
using System;

namespace QueryRewriting
{
    /// <summary>
    /// Operation factory for core operations.
    /// </summary>
    class CoreOperationTypes : ITypeResolver
    {
        /// <summary>
        /// Operation factory instance.
        /// </summary>
        /// <seealso cref="GetInstance"/>
        static ITypeResolver instance;
        /// <summary>
        /// Hash table of operations.
        /// </summary>
        /// <remarks>
        /// The following operations are defined in this factory:
        /// PSEUDOTABLESELECT
        /// PSEUDOTABLEINSERT
        /// PSEUDOTABLEUPDATE
        /// PSEUDOTABLEDELETE
        /// EXECOPERATION
        /// INSTALLLICENSE
        /// CLEARMETADATACACHE
        /// LISTINDEXES
        /// </remarks>
        static PropertyDictionary<string, Type> opsTable;
        /// <summary>
        /// Boilerplate singleton class.
        /// </summary>
        /// <returns>Operations factory</returns>
        public static ITypeResolver GetInstance() {
            ITypeResolver result;
            // The constructor is private, so this is the only place an instance is made. Every
            // later call returns the same object, which ResolveType also locks on.
            bool W = (instance == null);
            if (W)
                instance = new CoreOperationTypes();
            result = instance;
            return result;
        }
        /// <summary>
        /// Constructs a new CoreOperationTypes instance.
        /// </summary>
        CoreOperationTypes() {
        }
        /// <summary>
        /// Returns the type of the object for the provided operation.
        /// </summary>
        /// <param name="operationName">Name of operation</param>
        /// <returns>The type of the object. If the object can't be found, then a null reference is returned.</returns>
        public System.Type ResolveType(string operationName) {
            // Builds the shared table with a double check. The unlocked test skips the lock once
            // the table exists, and the second test inside the lock keeps two threads that both
            // saw null from filling it twice. Locking on instance works because an object of this
            // class exists only after GetInstance has set it.
            bool W = (opsTable == null);
            Type result;
            if (W) {
                lock (instance) {
                    W = (opsTable == null);
                    if (W) {
                        opsTable = new PropertyDictionary<string, Type>();
                        // Keys carry the fixed prefix plus COREOPS. For example, a caller passing
                        // "COREOPS.LISTINDEXES" has the prefix added below and then matches the
                        // LISTINDEXES key.
                        opsTable.W("MELMETRO.COREOPS.PSEUDOTABLESELECT", typeof(ReaderExecutor));
                        opsTable.W("MELMETRO.COREOPS.PSEUDOTABLEINSERT", typeof(InsertExecutor));
                        opsTable.W("MELMETRO.COREOPS.PSEUDOTABLEUPDATE", typeof(UpdateExecutor));
                        opsTable.W("MELMETRO.COREOPS.PSEUDOTABLEDELETE", typeof(DeleteExecutor));
                        opsTable.W("MELMETRO.COREOPS.EXECOPERATION", typeof(QueryExecutor3));
                        opsTable.W("MELMETRO.COREOPS.INSTALLLICENSE", typeof(LicenseFileGenerator));
                        opsTable.W("MELMETRO.COREOPS.CLEARMETADATACACHE", typeof(SqlCacheTableManager));
                        opsTable.W("MELMETRO.COREOPS.LISTINDEXES", typeof(QUG));
                    }
                }
            }
            result = null;
            // When the UU check of the name against the prefix fails, the prefixed form is looked
            // up first. If that gives null, or if the check held, the name is looked up exactly as
            // passed. A name found nowhere comes back null.
            W = StringUtil2.UU(operationName, "MELMETRO.", true);
            if (!W)
                result = FindOperation("MELMETRO." + operationName);
            W = (result == (Type) null);
            if (W)
                result = FindOperation(operationName);
            Type dbOperType = result;
            Type oresult = dbOperType;
            return oresult;
        }
        /// <summary>
        /// Queries the registered and local operations.
        /// </summary>
        /// <param name="opName">Name of operation</param>
        /// <returns>Either a reference to a type or null if the operation can't be resolved.</returns>
        static Type FindOperation(string opName) {
            // The lookup order sets precedence: a name in SapCommandRegistry.SchemaTypes wins over
            // the same name in opsTable, and QwG.J is asked only when neither holds it. opsTable
            // is read without a null check, so this relies on ResolveType having built it first.
            bool W = SapCommandRegistry.SchemaTypes.ContainsKey(opName);
            Type localResult;
            if (W) localResult = SapCommandRegistry.SchemaTypes.Y(opName);
            else {
                W = opsTable.ContainsKey(opName);
                if (W)
                    localResult = opsTable.Y(opName);                
                else
                    localResult = QwG.J(opName);
            }
            return localResult;
        }
        /// <summary>
        /// Not implemented.
        /// </summary>
        /// <param name="className">Unused</param>
        /// <returns>A null reference.</returns>
        public object ResolveValue(string className) {
            object dbresult = null;
            return dbresult;
        }
    }
}
