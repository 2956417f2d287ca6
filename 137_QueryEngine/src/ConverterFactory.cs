namespace QueryEngine
{
	/// <summary>
	/// Datatype conversion "factory".
	/// </summary>
	/// <remarks>
	/// Datatype conversion "factory".
	/// This class selects the converter used between a source datatype and a target SQL type.
	/// </remarks>
	internal sealed class ConverterFactory
	{
		#region Library

		/// <summary>
		/// Gets the data transformer for the datatype
		/// </summary>
		/// <param name="datatype">The datatype from the ResultSet</param>
		/// <param name="type">The target SQL type</param>
		/// <returns>The right data transformer to use.</returns>
		public static IValueConverter GetConverter(int datatype, int type)
		{
			IValueConverter result;
			switch (datatype)
			{
				case 1:
					// Only type 1 converting to type 16 gets a real conversion (hex text). Every
					// other pair passes the value through.
					if (type == 16)
					{
						result = new ByteArrayHexConverter();
					}
					else
					{
						result = DefaultConverter;
					}
					break;
				default:
					result = DefaultConverter;
					break;
			}
			return result;
		}

		/// <summary>
		/// Shared instance; callers compare converters against it with Equals to detect "no
		/// conversion".
		/// </summary>
		public static IValueConverter DefaultConverter = new PassThroughConverter();

		#endregion Library
	}
}
