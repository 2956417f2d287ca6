/*
 * Implements a catch handler. The constructor checks the parent and the optional code pattern; the
 * calling element then hands it an error through M and runs IE, and N reports whether the error's
 * code matched.
 */
using System;

namespace reo150g
{
	internal sealed class PFs : PNa
	{
		private bool handled;
		private Pst codeParam;
		private string codeValue;
		private PFa errorItem;
		private PFH error;
		private Poo node;
		private string errorItemName = null;

		public PFs(Poo d)
		{
			node = d;
			this.handled = false;
			PxJ.R(node.G());
			string parentName = node.G().K();
			// Only call, try, render or script parents are allowed. "code" is the sole accepted
			// attribute, and it defaults to "*".
			bool allowedParent = parentName.Equals("call") || parentName.Equals("try") || parentName.Equals("render") || parentName.Equals("script");
			if (!allowedParent)
			{
				throw new PFq("rsb:catch", "rsb:catch is not allowed as a child of " + node.G().p() + ".", node);
			}
			codeParam = new Pst("*", node);
			PtY attributes = node.n.s();
			while (attributes.Ic())
			{
				PoD attribute = (PoD)attributes.Iy();
				string name = attribute.A();
				string value = attribute.C();
				if (!name.Equals("code"))
				{
					throw new PFq("rsb:catch", "Unknown attribute " + name + ".", node);
				}
				codeParam = new Pst(value, node);
			}
		}

		public bool N()
		{
			return this.handled;
		}

		public void IE(Pxr d)
		{
			d.Q();
			d.Jv(node.L);
			if (error == null)
			{
				return;
			}
			// The code pattern is evaluated once and reused, unless j() is true, in which case it
			// is re-evaluated on every run.
			if (codeParam.j() || codeValue == null)
			{
				codeValue = codeParam.o(d);
			}
			if (!PMx.lQ(error.C(), codeValue))
			{
				return;
			}
			this.handled = true;
			string message = error.A();
			PFa current = d.R();
			// The _error item is created on the first match and reused afterwards. Its fields are
			// refreshed on each match and cleared in the finally block with aV(null) and IT.
			if (errorItem == null || errorItemName == null)
			{
				errorItemName = d.JJ("_error");
				errorItem = d.N(errorItemName);
			}
			errorItem.Lh("_description", message);
			errorItem.Lh("_message", message);
			errorItem.Lh("_code", error.C());
			errorItem.Lh("_details", error.Q());
			errorItem.aT(current);
			d.Jc(errorItem);
			try
			{
				PtY children = node.w().s();
				while (children.Ic())
				{
					Poo child = (Poo)children.Iy();
					PNa command = (PNa)child.I;
					if (command != null)
					{
						command.IE(d);
					}
				}
			}
			finally
			{
				d.JU();
				errorItem.aV(null);
				errorItem.IT();
			}
		}

		/// <summary>
		/// Must be called before IE, and it resets handled so that a previous match does not carry
		/// over.
		/// </summary>
		public void M(PFH d)
		{
			this.handled = false;
			error = d;
		}
	}
}
