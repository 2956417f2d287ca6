/*
 * Configures the shared condition handler base for an equality test between the 'attr' expression
 * and the 'value' expression, with optional 'item' and 'action'.
 */
using System;

namespace reo150g
{
	internal sealed class PxI:PsW
	{
		private String caseMode=null;

		public PxI(Poo element)
		{
			this.y=element;
			this.b=null;

			PtY attributes=this.y.n.s();
			while(attributes.Ic())
			{
				PoD attribute=(PoD)attributes.Iy();
				String name=attribute.A();
				String value=attribute.C();

				if(Prv.G(name,"attr"))
				{
					this.m=new Pst(value,this.y);
				}
				else if(Prv.G(name,"action"))
				{
					this.bpt=value;
				}
				else if(Prv.G(name,"item"))
				{
					this.bpu=new Pst(value,this.y);
				}
				else if(Prv.G(name,"value"))
				{
					this.bpw=new Pst(value,this.y);
				}
				else if(Prv.G(name,"case"))
				{
					this.caseMode=value;
				}
				else
				{
					throw new PFq("rsb:equals","Unknown attribute "+name+".",this.y);
				}
			}
			this.bpv = "equals";
			// A 'case' of 'ignore' or 'insensitive', in any letter case, switches the test to
			// equalsignorecase; any other value keeps plain equals.
			if (this.caseMode != null && (this.caseMode.ToLower().Equals("ignore") || this.caseMode.ToLower().Equals("insensitive")))
			{
				this.bpv = "equalsignorecase";
			}

			// Both attr and value are required.
			if (this.m == null || this.bpw == null)
			{
				throw new PFq("rsb:equals", "Attribute 'attr' and 'value' must be specified for rsb:equal.", this.y);
			}
		}
	}
}
