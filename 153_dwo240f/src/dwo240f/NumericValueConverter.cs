/*
 * Converts a value with one DEg method, picked by the integer dataType fixed at construction. Each
 * method gets a zero of its own type (int, long, float, double or decimal) as the second argument.
 */
namespace dwo240f
{
	internal sealed class NumericValueConverter : Mh
	{
		private DEg typeConverter;
		private int dataType;

		public NumericValueConverter(int dataType)
		{
			this.typeConverter = new DEg();
			this.dataType = dataType;
		}

		public object DC(object value, PC column)
		{
			object result;
			bool condition = !(value == null);
			if (!condition)
			{
				// Unlike the other converters here, null yields null rather than DBNull.
				result = null;
			}
			else
			{
				// Codes 7 and 21 share the decimal path. A code not listed throws for every
				// non-null value, whatever its type.
				switch (dataType)
				{
					case 11:
						result = this.typeConverter.WI(value, 0);
						break;
					case 12:
						result = this.typeConverter.Wf(value, 0L);
						break;
					case 14:
						result = this.typeConverter.WX(value, 0);
						break;
					case 10:
						result = this.typeConverter.WY(value, 0);
						break;
					case 15:
						result = this.typeConverter.Os(value, 0f);
						break;
					case 8:
						result = this.typeConverter.WZ(value, 0d);
						break;
					case 7:
					case 21:
						result = this.typeConverter.Og(value, new decimal(0));
						break;
					default:
						throw new MelmeTro.RSBException("NumericValueCast", "The column type() is not the same as the object type(" + value.GetType().Name + ")");
				}
			}
			return result;
		}
	}
}
