/*
 * Serves a fixed "_about" item. tV lists the seven names in A, and tI maps five of them to node,
 * context.btl and AxP values, turning null into an empty string.
 */
namespace elremex
{
	internal sealed class Amb : Amr
	{
		private Ari context = null;
		public new string L = "*";
        internal Abt A = new Abt();

		public Amb(Ari ci)
		{
			Q = "_about";

			context = ci;
			A.Add("nodeid");
			A.Add("ec2nodeid");
			A.Add("ec2instanceid");
			A.Add("sno");
			A.Add("approot");
			A.Add("appbin");
			A.Add("env");

		}

		public override Amm tp(string attrregex, bool all)
		{
			Amb newattr = new Amb(context);
			newattr.L = attrregex;
			return newattr;
		}

		/// <summary>
		/// ec2nodeid, ec2instanceid and any unknown name fall to the last branch and return null,
		/// so tJ in Amr counts them as 0.
		/// </summary>
		public override string tI(string attrname, bool all)
		{
			string value;

			if (Ays.c(attrname, "nodeid"))
			{
				value = sm.P() == null ? "" : sm.P();
			}
			else if (Ays.c(attrname, "sno"))
			{
				value = context.btl.W == null ? "" : context.btl.W;
			}
			else if (Ays.c(attrname, "approot"))
			{
				value = context.btl.boq == null ? "" : context.btl.boq;
			}
			else if (Ays.c(attrname, "appbin"))
			{
				value = context.btl.k == null ? "" : context.btl.k;
			}
			else if (Ays.c(attrname, "env"))
			{
				value = AxP.cny == null ? "" : AxP.cny;
			}
			else
			{
				value = null;
			}
			return value;
		}

		public override Abt tV(string regex, bool all)
		{
			Abt aboutAttrs = null;
			// This ignores regex and L and returns A itself, so a change made by a caller shows up
			// in later calls.
			aboutAttrs = A;
			return aboutAttrs;
		}

		public override void tZ(string attrname, string attrvalue)
		{
		}
	}
}
