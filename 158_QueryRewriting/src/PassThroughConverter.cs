/*
 * Returns the value as given and ignores options; ConverterFactory keeps one shared instance as
 * its default.
 */
using System;

namespace QueryRewriting
{
	internal sealed class PassThroughConverter : IValueConverter
	{
		public object Convert(object value, BulkOptions options)
		{
			object result = value;
			return result;
		}
	}
}
