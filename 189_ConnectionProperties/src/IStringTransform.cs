using System;

namespace ConnectionProperties
{
	interface IStringTransform
	{
		string Transform(IStringList values, string[] names);

		string Convert(IStringList values);

		string GetFormat();

		string GetLocale();
    }
}
