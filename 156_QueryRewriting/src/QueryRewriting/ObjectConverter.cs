namespace QueryRewriting
{
	internal class ObjectConverter
	{
		/// <summary> The converter delegate </summary>
		private static System.Converter<object, object> converter;
		private static object Identity(object value)
		{
			return value;
		}
	}
}
