/*
 * Collects the names of the columns of table W that Wku.C accepts and passes them to v.j, and
 * passes nothing when the metadata load throws.
 */
using System;

namespace alviNor
{
	internal class WorkdayPoolingActivator : WBj
	{
		public override void qA()
		{
			try
			{
				xWP tableInfo = Hk.M(N, N.yz(), "REST", this.W, true, true);
				iF columns = Hk.a(N, tableInfo.f(), tableInfo.n(), tableInfo.Q());
				RCR<string> names = new RCR<string>();
				for (int index = 0; index < columns.P(); index++)
				{
					if (Wku.C(tableInfo, columns.x(index)))
					{
						names.Add(columns.L(index));
					}
				}
				v.j(this.W, names.m());
			}
			catch (Exception)
			{
			}
		}
	}
}
