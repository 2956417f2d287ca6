/*
 * Pairs a column with a value; both are set once in the constructor and returned unchanged by Bs
 * and BK.
 */
namespace djo220Y
{
	internal class IrL : IrO
	{
		private Obr column;
		private Inq value;

		public IrL(Obr column, Inq value)
		{
			this.column = column;
			this.value = value;
		}

		public Obr Bs()
		{
			Obr a = this.column;
			return a;
		}

		public Inq BK()
		{
			Inq a = this.value;
			return a;
		}
	}
}
