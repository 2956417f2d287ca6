/*
 * Reads a JSON response and stops calling base vg once a name under "/json/errors" has been seen;
 * B clears that flag, calls i.o() ignoring its errors, then z().
 */
using System;

namespace alviNor
{
	internal class WorkdayResultListener : FO
	{
		private bool hasErrors = false;

		public WorkdayResultListener(WWY reader) : base(reader)
		{
		}

		public void B()
		{
			hasErrors = false;
			try
			{
				i.o();
			}
			catch (Exception)
			{
			}
			this.z();
		}

		public override void vU(string name)
		{
			base.vU(name);
			hasErrors = hasErrors || akd.L("/json/errors");
		}

		protected internal override void vg()
		{
			if (!hasErrors)
			{
				base.vg();
			}
		}
	}
}
