/*
 * Builds a set of TableAlias entries for a query that QueryTranslator has already validated. It
 * makes one '$$self$$z' entry for the alias root, one entry per family table that BelongsToFamily
 * rejects, and one 'unnest$N' entry per distinct key-path prefix reached through a kind 'a' step.
 * The constructor reads GetFamilyTables, which ValidateQuery fills, so building before validation
 * gives only the '$$self$$z' entry. Child tables are passed with TableDepthComparer, and each
 * entry names a parent alias, forming a chain back to '$$self$$z'.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace App.Counters {
    internal class AliasBuilder {
        /// <summary>
        /// Keys are '$$self$$z', key-path prefix strings and flavor field values, as set up in the
        /// constructor.
        /// </summary>
        public readonly KeyIndex<string, TableAlias> aliases;
        /// <summary>
        /// Holds the keys added after the self entry, in insertion order: each newly seen unnest
        /// prefix and each table's flavor. The self key never appears here.
        /// </summary>
        public readonly ItemList<string> aliasNames;

        public AliasBuilder(QueryTranslator translator, SchemaRegistry registry, string separator) {
            this.aliases = new KeyIndex<string, TableAlias>();
            this.aliasNames = new ItemList<string>();
            // The self entry takes GetAliasRoot() as its name and '$$self$$z' as both alias and
            // parent, so it is its own parent and ends every ParentAlias chain.
            this.aliases.g(("$$self$$z"), new TableAlias(translator.GetAliasRoot(), ("$$self$$z"), ("$$self$$z"), false));
            var childTables = new ItemList<TableReference>();
            using (var iterator = translator.GetFamilyTables().GetIterator()) {
                while (iterator.MoveNext()) {
                    var table = iterator.Current;
                    // Tables for which BelongsToFamily is true get no entry of their own; only the
                    // rest are aliased below.
                    if (!translator.BelongsToFamily(table)) {
                        childTables.Add(table);
                    }
                }
            }
            var sorted = childTables.ToArray();
            KeywordValidator.lt(sorted, new TableDepthComparer(registry));
            // unnestIndex spans all tables, so unnest names stay distinct across tables: the first
            // new prefix becomes unnest$0, the next unnest$1, and so on.
            var unnestIndex = 0;
            var path = new QueryBuilder();
            for (var tableIndex = 0; tableIndex < sorted.Length; tableIndex++) {
                var table = sorted[tableIndex];
                var flavor = registry.GetFlavorField(table.S());
                var isFlexible = registry.IsFlexibleSchema(table.S());
                var keyPaths = registry.GetKeyPaths(table.S());
                var parentAlias = ("$$self$$z");
                path.y(0);
                // keyPaths holds pairs, with the kind at the even index and the segment after it.
                // A kind of 'a' gives an alias to the path built so far, before this segment is
                // added. For pairs (a, x), (a, y), one entry covers the path before x and another
                // covers the path ending in x, and the second names the first as its parent.
                for (var index = 0; index < keyPaths.Length; index += 2) {
                    var kind = keyPaths[index];
                    var segment = keyPaths[index + 1];
                    if (kind.Equals(("a"))) {
                        // A prefix shared by several tables gets only one unnest alias, and later
                        // tables reuse it as their parent.
                        if (!this.aliases.ContainsKey(path.ToString())) {
                            var unnestName = ("unnest$") + unnestIndex;
                            unnestIndex++;
                            this.aliases.g(path.ToString(), new TableAlias(unnestName, path.ToString(), parentAlias, false));
                            this.aliasNames.Add(path.ToString());
                        }
                        parentAlias = path.ToString();
                    }
                    if (path.y() > 0) {
                        path.Ti(separator);
                    }
                    path.Ti(segment);
                }
                // The table entry is keyed by its flavor field and parented to the last 'a'
                // prefix, or to '$$self$$z' if there was none. It takes IsFlexibleSchema as its
                // IsRoot value.
                this.aliases.g(flavor, new TableAlias(table.H(), flavor, parentAlias, isFlexible));
                this.aliasNames.Add(flavor);
            }
        }

        public TableAlias GetAlias(string name) {
            return this.aliases.r(name);
        }
    }

    internal class TableAlias {
        public string Name;
        public string Alias;
        public string ParentAlias;
        public bool IsRoot;

        public TableAlias(string name, string alias, string parentAlias, bool isRoot) {
            this.Name = name;
            this.Alias = alias;
            this.ParentAlias = parentAlias;
            this.IsRoot = isRoot;
        }
    }

    /// <summary>
    /// Orders TableReferences by the length of their key-path arrays, shorter first. A null array
    /// counts as 0, and equal lengths fall to KeywordValidator.xB on S(). A ComparisonException
    /// makes the pair compare equal. For example, lengths 2 and 4 (one pair against two) give -1.
    /// </summary>
    internal sealed class TableDepthComparer : IComparer {
        private SchemaRegistry registry;

        internal TableDepthComparer(SchemaRegistry registry) {
            this.registry = registry;
        }

        public int Compare(object x, object y) {
            var first = (TableReference)x;
            var second = (TableReference)y;
            try {
                var firstPaths = this.registry.GetKeyPaths(first.S());
                var secondPaths = this.registry.GetKeyPaths(second.S());
                var firstDepth = firstPaths == null ? 0 : firstPaths.Length;
                var secondDepth = secondPaths == null ? 0 : secondPaths.Length;
                if (firstDepth < secondDepth) {
                    return -1;
                }
                if (firstDepth == secondDepth) {
                    return KeywordValidator.xB(first.S(), second.S());
                }
                return 1;
            }
            catch (ComparisonException) {
                return 0;
            }
        }
    }
}
