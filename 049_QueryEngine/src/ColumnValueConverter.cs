/*
 * Normalizes a column's literal text in two steps. One converter parses it using the column's type
 * code and scale, and another formats the parsed value back to text.
 */
namespace QueryEngine {

  internal sealed class ColumnValueConverter {
    private DataValueConverter formatter;
    private DataValueConverter parser;
    private int typeCode;
    private int scale;

    public ColumnValueConverter(DataValueConverter formatter, DataValueConverter parser, int typeCode, int scale) {
      this.formatter = formatter;
      // Both converters get forced decimal scale at construction, before any ConvertValue call.
      this.formatter.SetForceDecimalScale(true);
      this.parser = parser;
      this.parser.SetForceDecimalScale(true);
      this.typeCode = typeCode;
      this.scale = scale;
    }

    public string ConvertValue(string text) {
      object value = parser.ConvertValue(text, typeCode, scale);
      return formatter.FormatValue(value);
    }
  }
}
