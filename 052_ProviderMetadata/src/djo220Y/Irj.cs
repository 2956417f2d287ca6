/*
 * Supplies per-provider type metadata from three pieces: a stored bCE context, a provider name set
 * through BN(string), and a default BN() list of fifteen Obj type rows. BN() reads the stored
 * name, so callers need to set it first; until then the name is null and the outcome depends on
 * how bsM.Pv treats a null argument. The other virtual members return null or false, so any
 * column-specific behaviour has to come from overrides.
 */
namespace djo220Y
{
	internal abstract class Irj : IrV, IrM
	{
		private bCE context;
		private string providerName;

		public void Bt(bCE context)
		{
			this.context = context;
		}

		public bCE Bv()
		{
			bCE result = this.context;
			return result;
		}

		public virtual void BN(string name)
		{
			this.providerName = name;
		}

		public virtual Obj[] BN()
		{
			// When bsM.Pv reports a match between "odbc" and the stored name, the result is null
			// rather than a type list, so callers must handle a null array.
			bool flag = bsM.Pv("odbc", this.providerName);
			Obj[] result;
			if (flag)
			{
				result = null;
			}
			else
			{
				// A new array and new Obj rows are built on every call, so a caller can keep or
				// change the result without affecting later calls. Only the date, datetime, time
				// and varchar rows pass "'" as their fourth and fifth arguments; every other row
				// passes null there.
				Obj[] array = new Obj[15];
				array[0] = new Obj("tinyint", 2, 3, null, null, null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), "tinyint", new int?(0), new int?(0), null, new int?(10));
				array[1] = new Obj("smallint", 10, 5, null, null, null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), "smallint", new int?(0), new int?(0), null, new int?(10));
				array[2] = new Obj("int", 11, 10, null, null, null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), "int", new int?(0), new int?(0), null, new int?(10));
				array[3] = new Obj("bigint", 12, 19, null, null, null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), "bigint", new int?(0), new int?(0), null, new int?(10));
				array[4] = new Obj("float", 15, 7, null, null, null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), "float", null, null, null, new int?(2));
				array[5] = new Obj("double", 8, 15, null, null, null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), "double", null, null, null, new int?(10));
				array[6] = new Obj("numeric", 21, 38, null, null, null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), "numeric", new int?(0), new int?(38), null, new int?(10));
				array[7] = new Obj("decimal", 7, 38, null, null, null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), "decimal", new int?(0), new int?(38), null, new int?(10));
				array[8] = new Obj("bit", 3, 1, null, null, null, 1, new bool?(false), 2, null, new bool?(false), null, "bit", new int?(0), new int?(0), null, null);
				array[9] = new Obj("date", 5, 10, "'", "'", null, 1, new bool?(false), 3, null, new bool?(false), null, "date", null, new int?(0), new int?(1), null);
				array[10] = new Obj("datetime", 6, 27, "'", "'", null, 1, new bool?(false), 3, null, new bool?(false), null, "datetime", new int?(0), new int?(7), new int?(3), null);
				array[11] = new Obj("time", 17, 16, "'", "'", null, 1, new bool?(false), 3, null, new bool?(false), null, "time", new int?(0), new int?(7), new int?(0), null);
				array[12] = new Obj("varchar", 16, 2000, "'", "'", null, 1, new bool?(false), 3, null, new bool?(false), null, "varchar", null, null, null, null);
				array[13] = new Obj("binary", 1, 2000, null, null, null, 1, new bool?(false), 2, null, new bool?(false), null, "binary", null, null, null, null);
				// This row passes "binary" as its thirteenth argument, while each of the other
				// rows repeats its own first-argument name there.
				array[14] = new Obj("uuid", 9, 2000, null, null, null, 1, new bool?(false), 2, null, new bool?(false), null, "binary", null, null, null, null);
				result = array;
			}
			return result;
		}

		/// <summary>
		/// The default gives no string for any column; an override decides this per column.
		/// </summary>
		public virtual string Bv(Obr column)
		{
			string result = null;
			return result;
		}

		public virtual bool rU(Obr column, int type)
		{
			bool result = false;
			return result;
		}

		/// <summary>
		/// The default returns null whatever value, column and type are passed, so no converted
		/// value exists unless an override supplies one.
		/// </summary>
		public virtual object eq(object value, Obr column, int type)
		{
			object result = null;
			return result;
		}
	}
}
