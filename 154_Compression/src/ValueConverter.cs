namespace Compression {
	/// <summary>Converts a string value by parsing it as a column's data type and formatting the result.</summary>
internal sealed class ValueConverter {
#region ValueConverter : Private
		private IDiagnostics formatter;
		private IDiagnostics parser;
		private int dataType;
private int precision;
#endregion

#region ValueConverter : Public
/// <summary>
/// Both helpers are switched to strict mode, so parsing and formatting follow strict rules.
/// </summary>
public ValueConverter(IDiagnostics formatter, IDiagnostics parser, int dataType, int precision) {
this.formatter = formatter;
this.formatter.SetStrict(true);
this.parser = parser;
this.parser.SetStrict(true);
this.dataType = dataType;
this.precision = precision;
}
/// <summary>
/// Parses the value as the column's type and precision, then formats it back, so every value comes
/// out in one canonical text form.
/// </summary>
public string ConvertToString(string value) {
object parsed = this.parser.Parse(value, this.dataType, this.precision);
string text = this.formatter.Format(parsed);
return text;
}
#endregion
}
}
