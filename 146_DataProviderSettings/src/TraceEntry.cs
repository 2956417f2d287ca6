/*
 * Holds one trace call's code, function name, format string and arguments as public fields.
 */
namespace DataProviderSettings
{
	using System;

	internal sealed class TraceEntry
	{
		#region Public Fields

		public int Code;

		public string Function;

		public string Format;

		public Object[] Arguments;
		#endregion
	}
}
