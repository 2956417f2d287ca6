/*
 * Sends a non-null value through the hk converter given at construction; null becomes DBNull.
 */
namespace dwo240f
{
	internal sealed class NumberValueConverter : Mh
	{
		private hk converter;

		public NumberValueConverter(hk converter)
		{
			this.converter = converter;
		}

		public object DC(object value, PC column)
		{
			object result;
			bool condition = !(value == null);
			if (!condition)
			{
				result = System.DBNull.Value;
			}
			else
			{
				try
				{
					result = this.converter.Aq(value);
				}
				catch (System.Exception ex)
				{
					throw new MelmeTro.RSBException("NumberValueCast", ex.Message);
				}
			}
			return result;
		}
	}
}
