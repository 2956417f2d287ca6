/*
 * Produces an upper-case string from a non-null value using the hk converter; null becomes DBNull.
 */
namespace dwo240f
{
	internal sealed class UuidToVarcharConverter : Mh
	{
		private hk converter;

		public UuidToVarcharConverter(hk converter)
		{
			this.converter = converter;
		}

		public object DC(object value, PC column)
		{
			string text;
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
					text = this.converter.Aq(value);
					result = text.ToUpper();
				}
				catch (System.Exception ex)
				{
					throw new MelmeTro.RSBException("UUID2VarcharCast", ex.Message);
				}
			}
			return result;
		}
	}
}
