/*
 * Fixed value paired with display text, plus shared constants for one, null, and zeros of data
 * types 11 and 12.
 */
namespace JiraConnector
{
    internal class LiteralValue : ValueCell
    {
        public static LiteralValue One = new LiteralValue(1, "1");

        /// <summary>
        /// Its text &lt;null&gt; is what ToString falls back to when a literal has no text.
        /// </summary>
        public static LiteralValue NullLiteral = new LiteralValue(null, "<null>");

        public static LiteralValue ZeroPrecision11 = new LiteralValue(0, "0", 11, false);

        public static LiteralValue ZeroPrecision12 = new LiteralValue(0L, "0", 12, false);

        private string text;

        public LiteralValue(object value, string text) : this(value, text, -99, false)
        {
        }

        public LiteralValue(object value, string text, int dataType, bool flag) : base(value, dataType, flag)
        {
            this.text = text;
        }

        /// <summary>
        /// Keeps value, text and data type, but the copy's flag is always false.
        /// </summary>
        public virtual IValue Duplicate()
        {
            return new LiteralValue(RawValue(), text, GetDataType(), false);
        }

        /// <summary>
        /// Ignored, so ordinary writes cannot change a literal; SetRawForce goes through to the
        /// base setter instead.
        /// </summary>
        public override void SetRaw(object value)
        {
        }

        public override void SetRawForce(object value)
        {
            base.SetRaw(value);
        }

        public override string ToString()
        {
            return text == null ? NullLiteral.ToString() : text;
        }
    }
}
