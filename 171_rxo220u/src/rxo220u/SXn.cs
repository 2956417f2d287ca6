/*
 * FW loads the definition i of the transform:tableName table through IV.x. FI passes each row's Fa
 * to IV.C with it and other:internalname. BD is true while firstRowOnly is false, and otherwise
 * only until FI has run.
 */
using rxo220u;

namespace rxo220u
{
	internal class SXn : SXA
	{
		public override void FW(cef context)
		{
			this.W = context.kc("transform:tableName");
			this.i = IV.x((tB)context.kX("connection"), this.W);
		}

		public override void FI(cOA row)
		{
			IV.C(row.Fa(), this.i, "other:internalname");
			this.dgc = true;
		}

		public override bool BD()
		{
			bool result;
			bool flag = !this.firstRowOnly;
			if (flag)
			{
				result = true;
			}
			else
			{
				result = !this.dgc;
			}
			return result;
		}

		protected internal OY i;

		protected internal string W;

		protected internal bool dgc = false;

		private bool firstRowOnly = false;
	}
}
