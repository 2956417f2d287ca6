/*
 * Converts literal text in two steps: inputFormatter.e parses it into an object using the stored
 * type code and flags, and outputFormatter.z turns that object back into text.
 */
namespace QueryEngine {
using System;

internal sealed class ValueConverter
{
	private ValueFormatter outputFormatter;
	private ValueFormatter inputFormatter;
	private int dataType;
	private int flags;

	public ValueConverter(ValueFormatter output, ValueFormatter input, int s, int r)
	{
		outputFormatter = output;
		inputFormatter = input;
		dataType = s;
		flags = r;
	}

	public string Convert(string s)
	{
		object o = inputFormatter.e(s,dataType,flags);
		string v = outputFormatter.z(o);

		return v;
	}
}
}
