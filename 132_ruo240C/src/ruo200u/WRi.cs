/*
 * Reads DECLARE followed by a variable name, an optional AS and a type, storing the name in S and
 * the type text in l. Errors are reported through a.K when the name lacks @ or the type text is
 * empty. yt copies both fields through PX.
 */
using System;
using ruo199u;

namespace ruo200u
{
	internal class WRi : uXz
	{
		public string S = null;

		public  string l = null;

		public WRi(Hv a):base(a)
		{
		}

        /// <summary>
        /// Constructor
        /// </summary>
		public WRi(uHK a, Hv c):base(c)
		{
			a.u("DECLARE");
			uiz tok = a.W();
			string varName = tok.w;
			// For example, "DECLARE @n AS int" gives S "@n" and l "int". Without AS, the token
			// right after the name is taken as the type.
			if (varName.StartsWith("@"))
			{
				this.S = varName;

				tok = a.W();
				if (tok.p("as"))
				{
					tok = a.W();
				}

				this.l = tok.w;
				if (this.l == null || this.l.Length <= 0)
				{
					a.K("Expected valid data type.");
				}
			}
			else
			{
				a.K("Expected variable name.");
			}
		}

		public override object yt()
		{
			WRi cl = new WRi(null);
			cl.PX(this);
			return cl;
		}

		protected override void PX(uXz a)
		{
			base.PX(a);
			WRi cl = (WRi)a;
			this.S = cl.S;
			this.l = cl.l;
		}

		public override void Py(uXH a)
		{
		}
	}
}
