/*
 * Re-formats a literal string for one column. The input converter parses the text using the
 * column's type code and size, and the output converter turns the parsed object back into text.
 */
namespace DataProvider
{
    internal sealed class ColumnConverter
    {
        private ValueConverter3 outputConverter;
        private ValueConverter3 inputConverter;
        private int typeCode;
        private int size;

        public ColumnConverter(ValueConverter3 output, ValueConverter3 input, int typeCode, int size)
        {
            outputConverter = output;
            // Scale padding is switched on for both converter objects at construction, so every
            // ConvertValue call formats with padded scale.
            outputConverter.SetPadScale(true);
            this.inputConverter = input;
            this.inputConverter.SetPadScale(true);
            this.typeCode = typeCode;
            this.size = size;
        }

        public string ConvertValue(string value)
        {
            object parsed = this.inputConverter.ReadObject(value, this.typeCode, size);
            string text = outputConverter.ToText(parsed);
            return text;
        }
    }
}
