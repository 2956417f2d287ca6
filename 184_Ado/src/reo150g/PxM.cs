/*
 * Configures the condition handler base for a null test, taking 'attr', 'item' and 'action' and
 * rejecting any other attribute.
 */
using System;

namespace reo150g
{
	internal sealed class PxM:PsW
	{
		public PxM(Poo element)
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
					throw new PFq("rsb:notexist","Unknown attribute "+name+".",this.y);
				}
			}
			this.bpv="null";

			// Either attr or item is enough, so an element with only item passes this check.
			if(this.m==null&&this.bpu==null)
			{
				throw new PFq("rsb:null","Attribute 'attr' must be specified for rsb:null.",this.y);
			}
		}
	}
}
