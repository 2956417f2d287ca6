/*
 * Describes how paths are written: a separator character and whether positions use brackets.
 * FormatIndex builds a position step and IsPath tests whether a name holds more than one step.
 * Default uses '.' without brackets.
 */
using fensato;
using System;

namespace fensato {
    internal class PathSeparator {
        private readonly char separator;
        private readonly bool brackets;
        public PathSeparator(char separator, bool brackets) {
            this.separator = separator;
            this.brackets = brackets;
        }
        public char GetSeparator() {
            return separator;
        }
        public bool UsesBrackets() {
            return brackets;
        }
        /// <summary>
        /// 2 becomes [2] in bracket mode and .2 with the default separator.
        /// </summary>
        public string FormatIndex(int index) {
            return UsesBrackets() ? string.Concat("[", index, "]") : string.Concat(GetSeparator().ToString(), index);
        }
        /// <summary>
        /// Only names that split into two or more steps count as paths; a single name, or one that
        /// fails to split, returns false instead of throwing.
        /// </summary>
        public bool IsPath(string path) {
            try {
                object[] parts;
                if (UsesBrackets()) {
                    parts = PP.MA(path, GetSeparator());
                } else {
                    parts = PP.Mg(path, GetSeparator());
                }
                return parts != null && parts.Length > 1;
            } catch (Exception) {
                return false;
            }
        }
        public static PathSeparator Default = new PathSeparator('.', false);
    }
}
