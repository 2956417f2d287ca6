/*
 * Writes each non-null message to the console while holding the static DcF.K lock, so writes are
 * serialized with other code locking it; the option flag is ignored.
 */
using System;
using System.Threading;
using System.Runtime;
using System.Runtime.Versioning;

namespace ur190W
{
	internal sealed class Dci : DcF
	{
		public Dci(string name, vri settings) : base(name, settings)
		{
		}

		protected internal override void bx(string message, bool option)
		{
			object obj;
			Monitor.Enter(obj = DcF.K);
			try
			{
				// Null messages are skipped without output.
				bool flag = message != null;
				if (flag)
				{
					Console.WriteLine(message);
				}
			}
			finally
			{
				Monitor.Exit(obj);
			}
		}

		/// <summary>
		/// Both remaining overrides are intentionally empty no-ops.
		/// </summary>
		protected internal override void ui()
		{
		}

		protected internal override void uT()
		{
		}
	}
}
