/*
 * Exposes the base data-type list from Sp() plus one extra uuid entry, cached in a static field so
 * every instance shares the first list built. If Sp() returns null, nothing is cached and the next
 * call tries again. vp returns null when k() is false. Otherwise it returns the column's
 * SystemDataType value if present, else the f of the first type whose n equals column.x(), or null
 * if none matches.
 */
using System.Runtime.CompilerServices;
using System.Data.Common;
namespace ruo230f
{
	internal class pUd : XLh
	{
		private static dcr[] dataTypes;

		public dcr[] A()
		{
			if (pUd.dataTypes == null)
			{
				dcr[] array = base.Sp();
				if (array != null)
				{
					pUd.dataTypes = new dcr[array.Length + 1];
					for (int i = 0; i < array.Length; i++)
					{
						pUd.dataTypes[i] = array[i];
					}
					pUd.dataTypes[pUd.dataTypes.Length - 1] = new dcr("uuid", 9, 16, "'", "'", null, 1, new bool?(false), 3, default(bool?), new bool?(false), default(bool?), "uuid", default(int?), default(int?), default(int?), default(int?));
				}
			}
			return pUd.dataTypes;
		}

		public override string vp(dcN column)
		{
			if (!this.k())
			{
				return null;
			}
			string text = column.Da("SystemDataType");
			string result;
			if (text != null)
			{
				result = text;
			}
			else
			{
				dcr[] array = this.A();
				if (array != null)
				{
					for (int i = 0; i < array.Length; i++)
					{
						if (column.x() == array[i].n)
						{
							result = array[i].f;
							return result;
						}
					}
				}
				result = null;
			}
			return result;
		}
	}
}
