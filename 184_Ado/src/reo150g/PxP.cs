/*
 * Configures the condition handler base for a not-null test from 'attr', 'item' and 'action',
 * rejecting other attribute names.
 */
using System;

namespace reo150g
{
	internal sealed class PxP:PsW
	{
		public PxP(Poo element)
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
				else
				{
					throw new PFq("rsb:notnull","Unknown attribute "+name+".",this.y);
				}
			}
			this.bpv="notnull";
		
			// Either attr or item must be present; item alone is enough.
			if(this.m==null&&this.bpu==null)
			{
				throw new PFq("rsb:notnull","Attribute 'attr' must be specified for rsb:notnull.",this.y);
			}
		}
	}
}
