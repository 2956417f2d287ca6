/*
 * Configures the condition handler base for an inequality test between the 'attr' and 'value'
 * expressions, with optional 'item' and 'action'; unlike PxI it has no case option.
 */
using System;

namespace reo150g
{
	internal sealed class Pxc:PsW
	{
		public Pxc(Poo element)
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
				else if(Prv.G(name,"value"))
				{
					this.bpw=new Pst(value,this.y);
				}
				else if(Prv.G(name,"item"))
				{
					this.bpu=new Pst(value,this.y);
				}
				else if(Prv.G(name,"action"))
				{
					this.bpt=value;
				}
				else
				{
					throw new PFq("rsb:notequals","Unknown attribute "+name+".",this.y);
				}
			}
			this.bpv="notequals";

			// A missing attr or a missing value fails construction.
			if(this.m==null||this.bpw==null)
			{
				throw new PFq("rsb:notequals","Attribute 'attr' and 'value' must be specified for rsb:notequal.",this.y);
			}
		}
	}
}
