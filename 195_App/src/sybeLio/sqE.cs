namespace sybeLio {
    using System;
    using System.Data.SqlTypes;

    internal class sqE {

        private string fullQuery;
        private int curPos;
        private int curParamNum;
        private lIV result;
        private hPD queryContext;
        private ll jsonUtils;
        /// <summary>
        /// When set, single-quoted text is scanned with backslash escapes and ends at an unescaped
        /// double quote instead of at the next single quote.
        /// </summary>
        private bool jsonParamMode = false;
        /// <summary>
        /// Controls values of types not listed in BindParameter's switch. When true they are
        /// inserted unchanged, and when false they are passed through YK.IL and YK.Po like the u, Q
        /// and R kinds.
        /// </summary>
        private bool bindParams = true;
        /// <summary>
        /// When true, the values inserted unchanged are first parsed as JSON, and a value that does
        /// not parse stops the rewrite with an Na.
        /// </summary>
        private bool validateJsonParams = true;

        public sqE(string query, hPD queryContext) {
            this.fullQuery = query;
            this.curPos = 0;
            this.curParamNum = 1;
            this.result = new lIV();
            this.queryContext = queryContext;
        }

        public void nc(bool enforceTypes) {
            this.bindParams = enforceTypes;
        }

        /// <summary>
        /// Creates the parser eagerly only when validation is turned on. ParseParamValue creates
        /// one itself if none exists.
        /// </summary>
        public void nT(bool validateJson) {
            this.validateJsonParams = validateJson;
            if (validateJson) {
                this.jsonUtils = new ll();
            }
        }

        public void nn(bool jsonParams) {
            this.jsonParamMode = jsonParams;
        }

        public string V() {

            // With no context, or with w() returning 0, the text is returned without scanning, so
            // any markers stay in the output as they are.
            if (this.queryContext == null || this.queryContext.w() == 0) {
                return this.fullQuery;
            }

            while (this.curPos < this.fullQuery.Length) {

                char c = this.fullQuery[this.curPos];

                if (c == '@') {
                   this.ProcessAtParam();
                } else if (c == '?') {
                   this.ProcessOrdinalParam();
                } else if (c == '\'') {
                   this.ProcessStringLiteral();
                } else if (c == '\"') {
                   this.ProcessDoubleQuotedText();
                } else if (c == '`') {
                   this.ProcessQuotedId();
                } else if (c == '/') {
                   this.ProcessBlockComment();
                } else {
                   this.curPos++; 
                   this.result.Ty(c);
                }
            }

            return this.result.ToString();
        }

        /// <summary>
        /// Searches the context's values one by one and compares names with YK.PY. The first match
        /// is written and the method returns. When nothing matches, the enumerator is still
        /// disposed by the finally block and Na is thrown. A value whose S() is null is written as
        /// the bare word null.
        /// </summary>
        private void BindParameter(string parameterName) {

            haa<hPW> values = this.queryContext.e();

            try {
                while (values.MoveNext()) {
                    hPW value = values.Current;

                    if (YK.PY(parameterName, value.J())) {

                        if (value.S() == null) {
                            this.result.Ty("null");
                        } else {
                            switch (value.i()) {
                                case CT.L:
                                case CT.E:
                                case CT.Z:
                                case CT.a:
                                case CT.k:
                                case CT.m:
                                case CT.z:
                                  // These kinds are written exactly as P() returns them, with no
                                  // quoting.
                                  this.result.Ty(value.P());
                                  break;
                                case CT.u:
                                case CT.Q:
                                case CT.R:
                                  // These kinds go through YK.IL and then YK.Po, with the
                                  // two-double-quote string as the second argument, before they
                                  // are written.
                                  this.result.Ty(YK.Po(YK.IL(value.P()), "\"\""));
                                  break;
                                default: 
                                  if (this.bindParams) {
                                      string paramValue = value.P();

                                      if (this.validateJsonParams) {
                                          this.ParseParamValue(parameterName, paramValue);
                                      }

                                      this.result.Ty(paramValue);
                                  } else {
                                      this.result.Ty(YK.Po(YK.IL(value.P()), "\"\""));
                                  }
                                  
                                  break;    
                            }
                        }

                        return;
                    }
                }
            } finally {
                if (values != null) {
                    ((IDisposable)values).Dispose();
                }
            }

            throw new Na("Couchbase", "Could not bind parameter " + parameterName + " in passthrough query");
        }

        /// <summary>
        /// The parser is reset and configured before each value. A value that does not start with [
        /// or { is wrapped in brackets so that scalars parse too, so 42 is checked as [42]. The
        /// trimming and wrapping apply only to this local copy, and the caller writes the untrimmed
        /// original. A parse failure (FEa) is rethrown as Na naming the parameter.
        /// </summary>
        private void ParseParamValue(string parameterName, string paramValue) {
            if (this.jsonUtils == null) {
                this.jsonUtils = new ll();
            }
            this.jsonUtils.a();
            this.jsonUtils.g(false);
            this.jsonUtils.p(false);

            paramValue = paramValue.Trim();
            if (!paramValue.StartsWith("[") && !paramValue.StartsWith("{")) {
              paramValue = "[" + paramValue + "]";
            }

            this.jsonUtils.C(paramValue);

            try {
                this.jsonUtils.I();
                this.jsonUtils.w();
            } catch (FEa) {
               throw new Na("Couchbase", "Could not parse parameter [" + parameterName + "] as JSON value");
            }
        }

        private void ProcessAtParam() {
            this.curPos++;

            if (this.curPos == this.fullQuery.Length) {
                this.result.Ty('@');
                return;
            }

            char nextChar = this.fullQuery[this.curPos];

            if (nextChar == '@' || char.IsWhiteSpace(nextChar)) {
               this.result.Ty('@');
            } else {
               lIV paramName = new lIV();

               // The name runs over letters and digits only. In "@id, 2" it is "id", and the comma
               // is left for V to copy.
               while (this.curPos < this.fullQuery.Length) {
                   char c = this.fullQuery[this.curPos];

                   if (!char.IsLetterOrDigit(c)) {
                          break;
                   }

                   paramName.Ty(c);
                   this.curPos++;
              }

              this.BindParameter(paramName.ToString());
            }
        }

        /// <summary>
        /// Each ? takes the next ordinal, so "a = ? and b = ?" looks up parameters "1" and "2".
        /// </summary>
        private void ProcessOrdinalParam() {
            this.curPos++;
            this.BindParameter(this.curParamNum.ToString());
            this.curParamNum++;
        }

        /// <summary>
        /// In the default mode everything up to and including the next single quote is copied. A
        /// doubled '' therefore closes here, and V then starts a new literal at the second quote,
        /// which keeps the characters in order. When no closing quote is found, copying runs to the
        /// end of the text.
        /// </summary>
        private void ProcessStringLiteral() {
            this.curPos++;
            this.result.Ty('\'');

            if (this.jsonParamMode) {
                bool appendEscape = false;

                while (this.curPos < this.fullQuery.Length) {

                    char c = this.fullQuery[this.curPos];
                    bool doubleQuote = !appendEscape && c == '\"';


                    if (appendEscape) {
                        appendEscape = false;
                    } else if (c == '\\') {
                        appendEscape = true;
                    }

                    this.result.Ty(c);
                    this.curPos++;

                    if (doubleQuote) {
                        break;
                    }
                }
            } else {
                while (this.curPos < this.fullQuery.Length) {

                    char c = this.fullQuery[this.curPos];
                    this.result.Ty(c);
                    this.curPos++;
                
                    if (c == '\'') {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A backslash marks the next character as escaped, so \" does not end the text. The
        /// closing quote is copied before the loop stops, and an unclosed string copies to the end.
        /// </summary>
        private void ProcessDoubleQuotedText() {
            this.curPos++;
            this.result.Ty('\"');
            bool appendEscape = false;

            while (this.curPos < this.fullQuery.Length) {
                char c = this.fullQuery[this.curPos];
                bool doubleQuote = !appendEscape && c == '\"';

                if (appendEscape) {
                    appendEscape = false;
                } else if (c == '\\') {
                    appendEscape = true;
                }

                this.result.Ty(c);
                this.curPos++;

                if (doubleQuote) {
                    break;
                }
            }
        }

        /// <summary>
        /// A doubled backtick is copied as an escaped backtick and scanning goes on. A single
        /// backtick followed by any other character ends the identifier. A backtick at the very end
        /// ends it because the loop runs out.
        /// </summary>
        private void ProcessQuotedId() {
           this.curPos++;
           this.result.Ty('`');

           while (this.curPos < this.fullQuery.Length) {
               char c = this.fullQuery[this.curPos];
               this.result.Ty(c);
               this.curPos++;
               
               if (c == '`' && this.curPos < this.fullQuery.Length) {
                   char nextChar = this.fullQuery[this.curPos];

                   if (nextChar == '`') {
                       this.result.Ty(nextChar);
                       this.curPos++;
                       continue;
                   } else {
                       break;
                   }
               }
           }
        }

        /// <summary>
        /// A / that is not followed by * is copied as an ordinary character and V goes on scanning.
        /// Otherwise everything is copied up to and including the first * that is immediately
        /// followed by /.
        /// </summary>
        private void ProcessBlockComment() {
            this.curPos++;
            this.result.Ty('/');

            if (this.curPos == this.fullQuery.Length) {
                return;
            }

            char nextChar = this.fullQuery[this.curPos];

            if (nextChar != '*') {
               return;
            }

            bool isAsterisk = false;
        
            while (this.curPos < this.fullQuery.Length) {
                nextChar = this.fullQuery[this.curPos];
                this.result.Ty(nextChar);
                this.curPos++;

                
                if (nextChar == '*') {
                    isAsterisk = true;
                } else if (isAsterisk && nextChar == '/') {
                    break;
                } else {
                    isAsterisk = false;
                }
            }
        }
    }
}
