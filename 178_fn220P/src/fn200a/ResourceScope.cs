/*
 * Calls rE on the held WLW, if any, then clears it so repeat Release calls do nothing.
 */
using System.Data.Common;

namespace fn200a
{
	internal class ResourceScope : uQ
	{
		public void Release()
		{
			bool flag = this.Resource != null;
			if (flag)
			{
				this.Resource.rE();
				this.Resource = null;
			}
		}

		public WLW Resource = null;
	}
}
