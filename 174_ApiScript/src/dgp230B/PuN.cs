/*
 * Runs y, then M = U() when MA() holds, unless bni.ix() holds; AK always returns false.
 */
namespace dgp230B
{
	internal sealed class PuN : PuT
	{
		protected internal override void MM()
		{
			if (!bni.ix())
			{
				((RZ)this).y();
				if (MA())
					M = ((RZ)this).U();
			}
		}

		protected internal override bool AK()
		{
			bool result = false;
			return result;
		}
	}
}
