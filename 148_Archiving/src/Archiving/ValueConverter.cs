/*
 * Converts text for one column: it parses with one of two DataValue parsers using a fixed data
 * type code and scale, then formats the value back to text with a third DataValue. FormatDbText
 * parses with dbParser and FormatRawText with rawParser; both format through formatter.
 */
namespace Archiving {
    internal sealed class ValueConverter
    {
        private readonly DataValue formatter;
        private readonly DataValue rawParser;
        private readonly DataValue dbParser;
        private readonly int dataType;
        private readonly int scale;
        
        /// <summary>
        /// ParameterBinder passes its read-cache, write-cache and empty-cache converters in that
        /// order, so these become formatter, raw parser and database parser.
        /// </summary>
        public ValueConverter(DataValue formatter, DataValue rawParser, DataValue dbParser, int dataType, int scale) {
            this.formatter = formatter;
            this.rawParser = rawParser;
            this.dbParser = dbParser;
            this.dataType = dataType;
            this.scale = scale;
        }
        
        public string ToText(object val) {
            string c = formatter.Format(val);
            return c;
        }
        
        public object GetDbValue(string str) {
            object c = dbParser.Parse(str, dataType, scale);
            return c;
        }
        
        public string FormatDbText(string str) {
            string c = ToText(GetDbValue(str));
            return c;
        }
        
        public object GetRawValue(string str) {
            object c = rawParser.Parse(str, dataType, scale);
            return c;
        }
        
        public string FormatRawText(string str) {
            string c = ToText(GetRawValue(str));
            return c;
        }
    }
}
