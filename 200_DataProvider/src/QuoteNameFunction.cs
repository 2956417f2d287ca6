/*
 * Wraps a text in a pair of delimiters chosen by an optional second argument and doubles each
 * closing delimiter found inside the text. Square, angle, round and curly brackets are accepted in
 * their opening or closing form. Three quote-type codes use the same character on both sides, and
 * any other delimiter yields null. The builder receives the opening delimiter, then the escaped
 * text, then the closing delimiter.
 */
namespace DataProvider {
    
    
    /// <summary>
    /// The QUOTENAME function returns a string with the delimiters added to make the input string a valid delimited identifier. Returns NULL if the input is NULL, empty or longer than 128 characters.
    /// </summary>
    internal class QuoteNameFunction : ScalarFunction {
        
        public QuoteNameFunction() : 
                base("QUOTENAME", 16, 1, 2) {
        }
        
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            string text;
            char delimiter;
            SqlBuilder builder;
            int index;
            char ch;
            object result;
            // The text from Functions.VN must hold 1 to 128 characters; an empty text or one of
            // 129 characters gives null.
            bool check = (((IsTrueValue(args[0]) == false) 
                        && (ScalarFunction.Functions.VN(args[0], null).Length > 0)) 
                        && (ScalarFunction.Functions.VN(args[0], null).Length <= 128));
            if ((check == false)) {
                result = null;
            }
            else {
                text = ScalarFunction.Functions.VN(args[0], null);
                check = ((args.Length > 1) 
                            && ((IsTrueValue(args[1]) == false) 
                            && (ScalarFunction.Functions.VN(args[1], null).Length > 0)));
                if ((check == false)) {
                    // Square brackets are used when there is no second argument, when IsTrueValue
                    // accepts it or when its text is empty.
                    delimiter = ']';
                }
                else {
                    // Only the first character of the second argument counts, so "()" selects
                    // round brackets just as "(" does.
                    delimiter = ScalarFunction.Functions.VN(args[1], null)[0];
                }
                builder = new SqlBuilder();
                check = ((delimiter != '[') 
                            && (delimiter != ']'));
                if ((check == false)) {
                    check = (delimiter == '[');
                    if ((check == true)) {
                        // An opening bracket is replaced by its closing partner, so from here on
                        // delimiter holds the closing character. That character is doubled inside
                        // the text and written at the end, while the matching opener is written
                        // first.
                        delimiter = ']';
                    }
                    check = (delimiter == ']');
                    if ((check == true)) {
                        builder.NM('[');
                    }
                    else {
                        builder.NM(delimiter);
                    }
                }
                else {
                    // Angle brackets get the same treatment: '<' and '>' both produce "<" before
                    // the text and ">" after it.
                    check = ((delimiter != '<') 
                                && (delimiter != '>'));
                    if ((check == false)) {
                        check = (delimiter == '<');
                        if ((check == true)) {
                            delimiter = '>';
                        }
                        check = (delimiter == '>');
                        if ((check == true)) {
                            builder.NM('<');
                        }
                        else {
                            builder.NM(delimiter);
                        }
                    }
                    else {
                        // Round brackets follow the same rule.
                        check = ((delimiter != '(') 
                                    && (delimiter != ')'));
                        if ((check == false)) {
                            check = (delimiter == '(');
                            if ((check == true)) {
                                delimiter = ')';
                            }
                            check = (delimiter == ')');
                            if ((check == true)) {
                                builder.NM('(');
                            }
                            else {
                                builder.NM(delimiter);
                            }
                        }
                        else {
                            // Curly brackets follow the same rule and are the last paired form
                            // tested.
                            check = ((delimiter != '{') 
                                        && (delimiter != '}'));
                            if ((check == false)) {
                                check = (delimiter == '{');
                                if ((check == true)) {
                                    delimiter = '}';
                                }
                                check = (delimiter == '}');
                                if ((check == true)) {
                                    builder.NM('{');
                                }
                                else {
                                    builder.NM(delimiter);
                                }
                            }
                            else {
                                // For the three remaining accepted codes the same character opens
                                // and closes the text, so doubling inside it uses that character
                                // too.
                                check = (delimiter == 39);
                                if ((check == true)) {
                                    builder.NM('\'');
                                }
                                else {
                                    check = (delimiter == 34);
                                    if ((check == true)) {
                                        builder.NM('"');
                                    }
                                    else {
                                        check = (delimiter == 96);
                                        if ((check == true)) {
                                            builder.NM('`');
                                        }
                                        else {
                                            // Any other character, such as '*' or a letter, makes
                                            // the whole result null.
                                            result = null;
                                            return result;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                for (index = 0; (index < text.Length); index = (index + 1)) {
                    ch = text[index];
                    check = (ch == delimiter);
                    if ((check == true)) {
                        // Each closing delimiter inside the text is written twice, so "a]b" with
                        // the default gives "[a]]b]". An opening '[' inside the text is left as it
                        // is.
                        builder.NM(ch).NM(ch);
                    }
                    else {
                        builder.NM(ch);
                    }
                }
                builder.NM(delimiter);
                result = builder.ToString();
            }
            return result;
        }
    }
}
