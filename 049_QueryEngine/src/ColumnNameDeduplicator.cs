namespace QueryEngine {
    using System;

    /// <summary>
    /// Represents the field name normalizer which normalizes the conflicted column names in a result set.
    /// </summary>
    internal class ColumnNameDeduplicator : SqlTreeRewriter {
        /// <summary>
        /// A value indicating whether the field name normalizer shall remove the vowels from the names.
        /// </summary>
        private bool removeVowels;
        /// <summary>
        /// The maximum length of the names.
        /// </summary>
        private int maxLength;

        /// <summary>
        /// The cached normalized names.
        /// </summary>
        private SynchronizedTable<string, string> nameCache;

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public ColumnNameDeduplicator() {
            nameCache = new SynchronizedTable<string, string>();
        }

        /// <summary>
        /// Sets the max length of the normalized names.
        /// </summary>
        /// <param name="length">An Int32 value.</param>
        public void SetMaxLength(int length) {
            maxLength = length;
        }

        /// <summary>
        /// Sets a value indicating whether the name normalizer shall remove vowels from the names.
        /// </summary>
        /// <param name="remove">A Boolean value.</param>
        public void SetRemoveVowels(bool remove) {
            removeVowels = remove;
        }

        /// <summary>
        /// Returns the expression that all column references in the passed expression are normalized.
        /// </summary>
        /// <param name="column">The source ColumnBase value.</param>
        /// <returns>The normalized source ColumnBase value.</returns>
        protected override ColumnBase Rewrite(ColumnBase column) {
            if (column is ResultColumn) {
                var table = column.GetTable();
                var scope = currentNode.xl(table == null ? null : table.GetColumnName());

                var name = column.h();
                // The cache key joins the scope's qualified name with the column name in brackets,
                // so the same name in different scopes gets its own normalized value.
                var key = StringUtil.cH(scope.GetQualifiedName() + "[" + name + "]");
                string uniqueName;
                if (nameCache.ContainsKey(key)) {
                    uniqueName = nameCache.GetItem(key);
                } else {
                    uniqueName = ResolveUniqueName(nameCache, scope, name, maxLength, removeVowels);
                    // The new name is stored before the next column is processed, so IsNameTaken
                    // sees it and later columns in the same scope avoid it.
                    nameCache.Swap(key, uniqueName);
                }

                ResultColumn result;
                // Columns that appear in the current node's list keep their second name value when
                // they are rebuilt.
                if (currentNode.bF().IndexOf(column) > -1) {
                    result = new ResultColumn(column.GetTable(), uniqueName, column.n(), column.GetExpression());
                } else {
                    result = new ResultColumn(column.GetTable(), uniqueName, column.GetExpression());
                }

                return result;
            }
            
            if (column is FromItem) {
                // The subquery is cloned and processed recursively, and a new FromItem is built
                // only when something changed, so an unchanged column is returned as the same
                // instance.
                var source = (ColumnSource)((SubqueryClause)column.GetValueSource()).GetInnerExpression().Clone();
                bool changed = ProcessQuery(new SqlText(source));
                if (changed) {
                    return new FromItem(column.n(), new SubqueryClause(source));
                }

                return column;
            }
            return base.Rewrite(column);
        }

        /// <summary>
        /// Normalizes the specified name.
        /// </summary>
        /// <param name="names">The names and normalized names dictionary.</param>
        /// <param name="scope">The namespace.</param>
        /// <param name="name">The name to be normalized.</param>
        /// <param name="length">The max length of the specified name.</param>
        /// <param name="vowels">A value indicating whether the name normalizer shall remove the vowels from the specified name.</param>
        /// <returns>The normalized name.</returns>
        public static string ResolveUniqueName(SynchronizedTable<string, string> names, QueryField scope, string name, int length, bool vowels) {
            var result = name;
            if (vowels) {
                foreach (var vowel in Vowels) {
                    result = result.Replace(vowel, "");
                }
            }
            if (length != -1) {
                // One character is kept in reserve, so the name is cut to length minus one; for
                // example, a length of 10 cuts names to 9 characters. A length of -1 turns off
                // both the cut and the clash check.
                length--;
                if (length > 0 && result.Length > length) {
                    result = StringUtil2.C(result, 0, length);
                }

                if (IsNameTaken(names, scope, result)) {
                    // If the name is still taken, the last character is swapped for a number. A
                    // null result means every stem has been used up.
                    result = FindFreeName(names, scope, result, length);
                    if (result == null) {
                        throw ErrorFactory.q("ColumnNameNormalizer", "Cannot resolve the conflicted column [{0}]", name);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gets a value indicating whether the specified normalized name is already defined with different name in the specified namespace.
        /// </summary>
        /// <param name="names">The names and normalized names dictionary.</param>
        /// <param name="scope">The namespace.</param>
        /// <param name="name">The normalized name.</param>
        /// <returns>A value indicating whether the specified normalized name is already defined with different name in the specified namespace.</returns>
        private static bool IsNameTaken(SynchronizedTable<string, string> names, QueryField scope, string name) {
            if (names != null) {
                string prefix = StringUtil.cH(scope.GetQualifiedName() + "[");
                var keys = names.GetKeyList();
                while (keys.UK()) {
                    string key = (string)keys.UH();
                    // A name counts as taken only when it already appears as a value under a key
                    // that starts with this scope's prefix.
                    if (StringUtil.Qn(name, names.GetItem(key)) && key.Length > prefix.Length) {
                        string keyPrefix = StringUtil2.C(key, 0, prefix.Length);
                        if (StringUtil.Qn(prefix, keyPrefix)) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Finds a name that is not yet defined in the specified namespace by appending a number.
        /// </summary>
        /// <param name="names">The names and normalized names dictionary.</param>
        /// <param name="scope">The namespace.</param>
        /// <param name="name">The name to be normalized.</param>
        /// <param name="length">The max length of the specified name.</param>
        /// <returns>The normalized name.</returns>
        private static string FindFreeName(SynchronizedTable<string, string> names, QueryField scope, string name, int length) {
            // An empty stem means no free name is left, and null is returned.
            if (StringUtil.yv(name)) {
                return null;
            }

            // The last character is dropped and numbers are tried in the room left; for example, a
            // stem of 8 characters with a length of 9 allows 0 through 9, and once the number
            // needs more room the stem is shortened by one more character.
            var stem = StringUtil2.C(name, 0, name.Length - 1);
            var room = length > 0 ? length - stem.Length : int.MaxValue;
            for (int number = 0; ; number++) {
                if (string.Concat(number).Length > room) {
                    return FindFreeName(names, scope, stem, length);
                }

                if (!IsNameTaken(names, scope, string.Concat(stem, number))) {
                    return string.Concat(stem, number);
                }
            }
        }

        /// <summary>
        /// Vowels removed from the names.
        /// </summary>
        private static string[] Vowels = new string[] { "a", "e", "i", "o", "u", "y", "A", "E", "I", "O", "U", "Y" };
    }
}
