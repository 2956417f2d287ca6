/*
 * Extends the base type list with a "uuid" entry and names a column's type: null when U() is
 * false, else the column's "SystemDataType" property, else the T of the first listed type whose H
 * equals the column's A().
 */
namespace ruo240C
{
	internal class KCE : vvd
	{
		/// <summary>
		/// Built once and shared by all instances; it stays null while the base list is null, so G
		/// tries again on the next call.
		/// </summary>
		private static GGa[] dataTypes;

		public GGa[] G()
		{
			if (KCE.dataTypes == null)
			{
				GGa[] baseTypes = base.go();
				if (baseTypes != null)
				{
					KCE.dataTypes = new GGa[baseTypes.Length + 1];
					for (int i = 0; i < baseTypes.Length; i++)
					{
						KCE.dataTypes[i] = baseTypes[i];
					}
					KCE.dataTypes[KCE.dataTypes.Length - 1] = new GGa("uuid", 9, 16, "'", "'", null, 1, new bool?(false), 3, default(bool?), new bool?(false), default(bool?), "uuid", default(int?), default(int?), default(int?), default(int?));
				}
			}
			return KCE.dataTypes;
		}

		public override string gw(GGH column)
		{
			if (!this.U())
			{
				return null;
			}
			string text = column.MV("SystemDataType");
			if (text != null)
			{
				return text;
			}
			GGa[] types = this.G();
			if (types != null)
			{
				for (int i = 0; i < types.Length; i++)
				{
					if (column.A() == types[i].H)
					{
						return types[i].T;
					}
				}
			}
			return null;
		}
	}
}
