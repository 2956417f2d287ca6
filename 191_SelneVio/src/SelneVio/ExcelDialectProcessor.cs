/*
 * Dialect processor that replaces each literal data value in a SQL expression with a numbered
 * parameter and records the original text. ReadTerm names parameters Excel_p1, Excel_p2 and so on
 * from a counter that starts at 1 and is never reset, so names stay unique for one processor. It
 * stores name-to-value pairs in the table given to SetParameterMapping, if one was set. The other
 * overrides return null or an empty string.
 */
using System;
using System.Collections;
using SqlDialect;

namespace SelneVio {
	public class ExcelDialectProcessor : SimpleDialectProcessor {

        private const String PARAMETER_PREFIX = "Excel_p";
        private Hashtable _table;
        private int _index;

        public ExcelDialectProcessor() : base() {
            this._index = 1;
		}

        public void SetParameterMapping(Hashtable table) {
            this._table = table;
        }
        public Hashtable GetParameterMapping() {
            return this._table;
        }

        public override Statement Parse(Tokenizer tokenizer) {
            return null;
        }

        public override string GetCustomCompareOp(Tokenizer tokenizer) {
            return null;
        }

        public override Term ReadTerm(Tokenizer tokenizer) {

            Token token = tokenizer.LookAheadToken();

            if (token.IsDataValue) {
                String v = tokenizer.PeekToken().Value;
                String next = tokenizer.currentExpression();
                // Detect value with '!' character.
                // For example, ='Sheet'!"A1".
                int index = tokenizer.currentIndex();
                // When the value has no ! and the character at the current index is !, the next
                // two tokens are appended, joining the sheet part, the ! and the cell into one
                // value.
                if (!v.Contains("!") && next.Length > index + 1 && next[index] == '!' && next[index] != ' ') {
                    v = v + tokenizer.PeekToken().Value + tokenizer.PeekToken().Value;
                }

                String n = PARAMETER_PREFIX + this._index;
                if (this._table != null) {
                    this._table[n] = v;
                }

                this._index++;

                v = "@" + n;
                var param = new Parameter(v);
                return param;
            }
            
            return null;
        }

        public virtual String WriteTerm(Term column) {
            String v = "";
            return v;
        }

        public virtual String Build(Statement stmt) {
            String v = "";
            return v;
        }

    }

}
