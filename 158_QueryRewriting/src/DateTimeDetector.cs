/*
 * Decides whether a string begins the way a date or time does, using a character state machine in
 * MatchesTime. After leading whitespace it first tries the time and date format entries at the
 * current index. It then tries runs of 8, 4, 2 or 1 digits, and each run leads to a state that
 * accepts only certain characters next. The helper methods test list entries or digit runs at a
 * given index without moving it.
 */
using System;
using System.Data.Common;

namespace QueryRewriting {
    internal class DateTimeDetector : IPathValidator {
        /// <summary>
        /// Two arrays each for time formats and date formats. MatchesTimeFormat and
        /// MatchesDateFormat test both arrays of their kind in the same way.
        /// </summary>
        private string[] timeFormats;
        private string[] timeFormats2;
        private string[] dateFormats;
        private string[] dateFormats2;

        /// <summary>
        /// Entries tried by MatchesSeparator after a digit run when that state's plain characters
        /// do not fit.
        /// </summary>
        private ValueList<string> separators;

        public bool MatchesTime(string value) {
            int length = value.Length;
            // States: 0 before any digits, 2 after 8 digits, 3 after 4 digits, 4 after 2 digits
            // and 5 after 1 digit. There is no state 1.
            int state = 0;
            int index = 0;
            while (index < length) {
                char c = value[index];
                switch (state) {
                    case 0: {
                        if (Char.IsWhiteSpace(c)) {
                            index++;
                        } else if (MatchesTimeFormat(value, index)) {
                            return true;
                        }
                        else if (MatchesDateFormat(value, index)) {
                            return true;
                        }
                        else if (HasDigits(value, index, 8)) {
                            // Longer runs are tried first, so 8 digits go to state 2 even though 4
                            // or 2 would also fit. A run of 3 digits is read as 2, which leaves
                            // the third digit to the state 4 checks.
                            index += 8;
                            state = 2;
                        } else if (HasDigits(value, index, 4)) {
                            index += 4;
                            state = 3;
                        } else if (HasDigits(value, index, 2)) {
                            // Example: in "  12:30" the two spaces are skipped. Then, unless a
                            // format entry matches at index 2, the 8- and 4-digit runs fail on the
                            // ':' while the 2-digit run fits. State 4 then meets ':' and returns
                            // true.
                            index += 2;
                            state = 4;
                        } else if (Char.IsDigit(c)) {
                            index++;
                            state = 5;
                        } else {
                            return false;
                        }
                        break;
                    }
                    case 2: {
                        // Only a 'T' right after the 8 digits counts, so 12345678T gives true and
                        // "12345678 " gives false.
                        if (c == 'T') {
                            return true;
                        } else {
                            return false;
                        }
                    }
                    case 3: {
                        if ((c == '/') || (c == '-')) {
                            return true;
                        }
                        else if (MatchesSeparator(value, index)) {
                            return true;
                        }
                        else {
                            return false;
                        }
                    }
                    case 4: {
                        if ((c == ':') || (c == '/')
                            || (c == '-') || (c == '.')) {
                            return true;
                        }
                        else if (c == ' ') {
                            // A space keeps state 4 and moves on, so "12 :" still reaches the ':'
                            // and gives true.
                            index++;
                        }
                        else if (MatchesTimeFormat(value, index)) {
                            return true;
                        }
                        else if (MatchesSeparator(value, index)) {
                            return true;
                        }
                        else {
                            return false;
                        }
                        break;
                    }
                    case 5: {
                        if ((c == '/') || (c == '-')) {
                            return true;
                        }
                        else if (MatchesSeparator(value, index)) {
                            return true;
                        }
                        else {
                            return false;
                        }
                    }
                }
            }
            // Reached for empty or all-whitespace input, or when the value ends right after a
            // digit run; for example, 1234 stops in state 3 with nothing left and gives false.
            return false;
        }

        /// <summary>
        /// Entries for which StringUtil.uu holds are skipped. Any other entry counts when
        /// StringUtil.F accepts it at index over the entry's full length.
        /// </summary>
        private bool MatchesTimeFormat(string value, int index) {
            for (int i = 0; i < timeFormats.Length; i++) {
                string v = timeFormats[i];
                if (!StringUtil.uu(v) && StringUtil.F(value, index, v, 0, v.Length)) {
                    return true;
                }
            }
            for (int i = 0; i < timeFormats2.Length; i++) {
                string v = timeFormats2[i];
                if (!StringUtil.uu(v) && StringUtil.F(value, index, v, 0, v.Length)) {
                    return true;
                }
            }

            return false;
        }

        private bool MatchesDateFormat(string value, int index) {
            for (int i = 0; i < dateFormats.Length; i++) {
                string v = dateFormats[i];
                if (!StringUtil.uu(v) && StringUtil.F(value, index, v, 0, v.Length)) {
                    return true;
                }
            }
            for (int i = 0; i < dateFormats2.Length; i++) {
                string v = dateFormats2[i];
                if (!StringUtil.uu(v) && StringUtil.F(value, index, v, 0, v.Length)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Bounds are checked first, so a run near the end returns false instead of reading past
        /// the string. Char.IsDigit also accepts non-ASCII decimal digits.
        /// </summary>
        private bool HasDigits(string value, int index, int count) {
            if (value.Length < index + count) {
                return false;
            }

            for (int i = index; i < index + count; i++) {
                if (!Char.IsDigit(value[i])) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same entry test as the format checks, applied to the separators list.
        /// </summary>
        private bool MatchesSeparator(string value, int index) {
            string v;
            foreach (string s in separators) {
                v = s;
                if (!StringUtil.uu(v) && StringUtil.F(value, index, v, 0, v.Length)) {
                    return true;
                }
            }
            return false;
        }
    }
}
