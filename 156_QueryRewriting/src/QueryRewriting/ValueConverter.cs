/*
 * Converts between text and values for one fixed precision and scale, using three ValueConverter2
 * instances. The parser and the reader turn text into values, and the formatter turns values back
 * into text. Normalize and ReadAndFormat round-trip text through the parser or the reader and then
 * the formatter, so their output takes the formatter's form rather than the input's.
 */
using System.Data.Common;

namespace QueryRewriting
{
    internal sealed class ValueConverter
    {
        readonly ValueConverter2 formatter;
        readonly ValueConverter2 reader;
        readonly ValueConverter2 parser;
        /// <summary>
        /// Precision and scale are passed to every parse and read, but not to formatting.
        /// </summary>
        readonly int precision;
        readonly int scale;

        public ValueConverter(ValueConverter2 formatter, ValueConverter2 reader, ValueConverter2 parser, int precision, int scale)
        {
            this.formatter = formatter;
            this.reader = reader;
            this.parser = parser;
            this.precision = precision;
            this.scale = scale;
        }

        public string FormatValue(object value)
        {
            string result = formatter.ToText(value);
            return result;
        }

        public object ParseValue(string text)
        {
            object result = parser.Format(text, precision, scale);
            return result;
        }

        public string Normalize(string text)
        {
            string result = FormatValue(ParseValue(text));
            return result;
        }

        public object ReadValue(string text)
        {
            object result = reader.Format(text, precision, scale);
            return result;
        }

        /// <summary>
        /// Works like Normalize, but goes through the reader instead of the parser.
        /// </summary>
        public string ReadAndFormat(string text)
        {
            string result = FormatValue(ReadValue(text));
            return result;
        }
    }
}
