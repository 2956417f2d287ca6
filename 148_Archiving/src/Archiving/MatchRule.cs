using System;
using System.Diagnostics.CodeAnalysis;

namespace Archiving {
    /// <summary>
    /// The MatchRule class provides a mechanism for giving
    /// the reports their 'top/bottom X' and
    /// 'equals/contains' functionality.
    /// </summary>
    internal partial class MatchRule {
        #region Variables

        /// <summary>
        /// The limit, if one was given.
        /// </summary>
        private int limit = -1;

        /// <summary>
        /// The offset, if one was given.
        /// </summary>
        private int offset = -1;

        /// <summary>
        /// The string that values are compared with.
        /// </summary>
        private string pattern = "";

        /// <summary>
        /// The label of the rule, if one was given.
        /// </summary>
        private string label = "";

        /// <summary>
        /// The current type of filtering going on.
        /// </summary>
        private MatchRule.MatchMode mode = MatchRule.MatchMode.Exact;

        #endregion

        #region Methods

        /// <summary>
        /// Sets the limit to the given value.
        /// </summary>
        public void SetLimit(int c) {
            // A limit of -1 means none; Accept skips it.
            this.limit = c;
        }

        /// <summary>
        /// Gets the limit.
        /// </summary>
        public int GetLimit() {
            int c = this.limit;
            return c;
        }

        /// <summary>
        /// Sets the offset to the given value.
        /// </summary>
        public void SetOffset(int c) {
            this.offset = c;
        }

        /// <summary>
        /// Gets the offset.
        /// </summary>
        public int GetOffset() {
            int c = this.offset;
            return c;
        }

        /// <summary>
        /// Sets the string that values are compared with.
        /// </summary>
        public void SetPattern(string c) {
            pattern = c;
        }

        /// <summary>
        /// Sets the label to the given value.
        /// </summary>
        public void SetLabel(string c) {
            label = c;
        }

        /// <summary>
        /// Gets the label.
        /// </summary>
        public string GetLabel() {
            string c = label;
            return c;
        }

        /// <summary>
        /// Sets the value of the filter type to the given
        /// value.
        /// </summary>
        public void SetModeFromName(string c) {
            // Null or empty names keep the current mode; unknown names are ignored the same way.
            unchecked {
                if (StringUtil.lS(c)) {
                    return;
                }
                if (StringUtil.NS(c, "contains")) {
                    mode = MatchMode.Contains;
                } else if (StringUtil.NS(c, "equals")) {
                    mode = MatchMode.Exact;
                }
            }
        }

        /// <summary>
        /// Applies the rule and its limits to the given target.
        /// </summary>
        public void Accept(DetailedException c) {
            unchecked {
                // The rule itself is passed on before the limit and offset, each of which is sent
                // only when set.
                c.I(this);
                if (this.limit != -1) {
                    c.O(this.limit);
                }
                if (this.offset != -1) {
                    c.j(this.offset);
                }
            }
        }

        /// <summary>
        /// Determines whether the given, non-null string passes
        /// the filter's checking.
        /// </summary>
        public bool Matches(string s) {
            // s must not be null. Both comparisons are ordinal and case-sensitive.
            bool o;
            if (mode == MatchMode.Exact) {
                o = s.Equals(pattern);
            } else {
                // An empty pattern matches every string in Contains mode.
                o = s.Contains(pattern);
            }
            return o;
        }

        #endregion
    }
}
