using System.Data.Common;

namespace App.Counters {
    internal class PassthroughQueryParser {
        private string query;

        private int position = 0;

        /// <summary>
        /// The next ? binds to the parameter named with this number, starting at "1".
        /// </summary>
        private int parameterIndex = 1;

        private QueryBuilder builder;

        private IParameterSource parameters;

        private JsonNavigator json;

        private bool backslashEscapes = false;

        /// <summary>
        /// When true, values whose type code is not handled in the switch are written as they are;
        /// when false they are quoted like the second case group.
        /// </summary>
        private bool literalValues = true;

        private bool validateJson = true;

        public PassthroughQueryParser(string query, IParameterSource parameters) {
            this.query = query;
            position = 0;
            parameterIndex = 1;
            builder = new QueryBuilder();
            this.parameters = parameters;
        }

        public void SetQuoteValues(bool value) {
            literalValues = value;
        }

        public void SetValidateJson(bool value) {
            validateJson = value;
            // Only ensures the navigator exists early; ValidateJson also creates it on first use.
            if (value) {
                json = new JsonNavigator();
            }
        }

        public void SetBackslashEscapes(bool value) {
            backslashEscapes = value;
        }

        public string BuildStatement() {
            // Without parameters, the query is returned untouched and no scanning happens.
            if (parameters == null || parameters.m() == 0) {
                return query;
            }
            while (position < query.Length) {
                char current = query[position];
                if (current == '@') {
                    ReadNamedParameter();
                } else if (current == '?') {
                    ReadPositionalParameter();
                } else if (current == '\'') {
                    ReadSingleQuoted();
                } else if (current == '"') {
                    ReadDoubleQuoted();
                } else if (current == '`') {
                    ReadBacktickIdentifier();
                } else if (current == '/') {
                    ReadComment();
                } else {
                    position++;
                    builder.Ti(current);
                }
            }
            return builder.ToString();
        }

        private void BindParameter(string name) {
            ExpressionCursor<IParameterValue> cursor = parameters.D();
            try {
                // The first parameter whose I() matches the name under tw wins, and later
                // duplicates are ignored. The cursor is disposed on every exit through the finally
                // block.
                while (cursor.MoveNext()) {
                    IParameterValue parameter = cursor.get_Current();
                    if (!KeywordValidator.tw(name, parameter.I())) {
                        continue;
                    }
                    if (parameter.F() == null) {
                        builder.Ti("null");
                        return;
                    }
                    // Type codes listed in the switch bypass both literalValues and validateJson.
                    switch (parameter.B()) {
                        case 3:
                        case 8:
                        case 10:
                        case 11:
                        case 12:
                        case 14:
                        case 15: {
                            builder.Ti(parameter.S());
                            return;
                        }

                        case 5:
                        case 6:
                        case 17: {
                            builder.Ti(KeywordValidator.tQ(KeywordValidator.jh(parameter.S()), "\"\""));
                            return;
                        }
                    }
                    if (literalValues) {
                        string value = parameter.S();
                        if (validateJson) {
                            ValidateJson(name, value);
                        }
                        builder.Ti(value);
                    } else {
                        builder.Ti(KeywordValidator.tQ(KeywordValidator.jh(parameter.S()), "\"\""));
                    }
                    return;
                }
            }
            finally {
                if (cursor != null) {
                    ((System.IDisposable)cursor).Dispose();
                }
            }
            // Reached only when no parameter matched. For example, a third ? with no parameter
            // named "3" throws here.
            throw new ComparisonException("Couchbase", "Could not bind parameter " + name + " in passthrough query");
        }

        private void ValidateJson(string name, string value) {
            if (json == null) {
                json = new JsonNavigator();
            }
            json.p();
            json.T(false);
            json.q(false);
            // Trimming and wrapping affect only the text being checked; BindParameter writes the
            // original value. A bare scalar such as 42 is checked as [42].
            value = value.Trim();
            if (!value.StartsWith("[") && !value.StartsWith("{")) {
                value = "[" + value + "]";
            }
            json.H(value);
            try {
                json.T();
                json.G();
            } catch (JsonException) {
                // Parser failures surface as a ComparisonException that names the parameter.
                throw new ComparisonException("Couchbase", "Could not parse parameter [" + name + "] as JSON value");
            }
        }

        private void ReadNamedParameter() {
            position++;
            if (position == query.Length) {
                builder.Ti('@');
                return;
            }

            char current = query[position];
            // An '@' at the end of the query or before whitespace is copied literally. Before a
            // second '@', only one '@' is written, and the second is handled on the next pass as
            // the start of a placeholder.
            if (current == '@' || char.IsWhiteSpace(current)) {
                builder.Ti('@');
                return;
            }

            QueryBuilder name = new QueryBuilder();
            while (position < query.Length) {
                current = query[position];
                // The name stops at the first character that is not a letter or digit, and the
                // main loop copies that character.
                if (!char.IsLetterOrDigit(current)) {
                    break;
                }
                name.Ti(current);
                position++;
            }
            BindParameter(name.ToString());
        }

        private void ReadPositionalParameter() {
            position++;
            BindParameter(this.parameterIndex + "");
            this.parameterIndex++;
        }

        private void ReadSingleQuoted() {
            position++;
            char current;
            bool escaped;
            bool closing;
            builder.Ti('\'');
            // With backslashEscapes, a backslash keeps the next quote from closing the string.
            // Without it, the first quote closes, so in 'it''s' the doubled quote ends one string
            // and opens the next, and the text still comes through intact.
            if (backslashEscapes) {
                escaped = false;
                while (position < query.Length) {
                    current = query[position];
                    closing = !escaped && current == '\'';
                    if (escaped) {
                        escaped = false;
                    } else if (current == '\\') {
                        escaped = true;
                    }
                    builder.Ti(current);
                    position++;
                    if (closing) {
                        break;
                    }
                }
                return;
            }
            while (position < query.Length) {
                current = query[position];
                builder.Ti(current);
                position++;
                if (current == '\'') {
                    break;
                }
            }
        }

        private void ReadDoubleQuoted() {
            position++;
            char current;
            bool escaped;
            bool closing;
            builder.Ti('"');
            escaped = false;
            // Double-quoted text always honours backslash escapes. An unterminated string is
            // copied to the end of the query.
            while (position < query.Length) {
                current = query[position];
                closing = !escaped && current == '"';
                if (escaped) {
                    escaped = false;
                } else if (current == '\\') {
                    escaped = true;
                }
                builder.Ti(current);
                position++;
                if (closing) {
                    break;
                }
            }
        }

        private void ReadBacktickIdentifier() {
            position++;
            builder.Ti('`');
            while (position < query.Length) {
                char current = query[position];
                builder.Ti(current);
                position++;
                // A doubled backtick is copied as part of the identifier, and any other backtick
                // closes it.
                if (current == '`' && position < query.Length) {
                    char next = query[position];
                    if (next != '`') {
                        break;
                    }
                    builder.Ti(next);
                    position++;
                }
            }
        }

        private void ReadComment() {
            position++;
            char current;
            bool afterStar;
            builder.Ti('/');
            if (position == query.Length) {
                return;
            }

            current = query[position];
            // A lone '/' is copied and control returns to the main loop.
            if (current != '*') {
                return;
            }

            afterStar = false;
            while (position < query.Length) {
                current = query[position];
                builder.Ti(current);
                position++;
                if (current == '*') {
                    afterStar = true;
                    continue;
                }
                if (afterStar && current == '/') {
                    break;
                }
                afterStar = false;
            }
        }
    }
}
