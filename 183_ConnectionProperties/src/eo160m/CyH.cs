/*
 * An FH whose checks all report false and whose count is 0; iz ignores its item, and iB copies
 * state through oC into a new CyH.
 */
namespace eo160m
{
    internal class CyH : FH
	{
		public CyH()
		{
		}

		public override bool id()
		{
			bool result = false;
			return result;
		}

		public override bool iG()
		{
			bool result = false;
			return result;
		}

		public override bool iV(int index)
		{
			bool result = false;
			return result;
		}

		public override int iy()
		{
			int result = 0;
			return result;
		}

		public override FH iB()
		{
			CyH copy = new CyH();
			this.oC(copy);
			FH result = copy;
			return result;
		}

		public override void iz(CyG item)
		{
		}
	}
}
