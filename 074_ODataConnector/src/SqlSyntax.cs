/*
 * Keeps two lazily built lookup tables for SQL handling: a small set of reserved words checked
 * case-insensitively, and the list of comparison operators. Each table is filled on first use and
 * cached in a static field for later calls.
 */
using System;
using System.Collections.Generic;

namespace ODataConnector
{
    #region AdditionalSQLExpressions
    internal sealed class SqlSyntax
    {
        #region Fields
        private static string[] comparisonOperators;
        private static volatile Dictionary<string, bool> reservedWords;
        public static bool IsEnabled = true;
        #endregion Fields

        #region Methods
        public static bool IsReservedWord(string word)
        {
            bool result;
            bool initialized = !(reservedWords == null);
            if (!initialized)
            {
                // The dictionary is filled completely before it is stored in the volatile field. A
                // reader therefore sees either null or the full set of six words.
                Dictionary<string, bool> set = new Dictionary<string, bool>();
                set.Add("oauth", true);
                set.Add("transactions", true);
                set.Add("assignedid", true);
                set.Add("count", true);
                set.Add("orderby", true);
                set.Add("limit", true);
                reservedWords = set;
            }
            // The word is lowercased with the current culture before lookup, so 'Count' and
            // 'COUNT' both match. A null word throws NullReferenceException.
            result = reservedWords.ContainsKey(word.ToLower());
            return result;
        }

        public static string[] GetComparisonOperators()
        {
            List<string> operators;
            string[] result;
            bool initialized = !(comparisonOperators == null);
            if (!initialized)
            {
                operators = new List<string>();
                operators.Add("=");
                operators.Add("!=");
                operators.Add(">");
                operators.Add("<");
                operators.Add(">=");
                operators.Add("<=");
                // LIKE is stored in upper case, next to the two-character forms >= and <=.
                operators.Add("LIKE");
                comparisonOperators = operators.ToArray();
            }
            // Every call returns the same cached array instance, so a change one caller makes to
            // it is seen by all later callers.
            result = comparisonOperators;
            return result;
        }
        #endregion Methods
    }
    #endregion AdditionalSQLExpressions
}
