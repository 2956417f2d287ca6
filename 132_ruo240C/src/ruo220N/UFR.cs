/*
 * Turns statement text with parameter markers into plain text with the values inlined. py walks
 * the tokens from Rkj, copies the text between markers and replaces each marker with the literal
 * made by un. Positional '?' markers take parameters in order, while named markers are looked up
 * through gM.m. For statements starting with CALL, EXEC or EXECUTE, it also drops the outermost
 * parentheses and puts '@' before argument names that are followed by '='. Any failure while
 * tokenizing is rethrown as tg tagged Resolver.
 */
using System;

namespace ruo220N {
    internal sealed class UFR : gM {
        /// <summary>
        /// Renders one parameter value as a literal. Null becomes NULL. Types accepted by m become
        /// N-quoted strings with every single quote doubled, so O'Brien gives N'O''Brien'. When
        /// a.x() is 1 the text gets a 0x prefix, and anything else is used as is.
        /// </summary>
        protected internal override string un(RbX a) {
            string value = a.C();

            if (value == null) {
                return "NULL";
            }
            if (this.m(a.x())) {
                nDj text = new nDj(value.Length + 2);
                text.yl("N'");
                text.yl(value.Replace("'", "''"));
                text.yl("'");
                return text.ToString();
            }
            if (a.x() == 1) {
                return "0x" + value;
            }
            return value;
        }
        /// <summary>
        /// Returns the text unchanged when there are no parameters. Each replacement takes the
        /// pending text from tokenizer.h(), cuts the token's length off its end, appends the
        /// substitute and then calls tokenizer.C(). The text still pending after the loop is
        /// appended last.
        /// </summary>
        public override string py(string a, Rbt d) {
            if (d == null || d.P() <= 0) {
                return a;
            }
            Rkj tokenizer = new Rkj(a);
            nDj result = new nDj();
            // ordinal counts positional markers from 1 and is passed to gM.m for named lookups;
            // nextParameter is the index of the next parameter a '?' takes.
            int ordinal = 1;
            // depth tracks parenthesis nesting in call statements so that only the outermost pair
            // is dropped.
            int depth = 0;
            int nextParameter = 0;
            bool isCall = false;

            try {
                // Peeks at the first token without consuming it, to decide whether call-statement
                // rewriting applies.
                ROz first = tokenizer.q(1)[0];
                if (first.h("CALL") || first.h("EXEC") || first.h("EXECUTE")) {
                    isCall = true;
                }
            }
            catch (Exception ex) {
                throw new tg("Resolver", ex.Message, ex);
            }
            while (!tokenizer.E()) {
                try {
                    ROz token = tokenizer.U();
                    string pending;

                    if (token.h()) {
                        string name = token.O;
                        RbX parameter;
                        // A bare '?' binds the next parameter by position; any other marker name
                        // is resolved by gM.m.
                        if (Sc.Cf("?", name)) {
                            parameter = d.h(nextParameter++);
                            ordinal++;
                        }
                        else {
                            parameter = gM.m(ordinal, name, d);
                        }
                        int length = token.O.Length;
                        pending = tokenizer.h();
                        result.yl(nVb.j(pending, 0, pending.Length - length));
                        result.yl(this.un(parameter));
                        // Keeps a space after the substituted value when the source has whitespace
                        // at the tokenizer's current position.
                        if (result.K() > 0 && tokenizer.w() < a.Length && char.IsWhiteSpace(a[tokenizer.w()])) {
                            result.yl(" ");
                        }
                        tokenizer.C();
                    }
                    else if (isCall) {
                        if (token.h("(")) {
                            // Only the opening parenthesis at depth 0 is removed and replaced with
                            // a space, so nested parentheses inside arguments survive.
                            if (depth == 0) {
                                pending = tokenizer.h();
                                result.yl(nVb.j(pending, 0, pending.Length - 1)).yl(" ");
                                tokenizer.C();
                            }
                            depth++;
                        }
                        else if (token.h(")")) {
                            if (depth == 1) {
                                pending = tokenizer.h();
                                result.yl(nVb.j(pending, 0, pending.Length - 1)).yl(" ");
                                tokenizer.C();
                            }
                            depth--;
                        }
                        else if (tokenizer.q(1)[0].h("=") && token.O.IndexOf("@") < 0) {
                            pending = tokenizer.h();
                            result.yl(nVb.j(pending, 0, pending.Length - token.O.Length)).yl("@" + token.O);
                            if (result.K() > 0 && tokenizer.w() < a.Length && char.IsWhiteSpace(a[tokenizer.w()])) {
                                result.yl(" ");
                            }
                            tokenizer.C();
                        }
                    }
                }
                catch (Exception ex) {
                    throw new tg("Resolver", ex.Message, ex);
                }
            }
            // Appends the text that follows the last rewritten token.
            result.yl(tokenizer.h());
            return result.ToString();
        }
    }
}
