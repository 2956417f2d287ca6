namespace DataProviders {
    /// <summary>
    /// Simple token consumer. 
    /// </summary>
    class TypeSignatureTokenizer {
        private string typeDef;
        private int pos;

        public TypeSignatureTokenizer(string typeDefinition) {
            this.typeDef = typeDefinition;
            this.pos = 0;
        }

        /// <summary>
        /// Consumes the next token and checks that it equals the one provided.
        /// </summary>
        /// <param name="expect">
        /// The expected next token. </param>
        public void Expect(string expect) {
            // Any mismatch throws, including a wrong token and not only running out of input.
            if (!StringHelper.r(expect, this.ReadToken())) {
                throw new AnalysisException("", "Expected " + expect + " but statement ended prematurely.");
            }
        }

        /// <summary>
        /// Each delimiter among &lt; , : &gt; ( ) comes back as its own one-character token. Other
        /// text runs until the next delimiter and is trimmed. For example, "map&lt;string, int&gt;"
        /// gives map, &lt;, string, ",", int, &gt;. At the end of input it returns null.
        /// </summary>
        public string ReadToken() {
            TextBuilder token = new TextBuilder();
            while (pos < typeDef.Length) {
                char current = typeDef[pos];
                if (current == '<' || current == ',' || current == ':' || current == '>' || current == '(' || current == ')') {
                    if (token.O() == 0) {
                        pos++;
                        return "" + current;
                    } else {
                        break;
                    }
                } else {
                    token.SL(current);
                    pos++;
                }

            }

            if (token.O() == 0) {
                return null;
            }

            return token.ToString().Trim();
        }

        /// <returns> Full type string. </returns>
        public string GetText() {
            return typeDef;
        }
    }

}
