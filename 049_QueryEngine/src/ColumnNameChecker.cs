namespace QueryEngine {
    /// <summary>
    /// Represents the function resolver that resolves no functions and checks routine names against the reserved function names.
    /// </summary>
    internal sealed class ColumnNameChecker : Lookup {
        /// <summary>
        /// Gets the function from the specified routine reference.
        /// </summary>
        /// <param name="routine">The routine reference.</param>
        /// <returns>Always null.</returns>
        public FunctionDefinition FindFunction(RoutineReference routine) {
            // This resolver never supplies functions; it is only used for the reserved-name check.
            FunctionDefinition function = null;
            return function;
        }

        /// <summary>
        /// Gets the function from the specified library, argument count, and name.
        /// </summary>
        /// <param name="library">The functions library name.</param>
        /// <param name="count">The argument count.</param>
        /// <param name="name">The function name.</param>
        /// <returns>Always null.</returns>
        public FunctionDefinition CreateFunction(string library, int count, string name) {
            FunctionDefinition function = null;
            return function;
        }

        /// <summary>
        /// Releases the specified function.
        /// </summary>
        /// <param name="function">The FunctionDefinition value.</param>
        public void ReleaseFunction(FunctionDefinition function) {
        }

        /// <summary>
        /// Gets a value indicating whether the name of the specified routine reference is none of the reserved function names.
        /// </summary>
        /// <param name="field">The expected field.</param>
        /// <param name="routine">The routine reference.</param>
        /// <returns>A value indicating whether the name of the routine reference is none of the reserved function names.</returns>
        public bool HasNoReservedName(QueryField field, RoutineReference routine) {
            // Routine names are compared against every reserved name, and the first match reports
            // the name as reserved.
            for (int index = 0; index < CacheQuery.jsonFunctionNames.Length; index++) {
                if (StringUtil.Qn(routine.h(), CacheQuery.jsonFunctionNames[index])) {
                    return false;
                }
            }

            return true;
        }
    }
}
