/*
 * Decides whether a string starts like a clock time. After leading whitespace it accepts one or
 * two digits followed by ':' and a digit, digits followed by a separator entry, or a prefix entry
 * at the first non-space character. MatchesTime walks the characters with a small state machine
 * and returns as soon as the outcome is known.
 */
using System;
using System.Data.Common;

namespace QueryRewriting {
    internal class TimeDetector : IPathValidator {
        private ValueList<string> separators;

        private string[] prefixes;

        public bool MatchesTime(string value) {
            int length = value.Length;
            // States: 0 before digits, 1 after one digit, 2 after two digits, 3 after the ':'.
            int state = 0;
            int index = 0;
            while (index < length) {
                char c = value[index];
                switch (state) {
                    case 0: {
                        if (Char.IsWhiteSpace(c)) {
                            index++;
                        }
                        else if (Char.IsDigit(c)) {
                            // Digits are tested before prefixes, so a prefix entry that begins
                            // with a digit is never reached.
                            index++;
                            state = 1;
                        }
                        else if (MatchesPrefix(value, index)) {
                            return true;
                        }
                        else {
                            return false;
                        }
                        break;
                    }
                    case 1: {
                        // A third digit is not accepted, because state 2 wants ':' or a separator.
                        // So 123:45 fails unless a separator entry matches at the 3.
                        if (Char.IsDigit(c)) {
                            index++;
                            state = 2;
                        }
                        else if (c == ':') {
                            index++;
                            state = 3;
                        }
                        else if (MatchesSeparator(value, index)) {
                            return true;
                        }
                        else {
                            return false;
                        }
                        break;
                    }
                    case 2: {
                        if (c == ':') {
                            index++;
                            state = 3;
                        }
                        else if (MatchesSeparator(value, index)) {
                            return true;
                        }
                        else {
                            return false;
                        }
                        break;
                    }
                    case 3: {
                        // The first character after ':' decides: 9:05 gives true and 9:x gives
                        // false.
                        return Char.IsDigit(c);
                    }
                }
            }
            // 12: ends in state 3 with nothing left and gives false, as do empty and
            // all-whitespace input.
            return false;
        }

        private bool MatchesSeparator(string value, int index) {
            string v;
            foreach (string s in separators) {
                v = s;
                // Entries for which StringUtil.uu holds are skipped. Any other entry counts when
                // StringUtil.F accepts it at index over its whole length.
                if (!StringUtil.uu(v) && StringUtil.F(value, index, v, 0, v.Length)) {
                    return true;
                }
            }
            return false;
        }

        private bool MatchesPrefix(string value, int index) {
            string v;
            for (int i = 0; i < prefixes.Length; i++) {
                v = prefixes[i];
                if (!StringUtil.uu(v) && StringUtil.F(value, index, v, 0, v.Length)) {
                    return true;
                }
            }

            return false;
        }
    }
}
