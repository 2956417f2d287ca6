/*
 * A StringWriter using the invariant culture that puts one tab per indent level before the first
 * string written on each line. A WriteLine, or a Write of exactly "\r\n", marks the next string
 * write as a line start. The level starts at -1 and only values above zero emit tabs, so at level
 * 0 or -1 the output is flush left.
 */
using System.Globalization;
namespace SqlCommandTranslation {

    #region IndentableStringWriterクラス

    /// <summary>
    ///  インデントできる文字列出力先を実装するクラスです。
    /// </summary>
    internal sealed class IndentedWriter : System.IO.StringWriter {
        /// <summary>
        /// インデントレベル
        /// </summary>
        internal int IndentLevel() {
            int result;
            result = indentLevel;
            return result;
        }

        /// <summary>
        /// インデントレベル
        /// </summary>
        internal void IndentLevel(int value) {
            indentLevel = value;
        }

        /// <summary>
        /// インデントレベル（-1は一度も改行を書きこんでいない状態）
        /// </summary>
        private int indentLevel = -1;

        /// <summary>
        /// 行頭ならばtrue
        /// </summary>
        private bool atLineStart = true;


        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        public IndentedWriter(System.Text.StringBuilder b) : base(b, System.Globalization.CultureInfo.InvariantCulture) { }

        /// <summary>
        /// 文字列を出力に書き込みます。
        /// </summary>
        public override void Write(string value) {
            // Only the exact string "\r\n" counts as a line break; text that merely contains one
            // does not reset the line start.
            if ((value == "\r\n")) {
                this.WriteLine();
                atLineStart = true;
            } else {
                if (atLineStart) {
                    if ((indentLevel > 0)) {
                        // At level 2, writing "FROM " at a line start produces "\t\tFROM ".
                        base.Write(new string('\t', indentLevel));
                    }

                    atLineStart = false;
                }

                base.Write(value);
            }
        }

        /// <summary>
        /// 行終端文字列をストリームに書き込みます
        /// </summary>
        public override void WriteLine() {
            base.WriteLine();
            atLineStart = true;
        }
    }
    #endregion IndentableWriterクラス
}
