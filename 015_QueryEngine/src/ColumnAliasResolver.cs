using System;
using System.Data.Common;

using ur050l;
using ur168l;
using ur185l;
using ur776l;
using ur784l;
using ur800l;
using ur804l;
using ur824l;
using ur857l;
using ur1422l;

namespace QueryEngine {
    // Summary:
    //     A class normalizes column names. It maintains a list of normalized names so that
    //     a new created normalized name will not conflict with existed normalized names.
    internal class ColumnAliasResolver : QueryRewriter {
        private bool stripVowels;
        private int maxLength;
        private AliasMap<string, string> aliases;

        // Summary:
        //     Initialize a new instance of the class.
        public ColumnAliasResolver() {
            aliases = new AliasMap<string, string>();
        }
        // Summary:
        //     Specify the maximum length of a normalized name.
        // 
        // Parameters:
        //   max:
        //     The maximum length of a normalized name. -1 means no length limit.
        public void SetMaxLength(int max) {
            maxLength = max;
        }
        // Summary:
        //     Specify whether remove all vowels of a normalized name.
        // 
        // Parameters:
        //   removeAllVowels:
        //     If true, remove all vowels of a normalized name.
        public void SetStripVowels(bool removeAllVowels) {
            stripVowels = removeAllVowels;
        }
        // Summary:
        //     Process the specified value expression.
        protected override INode RewriteNode(INode e) {
            INode result;
            if (e is ColumnExpr) {
                IQueryClause source = e.vl();
                IQueryClause table = NameCatalog.vu(source == null ? null : source.a());
                string column = e.C();
                // The key joins the table and column names as "table[column]", and IsAliasTaken
                // relies on this layout when it matches on the "table[" prefix.
                string key = StringHelper.EY(table.S() + "[" + column + "]");
                string alias;
                // A column seen before reuses its first alias, which keeps repeated references
                // consistent within one rewrite.
                if (aliases.ContainsKey(key)) {
                    alias = aliases.U(key);
                } else {
                    alias = BuildAlias(aliases, table, column, maxLength, stripVowels);
                    aliases.j(key, alias);
                }
                ColumnExpr expr;
                // Columns listed by vv() keep their own S() value in the new node; all others are
                // built without it.
                if (NameCatalog.vv().IndexOf(e) > -1) {
                    expr = new ColumnExpr(e.vl(), alias, e.S(), e.vT());
                } else {
                    expr = new ColumnExpr(e.vl(), alias, e.vT());
                }
                result = expr;
            } else if (e is WrappedExpr) {
                ColumnDef def = (ColumnDef)((ExprWrapper)e.vm()).S().vg();
                // The wrapped definition is rewritten in place, and a new wrapper is built only
                // when U reports a change, so unchanged nodes keep their identity.
                bool changed = this.U(new ColumnCheck((ColumnSpec)def));
                if (changed) {
                    result = new WrappedExpr(e.S(), new ExprWrapper(def));
                } else {
                    result = e;
                }
            } else {
                result = base.RewriteNode(e);
            }
            return result;
        }
        //
        // Summary:
        //     Normalize the name, considering the parameters.
        //
        // Parameters:
        //   normalizedNameList:
        //     A list of normalized names.
        //
        //   table:
        //     The current table.
        //
        //   strColName:
        //     The column name to normalize.
        //
        //   maxLength:
        //     The maximum length of the normalized name.
        //
        //   removeAllVowels:
        //     Whether remove all vowels.
        //
        // Returns:
        //     The normalized name.
        public static string BuildAlias(AliasMap<string, string> normalizedNameList, IQueryClause table, string strColName, int maxLength, bool removeAllVowels) {
            string alias = strColName;
            if (removeAllVowels) {
                // The letter y counts as a vowel here, so "Year" becomes "r".
                foreach (string vowel in vowels) {
                    alias = alias.Replace(vowel, "");
                }
            }
            // The limit is reduced by one first, so a maxLength of 10 gives aliases of at most 9
            // characters, and -1 or 0 or 1 leaves the length unlimited.
            maxLength--;
            if (maxLength > 0 && alias.Length > maxLength) {
                alias = TextUtil.t(alias, 0, maxLength);
            }
            // Only aliases already assigned to columns of the same table count as taken, so two
            // tables may share an alias.
            if (IsAliasTaken(normalizedNameList, table, alias)) {
                alias = MakeUnique(normalizedNameList, table, alias, maxLength);
                if (alias == null) {
                    throw ErrorFactory.q("ColumnNameNormalizer", "Cannot resolve the conflicted column [{0}]", new object[] { strColName });
                }
            }
            return alias;
        }
        private static bool IsAliasTaken(AliasMap<string, string> normalizedNameList, IQueryClause table, string alias) {
            if (normalizedNameList != null) {
                string prefix = StringHelper.EY(table.S() + "[");
                IValueHolder keys = normalizedNameList.q();
                while (keys.YK()) {
                    string key = (string)keys.Yg();
                    if (StringHelper.mK(alias, normalizedNameList.U(key)) && key.Length > prefix.Length) {
                        string keyPrefix = TextUtil.t(key, 0, prefix.Length);
                        if (StringHelper.mK(prefix, keyPrefix)) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        private static string MakeUnique(AliasMap<string, string> normalizedNameList, IQueryClause table, string alias, int maxLength) {
            if (StringHelper.Ev(alias)) {
                return null;
            }
            // The last character is dropped to make room for a numeric suffix, for example "Name"
            // with a limit of 4 tries "Nam0", "Nam1" and so on.
            string stem = TextUtil.t(alias, 0, alias.Length - 1);
            int room = maxLength > 0 ? maxLength - stem.Length : int.MaxValue;
            for (int suffix = 0; ; suffix++) {
                // When the suffix no longer fits, the stem loses another character and the search
                // restarts, so "Na" is followed by "N0".."N99"; an empty stem ends the search with
                // null.
                if (suffix.ToString().Length > room) {
                    return MakeUnique(normalizedNameList, table, stem, maxLength);
                }
                if (!IsAliasTaken(normalizedNameList, table, stem + suffix)) {
                    return stem + suffix;
                }
            }
        }
        private static string[] vowels = new string[] { "a", "e", "i", "o", "u", "y", "A", "E", "I", "O", "U", "Y" };
    }
}
