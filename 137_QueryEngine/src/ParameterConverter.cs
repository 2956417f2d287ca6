/*
 * Reformats a string by converting it with sourceMap.V, using the stored type and size, then
 * formatting the result with the target TypeMap. Both maps get CF(true) at construction.
 */
namespace QueryEngine
{
	internal sealed class ParameterConverter
	{
		private TypeMap targetMap,sourceMap;
		private int dataType,precision;

		public ParameterConverter(TypeMap target, TypeMap source, int type, int size)
		{
			targetMap = target;
			targetMap.CF(true);

			sourceMap = source;
			sourceMap.CF(true);

			dataType = type;
			precision = size;
		}

		public string Format(string value)
		{
			object converted = sourceMap.V(value, dataType, precision);
			string formatted = targetMap.CG(converted);
			return formatted;
		}
	}
}
