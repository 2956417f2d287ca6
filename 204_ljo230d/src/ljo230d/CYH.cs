/*
 * Adapts a CGz to the GI interface by forwarding every call to it. EC first resolves the column's
 * uNu and passes that field's r() value to pA as the type.
 */
namespace ljo230d
{
	internal sealed class CYH : GI
	{
		private CGz entitySchema;

		public CYH(CGz entitySchemaList)
		{
			this.entitySchema = entitySchemaList;
		}

		public bool Eq()
		{
			bool returnValue = this.entitySchema.Eq();
			return returnValue;
		}

		public bool El()
		{
			bool returnValue = this.entitySchema.El();
			return returnValue;
		}

		public bool Ep(int count)
		{
			bool returnValue = this.entitySchema.Ep(count);
			return returnValue;
		}

		public void Ek()
		{
			this.entitySchema.Ek();
		}

		public uNu[] EW()
		{
			uNu[] returnValue = this.entitySchema.EW();
			return returnValue;
		}

		public object EC(int columnPosition)
		{
			// The position indexes the EW() array directly, so a position outside it throws
			// IndexOutOfRangeException.
			uNu virFieldEx = this.entitySchema.EW()[columnPosition];
			object returnValue = this.pA(columnPosition, virFieldEx.r());
			return returnValue;
		}

		public object pA(int columnPosition, int sqlTye)
		{
			object returnValue = this.entitySchema.pA(columnPosition, sqlTye);
			return returnValue;
		}

		public int EX()
		{
			int returnValue = this.entitySchema.EX();
			return returnValue;
		}

		public int EM()
		{
			int returnValue = this.entitySchema.EM();
			return returnValue;
		}

		public void EE(CNS option)
		{
			this.entitySchema.EE(option);
		}
	}
}
