/*
 * Reads one change message and turns it into an operation code plus name/value pairs. RQ converts
 * the message with gyl.E using the stored mode and resets the scan position. AC must run next: it
 * reads the leading operation word, returns 0, 1 or 2, and moves the position past that prefix. RG
 * then scans the rest character by character as space-separated name[type]:value tokens, honouring
 * quotes and brackets. It hands each finished pair to values.dW, except pairs inside an "old-key:"
 * section, which are read but dropped.
 */
using System;

namespace dds210p {
    internal class eXm : eXJ {
        /// <summary>
        /// Only used as the second argument to gyl.E in RQ.
        /// </summary>
        private int mode;
        /// <summary>
        /// Offset where RG starts scanning. RQ sets it to 0 and AC moves it past the prefix, so RG
        /// must follow AC or the prefix would be read as part of the first name.
        /// </summary>
        private int position;
        /// <summary>
        /// 0 for insert, 1 for update, 2 for delete, as set by AC.
        /// </summary>
        private int operation;

        internal eXm(int mode) {
            this.mode = mode;
        }

        internal override void RQ(string message) {
            I = gyl.E(message, mode);
            position = 0;
        }
        /// <summary>
        /// Example: "DELETE: id[integer]:5" returns 2 and leaves position at 8, the index of 'i'.
        /// Text matching none of the three prefixes, including an empty string, throws with the
        /// whole text in the message.
        /// </summary>
        internal override int AC() {
            string insertPrefix = "INSERT: ";
            string updatePrefix = "UPDATE: ";
            string deletePrefix = "DELETE: ";

            int result;
            bool notMatched = !I.StartsWith(insertPrefix);
            if (!notMatched) {
                position = insertPrefix.Length;
                operation = 0;
            } else {
                notMatched = !I.StartsWith(updatePrefix);
                if (!notMatched) {
                    position = updatePrefix.Length;
                    operation = 1;
                } else {
                    notMatched = !I.StartsWith(deletePrefix);
                    if (!notMatched) {
                        // "DELETE: " and "UPDATE: " are both eight characters long, so this gives
                        // the same offset as the delete prefix itself.
                        position = updatePrefix.Length;
                        operation = 2;
                    } else {
                        throw new Exception("Unknown operation type, data: " + I);
                    }
                }
            }
            result = operation;
            return result;
        }
        /// <summary>
        /// Example: after AC on "INSERT: id[integer]:1 name[text]:'a b'", "id" fills the name and
        /// "integer" is dropped inside the brackets. The ']' sets hasType, and ':' switches to the
        /// value, so "1" fills it. The space then passes ("id","1") to dW. The quoted "a b" keeps
        /// its inner space, and the final pair is flushed by the extra character at the end.
        /// </summary>
        internal override void RG(gur<string, string> values) {
            bool inSingleQuote = false, inDoubleQuote = false, inBrackets = false;
            gyS name = null, value = null;

            // readingName tells which side of the colon is being filled. inOldKey marks the
            // section whose pairs are not passed on. hasType records a closed bracket on the name
            // side.
            bool readingName = true, inOldKey = false, hasType = false;
            for (int index = position; index < I.Length + 1; index++) {
                // The loop runs one step past the end and feeds a space there, so the last pair is
                // flushed like every other pair.
                char ch = index < I.Length ? I[index] : ' ';
                bool flag = ch == '\'';
                if (flag) {
                    // A single quote inside a double-quoted run is kept as text, and so is a doubled
                    // quote inside a single-quoted run; otherwise it only toggles quoting.
                    flag = inDoubleQuote;
                    if (!flag) {
                        if (inSingleQuote && index + 1 < I.Length && I[index + 1] == '\'') {
                            if (!inBrackets) Append(readingName, '\'', name, value);
                            index++;
                            continue;
                        }
                        inSingleQuote = !inSingleQuote;
                        // Opening a quote creates the builder even if nothing follows, so an empty
                        // quoted value '' becomes a non-null empty value and still counts as a
                        // value in the check below.
                        if (readingName) { if (name == null) name = new gyS(); } else if (value == null) { value = new gyS(); }
                    } else {
                        flag = inBrackets;
                        if (!flag) {
                            Append(readingName, '\'', name, value);
                        }
                    }
                } else {
                    flag = ch == '"';
                    if (flag) {
                        flag = inSingleQuote;
                        if (!flag) {
                            inDoubleQuote = !inDoubleQuote;
                            if (readingName) { if (name == null) name = new gyS(); } else if (value == null) { value = new gyS(); }
                        } else {
                            flag = inBrackets;
                            if (!flag) {
                                Append(readingName, '"', name, value);
                            }
                        }
                    } else {
                        flag = ch == '[';
                        if (flag) {
                            flag = inDoubleQuote || inSingleQuote;
                            if (!flag) {
                                // On the name side, text between unquoted brackets is discarded.
                                // On the value side, only the spaces between them are dropped,
                                // while other characters are kept.
                                inBrackets = true;
                            } else {
                                Append(readingName, '[', name, value);
                            }
                        } else {
                            flag = ch == ']';
                            if (flag) {
                                flag = inDoubleQuote || inSingleQuote;
                                if (!flag) {
                                    inBrackets = false;
                                    flag = !readingName;
                                    if (!flag) {
                                        // hasType is only set when a bracket closes while the name
                                        // is being read. It blocks the old-key and new-tuple
                                        // checks below, so a typed column with those names is kept
                                        // as an ordinary pair.
                                        hasType = true;
                                    }
                                } else {
                                    Append(readingName, ']', name, value);
                                }
                            } else {
                                flag = ch == ' ';
                                if (flag) {
                                    flag = inDoubleQuote || inSingleQuote || inBrackets;
                                    if (!flag) {
                                        string key = name.ToString();
                                        // A bare "(no-tuple-data)" token with no value and no type
                                        // ends parsing. Any other pair without a value gets an
                                        // empty string.
                                        flag = value != null || hasType || !key.Equals("(no-tuple-data)");
                                        if (!flag) {
                                            break;
                                        }
                                        // A pair with no value, such as "flag[boolean]" with no
                                        // colon, is passed on with an empty string.
                                        string text = value == null ? "" : value.ToString();
                                        // Both builders are cleared so the next token starts a
                                        // fresh name, and readingName returns to the name side
                                        // below.
                                        name = null;
                                        value = null;
                                        // Pairs read after "old-key:" and before "new-tuple:" are
                                        // parsed but never passed to dW.
                                        flag = inOldKey;
                                        if (!flag) {
                                            values.dW(key, text);
                                        }
                                        readingName = true;
                                        hasType = false;
                                    } else {
                                        flag = inBrackets;
                                        if (!flag) {
                                            Append(readingName, ' ', name, value);
                                        }
                                    }
                                } else {
                                    flag = ch == ':';

                                    if (flag) {
                                        flag = inDoubleQuote || inSingleQuote || inBrackets;
                                        if (!flag) {
                                            // An untyped name "old-key" followed by a colon opens
                                            // the skipped section instead of starting a value.
                                            flag = hasType || !name.ToString().Equals("old-key");
                                            if (!flag) {
                                                inOldKey = true;
                                                name = null;
                                                // The extra increment skips the character after the
                                                // colon, expected to be the separating space, so it
                                                // is not handled as the end of a pair.
                                                index++;
                                            } else {
                                                // "new-tuple:" ends the skipped section only while
                                                // inside it. Elsewhere it is treated as an ordinary
                                                // name followed by a value.
                                                flag = !inOldKey || hasType || !name.ToString().Equals("new-tuple"); 
                                                if (!flag) {
                                                    inOldKey = false;
                                                    name = null;
                                                    index++;
                                                } else {
                                                    // Any other unquoted colon switches to the value
                                                    // side. Later colons in the value reach this branch
                                                    // again and are not added to the text.
                                                    readingName = false;
                                                }
                                            }
                                        } else {
                                            flag = inBrackets;
                                            if (!flag) {
                                                Append(readingName, ':', name, value);
                                            }
                                        }
                                    } else {
                                        // Plain characters always go to the value once it is being
                                        // read. On the name side they are kept only outside
                                        // brackets, which is how the type text is dropped.
                                        flag = !readingName;
                                        if (!flag) {
                                            flag = inBrackets;
                                            if (!flag) {
                                                flag = !(name == null);
                                                if (!flag) {
                                                    name = new gyS();
                                                }
                                                name.Sk(ch);
                                            }
                                        } else {
                                            flag = !(value == null);

                                            if (!flag) {
                                                value = new gyS();
                                            }
                                            value.Sk(ch);
                                        }
                                    }

                                }
                                 

                            }
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Every caller is inside a quoted run, and the opening quote created the builder for the
        /// side being read, so the target is not null here.
        /// </summary>
        private void Append(bool readingName, char ch, gyS name, gyS value) {
            bool toValue = !readingName;
            if (!toValue) {
                name.Sk(ch);
            } else {
                value.Sk(ch);
            }
        }

    }
}
