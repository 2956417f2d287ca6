/*
 * Turns the statement into command text, prepares it with hS, wraps the result as OuX and sends it
 * through D; any failure is rethrown as OlC code 20.
 */
namespace ck150I
{
	using System;

	sealed class Ouf : Oug
	{
		public Ouf()
		{
		}

		public override void AB(Ouq a, OOn c, object[] d)
		{
			try
			{
				OuX ouX = null;
				string commandText = a.jZ(c, false);
				Xv xv = a.hS(commandText);
				ouX = this.t(a, c, 0, xv, null);
				this.D(a, ouX, 0, true);
			}
			catch (Exception anException)
			{
				throw new OlC(20, lgC.v(anException));
			}
		}
	}
}
