/*
 * A result with at most one row holding a single value, plus a rows-affected count. Its column
 * list keeps only the source columns for which aD(i) holds. mR yields the row once when a value
 * was given, and mU returns fi.RL(value, 0) whatever index is asked for.
 */
namespace dmp230t
{
	internal class Njz : HH
	{
		private int rowsAffected;

		private dUL[] columns;

		private string value;

		private int position;

		public Njz(int rowsAffected) : this(rowsAffected, null, null)
		{
		}

		public Njz(int rowsAffected, cc source, string value)
		{
			this.rowsAffected = rowsAffected;
			LRo<dUL> list = new LRo<dUL>();
			bool flag = source != null;
			if (flag)
			{
				for (int i = 0; i < source.s(); i++)
				{
					bool flag2 = source.aD(i);
					if (flag2)
					{
						list.Add(source.iV(i));
					}
				}
			}
			this.columns = list.T(typeof(dUL));
			this.value = value;
			this.position = -1;
		}

		public override bool mf()
		{
			bool result = false;
			return result;
		}

		public override bool mR()
		{
			bool result;
			if (this.value != null)
			{
				int previous = this.position;
				this.position = previous + 1;
				// position starts at -1, so only the first call returns true: -1 gives true, then
				// 0 gives false.
				result = previous < 0;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public override bool mm(int index)
		{
			bool result = false;
			return result;
		}

		public override void mV()
		{
		}

		public override dUL[] md()
		{
			dUL[] result = this.columns;
			return result;
		}

		public override object mU(int index)
		{
			object result;
			bool flag = this.value != null;
			if (flag)
			{
				result = fi.RL(this.value, 0);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public override object Qa(int index, int type)
		{
			// The requested type is ignored and 11 is always passed to the base class.
			object result = base.Qa(index, 11);
			return result;
		}

		public override int mH()
		{
			int result = this.columns.Length;
			return result;
		}

		public override int mp()
		{
			int result = this.rowsAffected;
			return result;
		}

		public override void mk(LUs listener)
		{
		}

		public string j()
		{
			string result = this.value;
			return result;
		}
	}
}
